// The program's namespace BeltaVex.DButility, which 151's ItemLinkCSV imports and no part holds under that or
// another name. The page calls nothing in it: the classes it uses (GenClass, Export, AreaTree, Addlink) stand in
// the global namespace. Declaring it lets the import bind.
namespace BeltaVex.DButility
{
}
