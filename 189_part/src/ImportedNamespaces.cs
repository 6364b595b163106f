// The program's libraries whose namespaces 189_part's SalesDumpAnalysis (ReportGen) and TrackingPopup
// (MyPasswordLibrary) import and no part holds. The pages call nothing in them (what they use, GenClass, Export,
// stands in the global namespace): declaring them lets the imports bind. CL, which SalesDumpAnalysis imports too,
// is declared by 028_PridaTia's ImportedNamespaces.cs.
namespace ReportGen { }
namespace MyPasswordLibrary { }
