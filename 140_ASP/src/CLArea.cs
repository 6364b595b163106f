// CLArea: the program's area library, which no part holds. PriceListMasterImportingCSV imports its namespace and
// calls nothing in it (its AreaTree is 164_DTOClass's), so the namespace is declared with no members.
namespace CLArea { }
