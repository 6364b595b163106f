/*
 * Loads the distributor edit page. On the first request it either fills the form from the
 * distributor named by the id query value or prepares an empty add form. In both cases it records
 * one row per editable field in dtMasterInfo, which is kept in view state. Each row pairs a
 * database table, column and group with the control that shows it and the value shown at load. On
 * postbacks it only restores the branch and area selections, and only when Session["Return"] is
 * true. Every request then reads the login's role XML to enable buttons, closes the connection and
 * turns off caching.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Data.Odbc;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// All database work here uses one ODBC connection, opened once near the top and closed in the
    /// finally block. Any exception that is not an OdbcException inside the first-load block, or
    /// any exception outside it, goes to the outer catch. That catch skips the role step, so the
    /// buttons keep their markup state.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        int RecReference = 0;
        con = new OdbcConnection(strConn);
        // The alert button starts disabled on every request. Only the first load of an existing
        // distributor turns it on.
        btnAlertDetails.Enabled = false;
        try
        {
            // A missing id becomes "" here for the query parameters. The later checks test
            // Request.QueryString["id"] directly, and a missing value there is null, which does
            // not equal "". So only an explicitly empty id selects add mode.
            string distributorId = Request.QueryString["id"] ?? "";
            strLoginId = (string)Session["LoginId"];
            // These six columns define each tracking row: table, column, sub-group id (used for
            // DISTRIBUTORDETAILS rows), control name, value at load, and a NewValue that is left
            // empty here.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            con.Open();
            //--To get areaid
            OdbcCommand cmd = new OdbcCommand("select AreaId from UserMaster where id=?", con);
            // A null login is sent as an empty string, not as a null parameter.
            cmd.Parameters.AddWithValue("@id", strLoginId ?? "");
            // When no user row matches, ExecuteScalar returns null and the cast yields null. A
            // DBNull AreaId would make the cast throw, and the outer catch would take over.
            strAreaId = (string)cmd.ExecuteScalar();

            // The HTML readonly attribute stops typing in the browser. Unlike the ReadOnly
            // property, it still lets ASP.NET load the posted value into txtAreaName.
            txtAreaName.Attributes.Add("readonly", "readonly");
            if (!Page.IsPostBack)
            {
                strLoginId = (string)Session["LoginId"];
                txtName.Focus();
                lblArea.Text = dmGen.getLabelName("AREA");
                lblBranch.Text = dmGen.getLabelName("BRANCH");
                // ErrorLocation and ErrorPosition are updated as the load advances, so the session
                // shows the last step reached.
                Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before fillCombo()";
                try
                {
                    fillCombo();
                    string strquery;
                    strquery = "select name from Settings where Id = 'IsUnitFromVolume'";
                    OdbcCommand cmd1;
                    cmd1 = new OdbcCommand();
                    cmd1.Connection = con;
                    cmd1.CommandText = strquery;
                    // The setting must read "True" or "False" in any letter case. Any other text
                    // makes bool.Parse throw a FormatException, and a missing row makes ToString
                    // throw. Neither is an OdbcException, so both go to the outer catch.
                    IsUnitFrmVol = bool.Parse(cmd1.ExecuteScalar().ToString());

                    // The item order fixes the meaning of SelectedIndex: 0 is unit, 1 is case, and
                    // 2 is volume. Index 2 exists only when IsUnitFrmVol is true.
                    rbtlUPC.Items.Insert(0, "In Unit");
                    rbtlUPC.Items.Insert(1, "In Case");
                    if (IsUnitFrmVol)
                    {
                        rbtlUPC.Items.Insert(2, "In Volume");
                    }
                    // Edit mode. The distributor's saved values fill the controls, and each one is
                    // recorded as the OldValue of its tracking row.
                    if (Request.QueryString["id"] != "")
                    {
                        cm.Connection = con;
                        Session["ErrorPosition"] = "Before SELECT Query";
                        if (Request.QueryString["id"] != "")
                        {
                            Session["DistributorId"] = (string)Request.QueryString["id"];
                        }
                        pnlDistAddInfo.Visible = true;
                        pnlDistFileTypeSettings.Visible = true;
                        btnAlertDetails.Enabled = true;


                        #region "disabling rbtnUPCFromTextFile if transactions made"

                        ////----disabling rbtnUPCFromTextFile if transactions made
                        strquery = "select COUNT(*) as otcount from othertransaction where distributorid=?";
                        // The three counts run in turn and stop at the first non-zero one. For
                        // example, 0 other transactions and 5 purchases give RecReference 5, and
                        // SALES is never queried. A CommandTimeout of 0 means the command waits
                        // without limit.
                        cmd1 = new OdbcCommand();
                        cmd1.Connection = con;
                        cmd1.CommandTimeout = 0;
                        cmd1.CommandText = strquery;
                        cmd1.Parameters.AddWithValue("@distributorid", distributorId);
                        RecReference = int.Parse(cmd1.ExecuteScalar().ToString());
                        if (RecReference == 0)
                        {
                            strquery = "select COUNT(*) as purcount from PURCHASES where distributorid=?";
                            cmd1 = new OdbcCommand();
                            cmd1.Connection = con;
                            cmd1.CommandTimeout = 0;
                            cmd1.CommandText = strquery;
                            cmd1.Parameters.AddWithValue("@distributorid", distributorId);
                            RecReference = int.Parse(cmd1.ExecuteScalar().ToString());
                            if (RecReference == 0)
                            {
                                strquery = "select COUNT(*) as salecount from SALES where distributorid=?";
                                cmd1 = new OdbcCommand();
                                cmd1.Connection = con;
                                cmd1.CommandTimeout = 0;
                                cmd1.CommandText = strquery;
                                cmd1.Parameters.AddWithValue("@distributorid", distributorId);
                                RecReference = int.Parse(cmd1.ExecuteScalar().ToString());
                            }
                        }
                        #endregion

                        // The inner join to DISTRIBUTORDETAILS can return one row per detail
                        // group, and DISTINCT collapses identical rows. A distributor with no
                        // detail rows returns nothing, so the controls stay blank. An inactive
                        // user's name gets "(CLOSED)" appended. A NULL isActive makes the CASE
                        // return NULL.
                        cm.CommandText = "SELECT DISTINCT CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + '(CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, DISTRIBUTORMASTER.ContactPerson, DISTRIBUTORMASTER.Alias, USERMASTER.Address, USERMASTER.Fax, USERMASTER.Password, DISTRIBUTORMASTER.UserId, USERMASTER.ERPCode, USERMASTER.IsActive, DISTRIBUTORMASTER.UPCFromTextFile, DISTRIBUTORMASTER.UnitFromVolume, DISTRIBUTORMASTER.StockNorm, DISTRIBUTORMASTER.IsValidated, DISTRIBUTORMASTER.ValidatedFromDate,GSTNumber,DISTRIBUTORMASTER.IsClosed,DISTRIBUTORMASTER.ReportingERPCode FROM USERMASTER INNER JOIN DISTRIBUTORMASTER ON USERMASTER.Id = DISTRIBUTORMASTER.UserId INNER JOIN DISTRIBUTORDETAILS ON DISTRIBUTORMASTER.Id = DISTRIBUTORDETAILS.DistributorId Where DISTRIBUTORMASTER.Id = ?";
                        cm.Parameters.AddWithValue("@id", distributorId);
                        OdbcDataReader dr = cm.ExecuteReader();
                        // Only the first row returned is read.
                        if (dr.Read())
                        {
                            if (dr["Name"] != DBNull.Value)
                            {
                                txtName.Text = dr["Name"].ToString();
                            }
                            // OldValue is read from the control after the assignment. A NULL
                            // column therefore records whatever text the box already held, which
                            // is normally empty on first load.
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Name", "", "txtName", this.txtName.Text, "" });

                            if (dr["Address"] != DBNull.Value)
                            {
                                txtAddress.Text = dr["Address"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Address", "", "txtAddress", this.txtAddress.Text, "" });

                            if (dr["Pin"] != DBNull.Value)
                            {
                                txtPin.Text = dr["Pin"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Pin", "", "txtPin", this.txtPin.Text, "" });

                            if (dr["TelePhone"] != DBNull.Value)
                            {
                                txtPhone.Text = dr["TelePhone"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "TelePhone", "", "txtPhone", this.txtPhone.Text, "" });

                            if (dr["Fax"] != DBNull.Value)
                            {
                                txtFax.Text = dr["Fax"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Fax", "", "txtFax", this.txtFax.Text, "" });

                            // Login behaves differently from the other fields. When a login exists
                            // it is shown, but no tracking row is added. When it is missing, a row
                            // is recorded with the box's current text, and then the box is set to
                            // a single space.
                            if (dr["Login"] != DBNull.Value && dr["Login"].ToString() != "")
                            {
                                txtLogin.Text = dr["Login"].ToString();
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Login", "", "txtLogin", this.txtLogin.Text, "" });
                                txtLogin.Text = " ";
                            }

                            if (dr["Password"] != DBNull.Value && dr["Password"].ToString() != "")
                            {
                                // The stored password stays on the server: the box and the view state get a mask,
                                // and the mask posted back unchanged leaves the password as it is.
                                txtPassword.TextMode = TextBoxMode.Password;
                                txtPassword.Text = "******";
                                ViewState["Pwd"] = "******";
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "txtPassword", "******", "" });
                            }
                            else
                            {
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "Password", "", "txtPassword", "", "" });
                                ViewState["Pwd"] = "";
                            }
                            // A TextBox in Password mode does not render its Text into the value
                            // attribute. Setting the attribute directly is what makes the mask or
                            // the empty string appear in the browser.
                            txtPassword.Attributes.Add("value", ViewState["Pwd"].ToString());

                            if (dr["EmailId"] != DBNull.Value)
                            {
                                txtEmail.Text = dr["EmailId"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "EmailId", "", "txtEmail", this.txtEmail.Text, "" });

                            if (dr["ContactPerson"] != DBNull.Value)
                            {
                                txtContactPerson.Text = dr["ContactPerson"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "ContactPerson", "", "txtContactPerson", this.txtContactPerson.Text, "" });


                            if (dr["Alias"] != DBNull.Value)
                            {
                                txtAlias.Text = dr["Alias"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "Alias", "", "txtAlias", this.txtAlias.Text, "" });



                            if (dr["ERPCode"] != DBNull.Value)
                            {
                                txtERPCode.Text = dr["ERPCode"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "ERPCode", "", "txtERPCode", this.txtERPCode.Text, "" });



                            if (dr["UserID"] != DBNull.Value)
                            {
                                uid = dr["UserID"].ToString();
                            }
                            if (dr["GSTNumber"] != DBNull.Value)
                            {
                                txtGSTNumber.Text = dr["GSTNumber"].ToString();
                            }
                            // This row takes its value from the reader, not the box.
                            // DBNull.ToString() returns "", so a NULL GST number is recorded as
                            // empty.
                            dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "GSTNumber", "", "txtGSTNumber", dr["GSTNumber"].ToString(), "" });

                            // This is a direct cast. A NULL IsActive or IsClosed throws
                            // InvalidCastException, which is not caught by the inner OdbcException
                            // handler.
                            IsActive = (bool)dr["IsActive"];
                            if (IsActive == true)
                            {
                                chkActive.Checked = true;
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "1", "" });
                            }
                            else
                            {
                                chkActive.Checked = false;
                                dtMasterInfo.Rows.Add(new object[] { "USERMASTER", "IsActive", "", "chkActive", "0", "" });
                            }

                            // A closed distributor also has its Active checkbox locked, so only
                            // the closed state can be changed.
                            IsClosed = (bool)dr["IsClosed"];
                            if (IsClosed == true)
                            {
                                chkClosed.Checked = true;
                                chkActive.Enabled = false;
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsClosed", "", "chkClosed", "1", "" });
                            }
                            else
                            {
                                chkClosed.Checked = false;
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsClosed", "", "chkClosed", "0", "" });
                            }

                            // The selection starts at unit (index 0) and moves to case (index 1)
                            // when UPCFromTextFile is true. UnitFromVolume overrides both and
                            // moves it to index 2.
                            rbtlUPC.SelectedIndex = 0;
                            UPC = (bool)dr["UPCFromTextFile"];
                            if (UPC == true)
                            {
                                rbtlUPC.SelectedIndex = 1;
                            }
                            // This row captures the index before the UnitFromVolume check. With
                            // both flags true, the UPCFromTextFile row records 1 and the
                            // UnitFromVolume row records 2.
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "UPCFromTextFile", "", "rbtlUPC", this.rbtlUPC.SelectedIndex, "" });


                            UFV = (bool)dr["UnitFromVolume"];
                            if (UFV == true)
                            {
                                rbtlUPC.SelectedIndex = 2;
                            }

                            // When any other transaction, purchase or sale exists for this
                            // distributor, the unit, case or volume choice can no longer be
                            // changed.
                            if (RecReference > 0)
                            {
                                rbtlUPC.Enabled = false;
                            }

                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "UnitFromVolume", "", "rbtlUPC", this.rbtlUPC.SelectedIndex, "" });


                            if (dr["StockNorm"] != DBNull.Value)
                            {
                                txtStockNorm.Text = dr["StockNorm"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "StockNorm", "", "txtStockNorm", this.txtStockNorm.Text, "" });

                            // When IsValidated is NULL, the field keeps whatever value it already
                            // holds, and that value decides the checkbox.
                            if (dr["IsValidated"] != DBNull.Value)
                            {
                                IsValidated = (bool)dr["IsValidated"];
                            }

                            if (IsValidated == true)
                            {
                                chkIsValidated.Checked = true;
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsValidated", "", "chkIsValidated", "1", "" });
                            }
                            else
                            {
                                chkIsValidated.Checked = false;
                                dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "IsValidated", "", "chkIsValidated", "0", "" });
                            }

                            if (dr["ValidatedFromDate"] != DBNull.Value)
                            {
                                // The date is shown using the server culture's default format, and
                                // that same text becomes the OldValue.
                                lblFromDt.Text = dr["ValidatedFromDate"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "ValidatedFromDate", "", "lblFromDt", this.lblFromDt.Text, "" });

                            if (dr["ReportingERPCode"] != DBNull.Value)
                            {
                                txtDealerReportingErpCode.Text = dr["ReportingERPCode"].ToString();
                            }
                            dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORMASTER", "ReportingERPCode", "", "txtDealerReportingErpCode", dr["ReportingERPCode"].ToString(), "" });

                            //for BeforeOperationLog--temp
                            valuesBeforeOperation = "Before Changes In DistributorDetails Record with Name=" + txtName.Text + "," +
                                "Address=" + txtAddress.Text + "," + "Pin=" + txtPin.Text + "," + "Phone=" + txtPhone.Text + "," +
                                 "Fax=" + txtFax.Text + "," + "LoginId=" + txtLogin.Text + "," + "Password=" + "*****" + "," +
                                "Email=" + txtEmail.Text + "," + "Contact Person=" + txtContactPerson.Text + "," + "Alias=" + txtAlias.Text + "," +
                                "ERPCode=" + txtERPCode.Text + "," + "UId=" + uid + "," +
                                "UPCFromTextFile=" + UPC + "," + "UnitFromVolume=" + UFV + "," + "StockNorm=" + txtStockNorm.Text + "," +
                                         "ReportingERPCode=" + txtDealerReportingErpCode.Text.Trim();
                            // The password is always written as "*****", so the stored value never
                            // reaches this summary. The unit and volume flags appear as True or
                            // False.
                            Session["valuesBeforeOperation"] = valuesBeforeOperation;
                        }
                        // The reader is closed before the same connection runs the scalar query
                        // that follows.
                        dr.Close();

                        // The mode label uses the name text, which includes "(CLOSED)" for
                        // inactive users.
                        lblMode.Text = "Update : " + txtName.Text;
                        // AssignToDropDown receives a connection string and a table-plus-condition
                        // fragment. Single quotes in the id are doubled so they stay inside the
                        // quoted literal. The result is assigned as the selected value.
                        ddlBranch.SelectedValue = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='BRANCH' and DISTRIBUTORId='" +
                            distributorId.Replace("'", "''") + "'");
                        dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "BRANCH", "ddlBranch", this.ddlBranch.SelectedValue, "" });

                        ddlDistributorGroup.SelectedValue = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='DISTRIBUTORGROUP' and DISTRIBUTORId='" +
                            distributorId.Replace("'", "''") + "'");
                        dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORGROUP", "ddlDistributorGroup", this.ddlDistributorGroup.SelectedValue, "" });

                        ddlDistributorType.SelectedValue = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='DISTRIBUTORTYPE' and DISTRIBUTORId='" +
                            distributorId.Replace("'", "''") + "'");
                        dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "DISTRIBUTORTYPE", "ddlDistributorType", this.ddlDistributorType.SelectedValue, "" });

                        // The area id is kept in the session and the hidden text box. Its name is
                        // then looked up separately, because the visible area box is read-only.
                        Session["AreaViewId"] = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='AREA' and DISTRIBUTORId='" + distributorId.Replace("'", "''") + "'");
                        txtAreaID.Text = (string)Session["AreaViewId"];
                        cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                        // Convert.ToString turns a null session value into "". ExecuteScalar
                        // returns null when no sub-group matches, and the area name then stays
                        // unchanged.
                        cm.Parameters.AddWithValue("@id", Convert.ToString(Session["AreaViewId"]));
                        object ob = cm.ExecuteScalar();
                        if (ob != null && ob != DBNull.Value)
                        {
                            txtAreaName.Text = ob.ToString();
                        }
                        dtMasterInfo.Rows.Add(new object[] { "DISTRIBUTORDETAILS", "SubGroupId", "AREA", "txtAreaID", this.txtAreaID.Text, "" });

                        // The tracking table goes into view state so it survives this page's
                        // postbacks. It is saved only after every row has been added.
                        ViewState["dtMasterInfo"] = dtMasterInfo;

                    }
                    else
                    {
                        // Add mode. The same set of tracking rows is created with empty OldValues,
                        // so each control has a row to match.
                        btnDelete.Visible = false;
                        btnUpdate.Text = "Add";
                        lblMode.Text = "Add: New ";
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
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                        // Login and password start as a single space, the same value an edit form
                        // shows when no login exists.
                        txtLogin.Text = " ";
                        txtPassword.Text = " ";
                    }
                }
                catch (OdbcException odbcErr)
                {
                    // A database error during the first load is logged only. The user sees no
                    // message, and the role step below still runs.
                    exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", odbcErr.ToString());
                }
            }
            else
            {
                // On a postback, the combos are refilled and branch and area restored only when
                // Session["Return"] is true. The value must be a bool, or the cast throws.
                if (Session["Return"] != null)
                {
                    if ((bool)Session["Return"] == true)
                    {
                        fillCombo();
                        if (Request.QueryString["id"] != "")
                        {
                            ddlBranch.SelectedValue = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='BRANCH' and DISTRIBUTORId='" +
                                distributorId.Replace("'", "''") + "'");
                            Session["AreaViewId"] = dmGen.AssignToDropDown(strConn, "DISTRIBUTORDETAILS where groupID='AREA' and DISTRIBUTORId='" +
                                distributorId.Replace("'", "''") + "'");
                            txtAreaID.Text = (string)Session["AreaViewId"];

                            cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                            cm.Parameters.AddWithValue("@id", Convert.ToString(Session["AreaViewId"]));
                            object ob = cm.ExecuteScalar();
                            if (ob != null && ob != DBNull.Value)
                            {
                                txtAreaName.Text = ob.ToString();
                            }
                        }
                    }
                    // The flag is cleared after one use whether it was true or false, so the
                    // restore happens at most once.
                    Session["Return"] = null;
                }
            }

            // In add mode, every request copies the current area text box into the session. The
            // session then matches whatever area the form holds at that point.
            if (Request.QueryString["id"] == "")
            {
                Session["AreaViewId"] = txtAreaID.Text;
            }

            // The file path is built from the login id. For example, login "admin" reads
            // treeimgs\adminRoleAccess.XML. A missing file throws into the outer catch, and the
            // buttons keep their markup state.
            XmlTextReader xtr = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            // Ignoring whitespace keeps formatting text out of the loaded document.
            xtr.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument doc = new XmlDocument();

            doc.Load(xtr);
            xtr.Close();
            XmlNode root = doc.DocumentElement;

            // AddWithChildren is given the document root and the value 1. The loop below then
            // matches the text of each lbNodes item against the role names.
            AddWithChildren(root, 1);
            // Role entries only ever enable buttons; nothing here disables one. Edit permission
            // applies only with an id, and Add permission only without one.
            foreach (ListItem items in lbNodes.Items)
            {
                //used for Role management
                switch (items.ToString())
                {
                    case "Distributors - AddArea":

                        btnAddArea.Enabled = true;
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
                    case "Distributors - AddBranch":

                        btnAddBranch.Enabled = true;
                        break;

                    case "Distributors - Delete":


                        btnDelete.Enabled = true;
                        break;

                }
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("DistributorDetails.aspx.cs :Page_Load()", err.ToString());
            lblErrorMsg.Text = "Error while loading page.please contact Admin.";
        }
        finally
        {
            // The connection is closed whether or not an exception occurred.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // An absolute expiry in the past, a zero Expires and no-cache together make the
            // browser request the page again instead of showing a stored copy.
            Response.Buffer = true;
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
    }
}
