/*
 * Imports a company-purchases CSV file. Page_Load reads the import folder and the tool folder from
 * the settings table into fields on every request. The Execute click saves the upload under the
 * import folder and runs FileInspection.exe. It then reads today's inspection log, shows the
 * relevant lines and decides whether the file passed. Only if it passed does it run WinAltaTec.exe
 * from the import folder, waiting for each process to finish. Errors are logged but not shown to
 * the user.
 */
using System;
using System.Configuration;
using System.Data; using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Diagnostics;
public partial class CompanyPurchasesImporting : System.Web.UI.Page
{
    Export exp = new Export();
    /// <summary>
    /// Stays empty when the settings row is missing, which turns the paths built from it into
    /// relative ones.
    /// </summary>
    String ImportPath = "";
    string IFIToolPath = "";
    protected void Page_Load(object sender, EventArgs e)
    {  

        // Page_Load runs on postbacks too, before control events, so both paths are filled by the
        // time btnExecute_Click runs.
        OdbcConnection cnn1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        cnn1.Open();
        OdbcCommand cmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", cnn1);
        Object obj = cmd.ExecuteScalar();
        // ExecuteScalar returns null when no row matches, so the field keeps its empty default.
        if (obj != null)
        {
            ImportPath = (String)obj;
        }
        cmd = new OdbcCommand("select name from settings where id='IFIToolEXEPath'", cnn1);
        obj = cmd.ExecuteScalar();
        if (obj != null)
        {
            IFIToolPath = (String)obj;
        }
        cnn1.Close();
    }
    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    protected void btnExecute_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMessage.Text = "";
            // An empty FileName means no file was chosen.
            if (fupImportCSV.PostedFile.FileName != "")
            {
                // GetFileName drops the client's folder part, so an upload named C:\data\p.csv is
                // saved as p.csv under the CompanyPurchase folder.
                String filename = System.IO.Path.GetFileName(fupImportCSV.PostedFile.FileName);
                String fullfilepath = ImportPath + "//CompanyPurchase//" + filename;
                fupImportCSV.PostedFile.SaveAs(fullfilepath);

                exp.WriteToLog("CompanyPurchasesImporting :SaveAs(filename) ", "");
                lblProgressMessage.Text = "Inspecting File";
                lblProgressMessage.Attributes.Add("style", "text-decoration:blink");
                
                Process InspectProcess = new Process();
                // Created here but configured and started only if the inspection passes.
                Process myProcess1 = new Process();
                
                InspectProcess.StartInfo.UseShellExecute = false;
                InspectProcess.StartInfo.RedirectStandardOutput = true;
                InspectProcess.StartInfo.FileName = IFIToolPath + "//FileInspection.exe";
                InspectProcess.StartInfo.CreateNoWindow = true;

                exp.WriteToLog("CompanyPurchasesImporting :myProcess.Start() ", "");
                InspectProcess.Start();
                // Reading the redirected output to its end before WaitForExit stops the child from
                // blocking on a full output pipe.
                String outText = InspectProcess.StandardOutput.ReadToEnd();
                exp.WriteToLog("CompanyPurchasesImporting :WaitForExit() ", "");
                InspectProcess.WaitForExit();
                // The log file is chosen by today's date in yyyyMMdd form. If that file does not
                // exist, ReadAllLines throws and the catch below only logs it.
                string[] trackerFile1Lines = System.IO.File.ReadAllLines(IFIToolPath + "\\Log\\InspectionLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt");

                int cnt1 = 0;
                Boolean flagValid = true;
                // Only the last run in the day's log counts. Each STARTPROCESS line clears the
                // count, the shown text and the flag. After that, lines are shown until the second
                // "COMPANYPRIM :" line. Lines containing "called" are skipped.
                for (int i = 0; i < trackerFile1Lines.Length; i++)
                {
                    if (trackerFile1Lines[i].ToString().ToUpper().Contains("STARTPROCESS"))
                    {
                        // The STARTPROCESS test ignores case, but the COMPANYPRIM and "called"
                        // tests match case exactly.
                        cnt1 = 0;
                        lblProgressMessage.Text = "";
                        flagValid = true;
                    }
                    if (trackerFile1Lines[i].ToString().Contains("COMPANYPRIM :"))
                        cnt1++;

                    if (cnt1 < 2 && !trackerFile1Lines[i].ToString().Contains("called"))
                    {
                        // Shows the text that starts three characters after the first '#',
                        // skipping '#' and the next two characters. With no '#', IndexOf gives -1,
                        // so the first two characters are dropped. A '#' among the last two
                        // characters makes Substring throw.
                        lblProgressMessage.Text = lblProgressMessage.Text + trackerFile1Lines[i].ToString().Substring(trackerFile1Lines[i].ToString().IndexOf('#') + 3) + "<br />";
                        // Any shown line that mentions VALIDATION or VALIDATE marks the file as
                        // not valid, and the import step is skipped.
                        if (trackerFile1Lines[i].ToString().ToUpper().Contains("VALIDATION") || trackerFile1Lines[i].ToString().ToUpper().Contains("VALIDATE"))
                            flagValid = false;
                    }
                }
                
                if (flagValid)
                {
                    exp.WriteToLog("CompanyPurchasesImporting :flagValid ", "");
                    myProcess1.StartInfo.UseShellExecute = false;
                    myProcess1.StartInfo.RedirectStandardOutput = true;
                    myProcess1.StartInfo.Verb = "runas";
                    // The import tool runs with its own folder as its working directory.
                    myProcess1.StartInfo.WorkingDirectory = ImportPath + "\\WinAltaTec_CompanyPurchases";
                    myProcess1.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                    myProcess1.StartInfo.FileName = ImportPath + "\\WinAltaTec_CompanyPurchases\\WinAltaTec.exe";

                    exp.WriteToLog("CompanyPurchasesImporting :myProcess1.Start() ", "");
                    myProcess1.Start();
                    String outText1 = myProcess1.StandardOutput.ReadToEnd();
                    exp.WriteToLog("CompanyPurchasesImporting :myProcess1.WaitForExit() ", "");
                    myProcess1.WaitForExit();
                    // This message is added once WaitForExit returns; the tool's exit code is not
                    // read.
                    lblProgressMessage.Text = lblProgressMessage.Text + "<br /><br />File Imported successfully";
                }
            }
            else
            {
                lblErrorMessage.Text = "Select File";
            }
        }
        catch (System.Security.Cryptography.CryptographicException ce)
        {
           // Both catches only log, so the page keeps whatever progress text was already set.
           exp.WriteToLog("CompanyPurchasesImporting :CryptographicException ", ce.ToString());
        }
        catch (Exception ex)
        {
           exp.WriteToLog("CompanyPurchasesImporting :btnExecute_Click() ", ex.ToString());
        }
    }
}
