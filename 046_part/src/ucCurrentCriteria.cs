// ucCurrentCriteria: the namespace of the current-criteria user control, which no part holds. STKAndSale imports
// it and calls nothing in it, so the namespace is declared with no members.
namespace ucCurrentCriteria { }
