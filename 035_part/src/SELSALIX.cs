// The program's namespace SELSALIX, which 035's DashboardNewUIGraph (class DashboardGraphReport) imports and
// no part holds. It calls nothing in it: the classes it uses stand in the global namespace. Declaring it
// lets the import bind.
namespace SELSALIX
{
}
