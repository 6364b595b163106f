/*
 * Lets password policy settings, held as key/value rows, be viewed and edited. The first load
 * fetches the rows through the repository, binds them to the grid and caches the same DataTable
 * under two session keys. The update handler walks the grid rows in step with that cached table by
 * index, checks each changed value against the type its key expects, and writes it back with SQL
 * text statements. Changing either expiry-day setting also shifts stored expiry dates by the
 * difference, and a fully successful pass reloads the grid from the database.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PasswordPolicyCL;
using System.Text.RegularExpressions;


/// <remarks>Password policy Code development.Form to Edit Settings data.</remarks>
public partial class PasswordPolicySettings : System.Web.UI.Page
{
    #region Components
    PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();
    #endregion Components

    #region Variables

    string strquery = string.Empty;
    DataTable dtpass = new DataTable();
    /// <summary>
    /// Keys whose values must be letters only; membership in one of these two arrays decides which
    /// check a changed value gets, and a changed key in neither array is not saved.
    /// </summary>
    private string[] KeyWithStringValue = { "SEQURITYQUESTIONMANDATORY", "FALSELOGINSPANFORMAT", "LogFilePath", "PASSWORDCHANGEMANDATORY", "PASSWORDPOLICYMANDATORY" };
    /// <summary>
    /// Keys whose values must be whole numbers.
    /// </summary>
    private string[] KeyWithIntValue = { "AutoPasswordLength_<8_CHAR", "PASSWORDLOGINLOCKEDLIMIT", "PASSWORDTEMPEXPIRYDAY", "FALSELOGINSPANINMINUTES", "PASSWORDEXPIRYALERTMSGDAYS", "PASSWORDEXPIRYALERTMSGDAYSINTERVAL", "PASSWORDEXPIRYDAYS", "PASSWORDLOGINLOCKEDLIMIT", "SEQURITYQUESTIONATTEMPTSALLOWED", "PASSWORDLOGINLOCKEDLIMIT", "PASSWORDLOGINLOCKEDRELEASE" };
    #endregion Variables


    protected void Page_Load(object sender, EventArgs e)
    {

        string connectionString = System.Configuration.ConfigurationManager.AppSettings["PASSWORD_POLICYConnectionString"];
        string loginconnStr = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // Loading only on the first request keeps postback text box edits from being overwritten
        // before the update handler reads them.
        if (!Page.IsPostBack)
        { getdata(); }
    }


    public void getdata()
    {
        dtpass = ppRepository.getPasswordPolicySettingFromDB();
        if (dtpass.Rows.Count > 0)
        {
            dgSettingsPassPoly.DataSource = dtpass;
            dgSettingsPassPoly.DataBind();
            // Both keys hold the same table: SettingsPass supplies the old values to compare
            // against, and GrdData supplies the old expiry values for the date shift.
            Session["GrdData"] = dtpass;
            Session["SettingsPass"] = dtpass;

        }
        else
        {
            lblMessage.Text = "No Record Found";
        }
    }

    protected void dgSettingsPassPoly_ItemCommand(object source, DataGridCommandEventArgs e)
    {

    }
    protected void btnUpdateGrd_Click(object sender, EventArgs e)
    {
        bool bFlag = true;
        string Key = string.Empty;
        int intPassExpiryDays = 0;
        int intPassExpiryDays_exp_New = 0;
        int temp = 0;
        bool isvalid = true;

        try
        {

            DataTable dtSettings = new DataTable();
            dtSettings = (DataTable)Session["SettingsPass"];
            int rowcount = 0;
            // Grid items and cached rows are matched by position, so this relies on the grid
            // listing rows in the table's order.
            foreach (DataGridItem dgItem in dgSettingsPassPoly.Items)
            {
                TextBox txtvaluea = (TextBox)dgItem.Cells[2].FindControl("txtvalue");
                string txtvaluenew = txtvaluea.Text;
                // Stops processing once the grid has more items than cached rows; rowcount only
                // advances inside this guard.
                if (rowcount != dtSettings.Rows.Count)
                {
                    // Only values that differ as text are processed, so adding a space around an
                    // unchanged number counts as a change and then fails the integer check.
                    if (txtvaluenew != dtSettings.Rows[rowcount]["Value"].ToString())
                    {
                        Key = dtSettings.Rows[rowcount]["KeyName"].ToString();
                        if (KeyWithIntValue.Contains(Key))
                        {

                            // Accepts an optional leading minus followed by digits, so -5 passes;
                            // for the expiry keys a digit string too large for Int32 passes here
                            // but makes Convert.ToInt32 throw, which the outer catch turns into a
                            // failed update.
                            isvalid = Regex.IsMatch(txtvaluenew, @"^-?\d+$");

                            if (isvalid)
                            {
                                if (Key == "PASSWORDEXPIRYDAYS" || Key == "PASSWORDTEMPEXPIRYDAY")
                                {                                    
                                    dtpass = (DataTable)Session["GrdData"];
                                    DataRow[] foundRows;
                                    DataRow[] foundRowsTemp;
                                    // These read the cached table, which still holds the values
                                    // from the last load, so both differences below are taken
                                    // against the old settings even after the new value is
                                    // written.
                                    foundRows = dtpass.Select("KeyName ='PASSWORDEXPIRYDAYS'");                                    
                                    foundRowsTemp = dtpass.Select("KeyName ='PASSWORDTEMPEXPIRYDAY'");

                                    strquery = "Update PPASSWORDPOLICYSETTINGS set Value='" + txtvaluenew.Replace("'", "''") + "' where KeyNAme='" + Key + "'";
                                    ppRepository.executeNonQuery(strquery);
                                    // A zero or negative new value is saved but leaves expiry
                                    // dates unchanged.
                                    if (Convert.ToInt32(txtvaluenew) > 0)
                                    {
                                        temp = 0;
                                        // Column 1 of each found row is taken as the value; Select
                                        // returns an empty array when the key is absent, and
                                        // indexing it then throws.
                                        intPassExpiryDays = Convert.ToInt32(foundRows[0][1]);
                                        intPassExpiryDays_exp_New = Convert.ToInt32(foundRowsTemp[0][1]);
                                        if (Key == "PASSWORDEXPIRYDAYS")
                                        {
                                            // temp is old minus new: lowering PASSWORDEXPIRYDAYS
                                            // from 90 to 60 gives 30, and the statement below
                                            // subtracts 30 days from EXPIRYDATE; raising it to 120
                                            // gives -30 and adds 30 days.
                                            temp = intPassExpiryDays - Convert.ToInt32(txtvaluenew);
                                        }
                                        else if (Key == "PASSWORDTEMPEXPIRYDAY")
                                        {
                                            temp = intPassExpiryDays_exp_New - Convert.ToInt32(txtvaluenew);
                                        }
                                        // With no WHERE clause the shift applies to every row of
                                        // that table, and the date is written back as style 120
                                        // text, yyyy-mm-dd hh:mi:ss.
                                        strquery = "Update  PAASSWORDPOLICY  set EXPIRYDATE=convert(varchar,DATEADD(DAY,-CONVERT(INT,'" + temp + "'),EXPIRYDATE),120) ";                                        

                                        ppRepository.executeNonQuery(strquery);
                                        strquery = "";
                                    }

                                }
                                else
                                {
                                    strquery = "Update PPASSWORDPOLICYSETTINGS set Value='" + txtvaluenew.Replace("'", "''") + "' where KeyNAme='" + Key + "'";
                                    ppRepository.executeNonQuery(strquery);
                                    strquery = "";
                                }

                            }
                            else
                            {
                                // A rejected value does not stop the loop: later valid rows are
                                // still saved, and the label keeps the message for the last
                                // rejected key.
                                bFlag = false;
                                lblMessage.Text = "The Value for Key " + Key + " should be integer only";

                            }
                        }
                        else if (KeyWithStringValue.Contains(Key))
                        {
                            // Letters only, with no digits, spaces or punctuation; LogFilePath
                            // skips this check.
                            bool isAlphabet = Regex.IsMatch(txtvaluenew, @"^[a-zA-Z]+$");
                            if (Key == "LogFilePath")
                            {
                                isAlphabet = true;
                            }

                            if (isAlphabet)
                            {
                                strquery = "Update PPASSWORDPOLICYSETTINGS set Value='" + txtvaluenew.Replace("'", "''") + "' where KeyNAme='" + Key + "'";
                                ppRepository.executeNonQuery(strquery);
                                strquery = "";

                            }
                            else
                            {
                                bFlag = false; 
                                lblMessage.Text = "The Value for Key " + Key + " should be of Type String only";
                            }
                        }

                    }
                    rowcount++;
                }

            }
            // The cache is cleared only on success; getdata below refills it from the database.
            if (bFlag) Session["GrdData"] = null;           
        }
        catch (Exception)
        {
            // Any exception, including a failed integer conversion, skips the reload and the
            // success message, leaving whatever message was last set.
            bFlag = false;
        }
        if (bFlag)
        {
            getdata();
            lblMessage.Text = "Values get updated succesfully";
        }
    }

    private void FillGrid()
    {
        DataTable dtSettings = new DataTable();
        // Rebinds from the session cache without reading the database, and binds null if GrdData
        // has been cleared.
        dtSettings = (DataTable)Session["GrdData"];
        dgSettingsPassPoly.DataSource = dtSettings;
        dgSettingsPassPoly.DataBind();

    }
}
