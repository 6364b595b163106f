// The program's namespace InventorysoftwareNamespace, which 059's pages import (ItemGroup, PackwiseAvailabilityReport)
// and no part holds under that or another name. They call nothing in it: the classes they use (Brands, GenClass,
// Export) stand in the global namespace. Declaring it lets the imports bind.
namespace InventorysoftwareNamespace
{
}
