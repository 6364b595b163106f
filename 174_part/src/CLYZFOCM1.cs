// The program's namespace CLYZFOCM1, which 174's pages import (ReportIssue, and its copy of
// SelsalixMiniBeatComplianceReport, which stays out) and no part holds under that or another name. They call nothing
// in it: the classes they use (GenClass, Export) stand in the global namespace. Declaring it lets the imports bind.
namespace CLYZFOCM1
{
}
