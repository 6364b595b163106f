// CLDistributor: the program's distributor library, which no part holds. NewPartyUpdateTargetId imports its
// namespace and calls nothing in it, so the namespace is declared with no members.
namespace CLDistributor { }
