using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 122: Control Access Rights (ControlAccessRights.aspx: 152_part's frmControlAccessRights, the fuller copy of 122's),
// opened from 097's User Access Rights (Administration, 1970), its choice 1; the claims service's menus and roles come
// from its stand-in (stubs/proclaimz).
public class Part122Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // A user the test makes, chosen on the screen (its group, then the user) and shown with Go.
    static async Task<(Browser Browser, string User, string Page)> OpenForNewUser()
    {
        var user = NewId();
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@Id, @Name, @Id, 'x', 1, 1)", ("@Id", user), ("@Name", "122 User " + user));
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-60.000");
        Assert.Contains("go('UserAccessRights.aspx')", await browser.Post("Btn-1970.000"));
        await browser.Open("UserAccessRights.aspx");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAccessFor"), ("ddlAccessFor", "1"));
        Assert.Equal("/ControlAccessRights.aspx", browser.Url.AbsolutePath);
        Assert.Contains("122 User " + user, await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbAccessFor"), ("cmbAccessFor", "Selsalix Users")));
        return (browser, user, await browser.Post("btnGo", ("cmbUser", user)));
    }

    static string Box(string page, string label, string name) =>
        Regex.Match(page, ">" + Regex.Escape(label) + "</span>.*?name=\"([^\"]*" + name + ")\"", RegexOptions.Singleline).Groups[1].Value;

    static bool Ticked(string page, string box) => Regex.Match(page, "<input[^>]*name=\"" + Regex.Escape(box) + "\"[^>]*>").Value.Contains("checked");

    // The user gets the Tertiary Sales Report (with its group, Reports, and the main menu) and a master template.
    [Fact]
    public async Task UpdateGivesTheUserTheTickedScreenWithItsGroupsAndTheTickedTemplate()
    {
        var template = Convert.ToInt32(Run("INSERT INTO SelsalixTemplateMaster (TemplateName, Visible) VALUES (@N, 1); SELECT MAX(Id) FROM SelsalixTemplateMaster", ("@N", "122 Template " + NewId())));
        var (browser, user, page) = await OpenForNewUser();
        using var _ = browser;
        string screen = Box(page, "1630.000", "chkbox"), templateBox = Box(page, template.ToString(), "chkboxTemp");
        Assert.NotEqual("", screen);
        Assert.NotEqual("", templateBox);
        page = await browser.Post("btnUpdate", ("cmbUser", user), (screen, "on"), (templateBox, "on"));
        Assert.Contains("Access rights saved successfully.", page);
        Assert.Equal(3, Convert.ToInt32(Run("SELECT COUNT(*) FROM ControlAccessRights WHERE UserId = @U AND ControlId IN (1630, 35, 1)", ("@U", user))));
        Assert.Equal(3, Convert.ToInt32(Run("SELECT COUNT(*) FROM ControlAccessRights WHERE UserId = @U", ("@U", user))));
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM SelsalixTemplateMasterAccessRights WHERE UserId = @U AND SelsalixTemplateMasterId = @T AND InsertedBy = @A", ("@U", user), ("@T", template), ("@A", Admin))));
        page = await browser.Post("btnGo", ("cmbUser", user));  // shown again: the screen and the template ticked
        Assert.True(Ticked(page, screen));
        Assert.True(Ticked(page, templateBox));
        Assert.False(Ticked(page, Box(page, "1633.000", "chkbox")));
    }

    // A user whose one stored right is a screen sees its box ticked (the last right read was left unticked, and a save dropped it).
    [Fact]
    public async Task TheUsersOnlyStoredScreenIsShownTicked()
    {
        var (browser, user, _) = await OpenForNewUser();
        using var __ = browser;
        Run("INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1630, @U, 0)", ("@U", user));
        var page = await browser.Post("btnGo", ("cmbUser", user));
        Assert.True(Ticked(page, Box(page, "1630.000", "chkbox")));
    }

    // The claims tab: the user gets a role and a menu of the claims service, as a single-sign-on user of it.
    [Fact]
    public async Task TheClaimsTabGivesTheUserARoleAndMenusInTheClaimsService()
    {
        var data = Environment.GetEnvironmentVariable("PROCLAIMZ_DATA");
        Directory.CreateDirectory(Path.Combine(data, "menu"));
        File.WriteAllText(Path.Combine(data, "menu", "menus.json"), "[{\"MenuId\":41,\"MenuName\":\"Claims Entry\"},{\"MenuId\":42,\"MenuName\":\"Claims Approval\"}]");
        File.WriteAllText(Path.Combine(data, "menu", "roles.json"), "[{\"Id\":7,\"Role Name\":\"Claim Coordinator\"}]");
        var (browser, user, page) = await OpenForNewUser();
        using var _ = browser;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "tabContainerMenu"), ("tabContainerMenu", "2"), ("cmbUser", user));
        Assert.Contains("<option value=\"7\">Claim Coordinator</option>", page);
        var approval = Box(page, "42", "chkbox");
        page = await browser.Post("btnUpdate", ("cmbUser", user), ("ddlUserRole", "7"), (approval, "on"));
        Assert.Contains("Access rights saved successfully.", page);
        var sso = Directory.GetFiles(Path.Combine(data, "sso")).Select(File.ReadAllText).Single(f => f.Contains("\"ClientUserId\":" + long.Parse(user) + ","));
        Assert.Contains("\"RoleId\":7", sso);
        Assert.Contains("\"MenuIds\":[42]", sso);
        page = await browser.Post("btnGo", ("cmbUser", user));
        Assert.True(Ticked(page, approval));
        Assert.False(Ticked(page, Box(page, "41", "chkbox")));
        Assert.Contains("<option selected=\"selected\" value=\"7\">Claim Coordinator</option>", page);
    }

    [Fact]
    public async Task GoWithoutAUserTypeIsRefused()
    {
        var browser = await Browser.AdminOnMenu();
        using var _ = browser;
        await browser.Open("UserAccessRights.aspx");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAccessFor"), ("ddlAccessFor", "1"));
        Assert.Contains("Please select the User Type", await browser.Post("btnGo"));
    }
}
