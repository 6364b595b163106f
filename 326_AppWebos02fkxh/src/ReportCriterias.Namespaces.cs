// The program's libraries whose namespaces 326's ReportCriterias imports (.FavouriteLoad.cs GRFramework,
// .Selection.cs SelsalixLogWriter) and no part holds. The page calls nothing in them (its log and exports go through
// Export, in the global namespace): declaring them lets the imports bind.
namespace GRFramework { }
namespace SelsalixLogWriter { }
