// The program's library whose namespace 320's WODAnalysis imports (its WODAnalysis.WhereClause.cs piece) and no part
// holds. The page calls nothing in it (what it uses, GenClass, Export, Report, stands in the global namespace):
// declaring it lets the import bind.
namespace DBase { }
