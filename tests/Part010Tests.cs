/*
 * Exercises a batch of master, linking and report screens by logging in on the login page, walking
 * the menu to each screen's tile and posting its forms, then checking the returned HTML,
 * downloaded files and the rows left in SQL Server. Tests seed what a screen reads with Run on a
 * short-lived connection from Db, using MakeUser, MakeArea and MakeDistributor for the shapes
 * several tests share. Every name is marked with a random Tag so that one run's rows don't match
 * another's. Seeding comes before OpenFromMenu, because tests check dropdowns in the page as first
 * served.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 010: its screens, each opened from its menu tile. Where no page in the build makes the rows a screen
// reads, the test writes them to the database stand-in.
public class Part010Tests
{
    /// <summary>
    /// User id that seeded rows hang from: areas are mapped to it, salesmen are placed under it,
    /// and saves made while logged in as admin are expected to record it.
    /// </summary>
    const string Admin = "000000000000001";

    /// <summary>
    /// Ten upper-case hex characters from a new Guid. MakeDistributor relies on that length, since
    /// the "R", "A", "X" or "Y" prefix plus tag plus "0000" comes to 15 characters.
    /// </summary>
    static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();

    // A SUBGROUPMASTER id as the program makes them (GenClass.GetNextID reads the largest as a number): zero-filled digits.
    static string NumId() => Random.Shared.Next(100_000_000, 1_000_000_000).ToString().PadLeft(15, '0');

    /// <summary>
    /// Opens a new connection to SalesDB on the local host, on the SQL_PORT port or 1433, and the
    /// caller disposes it.
    /// </summary>
    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    static object Run(SqlConnection conn, string sql, params object[] values)
    {
        using var cmd = new SqlCommand(sql, conn);
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        return cmd.ExecuteScalar();
    }

    // Logs in, opens the group's tile on the menu and the screen's tile, and opens the page that it leads to.
    static async Task<Browser> OpenFromMenu(string group, string screen, string page, string login = "admin", string password = "admin")
    {
        // A new Browser has no session, so every test logs in again.
        var browser = new Browser();
        await browser.Open("Login.aspx");
        // A failed login is not checked here; it shows up later, when the screen tile's answer
        // lacks the go() script.
        await browser.Post("btLogin", ("txtUserId", login), ("txtPassword", password));
        await browser.Open("Menu.aspx");
        await browser.Post("MenuBtn-" + group);
        // The screen tile must answer with script calling go with the page, which shows that the
        // menu offers the screen to this user; the page is then opened directly.
        Assert.Contains("go('" + page + "')", await browser.Post("Btn-" + screen));
        await browser.Open(page);
        return browser;
    }

    [Fact]
    public async Task ItemClassAddsTheClassAndClosesItsWindow()
    {
        string tag = Tag();
        using var browser = await OpenFromMenu("10.000", "1100.000", "AddNewItemClass.aspx?Group=ITEMCLASS&ID=");
        // Name, alias and ERP code all carry the tag, so the saved row can be found by the name
        // and ERP code and its alias compared.
        var result = await browser.Post("btnAdd", ("txtName", "010 Class " + tag), ("txtAlias", "010 " + tag), ("txtErpCode", "E" + tag));
        Assert.Contains("window.close()", result);
        using var conn = Db();
        Assert.Equal("010 " + tag, Run(conn, "SELECT Alias FROM SubGroupMaster WHERE GroupId = 'ITEMCLASS' AND Name = @p0 AND ERPCode = @p1", "010 Class " + tag, "E" + tag));
    }

    [Fact]
    public async Task ItemClassWithoutAnAliasAddsNothing()
    {
        string tag = Tag();
        using var browser = await OpenFromMenu("10.000", "1100.000", "AddNewItemClass.aspx?Group=ITEMCLASS&ID=");
        var result = await browser.Post("btnAdd", ("txtName", "010 Class " + tag), ("txtAlias", ""));
        // With an empty alias the page must stay open rather than answer with the close script.
        Assert.DoesNotContain("window.close()", result);
        using var conn = Db();
        // No row with that name may exist in any group, not only in ITEMCLASS.
        Assert.Equal(0, Convert.ToInt32(Run(conn, "SELECT COUNT(*) FROM SubGroupMaster WHERE Name = @p0", "010 Class " + tag)));
    }

    // A user of the test's own, placed on an area, with the rights to the given screens.
    static string MakeUser(SqlConnection conn, string tag, string areaId, params string[] screens)
    {
        string id = NumId();
        // A type 2, active user with LoginStatus 0, login "u" plus the tag, on the given area.
        // Db.Pw is written into the SQL text rather than bound as a parameter.
        Run(conn, "INSERT INTO UserMaster (Id, Name, Login, Password, Type, IsActive, LoginStatus, AreaId) VALUES (@p0, @p1, @p2, '" + global::Db.Pw + "', 2, 1, 0, @p3)", id, "010 User " + tag, "u" + tag, areaId);
        foreach (var screen in screens)
            Run(conn, "INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (@p0, @p1, 0)", decimal.Parse(screen), id);
        return id;
    }

    static void MakeArea(SqlConnection conn, string id, string name, string parentId, string levelId)
    {
        // An area is a SubGroupMaster row in group AREA plus an AreaTree row; an empty parentId
        // makes it a top area.
        Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, '')", id, name);
        Run(conn, "INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, @p1, @p2, 0)", id, parentId, levelId);
    }

    [Fact]
    public async Task SelectAreaShowsTheUsersAreaAndItsChildrenAndKeepsTheCheckedOne()
    {
        string tag = Tag(), zone = NumId(), north = NumId();
        using (var conn = Db())
        {
            // The zone is a top area on level 1, and north sits under it on level 2.
            MakeArea(conn, zone, "010 Zone " + tag, "", "1");
            MakeArea(conn, north, "010 North " + tag, zone, "2");
            // The user is placed on the zone and given rights to group 10 and screen 1101, so the
            // menu walk in OpenFromMenu passes for this user.
            MakeUser(conn, tag, zone, "10.000", "1101.000");
        }
        // Logs in as the seeded user instead of admin, so the tree shows that user's area.
        using var browser = await OpenFromMenu("10.000", "1101.000", "WebForm1.aspx", "u" + tag, "pw");
        Assert.Contains("010 Zone " + tag, browser.Html);
        // Areas under the user's area stay hidden until its node is expanded.
        Assert.DoesNotContain("010 North " + tag, browser.Html);
        // The area's expand link (Mono's TreeView names the node by its index path) lists the areas under it.
        var expanded = await browser.Post("none", ("__EVENTTARGET", "tvCategories"), ("__EVENTARGUMENT", "ec|0"));
        // The expand postback must bring the child area into the page.
        Assert.Contains("010 North " + tag, expanded);
        // Checking the child area keeps it for the opener and runs the page's toCheck().
        Assert.Contains("toCheck();", await browser.Post("none", ("tvCategories_cs_0_0", "on")));
    }

    [Fact]
    public async Task AssetActivityProviderGivesTheCheckedSalesmanAccess()
    {
        string tag = Tag(), name = "010 Salesman " + tag, salesman;
        using (var conn = Db())
        {
            // No area and no screen rights; only the name and the place under Admin matter to this
            // screen.
            salesman = MakeUser(conn, tag, "");
            Run(conn, "UPDATE UserMaster SET Name = @p0 WHERE Id = @p1", name, salesman);
            Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", salesman, Admin);
        }
        using var browser = await OpenFromMenu("60.000", "1102.000", "AssetActivityProvider.aspx");
        // Each item in the checkbox list has a name of the form chkUser$ plus an index, the user's
        // id as value, and a label with the name. The box is found by matching both id and name,
        // and an empty result fails the check below.
        var box = Regex.Match(browser.Html, "name=\"(chkUser\\$\\d+)\" value=\"" + salesman + "\" /><label[^>]*>" + name + "<").Groups[1].Value;
        Assert.NotEmpty(box);
        // Posting the box's name with the id checks it for the assign.
        var result = await browser.Post("btnAssign", (box, salesman));
        // After the assign, the allocated list must show the salesman checked.
        Assert.Matches("name=\"chkUserAllocated\\$\\d+\" checked=\"checked\" value=\"" + salesman + "\" />", result);
        using var db = Db();
        // Exactly one Accessprovided activity row for the salesman, with the admin as its last
        // editor.
        Assert.Equal(1, Convert.ToInt32(Run(db, "SELECT COUNT(*) FROM AssetActivityDetails d, ActivityMaster a WHERE a.Id = d.ActivityId AND a.Name = 'Accessprovided' AND d.UserId = @p0 AND d.LastEditedBYId = @p1", salesman, Admin)));
    }

    [Fact]
    public async Task AssetActivityProviderGivesAccessAgainToASalesmanWhoseAccessWasRemoved()
    {
        string tag = Tag(), name = "010 Salesman " + tag, salesman;
        using (var conn = Db())
        {
            salesman = MakeUser(conn, tag, "");
            Run(conn, "UPDATE UserMaster SET Name = @p0 WHERE Id = @p1", name, salesman);
            Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", salesman, Admin);
            // Access is given and then removed, both stamped with GETDATE(), so the salesman
            // starts with access taken away.
            foreach (var activity in new[] { "Accessprovided", "AccessRemoved" })
                Run(conn, "INSERT INTO AssetActivityDetails (UserId, ActivityId, DateTime, LastEditedBYId) SELECT @p0, Id, GETDATE(), @p1 FROM ActivityMaster WHERE Name = @p2", salesman, Admin, activity);
        }
        using var browser = await OpenFromMenu("60.000", "1102.000", "AssetActivityProvider.aspx");
        var box = Regex.Match(browser.Html, "name=\"(chkUser\\$\\d+)\" value=\"" + salesman + "\" /><label[^>]*>" + name + "<").Groups[1].Value;
        Assert.NotEmpty(box);
        // Assigning again must put the salesman back in the allocated list, checked.
        Assert.Matches("name=\"chkUserAllocated\\$\\d+\" checked=\"checked\" value=\"" + salesman + "\" />", await browser.Post("btnAssign", (box, salesman)));
    }

    // A distributor in an area under an area that the admin is mapped to, with a sale and an imported file.
    static string MakeDistributor(SqlConnection conn, string tag)
    {
        // root and area are tag-based 15-character ids; for example, the tag 3F2A9C01BD gives
        // R3F2A9C01BD0000 and A3F2A9C01BD0000.
        string root = "R" + tag + "0000", area = "A" + tag + "0000", user = NumId(), distributor = NumId();
        // Only the mapping to the admin names the root; no area row is made for it.
        Run(conn, "INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@p0, @p1)", Admin, root);
        // The area's ancestor list starts with the root, which is how the admin's mapping to the
        // root reaches the area.
        Run(conn, "INSERT INTO AreaParentList (AreaId, Area, AreaAlias, AreaParentId) VALUES (@p0, @p1, @p1, @p2)", area, "010 Area " + tag, root + "," + area + ",");
        // The distributor's login user is type 3 and carries the ERP code, E plus the tag, which
        // the screens show and look up.
        Run(conn, "INSERT INTO UserMaster (Id, Name, Type, IsActive, AreaId, ERPCode) VALUES (@p0, @p1, 3, 1, @p2, @p3)", user, "010 Dist " + tag, area, "E" + tag);
        Run(conn, "INSERT INTO DistributorMaster (Id, Alias, UserId) VALUES (@p0, @p1, @p2)", distributor, "010 Dist " + tag, user);
        // PDistributor repeats the name, ERP code, user and area, tying them to the
        // DistributorMaster id that is returned.
        Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, ERPCode, UserId, AreaId, IsActive) VALUES (@p0, @p1, @p2, @p3, @p4, 1)", distributor, "010 Dist " + tag, "E" + tag, user, area);
        return distributor;
    }

    [Fact]
    public async Task UploadHistoryShowsTheDistributorsLatestDates()
    {
        string tag = Tag(), distributor;
        using (var conn = Db())
        {
            distributor = MakeDistributor(conn, tag);
            // One sale dated 5 March and last edited on 7 March.
            Run(conn, "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, LastEditDate) VALUES (@p0, 'V1', '2024-03-05', '2024-03-07')", distributor);
            // Two imported files, on 1 and 9 March, of which the later one must be reported.
            Run(conn, "INSERT INTO FileWiseHashCode (DistributorId, LastImportDate) VALUES (@p0, '2024-03-01'), (@p0, '2024-03-09')", distributor);
        }
        using var browser = await OpenFromMenu("35.000", "1103.000", "DistributorUploadHistory.aspx");
        Assert.Contains($"<option value=\"{distributor}\">010 Dist {tag}</option>", browser.Html);
        // Choosing the distributor posts back and fills the ERP code box.
        var chosen = await browser.Post("none", ("__EVENTTARGET", "ddlDistributor"), ("ddlDistributor", distributor));
        Assert.Contains($"value=\"E{tag}\"", chosen);  // its ERP code
        // The three dates come back in two formats: month/day/year for the sale's dates and
        // day-month-year for the latest upload.
        var result = await browser.Post("btnGenerate", ("ddlDistributor", distributor));
        Assert.Contains("<span id=\"lblLastInvoiceDate\">03/05/2024", result);  // its latest sale's date
        Assert.Contains("<span id=\"lblLastImportDate\">03/07/2024", result);  // when that sale came in
        Assert.Contains("<span id=\"lblLastUploadDate\">09-Mar-2024</span>", result);  // its latest file
    }

    [Fact]
    public async Task UploadHistoryRefusesAnUnknownErpCode()
    {
        using var browser = await OpenFromMenu("35.000", "1103.000", "DistributorUploadHistory.aspx");
        // Posts an ERP code that no distributor has, as the change event of the code box.
        var result = await browser.Post("none", ("__EVENTTARGET", "txtDistERPCode"), ("txtDistERPCode", "010-NO-" + Tag()));
        Assert.Contains("Invalid ERP Code", result);
    }

    [Fact]
    public async Task PasswordPolicyTellsTheRulesOfThePolicyFile()
    {
        // The policy's settings file, as the password settings screen writes it.
        var file = System.IO.Path.Combine(Browser.SiteFolder(), "PasswordPolicy.XML");
        // The settings file is written into the site's folder before the page is opened: 8 to 14
        // characters, 2 digits, 1 upper-case letter, no lower-case rule, and @ and # allowed, at
        // least 1 of them.
        System.IO.File.WriteAllText(file, "<PasswordPolicy><Policy><minLength>8</minLength><maxLength>14</maxLength><numsLength>2</numsLength>"
            + "<upperLength>1</upperLength><LowerCaseLength>0</LowerCaseLength><specialChars>@#</specialChars><specialCharLength>1</specialCharLength></Policy></PasswordPolicy>");
        // finally deletes the file, so the policy is gone again once the test ends, whether it
        // passed or failed.
        try
        {
            using var browser = await OpenFromMenu("60.000", "1104.000", "PasswordPolicyToUser.aspx");
            Assert.Contains("Provide password with minimum 8 and max 14 characters", browser.Html);
            // The page's text is matched as it stands, double spaces included.
            Assert.Contains("Password must contains  2 numeric character", browser.Html);
            Assert.Contains("Password must contains 1 upper case character", browser.Html);
            Assert.DoesNotContain("Lower case character", browser.Html);  // no rule where the file gives 0
            Assert.Contains("Special charactors allowed  that are: @#", browser.Html);
        }
        finally { System.IO.File.Delete(file); }
    }

    [Fact]
    public async Task OutletAreaLinkingMovesTheNewOutletToTheChosenArea()
    {
        string tag = Tag(), region = NumId(), east = NumId(), west = NumId();
        string distributor = NumId(), outletUser = NumId(), outlet = NumId();
        using (var conn = Db())
        {
            // The region is a top area on level 6, with the distributor in it.
            MakeArea(conn, region, "010 Region " + tag, "", "6");
            foreach (var (id, name) in new[] { (east, "010 East " + tag), (west, "010 West " + tag) })
            {
                // The ERP codes are T followed by the id from its fifth character; for example,
                // 000000123456789 gives T00123456789. The last check expects this code on the
                // outlet.
                Run(conn, "INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, ERPCode) VALUES (@p0, 'AREA', @p1, @p1, @p2)", id, name, "T" + id.Substring(4));
                // East and west both sit under the region on level '0000000007', which is what
                // puts them in the area choice for the distributor's region.
                Run(conn, "INSERT INTO AreaTree (AreaId, ParentId, LevelId, DisplayOrder) VALUES (@p0, @p1, '0000000007', 0)", id, region);
                Run(conn, "INSERT INTO AreaLevelMaster (AreaId, Area) VALUES (@p0, @p1)", id, name);
            }
            Run(conn, "INSERT INTO PDistributor (DistributorId, Distributor, AreaId, IsActive) VALUES (@p0, @p1, @p2, 1)", distributor, "010 Dist " + tag, region);
            // A new outlet from the app: inactive, still on the country's name, in the east for now.
            Run(conn, "INSERT INTO UserMaster (Id, Name, Address, Type, IsActive, AreaId) VALUES (@p0, @p1, '12 Mill Road', 4, 0, @p2)", outletUser, "010 Outlet " + tag, east);
            // The outlet starts inactive, with its area text 'INDIA', on east and with the
            // distributor as its default.
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, Area, AreaId, UserId, DefaultDistributorId, IsActive, Transfer) VALUES (@p0, @p1, 'INDIA', @p2, @p3, @p4, 0, 0)", outlet, "010 Outlet " + tag, east, outletUser, distributor);
            Run(conn, "INSERT INTO CustomerDetails (CustomerId, GroupId, SubGroupId) VALUES (@p0, 'AREA', @p1)", outlet, east);
            // The Outlets row starts with an empty area code, which the save must fill.
            Run(conn, "INSERT INTO Outlets (CustomerId, TorrarixAreaID) VALUES (@p0, '')", outlet);
        }
        using var browser = await OpenFromMenu("20.000", "1105.000", "TorrarixOutletAreaLinkingMobile.aspx");
        var found = await browser.Post("btSearch");
        // The Edit postback argument carries the row's index, taken from the outlet's row;
        // (?:(?!</tr>).)* keeps the match inside that row.
        var edit = Regex.Match(found, "010 Outlet " + tag + "(?:(?!</tr>).)*Edit\\$(\\d+)", RegexOptions.Singleline).Groups[1].Value;
        var editing = await browser.Post("none", ("__EVENTTARGET", "gdv"), ("__EVENTARGUMENT", "Edit$" + edit));
        Assert.Contains($"<option value=\"{west}\">010 West {tag}</option>", editing);  // the areas of its distributor's region
        // The grid generates the area dropdown's name, so it is found by its ending, cmbArea.
        var area = Regex.Match(editing, "<select name=\"([^\"]*cmbArea)\"").Groups[1].Value;
        // The Update postback for the same row posts west in the row's dropdown.
        var saved = await browser.Post("none", ("__EVENTTARGET", "gdv"), ("__EVENTARGUMENT", "Update$" + edit), (area, west));
        Assert.Contains("Record saved successfully.", saved);
        using var db = Db();
        // The save must reach four tables: PCustomer gets west's name and id and becomes active,
        // UserMaster moves and activates the outlet's user, CustomerDetails points to west, and
        // Outlets takes west's ERP code.
        Assert.Equal("010 West " + tag, Run(db, "SELECT Area FROM PCustomer WHERE CustomerId = @p0 AND AreaId = @p1 AND IsActive = 1", outlet, west));
        Assert.Equal(west, Run(db, "SELECT AreaId FROM UserMaster WHERE Id = @p0 AND IsActive = 1", outletUser));
        Assert.Equal(west, Run(db, "SELECT SubGroupId FROM CustomerDetails WHERE CustomerId = @p0", outlet));
        Assert.Equal("T" + west.Substring(4), Run(db, "SELECT TorrarixAreaID FROM Outlets WHERE CustomerId = @p0", outlet));
    }

    [Fact]
    public async Task TableViewListsTheRowsThatMatchItsFilters()
    {
        // other is a second distributor id, Y plus the tag plus "0000", with no rows of its own.
        string tag = Tag(), distributor, other = "Y" + tag + "0000";
        using (var conn = Db())
        {
            // The Sales table offered with a distributor dropdown and a voucher number box.
            Run(conn, "IF NOT EXISTS (SELECT * FROM ZylemTableView WHERE TableName = 'Sales') INSERT INTO ZylemTableView (TableName, DisplayColumnName, ColumnName, ExecStatement, DataType, IsMandatory) VALUES "
                + "('Sales', 'Distributor', 'DistributorId', 'select DistributorId as Id, Distributor as Name from PDistributor order by Distributor', 'dropdown', 0), "
                + "('Sales', 'Voucher', 'VoucherNumber', '', 'textbox', 0)");
            // The seeded Sales columns only take effect if no Sales entry existed in the view
            // table beforehand, because of IF NOT EXISTS.
            distributor = MakeDistributor(conn, tag);
            // V1 is this distributor's sale in range, V2 is dated before the from date, and V3
            // belongs to the other distributor.
            Run(conn, "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate) VALUES (@p0, @p2, '2024-03-05'), (@p0, @p3, '2024-02-01'), (@p1, @p4, '2024-03-05')",
                distributor, other, "V1-" + tag, "V2-" + tag, "V3-" + tag);
        }
        using var browser = await OpenFromMenu("35.000", "1106.000", "SelsalixTableView.aspx");
        // Choosing the table posts back and fills both the column list and each filter from the
        // table's rows.
        var chosen = await browser.Post("none", ("__EVENTTARGET", "ddlTable"), ("ddlTable", "Sales"));
        Assert.Contains("<option value=\"VoucherNumber\">VoucherNumber</option>", chosen);  // the table's columns
        Assert.Contains($"<option value=\"{distributor}\">010 Dist {tag}</option>", chosen);  // its distributor filter
        // The distributor filter is posted as txtDistributorId, txt plus the column name, with
        // only a from date and no to date.
        var result = await browser.Post("btnGenerate", ("ddlTable", "Sales"), ("lstColumns", "VoucherNumber"), ("txtDistributorId", distributor), ("txtFromDate", "2024-03-01"));
        Assert.Contains("V1-" + tag, result);
        Assert.DoesNotContain("V2-" + tag, result);  // before the from date
        Assert.DoesNotContain("V3-" + tag, result);  // another distributor's
        // Excel writes the rows to a file and links to it.
        var file = Regex.Match(await browser.Post("btnExcel", ("ddlTable", "Sales"), ("lstColumns", "VoucherNumber"), ("txtDistributorId", distributor), ("txtFromDate", "2024-03-01")),
            "href=\"(ManualExcelsheet/[^\"]*)\"").Groups[1].Value;
        // The exported file holds the rows as HTML table cells, the voucher left-aligned.
        Assert.Contains("<td align=left>V1-" + tag + "</td>", System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task AbcForDealersClassesTheDistributorsBySales()
    {
        string tag = Tag(), division = NumId(), item = NumId();  // pages take PItem's MAX(ItemId) as a number
        var dealers = new string[3];
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO PItem (ItemId, Item, DivisionId, Division) VALUES (@p0, @p1, @p2, @p3)", item, "010 Item " + tag, division, "010 Division " + tag);
            // Quantities of 70, 20 and 10 at a price of 10 give sales of 700, 200 and 100, a total
            // of 1000 that splits 70 %, 20 % and 10 %.
            var values = new[] { 700, 200, 100 };
            for (int i = 0; i < 3; i++)
            {
                // Each dealer's tag is the first nine characters plus its index, so the names
                // differ while the ids keep MakeDistributor's 15 characters.
                dealers[i] = MakeDistributor(conn, tag.Substring(0, 9) + i);
                // The division is marked validated for each dealer.
                Run(conn, "INSERT INTO DistributorDivisionVerification (DistributorId, DivisionId, IsValidated) VALUES (@p0, @p1, 1)", dealers[i], division);
                Run(conn, "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, PriceToStockiest) VALUES (@p0, 'V1', '2024-03-05', @p1, @p2, 10)", dealers[i], item, values[i] / 10);
            }
        }
        using var browser = await OpenFromMenu("35.000", "1107.000", "JNJABCDealers.aspx");
        Assert.Contains($"<option value=\"{division}\">010 Division {tag}</option>", browser.Html);
        // Switching the option to Date Range is its own postback, made before the report is run.
        await browser.Post("none", ("__EVENTTARGET", "cmbOption"), ("cmbOption", "Date Range"), ("ddlDistributor", "Select Distributor"), ("ddlDivision", "Select Division"));
        // All dealers are taken, with the seeded division, the March dates in the lbl fields, and
        // classing by sales.
        var result = await browser.Post("btnGo", ("cmbOption", "Date Range"), ("ddlDistributor", "Select Distributor"), ("ddlDivision", division),
            ("lblFromDt", "01-Mar-2024"), ("lblToDt", "31-Mar-2024"), ("Option", "rbSales"));
        string[] classes = { "A", "B", "C" };  // 70% of the total, the next 20%, the last 10%
        for (int i = 0; i < 3; i++)
            Assert.Matches("010 Dist " + tag.Substring(0, 9) + i + "(?:(?!</tr>).)*>\\s*" + classes[i] + "\\s*<", result);
        var file = Regex.Match(await browser.Post("btnExportExcel", ("cmbOption", "Date Range"), ("ddlDistributor", "Select Distributor"), ("ddlDivision", division),
            ("lblFromDt", "01-Mar-2024"), ("lblToDt", "31-Mar-2024"), ("Option", "rbSales")), @"window\.open\('([^']*_ABC_for_dealers_[^']*\.xls)'").Groups[1].Value;
        // The exported sheet must list the first dealer as a whole cell.
        Assert.Contains(">010 Dist " + tag.Substring(0, 9) + "0<", Browser.SheetText(await browser.Download(file)));
    }

    [Fact]
    public async Task SupplierLinkListsTheDistributorsNewCodesThatHavePurchases()
    {
        string tag = Tag(), distributor;
        using (var conn = Db())
        {
            distributor = MakeDistributor(conn, tag);
            // Three codes: N1 with a NULL TargetId, N2 with an empty one, and L1 already linked to
            // a supplier id.
            Run(conn, "INSERT INTO SupplierLink (Code, DistributorId, Name, LicenceType, LicenceNo, TargetId) VALUES "
                + "(@p1, @p0, @p4, 'DL', 'L-1', NULL), (@p2, @p0, @p5, 'DL', 'L-2', ''), (@p3, @p0, @p6, 'DL', 'L-3', 'S00000000000001')",
                distributor, "N1" + tag, "N2" + tag, "L1" + tag, "010 New One " + tag, "010 New Two " + tag, "010 Linked " + tag);
            // Only N1 has a purchase under its code.
            Run(conn, "INSERT INTO Purchases (DistributorId, VoucherNumber, VoucherDate, SupplierCode) VALUES (@p0, 'P1', '2024-03-05', @p1)", distributor, "N1" + tag);
        }
        using var browser = await OpenFromMenu("20.000", "1108.000", "SupplierLink.aspx");
        Assert.Contains($"value=\"{distributor}\"", browser.Html);
        // New codes only, with the has-sales box checked and no supplier chosen.
        var result = await browser.Post("btSearch", ("cmbDistributor", distributor), ("cmbSupplier", "Select Supplier"), ("rbnType", "New"), ("chkHasSales", "on"));
        Assert.Contains("010 New One " + tag, result);
        Assert.DoesNotContain("010 New Two " + tag, result);  // no purchases under its code
        Assert.DoesNotContain("010 Linked " + tag, result);  // already linked
        var file = Regex.Match(await browser.Post("Export", ("cmbDistributor", distributor), ("cmbSupplier", "Select Supplier"), ("rbnType", "New"), ("chkHasSales", "on")),
            @"window\.open\('([^']*_SupplierLink_[^']*\.xls)'").Groups[1].Value;
        Assert.Contains("010 New One " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task ImportLinkingLinksNewCodesAndPostsTheLinkedSales()
    {
        // The distributor id is only a tag-based string; no distributor rows are made for it.
        string tag = Tag(), distributor = "X" + tag + "0000", customer = NumId(), item = NumId();
        using (var conn = Db())
        {
            // V1 uses codes NC and NI, which have no links, while V2 (6 units) and V3 (2 units)
            // use LC and LI, which are linked.
            Run(conn, "INSERT INTO UnlinkedSales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity) VALUES "
                + "(@p0, 'V1', '2024-03-05', 'NC', 'NI', 4, 0), (@p0, 'V2', '2024-03-06', 'LC', 'LI', 6, 1), (@p0, 'V3', '2024-03-09', 'LC', 'LI', 2, 0)", distributor);
            Run(conn, "INSERT INTO CustomerLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'LC', @p1, @p2)", distributor, "010 Shop " + tag, customer);
            Run(conn, "INSERT INTO ItemLink (DistributorId, Code, Name, TargetId) VALUES (@p0, 'LI', 'Item', @p1)", distributor, item);
        }
        using var browser = await OpenFromMenu("30.000", "1109.000", "ImportLinking.aspx");
        // A single post runs the whole linking, and the page reports when it is done.
        Assert.Contains("Import Linking Completed", await browser.Post("btnPostLink"));
        using var db = Db();
        Assert.Equal("", Run(db, "SELECT TargetId FROM CustomerLink WHERE DistributorId = @p0 AND Code = 'NC'", distributor));  // new, to be linked
        Assert.Equal("", Run(db, "SELECT TargetId FROM ItemLink WHERE DistributorId = @p0 AND Code = 'NI'", distributor));
        // Only V1 may stay unlinked, since its codes have no target.
        Assert.Equal(1, Convert.ToInt32(Run(db, "SELECT COUNT(*) FROM UnlinkedSales WHERE DistributorId = @p0", distributor)));
        // The linked sales are posted to Sales against the linked customer and item: 6 + 2 = 8.
        Assert.Equal(8m, Convert.ToDecimal(Run(db, "SELECT SUM(SaleQuantity) FROM Sales WHERE DistributorId = @p0 AND CustomerId = @p1 AND ItemId = @p2", distributor, customer, item)));
        // The customer link's log must span the dates of its sales, from V2's 6 March to V3's 9
        // March.
        Assert.Equal("2024-03-06|2024-03-09", Run(db, "SELECT CONVERT(varchar(10), FromDate, 120) + '|' + CONVERT(varchar(10), ToDate, 120) FROM CustomerLog WHERE DistributorId = @p0 AND Code = 'LC' AND TargetId = @p1", distributor, customer));
    }

    [Fact]
    public async Task CustomerHistoryShowsTheCustomersSalesItemByItemThisMonth()
    {
        string tag = Tag(), customer = NumId(), one = NumId(), two = NumId();
        // The month heading is formatted with the invariant culture; for example, March 2024 gives
        // Mar-2024.
        string month = DateTime.Today.ToString("MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
        using (var conn = Db())
        {
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, PartyHistory, IsActive) VALUES (@p0, @p1, @p1, 1)", customer, "010 Party " + tag);
            // Two items of one brand, so the brand row sums both.
            Run(conn, "INSERT INTO PItem (ItemId, Item, Brand, ItemTypeAlias, IsActive) VALUES (@p0, @p2, @p4, 'BEER', 1), (@p1, @p3, @p4, 'BEER', 1)", one, two, "010 Item One " + tag, "010 Item Two " + tag, "010 Brand " + tag);
            // All sales are dated today: item one sells 5 + 2 = 7, item two 4, and the brand 11.
            Run(conn, "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity) VALUES ('X010', 'H1', @p3, @p0, @p1, 5), ('X010', 'H2', @p3, @p0, @p1, 2), ('X010', 'H3', @p3, @p0, @p2, 4)",
                customer, one, two, DateTime.Today);
        }
        using var browser = await OpenFromMenu("35.000", "9100.000", "CustomerHistory.aspx?CustID=");
        // The customer id is posted in the hidden field with a P in front.
        var result = await browser.Post("btnDisplay", ("txt_customer", "010 Party " + tag), ("hdfCustomerid", "P" + customer), ("rbnType", "1"), ("rbnOrderBy", "0"));
        Assert.Contains("<th scope=\"col\">" + month + "</th>", result);
        Assert.Matches("010 Item One " + tag + "</td>(<td[^>]*>[^<]*</td>){11}<td[^>]*>7.000</td><td[^>]*>7.000</td>", result);  // this month's, then the total
        Assert.Matches("<img ID='imgTab'[^>]*></td></tr></table></td><td>010 Brand " + tag + "</td><td>&nbsp;</td>(<td[^>]*>[^<]*</td>){11}<td[^>]*>11.000</td>", result);  // the brand's row, with its totals
        // Excel opens the history as a file beside the page; Text sends it.
        var file = Regex.Match(await browser.Post("btnExcel", ("rbnType", "1"), ("rbnOrderBy", "0")), @"window\.open\('([^']*_CustomerHistory_[^']*\.xls)'").Groups[1].Value;
        Assert.Contains("010 Item One " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
        // Text returns the history in the response body itself, which must list the second item.
        Assert.Contains("010 Item Two " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnText", ("rbnType", "1"), ("rbnOrderBy", "0"))));
    }

    [Fact]
    public async Task CustomerHistoryWithoutACustomerShowsNothing()
    {
        using var browser = await OpenFromMenu("35.000", "9100.000", "CustomerHistory.aspx?CustID=");
        var result = await browser.Post("btnDisplay", ("txt_customer", ""), ("hdfCustomerid", ""), ("rbnType", "1"), ("rbnOrderBy", "0"));
        // With no customer, the page must render no history grid at all.
        Assert.DoesNotContain("grdCustAndTotal", result);
    }

    [Fact]
    public async Task DistributorTargetVsAchievementSetsTheSalesAgainstTheTarget()
    {
        string tag = Tag(), distributor, target;
        using (var conn = Db())
        {
            distributor = MakeDistributor(conn, tag);
            Run(conn, "INSERT INTO TargetMaster (Name, DistributionLevel, TargetOf, Classification, ItemFilterApplicable, DatePeriodType, OutputColumns, InsertDate, LastEditDate) "
                + "VALUES (@p0, 1, 1, 'Total', 0, 0, 'DISTRIBUTOR,', GETDATE(), GETDATE())", "010 Target " + tag);
            // TargetMaster's id is made by the database, so it is read back by the target's name.
            target = Convert.ToString(Run(conn, "SELECT Id FROM TargetMaster WHERE Name = @p0", "010 Target " + tag));
            // The insert names no columns, so the values follow the table's column order: target,
            // distributor, March's first and last day, and a target of 100.
            Run(conn, "INSERT INTO TargetDetails VALUES (@p0, @p1, '2024-03-01', '2024-03-31', 100)", int.Parse(target), distributor);
            // March's sales are 50 and 30; last year's March sale of 40 is the base for growth.
            Run(conn, "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, SaleQuantity, ChalanNumber, ChalanDate) VALUES "
                + "(@p0, 'V1', '2024-03-05', 50, 'CH1', '2024-03-05'), (@p0, 'V2', '2024-03-20', 30, 'CH2', '2024-03-20'), (@p0, 'V0', '2023-03-10', 40, 'CH0', '2023-03-10')", distributor);
        }
        using var browser = await OpenFromMenu("35.000", "9101.000", "DistributorWiseTargetVsAchievement.aspx");
        Assert.Contains($"<option value=\"{target}\">010 Target {tag}</option>", browser.Html);
        var result = await browser.Post("btnGenerate", ("chkTargetName", target), ("rdoRowCol", "0"));
        // The row checked next shows target 100, achieved 50 + 30 = 80, variance 80 − 100 = −20,
        // last year's 40 and growth (80 − 40) / 40 = 100 %, with CH2, the later chalan.
        Assert.Contains("<td colspan='5'> 010 Target " + tag + " </td>", result);  // the target's five columns
        // Its code, name, area, latest chalan, then target, achieved, variance, last year's and growth.
        Assert.Matches($">E{tag}</td><td[^>]*>010 Dist {tag}</td><td[^>]*></td><td[^>]*>CH2</td><td[^>]*>100.00</td><td[^>]*>80.00</td><td[^>]*>-20.00</td><td[^>]*>40.00</td><td[^>]*>100.00</td>", result);
        // Export opens the report as a file beside the page; Text sends it.
        var file = Regex.Match(await browser.Post("Export", ("chkTargetName", target), ("rdoRowCol", "0")), @"window\.open\('([^']*_DistributorWiseTargetVsAchievement_[^']*\.xls)'").Groups[1].Value;
        Assert.Contains("010 Dist " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
        // Text returns the report in the response body, which must hold the distributor's name.
        Assert.Contains("010 Dist " + tag, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text", ("chkTargetName", target), ("rdoRowCol", "0"))));
    }

    [Fact]
    public async Task DistributorTargetVsAchievementWithoutATargetAsksForOne()
    {
        using var browser = await OpenFromMenu("35.000", "9101.000", "DistributorWiseTargetVsAchievement.aspx");
        // No target is checked in the post.
        Assert.Contains("Please select Target.", await browser.Post("btnGenerate", ("rdoRowCol", "0")));
    }

    [Fact]
    public async Task OutletSurveyReportListsTheSurveysOfTheChosenDistrict()
    {
        string tag = Tag();
        // The question and survey ids sit just below a random number: city is outlet − 1, and the
        // two surveys are outlet − 2 and outlet − 3.
        int outlet = Random.Shared.Next(1000000, int.MaxValue), city = outlet - 1, here = outlet - 2, there = outlet - 3;
        using (var conn = Db())
        {
            // One state with two districts, each with its own city.
            Run(conn, "INSERT INTO OutletSurveyAreaLevel (StateName, DistrictName, CityName) VALUES (@p0, @p1, @p2), (@p0, @p3, @p4)",
                "010 State " + tag, "010 District " + tag, "010 City " + tag, "010 Other District " + tag, "010 Other City " + tag);
            // Two questions on survey form 1: the outlet's name, whose heading the report shows,
            // and 'City'.
            Run(conn, "INSERT INTO EvaluationQuestionMaster (Id, QuestionHeading, EvaluationMasterID) VALUES (@p0, @p1, 1), (@p2, 'City', 1)", outlet, "010 Outlet Name " + tag, city);
            foreach (var (survey, shop, town) in new[] { (here, "010 Shop Here " + tag, "010 City " + tag), (there, "010 Shop There " + tag, "010 Other City " + tag) })
            {
                Run(conn, "INSERT INTO EvaluationQuestionAnswersMaster (ID, EvaluatorID, UserId, CreatedDate, ModifiedDate, EvaluationComplete, EvaluationMasterID) VALUES (@p0, 1, @p1, '2024-03-05', '2024-03-05', 1, 1)", survey, Admin);
                // Each survey answers a shop name and a city, and the city's name is what places
                // the survey in a district.
                Run(conn, "INSERT INTO EvaluationQuestionAnswersDetails (EvaluationQuestionAnswersMasterID, QuestionID, Answers, EvaluationMasterID) VALUES (@p0, @p1, @p2, 1), (@p0, @p3, @p4, 1)",
                    survey, outlet.ToString(), shop, city.ToString(), town);
            }
        }
        using var browser = await OpenFromMenu("35.000", "9104.000", "Outletsurveyreport.aspx");
        Assert.Contains("<option value=\"1\">Outlet Survey 1</option>", browser.Html);
        Assert.Contains($"<option value=\"{Admin}\">Administrator</option>", browser.Html);  // a surveyor
        // Choosing the state posts back and lists its districts.
        var chosen = await browser.Post("none", ("__EVENTTARGET", "ddlState"), ("ddlState", "010 State " + tag), ("ddlReport", "1"));
        Assert.Contains("010 Other District " + tag, chosen);  // the state's districts
        var result = await browser.Post("btnGo", ("ddlState", "010 State " + tag), ("lstDistrict", "010 District " + tag), ("lstUser", Admin), ("ddlReport", "1"),
            ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"));
        Assert.Contains("010 Outlet Name " + tag, result);  // the question's heading
        // Without RegexOptions.Singleline, . does not cross line breaks, so the date, surveyor,
        // district and shop must appear on one line.
        Assert.Matches("05-Mar-2024</td>.*Administrator</td>.*010 District " + tag + "</td>.*010 Shop Here " + tag + "</td>", result);
        Assert.DoesNotContain("010 Shop There " + tag, result);  // the other district's
        // The export is an image button, so its click is posted with .x and .y coordinates along
        // with the filters.
        var file = Regex.Match(await browser.Post("ImageButton1", ("ImageButton1.x", "1"), ("ImageButton1.y", "1"), ("ddlState", "010 State " + tag), ("lstDistrict", "010 District " + tag),
            ("lstUser", Admin), ("ddlReport", "1"), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024")), @"window\.open\('([^']*_OutletSurveyReport_[^']*\.xls)'").Groups[1].Value;
        Assert.Contains("010 Shop Here " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task OutletSurveyReportWithNoSurveysInTheDatesSaysSo()
    {
        using var browser = await OpenFromMenu("35.000", "9104.000", "Outletsurveyreport.aspx");
        // Dates in 1990 hold no surveys.
        var result = await browser.Post("btnGo", ("ddlReport", "1"), ("txtFromDate", "01-Jan-1990"), ("txtToDate", "31-Jan-1990"));
        Assert.Contains("No data found", result);
    }

    [Fact]
    public async Task FieldAssistSaleOrderReportListsTheOrdersOfTheUsersBelow()
    {
        string tag = Tag(), distributor, salesman, other, outlet = NumId(), item = NumId();
        using (var conn = Db())
        {
            distributor = MakeDistributor(conn, tag);
            salesman = MakeUser(conn, tag, "");
            // The second user gets tag plus X, so that its name and login differ, and it is placed
            // under nobody.
            other = MakeUser(conn, tag + "X", "");  // under nobody
            Run(conn, "INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@p0, @p1)", salesman, Admin);
            Run(conn, "INSERT INTO PCustomer (CustomerId, Party, IsActive) VALUES (@p0, @p1, 1)", outlet, "010 Outlet " + tag);
            Run(conn, "INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@p0, @p1, 1)", item, "010 Item " + tag);
            // As the field app writes them: order lines with the salesman, distributor, outlet and item.
            Run(conn, "INSERT INTO FieldAssistSaleOrders (OrderNumber, OrderDate, UserId, DistributorId, CustomerId, ItemId, Quantity, Rate) VALUES "
                + "(@p0, '2024-03-05', @p2, @p4, @p5, @p6, 5, 10), (@p1, '2024-03-20', @p2, @p4, @p5, @p6, 3, 10), (@p0 + 'X', '2024-03-06', @p3, @p4, @p5, @p6, 9, 10)",
                "O1" + tag, "O2" + tag, salesman, other, distributor, outlet, item);
        }
        // The salesman's orders are O1 (5 × 10 = 50) and O2 (3 × 10 = 30), and the other user's
        // order is O1 plus X for 9.
        using var browser = await OpenFromMenu("35.000", "9105.000", "FieldAssistSaleOrderReport.aspx");
        Assert.Contains($"<option value=\"{distributor}\">010 Dist {tag}</option>", browser.Html);
        var result = await browser.Post("btnGo", ("cmbDistributor", distributor), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"));
        // One row per order line: number, date, user, distributor, outlet, item, quantity, rate
        // and value.
        Assert.Matches($"<td>O1{tag}</td><td>05-Mar-2024</td><td>010 User {tag}</td><td>010 Dist {tag}</td><td>010 Outlet {tag}</td><td>010 Item {tag}</td><td>5.000</td><td>10.00</td><td>50.0+</td>", result);
        Assert.Contains($"<td>O2{tag}</td>", result);
        Assert.DoesNotContain($"O1{tag}X", result);  // not the user's, nor under it
        var monthly = await browser.Post("btnGo", ("cmbDistributor", distributor), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"), ("MonthWiseReportId", "on"));
        // The month-wise view sums the salesman's March orders: 2 orders, 5 + 3 = 8 units and 50 +
        // 30 = 80.
        Assert.Matches($"<td>Mar-2024</td><td>010 User {tag}</td><td>010 Dist {tag}</td><td>2</td><td>8.000</td><td>80.0+</td>", monthly);
        var file = Regex.Match(await browser.Post("btnExport", ("cmbDistributor", distributor), ("txtFromDate", "01-Mar-2024"), ("txtToDate", "31-Mar-2024"), ("MonthWiseReportId", "on")),
            @"window\.open\('([^']*_FieldAssistSaleOrders_[^']*\.xls)'").Groups[1].Value;
        // The export keeps the month-wise flag, so the file holds the summary row.
        Assert.Matches($"<td>Mar-2024</td><td>010 User {tag}</td><td>010 Dist {tag}</td><td>2</td>", System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task FieldAssistSaleOrderReportWithNoOrdersInTheDatesSaysSo()
    {
        using var browser = await OpenFromMenu("35.000", "9105.000", "FieldAssistSaleOrderReport.aspx");
        // Dates in 1990 hold no orders.
        Assert.Contains("No Record found", await browser.Post("btnGo", ("txtFromDate", "01-Jan-1990"), ("txtToDate", "31-Jan-1990")));
    }
}
