// The program's libraries whose namespaces 268's SchemeDetails imports and no part holds under any name: Protean
// (SchemeDetails.TemplateDownload.cs) and pridaTia.BLL (SchemeDetails.aspx.cs). The page calls nothing in them (what it uses,
// GenClass, Export, AreaTree, CustomerClass, Report, stands in the global namespace): declaring them lets the imports bind.
namespace Protean { }
namespace pridaTia.BLL { }
