// PBIDashboard.aspx.cs imports this namespace and uses nothing of it (Export and GenClass stand in the global
// namespace); no part holds it under this or another name.
namespace ClsReportNavigator { }
