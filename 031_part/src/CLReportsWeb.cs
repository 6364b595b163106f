// CLReportsWeb: the program's reports library, which no part holds. SalesAnalysis_NewDesign imports its
// namespace and calls nothing in it (its grid navigators are Smile.net's), so the namespace is declared with no members.
namespace CLReportsWeb { }
