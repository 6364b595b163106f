// The library whose namespace DisplayDistributorFileNew imports and no part holds: the page calls nothing in it (what it
// uses, FileToDatatable, DistributorClass, AreaTree, GenClass and Export, stands in the global namespace: 164_DTOClass's
// and the others'), so declaring it lets the import bind.
namespace UO_DeviceData { }
