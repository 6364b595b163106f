// The program's libraries whose namespaces SelsalixMasterTemplateImporting's pieces import and no part holds.
// The page calls nothing in them (what it uses, GenClass, Export, AreaTree, stands in the global namespace):
// declaring them lets the imports bind. CuttingOrder and CLCutting.BasicFuntion are imported with `using static`,
// which names a type, so they are declared as empty static classes.
namespace CL { }
namespace CLLoginLogout { }
namespace CLObjMst { }
namespace CLObjTrn { }
namespace CLObjFinishedProdSchedule { }
namespace CLImportFinishedProdSchedule { }
namespace CLSpecificationModule { }
namespace CLMachineSecurities { }
namespace CLBarcodeWeight { }
namespace CLObjReports { }
namespace CustomerPriceListSubmission { }
namespace EBizClasses { }
namespace EspritLogging { }
namespace GenReportSystem { }
namespace QuavoNixCL { }
namespace ShoppingCartAPILibrary { }
namespace CLCutting { static class BasicFuntion { } }
static class CuttingOrder { }
