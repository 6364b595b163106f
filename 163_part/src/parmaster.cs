// parmaster: the program's namespace that ReportingCutOffDateStateMaster imports and no part holds under that or
// another name. The page calls nothing in it (what it uses, GenClass, Export, AreaTree, stands in the global
// namespace): declaring it lets the import bind.
namespace parmaster { }
