/*
 * Tests of the popup that copies one user's access rights to another. OpenPopup creates a target
 * user with Reports (35) and a source user with menu entries 1 and 1110, the second marked
 * favourite. It then works through User Access Rights as the admin would, clicks Fetch Access
 * Right for the target, and opens the URL the response script sets. The tests post btnUpdate with
 * a picked user or with the placeholder and count rows in ControlAccessRights. The group test
 * opens the popup directly with IsApplyToGroup and a new user type. It checks that a member's
 * rights are replaced and that the target with no rights gains them.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 176: Fetch Access Rights (FetchAccessRightsUsers.aspx), the popup that Control Access Rights (097's User Access
// Rights, choice 1) opens with Fetch Access Right: the chosen user gets the access rights of the user picked in it.
public class Part176Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewUser(string name)
    {
        var id = Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
        // Login is set to the id, and the id is added to the name, so each option text in the
        // popup is unique to this run.
        Run("INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive) VALUES (@Id, @Name, @Id, 'x', 1, 1)", ("@Id", id), ("@Name", name + " " + id));
        return id;
    }

    /// <summary>
    /// controls is concatenated into the IN list, so callers pass comma-separated control ids such
    /// as "1, 1110". The result is how many of those the user holds.
    /// </summary>
    static int Rights(string user, string controls) =>
        Convert.ToInt32(Run("SELECT COUNT(*) FROM ControlAccessRights WHERE UserId = @U AND ControlId IN (" + controls + ")", ("@U", user)));

    // The target user has Reports (35); the source user has the main menu (1) and Retail Master Listing (1110).
    static async Task<(Browser Browser, string Target, string Source)> OpenPopup()
    {
        string target = NewUser("176 Target"), source = NewUser("176 Source");
        Run("INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (35, @U, 0)", ("@U", target));
        Run("INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1, @U, 0); INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1110, @U, 1)", ("@U", source));
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-60.000");
        Assert.Contains("go('UserAccessRights.aspx')", await browser.Post("Btn-1970.000"));
        await browser.Open("UserAccessRights.aspx");
        // Posting __EVENTTARGET imitates the dropdown's own postback. The two lists are set in
        // this order, each in its own round trip.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlAccessFor"), ("ddlAccessFor", "1"));
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbAccessFor"), ("cmbAccessFor", "Selsalix Users"));
        // The Fetch answer is script that sets mywin.location.href, and the regex captures the
        // quoted URL from it.
        var url = Regex.Match(await browser.Post("btnFetchAccessRight", ("cmbUser", target)), "mywin.location.href='([^']*)'").Groups[1].Value;
        Assert.StartsWith("FetchAccessRightsUsers.aspx?UserId=" + target, url);
        // Spaces in the captured URL are escaped before it is opened.
        var page = await browser.Open(url.Replace(" ", "%20"));
        Assert.Contains("<option value=\"" + source + "\">176 Source " + source + "</option>", page);
        // The target user is left out of the popup's own list.
        Assert.DoesNotContain("value=\"" + target + "\"", page);
        return (browser, target, source);
    }

    [Fact]
    public async Task UpdateGivesTheUserThePickedUsersRights()
    {
        var (browser, target, source) = await OpenPopup();
        using var _ = browser;
        var page = await browser.Post("btnUpdate", ("ddlUser", source));
        Assert.Contains("Access rights saved successfully.", page);
        Assert.Contains("window.opener.document.getElementById('btnGo').click()", page);
        // Replacement, not merging: the target ends with exactly 1 and 1110, loses 35, and keeps
        // 1110's favourite flag.
        Assert.Equal(2, Rights(target, "1, 1110"));
        Assert.Equal(0, Rights(target, "35"));
        Assert.True(Convert.ToBoolean(Run("SELECT IsFavoriteMenu FROM ControlAccessRights WHERE UserId = @U AND ControlId = 1110", ("@U", target))));
    }

    [Fact]
    public async Task UpdateWithoutAPickedUserLeavesTheRights()
    {
        var (browser, target, _) = await OpenPopup();
        using var __ = browser;
        // "Select User" is the list's placeholder, so no rights may change.
        var page = await browser.Post("btnUpdate", ("ddlUser", "Select User"));
        Assert.DoesNotContain("Access rights saved successfully.", page);
        Assert.Equal(1, Rights(target, "35"));
        Assert.Equal(0, Rights(target, "1, 1110"));
    }

    // Apply to Group (UserTypeId): every user of that type gets the picked user's rights in place of the ones they had,
    // also when the user the popup was opened for has none.
    [Fact]
    public async Task ApplyToGroupReplacesEachMembersRights()
    {
        int type = Random.Shared.Next(100000, int.MaxValue);
        string group = "176 Group " + type, target = NewUser("176 Target"), member = NewUser("176 Member"), source = NewUser("176 Source");
        // All three users, the source included, are moved into the new type, so the group is
        // target, member and source.
        Run("INSERT INTO UserType (Id, UserName, UserGroup) VALUES (@T, @G, @G); UPDATE UserMaster SET Type = @T WHERE Id IN (@A, @B, @S)",
            ("@T", type), ("@G", group), ("@A", target), ("@B", member), ("@S", source));
        // The target is given no rights here, the case the comment above names. The member starts
        // with 1 and 35.
        Run("INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1, @B, 0); INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (35, @B, 0);" +
            "INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1, @S, 0); INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (1110, @S, 1)", ("@B", member), ("@S", source));
        try
        {
            using var browser = await Browser.AdminOnMenu();
            // The group name is escaped because it contains spaces, and UserTypeId selects whose
            // rights are replaced.
            await browser.Open("FetchAccessRightsUsers.aspx?UserId=" + target + "&Type=" + Uri.EscapeDataString(group) + "&IsApplyToGroup=true&UserTypeId=" + type);
            Assert.Contains("Access rights saved successfully.", await browser.Post("btnUpdate", ("ddlUser", source)));
            Assert.Equal(2, Rights(member, "1, 1110"));
            Assert.Equal(0, Rights(member, "35"));
            Assert.Equal(2, Rights(target, "1, 1110"));
        }
        finally
        {
            // Only the user type is removed; the users and their rights rows stay, kept apart by
            // their random ids.
            Run("DELETE FROM UserType WHERE Id = @T", ("@T", type));
        }
    }
}
