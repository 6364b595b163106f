// DataAccess_Net: the program's data-access library, which no part holds. AvailabilityReport and ExpandCollapseGrid
// import its namespace and call nothing in it, so the namespace is declared with no members.
namespace DataAccess_Net { }
