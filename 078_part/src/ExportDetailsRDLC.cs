// The program's namespace ExportDetailsRDLC, which 078's HistoricalDataPosting imports and no part holds
// under that or another name. It calls nothing in it; declaring it lets the import bind.
namespace ExportDetailsRDLC
{
}
