// Stand-in for namespaces the sources import but take nothing from.

// FoW (fog of war asset, outside Unity): imported by the sources, nothing used from it.
namespace FoW { }

// EVP (vehicle physics asset, outside Unity): imported by the sources, nothing used from it.
namespace EVP { }

// RealNavyObjectList: imported by the sources, nothing used from it.
namespace RealNavyObjectList { }
