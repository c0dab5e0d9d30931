using UnityEngine;

// The ship information panel of the dynamic campaign.
public class DynamicCampaignShipInfo : MonoBehaviour
{
	public Material infoBackgroundMaterial;
}
