using System;
using System.Threading.Tasks;
using Xunit;

// Part 090's Change Parent (Administration, 1908), opened as the organisation tree opens it: its "Organization type"
// is the level's name.
public class Part090Tests
{
    [Fact]
    public async Task ChangeParentShowsTheOrganisationLevelsName()
    {
        var org = Random.Shared.Next(1000000, int.MaxValue).ToString();
        Db.Positional("INSERT INTO OrganizationLevel (Id, Name) VALUES (@p0, @p1)", new object[] { org, "P090 Level " + org });
        using var browser = await Browser.AdminOnScreen("60.000", "1908.000", "editChildParentOrgn.aspx");
        var page = await browser.Open($"editChildParentOrgn.aspx?DispOrder=2&DivisionId={org}&Name=P090&ChildID=000000000000001");
        Assert.Contains($"<span id=\"lblOrgType\">P090 Level {org}</span>", page);
    }
}
