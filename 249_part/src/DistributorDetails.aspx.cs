/*
 * Shows the add-or-edit form for one distributor, chosen by the "id" query string: an empty id
 * gives a blank Add form, and any other id loads the stored distributor from the USERMASTER,
 * DISTRIBUTORMASTER and DISTRIBUTORDETAILS tables. On the first request each loaded field also
 * goes into dtMasterInfo as a row of table, column, group, control and old value, and the table is
 * kept in ViewState along with a text summary in Session. A postback flagged by Session["Return"]
 * refills the combos and restores the branch and area. Every request reads the user's role XML
 * file and enables the buttons whose rights it lists. One ODBC connection serves all the queries
 * and is closed in the finally block.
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
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Data.SqlClient;
using System.Web.UI.WebControls.Expressions;


public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// ODBC connection string from the "connectionstring" app setting, used for con and passed to
    /// every dmGen.AssignToDropDown call.
    /// </summary>
    String strConn;
    String strSqlConn;
    String strCon;
    /// <summary>
    /// Flags set from the loaded record on the first request only; they drive the checkboxes and
    /// the rbtlUPC selection.
    /// </summary>
    bool IsActive;
    bool UPC;
    bool UFV;
    bool IsValidated;
    bool IsClosed;
    bool loginStatus = false;
    String strLoginId;
    String strAreaId;
    String strSql;
    /// <summary>
    /// Shared connection opened near the start of Page_Load, used by every command in this file,
    /// and closed in its finally block.
    /// </summary>
    OdbcConnection con;
    string strStockNorm;
    string strValidatedFromDate;
    bool IsUnitFrmVol;

    private void Page_Load(object sender, EventArgs e)
    {
        // Read again on each request, because a new page instance is built for every request.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Int32 intOCCount = 0;
        con = new OdbcConnection(strConn);
        try
        {
            strLoginId = (string)Session["LoginId"];

            // Columns are added on every request, postbacks included, but rows are filled and
            // stored in ViewState only on the first request.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            con.Open();

            // Looks up the area of the logged-in user. A missing LoginId is sent as an empty
            // string, so the query simply finds no row and strAreaId stays null.
            OdbcCommand cm = new OdbcCommand("select AreaId from UserMaster where id=?", con);
            cm.Parameters.Add(new OdbcParameter("@strLoginId", strLoginId ?? ""));


            strAreaId = (string)cm.ExecuteScalar();

            // Set through the HTML attribute so the area name can't be typed. It is filled only
            // from the SUBGROUPMASTER lookup below.
            txtAreaName.Attributes.Add("readonly", "readonly");

            if (!Page.IsPostBack)
            {
                strLoginId = (string)Session["LoginId"];
                
                txtName.Focus();
                lblArea.Text = dmGen.getLabelName("AREA");
                lblBranch.Text = dmGen.getLabelName("BRANCH");
                Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before fillCombo()";
                try
                {
                    fillCombo();

                    String sSql = "select name from Settings where Id = 'IsUnitFromVolume'";
                    OdbcCommand ocmd = new OdbcCommand();
                    ocmd.Connection = con;
                    ocmd.CommandText = sSql;
                    // The Settings value must be text that bool.Parse accepts ("true" or "false",
                    // any case). A missing row or other text throws, and the inner catch takes
                    // only OdbcException, so that reaches the outer handler and shows the load
                    // error.
                    IsUnitFrmVol = bool.Parse(ocmd.ExecuteScalar().ToString());
                    // Radio indexes are fixed by this insert order: 0 is unit, 1 is case, and 2 is
                    // volume, which exists only when the setting is on.
                    rbtlUPC.Items.Insert(0, "In Unit");
                    rbtlUPC.Items.Insert(1, "In Case");
                    if (IsUnitFrmVol)
                    {
                        rbtlUPC.Items.Insert(2, "In Volume");
                    }

                    // Only an id that is present and empty gives Add mode. A request with no id at
                    // all compares null to "" and so takes this update path too.
                    if (Request.QueryString["id"] != "")
                    {
                        command.Connection = con;
                        Session["ErrorPosition"] = "Before SELECT Query";
                        if (Request.QueryString["id"] != "")
                        {
                            Session["DistributorId"] = Request.QueryString["id"];
                        }

                        // The extra-info and file-type panels are shown only when an existing
                        // distributor is being edited.
                        pnlDistAddInfo.Visible = true;
                        pnlDistFileTypeSettings.Visible = true;

                        // Counts this distributor's rows in othertransaction, then PURCHASES only
                        // if that count is zero, then SALES only if that is zero too. For example,
                        // 0 other transactions and 5 purchases leave intOCCount at 5, the SALES
                        // query is skipped, and the unit choice is locked further down.
                        sSql = "select COUNT(*) as otcount from othertransaction where distributorid=?";
                        ocmd = new OdbcCommand();
                        ocmd.Connection = con;
                        ocmd.CommandTimeout = 0;
                        ocmd.CommandText = sSql;
                        ocmd.Parameters.Add(new OdbcParameter("@id", Request.QueryString["id"] ?? ""));
                        intOCCount = Int32.Parse(ocmd.ExecuteScalar().ToString());

                        if (intOCCount == 0)
                        {
                            sSql = "select COUNT(*) as purcount from PURCHASES where distributorid=?";
                            ocmd = new OdbcCommand();
                            ocmd.Connection = con;
                            ocmd.CommandTimeout = 0;
                            ocmd.CommandText = sSql;
                            ocmd.Parameters.Add(new OdbcParameter("@id", Request.QueryString["id"] ?? ""));
                            intOCCount = Int32.Parse(ocmd.ExecuteScalar().ToString());

                            if (intOCCount == 0)
                            {
                                sSql = "select COUNT(*) as salecount from SALES where distributorid=?";
                                ocmd = new OdbcCommand();
                                ocmd.Connection = con;
                                ocmd.CommandTimeout = 0;
                                ocmd.CommandText = sSql;
                                ocmd.Parameters.Add(new OdbcParameter("@id", Request.QueryString["id"] ?? ""));
                                intOCCount = Int32.Parse(ocmd.ExecuteScalar().ToString());
                            }
                        }

                        // The join to DISTRIBUTORDETAILS yields one row per detail group, and
                        // DISTINCT folds them into one. A distributor with no detail rows returns
                        // nothing, so every field stays blank. An inactive user's name comes back
                        // with "(CLOSED)" appended, e.g. "Ravi Traders(CLOSED)", and that text
                        // becomes the Name old value.
                        command.CommandText = "SELECT DISTINCT CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + '(CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, " +
                            "USERMASTER.Login, USERMASTER.EmailId, DISTRIBUTORMASTER.ContactPerson, DISTRIBUTORMASTER.Alias, USERMASTER.Address, USERMASTER.Fax, USERMASTER.Password, DISTRIBUTORMASTER.UserId, USERMASTER.ERPCode, " +
                            "USERMASTER.IsActive, DISTRIBUTORMASTER.UPCFromTextFile, DISTRIBUTORMASTER.UnitFromVolume, DISTRIBUTORMASTER.StockNorm, DISTRIBUTORMASTER.IsValidated, DISTRIBUTORMASTER.ValidatedFromDate,GSTNumber,DISTRIBUTORMASTER.IsClosed," +
                            "DISTRIBUTORMASTER.ReportingERPCode FROM USERMASTER INNER JOIN " +
                            "DISTRIBUTORMASTER ON USERMASTER.Id = DISTRIBUTORMASTER.UserId INNER JOIN DISTRIBUTORDETAILS" +
                            " ON DISTRIBUTORMASTER.Id = DISTRIBUTORDETAILS.DistributorId Where DISTRIBUTORMASTER.Id = ?";
                        command.Parameters.Add(new OdbcParameter("@id", Request.QueryString["id"] ?? ""));
                        OdbcDataReader dr = command.ExecuteReader();
                        // Only the first row is read. Each field is copied into its control when
                        // it is not DBNull, then recorded in dtMasterInfo with the control's text
                        // as the old value.
                        if (dr.Read())
                        {
                            if (dr["Name"] != System.DBNull.Value)
                            {
                                txtName.Text = dr["Name"].ToString();

                            }

                            dtMasterInfo.Rows.Add("USERMASTER", "Name", "", "txtName", txtName.Text,"");
                            
                            if (dr["Address"] != System.DBNull.Value)
                            {
                                txtAddress.Text = dr["Address"].ToString();

                            }
                            dtMasterInfo.Rows.Add("USERMASTER", "Address", "", "txtAddress", txtAddress.Text, "");

                            if (dr["Pin"] != System.DBNull.Value)
                            {
                                txtPin.Text = dr["Pin"].ToString();

                            }
                            dtMasterInfo.Rows.Add("USERMASTER", "Pin", "", "txtPin", txtPin.Text, "");

                            if (dr["TelePhone"] != System.DBNull.Value)
                            {
                                txtPhone.Text = dr["TelePhone"].ToString();

                            }
                            dtMasterInfo.Rows.Add("USERMASTER", "TelePhone", "", "txtPhone", txtPhone.Text, "");

                            if (dr["Fax"] != System.DBNull.Value)
                            {
                                txtFax.Text = dr["Fax"].ToString();

                            }
                            dtMasterInfo.Rows.Add("USERMASTER", "Fax", "", "txtFax", txtFax.Text, "");

                            // A Login row goes into dtMasterInfo only when the stored login is
                            // empty or null. A present login adds no row, and an empty one records
                            // the box's text before it is set to a single space.
                            if (dr["Login"] != System.DBNull.Value && dr["Login"].ToString() != "")
                            {
                                txtLogin.Text = dr["Login"].ToString();
                            }
                            else 
                            {
                                dtMasterInfo.Rows.Add("USERMASTER", "Login", "", "txtLogin", txtLogin.Text, "");
                                txtLogin.Text = " ";
                            }

                            if (dr["Password"] != System.DBNull.Value && dr["Password"].ToString() != "")
                            {
                                // The stored password stays on the server: the box and the view state get a mask,
                                // and the mask posted back unchanged leaves the password as it is.
                                txtPassword.TextMode = TextBoxMode.Password;
                                txtPassword.Text = "******";
                                ViewState["Pwd"] = "******";
                                dtMasterInfo.Rows.Add("USERMASTER", "Password", "", "txtPassword", "******", "");
                            }
                            else 
                            {
                                dtMasterInfo.Rows.Add("USERMASTER", "Password", "", "txtPassword", "","");
                                ViewState["Pwd"] = "";
                            }
                            // A TextBox in password mode doesn't render its Text, so the mask is
                            // also written as the value attribute to make it appear. With no
                            // stored password that attribute is empty.
                            txtPassword.Attributes.Add("value", ViewState["Pwd"].ToString());
                            if (dr["EmailId"] != System.DBNull.Value)
                            {
                                txtEmail.Text = dr["EmailId"].ToString();
                            }
                            dtMasterInfo.Rows.Add("USERMASTER", "EmailId", "", "txtEmail", txtEmail.Text, "");

                            if (dr["ContactPerson"] != System.DBNull.Value)
                            {
                                txtContactPerson.Text = dr["ContactPerson"].ToString();
                            }
                            dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "ContactPerson", "", "txtContactPerson", txtContactPerson.Text, "");

                            if (dr["Alias"] != System.DBNull.Value)
                            {
                                txtAlias.Text = dr["Alias"].ToString();
                            }
                            dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "Alias", "", "txtAlias", txtAlias.Text, "");

                            if (dr["ERPCode"] != System.DBNull.Value)
                            {
                                txtERPCode.Text = dr["ERPCode"].ToString();
                            }
                            dtMasterInfo.Rows.Add("USERMASTER", "ERPCode", "", "txtERPCode", txtERPCode.Text, "");

                            if (dr["UserID"] != System.DBNull.Value)
                            {
                                uid = dr["UserID"].ToString();
                            }
                            if (dr["GSTNumber"] != System.DBNull.Value)
                            {
                                txtGSTNumber.Text = dr["GSTNumber"].ToString();
                            }
                            // Reads the column directly rather than the box. DBNull.ToString()
                            // gives "", so a null GST number is recorded as empty.
                            dtMasterInfo.Rows.Add("USERMASTER", "GSTNumber", "", "txtGSTNumber", dr["GSTNumber"].ToString(), "");

                            // The direct cast requires a non-null IsActive. A DBNull here throws
                            // and ends up in the outer catch.
                            IsActive = (Boolean)dr["IsActive"];
                            if (IsActive)
                            {
                                chkActive.Checked = true;
                                dtMasterInfo.Rows.Add("USERMASTER", "IsActive", "", "chkActive", "1", "");
                            }
                            else
                            {
                                chkActive.Checked = false;
                                dtMasterInfo.Rows.Add("USERMASTER", "IsActive", "", "chkActive", "0", "");
                            }

                            IsClosed = (Boolean)dr["IsClosed"];
                            if (IsClosed)
                            {
                                chkClosed.Checked = true;
                                // A closed distributor's active checkbox is locked, so its active
                                // state can't be changed from this page.
                                chkActive.Enabled = false;
                                dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "IsClosed", "", "chkClosed", "1", "");
                            }
                            else
                            {
                                chkClosed.Checked = false;
                                dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "IsClosed", "", "chkClosed", "0", "");
                            }

                            // The UPCFromTextFile row records the index after the case check but
                            // before the volume check. For UPC=true and UFV=true the rows hold 1
                            // and then 2, and the radio list ends on 2.
                            rbtlUPC.SelectedIndex = 0;
                            UPC = (Boolean)dr["UPCFromTextFile"];
                            if (UPC)
                            {
                                rbtlUPC.SelectedIndex = 1;
                            }
                            dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "UPCFromTextFile", "", "rbtlUPC", rbtlUPC.SelectedIndex, "");

                            UFV = (Boolean)dr["UnitFromVolume"];
                            if (UFV)
                            {
                                rbtlUPC.SelectedIndex = 2;
                            }
                            // Any transaction, purchase or sale found above locks the unit choice,
                            // since intOCCount ends above zero only when one of the counted tables
                            // has rows.
                            if (intOCCount > 0)
                            {
                                rbtlUPC.Enabled = false;
                            }
                            dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "UnitFromVolume", "", "rbtlUPC", rbtlUPC.SelectedIndex, "");

                            if (dr["StockNorm"] != System.DBNull.Value)
                            {
                                txtStockNorm.Text = dr["StockNorm"].ToString();
                            }
                            dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "StockNorm", "", "txtStockNorm", txtStockNorm.Text, "");

                            // A DBNull IsValidated leaves the field at its default false, so the
                            // box is unchecked and "0" is recorded.
                            if (dr["IsValidated"] != System.DBNull.Value)
                            {
                                IsValidated = (Boolean)dr["IsValidated"];
                            }

                            if (IsValidated)
                            {
                                chkIsValidated.Checked = true;
                                dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "IsValidated", "", "chkIsValidated", "1", "");
                            }
                            else
                            {
                                chkIsValidated.Checked = false;
                                dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "IsValidated", "", "chkIsValidated", "0", "");
                            }

                            if (dr["ValidatedFromDate"] != System.DBNull.Value)
                            {
                                lblFromDt.Text = dr["ValidatedFromDate"].ToString();
                            }
                            dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "ValidatedFromDate", "", "lblFromDt", lblFromDt.Text, "");

                            if (dr["ReportingERPCode"] != System.DBNull.Value)
                            {
                                txtDealerReportingErpCode.Text = dr["ReportingERPCode"].ToString();
                            }
                            dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "ReportingERPCode", "", "txtDealerReportingErpCode", dr["ReportingERPCode"].ToString(), "");

                            // Plain-text snapshot of the values before editing, kept in Session.
                            // The password part holds the mask or an empty string, never the
                            // stored password.
                            valuesBeforeOperation = "Before Changes In DistributorDetails Record with Name=" + txtName.Text +
                                                    ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text +
                                                    ",Phone=" + txtPhone.Text + ",Fax=" + txtFax.Text +
                                                    ",LoginId=" + txtLogin.Text + ",Password=" + ViewState["Pwd"] +
                                                    ",Email=" + txtEmail.Text + ",Contact Person=" + txtContactPerson.Text +
                                                    ",Alias=" + txtAlias.Text + ",ERPCode=" + txtERPCode.Text + ",UId=" + uid +
                                                    ",UPCFromTextFile=" + UPC + ",UnitFromVolume=" + UFV + ",StockNorm=" + txtStockNorm.Text + ",ReportingERPCode=" + txtDealerReportingErpCode.Text.Trim();
                            Session["valuesBeforeOperation"] = valuesBeforeOperation;
                        }
                        dr.Close();
                        // Set even when no row was found, in which case the label reads "Update :
                        // " with no name.
                        lblMode.Text = "Update : " + txtName.Text;

                        // QuoteLiteral doubles the quotes in the id because it is placed inside a
                        // quoted literal of the where fragment. Each DISTRIBUTORDETAILS row is
                        // recorded with ColumnName SubGroupId and its group name as GroupId.
                        ddlBranch.SelectedValue = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='BRANCH' and DISTRIBUTORId='" + QuoteLiteral(Request.QueryString["id"]) + "'");
                        dtMasterInfo.Rows.Add("DISTRIBUTORDETAILS", "SubGroupId", "BRANCH", "ddlBranch", ddlBranch.SelectedValue, "");

                        ddlDistributorGroup.SelectedValue = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='DISTRIBUTORGROUP' and DISTRIBUTORId='" + QuoteLiteral(Request.QueryString["id"]) + "'");
                        dtMasterInfo.Rows.Add("DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORGROUP", "ddlDistributorGroup", ddlDistributorGroup.SelectedValue, "");

                        ddlDistributorType.SelectedValue = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='DISTRIBUTORTYPE' and DISTRIBUTORId='" + QuoteLiteral(Request.QueryString["id"]) + "'");
                        dtMasterInfo.Rows.Add("DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORTYPE", "ddlDistributorType", ddlDistributorType.SelectedValue, "");

                        // The area id is kept in Session as well as in txtAreaID, and it is the
                        // key for the name lookup that follows.
                        Session["AreaViewId"] = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='AREA' and DISTRIBUTORId='" + QuoteLiteral(Request.QueryString["id"]) + "'");
                        txtAreaID.Text = (string)Session["AreaViewId"];
                        
                        command = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                        command.Parameters.Add(new OdbcParameter("@id", Session["AreaViewId"] ?? ""));


                        object o = command.ExecuteScalar();
                        // ExecuteScalar gives null when no row matches and DBNull for a null
                        // column. Either case leaves the area name box unchanged.
                        if (o != null && o != System.DBNull.Value)
                        {
                            txtAreaName.Text = o.ToString();
                        }
                        dtMasterInfo.Rows.Add("DISTRIBUTORDETAILS", "SubGroupId", "AREA", "txtAreaID", txtAreaID.Text, "");

                        // Stored only after all rows are added. Postbacks read the old values from
                        // here, not from the database.
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                        
                    }
                    else
                    {
                        // Add mode: Delete is hidden, the update button becomes Add, and the same
                        // field rows are recorded with empty old values. Unlike update mode, Login
                        // and Password rows are always added here.
                        btnDelete.Visible = false;
                        btnUpdate.Text = "Add";
                        lblMode.Text = "Add: New ";

                        dtMasterInfo.Rows.Add("USERMASTER", "Name", "", "txtName", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "Address", "", "txtAddress", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "Pin", "", "txtPin", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "TelePhone", "", "txtPhone", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "Fax", "", "txtFax", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "Login", "", "txtLogin", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "Password", "", "txtPassword", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "EmailId", "", "txtEmail", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "ContactPerson", "", "txtContactPerson", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "Alias", "", "txtAlias", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "ERPCode", "", "txtERPCode", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "IsActive", "", "chkActive", "","");
                        dtMasterInfo.Rows.Add("USERMASTER", "GSTNumber", "", "txtGSTNumber", "", "");
                        dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "UPCFromTextFile", "", "rbtlUPC", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "UnitFromVolume", "", "rbtlUPC", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "StockNorm", "", "txtStockNorm", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "IsValidated", "", "chkIsValidated", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "ValidatedFromDate", "", "lblFromDt", "","");

                        dtMasterInfo.Rows.Add("DISTRIBUTORDETAILS", "SubGroupId", "BRANCH", "ddlBranch", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORGROUP", "ddlDistributorGroup", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORTYPE", "ddlDistributorType", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORDETAILS", "SubGroupId", "AREA", "txtAreaID", "","");

                        dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "IsClosed", "", "chkClosed", "","");
                        dtMasterInfo.Rows.Add("DISTRIBUTORMASTER", "ReportingERPCode", "", "txtDealerReportingErpCode", "", "");

                        ViewState["dtMasterInfo"] = dtMasterInfo;

                        // Login and password start as a single space rather than empty.
                        txtLogin.Text = " ";
                        txtPassword.Text = " ";
                    }
                }
                catch (OdbcException oe)
                {
                    // A database error during the first load is only logged, and the error label
                    // is not set. Other exception types fall through to the outer catch, which
                    // sets it.
                    exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", oe.ToString());
                }
            }
            else
            {
                // After a return flagged in Session, only the combos, branch and area are
                // restored. Distributor group and type are not reselected here.
                if (Session["Return"] != null)
                {
                    if ((Boolean)Session["Return"] == true)
                    {
                        fillCombo();
                        if (Request.QueryString["id"] != "")
                        {
                            ddlBranch.SelectedValue = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='BRANCH' and DISTRIBUTORId='" + QuoteLiteral(Request.QueryString["id"]) + "'");


                            Session["AreaViewId"] = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='AREA' and DISTRIBUTORId='" + QuoteLiteral(Request.QueryString["id"]) + "'");
                            txtAreaID.Text = (string)Session["AreaViewId"];
                            command = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                            command.Parameters.Add(new OdbcParameter("@id", Session["AreaViewId"] ?? ""));

                            object o = command.ExecuteScalar();
                            if (o != null && o != System.DBNull.Value)
                            {
                                txtAreaName.Text = o.ToString();
                            }
                        }
                    }
                    // Cleared whatever its value, so the flag acts on a single postback only.
                    Session["Return"] = null;
                }
            }
            // In Add mode the area chosen so far is copied to Session on every request.
            if (Request.QueryString["id"] == "")
            {
                Session["AreaViewId"] = txtAreaID.Text;
            }

            // Each login has its own rights file under treeimgs, named by prefixing the login id
            // to "RoleAccess.XML".
            XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            // Skipping whitespace keeps the file's indentation out of the node walk, so it adds no
            // blank entries to lbNodes.
            xmlreader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external references in the file are not fetched during the load.
            xmlreader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlreader);
            xmlreader.Close();
            XmlNode rootNode = doc.DocumentElement;
            AddWithChildren(rootNode, 1);

            // Each text entry gathered from the rights file that matches a case enables one
            // button. Edit applies only to an existing distributor and Add only to a new one, so
            // btnUpdate is enabled for just one mode.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "Distributors - AddArea":
                        btnAddArea.Enabled = true;
                        break;
                    case "Distributors - AddBranch":
                        btnAddBranch.Enabled = true;
                        break;
                    case "Distributors - Delete":
                        btnDelete.Enabled = true;
                        break;
                    case "Distributors - Edit":
                        if (Request.QueryString["id"] != "")
                        {
                            btnUpdate.Enabled = true;
                        }
                        break;
                    case "Distributors - Add":
                        if (Request.QueryString["id"] == "")
                        {
                            btnUpdate.Enabled = true;
                        }
                        break;
                }
                
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", ex.ToString());
            lblErrorMsg.Text = "Error while loading page.please contact Admin.";
        }
        finally
        {
            // Runs on success and on failure, so the shared connection is never left open past the
            // request.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            Response.Buffer = true;
            // An expiry in the past, together with no-cache, makes the browser fetch the page
            // again instead of showing a cached copy.
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
    }

    /// <summary>
    /// Walks the XML tree depth first. It adds the Value of every node that has one, such as text,
    /// CDATA and comment nodes, to lbNodes in document order. Element nodes have a null Value, so
    /// only their children add entries. The level grows by one per depth, starting at 1.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, Int32 intLevel)
    {
        #region code block

        String Arrows = new string(' ', 2 * intLevel);

        String strValue = xnod.Value;
        if (strValue != null)
        {
            strValue = strValue.ToString();
            lbNodes.Items.Add(strValue);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap mp = xnod.Attributes;
            foreach (XmlNode myAttr in mp)
            {
            }
            if (xnod.HasChildNodes)
            {
                // Children are visited in sibling order, so the list order follows the order in
                // the file.
                for (XmlNode node = xnod.FirstChild; node != null; node = node.NextSibling)
                {
                    AddWithChildren(node, intLevel + 1);
                }

            }
        }

        #endregion
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil. A null stays null, which concatenates as empty text.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        // Called after the handlers are wired, so Page_Load is attached before the Load event is
        // raised.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnAddBranch.Click += new System.EventHandler(this.btnAddBranch_Click);
        this.btnAddArea.Click += new System.EventHandler(this.btnAddArea_Click);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
}
