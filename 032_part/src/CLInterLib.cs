// The namespace CLInterLib, which 032's ErrorMessage (and CurrentSalesStatus) import and no part holds. They call
// nothing in it: the classes they use (GenClass, Export, CLImport's) stand elsewhere. Declaring it lets the import bind.
namespace CLInterLib
{
}
