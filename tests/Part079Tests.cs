/*
 * Sets up a distributor, two customers and two customer-link rows, one of which has a scored
 * suggestion. The admin then goes through the menu to the Retailer Link search, opens the relink
 * popup for that code and moves it to the suggested party. The test then checks that the search
 * shows the new party and that the old target and the remark were stored.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 079: NewLink, the relink popup that 053's Retailer Link (Linking, 9530) opens for a row's code. No page in the
// build makes distributors' customer links or the matcher's suggestions, so the test writes them to the database stand-in.
public class Part079Tests
{
    const string Admin = "000000000000001";
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task NewLinkRelinksTheCustomerToTheSuggestedParty()
    {
        var tag = Random.Shared.Next(1000000, 9999999).ToString();
        string dist = Id15(), area = Id15(), oldParty = Id15(), newParty = Id15();
        // Code N plus the tag links to the old party and suggests the new one at 87.5 in its
        // Top_Suggestions text; code M plus the tag links to the new party with no suggestions.
        Sql("INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@p0, @p1, @p2);" +
            " INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p2, @p1, @p2);" +
            " INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@p0, '1', @p3);" +
            " INSERT INTO PCustomer (CustomerId, Party, Area, IsActive) VALUES (@p4, @p5, 'North', 1), (@p6, @p7, 'South', 1);" +
            " INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId, targetId_ai, Top_Suggestions, InsertDate) VALUES" +
            " (@p0, @p8, '079 Shop', @p4, @p4, @p9, '2026-01-05'), (@p0, @p10, '079 Other Shop', @p6, @p6, '', '2026-01-05')",
            dist, "079 Dist " + tag, area, Admin, oldParty, "079 Old " + tag, newParty, "079 New " + tag, "N" + tag, newParty + "|87.5", "M" + tag);

        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("btLogin", ("txtUserId", "admin"), ("txtPassword", "admin"));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-20.000");
        Assert.Contains("go('CustomerLink.aspx')", await browser.Post("Btn-9530.000"));
        await browser.Open("CustomerLink.aspx");
        var page = await browser.Post("btSearch", ("txtCode", "N" + tag), ("rbnType", "Linked"));
        // Takes the postback target of the link whose text is the code, so the next post selects
        // that row.
        var row = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>N" + tag + "<").Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", row));
        // The row's reply sets location.href in script; Regex.Unescape turns its escapes back into
        // a plain address.
        var url = Regex.Unescape(Regex.Match(page, "location.href='([^']+)'").Groups[1].Value);
        Assert.Contains("CustomerId=" + oldParty, url);

        page = await browser.Open(url);
        Assert.Contains(">N" + tag + "</span>", page);
        Assert.Contains("value=\"079 Old " + tag + " North\"", page);
        // Each suggestion shows the party, its area and the score as a percentage.
        Assert.Contains("079 New " + tag + " - South -  -  | 87.5%", page);

        page = await browser.Post("btUpdate", ("CheckBoxList1", newParty), ("txtRemark", "079 moved " + tag));
        Assert.Contains("getElementById('btnSelectedRecord').click()", page);
        await browser.Open("CustomerLink.aspx");
        page = await browser.Post("btSearch", ("txtCode", "N" + tag), ("rbnType", "Linked"));
        Assert.Contains("079 New " + tag, page);
        Assert.DoesNotContain("079 Old " + tag, page);
        // The link keeps the replaced target in OldTargetId.
        Assert.Equal(oldParty, Sql("SELECT OldTargetId FROM CustomerLink WHERE Code = @p0", "N" + tag));
        Assert.Equal("079 moved " + tag, Sql("SELECT r.Remarks FROM CustomerLinkRemark r JOIN CustomerLink l ON l.Id = r.CustomerLinkId WHERE l.Code = @p0", "N" + tag));
    }
}
