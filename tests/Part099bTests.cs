using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 099 (second share): Area User Relevance Details (Masters, 1992).
public class Part099bTests
{
    static object Run(string sql, params (string Name, object Value)[] values)
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        using var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<(Browser, string)> OpenFromMenu(string group, string tile, string url)
    {
        var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-" + group);
        Assert.Contains($"go('{url}')", await browser.Post("Btn-" + tile));
        return (browser, await browser.Open(url));
    }

    [Fact]
    public async Task ASalesRepIsMadeRelevantToARegionAndState()
    {
        string regionId = NewId(), areaId = NewId(), tag = regionId.TrimStart('0');
        Run("INSERT INTO AreaLevelMaster (AreaId, Area, RegionId, Region) VALUES (@Area, @AreaName, @Region, @RegionName)",
            ("@Area", areaId), ("@AreaName", "A099" + tag), ("@Region", regionId), ("@RegionName", "R099" + tag));
        var (browser, page) = await OpenFromMenu("10.000", "1992.000", "AreaUserRelevanceDetails.aspx");
        using var _ = browser;
        Assert.Contains($"<option value=\"{regionId}\">R099{tag}</option>", page);
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlRegion"), ("ddlRegion", regionId));
        Assert.Contains($"<option value=\"{areaId}\">A099{tag}</option>", page);
        page = await browser.Post("btnInsert", ("ddlRegion", regionId), ("ddlState", areaId), ("txtuser", "Rep099" + tag));
        Assert.Contains("window.opener.document.getElementById('btnGo').click();", page);
        Assert.Equal(1, Run("SELECT COUNT(*) FROM AreaUserRelevance WHERE SalesRepName = @Name AND RegionId = @Region AND StateId = @Area",
            ("@Name", "Rep099" + tag), ("@Region", regionId), ("@Area", areaId)));
    }

    [Fact]
    public async Task ARelevanceWithoutARegionIsRefused()
    {
        var (browser, page) = await OpenFromMenu("10.000", "1992.000", "AreaUserRelevanceDetails.aspx");
        using var _ = browser;
        page = await browser.Post("btnInsert", ("txtuser", "Rep099none"));
        Assert.Contains("please provide all information..", page);
    }
}
