// Stand-in for ExcelLibrary (ExcelLibrary.SpreadSheet), which is not served. The one page that names it
// (096's DealerFranchiseValueSummary) imports the namespace and calls nothing in it, so it holds only the
// namespace's workbook type, with no members (none is called).
namespace ExcelLibrary.SpreadSheet
{
    public class Workbook
    {
    }
}
