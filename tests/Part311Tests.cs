using System.Threading.Tasks;
using Xunit;

// Part 311: PBIDashboard (Dashboards), the page that embeds the Power BI dashboard. What it computes itself is the
// row-level-security key it puts in hdfCustomerid for the embedded report: the client id (ApplyRLS up to
// its first '|', which stands for '&'), then the user id followed by the rest of ApplyRLS.
public class Part311Tests
{
    [Fact]
    public async Task PutsTheClientIdAndTheUsersIdInTheSecurityKey()
    {
        using var browser = await Browser.AdminOnScreen("40.000", "4770.000", "PBIDashboard.aspx?ApplyRLS=");
        Assert.Contains("name=\"hdfCustomerid\" value=\",000000000000001\"", browser.Html);

        var page = await browser.Open("PBIDashboard.aspx?ApplyRLS=CL311|ReportId=9");
        Assert.Contains("name=\"hdfCustomerid\" value=\"CL311,000000000000001&amp;ReportId=9\"", page);
    }
}
