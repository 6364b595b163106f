/*
 * Each test seeds pending FileWiseHashCode rows for new distributors, turns the ApprovalRequired
 * setting on if it is absent, then drives the approval page as the admin through Browser. The
 * first test opens one file's view, returns to the list, posts an approve and a reject choice, and
 * checks the rows, the page message and where the rejected file ends up. The second test approves
 * one file and checks how the message script carries the apostrophe in the name. Each finally
 * block removes only the setting it added and the FileWiseHashCode rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Part 313: File Import Approval (Imports 4780): the distributors' latest inspected files that wait for approval
// (FileWiseHashCode, FlagImport false, not yet imported), shown when the setting ApprovalRequired is true; each is
// approved or rejected, a rejected file moved from the inspected folder (site/Inspected) to the rejected one
// (site/Rejected). The test makes its own distributors, rows and file, and takes the setting out again.
public class Part313Tests
{
    static object Run(string sql, params object[] values) => Db.Positional(sql, values);

    /// <summary>
    /// The id is a random number from 1000000 up to int.MaxValue, left-padded with zeros, so
    /// 1234567 gives "000000001234567".
    /// </summary>
    static string NewId() => Random.Shared.Next(1000000, int.MaxValue).ToString().PadLeft(15, '0');

    [Fact]
    public async Task FileImportApprovalApprovesOneFileAndRejectsAnother()
    {
        string d1 = NewId(), d2 = NewId(), tag = "313 " + d1.Substring(9);
        // Substring(8) keeps the last seven digits, so "000000001234567" gives
        // "SND_E1234567_SALE.csv"; the link check below expects the ErpCode E1234567.
        string f1 = "SND_E" + d1.Substring(8) + "_SALE.csv", f2 = "SND_E" + d2.Substring(8) + "_SALE.csv";
        // added is true only if this test creates the setting, so the finally block never deletes
        // a setting that was already there; an existing setting's value is left unchanged.
        bool added = Run("SELECT COUNT(*) FROM Settings WHERE Id = 'ApprovalRequired'").ToString() == "0";
        if (added) Run("INSERT INTO Settings (Id, Name) VALUES ('ApprovalRequired', 'true')");
        try
        {
            Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1); INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p2, @p3)", d1, tag + " A", d2, tag + " B");
            // FlagImport 0 with today's date keeps both files among those waiting for approval.
            foreach (var (d, f) in new[] { (d1, f1), (d2, f2) })
                Run("INSERT INTO FileWiseHashCode (DistributorId, LastImportDate, FileName, FileType, FileSize, HashCode, LM_DBSale, CM_DBSale, LM_FileSale, CM_FileSale, FlagImport) VALUES (@p0, @p1, @p2, 'IN', '2KB', @p3, 10, 20, 5, 20, 0)",
                    d, DateTime.Now, f, "H" + d);
            var inspected = Path.Combine(Browser.SiteFolder(), "Inspected");
            // Only f2 gets a real file, because the rejected file is the one the page moves out of
            // Inspected.
            File.WriteAllText(Path.Combine(inspected, f2), "V1,05/03/2024,VEN1,PRD1,12");

            using var browser = await Browser.AdminOnScreen("30.000", "4780.000", "FileImportApproval.aspx");
            // The postback target is the lblFileName control whose link text is f2; the quotes
            // around it appear HTML-encoded as &#39;.
            var link = Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]+lblFileName)&#39;[^>]*>" + Regex.Escape(f2)).Groups[1].Value;
            var opened = Regex.Match(await browser.Post("__EVENTARGUMENT", ("__EVENTTARGET", link)), "mywin.location.href='([^']+)'").Groups[1].Value;
            Assert.Equal($"DisplayDistributorFile.aspx?FileName={f2}&FileFolder=Receive&ErpCode=E{d2.Substring(8)}", opened);
            // The approval page is saved so Back can restore it after the file view opens, and the
            // later post is then sent from the approval page's form.
            var (url, html) = (browser.Url, browser.Html);
            Assert.Contains("RadioButtonList1", await browser.Open(opened));  // 168's file view
            browser.Back(url, html);
            // Radio takes the first chkApproved name after the file's cell text, which is that
            // row's radio list.
            string Radio(string file) => Regex.Match(browser.Html, Regex.Escape(">" + file + "<") + "[\\s\\S]*?name=\"([^\"]+chkApproved)\"").Groups[1].Value;
            Assert.Contains(tag + " A", browser.Html);
            Assert.Contains("id=\"ctl00_ContentPlaceHolder1_lblFileStatus\"", browser.Html);
            // Every radio list on the page first gets "0"; Distinct leaves one entry per name. The
            // choices for f1 ("1", approve) and f2 ("2", reject) are added after them.
            var values = Regex.Matches(browser.Html, "name=\"([^\"]+chkApproved)\"").Select(m => (m.Groups[1].Value, "0")).Distinct().ToList();
            values.Add((Radio(f1), "1"));
            values.Add((Radio(f2), "2"));
            var page = await browser.Post("ctl00$ContentPlaceHolder1$btnUpdate", values.ToArray());

            Assert.Contains($"{tag} A : {f1} is Imported", page);
            // The bit Approved is cast to int so that the value reads "1|" followed by the
            // approving admin's id.
            Assert.Equal("1|000000000000001", Run("SELECT CAST(CAST(Approved AS int) AS varchar(5)) + '|' + UserId FROM FileWiseHashCode WHERE DistributorId = @p0", d1).ToString());
            Assert.Equal("1", Run("SELECT CAST(Rejected AS int) FROM FileWiseHashCode WHERE DistributorId = @p0", d2).ToString());
            Assert.False(File.Exists(Path.Combine(inspected, f2)));
            // The moved file keeps its name with a suffix ending in _UserRejected before .csv, and
            // exactly one such file is expected.
            Assert.Single(Directory.GetFiles(Path.Combine(Browser.SiteFolder(), "Rejected"), f2.Replace(".csv", "_*_UserRejected.csv")));
        }
        finally
        {
            if (added) Run("DELETE FROM Settings WHERE Id = 'ApprovalRequired'");
            Run("DELETE FROM FileWiseHashCode WHERE DistributorId IN (@p0, @p1)", d1, d2);
        }
    }

    // A distributor whose name holds an apostrophe: the message the page's script shows keeps it as text (escaped in
    // the script), not as the end of the script's string.
    [Fact]
    public async Task FileImportApprovalShowsANameWithAnApostrophe()
    {
        string d = NewId(), name = "313 O'Brien " + d.Substring(9), f = "SND_E" + d.Substring(8) + "_SALE.csv";
        bool added = Run("SELECT COUNT(*) FROM Settings WHERE Id = 'ApprovalRequired'").ToString() == "0";
        if (added) Run("INSERT INTO Settings (Id, Name) VALUES ('ApprovalRequired', 'true')");
        try
        {
            Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@p0, @p1);" +
                " INSERT INTO FileWiseHashCode (DistributorId, LastImportDate, FileName, FileType, FileSize, HashCode, LM_DBSale, CM_DBSale, LM_FileSale, CM_FileSale, FlagImport) VALUES (@p0, @p2, @p3, 'IN', '2KB', @p4, 10, 20, 5, 20, 0)",
                d, name, DateTime.Now, f, "H" + d);
            using var browser = await Browser.AdminOnScreen("30.000", "4780.000", "FileImportApproval.aspx");
            var values = Regex.Matches(browser.Html, "name=\"([^\"]+chkApproved)\"").Select(m => (m.Groups[1].Value, "0")).Distinct().ToList();
            values.Add((Regex.Match(browser.Html, Regex.Escape(">" + f + "<") + "[\\s\\S]*?name=\"([^\"]+chkApproved)\"").Groups[1].Value, "1"));
            var page = await browser.Post("ctl00$ContentPlaceHolder1$btnUpdate", values.ToArray());
            Assert.Contains($"changelabel('313 O\\u0027Brien {d.Substring(9)} : {f} is Imported ');", page);
        }
        finally
        {
            if (added) Run("DELETE FROM Settings WHERE Id = 'ApprovalRequired'");
            Run("DELETE FROM FileWiseHashCode WHERE DistributorId = @p0", d);
        }
    }
}
