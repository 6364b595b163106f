/*
 * Prepares the distributor editing page on every request. It first checks the current user's right
 * to this page against CONTROLMASTER and CONTROLACCESSRIGHTS, then sets up validators from
 * settings. On the first visit it either loads an existing distributor, chosen by the id query
 * value, into the controls, or lays out an empty form for a new one. Loaded values are also
 * written as rows of dtMasterInfo, keyed by table, column, group and control name, and that table
 * is kept in ViewState so later requests still have the original values. Finally the user's role
 * XML decides which action buttons are enabled, and the response is marked as not cacheable.
 */
#region NameSpaces
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Text;
using System.Windows;
using AjaxControlToolkit;
#endregion
namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region PageLoad
        /// <summary>
        /// Set to true only on the redirect path of the access check below, just before Page_Load
        /// returns early.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs three stages in order: the access check with its own connection, the main load
        /// inside one try block using con, and a finally block that closes con and sets the
        /// no-cache headers whatever happened before.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The access check uses the conUrl field rather than con, so it can open and close
                // on its own before the main load builds con.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the virtual path of this page; the slashes are removed below to
                // match the Url column, so "/DistributorDetails.aspx" is compared as
                // "DistributorDetails.aspx".
                string path = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();

                // Returns a row only when the logged-in user has an access-rights entry for the
                // CONTROLMASTER control whose Url matches this page; top 1 keeps the subquery to a
                // single Id when several controls share a Url.
                string str_Url = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(str_Url, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");

                // Separate lookup that only asks whether this page is registered in CONTROLMASTER
                // at all, with no user condition.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");

                // Access is refused only when both hold: the user has no rights row and the page
                // is registered; a page with no CONTROLMASTER entry is let through.
                if (cm.ExecuteScalar() == null)
                {
                    if (cmdUrl.ExecuteScalar() != null)
                    {
                        // Passing false keeps Redirect from ending the response at once, and
                        // CompleteRequest skips the rest of the pipeline; the return is still
                        // needed so the remaining Page_Load code does not run.
                        Response.Redirect("Menu.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        isAccessDenied = true;
                        conUrl.Close();
                        return;
                    }
                }

                conUrl.Close();
                // On success only a marker entry with an empty message is logged.
                exp.WriteToLog("DistributorDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check, such as a missing LoginId session value or a
                // database error, sends the user to a login page, and IsOktaLogin chooses which
                // one.
                if (IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("DistributorDetails.aspx.cs :Page Load ", ex.ToString());
            }

            // Stays 0 unless an existing distributor is loaded on the first visit; there it holds
            // the first non-zero transaction count found, which locks the UPC radio list.
            int otcount = 0;

            //Take the values from the web.config file
            //strConn - Holds the connection string to the database via odbc connection
            //connection with databasee
            //connection with database2
            strConn = ConfigurationManager.AppSettings["connectionstring"];
            // Both strings come from appSettings; con is only created here and is opened later
            // inside the main try block.
            strSqlConn = ConfigurationManager.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(strConn);
            // The alert button starts disabled and is enabled when the id query value differs from
            // the empty string, which is the same test the rest of the method uses to tell update
            // mode from add mode.
            btnAlertDetails.Enabled = false;

            if (Request.QueryString["id"] != "")
            {
                btnAlertDetails.Enabled = true;
            }


            string GSTStatus = "";

            try
            {
                //----Special Characters
                string specialCharacterWithCommaQuery = "select name from settings where id = 'DisallowedCharsInErpCodeForDistributorDetails'";
                // A separate short-lived connection, disposed by the using blocks, reads the
                // disallowed-characters setting so con stays unopened until the area query.
                using (OdbcConnection connection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                {
                    using (OdbcCommand characterCommand = new OdbcCommand(specialCharacterWithCommaQuery, connection))
                    {
                        connection.Open();
                        var specialCharacterWithComma = characterCommand.ExecuteScalar();
                        // A missing setting row gives null and a NULL column gives DBNull; in both
                        // cases specialCharacters keeps the value it already had.
                        if (specialCharacterWithComma != null && specialCharacterWithComma != DBNull.Value)
                        {
                            specialCharacters = specialCharacterWithComma.ToString();
                        }
                    }
                }


                //Special Characters---------End--------------//
                if (specialCharacters != "")
                {
                    //----Special Characters
                    string[] specialCharactersarray = specialCharacters.Split(',');
                    // Builds a negated character class from the comma-separated setting, so "#,&"
                    // becomes "^[^#&]*$", which accepts an ERP code only if it contains none of
                    // those characters; the entries are appended exactly as stored.
                    StringBuilder sbb = new StringBuilder("^[^");
                    foreach (string character in specialCharactersarray)
                    {
                        sbb.Append(character);
                    }
                    sbb.Append("]*$");
                    RegularExpressionValidator7.ValidationExpression = sbb.ToString();
                    // The message shows the raw setting text, commas included.
                    RegularExpressionValidator7.ErrorMessage = specialCharacters + " these special characters are not allowed in ERP code";
                    //Special Characters---------End--------------//
                }

                //strLoginId represents the userid of the person logged into the application
                strLoginId = (string)Session["LoginId"];
                // uid starts from ViewState on every request; on the first visit of an existing
                // record it is replaced by the distributor's UserId and written back to ViewState.
                uid = (string)ViewState["userID"];
                // The six columns must exist before any Rows.Add below, because each row is an
                // object array of exactly six values in this order; OldValue holds the loaded
                // value and NewValue starts empty.
                dtMasterInfo.Columns.Add("TableName");
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("GroupId");
                dtMasterInfo.Columns.Add("ControlName");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                con.Open();

                string strAreaQuery = "select AreaId from UserMaster where id=?";
                OdbcCommand cmdArea = new OdbcCommand(strAreaQuery, con);
                // A CommandTimeout of 0 lets the query wait without a time limit; the same setting
                // is used on the other queries in this method.
                cmdArea.CommandTimeout = 0;
                cmdArea.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                // The cast gives null when no UserMaster row matches, but throws
                // InvalidCastException when AreaId is NULL, which ends in the outer catch and the
                // error label.
                strAreaId = (string)cmdArea.ExecuteScalar();
                // Uses the HTML readonly attribute instead of the ReadOnly property, so the box
                // cannot be typed into in the browser while its posted value is still read on
                // postback.
                this.txtAreaName.Attributes.Add("readonly", "readonly");


                try
                {
                    // Failure here is caught and logged on its own, so the page still loads and
                    // the two validators keep the state set in the markup.
                    bool IsLoginAndPasswordRequired = GetDistributorLoginAndPasswordIsRequired();
                    this.RequiredFieldValidator4.Enabled = IsLoginAndPasswordRequired;
                    this.RequiredFieldValidator3.Enabled = IsLoginAndPasswordRequired;
                    exp.WriteToLog("DistributorDetails.aspx.cs : PageLoad 156 ", GetDistributorLoginAndPasswordIsRequired().ToString());
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("DistributorDetails.aspx.cs :Page Load - isLoginRequired ", ex.ToString());
                }

                //Checks if the page is visited for the first time
                if (!this.Page.IsPostBack)
                {
                    // Everything in this branch runs only on the first request for the page, not
                    // on postbacks.
                    strLoginId = (string)Session["LoginId"];
                    txtName.Focus();
                    lblArea.Text = dmGen.getLabelName("AREA");
                    lblBranch.Text = dmGen.getLabelName("BRANCH");
                    // These Session values record how far loading got before fillCombo runs;
                    // ErrorPosition is updated again before the SELECT query.
                    Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :Page_Load()";
                    Session["ErrorPosition"] = "Before fillCombo()";
                    try
                    {
                        //Calls fillCombo() tht fills teh combo boxes with distributorgroup,type and branch account
                        fillCombo();

                        // The IsUnitFromVolume setting must read as "True" or "False", ignoring
                        // case; otherwise bool.Parse throws FormatException, which the
                        // OdbcException catch below does not handle, so it reaches the outer
                        // catch.
                        strQuery = "select name from Settings where Id = ?";
                        OdbcCommand cmdQuery = new OdbcCommand(strQuery, con);
                        cmdQuery.CommandTimeout = 0;
                        cmdQuery.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = "IsUnitFromVolume";
                        cmdQuery.CommandText = strQuery;
                        IsUnitFrmVol = bool.Parse(cmdQuery.ExecuteScalar().ToString());
                        // Item positions matter: index 0 is In Unit, 1 is In Case, and 2 (In
                        // Volume) exists only when the setting is true; the distributor flags
                        // below select by these indexes.
                        this.rbtlUPC.Items.Insert(0, "In Unit");
                        this.rbtlUPC.Items.Insert(1, "In Case");

                        //Checks if UnitFromVolume is true
                        if (IsUnitFrmVol == true)
                        {
                            this.rbtlUPC.Items.Insert(2, "In Volume");

                        }


                        //Checks if a query string was available
                        if (Request.QueryString["id"] != "")
                        {
                            // Update mode: an id query value is present, so the distributor with
                            // that DISTRIBUTORMASTER.Id is loaded and its session id, extra panels
                            // and alert button are set up.
                            cm.Connection = con;

                            Session["ErrorPosition"] = "Before SELECT Query";
                            //If querystring was available then control is here
                            //Navigation from DistributorList page
                            if (Request.QueryString["id"] != "")
                            {
                                Session["DistributorId"] = Request.QueryString["id"];//distributorid

                            }

                            pnlDistAddInfo.Visible = true;
                            pnlDistFileTypeSettings.Visible = true;
                            btnAlertDetails.Enabled = true;

                            //check in Othertransaction
                            strQuery = "select COUNT(*) as otcount from othertransaction where distributorid=?";
                            // Looks in othertransaction, then PURCHASES, then SALES, and queries
                            // the next table only while the count is still 0; any non-zero count
                            // means the distributor already has transactions.
                            cmdQuery = new OdbcCommand(strQuery, con);
                            cmdQuery.CommandTimeout = 0;
                            cmdQuery.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            otcount = int.Parse(cmdQuery.ExecuteScalar().ToString());
                            if (otcount == 0)
                            {
                                //check in Purchase
                                strQuery = "select COUNT(*) as purcount from PURCHASES where distributorid=?";
                                cmdQuery = new OdbcCommand(strQuery, con);
                                cmdQuery.CommandTimeout = 0;
                                cmdQuery.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = Request.QueryString["id"];
                                otcount = int.Parse(cmdQuery.ExecuteScalar().ToString());
                                if (otcount == 0)
                                {
                                    //check in Sales
                                    strQuery = "select COUNT(*) as salecount from SALES where distributorid=?";
                                    cmdQuery = new OdbcCommand(strQuery, con);
                                    cmdQuery.CommandTimeout = 0;
                                    cmdQuery.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = Request.QueryString["id"];
                                    otcount = int.Parse(cmdQuery.ExecuteScalar().ToString());
                                }
                            }

                            /***SELECT Distributor Information FROM DISTRIBUTORMASTER INNER JOIN USERMASTER ON ***/
                            //This queary changed on 27-06-11 for getting GST number
                            strQuery = "SELECT DISTINCT CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + '(CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, DISTRIBUTORMASTER.ContactPerson, DISTRIBUTORMASTER.Alias, USERMASTER.Address, USERMASTER.Fax, USERMASTER.Password, DISTRIBUTORMASTER.UserId, USERMASTER.ERPCode, USERMASTER.IsActive, DISTRIBUTORMASTER.UPCFromTextFile, DISTRIBUTORMASTER.UnitFromVolume, DISTRIBUTORMASTER.StockNorm, DISTRIBUTORMASTER.IsValidated, DISTRIBUTORMASTER.ValidatedFromDate,GSTNumber,DISTRIBUTORMASTER.IsClosed,DISTRIBUTORMASTER.ReportingERPCode FROM USERMASTER INNER JOIN DISTRIBUTORMASTER ON USERMASTER.Id = DISTRIBUTORMASTER.UserId INNER JOIN DISTRIBUTORDETAILS ON DISTRIBUTORMASTER.Id = DISTRIBUTORDETAILS.DistributorId Where DISTRIBUTORMASTER.Id = ?";
                            // DISTINCT is needed because the join to DISTRIBUTORDETAILS can give
                            // several rows for one distributor; a distributor with no
                            // DISTRIBUTORDETAILS row returns nothing, and the controls stay empty.
                            cm = new OdbcCommand(strQuery, con);
                            cm.CommandTimeout = 0;
                            cm.Parameters.Add(new OdbcParameter("DISTRIBUTORMASTER.Id", OdbcType.VarChar)).Value = Request.QueryString["id"];
                            OdbcDataReader dr = cm.ExecuteReader();
                            //Check if record EXISTS
                            if (dr.Read())
                            {
                                // Each text field follows the same pattern: copy the column into
                                // the control only when it is not NULL, then add an audit row
                                // whose OldValue is the control's text, so a NULL column is
                                // recorded as the control's current text.
                                if (dr["Name"] != DBNull.Value)
                                {
                                    this.txtName.Text = dr["Name"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", this.txtName.Text, "" });
                                if (dr["Address"] != DBNull.Value)
                                {
                                    this.txtAddress.Text = dr["Address"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", this.txtAddress.Text, "" });
                                if (dr["Pin"] != DBNull.Value)
                                {
                                    this.txtPin.Text = dr["Pin"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", this.txtPin.Text, "" });
                                if (dr["TelePhone"] != DBNull.Value)
                                {
                                    this.txtPhone.Text = dr["TelePhone"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", this.txtPhone.Text, "" });
                                if (dr["Fax"] != DBNull.Value)
                                {
                                    this.txtFax.Text = dr["Fax"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", this.txtFax.Text, "" });
                                // An empty Login is treated like NULL; in that case the audit row
                                // takes whatever the box holds, and the box is cleared afterwards.
                                if ((dr["Login"] != DBNull.Value) && (dr["Login"].ToString() != ""))
                                {
                                    this.txtLogin.Text = dr["Login"].ToString();
                                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", this.txtLogin.Text, "" });
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", this.txtLogin.Text, "" });
                                    this.txtLogin.Text = "";
                                }
                                if ((dr["Password"] != DBNull.Value) && (dr["Password"].ToString() != ""))
                                {
                                    // The stored password stays on the server: the box and the view state get a mask,
                                    // and the mask posted back unchanged leaves the password as it is.
                                    this.txtPassword.TextMode = TextBoxMode.Password;
                                    this.txtPassword.Text = "******";
                                    ViewState["Pwd"] = "******";
                                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "txtPassword", "******", "" });
                                }
                                else
                                {
                                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "txtPassword", "", "" });
                                    this.ViewState["Pwd"] = "";
                                }
                                // A TextBox in Password mode does not render its Text, so the
                                // value attribute is what puts the mask or the empty string into
                                // the browser box.
                                txtPassword.Attributes.Add("value", ViewState["Pwd"].ToString());
                                if (dr["EmailId"] != DBNull.Value)
                                {
                                    this.txtEmail.Text = dr["EmailId"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", this.txtEmail.Text, "" });
                                if (dr["ContactPerson"] != DBNull.Value)
                                {
                                    this.txtContactPerson.Text = dr["ContactPerson"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "ContactPerson", "", "txtContactPerson", this.txtContactPerson.Text, "" });
                                if (dr["Alias"] != DBNull.Value)
                                {
                                    this.txtAlias.Text = dr["Alias"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "Alias", "", "txtAlias", this.txtAlias.Text, "" });
                                if (dr["ERPCode"] != DBNull.Value)
                                {
                                    this.txtERPCode.Text = dr["ERPCode"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", this.txtERPCode.Text, "" });
                                if (dr["UserID"] != DBNull.Value)
                                {
                                    uid = dr["UserID"].ToString();
                                }
                                // Stored even when UserID is NULL, so ViewState then keeps the uid
                                // that was read from it earlier in this request.
                                this.ViewState["userID"] = uid;


                                if (dr["GSTNumber"] != DBNull.Value)
                                {
                                    this.txtGSTNumber.Text = dr["GSTNumber"].ToString();
                                }
                                // Reads the reader column directly; a NULL GSTNumber gives an
                                // empty string, because DBNull converts to "".
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "GSTNumber", "", "txtGSTNumber", dr["GSTNumber"].ToString(), "" });

                                //For Active CheckBox
                                IsActive = (bool)dr["IsActive"];
                                // The cast needs a non-NULL bit column; a NULL IsActive throws
                                // InvalidCastException and is handled by the outer catch. Check
                                // boxes are audited as "1" or "0" rather than True or False.
                                if (IsActive == true)
                                {
                                    this.chkActive.Checked = true;
                                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "1", "" });
                                }
                                else
                                {
                                    this.chkActive.Checked = false;
                                    dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "0", "" });
                                }

                                //For Closed CheckBox
                                IsClosed = (bool)dr["IsClosed"];
                                // A closed distributor also has its Active box disabled, so the
                                // active state cannot be changed while it is closed.
                                if (IsClosed == true)
                                {
                                    this.chkClosed.Checked = true;
                                    this.chkActive.Enabled = false;

                                    dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsClosed", "", "chkClosed", "1", "" });
                                }
                                else
                                {
                                    this.chkClosed.Checked = false;
                                    dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsClosed", "", "chkClosed", "0", "" });
                                }

                                //For UPC,UnitFromVolume
                                this.rbtlUPC.SelectedIndex = 0; //set both as false
                                // Maps two bit columns onto one radio list: neither flag gives
                                // index 0, UPCFromTextFile alone gives 1, and UnitFromVolume gives
                                // 2 whether or not UPCFromTextFile is also set; index 2 is only
                                // present when the IsUnitFromVolume setting added it.
                                UPC = (bool)dr["UPCFromTextFile"];
                                if (UPC == true)
                                {
                                    this.rbtlUPC.SelectedIndex = 1;
                                }
                                // Recorded after the UPC step but before the UnitFromVolume step,
                                // so with UPC false and UFV true this row holds 0 and the next one
                                // holds 2; with UPC true and UFV false both hold 1.
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "UPCFromTextFile", "", "rbtlUPC", this.rbtlUPC.SelectedIndex, "" });
                                UFV = (bool)dr["UnitFromVolume"];
                                if (UFV == true)
                                {
                                    this.rbtlUPC.SelectedIndex = 2;
                                }
                                // Once transactions exist, the unit mode can no longer be changed
                                // from this page.
                                if (otcount != 0)//transactions exist
                                {
                                    this.rbtlUPC.Enabled = false;
                                }

                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "UnitFromVolume", "", "rbtlUPC", this.rbtlUPC.SelectedIndex, "" });

                                if (dr["StockNorm"] != DBNull.Value)
                                {
                                    this.txtStockNorm.Text = dr["StockNorm"].ToString();
                                }
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "StockNorm", "", "txtStockNorm", this.txtStockNorm.Text, "" });
                                //For isValidated,ValidatedFromDate
                                if (dr["IsValidated"] != DBNull.Value)
                                {
                                    // Assigned only when the column is not NULL; otherwise
                                    // IsValidated keeps the value the field already holds.
                                    IsValidated = (bool)dr["IsValidated"];
                                }
                                if (IsValidated == true)
                                {
                                    this.chkIsValidated.Checked = true;
                                    dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsValidated", "", "chkIsValidated", "1", "" });
                                }

                                else
                                {
                                    this.chkIsValidated.Checked = false;
                                    dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsValidated", "", "chkIsValidated", "0", "" });
                                }
                                if (dr["ValidatedFromDate"] != DBNull.Value)
                                    this.lblFromDt.Text = dr["ValidatedFromDate"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "ValidatedFromDate", "", "lblFromDt", this.lblFromDt.Text, "" });


                                if (dr["ReportingERPCode"] != DBNull.Value)
                                    this.txtDealerReportingErpCode.Text = dr["ReportingERPCode"].ToString();
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "ReportingERPCode", "", "txtDealerReportingErpCode", dr["ReportingERPCode"].ToString(), "" });

                                // Plain-text snapshot of the loaded values, kept in Session so it
                                // outlives this request; the Password part comes from ViewState
                                // and so is either the mask or empty.
                                valuesBeforeOperation = "Before Changes In DistributorDetails Record with Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text + ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text + ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] + ",Email=" + txtEmail.Text + ",Contact Person=" + txtContactPerson.Text + ",Alias=" + txtAlias.Text + ",ERPCode=" + txtERPCode.Text + ",UId=" + uid + ",UPCFromTextFile=" + UPC + ",UnitFromVolume=" + UFV + ",StockNorm=" + txtStockNorm.Text + ",ReportingERPCode=" + txtDealerReportingErpCode.Text.Trim();
                                Session["valuesBeforeOperation"] = valuesBeforeOperation;
                            }
                            // The reader must be closed before the same connection runs the area
                            // query below.
                            dr.Close();
                            //This is done because in case of another user other thanadmin the area id comes empty in the distributor details
                            lblMode.Text = "Update : " + txtName.Text;
                            //For Branch
                            ddlBranch.SelectedValue = dmGen.NewAssignToDropDown(strConn, "BRANCH", Request.QueryString["id"]);
                            // Each grouping value is chosen by dmGen.NewAssignToDropDown for the
                            // group named in the third argument, and the audit row stores that
                            // group name in GroupId.
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "BRANCH", "ddlBranch", this.ddlBranch.SelectedValue, "" });

                            //For DistributorGroup
                            ddlDistributorGroup.SelectedValue = dmGen.NewAssignToDropDown(strConn, "DISTRIBUTORGROUP", Request.QueryString["id"]);
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORGROUP", "ddlDistributorGroup", this.ddlDistributorGroup.SelectedValue, "" });

                            //For DistributorType
                            ddlDistributorType.SelectedValue = dmGen.NewAssignToDropDown(strConn, "DISTRIBUTORTYPE", Request.QueryString["id"]);
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORTYPE", "ddlDistributorType", this.ddlDistributorType.SelectedValue, "" });

                            //For Area
                            Session["AreaViewId"] = dmGen.NewAssignToDropDown(strConn, "AREA", Request.QueryString["id"]);

                            // The area id is kept both in Session["AreaViewId"] and in the
                            // hidden-style text box; its display name comes from SUBGROUPMASTER
                            // and is left blank when no matching row exists.
                            txtAreaID.Text = (string)Session["AreaViewId"];
                            strQuery = "SELECT NAME FROM SUBGROUPMASTER WHERE ID=?";
                            cm = new OdbcCommand(strQuery, con);
                            cm.CommandTimeout = 0;
                            cm.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = Session["AreaViewId"];
                            object obj = cm.ExecuteScalar();
                            if ((obj != null) && (obj != DBNull.Value))
                            {
                                txtAreaName.Text = obj.ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "AREA", "txtAreaID", this.txtAreaID.Text, "" });
                            // Saved only after every row has been added, so ViewState holds the
                            // complete set of original values for update mode.
                            this.ViewState["dtMasterInfo"] = dtMasterInfo;
                        }
                        else
                        {
                            //As no query String is available,this is a fresh New record to be created
                            btnDelete.Visible = false;
                            // Add mode: the update button is relabelled and delete is hidden,
                            // because there is no record to delete yet.
                            this.btnUpdate.Text = "Add";
                            lblMode.Text = "Add: New ";

                            // Same table, column, group and control layout as update mode, but
                            // with empty old values, so every field counts as new.
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "txtPassword", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "ContactPerson", "", "txtContactPerson", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "Alias", "", "txtAlias", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "GSTNumber", "", "txtGSTNumber", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "UPCFromTextFile", "", "rbtlUPC", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "UnitFromVolume", "", "rbtlUPC", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "StockNorm", "", "txtStockNorm", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsValidated", "", "chkIsValidated", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "ValidatedFromDate", "", "lblFromDt", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "BRANCH", "ddlBranch", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORGROUP", "ddlDistributorGroup", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORTYPE", "ddlDistributorType", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "AREA", "txtAreaID", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsClosed", "", "chkClosed", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "ReportingERPCode", "", "txtDealerReportingErpCode", "", "" });

                            // GSTStatus is set to an empty string at the top of the method and not
                            // changed in it, so the ClientId row is added only if that assignment
                            // changes.
                            if (GSTStatus.ToLower() == "true")
                            {
                                dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "ClientId", "", "ddlClientId", "", "" });
                            }
                            // The UserId mapping row has no control name, so it is not tied to any
                            // form field.
                            dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserId", "", "", "", "" });
                            dtMasterInfo.Rows.Add(new object[] { "UserAreaMapping", "UserAreaId", "", "txtAreaID", "", "" });

                            // The login and password boxes are cleared after the table is saved,
                            // so a new record starts with empty credentials.
                            ViewState["dtMasterInfo"] = dtMasterInfo;
                            txtLogin.Text = "";
                            txtPassword.Text = "";

                        }
                    }
                    catch (OdbcException odbcex)
                    {
                        exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", odbcex.ToString());

                    }
                }
                else
                {

                    // On a postback the form is refilled only when Session["Return"] holds true;
                    // the value must be a bool, or the cast throws.
                    if (Session["Return"] != null)
                    {
                        if ((bool)Session["Return"] == true)
                        {
                            fillCombo();
                            // In update mode the branch and area are selected again after
                            // fillCombo refills the lists; the group and type lists are not
                            // reselected here.
                            if (Request.QueryString["id"] != "")
                            {
                                //For Branch
                                ddlBranch.SelectedValue = dmGen.NewAssignToDropDown(strConn, "BRANCH", Request.QueryString["id"]);

                                //For Area
                                Session["AreaViewId"] = dmGen.NewAssignToDropDown(strConn, "AREA", Request.QueryString["id"]);

                                txtAreaID.Text = (string)(Session["AreaViewId"]);

                                strQuery = "SELECT NAME FROM SUBGROUPMASTER WHERE ID=?";
                                cm = new OdbcCommand(strQuery, con);
                                cm.CommandTimeout = 0;
                                cm.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = Session["AreaViewId"];
                                object obj = cm.ExecuteScalar();
                                if ((obj != null) && (obj != DBNull.Value))
                                {
                                    txtAreaName.Text = obj.ToString();
                                }
                            }
                        }
                        // Cleared whether it was true or false, so the refill happens once for
                        // each time the flag is set.
                        Session["Return"] = null;
                    }
                }

                // In add mode the Session area id follows whatever the area box holds on each
                // request, including postbacks.
                if (Request.QueryString["id"] == "")
                {
                    Session["AreaViewId"] = txtAreaID.Text;
                }

                #region Load Tree Nodes
                //To find which node should not be visible to this user
                XmlTextReader xtrTest = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                // The reader opened above loads the file named from the login id,
                // "<LoginId>RoleAccess.XML" in treeimgs; a missing file throws and ends in the
                // outer catch.
                xtrTest.WhitespaceHandling = WhitespaceHandling.None;
                // A null XmlResolver stops the reader from fetching external resources, such as
                // DTDs or entities, that the XML refers to.
                xtrTest.XmlResolver = null;
                XmlDocument xmlProduct = new XmlDocument();
                xmlProduct.Load(xtrTest);
                xtrTest.Close();
                XmlNode rootNode;
                rootNode = xmlProduct.DocumentElement;
                // After AddWithChildren runs from the root at level 1, the loop below reads
                // lbNodes; items whose text matches a known node name enable the matching button.
                AddWithChildren(rootNode, 1);
                foreach (ListItem item in lbNodes.Items)
                {
                    // Only enabling is done here; a button whose node is absent stays in whatever
                    // state the markup or earlier code gave it.
                    switch (item.ToString())
                    {
                        case "Distributors - AddArea":
                            btnAddArea.Enabled = true;
                            break;
                        case "Distributors - Edit":
                            // The Edit right enables the update button only in update mode, and
                            // the Add right only in add mode, so the same button follows the right
                            // that fits the current mode.
                            if (Request.QueryString["id"] != "")
                                btnUpdate.Enabled = true;
                            break;
                        case "Distributors - Add":
                            if (Request.QueryString["id"] == "")
                                btnUpdate.Enabled = true;
                            break;
                        case "Distributors - AddBranch":
                            btnAddBranch.Enabled = true;
                            break;
                        case "Distributors - Delete":
                            btnDelete.Enabled = true;
                            break;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure not handled further in is logged, and the user sees a generic
                // message instead of the page data.
                exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", ex.ToString());
                lblErrorMsg.Text = "Error while loading page.please contact Admin.";
            }
            finally
            {
                // Runs on success and on error, so con is not left open; it may still be closed if
                // the failure happened before con.Open ran.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                Response.Buffer = true;
                // An expiry date in the past, an Expires of 0 and no-cache together tell the
                // browser to fetch the page again instead of showing a stored copy.
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }
        }
        #endregion
    }
}
