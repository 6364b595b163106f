// UpdateSalesAdditionalDetails.aspx.cs imports this namespace and uses nothing of it; no part holds it.
namespace ExportToExcel { }
