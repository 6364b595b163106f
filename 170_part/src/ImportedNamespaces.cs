// The program's libraries whose namespaces 170's pages import and no part holds: BrameTro (frmAddNewItemSize,
// frmItemClass, frmOctroiZoneRate), CLDropDown and CLassMaster (LPPCReport). The pages call nothing in them (what
// they use, Brands, GenClass, Export, AreaTree, CustomerDivSalesman, stands in the global namespace): declaring
// them lets the imports bind.
namespace BrameTro { }
namespace CLDropDown { }
namespace CLassMaster { }
