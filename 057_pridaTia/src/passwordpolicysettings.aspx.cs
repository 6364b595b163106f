/*
 * Shows the password-policy settings in an editable grid and writes changed values back to the
 * database. On each request Page_Load checks over ODBC whether the logged-in user has an
 * access-rights row for the current page URL. If not, it sends the user to the menu and sets a
 * flag that blocks loading and saving. On the first load, getdata binds the settings from
 * PasswordPolicyRepository into the grid and caches the table in session. The update button
 * compares each grid textbox with the cached row at the same index, validates changed values by
 * key type, and issues one UPDATE per change; expiry-day keys also shift stored expiry dates.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using PasswordPolicyCL;
using System.Text.RegularExpressions;

namespace pridaTia
{
    public class PasswordPolicySettings : System.Web.UI.Page
    {
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.DataGrid dgSettingsPassPoly;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        protected System.Web.UI.WebControls.Button btnUpdateGrd;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        DataTable dtpass = new DataTable();
        System.Data.DataTable dt = new System.Data.DataTable();
        DataTable ds1 = new DataTable();
        /// <summary>
        /// Keys whose new values must be letters only, except LogFilePath, which accepts any text.
        /// </summary>
        string[] KeyWithStringValue = { "SEQURITYQUESTIONMANDATORY", "FALSELOGINSPANFORMAT", "LogFilePath", "PASSWORDCHANGEMANDATORY", "PASSWORDPOLICYMANDATORY" };
        /// <summary>
        /// Keys whose new values must be all digits; a changed key that is in neither list is
        /// silently not saved.
        /// </summary>
        string[] KeyWithIntValue = { "AutoPasswordLength_<8_CHAR", "PASSWORDLOGINLOCKEDLIMIT", "PASSWORDTEMPEXPIRYDAY", "FALSELOGINSPANINMINUTES", "PASSWORDEXPIRYALERTMSGDAYS", "PASSWORDEXPIRYALERTMSGDAYSINTERVAL", "PASSWORDEXPIRYDAYS", "PASSWORDLOGINLOCKEDLIMIT", "SEQURITYQUESTIONATTEMPTSALLOWED", "PASSWORDLOGINLOCKEDLIMIT", "PASSWORDLOGINLOCKEDRELEASE" };
        PasswordPolicyRepository ppRepository = new PasswordPolicyRepository();
        protected string query = String.Empty;
        Export exp = new Export();
        /// <summary>
        /// Convert.ToBoolean returns false for a missing setting; the value picks which login page
        /// Page_Load falls back to on failure.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        private System.Data.Odbc.OdbcCommand cm;
        private System.Data.Odbc.OdbcConnection conUrl;
        private System.Data.Odbc.OdbcCommand cmdUrl;

        protected new global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        protected new global::ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        /// <summary>
        /// Init of the child control fires before Page_Load, so the control's Redirect runs before
        /// the access check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only when the access check fails; it stops getdata and the update handler for the
        /// rest of this request.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                // define url
                string url = System.Web.HttpContext.Current.Request.FilePath;
                //Open Connection if not opened
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                //define query
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                //set command
                cm = new System.Data.Odbc.OdbcCommand(query, conUrl);
                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // All slashes are stripped from the request path, so
                // "/PasswordPolicySettings.aspx" matches a stored Url of
                // "PasswordPolicySettings.aspx", and "/a/b.aspx" becomes "ab.aspx".
                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = url.Replace("/", "");

                // for check url control exist or not
                cmdUrl = new System.Data.Odbc.OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = url.Replace("/", "");

                // Access is granted when the user has a rights row for this page, or when the page
                // has no CONTROLMASTER row at all.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("PasswordPolicySettings.aspx.cs :Page_Load() ", "User have access rights");

                }
                else
                {
                    exp.WriteToLog("PasswordPolicySettings.aspx.cs :Page_Load() ", "User do not have access rights");
                    // Passing false avoids aborting the thread, and CompleteRequest skips later
                    // pipeline events, but the rest of Page_Load still runs, which is why the flag
                    // is set.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                }
                // close to release resources to pool
                conUrl.Close();

            }
            catch (Exception ex)
            {
                // Any exception in the check, such as a failed connection open, sends the user to
                // a login page instead of the menu.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("PasswordPolicySettings.aspx.cs :Page_Load()", ex.ToString());
            }
            // Both connection strings are read on every request, postbacks included.
            strConnPassPoly = ConfigurationManager.AppSettings["PASSWORD_POLICYConnectionString"];
            strConnSelsalix = ConfigurationManager.AppSettings["ConnectionString"];
            // The grid is bound only on the first request; on postbacks the DataGrid rebuilds its
            // items from view state, and the update handler reads those items.
            if (!Page.IsPostBack && !isAccessDenied)
            {
                getdata();
            }
        }

        /// <summary>
        /// Stores the same table under two session keys: SettingsPass is the baseline for detecting
        /// changes, and GrdData supplies current expiry values. With zero rows the grid is not
        /// bound and the session keeps any earlier table.
        /// </summary>
        public void getdata()
        {
            //use pp repository for retriving data from db
            dtpass = ppRepository.getPasswordPolicySettingFromDB();
            //check its empty and form

            if (dtpass.Rows.Count > 0)
            {
                dgSettingsPassPoly.DataSource = dtpass;
                dgSettingsPassPoly.DataBind();
                Session["GrdData"] = dtpass;
                Session["SettingsPass"] = dtpass;
            }
            else
            {
                lblMessage.Text = "No Record Found";
            }
        }

        /// <summary>
        /// Only logs the command; grid commands change no data.
        /// </summary>
        protected void dgSettingsPassPoly_ItemCommand(Object source, DataGridCommandEventArgs e)
        {
            exp.WriteToLog("PasswordPolicySettings.aspx.cs :dgSettingsPassPoly_ItemCommand()", "");
        }

        protected string strquery;
        protected string strConnPassPoly;
        protected string strConnSelsalix;
        protected int UpdateCount;

        protected void btnUpdateGrd_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            bool isValid = true;
            try
            {
                int i = 0;
                dt = new DataTable();
                // Grid items are matched to cached rows by position, so the cache must keep the
                // order it had when bound. An expired session leaves dt null, and the exception is
                // caught below as a failed save.
                dt = ((DataTable)Session["SettingsPass"]);
                foreach (DataGridItem dgi in dgSettingsPassPoly.Items)
                {
                    TextBox txtvalue = (TextBox)dgi.Cells[2].FindControl("txtvalue");
                    string newVlaue = txtvalue.Text;
                    // Once i reaches the cached row count, any remaining grid items are ignored.
                    if (i != dt.Rows.Count)
                    {
                        // Only edited values are written; the comparison is exact, so " 5" differs
                        // from "5".
                        if (newVlaue != dt.Rows[i]["Value"].ToString())
                        {
                            string keyName = dt.Rows[i]["KeyName"].ToString();
                            if (KeyWithIntValue.Contains(keyName))
                            {
                                // Digits only, so negatives, signs and spaces are rejected, while
                                // "0" is accepted.
                                bool isNumber = Regex.IsMatch(newVlaue, @"^\d+$");
                                if (isNumber)
                                {
                                    if (keyName == "PASSWORDEXPIRYDAYS" || keyName == "PASSWORDTEMPEXPIRYDAY")
                                    {


                                        // Old expiry values are taken from the cached table, not
                                        // re-read from the database.
                                        dtpass = (DataTable)Session["GrdData"];


                                        DataRow[] PasswordExpirydays = dtpass.Select("KeyName ='PASSWORDEXPIRYDAYS'");
                                        DataRow[] TempPasswordExpirydays = dtpass.Select("KeyName ='PASSWORDTEMPEXPIRYDAY'");


                                        // "{{" and "}}" become angle brackets and single quotes
                                        // are doubled before the value is embedded in the SQL
                                        // literal.
                                        strquery = "Update PPASSWORDPOLICYSETTINGS set Value='" + newVlaue.Replace("{{", "<").Replace("}}", ">").Replace("'", "''") + "' where KeyNAme='" + keyName + "'";
                                        UpdateCount = ppRepository.executeNonQuery(strquery);
                                        // A value of 0 saves the setting but leaves stored expiry
                                        // dates unchanged.
                                        if (Convert.ToInt32(newVlaue) > 0)
                                        {
                                            //update expirydate in paaswordpolicy table
                                            int daystoadd = 0;
                                            // Column index 1 is read as the value column; indexing
                                            // [0] needs both expiry keys to exist in the cached
                                            // table.
                                            int Passwordexpirydays = Convert.ToInt32(PasswordExpirydays[0][1]);
                                            int TempPasswordexpirydays = Convert.ToInt32(TempPasswordExpirydays[0][1]);
                                            if (keyName == "PASSWORDEXPIRYDAYS")
                                            {
                                                // daystoadd is old minus new: with old 90 and new 60
                                                // it is 30, and the query below subtracts 30 days;
                                                // with new 120 it is -30, so dates move 30 days
                                                // later.
                                                daystoadd = Passwordexpirydays - Convert.ToInt32(newVlaue);
                                            }
                                            else if (keyName == "PASSWORDTEMPEXPIRYDAY")
                                            {
                                                daystoadd = TempPasswordexpirydays - Convert.ToInt32(newVlaue);

                                            }

                                            // There is no WHERE clause, so every row's EXPIRYDATE
                                            // shifts. Style 120 stores the result as yyyy-mm-dd
                                            // hh:mi:ss text.
                                            strquery = "Update  PAASSWORDPOLICY  set EXPIRYDATE=convert(varchar,DATEADD(DAY,-CONVERT(INT,'" + daystoadd + "'),EXPIRYDATE),120) ";
                                            UpdateCount = ppRepository.executeNonQuery(strquery);
                                            strquery = "";
                                        }
                                    }
                                    else //for else of (key==passwordexpirydays)
                                    {
                                        strquery = "Update PPASSWORDPOLICYSETTINGS set Value='" + newVlaue.Replace("{{", "<").Replace("}}", ">").Replace("'", "''") + "' where KeyNAme='" + keyName + "'";
                                        UpdateCount = ppRepository.executeNonQuery(strquery);
                                        strquery = "";
                                    }
                                }
                                else
                                {
                                    isValid = false;
                                    // The loop keeps going after an invalid value, so other valid
                                    // edits in the same click are still saved. Only the last error
                                    // message stays visible.
                                    lblMessage.Text = "The Value for Key " + keyName + " should be integer only";
                                }
                            }
                            else if (KeyWithStringValue.Contains(keyName))
                            {
                                // The pattern needs at least one letter, so an empty value fails.
                                bool isAllChars = Regex.IsMatch(newVlaue, @"^[a-zA-Z]+$");
                                if (keyName == "LogFilePath")
                                {
                                    isAllChars = true;
                                }
                                if (isAllChars)
                                {
                                    strquery = "Update PPASSWORDPOLICYSETTINGS set Value='" + newVlaue.Replace("{{", "<").Replace("}}", ">").Replace("'", "''") + "' where KeyNAme='" + keyName + "'";
                                    UpdateCount = ppRepository.executeNonQuery(strquery);
                                    strquery = "";
                                }
                                else
                                {
                                    isValid = false;
                                    lblMessage.Text = "The Value for Key " + keyName + " should be of Type String only";
                                }
                            }
                        }
                        i = i + 1;
                    }
                }
                // GrdData is cleared only when every change passed validation.
                if (isValid) Session["GrdData"] = null;
            }
            catch (Exception ex)
            {
                // After an exception, changes already executed stay in the database, but the grid
                // is not reloaded.
                isValid = false;
                exp.WriteToLog("PasswordPolicySettings.aspx.cs :btnUpdateGrd_Click()", ex.ToString());
            }
            // On failure the grid keeps the posted textbox values and the error message stays
            // shown.
            if (isValid)
            {
                // Rebinding refreshes both session caches, so the next click compares against the
                // values just saved.
                getdata();
                lblMessage.Text = "Values get updated succesfully";
                lblMessage.ForeColor = System.Drawing.Color.Green;
            }
        }

        /// <summary>
        /// Rebinds the grid from the cached GrdData without querying the database; after a fully
        /// valid save that entry is null until getdata stores it again.
        /// </summary>
        private void FillGrid()
        {
            ds1 = new DataTable();
            ds1 = (DataTable)Session["GrdData"];
            dgSettingsPassPoly.DataSource = ds1;
            dgSettingsPassPoly.DataBind();
        }
    }
}
