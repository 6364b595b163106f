// The program's library whose namespace EditTracker imports and no part holds. The page calls nothing in it
// (what it uses, GenClass, Export, AreaTree, stands in the global namespace): declaring it lets the import bind.
namespace GridNavigator.Import { }
