/*
 * Shows and saves a user's alert contact values, one text box per alert type. On each load it
 * first checks whether the logged-in user holds an access-right row for this page's URL, and
 * redirects to the menu when the page is registered but not granted. It then builds a table of
 * labelled text boxes from the alert-type rows and fills them from the UserAlertDetails rows for
 * the Id in the query string. The Save/Update click deletes that user's alert rows, inserts one
 * row per accepted box, and writes the same values into same-named columns of a user, distributor
 * or customer table picked by the Page query value. The alert-type table is kept in session
 * between the load that builds the boxes and the click that reads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Configuration;
using System.Data.Odbc;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

namespace pridaTia
{
    public class UserAlertDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Used here only for WriteToLog calls, which record both normal loads and caught
        /// exceptions.
        /// </summary>
        Export exp = new Export();

        GenClass umGen = new GenClass();
        OdbcCommand cm = new OdbcCommand();
        /// <summary>
        /// Alert-type rows: column 0 is the alias used in text box IDs, as GroupId and as a column
        /// name in the update; column 1 is the display name. Page fields are rebuilt on every
        /// request, so the save path reloads this table from session.
        /// </summary>
        DataTable dtControlName = new DataTable();
        DataTable dtAlertDetails = new DataTable();
        /// <summary>
        /// Filled with UserAlertDetails rows for one user; the code reads column 1 as the alert
        /// group and column 2 as the saved value.
        /// </summary>
        DataSet dsAleartDetails = new DataSet();
        string USERid = "";

        string strConn = string.Empty;
        string strQuery = string.Empty;
        /// <summary>
        /// Convert.ToBoolean returns false for a null string, so a missing setting selects the
        /// non-Okta login page in the catch below.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        private OdbcCommand cmdUrl;
        private OdbcConnection conUrl;
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager Scriptmanager1;
        protected HtmlTable dynamicTable;
        protected PlaceHolder PlaceHolder1;
        protected Label lblError;
        protected Label lblMsg;
        protected HtmlForm frmUserAlertDetails;
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Matches any run of characters other than digits, dot and hyphen; the one-second timeout
        /// bounds matching time on long input.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.-]+", RegexOptions.Compiled, TimeSpan.FromSeconds(1));
        /// <summary>
        /// Set only by the access check in Page_Load; both click handlers return at once when it is
        /// true.
        /// </summary>
        private bool isAccessDenied;
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            string szUserigPageAddress = null;
            string szFullUrl = null;
            try
            {

                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the virtual path, and every slash is stripped before lookup, so
                // "/useralertdetails.aspx" becomes "useralertdetails.aspx", the form compared
                // against CONTROLMASTER.Url.
                szUserigPageAddress = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only when the session user has an access-right row for the control
                // registered under this URL; ExecuteScalar gives null when there is no row.
                szFullUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(szFullUrl, conUrl);
                // ODBC binds "?" markers by position, so these two parameters must be added in the
                // order UserId, Url to match the SQL.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = szUserigPageAddress.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = szUserigPageAddress.Replace("/", "");

                // Access is refused only when the page is registered (cmdUrl finds an Id) and the
                // user has no matching right; a URL absent from CONTROLMASTER passes through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Redirect with false does not end the request by itself; CompleteRequest
                    // skips the remaining pipeline events, and the flag lets the click handlers
                    // skip their work.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("UserAlertDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the access check, including a failed connection open, sends the
                // browser to a login page chosen by the Okta setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("UserAlertDetails.aspx.cs :Page Load ", ex.ToString());

            }

            // AppSettings keys are case-insensitive, so "connectionstring" reads the same entry as
            // "ConnectionString" above.
            strConn = ConfigurationManager.AppSettings["connectionstring"];
            OdbcConnection connection = new OdbcConnection(strConn);
            try
            {
                #region MiscellaneousDetails

                // Runs on every request, postbacks included, because dynamically created boxes and
                // buttons must exist again for posted values to load and for Click events to be
                // raised.
                CreateDynamicControl();

                if (Request.QueryString["Id"] != "")
                {
                    USERid = Request.QueryString["Id"];
                    // The same Id is stored under three keys so AddUpadteUser can later take the
                    // one that fits the Page mode when no Id is passed.
                    Session["IdOfUserMaster"] = USERid;
                    Session["UserIdOfDistributor"] = USERid;
                    Session["UserIdOfCustomer"] = USERid;

                    strQuery = string.Empty;
                    strQuery = "Select * from UserAlertDetails where UserId = ?";

                    using (OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"]))
                    {
                        using (OdbcCommand cmd = new OdbcCommand(strQuery, conn))
                        {
                            // The name given here is ignored by ODBC; only the position of the
                            // single "?" matters.
                            cmd.Parameters.AddWithValue("UserId", USERid);
                                OdbcDataAdapter sda = new OdbcDataAdapter(cmd);
                                sda.Fill(dsAleartDetails);
                        }
                    }

                    if (dsAleartDetails.Tables[0].Rows.Count > 0)
                    {
                        dtAlertDetails = dsAleartDetails.Tables[0];
                        // For each alert type, every saved row is scanned and a case-insensitive
                        // match on alias sets the box text; for example alias "Sms" with a saved
                        // row ("SMS", "9876543210") puts 9876543210 into txtSms. The cost is alert
                        // types times saved rows.
                        for (int intRow = 0; intRow < dtControlName.Rows.Count; intRow++)
                        {
                            for (int intAddressRow = 0; intAddressRow < dtAlertDetails.Rows.Count; intAddressRow++)
                            {
                                TextBox txtValue = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dtControlName.Rows[intRow][0]));
                                if (txtValue !=null)
                                {
                                    if(dtControlName.Rows[intRow][0].ToString().ToUpper() == dtAlertDetails.Rows[intAddressRow][1].ToString().ToUpper())
                                    {
                                        txtValue.Text = dtAlertDetails.Rows[intAddressRow][2].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion MiscellaneousDetails


            }
            catch (Exception ex)
            {
                exp.WriteToLog("UserAlertDetails.aspx.cs :Page_Load() ", ex.ToString());
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }
        //Method to create dynamic controls for the alert types
        private void CreateDynamicControl()
        {
            // Only rows of the AlertType group are read; the query is completed by prefixing
            // "Select ", giving columns Alias then Name.
            string strControlDetails = "Alias,Name from SubgroupMaster where GroupId = 'AlertType'";

            strQuery = "Select " + strControlDetails;
            DataSet ds = umGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
            if (ds.Tables[0].Rows.Count > 0)
            {
                dtControlName = ds.Tables[0];
                // Kept in session so the save handler on postback works from the same list of
                // alert types that built the boxes.
                Session["dtControlName"] = dtControlName;
                dynamicTable.ID = "tblUserAlerts";
                dynamicTable.CellPadding = 1;
                dynamicTable.CellSpacing = 1;
                dynamicTable.Border = 0;
                this.Page.Form.Controls.Add(dynamicTable);

                Literal ltrl;
                HtmlTableRow tr = new HtmlTableRow();
                HtmlTableCell tc = new HtmlTableCell();
                // Header label in the first row; no text is set here.
                Label lblType = new Label();
                Label lbl = null;
                lblType.ID = "lblMode";
                lblType.CssClass = "gridhead";
                tc.Controls.Add(lblType);
                tr.Cells.Add(tc);
                dynamicTable.Rows.Add(tr);
                for (int intRow = 0; intRow < dtControlName.Rows.Count; intRow++)
                {
                    tr = new HtmlTableRow();
                    tc = new HtmlTableCell();
                    tc.Attributes.Add("align", "right");
                    ltrl = new Literal();
                    ltrl.Text = "<br/>";
                    lbl = new Label();
                    lbl.Text = (dtControlName.Rows[intRow][1]).ToString() + " : ";
                    lbl.Width = 150;
                    lbl.CssClass = "tblLabel";
                    tc.Controls.Add(lbl);
                    tr.Cells.Add(tc);
                    tc = new HtmlTableCell();
                    tc.Attributes.Add("align", "left");
                    TextBox txt = new TextBox();
                    // Box IDs are "txt" plus the alias, so alias "Telegram" gives "txtTelegram";
                    // the upper-cased copy below makes the telegram test independent of the
                    // alias's casing.
                    txt.ID = "txt" + (dtControlName.Rows[intRow][0]).ToString();
                    txt.Text = "";
                    txt.Width = 420;
                    txt.CssClass = "txtbox";
                    txt.EnableViewState = true;
                    txt.Attributes.Add("runat", "server");
                    string Controlname = txt.ID.ToString().ToUpper();
                    if (Controlname == "TXTTELEGRAM")
                    {
                        //do nothing cos telegram maximum lenth string will be greater than 10
                    }
                    else
                    {
                        // Every non-telegram box is limited to ten characters, the length the
                        // validator below demands.
                        txt.MaxLength = 10;
                    }
                    tc.Controls.Add(txt);
                    tr.Cells.Add(tc);
                    dynamicTable.Rows.Add(tr);
                    if (Controlname == "TXTTELEGRAM")
                    {
                        //do nothing cos telegram maximum lenth string will be greater than 10
                    }
                    else
                    {
                        //validation for numeric
                        RegularExpressionValidator regexp = new RegularExpressionValidator();
                        // The ID uses the row index so each validator is unique. The pattern
                        // accepts exactly ten digits: "9876543210" passes while "98765" or
                        // "+919876543210" fail; as with any RegularExpressionValidator, an empty
                        // box is not flagged.
                        regexp.ID = "revPhone" + (intRow);
                        regexp.ControlToValidate = "txt" + (dtControlName.Rows[intRow][0]);
                        regexp.ForeColor = System.Drawing.Color.Red;
                        regexp.Display = ValidatorDisplay.Dynamic;
                        regexp.ValidationExpression = "^([0-9]{10})$";
                        regexp.ErrorMessage = " Invalid Phone Number.";
                        tc.Controls.Add(regexp);
                        tr.Cells.Add(tc);
                        dynamicTable.Rows.Add(tr);
                    }
                }

                tr = new HtmlTableRow();
                tc = new HtmlTableCell();
                tr.Cells.Add(tc);
                dynamicTable.Rows.Add(tr);
                tr = new HtmlTableRow();
                tc = new HtmlTableCell();
                tc.Attributes.Add("align", "right");
                Button btn = new Button();
                // The caption reflects whether an Id was passed: "Update" for an existing record,
                // "Save" otherwise.
                if (Request.QueryString["Id"] != "")
                {
                    btn.Text = "Update";
                }
                else
                {
                    btn.Text = "Save";
                }
                btn.CssClass = "MasterButton";
                tc.Controls.Add(btn);
                tr.Cells.Add(tc);
                tc = new HtmlTableCell();
                tc.Attributes.Add("align", "center");
                Button btnCancel = new Button();
                btnCancel.Text = "Cancel";
                btnCancel.CssClass = "MasterButton";
                tc.Controls.Add(btnCancel);
                tr.Cells.Add(tc);
                dynamicTable.Rows.Add(tr);
                // Handlers are attached on each build; since the buttons are recreated in every
                // Page_Load, a posted click reaches these methods.
                btn.Click += new System.EventHandler(this.btnSave_Click);
                btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            }

        }

        /// <summary>
        /// True when the text has no character outside digits, dot and hyphen: "12.5-" gives true,
        /// "12a" gives false, and an empty string gives true.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }
        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
        #endregion

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Writes a script block into the response that closes the browser window; nothing is
            // saved.
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            AddUpadteUser();
        }

        /// <summary>
        /// This function saves the alert details of the user into the UserAlertDetails table
        /// and updates the alert fields of the user, distributor or customer table.
        /// </summary>
        public void AddUpadteUser()
        {
            ///Variable decleration
            lblError.Text = "";
            lblMsg.Text = "";
            OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"]);
            ///Variable decleration section.
            string strQuery = string.Empty;
            string strMode = string.Empty;
            string strTableName = string.Empty;
            String ID = string.Empty;
            // Read from session, where CreateDynamicControl stored it, so the rows match the boxes
            // on the page.
            dtControlName = (DataTable)Session["dtControlName"];
            try
            {
                #region  Add Update Operation
                // Page chooses the table that receives the column update; any other value leaves
                // the table name empty.
                strMode = Request.QueryString["Page"];
                if (strMode == "User")
                {
                    strTableName = "Puser";
                }
                else if (strMode == "Distributor")
                {
                    strTableName = "PDistributor";
                }
                else if (strMode == "Customer")
                {
                    strTableName = "PCustomer";
                }
                con.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                //if records alreday exisit delete it and save it again
                if (Request.QueryString["Id"] != "")
                {
                    ID = Request.QueryString["Id"];
                    string strQryUpdate = "DELETE FROM UserAlertDetails where userid = ?";
                    foreach (DataRow drControl in dtControlName.Rows)
                    {
                        TextBox txtTelegram = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(drControl[0]));
                        // When the telegram box lacks "|", the delete leaves the stored telegram
                        // row in place; the insert loop skips telegram for the same text, so an
                        // invalid entry keeps the previous value instead of erasing it.
                        if (drControl[0].ToString().ToUpper().Equals("TELEGRAM") && txtTelegram != null && !txtTelegram.Text.Contains("|"))
                        {
                            strQryUpdate += " and UPPER(GroupId) <> 'TELEGRAM'";
                        }
                    }
                    OdbcCommand cmd = new OdbcCommand(strQryUpdate, con);
                    // One positional parameter for the single "?"; the optional telegram clause
                    // adds none.
                    cmd.Parameters.AddWithValue("?", ID);
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    Session["ErrorLocation"] = "UserAlertDetails ASPX.CS, btnSave_Click Event";
                    Session["ErrorPosition"] = "Before OdbcConnection";
                    // Without an Id the user key comes from the session entry that matches the
                    // Page mode; an unmatched mode leaves ID empty.
                    if (strMode == "User")
                    {
                        ID = (string)Session["IdOfUserMaster"];
                    }
                    else if (strMode == "Distributor")
                    {
                        ID = (string)Session["UserIdOfDistributor"];
                    }
                    else if (strMode == "Customer")
                    {
                        ID = (string)Session["UserIdOfCustomer"];
                    }          
                }
                //if User Id found then save user alert details
                if (!string.IsNullOrEmpty(ID))
                {
                    string strQryUpdateuser = "Update " + strTableName + " set ";
                    string strUpdateOtherFields = string.Empty;
                    string strOtherFields = string.Empty;
                    List<string> lstUpdateValues = new List<string>();
                    bool memaddrReg = false;
                    #region MiscellaneousDetails
                    if (dtControlName.Rows.Count > 0)
                    {
                        for (int intRow = 0; intRow < dtControlName.Rows.Count; intRow++)
                        {
                            strOtherFields = string.Empty;
                            strQuery = string.Empty;
                            TextBox txtValue = (TextBox)PlaceHolder1.FindControl("txt" + Convert.ToString(dtControlName.Rows[intRow][0]));
                            // Telegram must hold a token and chat id joined by "|", for example
                            // "123:abc|456"; without the bar the row is skipped and the error
                            // label is set.
                            if (dtControlName.Rows[intRow][0].ToString().ToUpper().Equals("TELEGRAM"))
                            {
                                //for telegram Token and Chatid
                                if (txtValue.Text.Contains("|"))
                                {
                                    memaddrReg = true;
                                } else
                                {
                                    memaddrReg = false;
                                    lblError.Text = "TELEGRAM not Saved, Enter TELEGRAM like TOKENID + '|' + CHATID";
                                }
                            }
                            else
                            {

                                memaddrReg = true;
                            }
                            if (memaddrReg)
                            {
                                // A box not found leaves the value as an empty string, which is
                                // still inserted and updated.
                                if (txtValue!= null)
                                { 
                                       strOtherFields = txtValue.Text;
                                }
                                strQuery = "Insert into UserAlertDetails(UserId,GroupId,Value) Values(?,?,?)";
                                OdbcCommand cmd = new OdbcCommand(strQuery, con);
                                cmd.Parameters.AddWithValue("?", ID);
                                cmd.Parameters.AddWithValue("?", dtControlName.Rows[intRow][0].ToString());
                                cmd.Parameters.AddWithValue("?", strOtherFields);
                                cmd.ExecuteNonQuery();
                                // The alias doubles as a column name in the target table, building
                                // for example "Sms=?,Email=?,"; values are added to the list in
                                // the same order so positional binding lines up.
                                strUpdateOtherFields = strUpdateOtherFields + dtControlName.Rows[intRow][0].ToString() + "=?,";
                                lstUpdateValues.Add(strOtherFields);
                                lblMsg.Text = lblMsg.Text + "Saved " + dtControlName.Rows[intRow][0].ToString() + ", ";
                            }
                        }
                        if (lstUpdateValues.Count > 0)
                        {
                            // Drops the trailing comma, so "Sms=?,Email=?," becomes
                            // "Sms=?,Email=?" before " where Userid = ?" is appended.
                            strUpdateOtherFields = strUpdateOtherFields.Remove(strUpdateOtherFields.Length - 1, 1);
                            strQryUpdateuser = strQryUpdateuser + strUpdateOtherFields + " where Userid = ?";
                            OdbcCommand cmdUpdateUser = new OdbcCommand(strQryUpdateuser, con);
                            foreach (string strValue in lstUpdateValues)
                            {
                                cmdUpdateUser.Parameters.AddWithValue("?", strValue);
                            }
                            // ID is bound last because the WHERE marker is the final "?" in the
                            // statement.
                            cmdUpdateUser.Parameters.AddWithValue("?", ID);
                            cmdUpdateUser.ExecuteNonQuery();
                        }
                    }
                    #endregion MiscellaneousDetails
                }
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                Session["ErrorPosition"] = "After ExecuteScalar";
                // Only the user-master key is removed; the distributor and customer keys stay in
                // session.
                Session.Remove("IdOfUserMaster");
                #endregion Add Update Operation
            }
            catch (Exception ex)
            {
                exp.WriteToLog("UserAlertDetails.aspx.cs :Add Update Operation ", ex.ToString());
                lblMsg.Text = "";
                // Clears the per-type success list so only the failure message shows; the
                // exception detail goes to the log.
                lblError.Text = "Alert details could not be saved.";
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }
}
