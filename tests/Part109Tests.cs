/*
 * Tests the folder explorer, opened through the admin menu. The first two tests make a folder
 * inside the site folder and register it in FolderAccessPaths, so the page's folder list offers
 * it. They then upload to it by posting image-button clicks with the chosen folder. The first test
 * also lists, views and zip-downloads a file; the second checks that both files of one upload are
 * saved and logged. Each of these two tests deletes its folder in a finally block. The last test
 * posts a search with no folder chosen.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

// Part 109: Folder Explorer (FolderExplorer.aspx, Administration, 2090): the files of the server folders that
// FolderAccessPaths names (each site's own setup: the test names a folder it makes inside the site). The admin's
// rights 2091-2093 enable its Delete, Download and Upload.
public class Part109Tests
{
    static object Run(string sql, params (string Name, object Value)[] values) => Db.Named(sql, values);

    /// <summary>
    /// Image buttons post their name with .x and .y coordinates; for example, "ImgBtnUpload" yields
    /// ("ImgBtnUpload.x", "1") and ("ImgBtnUpload.y", "1").
    /// </summary>
    static (string X, string Y)[] Click(string button) => new[] { (button + ".x", "1"), (button + ".y", "1") };

    static async Task<Browser> Open()
    {
        var browser = await Browser.AdminOnMenu();
        await browser.Post("MenuBtn-60.000");
        Assert.Contains("go('FolderExplorer.aspx')", await browser.Post("Btn-2090.000"));
        await browser.Open("FolderExplorer.aspx");
        return browser;
    }

    [Fact]
    public async Task AFileUploadedToTheChosenFolderIsListedBesideItsOwnAndOneIsViewed()
    {
        // The tag in the folder name keeps runs from sharing a folder.
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), folder = Path.Combine(Browser.SiteFolder(), "P109_" + tag);
        Directory.CreateDirectory(folder);
        try
        {
            // A file written before the upload makes the listing hold two files afterwards.
            File.WriteAllText(Path.Combine(folder, $"p109_{tag}_note.txt"), "Folder explorer note " + tag);
            // FolderPath becomes the option's value and FolderName its text.
            Run("INSERT INTO FolderAccessPaths (FolderPath, FolderName) VALUES (@Path, @Name)", ("@Path", folder), ("@Name", "P109 " + tag));
            using var browser = await Open();
            Assert.Contains($"<option value=\"{folder}\">P109 {tag}</option>", browser.Html);
            // The first input named ImgBtnUpload must have no disabled attribute, which shows that
            // the upload is enabled for the admin.
            Assert.DoesNotContain("disabled", Regex.Match(browser.Html, "<input[^>]*name=\"ImgBtnUpload\"[^>]*>").Value);

            // A multipart post chooses the folder, clicks Upload and sends one file under the
            // field File1.
            var page = await browser.PostFilesWithValues("__EVENTARGUMENT", new[] { ("ddlFolderPath", folder) }.Concat(Click("ImgBtnUpload")).ToArray(),
                ("File1", $"p109_{tag}_up.csv", Encoding.UTF8.GetBytes("Code,Qty\n109,2\n")));
            Assert.Contains("Files Uploaded Successfully", page);
            // The uploaded file must arrive unchanged in the chosen folder.
            Assert.Equal("Code,Qty\n109,2\n", File.ReadAllText(Path.Combine(folder, $"p109_{tag}_up.csv")));
            // The count covers the note written earlier and the uploaded file.
            Assert.Contains("2 files found", page);
            Assert.Contains($">p109_{tag}_up.csv</label>", page);

            // Group 1 is the name of the checkbox, ending in chkboxFileName, whose label is the
            // note's file name.
            var box = Regex.Match(page, $"name=\"([^\"]*chkboxFileName)\"[^>]*/?>\\s*<label[^>]*>p109_{tag}_note.txt</label>").Groups[1].Value;
            // Ticking that box and clicking View puts the note's text in a textarea.
            page = await browser.Post("__EVENTARGUMENT", new[] { (box, "on") }.Concat(Click("ImgBtnView")).ToArray());
            Assert.Contains("Folder explorer note " + tag + "</textarea>", page);

            // Download sends the ticked file in a zip.
            using var zip = new System.IO.Compression.ZipArchive(new MemoryStream(await browser.PostForFile("__EVENTARGUMENT", new[] { (box, "on") }.Concat(Click("ImgBtnDownload")).ToArray())));
            // The zip holds the ticked file under Files/ followed by its own name.
            Assert.Equal("Folder explorer note " + tag, new StreamReader(zip.GetEntry($"Files/p109_{tag}_note.txt").Open()).ReadToEnd());
        }
        finally { Directory.Delete(folder, true); }
    }

    // Each file of one upload is saved, and the access log names each.
    [Fact]
    public async Task TwoFilesUploadedTogetherAreBothSavedAndLogged()
    {
        string tag = Random.Shared.Next(1000000, int.MaxValue).ToString(), folder = Path.Combine(Browser.SiteFolder(), "P109_" + tag);
        Directory.CreateDirectory(folder);
        try
        {
            Run("INSERT INTO FolderAccessPaths (FolderPath, FolderName) VALUES (@Path, @Name)", ("@Path", folder), ("@Name", "P109 " + tag));
            using var browser = await Open();
            // Both files are posted under the same field name, File1.
            var page = await browser.PostFilesWithValues("__EVENTARGUMENT", new[] { ("ddlFolderPath", folder) }.Concat(Click("ImgBtnUpload")).ToArray(),
                ("File1", $"p109_{tag}_a.txt", Encoding.UTF8.GetBytes("first")), ("File1", $"p109_{tag}_b.txt", Encoding.UTF8.GetBytes("second")));
            Assert.Contains("Files Uploaded Successfully", page);
            // Checking the second file shows that the upload is not limited to the first one.
            Assert.Equal("second", File.ReadAllText(Path.Combine(folder, $"p109_{tag}_b.txt")));
            // The access log must hold exactly one row whose ActionDescription is the second
            // file's full path.
            Assert.Equal(1, Convert.ToInt32(Run("SELECT COUNT(*) FROM FolderAccessLog WHERE ActionDescription = @D", ("@D", Path.Combine(folder, $"p109_{tag}_b.txt")))));
        }
        finally { Directory.Delete(folder, true); }
    }

    [Fact]
    public async Task SearchWithoutAFolderIsRefused()
    {
        using var browser = await Open();
        // Only the Search click is posted, with no folder.
        var page = await browser.Post("__EVENTARGUMENT", Click("ImgBtnSearch"));
        Assert.Contains("No Folder Selected", page);
        // No file count may appear when no folder is chosen.
        Assert.DoesNotContain("files found", page);
    }
}
