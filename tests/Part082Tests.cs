using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 082's CloudConverterFilesUpload (Imports, row 1820): a distributor's files for a month, zipped and sent with the
// distributor's keys to the cloud converter at the CloudConverterEndPoint setting (stubs/cloudconverter, which keeps
// what it is sent in CLOUDCONVERTER_DATA); ./run.sh start points the setting at the port it gives the converter. No page
// in the build makes distributors or their keys, so the tests write them.
public class Part082Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    // A distributor with its keys at the converter; logs in as admin and opens the screen from the Imports tile.
    static async Task<(Browser, string Distributor, string Tag, string Month)> Screen()
    {
        var number = Random.Shared.Next(1000000, int.MaxValue);
        string id = number.ToString().PadLeft(15, '0'), tag = "P082" + number;
        Run("INSERT INTO PDistributor (DistributorId, Distributor) VALUES (@Id, @Name)", ("@Id", id), ("@Name", tag + " Distributor"));
        Run("INSERT INTO CloudConverterAPIInfo (DistributorId, ConverterKey, KeyCode, IntegrationKey) VALUES (@Id, @C, @K, @I)",
            ("@Id", id), ("@C", "C" + tag), ("@K", "K" + tag), ("@I", "I" + tag));
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-30.000");
        Assert.Contains("go('CloudConverterFilesUpload.aspx')", await browser.Post("Btn-1820.000"));
        await browser.Open("CloudConverterFilesUpload.aspx");
        Assert.Contains($"<option value=\"{id}\">{tag} Distributor</option>", browser.Html);
        var month = DateTime.Today.ToString("MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
        Assert.Contains($"<option value=\"{month}\">{month}</option>", browser.Html);
        return (browser, id, tag, month);
    }

    // Upload stages the zip and runs the page's script, which sends it (btntrigger): the converter holds the zip with
    // the file and the distributor's keys, and the page lists the upload under the request id the converter gave.
    [Fact]
    public async Task CloudConverterFilesUploadSendsTheZippedFileWithTheDistributorsKeys()
    {
        var (browser, id, tag, month) = await Screen();
        using (browser)
        {
            string file = tag + ".csv", content = "item,qty\n" + tag + ",5\n";
            var page = await browser.PostFilesWithValues("btnUpload", new[] { ("ddldistri", id), ("ddlyear", month) },
                ("FileUpLoad", file, Encoding.UTF8.GetBytes(content)));
            Assert.Contains("myFunction()", page);
            Assert.Matches("<input[^>]*name=\"hdnCheckStatus\"[^>]*value=\"0\"", page);
            page = await browser.Post("btntrigger", ("ddldistri", id), ("ddlyear", month));
            var requestId = Regex.Match(page, "File uploaded successfully. Response Id - (\\d+)").Groups[1].Value;
            Assert.NotEqual("", requestId);
            Assert.Contains($"<td>{tag} Distributor</td><td>{month}</td><td>{file}</td><td>{DateTime.Now:dd-MM-yyyy} ", page);
            Assert.Contains($"<td>Administrator</td><td>.csv</td><td>{content.Length}B</td>", page);

            var folder = Environment.GetEnvironmentVariable("CLOUDCONVERTER_DATA");
            var sent = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, requestId + ".json")));
            Assert.Equal("C" + tag, sent["keys"]["ConverterKey"].ToString());
            Assert.Equal("I" + tag, sent["keys"]["IntegrationKey"].ToString());
            using var zip = ZipFile.OpenRead(Path.Combine(folder, requestId + ".zip"));
            Assert.Equal(content, new StreamReader(zip.GetEntry(file).Open()).ReadToEnd());
        }
    }

    // The same file for the same distributor and month again: the page asks before sending it, naming the earlier upload.
    [Fact]
    public async Task CloudConverterFilesUploadAsksBeforeSendingAFileAgain()
    {
        var (browser, id, tag, month) = await Screen();
        using (browser)
        {
            Run("INSERT INTO CloudConverterFilesUploadMaster (DistributorId, MonthName, Year, FileUploadedDatetime, FileName) VALUES (@D, @M, @Y, '2025-03-04 15:06:00', @F)",
                ("@D", int.Parse(id)), ("@M", month.Substring(0, 3)), ("@Y", DateTime.Today.Year), ("@F", tag + ".csv"));
            var page = await browser.PostFilesWithValues("btnUpload", new[] { ("ddldistri", id), ("ddlyear", month) },
                ("FileUpLoad", tag + ".csv", Encoding.UTF8.GetBytes("item,qty\n")));
            Assert.Contains($"For, {tag} Distributor, {month} file was uploaded On 2025-03-04 at 3:06:00 PM. Do you still want to upload ?", WebUtility(page));
            Assert.Matches("<input[^>]*name=\"hdnCheckStatus\"[^>]*value=\"1\"", page);
        }
    }

    // Two users upload at about the same time: the first one's send carries his own file, not the other's.
    [Fact]
    public async Task CloudConverterFilesUploadSendsEachUsersOwnFile()
    {
        var (first, id, tag, month) = await Screen();
        var (second, other, otherTag, _) = await Screen();
        using (first)
        using (second)
        {
            await first.PostFilesWithValues("btnUpload", new[] { ("ddldistri", id), ("ddlyear", month) }, ("FileUpLoad", tag + ".csv", Encoding.UTF8.GetBytes("item,qty\n")));
            await second.PostFilesWithValues("btnUpload", new[] { ("ddldistri", other), ("ddlyear", month) }, ("FileUpLoad", otherTag + ".csv", Encoding.UTF8.GetBytes("item,qty\n")));
            var page = await first.Post("btntrigger", ("ddldistri", id), ("ddlyear", month));
            var requestId = Regex.Match(page, "File uploaded successfully. Response Id - (\\d+)").Groups[1].Value;
            using var zip = ZipFile.OpenRead(Path.Combine(Environment.GetEnvironmentVariable("CLOUDCONVERTER_DATA"), requestId + ".zip"));
            Assert.NotNull(zip.GetEntry(tag + ".csv"));
        }
    }

    static string WebUtility(string html) => System.Net.WebUtility.HtmlDecode(html);
}
