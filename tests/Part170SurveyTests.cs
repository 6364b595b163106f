/*
 * Drives the TSM survey screen for one outlet. It picks the customer by postback and starts the
 * visit with a count of SKUs billed. It then saves brand pages in turn until no btnSave remains,
 * and fills the competition grid. Every field name carries the content placeholder prefix P, and
 * answer boxes are found by regex in the returned HTML, since their names hold database ids. The
 * main test checks the survey, answers, promotion and competition rows, then reopens the survey
 * through the edit popup. The other two check an empty SKU count and a visit date that is refused.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 170's TSM Survey Entry (Transactions, 4020), opened from the menu: the admin enters an outlet's visit, answers
// the questions about each brand's items (the test's brand among any that other tests made), then the competition grid.
// The outlet, brand, item, questions, promotion and category are written to the database stand-in by the tests.
public class Part170SurveyTests
{
    /// <summary>
    /// The admin's user id, expected as the survey's TSMID, and the ASP.NET content placeholder
    /// prefix added to every form field name.
    /// </summary>
    const string Admin = "000000000000001", P = "ctl00$ContentPlaceHolder1$";
    static string Id15() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');
    /// <summary>
    /// Adds seven random digits to the prefix, so each run's names are unique.
    /// </summary>
    static string Tag(string prefix) => prefix + Random.Shared.Next(1000000, 9999999);
    static object Sql(string sql, params object[] values) => Db.Positional(sql, values);

    static Task<Browser> Screen() => Browser.AdminOnScreen("45.000", "4020.000", "TSMSurveyEntry.aspx");

    [Fact]
    public async Task SurveyEntryKeepsEachAnswerThePromotionAndTheCompetitionVolume()
    {
        string tag = Tag("S"), shop = Id15(), brand = Id15(), item = Id15(), category = Id15();
        // The question ids are random ints, and facings is stocked minus one so that the two ids
        // differ. The answers are later looked up by these ids.
        int stocked = Random.Shared.Next(1000, int.MaxValue), facings = stocked - 1, promotion = Random.Shared.Next(1000, int.MaxValue);
        // The stocked question takes Yes or No, stored as 1 or 0. The facings question has no
        // options, and its answer is typed into a box.
        Sql("INSERT INTO PCustomer (CustomerId, Party, OnOff) VALUES (@p0, @p1, 'ON');" +
            " INSERT INTO PItem (ItemId, Item, BrandId, Brand, TSMRelevance) VALUES (@p2, @p3, @p4, @p5, 1); INSERT INTO TsmSurveyBrandSequence (BrandId, SeqNo) VALUES (@p4, 1);" +
            " INSERT INTO TSMQuestion (Id, Question, AnswerType, Options, OptionValues, SeqNo, IsActive) VALUES (@p6, @p7, 1, 'Yes,No', '1,0', 1, 1), (@p8, @p9, 2, '', '', 2, 1);" +
            " INSERT INTO Promotion (Id, Name, LicType) VALUES (@p10, @p11, 1); INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias) VALUES (@p12, 'ITEMSUBGROUP', @p13, @p13)",
            shop, "170 Bar " + tag, item, "Gin" + tag, brand, "Brand " + tag, stocked, "Stocked " + tag, facings, "Facings " + tag,
            promotion, "Offer " + tag, category, "Rum " + tag);
        using var browser = await Screen();
        // Posting with txtCustomerCode as the event target selects the outlet, carried in the
        // hidden field.
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", P + "txtCustomerCode"), (P + "txtCustomerCode", shop), (P + "hdfCustomerid", shop));
        // Four SKUs billed starts the visit, and the survey row is later found with SKUBilledCount
        // = 4.
        var page = await browser.Post(P + "btnSaveGetDetails", (P + "txtSkuBilled", "4"));
        // Each save moves to the next brand, and the loop stops when the page has no btnSave. The
        // count of 20 bounds it if the page never moves on.
        for (int brands = 0; page.Contains("btnSave\"") && brands < 20; brands++)
        {
            var boxes = Regex.Matches(page, "name=\"(" + Regex.Escape(P) + "txt_\\d+)\"");
            var values = new System.Collections.Generic.List<(string, string)>();
            // Every numbered text box gets "1", so pages for brands made by other tests still
            // save.
            foreach (Match box in boxes) values.Add((box.Groups[1].Value, "1"));
            if (page.Contains(">Brand " + tag + "<"))
            {
                // Choosing promotion exists by postback first makes the page show the brand
                // promotion list.
                page = await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", P + "rblBrandPromotionExists$0"), (P + "rblBrandPromotionExists", "1"));
                // Finds the digits before "2" in the id of the label that shows the question.
                // Those digits build the answer fields rbList_<digits><item> and txt_<digits>7.
                string Row(string question) => Regex.Match(page, "lbl_(\\d+)2\"[^>]*>" + question + "<").Groups[1].Value;
                values.Add((P + "rbList_" + Row("Stocked " + tag) + "Gin" + tag, "1"));
                // Facings is answered 6, the value read back from TSMSurveyAnswers below.
                values.Add((P + "txt_" + Row("Facings " + tag) + "7", "6"));
                values.Add((P + "rblBrandPromotionExists", "1"));
                values.Add((P + "ddlBrandPramotion1", promotion.ToString()));
                values.Add((P + "txtRemark", "Shelf " + tag));
            }
            page = await browser.Post(P + "btnSave", values.ToArray());
        }
        // The competition row is found by the test's category label, and its text box name is
        // kept.
        var volume = Regex.Match(page, ">Rum " + tag + "</span></td><td><input[^>]*name=\"([^\"]+)\"").Groups[1].Value;
        Assert.NotEqual("", volume);
        // The promotion list's name comes from the volume box's name with gdTextBox replaced by
        // ddlPromotion1.
        page = await browser.Post(P + "btnSaveCompitition", (volume, "12"), (volume.Replace("gdTextBox", "ddlPromotion1"), promotion.ToString()));
        // The survey must now be marked complete, with the admin as TSMID and the outlet and SKU
        // count given.
        var survey = Sql("SELECT ID FROM TSMSurvey WHERE TSMID = @p0 AND OutletId = @p1 AND SKUBilledCount = 4 AND CompleteSurvey = 1", Admin, shop);
        Assert.NotNull(survey);
        Assert.Equal(1, Convert.ToInt32(Sql("SELECT AnswerValue FROM TSMSurveyAnswers WHERE TSMSurveyId = @p0 AND QuestionId = @p1 AND ItemId = @p2", survey, stocked, item)));
        Assert.Equal(6, Convert.ToInt32(Sql("SELECT AnswerValue FROM TSMSurveyAnswers WHERE TSMSurveyId = @p0 AND QuestionId = @p1 AND ItemId = @p2", survey, facings, item)));
        // The promotion header holds the brand, the remark and the exists flag, and its detail row
        // holds the chosen promotion.
        Assert.Equal(promotion, Convert.ToInt32(Sql("SELECT d.PromotionMasterId FROM TsmSurveyPromotion p INNER JOIN TsmSurveyPromotionDetails d ON d.PromotionId = p.Id WHERE p.TSMSurveyID = @p0 AND p.BrandID = @p1 AND p.PromotionExist = 1 AND p.Remarks = @p2 AND d.PromotionMasterId <> 0", survey, brand, "Shelf " + tag)));
        Assert.Equal(12m, Convert.ToDecimal(Sql("SELECT MonthlySellVolume FROM Competition WHERE TsmSurveyId = @p0 AND SubGroupId = @p1 AND PromotionsExists = 1", survey, category)));
        Assert.Equal(promotion, Convert.ToInt32(Sql("SELECT a.PromotionId FROM CompetitionPromotionsAnswers a INNER JOIN Competition c ON c.ID = a.CompetitionId WHERE c.TsmSurveyId = @p0", survey)));
        // Posting the start button again for the same outlet opens the edit popup for the saved
        // survey instead of starting a new one.
        page = await browser.Post(P + "btnSaveGetDetails", (P + "txtSkuBilled", "4"));
        var popup = Regex.Match(page, "mywin.location.href='([^']+)'").Groups[1].Value;
        Assert.Equal("TsmSurveyEdit.aspx?TsmSurveyId=" + survey, popup);
        await browser.Open(popup);
        // In the edit view the test's brand is listed as Filled.
        Assert.Matches("Brand " + tag + "</a>.*?Filled", (await browser.Post("btnEdit")).Replace("\n", ""));
    }

    [Fact]
    public async Task SurveyEntryStartsTheVisitWithTheSkusBilledLeftEmpty()
    {
        string shop = Id15();
        Sql("INSERT INTO PCustomer (CustomerId, Party, OnOff) VALUES (@p0, '170 Inn', 'ON')", shop);
        using var browser = await Screen();
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", P + "txtCustomerCode"), (P + "txtCustomerCode", shop), (P + "hdfCustomerid", shop));
        await browser.Post(P + "btnSaveGetDetails", (P + "txtSkuBilled", ""));
        // An empty SKU count is saved as NULL and the visit is still started.
        Assert.NotNull(Sql("SELECT ID FROM TSMSurvey WHERE TSMID = @p0 AND OutletId = @p1 AND SKUBilledCount IS NULL", Admin, shop));
    }

    [Fact]
    public async Task SurveyEntryRefusesAVisitDateBeforeLastMonth()
    {
        // Three months back is before last month, outside the range the page allows.
        string shop = Id15(), date = DateTime.Today.AddMonths(-3).ToString("dd-MMM-yyyy");
        Sql("INSERT INTO PCustomer (CustomerId, Party, OnOff) VALUES (@p0, '170 Pub', 'OFF')", shop);
        using var browser = await Screen();
        var page = await browser.Post(P + "btnCallMethod", (P + "txtCustomerCode", shop), (P + "hdfCustomerid", shop), (P + "txtVisitDate", date));
        Assert.Contains("The Visit Date should be in betweeen", page);
        await browser.Post(P + "btnSaveGetDetails", (P + "txtSkuBilled", "3"));
        // After the refused date, the start post saves no survey for this outlet.
        Assert.Null(Sql("SELECT ID FROM TSMSurvey WHERE OutletId = @p0", shop));
    }
}
