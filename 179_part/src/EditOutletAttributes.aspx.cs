/*
 * Edits one outlet's owner and manager details, contract state and a Yes/No answer for each outlet
 * attribute, for the customer whose id is in hdfCustomerid. On every request Page_Load rebuilds a
 * table with one radio list per OutletAttributeMaster row and stores their ids in session; on
 * first load it also fills the distributor, classification and type dropdowns. btnCallMethod_Click
 * clears the form and calls setValues, which reads the customer, outlet and stored attribute rows
 * into the controls. btnSave_Click updates or inserts the Outlets row, then replaces that outlet's
 * attribute rows from the radio lists. All handlers share one ODBC connection, open it themselves
 * and close it in finally; exceptions are written to a log and swallowed.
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
using System.Web.UI.WebControls.DataVisualization;
using System.Web.UI.WebControls.DataVisualization.Charting;
using System.Data.SqlClient;
using AjaxControlToolkit;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Web.Script.Serialization;
public partial class OutletAttributesDetails : System.Web.UI.Page
{
  
    /// <summary>
    /// Supplies the FillCombo results bound as data sources for the three dropdowns.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Receives the location text and exception details in every catch block of this page.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Shared by every handler in the request; each opens it and closes it in finally, so a handler
    /// can open it again after an earlier one has run, as setValues does after Page_Load.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Set from Session["LoginId"] on each Page_Load.
    /// </summary>
    string strLoginId ="";
    /// <summary>
    /// Built in Page_Load as attribute ids each followed by a comma, e.g. "4,7,9,", then copied to
    /// session so ClearFields and btnSave_Click can find the dynamic radio lists.
    /// </summary>
    string strFacilityIds = "";
    /// <summary>
    /// Id of the Outlets row for the current customer, or empty when none exists; setValues and
    /// btnSave_Click reload it before they use it.
    /// </summary>
    string fkOutletId = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Opened before the first-load queries and the attribute table, which both read
            // through it.
            con.Open();
            strLoginId = (string)(Session["LoginId"]);
            if (!Page.IsPostBack)
            {
                string tmpAreaId = (string)new OdbcCommand("select AreaId from UserMaster where id='" + strLoginId + "'", con) { CommandTimeout = 30 }.ExecuteScalar();
                string strUserId = (string)Session["UserId"];
                // Distributors are limited to areas whose AreaParentId contains, as a LIKE '%id%'
                // match, any area id mapped to the session's UserId, and are sorted by name.
                ddlDistributor.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", " select DistributorId as Id, Distributor as Name from Pdistributor where AREAID in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strUserId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor");
                
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "id";
                ddlDistributor.DataBind();
                // The placeholder's text and value are both "Select Distributor"; btnSave_Click
                // compares against that value to store "0".
                ddlDistributor.Items.Insert(0, "Select Distributor");
                // replace(id,'0','') strips every zero character, so an id of '010' is offered as
                // '1'; setValues selects stored OutletClassificationId values against these
                // stripped values.
                ddlOutletClass.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Name, replace(id,'0','') as id FROM SUBGROUPMASTER WHERE GROUPID= 'OUTLETCLASS'");
                ddlOutletClass.DataTextField = "Name";
                ddlOutletClass.DataValueField = "id";
                ddlOutletClass.DataBind();
                // Placeholder value "0"; setValues maps a stored "0" or empty id back to this
                // item.
                ddlOutletClass.Items.Insert(0, new ListItem("Select Outlet Classification", "0"));
                // Same zero-stripping as the classification list; setValues matches stored
                // OutletTypeId values against it.
                ddlOutletType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Name, replace(id,'0','') as id FROM SUBGROUPMASTER WHERE GROUPID= 'OUTLETTYPE'");
                ddlOutletType.DataTextField = "Name";
                ddlOutletType.DataValueField = "id";
                ddlOutletType.DataBind();
                ddlOutletType.Items.Insert(0, new ListItem("Select Outlet Type", "0"));
                rbtlContacted.SelectedValue = "No";
            }
            // The attribute table is rebuilt on postbacks too, because dynamically added controls
            // must exist again in each request before their posted selections can be read by
            // setValues, btnSave_Click or ClearFields.
            HtmlTable table = new HtmlTable();
            table.EnableViewState = true;
            HtmlTableRow tr = new HtmlTableRow();

            HtmlTableCell cell;
            int i = 0;
            // Tab indexes for the radio lists start at 16 and rise by one per attribute.
            int tabindex = 16;

            OdbcCommand cmd = new OdbcCommand();
            long Check = 0;
            cmd.Connection = con;
            cmd.CommandText = "SELECT ID, Description FROM OutletAttributeMaster ";
            cmd.CommandTimeout = 30;
            OdbcDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                // Check is i mod 2, so a new row starts at every even attribute index and two
                // attributes share one row: attributes 0 and 1 go in the first row, 2 and 3 in the
                // second.
                Math.DivRem(i, 2, out Check);
                if (Check == 0)
                {
                    tr = new HtmlTableRow();

                }
                // Each attribute adds three cells to the current row: its description label, the
                // Yes/No list and a 5-pixel spacer label.
                for (int j = 0; j <= 2; j++)
                {
                    cell = new HtmlTableCell();
                    if (j == 0)
                    {
                        Label label = new Label();
                        label.Text = dr["Description"].ToString();
                        label.Width = Unit.Pixel(300);
                        label.CssClass = "tbllabel";
                        label.EnableViewState = true;
                        cell.Controls.Add(label);
                        tr.Cells.Add(cell);
                    }
                    else if (j == 1)
                    {
                        // Ids are appended in reader order with a trailing comma, so the list
                        // always ends in ",".
                        strFacilityIds = strFacilityIds + dr["ID"].ToString() + ",";
                        RadioButtonList rbList = new RadioButtonList();
                        // "rbList_" plus the attribute id is the key the other methods use with
                        // Panel1.FindControl to reach this list.
                        rbList.ID = "rbList_" + dr["ID"].ToString();
                        rbList.Items.Add(new ListItem("Yes", "true"));
                        rbList.Items.Add(new ListItem("No", "false"));
                        // A new list defaults to "false", which is the No item at index 1.
                        rbList.SelectedValue = "false";
                        rbList.RepeatDirection = RepeatDirection.Horizontal;
                        rbList.CssClass = "tbllabel";
                        rbList.Attributes.Add("runat", "server");
                        rbList.Attributes.Add("tabIndex", tabindex.ToString());
                        rbList.Attributes.Add("cssclass", "txtbox");
                        rbList.EnableViewState = true;
                        cell.Controls.Add(rbList);
                        tr.Cells.Add(cell);
                    }
                    else if (j == 2)
                    {
                        Label label = new Label();
                        label.Width = Unit.Pixel(5);
                        label.EnableViewState = true;
                        cell.Controls.Add(label);
                        tr.Cells.Add(cell);
                    }
                    table.Rows.Add(tr);
                    table.EnableViewState = true;
                }
                i++;
                tabindex++;
            }
            Panel1.Controls.Add(table);
            Panel1.EnableViewState = true;
            // Saved after the loop so the session holds every attribute id read in this request.
            Session["strFacilityIds"] = strFacilityIds;
        }
        catch (Exception ex)
        {
            // Any failure here is only logged; the page still renders with whatever controls were
            // added before it.
            exp.WriteToLog("OutletAttributesDetails.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // Closing here leaves the connection closed for the click handlers that run later in
            // the same request.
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

    /// <summary>
    /// Fills the form for the customer in hdfCustomerid through four lookups in turn: contact data,
    /// customer class, the OUTLETS row and the stored attribute values. It opens the connection
    /// itself, so the caller must leave it closed.
    /// </summary>
    public void setValues()
    {
        try
        {

            OdbcCommand cmd =new OdbcCommand();

            cmd.Connection = con;
            con.Open();
            cmd.CommandText = "SELECT DISTINCT USERMASTER.Telephone, USERMASTER.EmailId, PCustomer.LicenceNo, UserMaster.Address, USERMASTER.Fax, PCustomer.DefaultDistributorId FROM PCustomer INNER JOIN CUSTOMERDETAILS ON PCustomer.CustomerId = CUSTOMERDETAILS.CustomerId INNER JOIN USERMASTER ON PCustomer.UserId = USERMASTER.Id Where PCustomer.CustomerId = ?";
            // ODBC binds ? markers by position, so this one parameter binds the single CustomerId
            // marker; the next two queries reuse the command and bind it again.
            cmd.Parameters.AddWithValue("?", hdfCustomerid.Value);
            cmd.CommandTimeout = 30;
            OdbcDataReader dr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.Read())
            {
                if (dr["Telephone"] != DBNull.Value)
                {
                    lblDisplayPhone.Text = dr["Telephone"].ToString();
                }

                if (dr["EmailId"] != DBNull.Value)
                {
                    lblDisplayEmail.Text = dr["EmailId"].ToString();
                }
                if (dr["LicenceNo"] != DBNull.Value)
                {
                    lblDisplayLicNo.Text = dr["LicenceNo"].ToString();
                }
                if (dr["Address"] != DBNull.Value)
                {
                    lblDisplayAddress.Text = dr["Address"].ToString();
                }
                if (dr["Fax"] != DBNull.Value)
                {
                    lblDisplayFax.Text = dr["Fax"].ToString();
                }
                // The default distributor is selected only when it is present in the filtered
                // list, because setting SelectedValue to a value absent from the list throws.
                if (dr["DefaultDistributorId"] != DBNull.Value && ddlDistributor.Items.FindByValue(dr["DefaultDistributorId"].ToString()) != null)
                {
                    ddlDistributor.SelectedValue = dr["DefaultDistributorId"].ToString();
                }

            }
            // Each reader is closed before the command runs its next query on the same connection.
            dr.Close();
            cmd.CommandText = "SELECT CUSTOMERCLASS2 from PCustomer Where CustomerId = ?";
            cmd.CommandTimeout = 30;
            dr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After ExecuteReader";
            if (dr.Read())
            {
                if (dr["CUSTOMERCLASS2"] != DBNull.Value)
                {
                    lblDisplayCDOS.Text = dr["CUSTOMERCLASS2"].ToString();
                }

            }
            dr.Close();
            
            cmd.CommandText = "SELECT OwnerName, OwnerPhoneNo, OwnerEmailID, OwnerDateOfBirth, ManagerName, ManagerPhoneNo, ManagerEmailId, ManagerDateOfBirth, DefaultDistributor, OutletClassificationId, OutletTypeId, ContractStartDate, ContractFinishDate, Remark, Landmark, PAN, RiskCategory,ListedOnMenu, Ownership, Sourcing FROM OUTLETS where  CustomerId = ?";
            cmd.CommandTimeout = 30;
            dr = cmd.ExecuteReader();

            if (dr.Read())
            {

                if (dr["OwnerName"] != DBNull.Value)
                {
                    txtOwnerName.Text = dr["OwnerName"].ToString();
                }
                if (dr["OwnerPhoneNo"] != DBNull.Value)
                {
                    txtOPhone.Text = dr["OwnerPhoneNo"].ToString();
                }
                if (dr["OwnerEmailID"] != DBNull.Value)
                {
                    txtOEmail.Text = dr["OwnerEmailID"].ToString();
                }
                if (dr["OwnerDateOfBirth"] != DBNull.Value)
                {
                    // Dates are converted through their text form and shown as dd-MMM-yyyy, e.g.
                    // "05-Mar-1980".
                    DateTime dob = Convert.ToDateTime(dr["OwnerDateOfBirth"].ToString());
                    txtOBirthday.Text = dob.ToString("dd-MMM-yyyy");
                }
                if (dr["ManagerName"] != DBNull.Value)
                {
                    txtManagerName.Text = dr["ManagerName"].ToString();
                }
                if (dr["ManagerPhoneNo"] != DBNull.Value)
                {
                    txtMPhone.Text = dr["ManagerPhoneNo"].ToString();
                }
                if (dr["ManagerEmailId"] != DBNull.Value)
                {
                    txtMEmail.Text = dr["ManagerEmailId"].ToString();
                }
                if (dr["ManagerDateOfBirth"] != DBNull.Value)
                {
                    DateTime dob = Convert.ToDateTime(dr["ManagerDateOfBirth"].ToString());
                    txtMBirthday.Text = dob.ToString("dd-MMM-yyyy");
                }
                // A distributor stored on the OUTLETS row replaces the one chosen from PCustomer
                // above; "0" or empty selects the placeholder.
                if (dr["DefaultDistributor"] != DBNull.Value)
                {
                    if (dr["DefaultDistributor"].ToString() == "0" || dr["DefaultDistributor"].ToString() == "")
                    {
                        ddlDistributor.SelectedIndex = 0;
                    }
                    else
                    {
                        ddlDistributor.SelectedValue = dr["DefaultDistributor"].ToString();
                    }
                }
                if (dr["OutletClassificationId"] != DBNull.Value)
                {
                    if (dr["OutletClassificationId"].ToString() == "0" || dr["OutletClassificationId"].ToString() == "")
                    {
                        ddlOutletClass.SelectedIndex = 0;
                    }
                    else
                    {
                        ddlOutletClass.SelectedValue = dr["OutletClassificationId"].ToString();
                    }
                }
                if (dr["OutletTypeId"] != DBNull.Value)
                {
                    if (dr["OutletTypeId"].ToString() == "0" || dr["OutletTypeId"].ToString() == "")
                    {
                        ddlOutletType.SelectedIndex = 0;
                    }
                    else
                    {
                        ddlOutletType.SelectedValue = dr["OutletTypeId"].ToString();

                    }
                }
                // Reset to No first, so an outlet whose contract dates are both null shows No.
                rbtlContacted.SelectedValue = "No";
                if (dr["ContractStartDate"] != DBNull.Value)
                {
                    DateTime dt = Convert.ToDateTime(dr["ContractStartDate"].ToString());
                    // 01-Jan-1900 marks an absent date: it keeps No and hides the start label,
                    // while any other date selects Yes and shows it.
                    if (dt.ToString("dd-MMM-yyyy") == "01-Jan-1900")
                    {
                        rbtlContacted.SelectedValue = "No";
                        lblFromDt.Text = dt.ToString("dd-MMM-yyyy");
                        lblFromDt.Visible = false;
                        lblContractStart.Visible = false;

                    }
                    else
                    {
                        rbtlContacted.SelectedValue = "Yes";
                        lblFromDt.Text = dt.ToString("dd-MMM-yyyy");
                        lblFromDt.Visible = true;
                        lblContractStart.Visible = true;

                    }

                }
                // The finish date is checked after the start date, so it sets the final answer: a
                // real start date with a 1900 finish date ends as No.
                if (dr["ContractFinishDate"] != DBNull.Value)
                {
                    DateTime dt = Convert.ToDateTime(dr["ContractFinishDate"].ToString());
                    if (dt.ToString("dd-MMM-yyyy") == "01-Jan-1900")
                    {
                        lblToDt.Text = dt.ToString("dd-MMM-yyyy");
                        rbtlContacted.SelectedValue = "No";
                        lblToDt.Visible = false;
                        lblContractFinish.Visible = false;

                    }
                    else
                    {
                        lblToDt.Text = dt.ToString("dd-MMM-yyyy");
                        rbtlContacted.SelectedValue = "Yes";
                        lblToDt.Visible = true;
                        lblContractFinish.Visible = true;
                    }

                }
                if (dr["Remark"] != DBNull.Value)
                {
                    txtNoteBox.Text = dr["Remark"].ToString();
                }
                if (dr["Landmark"] != DBNull.Value)
                {
                    txtLandmark.Text = dr["Landmark"].ToString();
                }
                if (dr["PAN"] != DBNull.Value)
                {
                    txtPan.Text = dr["PAN"].ToString();
                }

                // The four radio lists take the stored text directly as their selected value.
                if (dr["RiskCategory"] != DBNull.Value)
                {
                    rbtlRiskCategory.SelectedValue = dr["RiskCategory"].ToString();
                }
                
                if (dr["ListedOnMenu"] != DBNull.Value)
                {
                    rbtlListedOnMenu.SelectedValue = dr["ListedOnMenu"].ToString();
                }

                if (dr["Ownership"] != DBNull.Value)
                {
                    rbtlOwnership.SelectedValue = dr["Ownership"].ToString();
                }

                if (dr["Sourcing"] != DBNull.Value)
                {
                    rbtlSourcing.SelectedValue = dr["Sourcing"].ToString();
                }
            }
            dr.Close();
                // Looks up the outlet id through a fresh command so only the customer id is bound.
                cmd = new OdbcCommand("select Id from Outlets where CustomerId=?", con);
                cmd.Parameters.AddWithValue("?", hdfCustomerid.Value);
                cmd.CommandTimeout = 30;
                object obj = cmd.ExecuteScalar();
                if (obj == null || obj is DBNull)
                {
                    fkOutletId = "";
                }
                else
                {
                    fkOutletId = Convert.ToString(obj);
                }
                if (fkOutletId != "")
                {
                    cmd.Parameters.Clear();
                    // Each stored AttributeId names the rbList_ control that Page_Load built for
                    // it.
                    cmd.CommandText = "SELECT DISTINCT AttributeId AS ID, Value FROM OutletsAttributeDetails where  OutletId = " + fkOutletId;
                    cmd.CommandTimeout = 30;
                    dr = cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        RadioButtonList rbList = (RadioButtonList)(Panel1.FindControl("rbList_" + dr["ID"].ToString()));
                        // A stored 0 selects index 1 (No); any other integer selects index 0
                        // (Yes).
                        if (int.Parse(dr["Value"].ToString()) == 0)
                        {
                            rbList.SelectedIndex = 1;
                        }
                        else
                        {
                            rbList.SelectedIndex = 0;
                        }
                    }
                }
                // Label visibility is set again from the final answer, using the same rule as
                // rbtlContacted_SelectedIndexChanged.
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
            catch (Exception er)
            {
                exp.WriteToLog("OutletAttributesDetails.aspx.cs :setValue() ", er.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
    }
    /// <summary>
    /// Clears every field before loading, so values from a previous customer do not remain where
    /// the new record has nulls.
    /// </summary>
    protected void btnCallMethod_Click(object sender, EventArgs e)
	{
		ClearFields();
		setValues();
        lblSaveMsg.Text = "";
	
	}
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            string errorMessage = "";
            string groupIDCode = "";
            lblErrorMsg.Text = "";
            con.Open();
            
            // An empty fkOutletId after this lookup means the customer has no Outlets row yet, and
            // it decides between UPDATE and INSERT below.
            OdbcCommand cmd = new OdbcCommand("select Id from Outlets where CustomerId=?", con);
            cmd.Parameters.AddWithValue("?", hdfCustomerid.Value);
            object obj = cmd.ExecuteScalar();
            if (obj == null || obj is DBNull)
            {
                fkOutletId = "";
            }
            else
            {
                fkOutletId = Convert.ToString(obj);
            }
            
               
                cmd = new OdbcCommand("select OutletId from OutletsAttributeDetails where OutletId='" + fkOutletId + "'", con);
                cmd.CommandTimeout = 30;
                obj = cmd.ExecuteScalar();
                if (obj != null && !(obj is DBNull))
                {
                    string Outletid = Convert.ToString(obj);
                }
				
				
					// The placeholder is stored as "0" rather than its text.
					if (ddlDistributor.SelectedValue == "Select Distributor")
					{
						groupIDCode = "0";
					}
					else
					{
						groupIDCode = ddlDistributor.SelectedValue.ToString();
					}
				
				// Empty phones are allowed; others may hold only digits and commas, so "98,76"
				// passes and "98-76" shows "Please enter numeric values in Owner Phone" and stops
				// the save.
				if (txtOPhone.Text != "" && !IsNumericOptional(txtOPhone.Text, out errorMessage))
				{
					lblErrorMsg.Text = errorMessage + " in Owner Phone";
					return;
				}
				if (txtMPhone.Text != "" && !IsNumericOptional(txtMPhone.Text, out errorMessage))
				{
					lblErrorMsg.Text = errorMessage + " in Manager Phone";
					return;

				}
                                
				// Without a customer code nothing is written; the form is cleared and "Fill Data"
				// is shown.
				if (txtCustomerCode.Text != "")
				{
					if (fkOutletId != "")
					{
						// The 21 parameters are added in the order of the ? markers, the last
						// binding CustomerId; birthdays and contract dates are passed as their
						// displayed text, such as "05-Mar-1980".
						cmd = new OdbcCommand("UPDATE Outlets SET OWNERNAME = ?, OWNERPHONENO = ?, OWNEREMAILID = ?, OwnerDateOfBirth = ?, MANAGERNAME= ?, MANAGERPHONENO=?, MANAGEREMAILID=?, ManagerDateOfBirth=?, DEFAULTDISTRIBUTOR=?, OutletClassificationId=?, OutletTypeId=?, ContractStartDate=?, ContractFinishDate=?, REMARK=?,Landmark=?,Pan=?,RiskCategory=? ,ListedOnMenu=?,Ownership=?,Sourcing=? where CustomerId=?", con);
						cmd.Parameters.AddWithValue("?", txtOwnerName.Text);
						cmd.Parameters.AddWithValue("?", txtOPhone.Text);
						cmd.Parameters.AddWithValue("?", txtOEmail.Text);
						cmd.Parameters.AddWithValue("?", txtOBirthday.Text);
						cmd.Parameters.AddWithValue("?", txtManagerName.Text);
						cmd.Parameters.AddWithValue("?", txtMPhone.Text);
						cmd.Parameters.AddWithValue("?", txtMEmail.Text);
						cmd.Parameters.AddWithValue("?", txtMBirthday.Text);
						cmd.Parameters.AddWithValue("?", groupIDCode);
						cmd.Parameters.AddWithValue("?", ddlOutletClass.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", ddlOutletType.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", lblFromDt.Text);
						cmd.Parameters.AddWithValue("?", lblToDt.Text);
						cmd.Parameters.AddWithValue("?", txtNoteBox.Text);
						cmd.Parameters.AddWithValue("?", txtLandmark.Text);
						cmd.Parameters.AddWithValue("?", txtPan.Text);
						cmd.Parameters.AddWithValue("?", rbtlRiskCategory.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", rbtlListedOnMenu.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", rbtlOwnership.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", rbtlSourcing.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", hdfCustomerid.Value);
                        cmd.CommandTimeout = 30;
						cmd.ExecuteNonQuery();
					}
					else
					{
						// The INSERT depends on the Outlets column order: 16 bound values, then
						// the literals 0, NULL, 0, 0, then 5 more bound values, matching the 21
						// parameters added below.
						cmd = new OdbcCommand("INSERT INTO Outlets VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?, 0, NULL, 0, 0,?,?,?,?,?)", con);
						cmd.Parameters.AddWithValue("?", hdfCustomerid.Value);
						cmd.Parameters.AddWithValue("?", txtOwnerName.Text);
						cmd.Parameters.AddWithValue("?", txtOPhone.Text);
						cmd.Parameters.AddWithValue("?", txtOEmail.Text);
						cmd.Parameters.AddWithValue("?", txtOBirthday.Text);
						cmd.Parameters.AddWithValue("?", txtManagerName.Text);
						cmd.Parameters.AddWithValue("?", txtMPhone.Text);
						cmd.Parameters.AddWithValue("?", txtMEmail.Text);
						cmd.Parameters.AddWithValue("?", txtMBirthday.Text);
						cmd.Parameters.AddWithValue("?", groupIDCode);
						cmd.Parameters.AddWithValue("?", ddlOutletClass.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", ddlOutletType.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", lblFromDt.Text);
						cmd.Parameters.AddWithValue("?", lblToDt.Text);
						cmd.Parameters.AddWithValue("?", txtNoteBox.Text);
						cmd.Parameters.AddWithValue("?", txtLandmark.Text);
						cmd.Parameters.AddWithValue("?", txtPan.Text);
						cmd.Parameters.AddWithValue("?", rbtlRiskCategory.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", rbtlListedOnMenu.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", rbtlOwnership.SelectedValue.ToString());
						cmd.Parameters.AddWithValue("?", rbtlSourcing.SelectedValue.ToString());
                        cmd.CommandTimeout = 30;
						cmd.ExecuteNonQuery();
					}
					// Read again so a newly inserted outlet's id is available for the attribute
					// rows.
					cmd = new OdbcCommand("select Id from Outlets where CustomerId=?", con);
					cmd.Parameters.AddWithValue("?", hdfCustomerid.Value);
                    cmd.CommandTimeout = 30;
					obj = cmd.ExecuteScalar();
					if (obj == null || obj is DBNull)
					{
						fkOutletId = "";
					}
					else
					{
						fkOutletId = Convert.ToString(obj);
					}
					// All attribute rows for the outlet are deleted first, so after the loop it
					// holds one row per attribute in the current session list.
					cmd = new OdbcCommand("DELETE OutletsAttributeDetails where OutletId = '" + fkOutletId + "'", con);
                    cmd.CommandTimeout = 30;
					cmd.ExecuteNonQuery();
					// The loop stops before the last element because the trailing comma yields an
					// empty one: "4,7," splits to "4", "7" and "", giving two iterations.
					string[] strSplitFacilityIds = Session["strFacilityIds"].ToString().Split(Convert.ToChar(","));
					for (int i = 0; i < strSplitFacilityIds.Length - 1; i++)
					{
						RadioButtonList rbList = (RadioButtonList)(Panel1.FindControl("rbList_" + strSplitFacilityIds[i].ToString()));
						string rbName = rbList.ID;
						string str = rbList.SelectedValue.ToString();
						bool Value = false;
						// The list values are "true" or "false" as set in Page_Load, stored here
						// as 1 or 0.
						Value = bool.Parse(str);
						if (Value == false)
						{
                            cmd = new OdbcCommand("INSERT INTO OutletsAttributeDetails VALUES(" + fkOutletId + "," + strSplitFacilityIds[i].ToString() + ",0)", con);
                            cmd.CommandTimeout = 30;
							cmd.ExecuteNonQuery();
						}
						else if (Value == true)
						{
                            cmd = new OdbcCommand("INSERT INTO OutletsAttributeDetails VALUES(" + fkOutletId + "," + strSplitFacilityIds[i].ToString() + ",1)", con);
                            cmd.CommandTimeout = 30;
							cmd.ExecuteNonQuery();
						}
					}
					// Closed before the form is cleared; finally checks the state, so it does not
					// close it twice.
					con.Close();
					lblSaveMsg.Text = "Record Saved Successfully";
					ClearFields();
					// The customer code is cleared as well, so saving again without a new code
					// shows "Fill Data".
					txtCustomerCode.Text = "";
				}
				else
				{
					lblErrorMsg.Text = "Fill Data";
					lblSaveMsg.Text = "";
					ClearFields();
				}
            
        }
        catch (Exception er)
        {
			 exp.WriteToLog("OutletAttributesDetails.aspx.cs :btnSave_Click() ", er.ToString());
        }
		 finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Resets every input to its default, including each attribute list to No; it reads
    /// Session["strFacilityIds"], which Page_Load has already set in the same request.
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
		
		ddlDistributor.SelectedIndex = 0;
		ddlOutletClass.SelectedIndex = 0;
		ddlOutletType.SelectedIndex = 0;
		rbtlContacted.SelectedValue = "No";
		lblFromDt.Text = "";
		lblToDt.Text = "";
        // Split always returns at least one element, and the loop skips the empty element left by
        // the trailing comma.
        string[] strSplitFacilityIds = Session["strFacilityIds"].ToString().Split(Convert.ToChar(","));
        if (strSplitFacilityIds.Length > 0)
        {
            for (int i = 0; i < strSplitFacilityIds.Length - 1; i++)
            {
                RadioButtonList rbList = (RadioButtonList)(Panel1.FindControl("rbList_" + strSplitFacilityIds[i].ToString()));
                rbList.SelectedIndex = 1;
            }
        }
    }

    /// <summary>
    /// Accepts any string made only of digits and commas, including the empty string; on failure it
    /// returns false with a message that callers extend with the field name.
    /// </summary>
    public bool IsNumericOptional(string value, out string errorMessage)
    {
        bool result = Regex.IsMatch(value, "^([0-9,]*)$");
        if (result == false)
        {
            errorMessage = "Please enter numeric values";
            return false;
        }
        errorMessage = "";
        return true;
    }

    /// <summary>
    /// Shows the contract labels for Yes and hides them for No; any other value leaves their
    /// visibility as it was.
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
