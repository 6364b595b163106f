using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 101: Area New Salesman (AreaNewSalesman.aspx, Linking, 2010): the customers of the user's salesmen that the
// grids choose get a new salesman; and Evaluation Details (EvaluationDetails.aspx, Transactions, 2011): the evaluation
// wizard that logs in from its address (?userid=&password=, as the salesmen's app opens it), saves each step and
// finishes with the average rating. No built page makes salesmen, customers or evaluations: the tests write them.
public class Part101Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    static string Id() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    static async Task<Browser> Menu(string group, string tile, string url)
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post(group);
        Assert.Contains($"go('{url}')", await browser.Post(tile));
        return browser;
    }

    // Two salesmen under the administrator, two customers of the first in two divisions each; the screen opened from the
    // menu lists the second salesman to choose and the customers; one customer is ticked and taken as the selection.
    static async Task<(Browser Browser, string OldMan, string NewMan, string Customer, string Other)> Choose(string tag)
    {
        string oldMan = Id(), newMan = Id(), customer = Id(), other = Id();
        foreach (var (id, name) in new[] { (oldMan, "101 Old " + tag), (newMan, "101 New " + tag) })
        {
            Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 1, 1)", ("@Id", id), ("@Name", name));
            Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, '000000000000001')", ("@Id", id));
        }
        foreach (var (id, name) in new[] { (customer, "101 Shop " + tag), (other, "101 Other " + tag) })
        {
            Run("INSERT INTO PCustomer (CustomerId, Party, AreaId, Area, IsActive) VALUES (@Id, @Name, @Area, @AreaName, 1)", ("@Id", id), ("@Name", name), ("@Area", "A101" + tag), ("@AreaName", "101 Area " + tag));
            foreach (var division in new[] { "D101A", "D101B" })
                Run("INSERT INTO CustomerDivisionSalesman (CustomerId, DivisionId, UserId, Salesman) VALUES (@Id, @Division, @User, @Name)", ("@Id", id), ("@Division", division), ("@User", oldMan), ("@Name", "101 Old " + tag));
        }

        var browser = await Menu("MenuBtn-20.000", "Btn-2010.000", "AreaNewSalesman.aspx");
        var page = await browser.Open("AreaNewSalesman.aspx");
        Assert.Contains($"<option value=\"{newMan}\">101 New {tag}</option>", page);
        Assert.Contains($">101 Area {tag}</label>", page);
        var box = Regex.Match(page, "type=\"checkbox\" name=\"(grdCustomer[^\"]+)\" /><label [^>]*>101 Shop " + tag);
        Assert.True(box.Success, "the customer's row");
        page = await browser.Post("btnGetSelected", (box.Groups[1].Value, "on"));
        Assert.Contains($"value=\"101 Shop {tag},\"", page);
        return (browser, oldMan, newMan, customer, other);
    }

    [Fact]
    public async Task TheChosenCustomerGetsTheNewSalesman()
    {
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString();
        var (browser, oldMan, newMan, customer, other) = await Choose(tag);
        using (browser) await browser.Post("btnUpdate", ("ddlNewSalesman", newMan));

        Assert.Equal(2, Run("SELECT COUNT(*) FROM CustomerDivisionSalesman WHERE CustomerId = @C AND UserId = @U AND Salesman = @N", ("@C", customer), ("@U", newMan), ("@N", "101 New " + tag)));
        Assert.Equal(2, Run("SELECT COUNT(*) FROM CustomerDivisionSalesman WHERE CustomerId = @C AND UserId = @U", ("@C", other), ("@U", oldMan)));
        Assert.Equal(2, Run("SELECT COUNT(*) FROM CustomerDivisionSalesman_Log WHERE CustomerId = @C AND UserId = @U", ("@C", customer), ("@U", oldMan)));
    }

    // Update with no new salesman chosen (the list's --Select--) changes nothing.
    [Fact]
    public async Task UpdateWithoutANewSalesmanChangesNothing()
    {
        var (browser, oldMan, _, customer, _) = await Choose(Random.Shared.Next(1000000, int.MaxValue).ToString());
        using (browser) await browser.Post("btnUpdate", ("ddlNewSalesman", "--Select--"));
        Assert.Equal(2, Run("SELECT COUNT(*) FROM CustomerDivisionSalesman WHERE CustomerId = @C AND UserId = @U", ("@C", customer), ("@U", oldMan)));
    }

    // An evaluation of two steps: the executive and a rating, then a rating and a remark. Each Next saves its step; Finish
    // closes the evaluation and tells the executive's average rating.
    [Fact]
    public async Task TheEvaluationIsSavedStepByStepAndFinishedWithItsAverage()
    {
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), executive = Id();
        int evaluation = Random.Shared.Next(1000000, int.MaxValue), q = Random.Shared.Next(1000000, 100000000);
        Run("INSERT INTO EvaluationMaster (Id, Name) VALUES (@Id, @Name)", ("@Id", evaluation), ("@Name", "101 Evaluation " + tag));
        Run("INSERT INTO UserMaster (Id, Name, Type, IsActive) VALUES (@Id, @Name, 2, 1)", ("@Id", executive), ("@Name", "101 Executive " + tag));
        Run("INSERT INTO OrganizationTree (UserId, ParentId) VALUES (@Id, '000000000000001')", ("@Id", executive));
        // Which question names the executive is each site's own setting.
        Run("DELETE FROM Settings WHERE Id = 'EvaluationToolExecutiveQuestionID'");
        Run("INSERT INTO Settings (Id, Name) VALUES ('EvaluationToolExecutiveQuestionID', @Q)", ("@Q", q.ToString()));
        foreach (var (id, heading, step, control, data, comments, required) in new[] {
            (q, "Executive", 0, "DropDownList", "{[UserMaster.Id],[UserMaster.Name],[],[],[]}", false, true),
            (q + 1, "Product knowledge", 0, "StarRating", "", true, false),
            (q + 2, "Outlet visits", 1, "StarRating", "", true, false),
            (q + 3, "Remark", 1, "Textbox", "", false, true) })
        {
            Run("INSERT INTO EvaluationQuestionMaster (Id, QuestionHeading, EvaluationMasterID) VALUES (@Id, @H, @E)", ("@Id", id), ("@H", heading), ("@E", evaluation));
            Run("INSERT INTO EvaluationQuestionMapping (EvaluationMasterID, QuestionId, ParentId, Sequence, ControlType, DataValue, IsComments, Required, IsAttachment) VALUES (@E, @Id, @P, @Id, @C, @D, @Co, @R, 0)",
                ("@E", evaluation), ("@Id", id), ("@P", step), ("@C", control), ("@D", data), ("@Co", comments), ("@R", required));
        }

        using var browser = new Browser();
        var page = await browser.Open($"EvaluationDetails.aspx?userid=admin&password=admin&EvaluationMasterID={evaluation}");
        Assert.Contains("101 Evaluation " + tag, page);
        page = await browser.Post("Wizard1$btnAddNew");
        Assert.Contains($"<option value=\"{executive}\">101 Executive {tag} </option>", page);
        page = await browser.Post("Wizard1$StepNavigationTemplateContainerID$StepNextButton",
            ($"Wizard1$txt_{q}", executive), ($"Wizard1$rating1_{q + 1}", "4"), ($"Wizard1$txtComment_{q + 1}", "101 knows the range"));
        Assert.Contains("Average : 4.00", page);
        page = await browser.Post("Wizard1$FinishNavigationTemplateContainerID$FinishButton",
            ($"Wizard1$rating1_{q + 2}", "5"), ($"Wizard1$txtComment_{q + 2}", "101 every day"), ($"Wizard1$txt_{q + 3}", "101 Remark " + tag));
        Assert.Contains($"Evaluation of 101 Executive {tag}  </br> has been completed Succesfully </br> Average score is 4.50", page);

        var master = Run("SELECT ID FROM EvaluationQuestionAnswersMaster WHERE UserId = @U AND EvaluationMasterID = @E AND EvaluationComplete = 1", ("@U", executive), ("@E", evaluation));
        Assert.NotNull(master);
        Assert.Equal("101 Remark " + tag, Run("SELECT Answers FROM EvaluationQuestionAnswersDetails WHERE EvaluationQuestionAnswersMasterID = @M AND QuestionID = @Q", ("@M", master), ("@Q", (q + 3).ToString())));
        Assert.Equal("4", Run("SELECT Answers FROM EvaluationQuestionAnswersDetails WHERE EvaluationQuestionAnswersMasterID = @M AND QuestionID = @Q", ("@M", master), ("@Q", (q + 1).ToString())));
        Assert.Equal("101 every day", Run("SELECT Answers FROM EvaluationQuestionAnswersDetails WHERE EvaluationQuestionAnswersMasterID = @M AND QuestionID = @Q", ("@M", master), ("@Q", (q + 2) + "_1")));
    }

    // From the menu the page has no login in its address: it refuses with its message and shows no wizard.
    [Fact]
    public async Task TheEvaluationWithoutALoginInItsAddressIsRefused()
    {
        using var browser = await Menu("MenuBtn-45.000", "Btn-2011.000", "EvaluationDetails.aspx");
        var page = await browser.Open("EvaluationDetails.aspx");
        Assert.Contains("<span id=\"lblErrorMsg\">Invalid Credential</span>", page);
        Assert.DoesNotContain("Wizard1", page);
    }
}
