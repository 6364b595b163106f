/*
 * Tests of the distributor division verification page in add mode, each opened through the menu.
 * The two seeding tests give the admin a new top area, an area whose parent list begins with that
 * top, an active distributor in that area, and a new division. They then post btnUpdate and read
 * DistributorDivisionVerification to see whether the row was added or refused. The third test
 * posts with nothing chosen. Each seeding test's finally block removes only the division and the
 * admin's area mapping. The distributor, area and verification rows stay, kept apart by their
 * random ids.
 */
using System;
using System.Threading.Tasks;
using Xunit;

// Part 175: Distributor Division Verification Details (DistributorDivisionVerificationDetails.aspx, Linking 3840, in its
// add mode; 063's Distributor Division Verification lists what it saves): a distributor's division marked verified
// from a date; a save with no distributor or division chosen, or of a pair already there, is refused.
public class Part175Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);
    /// <summary>
    /// Gives a random number zero-padded to 15 characters, the width the tables' ids use.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    /// <summary>
    /// The menu button must emit a go() call with empty ID and DIVISIONID, and that exact URL is
    /// opened, which puts the page in add mode.
    /// </summary>
    static async Task<Browser> FromTheMenu()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-20.000");
        Assert.Contains("go('DistributorDivisionVerificationDetails.aspx?ID=&DIVISIONID=')", await browser.Post("Btn-3840.000"));
        await browser.Open("DistributorDivisionVerificationDetails.aspx?ID=&DIVISIONID=");
        return browser;
    }

    [Fact]
    public async Task DivisionVerificationIsAdded()
    {
        string top = NewId(), area = NewId(), dist = NewId(), division = NewId(), tag = NewId();
        // AreaParentId is a comma list of ancestors ending with the area itself, e.g.
        // "<top>,<area>". Mapping the admin to top is what the test expects to bring this
        // distributor into the list checked at 319.
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @Top); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Area, 'A', @Top + ',' + @Area);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@Dist, @Name, @Area, 1);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Div, 'DIVISION', @DivName, @DivName)",
            ("@Top", top), ("@Area", area), ("@Dist", dist), ("@Name", "175 Dist " + tag), ("@Div", division), ("@DivName", "175 Division " + tag));
        try
        {
            using var browser = await FromTheMenu();
            Assert.Contains("175 Dist " + tag, browser.Html);
            Assert.Contains("175 Division " + tag, browser.Html);
            // "on" is the value a ticked checkbox posts. A successful save answers with script
            // that closes the popup, and the date 5-Jun-2019 must be stored as 5 June 2019.
            Assert.Contains("self.window.close()", await browser.Post("btnUpdate", ("ddlDistributor", dist), ("ddlDivision", division), ("chkIsValidated", "on"), ("lblFromDt", "5-Jun-2019")));
            Assert.True(Convert.ToBoolean(Run("SELECT IsValidated FROM DistributorDivisionVerification WHERE DistributorId = @D AND DivisionId = @V", ("@D", dist), ("@V", division))));
            Assert.Equal(new DateTime(2019, 6, 5), Convert.ToDateTime(Run("SELECT ValidatedFromDate FROM DistributorDivisionVerification WHERE DistributorId = @D AND DivisionId = @V", ("@D", dist), ("@V", division))));
        }
        finally
        {
            Run("DELETE FROM SubGroupMaster WHERE Id = @Div; DELETE FROM UserAreaMapping WHERE UserAreaId = @Top", ("@Div", division), ("@Top", top));
        }
    }

    [Fact]
    public async Task DivisionVerificationOfAPairAlreadyThereIsRefused()
    {
        string top = NewId(), area = NewId(), dist = NewId(), division = NewId(), tag = NewId();
        // This time the pair is seeded unvalidated. The post at 343 must be refused, and the row
        // count must stay at one.
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES ('000000000000001', @Top); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Area, 'A', @Top + ',' + @Area);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@Dist, @Name, @Area, 1);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@Div, 'DIVISION', @DivName, @DivName);" +
            " INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated, ValidatedFromDate) VALUES (@Dist, @Div, 0, '2019-06-05')",
            ("@Top", top), ("@Area", area), ("@Dist", dist), ("@Name", "175 Dist " + tag), ("@Div", division), ("@DivName", "175 Division " + tag));
        try
        {
            using var browser = await FromTheMenu();
            Assert.Contains("Same entry already exist", await browser.Post("btnUpdate", ("ddlDistributor", dist), ("ddlDivision", division), ("chkIsValidated", "on"), ("lblFromDt", "5-Jun-2019")));
            Assert.Equal(1L, Convert.ToInt64(Run("SELECT COUNT(*) FROM DistributorDivisionVerification WHERE DistributorId = @D AND DivisionId = @V", ("@D", dist), ("@V", division))));
        }
        finally
        {
            Run("DELETE FROM SubGroupMaster WHERE Id = @Div; DELETE FROM UserAreaMapping WHERE UserAreaId = @Top", ("@Div", division), ("@Top", top));
        }
    }

    [Fact]
    public async Task DivisionVerificationWithNothingChosenIsRefused()
    {
        using var browser = await FromTheMenu();
        // Nothing is posted but the button, and the message starts with "Please Select " followed
        // by what is missing.
        var page = await browser.Post("btnUpdate");
        Assert.Contains("Please Select ", page);
        Assert.DoesNotContain("self.window.close()", page);
    }
}
