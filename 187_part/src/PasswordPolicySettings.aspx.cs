/*
 * Loads the password policy settings into an editable grid and writes back the values a user
 * changes. getdata reads the settings table through the repository, binds it to the grid and
 * stores it in session under two keys. On save, btnUpdateGrd_Click walks the grid items in step
 * with the stored "SettingsPass" table by position. It checks each changed value against the key's
 * type list and runs an UPDATE for it. A change to either expiry-day key also moves the stored
 * expiry dates by the difference between the new and the old day count.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;



public partial class PasswordPolicySettings : System.Web.UI.Page
{
    DataTable dtpass = new DataTable();
    /// <summary>
    /// Keys here pass validation only if they are letters only. A key in neither this list nor the
    /// int list is skipped with no update and no message.
    /// </summary>
    string[] KeyWithStringValue = { "SEQURITYQUESTIONMANDATORY", "FALSELOGINSPANFORMAT", "LogFilePath", "PASSWORDCHANGEMANDATORY", "PASSWORDPOLICYMANDATORY" };
    /// <summary>
    /// Keys here must be all digits before they are written.
    /// </summary>
    string[] KeyWithIntValue = { "AutoPasswordLength_<8_CHAR", "PASSWORDLOGINLOCKEDLIMIT", "PASSWORDTEMPEXPIRYDAY", "FALSELOGINSPANINMINUTES",
        "PASSWORDEXPIRYALERTMSGDAYS","PASSWORDEXPIRYALERTMSGDAYSINTERVAL", "PASSWORDEXPIRYDAYS", "PASSWORDLOGINLOCKEDLIMIT", "SEQURITYQUESTIONATTEMPTSALLOWED",
        "PASSWORDLOGINLOCKEDLIMIT","PASSWORDLOGINLOCKEDRELEASE"};

    PasswordPolicyCL.PasswordPolicyRepository ppRepository = new PasswordPolicyCL.PasswordPolicyRepository();
    /// <summary>
    /// Holds each SQL text between building it and passing it to executeNonQuery; it is blanked
    /// after most updates.
    /// </summary>
    string strquery = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        string strPasswordPolicyConnectionString = System.Configuration.ConfigurationManager.AppSettings["PASSWORD_POLICYConnectionString"];
        string strConnection = ConfigurationSettings.AppSettings["ConnectionString"];

        if (!Page.IsPostBack)
        {
            // Runs only on the first request, so a postback keeps the values the user typed in the
            // grid instead of rebinding over them.
            getdata();
            
        }


    }
    public void getdata()
    {
        dtpass = ppRepository.getPasswordPolicySettingFromDB();
        if (dtpass.Rows.Count > 0)
        {
            dgSettingsPassPoly.DataSource = dtpass;
            dgSettingsPassPoly.DataBind();

            // "GrdData" supplies the old expiry-day values during a save and is cleared at its
            // end; "SettingsPass" stays as the baseline each text box is compared against.
            Session["GrdData"] = dtpass;
            Session["SettingsPass"] = dtpass;
        }
        else
        {
            // With no rows the grid is not bound and neither session key is set.
            lblMessage.Text = "No Record Found";
        }


    }
    protected void dgSettingsPassPoly_ItemCommand(object source, DataGridCommandEventArgs e)
    {

    }
    protected void btnUpdateGrd_Click(object sender, EventArgs e)
    {
        bool result = true;

        try
        {
            int i = 0;
            DataTable dtOld = new DataTable();
            // Row i of this table must line up with grid item i, which holds because the grid was
            // bound from this same table.
            dtOld = ((DataTable)Session["SettingsPass"]);

            foreach (DataGridItem dgItem in dgSettingsPassPoly.Items)
            {

                // Cells[2] is the column that holds the editable value box.
                TextBox txtvalue = (TextBox)dgItem.Cells[2].FindControl("txtvalue");

                string strValue = txtvalue.Text;
                // Stops pairing once the table runs out of rows, so extra grid items are ignored;
                // i moves forward only inside this guard.
                if (i != dtOld.Rows.Count)
                {
                    // Unchanged values are not written at all, so only edited keys cause an
                    // UPDATE.
                    if (strValue != dtOld.Rows[i]["Value"].ToString())
                    {
                        string strKeyName = dtOld.Rows[i]["KeyName"].ToString();
                        if (KeyWithIntValue.Contains(strKeyName))
                        {
                            // Requires one or more digits and nothing else, so "", "-5" and "3.5"
                            // are all rejected.
                            bool isOnlyDigit = Regex.IsMatch(strValue, "^\\d+$");

                            if (isOnlyDigit)
                            {
                                if (strKeyName == "PASSWORDEXPIRYDAYS" || strKeyName == "PASSWORDTEMPEXPIRYDAY")
                                {

                                    // Session "GrdData" must still hold the table from getdata. It
                                    // is nulled at the end of every save and filled again only on
                                    // first load or after a save that succeeded.
                                    dtpass = (DataTable)Session["GrdData"];
                                    DataRow[] row1 = dtpass.Select("KeyName ='PASSWORDEXPIRYDAYS'");
                                    DataRow[] row2 = dtpass.Select("KeyName ='PASSWORDTEMPEXPIRYDAY'");

                                    strquery = "Update PPASSWORDPOLICYSETTINGS set Value='" + strValue.Replace("'", "''") + "' where KeyNAme='" + strKeyName.Replace("'", "''") + "'";
                                    ppRepository.executeNonQuery(strquery);
                                    // A value of 0 is still saved as the setting, but the expiry
                                    // dates are not shifted.
                                    if (Convert.ToInt32(strValue) > 0)
                                    {
                                        int updatedDate = 0;
                                        // Column 1 of each matching row is the day count as loaded
                                        // before this save, the base for the shift below.
                                        int PassDateFromDB = Convert.ToInt32(row1[0][1]);
                                        int TempPassDateFromDB = Convert.ToInt32(row2[0][1]);

                                        // Only the key being saved decides which old value the new
                                        // one is measured against. For example, old 30 and new 45
                                        // gives a shift of 15.
                                        if (strKeyName == "PASSWORDEXPIRYDAYS")
                                        {
                                            //PASSWORDEXPIRYDAY
                                            updatedDate = Convert.ToInt32(strValue) - PassDateFromDB;


                                        }
                                        else
                                            if (strKeyName == "PASSWORDTEMPEXPIRYDAY")
                                            {
                                                // PASSWORDTEMPEXPIRYDAY
                                                updatedDate = Convert.ToInt32(strValue) - TempPassDateFromDB;


                                            }

                                        // Moves every expiry date by the new days minus the old
                                        // days. For example, old 90 and new 30 moves each date
                                        // 60 days earlier. No WHERE clause, so all rows change.
                                        strquery = "Update  PAASSWORDPOLICY  set EXPIRYDATE=convert(varchar,DATEADD(DAY,CONVERT(INT,'" + updatedDate + "'),CONVERT(datetime,EXPIRYDATE,120)),120) ";
                                        ppRepository.executeNonQuery(strquery);
                                        strquery = "";
                                    }

                                }
                                else
                                {
                                    strquery = "Update PPASSWORDPOLICYSETTINGS set Value='" + strValue.Replace("'", "''") + "' where KeyNAme='" + strKeyName.Replace("'", "''") + "'";
                                    ppRepository.executeNonQuery(strquery);
                                    strquery = "";
                                }


                            }
                            else
                            {
                                // A failed check keeps processing the remaining items, but updates
                                // already run are not undone and the success reload is skipped.
                                result = false;
                                lblMessage.Text = "The Value for Key " + strKeyName + " should be integer only";
                            }
                        }
                        else if (KeyWithStringValue.Contains(strKeyName))
                        {
                            // Letters only, so an empty value or one with spaces or digits fails.
                            bool isAlpha = Regex.IsMatch(strValue, "^[a-zA-Z]+$");

                            if (strKeyName == "LogFilePath")
                            {
                                // LogFilePath holds a path, so it bypasses the letters-only check
                                // and any text is written.
                                isAlpha = true;
                            }

                            if (isAlpha)
                            {
                                strquery = "Update PPASSWORDPOLICYSETTINGS set Value='" + strValue.Replace("'", "''") + "' where KeyNAme='" + strKeyName.Replace("'", "''") + "'";
                                ppRepository.executeNonQuery(strquery);
                                strquery = "";
                            }
                            else
                            {
                                result = false;
                                lblMessage.Text = "The Value for Key " + strKeyName + " should be of Type String only";
                            }

                        }


                    }
                    i++;
                }
            }
            Session["GrdData"] = null;
        }
        catch (Exception ex)
        {
            // Any exception, such as a digit string too large for Int32 in Convert, lands here,
            // and the page then keeps the user's entries and shows no success message.
            result = false;
        }
        if (result == true)
        {
            // Reloads from the database so the grid and both session copies show the values just
            // written.
            getdata();
            lblMessage.Text = "Values get updated succesfully";

        }

    }
    /// <summary>
    /// Rebinds the grid from session "GrdData", which is null after any save until getdata runs
    /// again.
    /// </summary>
    private void FillGrid()
    {
        DataTable dt = new DataTable();
        dt = ((DataTable)Session["GrdData"]);
        dgSettingsPassPoly.DataSource = dt;
        dgSettingsPassPoly.DataBind();
    }
}
