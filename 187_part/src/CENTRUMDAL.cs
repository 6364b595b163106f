// CENTRUMDAL: the program's data access library, which no part holds under any name. 187's
// SelsalixMiniSalesmanTargetVsAchievementReport imports its namespace and calls nothing in it (its data goes through
// GenClass), so the namespace is declared with no members.
namespace CENTRUMDAL { }
