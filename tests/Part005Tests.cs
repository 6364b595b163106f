/*
 * Tests screens opened from the admin's menu, one or two facts each. A fact first writes what the
 * screen reads, through Run into the database or, for the target report, as a JSON file in a
 * folder, then opens the screen with Screen, posts its form and checks the returned HTML, the
 * database, or a downloaded export. Random ids from Tag and Id15 keep each fact's rows apart, and
 * names carry the same tag so assertions can find them. The data must be written before Screen,
 * since lists checked right after opening already hold it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 005's screens, each opened from the menu (Database/Data/ControlMaster.sql, 1050-1059). Where no page in
// the build makes what a screen reads, the test writes it to the database stand-in.
public class Part005Tests
{
    /// <summary>
    /// User id that written rows are hung under as parent, area owner or division salesman; one
    /// fact also rewrites its security answer and another counts its UserMaster row.
    /// </summary>
    const string Admin = "000000000000001";

    static SqlConnection Db()
    {
        var port = Environment.GetEnvironmentVariable("SQL_PORT") ?? "1433";
        var conn = new SqlConnection($"Data Source=127.0.0.1,{port};Initial Catalog=SalesDB;User ID=sa;Password=sa;Encrypt=false");
        conn.Open();
        return conn;
    }

    /// <summary>
    /// Opens its own connection per call, so a string of several statements runs as one batch
    /// sharing the parameters; returns the first column of the first row of the first result set,
    /// or null when there is none, as for a bare INSERT.
    /// </summary>
    static object Run(string sql, params (string Name, object Value)[] values)
    {
        using var conn = Db();
        using var cmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in values) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    // Ids as the program makes them (digits, a number that fits an int: pages compute max(Id) + 1).
    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    // Logs in as admin and opens a screen from its group's tile on the menu.
    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    [Fact]
    public async Task AreaLevelDetailsAddsTheLevel()
    {
        var name = "005L" + Tag();
        // The sequence number is random in 100000 to 899999 so it is unlikely to meet one already
        // there, which the page refuses just as it refuses a repeated name.
        var seq = new Random().Next(100000, 900000).ToString();
        using var browser = await Screen("10.000", "1050.000", "AreaLevelDetails.aspx?dispFlag=AddLevel");
        var page = await browser.Post("btnAddNew", ("txtLevelName", name), ("txtSeqNo", seq));
        // The reload link to AreaLevelListing marks the add as done; the count then proves exactly
        // one row with the name.
        Assert.Contains("AreaLevelListing.aspx?Reload=100", page);
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM AreaLevelSequence WHERE LevelName = @Name", ("@Name", name))));
        AreaLevels.Restore(); // the page gives a new level AREA's place and moves AREA to the number typed
    }

    [Fact]
    public async Task AreaLevelDetailsRefusesALevelNameAlreadyThere()
    {
        var name = "005L" + Tag();
        using var browser = await Screen("10.000", "1050.000", "AreaLevelDetails.aspx?dispFlag=AddLevel");
        // The two adds use different sequence numbers, so the refusal of the second can only come
        // from the repeated name.
        await browser.Post("btnAddNew", ("txtLevelName", name), ("txtSeqNo", "990001"));
        await browser.Open("AreaLevelDetails.aspx?dispFlag=AddLevel");
        var page = await browser.Post("btnAddNew", ("txtLevelName", name), ("txtSeqNo", "990002"));
        Assert.Contains("Entered LevelName or SeqNo already exists in the list", page);
        AreaLevels.Restore();
    }

    [Fact]
    public async Task ItemSequenceDetailsSendsTheNewOrderToTheList()
    {
        using var browser = await Screen("10.000", "1051.000", "ItemSequenceDetails.aspx?DispOrder=1&itemId=");
        // Opened with DispOrder=1 the form holds 1; posting 7 must hand both the old and the new
        // order to ItemSequence for its reload.
        Assert.Contains("value=\"1\"", browser.Html);
        var page = await browser.Post("btnUpdate", ("txtName", "7"));
        Assert.Contains("ItemSequence.aspx?Reload=100&oldDispOrder=1&newDispOrder=7", page);
    }

    [Fact]
    public async Task ItemSequenceDetailsStaysOpenWhenTheOrderIsNoNumber()
    {
        using var browser = await Screen("10.000", "1051.000", "ItemSequenceDetails.aspx?DispOrder=1&itemId=");
        // A text that is no number gives no reload link, so the popup stays open.
        var page = await browser.Post("btnUpdate", ("txtName", "seven"));
        Assert.DoesNotContain("ItemSequence.aspx?Reload=100", page);
    }

    [Fact]
    public async Task OrgTreeShowsTheUsersBelowAndRefusesATypeSixUser()
    {
        var tag = Tag();
        string child = Id15(), grandChild = Id15();
        // A two-level branch under Admin: a type 2 child and, under it, a type 6 grandchild; both
        // names showing proves the tree reaches below the first level.
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", child), ("@Name", "005 Child " + tag));
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 6, 1)", ("@Id", grandChild), ("@Name", "005 Grandchild " + tag));
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, @Parent)", ("@Id", child), ("@Parent", Admin));
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, @Parent)", ("@Id", grandChild), ("@Parent", child));
        using var browser = await Screen("60.000", "1052.000", "OrgTree.aspx");
        Assert.Contains("005 Child " + tag, browser.Html);
        Assert.Contains("005 Grandchild " + tag, browser.Html);
        // Checking the type 6 user's box: the page asks the browser to say so.
        var box = System.Text.RegularExpressions.Regex.Match(browser.Html,
            "name=\"(tvCategories_cs_[^\"]+)\"[^>]*>(?:(?!_cs_).)*?005 Grandchild " + tag).Groups[1].Value;
        // The pattern takes the tvCategories checkbox name whose following text reaches the
        // grandchild's name without passing another _cs_ box; a failed match gives an empty group,
        // which this check rejects.
        Assert.NotEqual("", box);
        var page = await browser.Post("__EVENTARGUMENT", (box, "on"));
        Assert.Contains("checkType6User();", page);
    }

    [Fact]
    public async Task SecurityQuestionsSavesTheNewAnswer()
    {
        // Clears the admin's answers and writes one for the lowest question id, so the screen
        // opens with a question selected and the update has a row to change.
        Run("DELETE FROM PPasswordSecurityAnswer WHERE USERID = @Id; INSERT INTO PPasswordSecurityAnswer (USERID, QUESTIONID, ANSWER, ATTEMPTS) VALUES (@Id, (SELECT MIN(Id) FROM pPasswordSecurityQuestion), 'old', 0)", ("@Id", Admin));
        using var browser = await Screen("60.000", "1053.000", "SecurityQuestions.aspx?Id=true");
        Assert.Contains("selected=\"selected\"", browser.Html);
        var answer = "005 answer " + Tag();
        var page = await browser.Post("btnTabPan_ForgotPassSubmit", ("Txtanswer", answer));
        Assert.Contains("Security answer updated successfully.", page);
        // The stored text, read back, must equal the posted answer to prove the save.
        Assert.Equal(answer, Run("SELECT ANSWER FROM PPasswordSecurityAnswer WHERE USERID = @Id", ("@Id", Admin)));
    }

    [Fact]
    public async Task SecurityQuestionsAsksForAQuestionWhenNoneIsChosen()
    {
        // The log in page's forgot password link keeps the typed login; the page then offers the questions to choose from.
        using var browser = new Browser();
        await browser.Open("Login.aspx");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "lnkForgotPassword"), ("txtUserId", "admin"));
        Assert.Contains(">Select Security Question<", await browser.Open("SecurityQuestions.aspx"));
        // The answer goes with no question field at all, so the page must stop at its prompt.
        var page = await browser.Post("btnTabPan_ForgotPassSubmit", ("Txtanswer", "005 answer"));
        Assert.Contains("Please select a security question.", page);
    }

    [Fact]
    public async Task HolidayMasterFindsTheHolidayByItsRemarks()
    {
        var remarks = "005 Holiday " + Tag();
        // With no column list the values fill HolidayMaster's columns in table order: a date, then
        // the remarks searched on.
        Run("INSERT INTO HolidayMaster VALUES ('2026-08-15', @Remarks)", ("@Remarks", remarks));
        using var browser = await Screen("10.000", "1054.000", "HolidayMaster.aspx");
        var page = await browser.Post("btSearch", ("txtRemarks", remarks));
        Assert.Contains("<td>" + remarks + "</td>", page);
        Assert.Contains("name=\"Export\"", page);
        // Export opens the result as a file beside the page; Text sends it.
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("Export"), @"window\.open\('([^']*_HolidayMaster_[^']*\.xls)'").Groups[1].Value;
        Assert.Contains(remarks, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
        Assert.Contains(remarks, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        // A search on remarks no row has must drop the earlier row and the Export button, so
        // Export is offered only with results.
        page = await browser.Post("btSearch", ("txtRemarks", "005 none " + Tag()));
        Assert.DoesNotContain(remarks, page);
        Assert.DoesNotContain("name=\"Export\"", page);
    }

    [Fact]
    public async Task ClientMasterFindsTheClientAndOpensItsDetails()
    {
        var name = "005 Client " + Tag();
        // Client id in 500000 to 899999; the area id is the same number padded to 15 digits,
        // 612345 becoming 000000000612345.
        var id = new Random().Next(500000, 900000);
        Run("INSERT INTO ClientMaster (ClientId, Client, ClientAlias, InsertedDate) VALUES (@Id, @Name, @Name, '2026-01-31'); INSERT INTO ClientAreaMapping (ClientId, AreaId) VALUES (@Id, @Area);" +
            " INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@Area, 'AREA', @Name)", ("@Id", id), ("@Name", name), ("@Area", id.ToString().PadLeft(15, '0')));
        using var browser = await Screen("10.000", "1055.000", "ClientMaster.aspx");
        var page = await browser.Post("btnGo", ("txtName", name));
        Assert.Contains(">" + name + "</a>", page);
        Assert.Contains("2026", page);
        // The grid link posts back through __doPostBack with its target quoted as &#39;; the
        // pattern takes that target from the link whose text is the client name.
        var link = System.Text.RegularExpressions.Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>" + name).Groups[1].Value;
        // The list page and its URL are kept so that, after the popup, Back can put the browser on
        // them again to post Go.
        var list = (browser.Url, page);
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        // The postback answers with a script naming ClientDetails for this client's id.
        var popup = System.Text.RegularExpressions.Regex.Match(page, "ClientDetails\\.aspx\\?id=[0-9]+").Value;
        Assert.Equal("ClientDetails.aspx?id=" + id, popup);
        // The popup shows the client; saved there under a new name, the list's Go (that the popup presses) finds it by it.
        Assert.Contains("value=\"" + name + "\"", await browser.Open(popup));
        Assert.Contains("getElementById('btnGo').click()", await browser.Post("btnUpdate", ("txtClientName", name + " New"), ("txtClientAlias", name + " New")));
        browser.Back(list.Url, list.page);
        // Go with the new name finds the renamed client, proving the popup's save reached
        // ClientMaster.
        Assert.Contains(">" + name + " New</a>", await browser.Post("btnGo", ("txtName", name + " New")));
    }

    [Fact]
    public async Task ClientMasterRefreshShowsTheClientsFoundAgain()
    {
        var tag = Tag();
        var name = "005 Refresh " + tag;
        // The tag doubles as ClientId, which int.Parse takes since Tag never exceeds int.MaxValue.
        Run("INSERT INTO ClientMaster (ClientId, Client, ClientAlias, InsertedDate) VALUES (@Id, @Name, @Name, '2026-01-31')", ("@Id", int.Parse(tag)), ("@Name", name));
        using var browser = await Screen("10.000", "1055.000", "ClientMaster.aspx");
        Assert.Contains(">" + name + "</a>", await browser.Post("btnGo", ("txtName", name)));
        // btnSelectedRecord, posted with the same name, must list the client again.
        Assert.Contains(">" + name + "</a>", await browser.Post("btnSelectedRecord", ("txtName", name)));
    }

    [Fact]
    public async Task QueryExecuterShowsTheRowsOfTheQuery()
    {
        var name = "005 User " + Tag();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", Tag().PadLeft(15, '0')), ("@Name", name));
        using var browser = await Screen("60.000", "1056.000", "QueryExecuter.aspx");
        // The query selects two columns, so the CSV line is the name, a comma and the type 2, with
        // no header, as the whole trimmed file must equal.
        var page = await browser.Post("btnExecute", ("txtQuery", "SELECT Name, Type FROM UserMaster WHERE Name = '" + name + "'"));
        Assert.Contains("<td>" + name + "</td>", page);
        // Export sends the rows in the chosen format; Execute To Excel runs the query into a file beside the page.
        Assert.Equal(name + ",2", System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnExcel", ("cmbFormat", "CSV"))).Trim());
        // Execute To Excel sends the query again and answers with a script opening a Report…xls
        // file, whose sheet text must hold the name in a cell.
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnExportExcel", ("txtQuery", "SELECT Name, Type FROM UserMaster WHERE Name = '" + name + "'")),
            @"window\.open\('(Report[^']*\.xls)'").Groups[1].Value;
        Assert.Contains(">" + name + "<", Browser.SheetText(await browser.Download(file)));
    }

    [Fact]
    public async Task QueryExecuterQuotesAValueWithACommaInTheCsv()
    {
        // The name carries a comma, so the CSV must wrap it in double quotes: "005 User,
        // 1234567",2 for a tag of 1234567.
        var name = "005 User, " + Tag();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", Tag().PadLeft(15, '0')), ("@Name", name));
        using var browser = await Screen("60.000", "1056.000", "QueryExecuter.aspx");
        await browser.Post("btnExecute", ("txtQuery", "SELECT Name, Type FROM UserMaster WHERE Name = '" + name + "'"));
        Assert.Equal("\"" + name + "\",2", System.Text.Encoding.UTF8.GetString(await browser.PostForFile("btnExcel", ("cmbFormat", "CSV"))).Trim());
    }

    [Fact]
    public async Task QueryExecuterRefusesAChange()
    {
        using var browser = await Screen("60.000", "1056.000", "QueryExecuter.aspx");
        // A DELETE of every user is refused with the access message; the admin's row still
        // counting one shows nothing was deleted.
        var page = await browser.Post("btnExecute", ("txtQuery", "DELETE FROM UserMaster"));
        Assert.Contains("You Do not have access to this Query", page);
        Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM UserMaster WHERE Id = @Id", ("@Id", Admin))));
    }

    // The claims service stand-in (stubs/proclaimz) holds one JSON file a scheme in its data folder.
    static int ClaimsScheme(string tag)
    {
        // The scheme id is random up to int.MaxValue and names the file, one scheme per file.
        var id = Random.Shared.Next(1000000, int.MaxValue);
        // The folder comes from an environment variable that must be set; CreateDirectory leaves
        // an existing folder as it is.
        var folder = Environment.GetEnvironmentVariable("PROCLAIMZ_DATA");
        System.IO.Directory.CreateDirectory(folder);
        // With $$ single braces are plain JSON and {{…}} are the interpolations. The parent has
        // one target, the child two, one of them in a later month than the range the report fact
        // asks for.
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, id + ".json"), $$"""
            { "SchemeId": {{id}}, "SchemeName": "005 Scheme {{tag}}",
              "Beneficiaries": [ { "BeneficiaryId": "P{{tag}}", "BeneficiaryName": "005 Parent {{tag}}", "ParentId": "" },
                                 { "BeneficiaryId": "C{{tag}}", "BeneficiaryName": "005 Child {{tag}}", "ParentId": "P{{tag}}" } ],
              "Targets": [ { "BeneficiaryId": "P{{tag}}", "Date": "2026-01-10", "Target": 100, "Achievement": 50 },
                           { "BeneficiaryId": "C{{tag}}", "Date": "2026-01-20", "Target": 40, "Achievement": 30 },
                           { "BeneficiaryId": "C{{tag}}", "Date": "2026-03-05", "Target": 60, "Achievement": 60 } ] }
            """);
        return id;
    }

    [Fact]
    public async Task TargetOnAIDReportShowsEachBeneficiarysAchievement()
    {
        var tag = Tag();
        var id = ClaimsScheme(tag).ToString();
        using var browser = await Screen("35.000", "1057.000", "TargetOnAIDReport.aspx");
        Assert.Contains(">005 Scheme " + tag + "<", browser.Html);
        // Choosing the scheme posts back and fills the beneficiary list, the parent among its
        // entries.
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlScheme"), ("ddlScheme", id));
        Assert.Contains(">005 Parent " + tag + "<", page);
        page = await browser.Post("btnGo", ("ddlScheme", id), ("ddlBeneficiary", "P" + tag),
            ("txtFromDate", "01-Jan-2026"), ("txtToDate", "31-Jan-2026"), ("chkIncludeChild", "on"));
        // Worked through: the parent's one target in range gives 100, 50 and 50/100 = 50 percent;
        // the child's in-range target gives 40, 30 and 30/40 = 75, its target of 60 lying outside
        // the dates. Each number may carry .00.
        Assert.Matches("005 Parent " + tag + "</td>\\s*<td>100(\\.00)?</td>\\s*<td>50(\\.00)?</td>\\s*<td>50(\\.00)?</td>", page);
        Assert.Matches("005 Child " + tag + "</td>\\s*<td>40(\\.00)?</td>\\s*<td>30(\\.00)?</td>\\s*<td>75(\\.00)?</td>", page);
        // The export is an image button, so its click is posted with x and y coordinates.
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1")),
            @"window\.open\('([^']*_TargetOnAIDReport_[^']*\.xls)'").Groups[1].Value;
        Assert.Contains("005 Child " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task TargetOnAIDReportSaysSoWhenNoTargetFallsInTheDates()
    {
        var tag = Tag();
        var id = ClaimsScheme(tag).ToString();
        using var browser = await Screen("35.000", "1057.000", "TargetOnAIDReport.aspx");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlScheme"), ("ddlScheme", id));
        // The chosen range holds none of the scheme's target dates, so the report finds no data.
        var page = await browser.Post("btnGo", ("ddlScheme", id), ("ddlBeneficiary", "P" + tag), ("txtFromDate", "01-Jun-2026"), ("txtToDate", "30-Jun-2026"));
        Assert.Contains("Data not found", page);
    }

    /// <summary>
    /// A random 7 to 10 digit number padded with zeros to 15 characters, 1234567 becoming
    /// 000000001234567.
    /// </summary>
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task NonReplenishmentReportListsTheOutletsNotBilledInThePeriod()
    {
        var tag = Tag();
        string executive = Id15(), lapsed = Id15(), billed = Id15(), never = Id15();
        // The executive goes into UserMaster and PUSER and under Admin, so the executive list
        // shows it.
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1); INSERT INTO PUSER (UserId, Name, IsActive) VALUES (@Id, @Name, 1);" +
            " INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, @Admin)", ("@Id", executive), ("@Name", "005 Executive " + tag), ("@Admin", Admin));
        // Three outlets of the executive in one division: lapsed is sold only before the period,
        // billed before and within it, never not at all.
        foreach (var (outlet, name) in new[] { (lapsed, "005 Lapsed " + tag), (billed, "005 Billed " + tag), (never, "005 Never " + tag) })
            Run("INSERT INTO PCustomer (CustomerId, Party, Area) VALUES (@Id, @Name, 'Pune'); INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@Id, '1', @User)",
                ("@Id", outlet), ("@Name", name), ("@User", executive));
        Run("INSERT INTO Sales (CustomerId, VoucherDate, SaleQuantity) VALUES (@Lapsed, '2025-12-05', 3), (@Billed, '2025-11-02', 1), (@Billed, '2026-01-12', 2)", ("@Lapsed", lapsed), ("@Billed", billed));
        using var browser = await Screen("35.000", "1058.000", "NonReplenishmentReport.aspx");
        Assert.Contains(">005 Executive " + tag + "<", browser.Html);
        // Previous must list only outlets sold before the period but not in it: lapsed, with its
        // last sale and 57, the day count from that sale to the To date; billed and never stay
        // out.
        var page = await browser.Post("btnGo", ("txtFromDate", "01-Jan-2026"), ("txtToDate", "31-Jan-2026"), ("ddlExecutive", executive), ("rbnOutlet", "Previous"));
        Assert.Matches("<td>" + lapsed + "</td><td>005 Lapsed " + tag + "</td><td>Pune</td><td>05 Dec 2025</td><td>57</td>", page);
        Assert.DoesNotContain("005 Billed " + tag, page);
        Assert.DoesNotContain("005 Never " + tag, page);
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnExport", ("btnExport.x", "1"), ("btnExport.y", "1")),
            @"window\.open\('([^']*\.xls)'").Groups[1].Value;
        Assert.Contains("005 Lapsed " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
    }

    [Fact]
    public async Task NonReplenishmentReportAsksForTheDates()
    {
        using var browser = await Screen("35.000", "1058.000", "NonReplenishmentReport.aspx");
        // Only an empty From date is sent, giving the date prompt.
        var page = await browser.Post("btnGo", ("txtFromDate", ""));
        Assert.Contains("Please select date", page);
    }

    [Fact]
    public async Task SelrarenNewPartyListsTheSalesmansUnlinkedNewOutlets()
    {
        var tag = Tag();
        var salesman = Id15();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, @Admin)",
            ("@Id", salesman), ("@Name", "005 Salesman " + tag), ("@Admin", Admin));
        // The route's id is read back by its tagged name in the same batch.
        var route = Convert.ToInt32(Run("INSERT INTO RouteMaster (Name) VALUES (@Name); SELECT Id FROM RouteMaster WHERE Name = @Name", ("@Name", "005 Route " + tag)));
        // Two new parties with one party id under the salesman and route: one with an empty
        // targetId and an image, the other with a target id set; the salesman id goes as a long.
        Run("INSERT INTO SelrarenNewParty (partyid, outletName, ownersName, userid, addedon, targetId, bitId, image) VALUES" +
            " (@Tag, @New, 'Owner', @User, '2026-01-05', '', @Route, 'jpg'), (@Tag, @Linked, 'Owner', @User, '2026-01-06', '000000000000009', @Route, '')",
            ("@Tag", tag), ("@New", "005 New " + tag), ("@Linked", "005 Linked " + tag), ("@User", long.Parse(salesman)), ("@Route", route));
        using var browser = await Screen("20.000", "1059.000", "SelrarenNewParty.aspx");
        Assert.Contains(">005 Salesman " + tag + "<", browser.Html);
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlUserName"), ("ddlUserName", salesman));
        Assert.Contains(">005 Route " + tag + "<", page);
        // Not Linked lists only the row with the empty targetId, with its image link; the row with
        // a target is left out.
        page = await browser.Post("btnGo", ("ddlUserName", salesman), ("ddlRoute", route.ToString()), ("rbnType", "Not Linked"));
        Assert.Contains("<td>005 New " + tag + "</td>", page);
        Assert.Contains("lnkNewPartyImg_", page);
        Assert.DoesNotContain("005 Linked " + tag, page);
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("btnDownload"), @"window\.open\('([^']*_Link_[^']*\.xls)'").Groups[1].Value;
        Assert.Contains(">005 New " + tag + "<", Browser.SheetText(await browser.Download(file)));
    }

    [Fact]
    public async Task SelrarenNewPartySaysSoWhenTheSalesmanHasNoLinkedOutlet()
    {
        var tag = Tag();
        var salesman = Id15();
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1); INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, @Admin)",
            ("@Id", salesman), ("@Name", "005 Salesman " + tag), ("@Admin", Admin));
        var route = Convert.ToInt32(Run("INSERT INTO RouteMaster (Name) VALUES (@Name); SELECT Id FROM RouteMaster WHERE Name = @Name", ("@Name", "005 Route " + tag)));
        // Only the unlinked party is written, so asking for Linked outlets gives the not-found
        // message.
        Run("INSERT INTO SelrarenNewParty (partyid, outletName, userid, targetId, bitId) VALUES (@Tag, @New, @User, '', @Route)",
            ("@Tag", tag), ("@New", "005 New " + tag), ("@User", long.Parse(salesman)), ("@Route", route));
        using var browser = await Screen("20.000", "1059.000", "SelrarenNewParty.aspx");
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlUserName"), ("ddlUserName", salesman));
        var page = await browser.Post("btnGo", ("ddlUserName", salesman), ("ddlRoute", route.ToString()), ("rbnType", "Linked"));
        Assert.Contains("Data not found!", page);
    }

    [Fact]
    public async Task CustomerLinkAutoSuggestsThePastLinkOfTheSameLicence()
    {
        var tag = Tag();
        string oldDist = Id15(), newDist = Id15(), target = Id15();
        // The old distributor's log row ends within the chosen dates and carries a licence and a
        // target customer; the new distributor's link row has the same shop and licence but no
        // target, and the new distributor has a division under Admin.
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@Old, '005 Old'), (@New, @NewName);" +
            " INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@New, '1', @Admin);" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@Target, @Party);" +
            " INSERT INTO CustomerLog (DistributorId, Code, Name, LicenceNumber, TargetId, FromDate, ToDate) VALUES (@Old, 'C1', @Shop, @Licence, @Target, '2025-01-01', '2026-01-15');" +
            " INSERT INTO CustomerLink (DistributorId, Code, Name, LicenceNo, TargetId) VALUES (@New, 'N1', @Shop, @Licence, '')",
            ("@Old", oldDist), ("@New", newDist), ("@NewName", "005 New Dist " + tag), ("@Admin", Admin), ("@Target", target),
            ("@Party", "005 Party " + tag), ("@Shop", "005 Shop " + tag), ("@Licence", "L" + tag));
        using var browser = await Screen("20.000", "9050.000", "CustomerLinkAuto.aspx");
        var page = await browser.Post("btnGo", ("txtFromDate", "01-Jan-2026"), ("txtToDate", "31-Jan-2026"));
        // The page's quotes may come back as " or &quot;, so every " is turned to &quot; before
        // looking for the details call with the old distributor and code.
        Assert.Contains("GetCustomerLogDetails(&quot;" + oldDist + "&quot;,&quot;C1&quot;)", page.Replace("\"", "&quot;"));
        Assert.Contains(">005 Party " + tag + "<", page);
        Assert.Contains("name=\"ImageButton1\"", page);  // Go offers the Export
        var file = System.Text.RegularExpressions.Regex.Match(await browser.Post("ImageButton1", ("ImageButton1.x", "1"), ("ImageButton1.y", "1")),
            @"window\.open\('([^']*_AutoCustomerLink_[^']*\.xls)'").Groups[1].Value;
        Assert.Contains("005 Party " + tag, System.Text.Encoding.UTF8.GetString(await browser.Download(file)));
        // Calls the page's CustomerLogDetails method with a JSON body of the old distributor and
        // code; the answer must name the new distributor and hold a matchpercentage field.
        var details = await browser.PostBody("CustomerLinkAuto.aspx/CustomerLogDetails", "application/json; charset=utf-8",
            "{\"distId\":\"" + oldDist + "\",\"custCode\":\"C1\"}");
        Assert.Contains("005 New Dist " + tag, details);
        Assert.Contains("matchpercentage", details);
    }

    [Fact]
    public async Task CustomerLinkAutoAsksForTheFromDate()
    {
        using var browser = await Screen("20.000", "9050.000", "CustomerLinkAuto.aspx");
        var page = await browser.Post("btnGo", ("txtFromDate", ""));
        Assert.Contains("From date is required", page);
    }

    /// <summary>
    /// Finds the checkbox whose name runs grid$…$box and which is followed, before any &lt;tr, by a
    /// cell holding exactly the text; Singleline lets the gap span lines. Returns an empty string
    /// when no row matches.
    /// </summary>
    static string Box(string html, string grid, string box, string text) => System.Text.RegularExpressions.Regex.Match(html,
        "name=\"(" + grid + "\\$[^\"]+\\$" + box + ")\"(?:(?!<tr).)*?>" + text + "<", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;

    [Fact]
    public async Task DefaultDistributorMakesTheDistributorTheCustomersDefaultForTheItem()
    {
        var tag = Tag();
        string top = Id15(), area = Id15(), dist = Id15(), customer = Id15(), item = Id15(), division = Id15();
        // Admin's top area holds Pune through Pune's parent list top,area; the distributor sits in
        // Pune, the customer is in the division through CustomerDivisionSalesman, and the item is
        // of that division.
        Run("INSERT INTO UserAreaMapping (UserId, UserAreaId) VALUES (@Admin, @Top); INSERT INTO AreaParentList (AreaId, Area, AreaParentId) VALUES (@Area, 'Pune', @Top + ',' + @Area);" +
            " INSERT INTO PDistributor (DistributorId, Distributor, AreaId, Area) VALUES (@Dist, @DistName, @Area, 'Pune');" +
            " INSERT INTO PCustomer (CustomerId, Party) VALUES (@Customer, @Party); INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId) VALUES (@Customer, @Division, @Admin);" +
            " INSERT INTO PItem (ItemId, Item, DivisionId) VALUES (@Item, @ItemName, @Division)",
            ("@Admin", Admin), ("@Top", top), ("@Area", area), ("@Dist", dist), ("@DistName", "005 Dist " + tag), ("@Customer", customer),
            ("@Party", "005 Cust " + tag), ("@Division", division), ("@Item", item), ("@ItemName", "005 Item " + tag));
        using var browser = await Screen("20.000", "9051.000", "DefaultDistributor.aspx");
        Assert.Contains(">005 Dist " + tag + ", Pune<", browser.Html);
        // Customer Go then Item Go fill the two grids; the boxes are read from the page after
        // both.
        await browser.Post("btnCustomerGo", ("ddlDistributor", dist));
        var page = await browser.Post("btnItemGo", ("ddlDistributor", dist));
        string customerBox = Box(page, "grdCustomer", "chkBoxCustomer", "005 Cust " + tag), itemBox = Box(page, "grdItem", "chkBoxItem", "005 Item " + tag);
        Assert.NotEqual("", customerBox);
        Assert.NotEqual("", itemBox);
        // Saving one customer and one item gives one row, open with no ToDate, naming the
        // distributor.
        page = await browser.Post("btnSave", ("ddlDistributor", dist), ("txtFromDt", "01-Feb-2026"), (customerBox, "on"), (itemBox, "on"));
        Assert.Contains("1 default distributor rows saved successfully!", page);
        Assert.Equal(dist, Run("SELECT DistributorId FROM DefaultDistributor WHERE CustomerId = @C AND ItemId = @I AND ToDate IS NULL", ("@C", customer), ("@I", item)));
    }

    [Fact]
    public async Task DefaultDistributorAsksForTheDistributor()
    {
        using var browser = await Screen("20.000", "9051.000", "DefaultDistributor.aspx");
        // Save is posted with a date but no distributor, giving the prompt.
        var page = await browser.Post("btnSave", ("txtFromDt", "01-Feb-2026"));
        Assert.Contains("Please select Distributor", page);
    }
}
