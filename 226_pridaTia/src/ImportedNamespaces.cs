// The program's libraries whose namespaces DistributorDetails imports (its SupplierMaster and DBSR pieces) and no part holds. The
// page calls nothing in them (what it uses, GenClass, Export, AreaTree, stands in the global namespace): declaring
// them lets the imports bind.
namespace CLLib { }
namespace CybeviaCommonLayer.CommonLayer.CommonClass.Settings { }
