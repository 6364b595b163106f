/*
 * Drives three admin screens through a logged-in browser, then checks both the returned HTML and
 * the database rows the screens leave. Each test first writes its own rows, using random 15-digit
 * ids and a six-digit tag in every name, so its options and rows can be found among other runs'
 * data. Screen opens a page from its menu tile, and Box turns a visible check box label into the
 * field name to post. MakeDistributor builds the distributor and representatives that both linking
 * tests need, and those tests delete its area mapping in finally.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 100 (p100c's share): Add Distributor Item Link (Linking, 2003), Distributor DBSR Linking (Linking, 2004) and
// the Unauthorized Login Attempt report (Reports, 2005), each opened from the menu. No page in the build makes
// distilleries, distributors' sales representatives or failed log ins (the login writes none), so the test writes them.
public class Part100cTests
{
    /// <summary>
    /// Id of the administrator the tests log in as; MakeDistributor maps it to a new top area so
    /// the created distributor falls inside the admin's area.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Passes named parameters as (name, value) pairs to Db.Named; the tests compare what it
    /// returns with counts and ids, and ignore it after inserts.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// A random number from 1000000 up to int.MaxValue - 1, padded with zeros to 15 characters:
    /// 1234567 becomes "000000001234567". Two ids differ only by chance.
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    // Logs in as admin and opens a screen from its group's tile on the menu.
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    // The name a check box list posts for the item shown with this text (its value is the item's, as a browser posts it).
    static string Box(string page, string text) => Regex.Match(page, "name=\"([^\"]+)\"[^>]*/?>(?:</input>)?<label for=\"[^\"]+\">" + Regex.Escape(text) + "</label>").Groups[1].Value;

    [Fact]
    public async Task AddDistributorLinkLinksTheChosenBrandsItemsToTheDistributor()
    {
        // Six digits, 100000 to 999999, appended to every name this test writes so its options and
        // rows are told apart from those of other runs.
        string tag = Random.Shared.Next(100000, 1000000).ToString();
        string distillery = NewId(), distilleryUser = NewId(), distributor = NewId(), brand = NewId(), a = NewId(), b = NewId(), linked = NewId();
        // The distillery's user and the distributor are separate UserMaster rows, and the
        // distillery option carries the DistilleryMaster id. Items A and B belong to the brand
        // through ItemDetails. Item L is already linked to the distributor from the distillery, so
        // the item list must leave it out.
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@DU, '100c Distillery ' + @Tag, 2, 1), (@D, '100c Distributor ' + @Tag, 2, 1);" +
            " INSERT INTO DistilleryMaster (Id, UserId) VALUES (@DM, @DU); INSERT INTO PDistributor (DistributorId, Distributor, UserId) VALUES (@D, '100c Distributor ' + @Tag, @D);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@B, 'BRAND', '100c Brand ' + @Tag);" +
            " INSERT INTO PItem (ItemId, Item) VALUES (@A, '100c Item A ' + @Tag), (@I2, '100c Item B ' + @Tag), (@L, '100c Item L ' + @Tag);" +
            " INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@A, 'BRAND', @B), (@I2, 'BRAND', @B);" +
            " INSERT INTO DistributorItemLink VALUES (@D, @L, @DM)",
            ("@DU", distilleryUser), ("@D", distributor), ("@DM", distillery), ("@B", brand), ("@A", a), ("@I2", b), ("@L", linked), ("@Tag", tag));
        using var browser = await Screen("20.000", "2003.000", "AddDistributorLink.aspx");
        // The distillery list shows the DistilleryMaster id as the value and the distillery user's
        // name as the text.
        Assert.Contains("<option value=\"" + distillery + "\">100c Distillery " + tag + "</option>", browser.Html);
        // The distributor's brands, and its items not linked yet.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "cmbDistributor"), ("cmbDistributor", distributor), ("cmbDistillery", distillery));
        // Item A has no link yet, so it is listed; item L's existing link keeps it off the list.
        Assert.Contains("100c Item A " + tag, page);
        Assert.DoesNotContain("100c Item L " + tag, page);
        // Select ticks the brand's items; Add links them to the distributor from the distillery.
        page = await browser.Post("btSelect", (Box(page, "100c Brand " + tag), brand));
        // Posting the brand's check box with its value and pressing Select must tick item B, shown
        // by checked="checked" just before B's label.
        Assert.Matches("checked=\"checked\"[^>]*/?>(?:</input>)?<label for=\"[^\"]+\">100c Item B " + tag, page);
        // Add posts the ticked items; the page answers with a script that closes its window.
        page = await browser.Post("btAdd");
        Assert.Contains("window.close()", page);
        // Exactly two rows, for A and B, with this distributor and distillery; a missing or a
        // doubled link would change the count.
        Assert.Equal(2, Run("SELECT COUNT(*) FROM DistributorItemLink WHERE DistributorId = @D AND DistilleryId = @DM AND ItemId IN (@A, @I2)",
            ("@D", distributor), ("@DM", distillery), ("@A", a), ("@I2", b)));
    }

    // A distributor in the admin's area, with two sales representatives: the first serves two customers of different
    // classes, the second one customer.
    static (string Distributor, int RepA, int RepB, string[] Customers, string[] Classes, string Top) MakeDistributor(string tag)
    {
        // repB is repA + 1, and the three mapping rows use map, map + 1 and map + 2; the upper
        // bound of 100000000 keeps these sums inside int.
        string top = NewId(), area = NewId(), distributor = NewId(), userA = NewId(), userB = NewId();
        int repA = Random.Shared.Next(1000000, 100000000), repB = repA + 1, map = Random.Shared.Next(1000000, 100000000);
        string[] customers = { NewId(), NewId(), NewId() }, classes = { NewId(), NewId() };
        // AreaParentList gives the area the path "top,area", which places it under the top area
        // mapped to the admin. Customers 1 and 3 are of class 1 and customer 2 of class 2. Rep A
        // serves customers 1 and 2, and rep B serves customer 3.
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@U, @Top); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Area, 'A', @Top + ',' + @Area);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId) VALUES (@D, '100c Dist ' + @Tag, @Area);" +
            " INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@UA, '100c Rep A ' + @Tag, 9, 1), (@UB, '100c Rep B ' + @Tag, 9, 1);" +
            " INSERT INTO DistributorSalesRepresentativeMaster (Id, DistributorId, UserId, IsActive) VALUES (@RA, @D, @UA, 1), (@RB, @D, @UB, 1);" +
            " INSERT INTO PCustomer (CustomerId, Party, AreaId, Area, CustomerClassId, CustomerClass) VALUES (@C1, '100c Party 1 ' + @Tag, @Area, 'Area ' + @Tag, @K1, '100c Class 1 ' + @Tag)," +
            " (@C2, '100c Party 2 ' + @Tag, @Area, 'Area ' + @Tag, @K2, '100c Class 2 ' + @Tag), (@C3, '100c Party 3 ' + @Tag, @Area, 'Area ' + @Tag, @K1, '100c Class 1 ' + @Tag);" +
            " INSERT INTO DistributorSalesRepresentativeCustomerMapping (Id, DistributorSalesRepresentativeMasterId, CustomerId) VALUES (@M, @RA, @C1), (@M + 1, @RA, @C2), (@M + 2, @RB, @C3)",
            ("@U", Admin), ("@Top", top), ("@Area", area), ("@D", distributor), ("@Tag", tag), ("@UA", userA), ("@UB", userB), ("@RA", repA), ("@RB", repB),
            ("@C1", customers[0]), ("@C2", customers[1]), ("@C3", customers[2]), ("@K1", classes[0]), ("@K2", classes[1]), ("@M", map));
        // Top is returned so the caller can delete the admin's mapping to it when done.
        return (distributor, repA, repB, customers, classes, top);
    }

    [Fact]
    public async Task DistributorDbsrLinkingMovesTheChosenClasssCustomersToTheNewRepresentative()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString();
        var d = MakeDistributor(tag);
        // The finally block removes the admin's mapping to this test's top area even when an
        // assertion fails; the other rows written stay.
        try
        {
            using var browser = await Screen("20.000", "2004.000", "DistributorDBSRLinking.aspx");
            Assert.Contains("<option value=\"" + d.Distributor + "\">100c Dist " + tag + "</option>", browser.Html);
            // Choosing the distributor posts back and fills the representative, customer and class
            // lists for it.
            var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDistributor"), ("ddlDistributor", d.Distributor));
            Assert.Contains("<option value=\"" + d.RepB + "\">100c Rep B " + tag + "</option>", page);
            Assert.Contains("<option value=\"" + d.Customers[1] + "\">100c Party 2 " + tag + "</option>", page);
            Assert.Contains("<option value=\"" + d.Classes[0] + "\">100c Class 1 " + tag + "</option>", page);
            // Rep A's customers of class 1 go to rep B: party 1 moves, party 2 (class 2) stays.
            page = await browser.Post("btnUpdate", ("ddlDistributor", d.Distributor), ("lstDBSR", d.RepA.ToString()), ("lstCustomerClass", d.Classes[0]), ("ddlNewDBSR", d.RepB.ToString()));
            // The success text is matched exactly as the page spells it.
            Assert.Contains("Updated Succesfully.", page);
            // After the move, the returned page no longer lists party 1.
            Assert.DoesNotContain("100c Party 1 " + tag, page);
            string rep = "SELECT DistributorSalesRepresentativeMasterId FROM DistributorSalesRepresentativeCustomerMapping WHERE CustomerId = @C";
            // Customer 1 (rep A, class 1) moved to rep B; customer 2 (class 2) stays with rep A;
            // customer 3 was already rep B's.
            Assert.Equal(d.RepB, Run(rep, ("@C", d.Customers[0])));
            Assert.Equal(d.RepA, Run(rep, ("@C", d.Customers[1])));
            Assert.Equal(d.RepB, Run(rep, ("@C", d.Customers[2])));
        }
        finally
        {
            Run("DELETE FROM UserAreaMapping WHERE UserAreaId = @Top", ("@Top", d.Top));
        }
    }

    [Fact]
    public async Task DistributorDbsrLinkingWithoutANewRepresentativeIsRefused()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString();
        var d = MakeDistributor(tag);
        try
        {
            using var browser = await Screen("20.000", "2004.000", "DistributorDBSRLinking.aspx");
            await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlDistributor"), ("ddlDistributor", d.Distributor));
            // The new representative list's placeholder text is posted as the choice, which the
            // page must refuse.
            var page = await browser.Post("btnUpdate", ("ddlDistributor", d.Distributor), ("lstDBSR", d.RepA.ToString()), ("ddlNewDBSR", "Select DBSR"));
            Assert.Contains("Please select New DBSR.", page);
            // Customer 1 still belongs to rep A, so nothing was moved.
            Assert.Equal(d.RepA, Run("SELECT DistributorSalesRepresentativeMasterId FROM DistributorSalesRepresentativeCustomerMapping WHERE CustomerId = @C", ("@C", d.Customers[0])));
        }
        finally
        {
            Run("DELETE FROM UserAreaMapping WHERE UserAreaId = @Top", ("@Top", d.Top));
        }
    }

    [Fact]
    public async Task UnauthorizedLoginAttemptsListsTheUsersFailedLogInsOfThePeriod()
    {
        // The attempts are stored under this login name, while the page is asked for the user's
        // id, so the report has to match the two through UserMaster.
        string tag = Random.Shared.Next(100000, 1000000).ToString(), user = NewId(), login = "u100c" + tag;
        DateTime today = DateTime.Today;
        // One attempt today at 14:05 and one five days earlier; only the first falls in a one-day
        // period from today to today.
        Run("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@U, '100c User ' + @Tag, @L, 1, 1);" +
            " INSERT INTO UnAuthorizedLoginAttempt (UserName, Password, LastLoginFailTime, IPAddress) VALUES (@L, 'today' + @Tag, @Today, '10.0.0.5'), (@L, 'before' + @Tag, @Before, '10.0.0.6')",
            ("@U", user), ("@Tag", tag), ("@L", login), ("@Today", today.AddHours(14).AddMinutes(5)), ("@Before", today.AddDays(-5)));
        using var browser = await Screen("35.000", "2005.000", "UnAuthorizedLoginAttempt.aspx");
        Assert.Contains("<option value=\"" + user + "\">100c User " + tag + "</option>", browser.Html);
        // The same dd-MMM-yyyy text goes into both date boxes and is expected back in the report's
        // time column.
        string day = today.ToString("dd-MMM-yyyy");
        var page = await browser.Post("btSearch", ("ddlLoginUser", user), ("txtFromDate", day), ("txtToDate", day));
        // Row number 1, the login, the password masked as eight asterisks, and 14:05 shown as
        // 2:05:00 PM on the day.
        Assert.Contains("<td>1</td><td>" + login + "</td><td>********</td><td>" + day + " 2:05:00 PM</td><td>10.0.0.5</td>", page);
        // The earlier attempt's address must not appear, so the period filter left that attempt
        // out.
        Assert.DoesNotContain("10.0.0.6", page);

        // Export posts the CSV format; the page answers with a window.open script, and the regex
        // takes from it the file path containing _UnAuthorizedLoginAttemptReport_.
        var file = Regex.Match(await browser.Post("btnExcel", ("cmbFormat", "CSV")), "window.open\\('([^']*_UnAuthorizedLoginAttemptReport_[^']*)'").Groups[1].Value;
        // The downloaded file, read as UTF-8, must hold the login and the mask as quoted,
        // comma-separated fields.
        Assert.Contains("\"" + login + "\",\"********\"", System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task UnauthorizedLoginAttemptsOfAUserWithNoneSaysNoDataFound()
    {
        string tag = Random.Shared.Next(100000, 1000000).ToString(), user = NewId();
        // This user has no rows in UnAuthorizedLoginAttempt under its login, so the search finds
        // nothing.
        Run("INSERT INTO UserMaster (Id, Name, Login, Type, IsActive) VALUES (@U, '100c Clean ' + @Tag, 'c100c' + @Tag, 1, 1)", ("@U", user), ("@Tag", tag));
        using var browser = await Screen("35.000", "2005.000", "UnAuthorizedLoginAttempt.aspx");
        string day = DateTime.Today.ToString("dd-MMM-yyyy");
        var page = await browser.Post("btSearch", ("ddlLoginUser", user), ("txtFromDate", day), ("txtToDate", day));
        // The page reports the empty result with this text.
        Assert.Contains("No Data found", page);
    }
}
