using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 207: Help Desk (Administration 4111): a task of the client's task list (TaskMasterForClient, the client named by
// the COMPANYALIAS setting, SND) is chosen, its variables fetched (the Userid one filled with the user, a list one
// picked), and saved to TaskEngineTransactionsForClient: its statement with the values, then handed to the task
// engine (PrExecuteTaskForClient). The task engine's tasks come from outside the program, so the test writes one.
public class Part207Tests
{
    const string Admin = "000000000000001";

    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    [Fact]
    public async Task SaveSendsTheTaskWithItsValuesToTheEngine()
    {
        int task = Random.Shared.Next(1000000, int.MaxValue);
        // Only the administrator's user type (0) may run it.
        Run("INSERT INTO TaskMasterForClient (TaskMasterId, ClientId, ClientAlias, TaskName, ActivityType, TaskForExecution, UserTypes) VALUES (@p0, 'C207', 'SND', @p1, 'SQL', 'EXEC prUnlockUser ', '0,1')", task, "P207 Unlock " + task);
        Run("INSERT INTO TaskVariablesForClient (TaskMasterId, VariableSequence, VariableName, VariableValue, DataValues) VALUES (@p0, 1, 'Userid', '', ''), (@p0, 2, 'Mode', '', 'Lock|Unlock')", task);
        using var browser = await Browser.AdminOnScreen("60.000", "4111.000", "HelpDesk.aspx");
        Assert.Contains($"value=\"{task}\">P207 Unlock {task}</option>", browser.Html);
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", "ddlActivityName"), ("ddlActivityName", task.ToString()));
        var page = await browser.Post("btnFetchVariable");
        Assert.Contains($"value=\"{Admin}\"", page);  // Userid filled with the user
        Assert.Contains("<option value=\"Unlock\">Unlock</option>", page);
        var mode = Regex.Match(page, "name=\"(grdReport\\$ctl03\\$ddlDataValues)\"").Groups[1].Value;
        await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", mode), (mode, "Unlock"));
        page = await browser.Post("btnSave");
        Assert.Contains("Data Save Successfully.", page);
        Assert.Equal($"EXEC prUnlockUser '{Admin}','Unlock'", Run("SELECT MessageBox FROM TaskEngineTransactionsForClient WHERE TaskMasterId = @p0 AND UserId = @p1", task.ToString(), Admin));
        Assert.Equal("Submitted", Run("SELECT Status FROM TaskEngineTransactionsForClient WHERE TaskMasterId = @p0", task.ToString()));
    }
}
