// The program's libraries whose namespaces 240_pridaTia's SalesAnalysis imports and no part holds. The page calls
// nothing in them (what it uses, GenClass, Export, ReportHelper, stands in the global namespace): declaring them
// lets the imports bind.
namespace ExpObj { }
namespace CLReportsLib { }
namespace CLExcelReport { }
namespace EImport { }
namespace ESpiritDAL { }
namespace clsLibrary { }
