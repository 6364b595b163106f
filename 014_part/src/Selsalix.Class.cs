// The program's namespace Selsalix.Class, which its pages import (014's SelsalixMiniSalesmanWorkingScoreCards,
// 099's SelsalixMasterTemplateImporting, 315's SchemeDetails) and no part holds. They call nothing in it: the
// classes they use (GenClass, Export) stand in the global namespace. Declaring it lets the imports bind.
namespace Selsalix.Class
{
}
