using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 157's screens, each from the menu (Database/Data/ControlMaster.sql, 3700-3706), and the two pages built in their
// stead from other parts: 289's Asset 360 Information (its rows open 063's Asset360) and 200's QR code labels
// (QRCodeGenerate.aspx, which 087's AssetDetails opens). No built page makes what they read: the tests write it.
public class Part157Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string Tag() => Random.Shared.Next(1000000, int.MaxValue).ToString();

    static Task<Browser> Screen(string group, string id, string url) => Browser.AdminOnScreen(group, id, url);

    // A flavour found by its alias, exported to Excel and text; its name opens AddNew for the FLAVOUR group.
    [Fact]
    public async Task FlavourFindsTheFlavourAndOpensItForEditing()
    {
        string id = Tag().PadLeft(15, '0'), alias = "157F" + Tag();
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@I, 'FLAVOUR', @N, @A)", ("@I", id), ("@N", "Mint " + alias), ("@A", alias));
        using var browser = await Screen("10.000", "3702.000", "Flavour.aspx");
        var page = await browser.Post("btSearch", ("txtFlavourName", ""), ("txtFlavourAlias", alias));
        Assert.Contains(">Mint " + alias + "</a>", page);
        Assert.Contains("Mint " + alias, Browser.FileText(await browser.PostForPopupFile("Export")));
        Assert.Contains("Mint " + alias, System.Text.Encoding.UTF8.GetString(await browser.PostForFile("Text")));
        var link = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;[^>]*>Mint " + alias).Groups[1].Value;
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link));
        Assert.Contains("AddNew.aspx?Group=FLAVOUR&ID=" + id, page);
    }

    // An item of one minor group is moved to another: the item's detail row, PItem and PItemCompetition follow.
    [Fact]
    public async Task ClassificationUpdateMovesTheItemsToTheTargetValue()
    {
        // Ids in Int32's range, as GetNextID reads SubGroupMaster's ids.
        string tag = Tag(), item = tag.PadLeft(15, '0'), from = Tag().PadLeft(15, '0'), to = Tag().PadLeft(15, '0');
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@F, 'MINOR', @FN, 'F'), (@T, 'MINOR', @TN, @TA)",
            ("@F", from), ("@FN", "157 From " + tag), ("@T", to), ("@TN", "157 To " + tag), ("@TA", "TA" + tag));
        Run("INSERT INTO PItem (ItemId, Item, MinorId, Minor) VALUES (@I, @N, @F, 'x'); INSERT INTO PItemCompetition (ItemId, Item, MinorId) VALUES (@I, @N, @F);" +
            "INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@I, 'MINOR', @F)", ("@I", item), ("@N", "157 Item " + tag), ("@F", from));
        using var browser = await Screen("10.000", "3701.000", "ClassificationUpdate.aspx");
        Assert.Contains("<option value=\"MINOR\">Minor</option>", browser.Html);
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlSourceClassification"), ("ddlSourceClassification", "MINOR"));
        Assert.Contains($"<option value=\"{from}\">157 From {tag}</option>", page);
        page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTargetClassification"), ("ddlSourceClassification", "MINOR"), ("ddlSourceClassificationValue", from), ("ddlTargetClassification", "MINOR"));
        page = await browser.Post("btnUpdate", ("ddlSourceClassification", "MINOR"), ("ddlSourceClassificationValue", from), ("ddlTargetClassification", "MINOR"), ("ddlTargetClassificationValue", to));
        Assert.Contains("Updated Successfully", page);
        Assert.Equal(to, Run("SELECT SubGroupId FROM ItemDetails WHERE ItemId = @I AND GroupId = 'MINOR'", ("@I", item)));
        Assert.Equal("157 To " + tag + "|TA" + tag, Run("SELECT Minor + '|' + MinorAlias FROM PItem WHERE ItemId = @I AND MinorId = @T", ("@I", item), ("@T", to)));
        Assert.Equal(to, Run("SELECT MinorId FROM PItemCompetition WHERE ItemId = @I", ("@I", item)));
    }

    // Two items of a minor group are moved to a major group: each item's Major row, PItem's MajorId, Major and MajorAlias,
    // and PItemCompetition's, take the major's.
    [Fact]
    public async Task ClassificationUpdateMovesTwoItemsToAMajor()
    {
        string tag = Tag(), from = Tag().PadLeft(15, '0'), to = Tag().PadLeft(15, '0'), old = Tag().PadLeft(15, '0');
        string[] items = { Tag().PadLeft(15, '0'), Tag().PadLeft(15, '0') };
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@F, 'MINOR', @FN, 'F'), (@T, 'MAJOR', @TN, @TA), (@O, 'MAJOR', 'Old', 'O')",
            ("@F", from), ("@FN", "157 Minor " + tag), ("@T", to), ("@TN", "157 Major " + tag), ("@TA", "MA" + tag), ("@O", old));
        foreach (var item in items)
            Run("INSERT INTO PItem (ItemId, Item, MinorId, MajorId) VALUES (@I, @N, @F, @O); INSERT INTO PItemCompetition (ItemId, Item, MinorId) VALUES (@I, @N, @F);" +
                "INSERT INTO ItemDetails (ItemId, GroupId, SubGroupId) VALUES (@I, 'MINOR', @F), (@I, 'MAJOR', @O)", ("@I", item), ("@N", "157 Item " + item), ("@F", from), ("@O", old));
        using var browser = await Screen("10.000", "3701.000", "ClassificationUpdate.aspx");
        Assert.Contains("<option value=\"MAJOR\">Major</option>", browser.Html);
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlSourceClassification"), ("ddlSourceClassification", "MINOR"));
        var page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlTargetClassification"), ("ddlSourceClassification", "MINOR"), ("ddlSourceClassificationValue", from), ("ddlTargetClassification", "MAJOR"));
        Assert.Contains($"<option value=\"{to}\">157 Major {tag}</option>", page);
        page = await browser.Post("btnUpdate", ("ddlSourceClassification", "MINOR"), ("ddlSourceClassificationValue", from), ("ddlTargetClassification", "MAJOR"), ("ddlTargetClassificationValue", to));
        Assert.Contains("Updated Successfully", page);
        foreach (var item in items)
        {
            Assert.Equal(to, Run("SELECT SubGroupId FROM ItemDetails WHERE ItemId = @I AND GroupId = 'MAJOR'", ("@I", item)));
            Assert.Equal(to + "|157 Major " + tag + "|MA" + tag, Run("SELECT MajorId + '|' + Major + '|' + MajorAlias FROM PItem WHERE ItemId = @I", ("@I", item)));
            Assert.Equal(to + "|157 Major " + tag + "|MA" + tag, Run("SELECT MajorId + '|' + Major + '|' + MajorAlias FROM PItemCompetition WHERE ItemId = @I", ("@I", item)));
        }
    }

    // A product level is added at the end of the product tree's levels; a level of a name already there is refused.
    [Fact]
    public async Task HierarchyLevelSequenceAddsAProductLevelAndRefusesAName()
    {
        string name = "157 Level " + Tag();
        using var browser = await Screen("60.000", "3703.000", "HierarchyLevelSequence.aspx");
        Assert.Contains(">Company(1)</option>", await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "rbProduct"), ("Hierarchy", "rbProduct")));
        try
        {
            var page = await browser.Post("btnLevelAdd", ("Hierarchy", "rbProduct"), ("txtAreaLevel", name));
            var seq = Convert.ToInt32(Run("SELECT SeqNo FROM ProductLevelSequence WHERE LevelName = @N", ("@N", name)));
            Assert.Equal(Convert.ToInt32(Run("SELECT MAX(SeqNo) FROM ProductLevelSequence")), seq);
            Assert.Contains($">{name}({seq})</option>", page);
            Assert.Contains("Product is available.", await browser.Post("btnLevelAdd", ("Hierarchy", "rbProduct"), ("txtAreaLevel", name)));
        }
        finally
        {
            Run("DELETE FROM ProductLevelSequence WHERE LevelName = @N", ("@N", name));
        }
    }

    // The mailer's queue (PendingMail.xml in the SAPLMAILERPATH folder) is listed; a ticked mail is taken out of it.
    [Fact]
    public async Task PendingEmailListsTheQueueAndDeletesTheTickedMail()
    {
        string tag = Tag(), file = Path.Combine(Browser.SiteFolder(), "Mailer", "PendingMail.xml");
        string queue = File.ReadAllText(file);  // as shipped (web/Mailer), or as other pages (168's Add Email XML) filled it: put back after
        File.WriteAllText(file, queue.Replace("</PendingMail>", $"<Mail><ID>A{tag}</ID><Subject>157 First {tag}</Subject></Mail><Mail><ID>B{tag}</ID><Subject>157 Second {tag}</Subject></Mail></PendingMail>"));
        try
        {
            using var browser = await Screen("60.000", "3705.000", "PendingEmailxml.aspx");
            Assert.Contains("157 Second " + tag, browser.Html);
            var box = Regex.Match(browser.Html, "name=\"([^\"]*chkRow)\"[^>]*/>\\s*</td><td>A" + tag).Groups[1].Value;
            Assert.NotEqual("", box);
            var page = await browser.Post("BtnDelete", (box, "on"));
            Assert.DoesNotContain("157 First " + tag, page);
            Assert.Contains("157 Second " + tag, page);
            Assert.DoesNotContain("A" + tag, File.ReadAllText(file));
        }
        finally
        {
            File.WriteAllText(file, queue);
        }
    }

    static string WriteAsset(string id, string number)
    {
        var folder = Path.Combine(Environment.GetEnvironmentVariable("ASSETSERVICE_DATA"), "assets");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, id + ".json"), "{\"Type\":\"Visi Cooler\",\"Number\":\"" + number + "\"," +
            "\"Allocations\":[{\"Customer\":\"157 Shop\",\"CustomerId\":\"C157\",\"ContractId\":\"1\",\"From\":\"2018-03-05\",\"Attachment\":false}],\"Sales\":[{\"Date\":\"2018-03-10\",\"Amount\":100}]}");
        return number;
    }

    // The asset service's assets found by number; a row opens 063's Asset360 for that asset.
    [Fact]
    public async Task Asset360InformationFindsTheAssetAndOpensItsAsset360()
    {
        AreaLevels.Restore();  // the page's state and city lists are the levels the Asset*Sequence settings name
        string asset = Tag(), number = WriteAsset(asset, "157VC-" + asset);
        WriteAsset(Tag(), "157VX-" + asset);
        using var browser = await Screen("35.000", "3700.000", "Asset360Information.aspx");
        Assert.Contains(">All</option>", browser.Html);
        Assert.Contains("<td>" + number + "</td>", await browser.Post("btnWallBay"));
        var page = await browser.Post("btnGetAsset", ("txtAssetNo", "157VC-" + asset));
        Assert.Matches($"<td>{asset}</td><td>{number}</td><td>Visi Cooler</td><td>157 Shop</td><td>2018-03-05</td>", page);
        Assert.DoesNotContain("157VX-" + asset, page);
        page = await browser.Post("row", ("__EVENTTARGET", "gvAssetInfo"), ("__EVENTARGUMENT", "Select$0"));  // a click on the row
        var link = Regex.Match(page, "'(Asset360\\.aspx\\?Id=)' \\+ encodeURIComponent\\('([^']*)'\\)");
        Assert.Equal(asset, link.Groups[2].Value);
        Assert.Contains("Visi Cooler (" + number + ")", await browser.Open(link.Groups[1].Value + link.Groups[2].Value));
    }

    // An asset whose type holds the word Table is shown with its type as it is.
    [Fact]
    public async Task Asset360InformationShowsATableTypeAsItIs()
    {
        AreaLevels.Restore();
        string asset = Tag(), number = "157TT-" + asset, file = Path.Combine(Environment.GetEnvironmentVariable("ASSETSERVICE_DATA"), "assets", asset + ".json");
        WriteAsset(asset, number);
        File.WriteAllText(file, File.ReadAllText(file).Replace("Visi Cooler", "Table Top Cooler"));
        try
        {
            using var browser = await Screen("35.000", "3700.000", "Asset360Information.aspx");
            await browser.Post("btnWallBay");
            var page = await browser.Post("btnGetAsset", ("txtAssetNo", number));
            Assert.Contains($"<td>{asset}</td><td>{number}</td><td>Table Top Cooler</td><td>157 Shop</td>", page);
        }
        finally
        {
            File.Delete(file);
        }
    }

    // The QR code labels of two assets (the popup 087's AssetDetails opens after a save): each label's code comes from
    // the asset service and is kept with the asset, with who made it.
    [Fact]
    public async Task QRCodeGenerateShowsEachAssetsCodeAndKeepsIt()
    {
        string first = Tag(), second = Tag();
        foreach (var id in new[] { first, second })
        {
            WriteAsset(id, "157QR-" + id);
            Run("INSERT INTO AssetMaster (Id, AssetNo, AssetName) VALUES (@I, @N, @N)", ("@I", id), ("@N", "157QR-" + id));
        }
        using var browser = await Browser.AdminOnMenu();
        var page = await browser.Open($"QRCodeGenerate.aspx?&AssetId={first},{second}");
        Assert.Equal(2, Regex.Matches(page, "src=\"data:image/png;base64,iVBOR").Count);
        Assert.Contains("images/QRCodeImages/157QR-" + second + ".jpg", page);
        Assert.StartsWith("iVBOR", (string)Run("SELECT QRCodeData FROM AssetMaster WHERE Id = @I", ("@I", second)));
        Assert.Equal("000000000000001", Run("SELECT QRCodeGeneratedById FROM AssetMaster WHERE Id = @I", ("@I", first)));
    }

    // Two assets whose numbers share the text before a dot each get a label image of their own.
    [Fact]
    public async Task QRCodeGenerateGivesNumbersWithADotTheirOwnImages()
    {
        string first = Tag(), second = Tag();
        foreach (var (id, n) in new[] { (first, "1"), (second, "2") })
        {
            WriteAsset(id, "157QD-" + first + "." + n);
            Run("INSERT INTO AssetMaster (Id, AssetNo, AssetName) VALUES (@I, @N, @N)", ("@I", id), ("@N", "157QD-" + first + "." + n));
        }
        using var browser = await Browser.AdminOnMenu();
        var page = await browser.Open($"QRCodeGenerate.aspx?&AssetId={first},{second}");
        Assert.Contains("images/QRCodeImages/157QD-" + first + ".1.jpg", page);
        Assert.Contains("images/QRCodeImages/157QD-" + first + ".2.jpg", page);
    }

    // The stock and sales template is made (the item and area groups as its rows and columns) and downloaded; asking
    // for it before it is made is refused.
    [Fact]
    public async Task SelsalixTemplatesMakesTheStockAndSalesTemplate()
    {
        using var browser = await Screen("30.000", "3706.000", "SelsalixTemplates.aspx");
        Assert.Contains("Create excel before download.", await browser.Post("btnDownloadStockSale"));
        Assert.Contains("Stock and Sales Excel Sheet created Succesfully.", await browser.Post("btnCreateExcel"));
        var sheet = Browser.SheetText(await browser.PostForFile("btnDownloadStockSale"));
        Assert.Contains("Stock And Sales", sheet);
        Assert.Contains("Row Sequence", sheet);
        Assert.Contains("Division", sheet);
    }

    // A one-step survey that the test makes, opened as the salesmen's app opens it (its login and the survey in the
    // address): New Survey, then Finish saves the answers and closes the survey.
    [Fact]
    public async Task OutletSurveyDetailsSavesTheSurvey()
    {
        string tag = Tag();
        int survey = Random.Shared.Next(1000000, int.MaxValue), q = Random.Shared.Next(1000000, 100000000);
        Run("INSERT INTO EvaluationMaster (Id, Name) VALUES (@Id, @Name)", ("@Id", survey), ("@Name", "157 Survey " + tag));
        Run("INSERT INTO EvaluationQuestionMaster (Id, QuestionHeading, EvaluationMasterID) VALUES (@Id, 'Outlet remark', @E)", ("@Id", q), ("@E", survey));
        Run("INSERT INTO EvaluationQuestionMapping (EvaluationMasterID, QuestionId, ParentId, Sequence, ControlType, DataValue, IsComments, Required, IsAttachment) VALUES (@E, @Id, 0, 1, 'Textbox', '', 0, 1, 0)", ("@E", survey), ("@Id", q));
        // The survey's outlet category (a question whose heading holds ",["), which the page keeps for its steps.
        Run("INSERT INTO SubGroupMaster (Id, GroupId, Name) VALUES (@Id, @G, 'ON')", ("@Id", tag.PadLeft(15, '0')), ("@G", "OUTLETCATEGORY" + tag));
        Run("INSERT INTO EvaluationQuestionMaster (Id, QuestionHeading, EvaluationMasterID) VALUES (@Id, 'Category,[of outlet]', @E)", ("@Id", q + 1), ("@E", survey));
        Run("INSERT INTO EvaluationQuestionMapping (EvaluationMasterID, QuestionId, ParentId, Sequence, ControlType, DataValue, IsComments, Required, IsAttachment) VALUES (@E, @Id, 0, 2, 'RadioButton', @D, 0, 0, 0)",
            ("@E", survey), ("@Id", q + 1), ("@D", "{[SubGroupMaster.Id],[SubGroupMaster.Name],[where GroupId = 'OUTLETCATEGORY" + tag + "']}"));
        using var browser = new Browser();
        var page = await browser.Open($"OutletSurveyDetails.aspx/EvaluationMasterID={survey}?userid=admin&password=admin");
        Assert.Contains("New Survey", page);
        Assert.Contains("Outlet remark", await browser.Post("Wizard1$btnAddNew"));
        page = await browser.Post("Wizard1$FinishNavigationTemplateContainerID$FinishButton", ($"Wizard1$txt_{q}", "157 Remark " + tag));
        Assert.Contains("has been completed Succesfully.", page);
        var master = Run("SELECT ID FROM EvaluationQuestionAnswersMaster WHERE EvaluationMasterID = @E AND EvaluationComplete = 1", ("@E", survey));
        Assert.Equal("157 Remark " + tag, Run("SELECT Answers FROM EvaluationQuestionAnswersDetails WHERE EvaluationQuestionAnswersMasterID = @M AND QuestionID = @Q", ("@M", master), ("@Q", q.ToString())));
    }

    // From the menu the survey has no login in its address: it refuses with its message and shows no wizard.
    [Fact]
    public async Task OutletSurveyDetailsWithoutALoginIsRefused()
    {
        using var browser = await Screen("45.000", "3704.000", "OutletSurveyDetails.aspx");
        Assert.Contains("<span id=\"lblErrorMsg\">Invalid Credential</span>", browser.Html);
        Assert.DoesNotContain("Wizard1", browser.Html);
    }

    // A favourite dashboard (a sales analysis of a distributor's items) with its tile (CONTROLMASTER row, MenuId
    // '05.<favourite id>.00'), as AddFavouriteReport saves them: the popup, opened from the menu with the tile's id as
    // ReportId, runs it and shows its table.
    [Fact]
    public async Task DisplayDashboardPopupRunsTheFavouriteDashboard()
    {
        string tag = Tag(), dist = Tag().PadLeft(15, '0'), item = Tag().PadLeft(15, '0'), fav = Tag().PadLeft(15, '0');
        int tile = Random.Shared.Next(100000, 99999999);
        Run("INSERT INTO PDistributor (DistributorId, Distributor, IsActive) VALUES (@D, @N, 1);" +
            "INSERT INTO DistributorDivisionSalesman (DistributorId, DivisionId, UserId) VALUES (@D, '157', '000000000000001');" +
            "INSERT INTO PItem (ItemId, Item, IsActive) VALUES (@I, @IN, 1);" +
            "INSERT INTO Sales (DistributorId, VoucherNumber, VoucherDate, ItemId, SaleQuantity, FreeQuantity) VALUES (@D, 'V157', '2024-05-02', @I, 3, 0), (@D, 'V157', '2024-06-09', @I, 4, 0)",
            ("@D", dist), ("@N", "157 Dist " + tag), ("@I", item), ("@IN", "157 Item " + tag));
        Run("INSERT INTO FavouriteReport (Id, ReportTitle, Criteria, IsCompanyDashboard) VALUES (@F, @T, @C, 0);" +
            "INSERT INTO FavouriteReportUsers (FavouriteId, UserId, IsDashBoard) VALUES (@F, '000000000000001', 1);" +
            "INSERT INTO ControlMaster (Id, Name, Selected, Url, MenuId, Tile_Color, Alias) VALUES (@C2, @T, 0, 'NewWelcomeFavourite.aspx', @M, '0,120,215', @T);" +
            "INSERT INTO ControlAccessRights (ControlId, UserId, IsFavoriteMenu) VALUES (@C2, '000000000000001', 0)",
            ("@F", fav), ("@T", "157 Dashboard " + tag), ("@C", "ROW:ITEM COL: WHERE:Sales.DistributorId=\"" + dist + "\" ORDER:0 DATA:SALE"),
            ("@C2", tile), ("@M", "05." + (long.Parse(fav) % 100).ToString("00") + ".00"));
        using var browser = await Screen("40.000", "4000.000", "DisplayDashBoardPopup.aspx?ReportId=");
        var page = await browser.Open("DisplayDashBoardPopup.aspx?ReportId=" + tile);
        Assert.Matches("157 Item " + tag + "\\s*</td><td[^>]*>\\s*7(\\.0+)?\\s*</td>", page);
        // The tile goes again: a larger id than the shipped ones would be what 277's favourites number theirs after.
        Run("DELETE FROM ControlAccessRights WHERE ControlId = @C2; DELETE FROM ControlMaster WHERE Id = @C2", ("@C2", tile));
    }
}
