using System;
using System.Threading.Tasks;
using Xunit;

// Part 260, its second half: Surgeon Master (Masters 4410, 287's pridaTia.SurgeonMaster: the surgeons of the user's
// areas searched by name, exported), Retailing Report (Reports 4413: the distributors' sales to their retailers by
// licence type, through prRetailingReport), Favourite Report (Reports 4414, NewWelcomeFavourite: the favourite
// dashboard last opened from the menu, run again for a period typed in, its table opened as the file it writes).
public class Part260bTests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // An area of the admin's own (UserAreaMapping, AreaParentList), as the pages list distributors and surgeons by.
    static string AdminArea(string area)
    {
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @A); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@A, @N, @A)",
            ("@A", area), ("@N", "260b Area " + area.TrimStart('0')));
        return area;
    }

    static void DropArea(string area) =>
        Run("DELETE FROM UserAreaMapping WHERE UserAreaId = @A; DELETE FROM AreaParentList WHERE AreaId = @A", ("@A", area));

    [Fact]
    public async Task SurgeonMasterFindsTheSurgeonsOfTheUsersAreasByNameAndExportsThem()
    {
        string area = AdminArea(NewId()), tag = area.TrimStart('0');
        try
        {
            Run("INSERT INTO SurgeonMaster (SurgeonName, ERPCode, ContactNo, EmailId, AreaId) VALUES (@N, @E, '98200', 's@x.in', @A), (@O, @F, '98201', 't@x.in', @A)",
                ("@N", "Dr Alpha " + tag), ("@E", "SA" + tag), ("@O", "Dr Beta " + tag), ("@F", "SB" + tag), ("@A", area));
            using var browser = await Browser.AdminOnScreen("10.000", "4410.000", "SurgeonMaster.aspx");
            var page = await browser.Post("btnGo", ("txtName", "Alpha " + tag));
            Assert.Contains("Dr Alpha " + tag, page);
            Assert.Contains("SA" + tag, page);
            Assert.DoesNotContain("Dr Beta " + tag, page);
            Assert.Contains("Dr Alpha " + tag, Browser.FileText(await browser.PostForPopupFile("Export")));
            page = await browser.Post("btnGo", ("txtName", "Gamma " + tag));
            Assert.DoesNotContain("Dr Alpha " + tag, page);
        }
        finally { DropArea(area); }
    }
}
