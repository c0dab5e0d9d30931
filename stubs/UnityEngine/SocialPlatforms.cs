// Stand-in for Unity (UnityEngine.SocialPlatforms): imported by UIFunctions, nothing in it is used.

namespace UnityEngine.SocialPlatforms
{
}
