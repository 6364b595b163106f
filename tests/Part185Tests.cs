using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 185's Menu Access Rights (pridaTia), opened from the menu (Administration, row 1636, which came with 063's copy):
// which screens of the menu a user or user group may open.
public class Part185Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static async Task<Browser> OpenFromMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-60.000");
        Assert.Contains("go('MenuAccessRights.aspx')", await browser.Post("Btn-1636.000"));
        await browser.Open("MenuAccessRights.aspx");
        return browser;
    }

    // A user the test makes gets the Tertiary Sales Report, and with it its group (Reports) and the main menu.
    [Fact]
    public async Task MenuAccessRightsGivesTheUserTheScreenAndTheGroupsAboveIt()
    {
        var user = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@Id, @Name, @Id, 'x', 1, 1)", ("@Id", user), ("@Name", "185 User " + user));
        try
        {
            using var browser = await OpenFromMenu();
            Assert.Contains("185 User " + user, browser.Html);
            var page = await browser.Post("btnGo", ("cmbAccessFor", "All"), ("ddlUser", user));
            var box = Regex.Match(page, ">1630(\\.000)?</span>.*?name=\"([^\"]*chkbox)\"", RegexOptions.Singleline).Groups[2].Value;
            Assert.NotEqual("", box);
            page = await browser.Post("btnUpdate", ("cmbAccessFor", "All"), ("ddlUser", user), (box, "on"));
            Assert.Contains("Access rights saved successfully.", page);
            Assert.Equal(3, Convert.ToInt32(Run("SELECT COUNT(*) FROM ControlAccessRights WHERE UserId = @U AND ControlId IN (1630, 35, 1)", ("@U", user))));
            Assert.Equal(3, Convert.ToInt32(Run("SELECT COUNT(*) FROM ControlAccessRights WHERE UserId = @U", ("@U", user))));
            page = await browser.Post("btnGo", ("cmbAccessFor", "All"), ("ddlUser", user));  // the screens the user may open: the report and the main menu
            Assert.Equal(2, Regex.Matches(page, "<input[^>]*chkbox\"[^>]*>").Count(m => m.Value.Contains("checked")));
        }
        finally
        {
            Run("DELETE FROM ControlAccessRights WHERE UserId = @U; DELETE FROM UserMaster WHERE Id = @U", ("@U", user));
        }
    }

    // A user group's update gives its user the ticked screen, its group and the main menu, none of which he held.
    [Fact]
    public async Task MenuAccessRightsGivesAGroupsUserTheMainMenuToo()
    {
        var user = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        var type = Random.Shared.Next(100000, 1000000);
        var group = "185 Group " + user;
        Run("INSERT INTO UserType (Id, UserName, UserGroup) VALUES (@T, @G, @G); INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@Id, @Name, @Id, 'x', @T, 1)",
            ("@T", type), ("@G", group), ("@Id", user), ("@Name", "185 User " + user));
        try
        {
            using var browser = await OpenFromMenu();
            var page = await browser.Post("btnGo", ("cmbAccessFor", group), ("ddlUser", "All"));
            var box = Regex.Match(page, ">1630(\\.000)?</span>.*?name=\"([^\"]*chkbox)\"", RegexOptions.Singleline).Groups[2].Value;
            Assert.NotEqual("", box);
            Assert.Contains("Access rights saved successfully.", await browser.Post("btnUpdate", ("cmbAccessFor", group), ("ddlUser", "All"), (box, "on")));
            Assert.Equal(3, Convert.ToInt32(Run("SELECT COUNT(*) FROM ControlAccessRights WHERE UserId = @U AND ControlId IN (1630, 35, 1)", ("@U", user))));
        }
        finally
        {
            Run("DELETE FROM ControlAccessRights WHERE UserId = @U; DELETE FROM UserMaster WHERE Id = @U; DELETE FROM UserType WHERE Id = @T", ("@U", user), ("@T", type));
        }
    }

    // Go with neither a group nor a user chosen is refused, and no menus are listed.
    [Fact]
    public async Task MenuAccessRightsAsksForAUserOrGroup()
    {
        using var browser = await OpenFromMenu();
        var page = await browser.Post("btnGo", ("cmbAccessFor", "All"), ("ddlUser", "All"));
        Assert.Contains("Please select User", page);
        Assert.DoesNotContain("chkbox\"", page);
    }

    // A user without the right to the screen who posts the admin's form back (himself listed, a screen ticked) is sent
    // to the menu, and Update saves no right for him.
    [Fact]
    public async Task AUserWithoutTheRightSavesNoRights()
    {
        var user = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        var login = "u185" + user.Substring(8);
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus) VALUES (@Id, @Name, @Login, '" + Db.Pw + "', 2, 1, 0)", ("@Id", user), ("@Name", "185 User " + user), ("@Login", login));
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, '000000000000001')", ("@Id", user));  // listed as the admin's child
        try
        {
            using var admin = await OpenFromMenu();
            var page = await admin.Post("btnGo", ("cmbAccessFor", "All"), ("ddlUser", user));
            var box = Regex.Match(page, ">1630(\\.000)?</span>.*?name=\"([^\"]*chkbox)\"", RegexOptions.Singleline).Groups[2].Value;
            Assert.NotEqual("", box);
            using var other = new Browser();
            await other.Open("Login.aspx");
            await other.Post("btLogin", ("txtUserId", login), ("txtPassword", "pw"));
            other.Back(admin.Url, admin.Html);
            await other.Post("btnUpdate", ("cmbAccessFor", "All"), ("ddlUser", user), (box, "on"));
            Assert.EndsWith("/Menu.aspx", other.Url.AbsolutePath);
            Assert.Equal(0, Convert.ToInt32(Run("SELECT COUNT(*) FROM ControlAccessRights WHERE UserId = @U", ("@U", user))));
        }
        finally
        {
            Run("DELETE FROM ControlAccessRights WHERE UserId = @U; DELETE FROM OrganizationTree WHERE UserId = @U; DELETE FROM UserMaster WHERE Id = @U", ("@U", user));
        }
    }
}
