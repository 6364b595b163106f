/*
 * Saves files posted to the page into a folder read from UploadPath.ini, refusing files whose
 * extension marks them as server pages, configuration, executables or scripts. Page_Load creates
 * the ODBC connection on each request. The upload handler reads the folder settings, loops over
 * Request.Files and reports each file's outcome in two labels, HTML-encoding file names and
 * exception text.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;



public partial class UploadFiles : System.Web.UI.Page
{
    private OdbcConnection conn;
    private string ConString;
    string DataPath = "";
    string OutputPath = "";
    string ZipPath = "";
    string distId = "";




    protected void Page_Load(object sender, EventArgs e)
    {
        ConString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        conn = new OdbcConnection(ConString);

    }
    protected void btnUploadMulti_Click(object sender, System.EventArgs e)
    {
        lblMsg.Text = "";
        lblError.Text = "";

        // The INI file is resolved through Server.MapPath and read on every click.
        IniFile AppIni = new IniFile(Server.MapPath("UploadPath.ini"));
        DataPath = AppIni.IniReadValue("Info", "DataPath");
        OutputPath = AppIni.IniReadValue("Info", "OutputPath");
        ZipPath = AppIni.IniReadValue("Info", "ZipPath");
        HttpFileCollection uploadFiles = Request.Files;
        for (int i = 0; i < uploadFiles.Count; i++)
        {
            if (uploadFiles[i] != null)
            {
                try
                {
                    if (IsServerExecutable(uploadFiles[i].FileName))
                    {
                        lblError.Text = lblError.Text + "File type not allowed <b>" + HttpUtility.HtmlEncode(uploadFiles[i].FileName) + "</b><br>";
                        continue;
                    }
                    // Path.GetFileName removes any client-side directory part, so the file is
                    // saved directly inside DataPath under its own name.
                    uploadFiles[i].SaveAs(DataPath + "\\" + Path.GetFileName(uploadFiles[i].FileName));
                    lblMsg.Text = lblMsg.Text + "File <b>" + HttpUtility.HtmlEncode(uploadFiles[i].FileName) + "</b> Uploaded <br> ";
                }
                catch (Exception exc)
                {
                    // A failure on one file is reported and the loop moves on to the next file.
                    lblError.Text = lblError.Text + "Error saving file <b>" + HttpUtility.HtmlEncode(uploadFiles[i].FileName) + "</b><br>" + HttpUtility.HtmlEncode(exc.ToString());
                }
            }
        }
        conn.Close();
    }

    /// <summary>
    /// Trailing dots and spaces are trimmed before the extension is taken, so "page.aspx. " yields
    /// ".aspx", and the lowercase comparison also catches ".ASPX". A name with no extension gives
    /// an empty string and passes.
    /// </summary>
    private static bool IsServerExecutable(string fileName)
    {
        string ext = Path.GetExtension(Path.GetFileName(fileName).TrimEnd('.', ' ')).ToLowerInvariant();
        string[] blocked = { ".aspx", ".asp", ".asa", ".ashx", ".asmx", ".ascx", ".axd", ".svc", ".config", ".cshtml", ".vbhtml", ".master", ".shtml", ".php", ".exe", ".dll", ".bat", ".cmd", ".ps1", ".vbs", ".js" };
        return Array.IndexOf(blocked, ext) >= 0;
    }
}
