/*
 * Lists the files in the folder typed in TextBox2 whose names start with TextBox1's text, and lets
 * the user pick them. Each picked file is opened through Excel automation, saved in place as an
 * xlWorkbookNormal workbook and then opened in a browser window. The list is filled only on the
 * first GET, so it uses whatever the text boxes hold before any postback. Steps and errors go to
 * Log/LogTestExcelIssue.txt, and the session's error location and position are added when both are
 * set.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

public partial class TestExcelIssue : System.Web.UI.Page
{
    //--------Object Declarations-----------//
    Export exp = new Export();
    //-----------------------------------//

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            GetFilesFromFolder();
        }
    }
    private void GetFilesFromFolder()
    {
        try
        {

            // With an empty folder box nothing is listed.
            if (TextBox2.Text != "")
            {
                // Combining with an empty part returns the folder path unchanged.
                DirectoryInfo d = new DirectoryInfo(Path.Combine(TextBox2.Text, ""));
                // The prefix becomes a wildcard pattern; for example "Sales" gives "Sales*.*",
                // which matches every file whose name begins with Sales.
                string str = TextBox1.Text + "*.*";
                FileInfo[] Files = d.GetFiles(str);

                for (int i = 0; i < Files.Length; i++)
                {
                    // The full path is stored as the item text, and check_changed reads it back as
                    // the file to convert.
                    CheckBoxList1.Items.Add(Files[i].FullName);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FolderExplorer.aspx.cs :GetFilesFromFolder() ", ex.ToString());
        }
    }

    protected void check_changed(Object sender, EventArgs e)
    {
        if (sender != null)
        {
            try
            {
                string sFilename="";
                string filePath = "";
                for (int i = 0; i < CheckBoxList1.Items.Count; i++)
                {
                    if (CheckBoxList1.Items[i].Selected)
                    {
                        // Each selected file is converted where it lies before its link is built.
                        filePath = CheckBoxList1.Items[i].Text;
                        SaveAsExcel(filePath);
                        // Only the bare file name goes into the URL, so it resolves against the
                        // page's folder and not the file's own folder.
                        sFilename = Path.GetFileName(filePath);

                        string str = "<script language=JavaScript>window.open('" + sFilename + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                        // The key is shared, so when several items are selected only the first
                        // one's window script is registered.
                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                        {
                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str);
                        }

                    }
                }
                // Selections are cleared so the next change event sees only newly checked items.
                foreach (ListItem CHECKITEM in CheckBoxList1.Items)
                {
                    CHECKITEM.Selected = false;
                }
            }
            catch
            {

            }
        }
    }
    protected void chkboxFileName_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chkboxitem=new CheckBox();
        chkboxitem = (CheckBox)sender;
        // The checkbox's text is taken as the full path of the file to convert.
        SaveAsExcel(chkboxitem.Text);
    }

    public void SaveAsExcel(string strFilePath)
    {
        try
        {

            WriteToLog( " Test.aspx.cs :SaveAsExcel()", " Before Excel Object");

            Excel.Application m_objExcel = new Excel.Application();

            WriteToLog(" Test.aspx.cs :SaveAsExcel()", " After Excel Object");

            // Applies only to workbooks Excel creates; the opened file keeps its own sheets.
            m_objExcel.SheetsInNewWorkbook = 1;
            Excel.Workbook m_objWorkbook;


            m_objWorkbook = m_objExcel.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Alerts are off so SaveAs can overwrite the file it just opened without a prompt.
            m_objExcel.DisplayAlerts = false;

            WriteToLog(" Test.aspx.cs :SaveAsExcel()", " Before Excel Saving");

            // Writes over the same path in xlWorkbookNormal format, keeping the local changes if a
            // conflict arises.
            m_objWorkbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            WriteToLog(" Test.aspx.cs :SaveAsExcel()", " After Excel Saving");

            m_objExcel.DisplayAlerts = true;

            // Passing true with the path saves once more to the same file as it closes.
            m_objWorkbook.Close(true, strFilePath, Type.Missing);
            
            m_objExcel.Workbooks.Close();
            m_objExcel.Quit();
        }
        catch (Exception ex)
        {
            WriteToLog(" Test.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString() );
            WriteToLog(" Test.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
    }

    public void WriteToLog(string FunctionName, string message)
    {
        // Read before the try, so a session that lacks these keys just gives nulls and the shorter
        // line format.
        string strErrorLoc = (string)HttpContext.Current.Session["ErrorLocation"];
        string strErrorPos = (string)HttpContext.Current.Session["ErrorPosition"];
        try
        {
            string path = Server.MapPath("Log");
            string filename = "LogTestExcelIssue.txt";
            System.IO.FileStream objstrm;// For Creating A text File

            // The file is created empty first so the appending writer below always finds it.
            if (!File.Exists(path + "//" + filename))
            {
                objstrm = File.Create(path + "//" + filename);
                objstrm.Close();
            }

            // The true flag appends, so earlier entries stay in the log.
            System.IO.TextWriter tw = new StreamWriter(path + "//" + filename, true);
            tw.WriteLine(" ");
            tw.WriteLine(" ------------------------------------------- ");
            tw.WriteLine(" ");
            tw.WriteLine(DateTime.Now);
            if (strErrorLoc != null && strErrorPos != null)
            {
                tw.WriteLine(strErrorLoc + " ### " + strErrorPos + " ### " + FunctionName + " ### " + message);
            }
            else
            {
                tw.WriteLine(FunctionName + " ### " + message);
            }
            tw.Close();
        }
        catch (Exception ex)
        {
            // Any failure while logging is caught and dropped, so logging never stops the caller.
            string error = ex.Message;
        }
    }

}
