/*
 * Seeds one area holding two active distributors, each with differential import on and a cut-off
 * date set; one has a branch and the other has none. The test checks that the screen lists the
 * branch and the branchless distributor on load. Choosing the branch must narrow the distributor
 * list to that branch's distributor. Update must clear only that distributor's date in
 * DistributorFileTypeSettings.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 300, Set Diff CutOff Date (Administration 4730): a distributor of the user's areas, picked after its branch, has the
// differential import cut-off date of its DistributorFileTypeSettings cleared.
public class Part300Tests
{
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// A random number of seven to ten digits, zero-padded to the fifteen characters of the ids.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task DistributorOfTheBranchHasItsCutOffDateCleared()
    {
        // tag is left unpadded and makes this run's names and ERP codes unique.
        string area = Id15(), branch = Id15(), dealer = Id15(), other = Id15(), tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        // The second distributor's BranchId and Branch are NULL, so it belongs to no branch.
        Sql("INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@p0, @p0, @p0);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, BranchId, Branch, AreaId, IsActive) VALUES (@p1, @p2, @p3, @p4, @p5, @p0, 1), (@p6, @p7, @p8, NULL, NULL, @p0, 1);" +
            " INSERT INTO DistributorFileTypeSettings (DistributorId, IsDifferentialImport, DiffCutOffDate) VALUES (@p1, 1, '2032-01-15'), (@p6, 1, '2032-01-15')",
            area, dealer, "300 Dealer " + tag, "E" + tag, branch, "300 Branch " + tag, other, "300 Other " + tag, "F" + tag);
        using var browser = await Browser.AdminOnScreen("60.000", "4730.000", "SetDiffCutOffDate.aspx");
        Assert.Contains($"<option value=\"{branch}\">300 Branch {tag}</option>", browser.Html);
        // The distributor option reads as the name followed by the ERP code in brackets.
        Assert.Contains($"<option value=\"{other}\">300 Other {tag} (F{tag})</option>", browser.Html);
        // Posting ddlBranch as __EVENTTARGET replays the list's postback with the branch chosen.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlBranch"), ("ddlBranch", branch));
        Assert.Contains($"<option value=\"{dealer}\">300 Dealer {tag} (E{tag})</option>", page);
        Assert.DoesNotContain("300 Other " + tag, page);
        Assert.Contains("Updated DiffCutOffDate = NULL successfully.", await browser.Post("btnUpdate", ("ddlDistributor", dealer)));
        Assert.Equal(DBNull.Value, Sql("SELECT DiffCutOffDate FROM DistributorFileTypeSettings WHERE DistributorId = @p0", dealer));
        // The other distributor keeps its date, so Update touched only the chosen row.
        Assert.NotEqual(DBNull.Value, Sql("SELECT DiffCutOffDate FROM DistributorFileTypeSettings WHERE DistributorId = @p0", other));
    }
}
