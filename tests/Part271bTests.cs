using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 271, second half: Branch (Masters, 4480), Distributor Sign Off (Transactions, 4481) and Smile Service ERP Code
// CSV (Imports, 4482), each opened from the menu, on branches, areas and distributors that the tests write.
public class Part271bTests
{
    const string Admin = "000000000000001";

    static int Number() => Random.Shared.Next(1000000, int.MaxValue);

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    // A distributor in an area of its own: (its id, its name, the area).
    static (string Dist, string Name, string Area) Distributor(string prefix)
    {
        int number = Number();
        string dist = number.ToString().PadLeft(15, '0'), area = Number().ToString().PadLeft(15, '0'), name = prefix + " " + number;
        Sql("INSERT INTO AreaParentList (AreaId, AreaParentId) VALUES (@p0, @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Id) VALUES (@p1, @p2, @p0, @p3);" +
            " INSERT INTO DistributorMaster (Id) VALUES (@p1)", area, dist, name, number);
        return (dist, name, area);
    }

    [Fact]
    public async Task BranchFindsTheBranchesOfTheNameAndExportsThem()
    {
        string tag = "271B" + Random.Shared.Next(1000000, 9999999);
        Sql("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p0, 'BRANCH', @p1, @p2), (@p3, 'BRAND', @p4, @p2)",
            Number().ToString().PadLeft(15, '0'), tag + " North", tag + "N", Number().ToString().PadLeft(15, '0'), tag + " Cola");
        using var browser = await Browser.AdminOnScreen("10.000", "4480.000", "frmBranch.aspx");
        var page = await browser.Post("btnSearch", ("txtName", tag), ("txtAlias", ""));
        Assert.Contains(">" + tag + " North</a>", page);
        Assert.DoesNotContain(tag + " Cola", page);
        Assert.Contains(tag + " North", Browser.FileText(await browser.PostForPopupFile("Export")));
        Assert.Contains(tag + " North", Encoding.UTF8.GetString(await browser.PostForFile("Text")));
    }

    // The area's distributors listed; the ticked one signed off with the database's clock, in both tables.
    [Fact]
    public async Task DistributorSignOffStampsTheTickedDistributors()
    {
        var (dist, name, area) = Distributor("DSO Dist");
        using var browser = await Browser.AdminOnScreen("45.000", "4481.000", "DistributorSignOff.aspx");
        var page = await browser.Post("btnFetchDist", ("txtAreaName", "DSO Area"), ("txtAreaID", area));
        Assert.Contains("<td>" + name + "</td>", page);
        var tick = Regex.Match(page, "name=\"([^\"]*chkbox)\"").Groups[1].Value;
        page = await browser.Post("btnUpdate", (tick, "on"));
        var date = (string)Sql("SELECT SignOffDate FROM PDistributor WHERE DistributorId = @p0", dist);
        Assert.Matches("^\\d{2}-[A-Z][a-z]{2}-\\d{4}$", date);
        Assert.Equal(DateTime.Parse(date).Date, ((DateTime)Sql("SELECT SignOffDatetime FROM DistributorMaster WHERE Id = @p0", dist)).Date);
        Assert.Contains("<td>" + name + "</td><td>" + date + " ", page);
    }

    // The ERP codes of a CSV file in the page's format (a heading line, then distributor and code): the known
    // distributor's code saved under its padded id, the unknown one listed back.
    [Fact]
    public async Task SmileServiceErpCodeCsvSavesTheKnownDistributorsCodes()
    {
        var (dist, _, _) = Distributor("SSE Dist");
        string unknown = Number().ToString(), code = "SSE" + Random.Shared.Next(100000, 999999);
        using var browser = await Browser.AdminOnScreen("30.000", "4482.000", "SmileServiceERPCodeCSV.aspx");
        Assert.Contains("Please select File for Upload", await browser.PostFiles("btnImportExcel", ("FileUpload1", "", Array.Empty<byte>())));
        var csv = $"DistributorId,SmileServiceERPCode\r\n{unknown},X{code}\r\n{long.Parse(dist)},{code}\r\n";
        var page = await browser.PostFiles("btnImportExcel", ("FileUpload1", "SSE" + code + ".csv", Encoding.UTF8.GetBytes(csv)));
        Assert.Contains("File Imported Successfully", page);
        Assert.Contains("Below entries does not exists.", page);
        Assert.Contains("<td>" + unknown + "</td><td>X" + code + "</td>", page);
        Assert.Equal(code, Sql("SELECT SmileServiceERPCode FROM SmileServiceERPCodeMapping WHERE DistributorId = @p0", dist));
    }
}
