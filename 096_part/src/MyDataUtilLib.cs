// MyDataUtilLib: the program's data-utility library, which no part holds. DealerFranchiseValueSummary imports
// its namespace and calls nothing in it, so the namespace is declared with no members.
namespace MyDataUtilLib { }
