using System;
using System.Threading.Tasks;
using Xunit;

// Part 053's mends seen through a run: Company Master (Masters, 1533) found by its alias alone.
public class Part053dTests
{
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task CompanyMasterFindsCompaniesByTheirAliasAlone()
    {
        string own = NewId(), rival = NewId();
        var tag = "P053d " + own.Substring(7);
        Sql("INSERT INTO CompanyMaster (Id, Name, Alias, IsCompetitor) VALUES (@p0, @p1, @p2, 0), (@p3, @p4, @p5, 1)",
            own, tag + " Own", "OWN" + own, rival, tag + " Rival", "RIV" + rival);
        using var browser = await Browser.AdminOnScreen("10.000", "1533.000", "CompanyMaster.aspx");
        var page = await browser.Post("btnGo", ("txtName", ""), ("txtAlias", "OWN" + own));
        Assert.Contains($"<td>{tag} Own</td>", page);
        Assert.DoesNotContain(tag + " Rival", page);
    }
}
