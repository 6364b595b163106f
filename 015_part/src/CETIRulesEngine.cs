// CETIRulesEngine: the program's rules-engine library, which no part holds. SchemeDistributor imports
// its namespace and calls nothing in it, so the namespace is declared with no members.
namespace CETIRulesEngine { }
