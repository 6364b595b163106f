using System;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// Part 191: Import Target Master CSV (Imports 4070): the Target Master template it hands out (Download), filled in
// with a target of a distributor, checked (Validate) and imported into TargetMaster and TargetDetails. No built page
// makes the distributor, the target type or the classification, so the test writes them.
public class Part191Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    // The admin on the screen with the template downloaded through it, and a target's row for it (its level given).
    static async Task<(Browser Browser, byte[] File, string Name, string Dist)> FilledTemplate(string level)
    {
        string dist = NewId(), type = "191 Type " + dist, name = "191 Target " + dist;
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1)", dist.PadLeft(15, '0'), "191 Dist " + dist);
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@p0, 'TARGETTYPE', @p1)", dist.PadLeft(15, '0'), type);
        Run("IF NOT EXISTS (SELECT 1 FROM TargetClassification WHERE ControlId = 'DISTRIBUTOR') INSERT INTO TargetClassification (ControlId, TableName, ColumnName, ColumnId) VALUES ('DISTRIBUTOR', 'PDistributor', 'Distributor', 'DistributorId')");
        string uom = Convert.ToString(Run("SELECT MIN(Id) FROM UOMMaster"));
        var browser = await Browser.AdminOnScreen("30.000", "4070.000", "importtargetmastercsv.aspx");
        string template = Browser.FileText(await browser.PostForPopupFile("btnInsertDownload", ("chkTargetMasterDwnload", "on"), ("ImportType", "radioTargetMaster")));
        Assert.StartsWith("SrNo,TargetName,", template);
        string row = string.Join(",", "1", name, level, "1", "DISTRIBUTOR", uom, type, "False", "1", "DISTRIBUTOR", dist, "01-Apr-2026", "31-Mar-2027", "250", "", "", "", "");
        return (browser, Encoding.UTF8.GetBytes(template.TrimEnd() + "\r\n" + row + "\r\n"), name, dist);
    }

    [Fact]
    public async Task TheFilledTemplateIsCheckedAndImportedAsATargetWithItsFigure()
    {
        var (browser, file, name, dist) = await FilledTemplate("1");
        Assert.Contains("CSV File is valid file.", await browser.PostFilesCheckedRadios("btnValidate", ("fupImportCSV", "targets.csv", file)));
        Assert.Contains("CSV File Imported Succesfully.", await browser.PostFilesCheckedRadios("btnImportInsertCSV"));
        Assert.Equal("1|1|DISTRIBUTOR|DISTRIBUTOR,", Run("SELECT CAST(DistributionLevel AS varchar) + '|' + CAST(DatePeriodType AS varchar) + '|' + Classification + '|' + OutputColumns FROM TargetMaster WHERE Name = @p0", name));
        Assert.Equal(250m, Convert.ToDecimal(Run("SELECT d.Target FROM TargetDetails d JOIN TargetMaster m ON m.Id = d.TargetMasterId WHERE m.Name = @p0 AND d.EntityId = @p1", name, dist.PadLeft(15, '0'))));
    }

    [Fact]
    public async Task ALevelOutsideOneToThreeIsRefusedAndNothingImported()
    {
        var (browser, file, name, _) = await FilledTemplate("5");
        var page = await browser.PostFilesCheckedRadios("btnValidate", ("fupImportCSV", "targets.csv", file));
        Assert.Contains("CSV File is Not valid", page);
        Assert.Contains("Invalid value. Allowed values are 1, 2, or 3.", page);
        Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM TargetMaster WHERE Name = @p0", name)));
    }
}
