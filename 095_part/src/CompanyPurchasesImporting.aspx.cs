/*
 * Takes an uploaded company purchase CSV, checks it with an external inspection program and, if
 * the inspection log shows no validation messages, runs an external import program. Page_Load
 * reads the import folder and the inspection tool folder from the settings table on every request,
 * and btnExecute_Click builds all its paths from those two fields. The click saves the upload,
 * runs the inspector to completion, parses today's inspection log into the progress label and then
 * starts the importer in its own folder. Exceptions are only written to the log, so the page shows
 * no error for them.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;

public partial class CompanyPurchasesImporting : System.Web.UI.Page
{
    Export exp = new Export();
    /// <summary>
    /// Both folders stay empty when their settings row is missing, which leaves every path built
    /// from them relative.
    /// </summary>
    string ImportPath = "";
    string IFIToolPath = "";
    private void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection connection;
        connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        connection.Open();
        OdbcCommand cmd = new OdbcCommand("select name from settings where id='IMPORTPATH'", connection);
        // ExecuteScalar returns null when no settings row matches, and the empty default is then
        // kept.
        object objValue = cmd.ExecuteScalar();
        if (objValue != null)
        {
            ImportPath = (string)objValue;
        }

        cmd = new OdbcCommand("select name from settings where id='IFIToolEXEPath'", connection);
        objValue = cmd.ExecuteScalar();
        if (objValue != null)
        {
            IFIToolPath = (string)objValue;
        }
        connection.Close();
    }

    /// <summary>
    /// Registers Page_Load before base.OnInit, so it runs during Load, ahead of the button's click
    /// handler that needs the two paths.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }

    protected void btnExecute_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMessage.Text = "";
            if (fupImportCSV.PostedFile.FileName != "")
            {
                // Only the file name is kept, dropping any folder part the browser sent with it.
                string filename = Path.GetFileName(fupImportCSV.PostedFile.FileName);
                string NewPath = ImportPath + "//CompanyPurchase//" + filename;
                fupImportCSV.PostedFile.SaveAs(NewPath);
                exp.WriteToLog("CompanyPurchasesImporting :SaveAs(filename) ", "");

                lblProgressMessage.Text = "Inspecting File";
                lblProgressMessage.Attributes.Add("style", "text-decoration:blink");

                //Myprocess to invoke file inspection
                System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
                System.Diagnostics.Process myProcess1 = new System.Diagnostics.Process();
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.FileName = IFIToolPath + "//FileInspection.exe";
                myProcess.StartInfo.CreateNoWindow = true;
                exp.WriteToLog("CompanyPurchasesImporting :myProcess.Start() ", "");
                myProcess.Start();
                // Standard output is redirected, so it is read to the end before WaitForExit to
                // keep the child from blocking on a full pipe; the text itself is discarded.
                myProcess.StandardOutput.ReadToEnd();
                exp.WriteToLog("CompanyPurchasesImporting :WaitForExit() ", "");
                myProcess.WaitForExit();

                // The inspector's result is read from its dated log file, not from its output; the
                // file name ends with the current date as year, month and day.
                string[] lines = System.IO.File.ReadAllLines(IFIToolPath + "\\Log\\InspectionLog_" + System.DateTime.Now.Date.ToString("yyyyMMdd") + ".txt");
                int countMasterCodeData = 0;
                bool flagValid = true;
                for (int i = 0; i < lines.Length; i++)
                {

                    // Each STARTPROCESS line resets the counter, the label and the flag, so only
                    // the last run recorded in the day's log decides the outcome.
                    if (lines[i].ToString().ToUpper().Contains("STARTPROCESS"))
                    {
                        countMasterCodeData = 0;
                        lblProgressMessage.Text = "";
                        flagValid = true;
                    }
                    if (lines[i].ToString().Contains("COMPANYPRIM :"))
                    {
                        countMasterCodeData = countMasterCodeData + 1;

                    }
                    // The counter is raised before this test, so lines are shown up to, but not
                    // including, the second COMPANYPRIM line: STARTPROCESS, A, COMPANYPRIM :, B,
                    // COMPANYPRIM : shows the first four. Lines containing called are never shown.
                    if (countMasterCodeData < 2 && !lines[i].ToString().Contains("called"))
                    {
                        // Shows the text from three characters past the first '#'; with no '#',
                        // IndexOf gives -1 and only the first two characters are dropped.
                        lblProgressMessage.Text = lblProgressMessage.Text + lines[i].ToString().Substring(lines[i].ToString().IndexOf('#') + 3) + "<br />";

                        // Any shown line mentioning validation or validate, in any letter case,
                        // blocks the import.
                        if (lines[i].ToString().ToUpper().Contains("VALIDATION") || lines[i].ToString().ToUpper().Contains("VALIDATE"))
                        {
                            flagValid = false;
                        }

                    }

                }

                if (flagValid)
                {
                    exp.WriteToLog("CompanyPurchasesImporting :flagValid ", "");
                    myProcess1.StartInfo.UseShellExecute = false;
                    myProcess1.StartInfo.RedirectStandardOutput = true;
                    myProcess1.StartInfo.Verb = "runas";
                    //Import Code
                    myProcess1.StartInfo.WorkingDirectory = ImportPath + "\\WinAltaTec_CompanyPurchases";
                    myProcess1.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                    myProcess1.StartInfo.FileName = ImportPath + "\\WinAltaTec_CompanyPurchases\\WinAltaTec.exe";

                    exp.WriteToLog("CompanyPurchasesImporting :myProcess1.Start() ", "");

                    myProcess1.Start();
                    myProcess1.StandardOutput.ReadToEnd();

                    exp.WriteToLog("CompanyPurchasesImporting :myProcess1.WaitForExit() ", "");
                    myProcess1.WaitForExit();
                    // The success text is appended once the importer exits, whatever its exit
                    // code.
                    lblProgressMessage.Text = lblProgressMessage.Text + "<br /><br />File Imported successfully";

                }

            }

            else
            {
                lblErrorMessage.Text = "Select File";
            }
        }
        catch (CryptographicException cex)
        {
            // Both handlers only log; lblErrorMessage is not set, so the user gets no failure
            // message.
            exp.WriteToLog("CompanyPurchasesImporting :CryptographicException ", cex.ToString());
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CompanyPurchasesImporting :btnExecute_Click() ", ex.ToString());
        }
    }
}
