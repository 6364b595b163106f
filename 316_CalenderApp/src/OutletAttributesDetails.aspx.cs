/*
 * Shows and saves outlet details for the customer whose id is in hdfCustomerid: owner and manager
 * contacts, default distributor, classification, type, contract dates, several single-choice
 * fields and a Yes/No answer for each row of OutletAttributeMaster. Page_Load runs on every
 * request; it fills the dropdowns on the first request only, and rebuilds the attribute radio
 * lists each time so their posted selections can be read back. It also stores the attribute ids in
 * Session["strFacilityIds"]. btnCallMethod_Click clears the form and reloads it through setValues.
 * btnSave_Click validates the phone numbers, updates or inserts the Outlets row, then rewrites
 * that outlet's attribute rows from the session id list. All handlers share the single connection
 * field: each one opens it and closes it again in its finally block.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;


public partial class OutletAttributesDetails : System.Web.UI.Page
{
    /// <summary>
    /// Supplies, through FillCombo, the data sources bound to the three dropdowns in Page_Load.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Logging helper; every catch block passes it the method name and the full exception text.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// One connection per page instance, read from the ConnectionString app setting. Page_Load
    /// closes it before event handlers run, so setValues and btnSave_Click must open it again.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Filled from Session["LoginId"] on each load; null if the session has no such entry.
    /// </summary>
    string strLoginId = "";
    /// <summary>
    /// Comma-terminated list of attribute ids built in Page_Load, for example "3,7,12,". The
    /// trailing comma makes Split yield an empty last element, which every reader skips by looping
    /// only to Length - 1.
    /// </summary>
    string strFacilityIds = "";
    /// <summary>
    /// Outlets.Id for the current customer as text, or "" when no Outlets row exists; recomputed by
    /// setValues and btnSave_Click before use.
    /// </summary>
    string fkOutletId = "";
    protected void Page_Load(object sender, EventArgs e)
    {        
        try
        {
            // Opened before any query on every request; the finally block closes it whether or not
            // an exception occurs.
            con.Open();

            strLoginId = (string)Session["LoginId"];

            // Dropdown items and selections survive postbacks in view state, so they are bound
            // only on the first request. Rebinding on a postback would reset the user's choice
            // before the click handlers read it.
            if (!Page.IsPostBack)
            {

                // For Distributor ID
                OdbcCommand odCmd = new OdbcCommand("select AreaId from UserMaster where id=?", con);
                // A null session value is mapped to DBNull.Value so the parameter still has a
                // value to bind.
                odCmd.Parameters.AddWithValue("@Id", (object)strLoginId ?? DBNull.Value);
                odCmd.CommandTimeout = 30;
                string areaId = (string)odCmd.ExecuteScalar();

                string LoginId = (string)Session["UserId"];

                // Lists only distributors whose area appears in AreaParentList under one of the
                // user's mapped areas, matched by substring with LIKE. The user id comes from
                // Session["UserId"], not LoginId, and its single quotes are doubled before it is
                // placed in the SQL text.
                ddlDistributor.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", " select DistributorId as Id, Distributor as Name from Pdistributor where AREAID in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (LoginId ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor");
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();

                // The placeholder is inserted after binding so it sits at index 0. Its value
                // equals its text, which btnSave_Click turns into distributor id "0".
                ddlDistributor.Items.Insert(0, "Select Distributor");


                // For Outlet Class
                ddlOutletClass.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Name, replace(id,'0','') as id FROM SUBGROUPMASTER WHERE GROUPID= 'OUTLETCLASS'");
                ddlOutletClass.DataTextField = "Name";
                ddlOutletClass.DataValueField = "id";
                ddlOutletClass.DataBind();

                // The placeholder's value "0" lets setValues map a stored 0 or blank back to index
                // 0.
                ddlOutletClass.Items.Insert(0, new ListItem("Select Outlet Classification", "0"));                


                // For Outlet Type
                ddlOutletType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Name, replace(id,'0','') as id FROM SUBGROUPMASTER WHERE GROUPID= 'OUTLETTYPE'");
                ddlOutletType.DataTextField = "Name";
                ddlOutletType.DataValueField = "id";
                ddlOutletType.DataBind();

                ddlOutletType.Items.Insert(0, new ListItem("Select Outlet Type", "0"));                


                
                // Defaults the contract question to "No"; setValues may switch it to "Yes" from
                // stored contract dates.
                rbtlContacted.SelectedValue = "No";

             }


            #region Programmatic controls

            // The attribute table is rebuilt on every request, postbacks included, because
            // dynamically added controls are not recreated automatically. Recreating the lists
            // with the same IDs lets ASP.NET restore their posted selections before setValues,
            // btnSave_Click or ClearFields find them through Panel1.FindControl.
            HtmlTable HTbl = new HtmlTable();
            HTbl.EnableViewState = true;
            HtmlTableRow HTRow = new HtmlTableRow();
            HtmlTableCell HTCell;

            // counter decides row breaks; z is the tab index given to each radio list, starting at
            // 16 and rising by one per attribute.
            int counter = 0;
            int z = 16;
            OdbcCommand odbcCommand = new OdbcCommand();
            odbcCommand.Connection = con;
            odbcCommand.CommandText = "SELECT ID, Description FROM OutletAttributeMaster ";
            odbcCommand.CommandTimeout = 30;
            OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
            long remainder = 0;

            while (odbcDataReader.Read())
            {
                // An even counter starts a new table row, so attributes are laid out two per row.
                // Counter 0 opens row one, 1 shares it, and 2 opens row two.
                Math.DivRem(counter, 2, out remainder);

                if (remainder == 0)
                {
                    HTRow = new HtmlTableRow();
                }

                // Each attribute gets three cells in order: description label, Yes/No list and a
                // narrow spacer label. A full row therefore holds six cells.
                for (int x = 0; x <= 2; x++)
                {
                    HTCell = new HtmlTableCell();

                    if (x == 0)
                    {

                        Label lbl = new Label();
                        lbl.Text = odbcDataReader["Description"].ToString();
                        lbl.Width = 300;
                        lbl.CssClass = "tbllabel";
                        lbl.EnableViewState = true;
                        HTCell.Controls.Add(lbl);
                        HTRow.Cells.Add(HTCell);
                    }

                    else if (x == 1)
                    {
                        // Records the id in the same order the radio lists are created; the string
                        // later drives saving and clearing.
                        strFacilityIds = strFacilityIds + odbcDataReader["ID"].ToString() + ",";
                        RadioButtonList rbl = new RadioButtonList();
                        // The "rbList_" + attribute id naming is the lookup key used by setValues,
                        // btnSave_Click and ClearFields.
                        rbl.ID = "rbList_" + odbcDataReader["ID"].ToString();

                        // Item values "true"/"false" are parsed with Boolean.Parse on save. Index
                        // 0 is Yes and index 1 is No, which setValues and ClearFields rely on when
                        // they set SelectedIndex.
                        rbl.Items.Add(new ListItem("Yes", "true"));
                        rbl.Items.Add(new ListItem("No", "false"));
                        rbl.SelectedValue = "false";

                        rbl.RepeatDirection = RepeatDirection.Horizontal;
                        rbl.CssClass = "tbllabel";
                        // Attributes added here are written into the rendered HTML tag; tabIndex
                        // sets the keyboard order of the lists.
                        rbl.Attributes.Add("runat", "server");
                        rbl.Attributes.Add("tabIndex", z.ToString());
                        rbl.Attributes.Add("cssclass", "txtbox");

                        rbl.EnableViewState = true;

                        HTCell.Controls.Add(rbl);
                        HTRow.Cells.Add(HTCell);
                    }
                    else if (x == 2)
                    {
                        Label lbl = new Label();
                        lbl.Width = 5;
                        lbl.EnableViewState = true;
                        HTCell.Controls.Add(lbl);
                        HTRow.Cells.Add(HTCell);
                    }

                    HTbl.Rows.Add(HTRow);
                    HTbl.EnableViewState = true;
                }
                counter = counter + 1;
                z++;
            }

            // The table must sit inside Panel1, because every lookup of a radio list searches
            // Panel1's naming container.
            Panel1.Controls.Add(HTbl);
            Panel1.EnableViewState = true;

            // Saved to session so the save and clear handlers iterate the same ids that were
            // rendered. The field itself starts empty on each new page instance.
            Session["strFacilityIds"] = strFacilityIds;
            #endregion
        }
        catch (Exception ex3)
        {
            // The exception is logged and swallowed; the page still renders whatever controls were
            // built before the failure.
            exp.WriteToLog("OutletAttributesDetails.aspx.cs :Page_Load ", ex3.ToString());
        }
        finally
        {
            // Close only if still open, since an exception may have occurred before Open
            // succeeded.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void txtCustomerCode_TextChanged(object sender, EventArgs e)
    {

    }
    protected void txtManagerName_TextChanged(object sender, EventArgs e)
    {

    }

    #region setValues()

    /// <summary>
    /// Fills the form from the database for hdfCustomerid.Value. Page_Load must already have bound
    /// the dropdowns and created the rbList_ controls, or the selections set here fail. Any
    /// exception is logged, and fields after the failing one are left as they were.
    /// </summary>
    public void setValues()
    {
        try
        {
            //Getting DefaultDistributerId from PCustomer Table
            OdbcCommand odCmd = new OdbcCommand();
            odCmd.Connection = con;
            // Page_Load closed the connection earlier in this request, so it is reopened here.
            con.Open();
            // Only the first row is read, even if the joins return several distinct rows.
            odCmd.CommandText = "SELECT DISTINCT USERMASTER.Telephone, USERMASTER.EmailId, PCustomer.LicenceNo, UserMaster.Address, USERMASTER.Fax, PCustomer.DefaultDistributorId FROM PCustomer INNER JOIN CUSTOMERDETAILS ON PCustomer.CustomerId = CUSTOMERDETAILS.CustomerId INNER JOIN USERMASTER ON PCustomer.UserId = USERMASTER.Id Where PCustomer.CustomerId = ?";
            odCmd.Parameters.AddWithValue("@CustomerId", hdfCustomerid.Value);
            odCmd.CommandTimeout = 30;
            OdbcDataReader odRead = odCmd.ExecuteReader();
            // A progress marker written to session; nothing in this class reads it.
            Session["ErrorPosition"] = "After ExecuteReader";
            if (odRead.Read())
            {
                if (odRead["Telephone"] != System.DBNull.Value)
                {
                    lblDisplayPhone.Text = odRead["Telephone"].ToString();
                }
                if (odRead["EmailId"] != System.DBNull.Value)
                {
                    lblDisplayEmail.Text = odRead["EmailId"].ToString();
                }
                if (odRead["LicenceNo"] != System.DBNull.Value)
                {
                    lblDisplayLicNo.Text = odRead["LicenceNo"].ToString();
                }
                if (odRead["Address"] != System.DBNull.Value)
                {
                    lblDisplayAddress.Text = odRead["Address"].ToString();
                }
                if (odRead["Fax"] != System.DBNull.Value)
                {
                    lblDisplayFax.Text = odRead["Fax"].ToString();
                }
                // The distributor is selected only if the id exists in the dropdown. Setting
                // SelectedValue to a value that is not in the list throws.
                if (odRead["DefaultDistributorId"] != System.DBNull.Value && ddlDistributor.Items.FindByValue(odRead["DefaultDistributorId"].ToString()) != null)
                {
                    ddlDistributor.SelectedValue = odRead["DefaultDistributorId"].ToString();
                }

            }
            odRead.Close();

            // for CDoS
            odCmd.CommandText = "SELECT CUSTOMERCLASS2 from PCustomer Where CustomerId = ?";
            odCmd.CommandTimeout = 30;
            odRead = odCmd.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";
            if (odRead.Read())
            {
                if (odRead["CUSTOMERCLASS2"] != System.DBNull.Value)
                {
                    lblDisplayCDOS.Text = odRead["CUSTOMERCLASS2"].ToString();
                }
            }
            odRead.Close();


            //Setting Saved Values from Database to respective textboxes   
            odCmd.CommandText = "SELECT OwnerName, OwnerPhoneNo, OwnerEmailID, OwnerDateOfBirth, ManagerName, ManagerPhoneNo, ManagerEmailId, ManagerDateOfBirth, DefaultDistributor, OutletClassificationId, OutletTypeId, ContractStartDate, ContractFinishDate, Remark, Landmark, PAN, RiskCategory,ListedOnMenu, Ownership, Sourcing FROM OUTLETS where  CustomerId = ?";
            odCmd.CommandTimeout = 30;
            odRead = odCmd.ExecuteReader();
            if (odRead.Read())
            {
                    if (odRead["OwnerName"] != System.DBNull.Value)
                    {
                        txtOwnerName.Text = odRead["OwnerName"].ToString();
                    }
                    if (odRead["OwnerPhoneNo"] != System.DBNull.Value)
                    {
                        txtOPhone.Text = odRead["OwnerPhoneNo"].ToString();
                    }
                    if (odRead["OwnerEmailID"] != System.DBNull.Value)
                    {
                        txtOEmail.Text = odRead["OwnerEmailID"].ToString();
                    }
                    if (odRead["OwnerDateOfBirth"] != System.DBNull.Value)
                    {
                        DateTime dt1;
                        // The stored date is parsed and shown as dd-MMM-yyyy. For example, 5 March
                        // 1980 becomes "05-Mar-1980", with the month abbreviation taken from the
                        // current culture.
                        dt1 = Convert.ToDateTime(odRead["OwnerDateOfBirth"].ToString());

                        txtOBirthday.Text = dt1.ToString("dd-MMM-yyyy");
                    }
                    if (odRead["ManagerName"] != System.DBNull.Value)
                    {
                        txtManagerName.Text = odRead["ManagerName"].ToString();
                    }
                    if (odRead["ManagerPhoneNo"] != System.DBNull.Value)
                    {
                        txtMPhone.Text = odRead["ManagerPhoneNo"].ToString();
                    }
                    if (odRead["ManagerEmailId"] != System.DBNull.Value)
                    {
                        txtMEmail.Text = odRead["ManagerEmailId"].ToString();
                    }
                    if (odRead["ManagerDateOfBirth"] != System.DBNull.Value)
                    {
                        DateTime dt2;
                        dt2 = Convert.ToDateTime(odRead["ManagerDateOfBirth"].ToString());

                        txtMBirthday.Text = dt2.ToString("dd-MMM-yyyy");
                    }

                    // A stored "0" or blank selects the placeholder. Any other value is assigned
                    // directly, and a value missing from the list throws, which skips every later
                    // field.
                    if (odRead["DefaultDistributor"] != System.DBNull.Value)
                    {
                        if (odRead["DefaultDistributor"].ToString() == "0" || odRead["DefaultDistributor"].ToString() == "")
                            ddlDistributor.SelectedIndex = 0;
                        else
                            ddlDistributor.SelectedValue = odRead["DefaultDistributor"].ToString();
                    }
                    if (odRead["OutletClassificationId"] != System.DBNull.Value)
                    {
                        if (odRead["OutletClassificationId"].ToString() == "0" || odRead["OutletClassificationId"].ToString() == "")
                            ddlOutletClass.SelectedIndex = 0;
                        else
                            ddlOutletClass.SelectedValue = odRead["OutletClassificationId"].ToString();
                    }
                    if (odRead["OutletTypeId"] != System.DBNull.Value)
                    {
                        if (odRead["OutletTypeId"].ToString() == "0" || odRead["OutletTypeId"].ToString() == "")
                            ddlOutletType.SelectedIndex = 0;
                        else
                            ddlOutletType.SelectedValue = odRead["OutletTypeId"].ToString();
                    }
                   
                    // Starts as "No". Each contract date can then switch it, and the finish date
                    // is checked last, so its result wins. A real start date with a 01-Jan-1900
                    // finish date ends as "No".
                    rbtlContacted.SelectedValue = "No";
                    if (odRead["ContractStartDate"] != System.DBNull.Value)
                    {
                        DateTime dt3;
                        dt3 = Convert.ToDateTime(odRead["ContractStartDate"].ToString());

                        // 01-Jan-1900 marks "no contract date". The text is still stored in the
                        // label, which btnSave_Click sends back, but the label is hidden. The
                        // match is on the formatted string, so it depends on the culture's month
                        // names.
                        if (dt3.ToString("dd-MMM-yyyy") == "01-Jan-1900")
                        {
                            rbtlContacted.SelectedValue = "No";
                            lblFromDt.Text = dt3.ToString("dd-MMM-yyyy");
                            lblFromDt.Visible = false;
                            lblContractStart.Visible = false;
                        }
                        else
                        {
                            rbtlContacted.SelectedValue = "Yes";
                            lblFromDt.Text = dt3.ToString("dd-MMM-yyyy");
                            lblFromDt.Visible = true;
                            lblContractStart.Visible = true;
                        }
                    }
                    if (odRead["ContractFinishDate"] != System.DBNull.Value)
                    {
                        DateTime dt4;
                        dt4 = Convert.ToDateTime(odRead["ContractFinishDate"].ToString());
                        
                       
                        if (dt4.ToString("dd-MMM-yyyy") == "01-Jan-1900")
                        {
                            lblToDt.Text = dt4.ToString("dd-MMM-yyyy");
                            rbtlContacted.SelectedValue = "No";
                            lblToDt.Visible = false;
                            lblContractFinish.Visible = false;
                        }
                        else
                        {
                            lblToDt.Text = dt4.ToString("dd-MMM-yyyy");
                            rbtlContacted.SelectedValue = "Yes";
                            lblToDt.Visible = true;
                            lblContractFinish.Visible = true;
                        }
                    }                    
                    if (odRead["Remark"] != System.DBNull.Value)
                    {
                        txtNoteBox.Text = odRead["Remark"].ToString();
                    }
                    if (odRead["Landmark"] != System.DBNull.Value)
                    {
                        txtLandmark.Text = odRead["Landmark"].ToString();
                    }
                    if (odRead["PAN"] != System.DBNull.Value)
                    {
                        txtPan.Text = odRead["PAN"].ToString();
                    }
                    // The stored text must equal one of the list's item values; otherwise the
                    // assignment throws and the remaining fields stay unset.
                    if (odRead["RiskCategory"] != System.DBNull.Value)
                    {
                        rbtlRiskCategory.SelectedValue = odRead["RiskCategory"].ToString();
                    }
                    if (odRead["ListedOnMenu"] != System.DBNull.Value)
                    {
                        rbtlListedOnMenu.SelectedValue = odRead["ListedOnMenu"].ToString();
                    }
                    if (odRead["Ownership"] != System.DBNull.Value)
                    {
                        rbtlOwnership.SelectedValue = odRead["Ownership"].ToString();
                    }
                    if (odRead["Sourcing"] != System.DBNull.Value)
                    {
                        rbtlSourcing.SelectedValue = odRead["Sourcing"].ToString();
                    }              
               
            }
            odRead.Close();

            #region checkboxvalues
            // A fresh command, so the parameter collection holds only this customer id.
            odCmd = new OdbcCommand("select Id from Outlets where CustomerId=?", con);
            odCmd.Parameters.AddWithValue("@CustomerId", hdfCustomerid.Value);
            object objId = odCmd.ExecuteScalar();
            if (objId == null || objId is System.DBNull)
                fkOutletId = "";
            else
                fkOutletId = Convert.ToString(objId);

            // Attribute answers are loaded only when an Outlets row exists; otherwise the lists
            // keep their current selections.
            if (fkOutletId!="")
            {
                odCmd.CommandText = "SELECT DISTINCT AttributeId AS ID, Value FROM OutletsAttributeDetails where  OutletId = ?";
                odCmd.Parameters.Clear();
                odCmd.Parameters.AddWithValue("@OutletId", fkOutletId);
                odCmd.CommandTimeout = 30;
                odRead = odCmd.ExecuteReader();
                while (odRead.Read())
                {
                    // The list can be found because Page_Load added it to Panel1 earlier in this
                    // request. A stored Value of 0 selects index 1 ("No"), and any other number
                    // selects index 0 ("Yes").
                    RadioButtonList rbl = (RadioButtonList)Panel1.FindControl("rbList_" + odRead["ID"].ToString());

                    if (int.Parse(odRead["Value"].ToString()) == 0)
                    {
                        rbl.SelectedIndex = 1;
                    }
                    else
                    {
                        rbl.SelectedIndex = 0;
                    }
                }
            }
            #endregion
            // Final visibility follows rbtlContacted and overrides what the date checks set. For
            // example, a real start date with a 1900 finish date hides all four labels.
            if (rbtlContacted.SelectedValue == "Yes")
            {
                lblContractFinish.Visible = true;
                lblContractStart.Visible = true;
                lblFromDt.Visible = true;
                lblToDt.Visible = true;
            }
            if (rbtlContacted.SelectedValue == "No")
            {
                lblContractFinish.Visible = false;
                lblContractStart.Visible = false;
                lblFromDt.Visible = false;
                lblToDt.Visible = false;
            }
        }
        catch (Exception ex3)
        {
            exp.WriteToLog("OutletAttributesDetails.aspx.cs :setValue() ", ex3.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    #endregion
    /// <summary>
    /// Clearing first means a customer with no saved rows shows blanks instead of the previous
    /// customer's values. The success message is also cleared.
    /// </summary>
    protected void btnCallMethod_Click(object sender, EventArgs e)
    {
        ClearFields();
        setValues();
        lblSaveMsg.Text = "";        
    }

    #region Submit Button
    /// <summary>
    /// Saves the form for hdfCustomerid.Value. It validates both phone numbers, updates the
    /// existing Outlets row or inserts one, looks up the outlet Id again, deletes its attribute
    /// rows and inserts one row per attribute id in session. Validation failures return early and
    /// leave the data unchanged.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            String paramValidate;
            string strDistributorId = "";
            lblErrorMsg.Text = "";
            con.Open();

            // Whether an Outlets row exists decides between the UPDATE and the INSERT below.
            OdbcCommand odCmd = new OdbcCommand("select Id from Outlets where CustomerId=?", con);
            odCmd.Parameters.AddWithValue("@CustomerId", hdfCustomerid.Value);
            object objId = odCmd.ExecuteScalar();
            if (objId == null || objId is System.DBNull)
                fkOutletId = "";
            else
                fkOutletId = Convert.ToString(objId);

            odCmd = new OdbcCommand("select OutletId from OutletsAttributeDetails where OutletId='" + fkOutletId + "'", con);
            odCmd.CommandTimeout = 30;
            objId = odCmd.ExecuteScalar();

            // For Distributor Id
            if (ddlDistributor.SelectedValue == "Select Distributor")
            {
                strDistributorId = "0";
            }
            else
            {
                strDistributorId = ddlDistributor.SelectedValue.ToString();
            }

            // An empty phone skips the check. Otherwise only digits and commas are accepted, and
            // the first failure stops the save.
            if (txtOPhone.Text != "")
            {
                if (!(IsNumericOptional(txtOPhone.Text, out paramValidate)))
                {
                    lblErrorMsg.Text = paramValidate + " in Owner Phone";
                    return;
                }
            }

            if (txtMPhone.Text != "")
            {
                if (!(IsNumericOptional(txtMPhone.Text, out paramValidate)))
                {
                    lblErrorMsg.Text = paramValidate + " in Manager Phone";
                    return;
                }
            }

            // Nothing is written without a customer code; the form is cleared and "Fill Data" is
            // shown.
            if (txtCustomerCode.Text != "")
            {
                
                if (fkOutletId != "")
                {
                    // ODBC binds "?" markers by position and ignores parameter names. The
                    // AddWithValue calls below must follow the SET column order exactly, with
                    // CustomerId last for the WHERE clause.
                    odCmd = new OdbcCommand("UPDATE Outlets SET OWNERNAME = ?" +
                        ", OWNERPHONENO = ?" +
                        ", OWNEREMAILID = ?" +
                        ", OwnerDateOfBirth = ?" +
                        ", MANAGERNAME= ?" +
                        ", MANAGERPHONENO=?" +
                        ", MANAGEREMAILID=?" +
                        ", ManagerDateOfBirth=?" +
                        ", DEFAULTDISTRIBUTOR=?" +
                        ", OutletClassificationId=?" +
                        ", OutletTypeId=?" +
                        ", ContractStartDate=?" +
                        ", ContractFinishDate=?" +
                        ", REMARK=?" +
                        ",Landmark=?" +
                        ",Pan=?" +
                        ",RiskCategory=?" +
                        " ,ListedOnMenu=?" +
                        ",Ownership=?" +
                        ",Sourcing=?" +
                        " where CustomerId=?", con);
                    odCmd.Parameters.AddWithValue("@OwnerName", txtOwnerName.Text);
                    odCmd.Parameters.AddWithValue("@OwnerPhoneNo", txtOPhone.Text);
                    odCmd.Parameters.AddWithValue("@OwnerEmailId", txtOEmail.Text);
                    // Dates are sent as the text typed or loaded, such as "05-Mar-1980", and the
                    // database converts them.
                    odCmd.Parameters.AddWithValue("@OwnerDateOfBirth", txtOBirthday.Text);
                    odCmd.Parameters.AddWithValue("@ManagerName", txtManagerName.Text);
                    odCmd.Parameters.AddWithValue("@ManagerPhoneNo", txtMPhone.Text);
                    odCmd.Parameters.AddWithValue("@ManagerEmailId", txtMEmail.Text);
                    odCmd.Parameters.AddWithValue("@ManagerDateOfBirth", txtMBirthday.Text);
                    odCmd.Parameters.AddWithValue("@DefaultDistributor", strDistributorId);
                    odCmd.Parameters.AddWithValue("@OutletClassificationId", ddlOutletClass.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@OutletTypeId", ddlOutletType.SelectedValue.ToString());
                    // Contract dates come from the labels set by setValues, not from user input.
                    // After ClearFields they are "".
                    odCmd.Parameters.AddWithValue("@ContractStartDate", lblFromDt.Text);
                    odCmd.Parameters.AddWithValue("@ContractFinishDate", lblToDt.Text);
                    odCmd.Parameters.AddWithValue("@Remark", txtNoteBox.Text);
                    odCmd.Parameters.AddWithValue("@Landmark", txtLandmark.Text);
                    odCmd.Parameters.AddWithValue("@Pan", txtPan.Text);
                    odCmd.Parameters.AddWithValue("@RiskCategory", rbtlRiskCategory.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@ListedOnMenu", rbtlListedOnMenu.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@Ownership", rbtlOwnership.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@Sourcing", rbtlSourcing.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@CustomerId", hdfCustomerid.Value);
                    odCmd.CommandTimeout = 30;
                    odCmd.ExecuteNonQuery();
                }
                else
                {
                    // The INSERT lists no columns, so values must follow the Outlets table's own
                    // column order. Sixteen parameters (CustomerId to Landmark) are followed by
                    // the literals 0, NULL, 0, 0, then five more parameters (Pan to Sourcing), 21
                    // in all.
                    odCmd = new OdbcCommand("INSERT INTO Outlets VALUES(?,?,?" +
                        ",?,?,?,?" +
                        ",?,?,?,?" +
                        ",?,?,?,?,?, 0, NULL, 0, 0,?,?,?,?,?)", con);
                    odCmd.Parameters.AddWithValue("@CustomerId", hdfCustomerid.Value);
                    odCmd.Parameters.AddWithValue("@OwnerName", txtOwnerName.Text);
                    odCmd.Parameters.AddWithValue("@OwnerPhoneNo", txtOPhone.Text);
                    odCmd.Parameters.AddWithValue("@OwnerEmailId", txtOEmail.Text);
                    odCmd.Parameters.AddWithValue("@OwnerDateOfBirth", txtOBirthday.Text);
                    odCmd.Parameters.AddWithValue("@ManagerName", txtManagerName.Text);
                    odCmd.Parameters.AddWithValue("@ManagerPhoneNo", txtMPhone.Text);
                    odCmd.Parameters.AddWithValue("@ManagerEmailId", txtMEmail.Text);
                    odCmd.Parameters.AddWithValue("@ManagerDateOfBirth", txtMBirthday.Text);
                    odCmd.Parameters.AddWithValue("@DefaultDistributor", strDistributorId);
                    odCmd.Parameters.AddWithValue("@OutletClassificationId", ddlOutletClass.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@OutletTypeId", ddlOutletType.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@ContractStartDate", lblFromDt.Text);
                    odCmd.Parameters.AddWithValue("@ContractFinishDate", lblToDt.Text);
                    odCmd.Parameters.AddWithValue("@Remark", txtNoteBox.Text);
                    odCmd.Parameters.AddWithValue("@Landmark", txtLandmark.Text);
                    odCmd.Parameters.AddWithValue("@Pan", txtPan.Text);
                    odCmd.Parameters.AddWithValue("@RiskCategory", rbtlRiskCategory.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@ListedOnMenu", rbtlListedOnMenu.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@Ownership", rbtlOwnership.SelectedValue.ToString());
                    odCmd.Parameters.AddWithValue("@Sourcing", rbtlSourcing.SelectedValue.ToString());

                    odCmd.CommandTimeout = 30;
                    odCmd.ExecuteNonQuery();
                }

                // Reads the Id again so that a row just inserted supplies its Id for the attribute
                // rows.
                odCmd = new OdbcCommand("select Id from Outlets where CustomerId=?", con);
                odCmd.Parameters.AddWithValue("@CustomerId", hdfCustomerid.Value);
                odCmd.CommandTimeout = 30;
                objId = odCmd.ExecuteScalar();
                if (objId == null || objId is System.DBNull)
                    fkOutletId = "";
                else
                    fkOutletId = Convert.ToString(objId);

                // Deleting every attribute row before reinserting makes the stored set match
                // exactly the radio lists on the page.
                odCmd = new OdbcCommand("DELETE OutletsAttributeDetails where OutletId = '" + fkOutletId + "'", con);
                odCmd.CommandTimeout = 30;
                odCmd.ExecuteNonQuery();

                #region save func

                // Uses the ids stored by Page_Load. "3,7," splits into "3", "7" and "", and the
                // loop covers only the first two.
                string strValue = Session["strFacilityIds"].ToString();
                string[] values = strValue.Split(',');
                for (int x = 0; x < values.Length - 1; x++)
                {
                    RadioButtonList rb = (RadioButtonList)Panel1.FindControl("rbList_" + values[x].ToString());

                    string rbValue = rb.SelectedValue.ToString();

                    bool flag = false;
                    // Each list holds "true" or "false", stored as 1 or 0 in the Value column;
                    // setValues reads that column back with int.Parse.
                    flag = Boolean.Parse(rbValue);
                    if (flag == false)
                    {
                        odCmd = new OdbcCommand("INSERT INTO OutletsAttributeDetails VALUES(" + fkOutletId + "," + values[x].ToString() + ",0)", con);
                        odCmd.CommandTimeout = 30;
                        odCmd.ExecuteNonQuery();
                    }
                    else if (flag == true)
                    {
                        odCmd = new OdbcCommand("INSERT INTO OutletsAttributeDetails VALUES(" + fkOutletId + "," + values[x].ToString() + ",1)", con);
                        odCmd.CommandTimeout = 30;
                        odCmd.ExecuteNonQuery();
                    }
                }

                #endregion

                // Closed here on success; the finally block checks the state, so it does not close
                // twice.
                con.Close();
                lblSaveMsg.Text = "Record Saved Successfully";
                // After a successful save the whole form, including the customer code, is reset,
                // so the next edit needs a new lookup.
                ClearFields();
                txtCustomerCode.Text = "";
            }
            else
            {
                lblErrorMsg.Text = "Fill Data";
                lblSaveMsg.Text = "";
                ClearFields();
            }
        }
        catch (Exception ex6)
        {
            // Any database or parse error is only logged; no error message is set for the user.
            exp.WriteToLog("OutletAttributesDetails.aspx.cs :btnSave_Click() ", ex6.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    #endregion

    # region Clearing Fields
    /// <summary>
    /// Resets every input to its empty or default state and sets each attribute list to index 1
    /// ("No"). It reads Session["strFacilityIds"] and finds the lists in Panel1, so Page_Load must
    /// have run earlier in the request.
    /// </summary>
    public void ClearFields()
    {
        lblDisplayAddress.Text = "";
        lblDisplayCDOS.Text = "";
        lblDisplayEmail.Text = "";
        lblDisplayFax.Text = "";
        lblDisplayLicNo.Text = "";
        lblDisplayPhone.Text = "";

        txtManagerName.Text = "";
        txtMBirthday.Text = "";
        txtMEmail.Text = "";
        txtMPhone.Text = "";
        txtNoteBox.Text = "";
        txtOBirthday.Text = "";
        txtOEmail.Text = "";
        txtOPhone.Text = "";
        txtOwnerName.Text = "";
        txtLandmark.Text = "";
        txtPan.Text = "";
        rbtlRiskCategory.ClearSelection();
        rbtlListedOnMenu.ClearSelection();
        rbtlOwnership.ClearSelection();
        rbtlSourcing.ClearSelection();

        // Index 0 is each dropdown's placeholder, inserted in Page_Load.
        ddlDistributor.SelectedIndex = 0;
        ddlOutletClass.SelectedIndex = 0;
        ddlOutletType.SelectedIndex = 0;
        rbtlContacted.SelectedValue = "No";
        lblFromDt.Text = "";
        lblToDt.Text = "";

        string strValue = Session["strFacilityIds"].ToString();
        string[] values = strValue.Split(',');
        if (values.Length > 0)
        {
            // Stops before the last element, which is the empty string left after the trailing
            // comma.
            for (int x = 0; x < values.Length - 1; x++)
            {
                RadioButtonList rb = (RadioButtonList)Panel1.FindControl("rbList_" + values[x].ToString());
                rb.SelectedIndex = 1;
            }
        }
    }
    #endregion


    /// <summary>
    /// Accepts only digits and commas, and also accepts the empty string. "98,76" passes, while
    /// "98-76" or "+91" fail. On failure, callers append the field name to errorMessage.
    /// </summary>
    public bool IsNumericOptional(string value, out string errorMessage)
    {
        if (!System.Text.RegularExpressions.Regex.IsMatch(value, "^([0-9,]*)$"))
        {
            errorMessage = "Please enter numeric values";
            return false;
        }
        errorMessage = "";
        return true;

    }

    /// <summary>
    /// Shows the contract date labels for "Yes" and hides them for "No", the same rule setValues
    /// applies after loading.
    /// </summary>
    protected void rbtlContacted_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rbtlContacted.SelectedValue == "Yes")
        {
            lblContractFinish.Visible = true;
            lblContractStart.Visible = true;
            lblFromDt.Visible = true;
            lblToDt.Visible = true;
        }
        if (rbtlContacted.SelectedValue == "No")
        {
            lblContractFinish.Visible = false;
            lblContractStart.Visible = false;
            lblFromDt.Visible = false;
            lblToDt.Visible = false;
        }
    }
}
