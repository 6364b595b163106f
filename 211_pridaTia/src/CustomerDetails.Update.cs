/*
 * Loads, prefills and saves one customer record on an ASP.NET Web Forms page through ODBC.
 * fillCombo binds the lookup dropdowns and their required-field validators. AutoFill and
 * AutoFillForm copy values from a new-party row or an MDM customer row into the form's text boxes.
 * btnUpdate_Click checks the ERP code and duplicate details, then calls UpdateMaster and writes
 * audit entries. Session keys ErrorLocation and ErrorPosition record which step was started, and
 * Session["valuesBeforeOperation"] holds a snapshot that the save and cancel handlers clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;
using System.Data.Odbc;
using System.Xml;
using System.Configuration;

namespace pridaTia
{
    public partial class CustomerDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Prefills name, phone, address and contact from the SelrarenNewParty row whose partyid is
        /// in the request. Fields stay unchanged when the row is missing or a value is empty. Only
        /// the first matching row is used.
        /// </summary>
        private void AutoFill()
        {
            string query = String.Empty;
            // Records the method and step in the session before any database work, so a failure
            // during the open or the fill leaves these values naming this point.
            Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, AutoFill()";
            Session["ErrorPosition"] = "Before ExecuteSQL";
            DataSet ds = new DataSet();
            OdbcConnection sqlCon = new OdbcConnection(strConn);
            sqlCon.Open();
            // Under ODBC the ? placeholder is positional, so the single parameter added below
            // binds to it whatever its name. Of the columns selected, only the four text columns
            // are read here.
            query = "select Id,partyid,outletName,contactNumber,ownersName,outletAddress, format(userid,'000000000000000') as userid,targetId from SelrarenNewParty where partyid = ?";
            OdbcCommand sqlCmd = new OdbcCommand(query, sqlCon);
            // A CommandTimeout of zero lets the query wait without limit.
            sqlCmd.CommandTimeout = 0;
            // The Request indexer looks the key up across query string, form, cookies and server
            // variables, so partyid may arrive by any of them.
            sqlCmd.Parameters.Add(new OdbcParameter("partyid", OdbcType.VarChar)).Value = Request["partyid"];
            OdbcDataAdapter sqlAdp = new OdbcDataAdapter();
            sqlAdp.SelectCommand = sqlCmd;
            sqlAdp.Fill(ds);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                var mdmTable = ds.Tables[0];
                // Each Columns.Contains check lets a column absent from the result be skipped
                // instead of throwing. An empty or DBNull value converts to an empty string and so
                // keeps the box's current text.
                if (mdmTable.Columns.Contains("outletName") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["outletName"])))
                {
                    txtName.Text = Convert.ToString(mdmTable.Rows[0]["outletName"]);
                }
                if (mdmTable.Columns.Contains("contactNumber") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["contactNumber"])))
                {
                    txtPhone.Text = Convert.ToString(mdmTable.Rows[0]["contactNumber"]);
                }
                if (mdmTable.Columns.Contains("outletAddress") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["outletAddress"])))
                {
                    txtAddress.Text = Convert.ToString(mdmTable.Rows[0]["outletAddress"]);
                }
                if (mdmTable.Columns.Contains("ownersName") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["ownersName"])))
                {
                    txtContactPerson.Text = Convert.ToString(mdmTable.Rows[0]["ownersName"]);
                }

            }

        }
        /// <summary>
        /// Prefills the form from the dbo.MDMCustomer row whose ID is the MDMID query-string value.
        /// dbo.MDMColumnMapping is used to rename MDM columns to the names checked below (FIRMNAME,
        /// Address, PIN and so on). Any exception is logged and ends the prefill, keeping the
        /// fields already set.
        /// </summary>
        private void AutoFillForm()
        {
            try
            {

                string query = String.Empty;
                Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, AutoFillForm()";
                Session["ErrorPosition"] = "Before ExecuteSQL";
                DataSet ds = new DataSet();
                // Only CUSTOMER mappings with both names non-empty are returned, so every row
                // yields a usable "source as target" pair.
                query = "select MasterColName,MDMColumnName,CTYPE from dbo.MDMColumnMapping where CTYPE='CUSTOMER' and isnull(MasterColName,'')!='' and isnull(MDMColumnName,'')!=''";
                ds = cmGen.ExecuteSQL(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], query);

                // Builds the select list from the mapping rows. For example, rows (FIRM_NM,
                // FIRMNAME) and (ADDR, Address) give "FIRM_NM as FIRMNAME,ADDR as Address".
                var coulmns = "";
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        coulmns += Convert.ToString(ds.Tables[0].Rows[i]["MDMColumnName"]) + " as " + Convert.ToString(ds.Tables[0].Rows[i]["MasterColName"]);
                        // A comma goes only between items, never after the last one, and only when
                        // the row's three mapping values are non-empty.
                        if (i < ds.Tables[0].Rows.Count - 1)
                        {
                            if (!String.IsNullOrEmpty(Convert.ToString(ds.Tables[0].Rows[i]["MasterColName"])) && !String.IsNullOrEmpty(Convert.ToString(ds.Tables[0].Rows[i]["MDMColumnName"])) && !String.IsNullOrEmpty(Convert.ToString(ds.Tables[0].Rows[i]["CTYPE"])))
                                coulmns += ",";
                        }

                    }
                    if (!String.IsNullOrEmpty(coulmns))
                    {
                        // Single quotes in MDMID are doubled before the value is embedded. A
                        // missing MDMID becomes ID=''. The mapping came from the ConnectionString
                        // database, while this row is read through strConn.
                        query = string.Format("select ID,{0} from dbo.MDMCustomer where ID='{1}'", coulmns, (Request.QueryString["MDMID"] ?? "").Replace("'", "''"));
                        ds = cmGen.ExecuteSQL(strConn, query);
                    }
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        var mdmTable = ds.Tables[0];
                        if (mdmTable.Columns.Contains("FIRMNAME") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["FIRMNAME"])))
                        {
                            txtName.Text = Convert.ToString(mdmTable.Rows[0]["FIRMNAME"]);
                        }
                        if (mdmTable.Columns.Contains("Address") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["Address"])))
                        {
                            txtAddress.Text = Convert.ToString(mdmTable.Rows[0]["Address"]);
                        }
                        if (mdmTable.Columns.Contains("PIN") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["PIN"])))
                        {
                            txtPin.Text = Convert.ToString(mdmTable.Rows[0]["PIN"]);
                        }
                        if (mdmTable.Columns.Contains("ContactPerson") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["ContactPerson"])))
                        {
                            txtContactPerson.Text = Convert.ToString(mdmTable.Rows[0]["ContactPerson"]);
                        }
                        if (mdmTable.Columns.Contains("CustomerClass2") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["CustomerClass2"])))
                        {
                            // FindByText returns null when no item has this exact text. Setting
                            // Selected then throws, and the catch ends the method, so Fax,
                            // TelePhone, EmailId and IsActive are not applied.
                            ddlCustClass2.Items.FindByText(Convert.ToString(mdmTable.Rows[0]["CustomerClass2"])).Selected = true;
                        }

                        if (mdmTable.Columns.Contains("Fax") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["Fax"])))
                        {
                            txtFax.Text = Convert.ToString(mdmTable.Rows[0]["Fax"]);
                        }
                        if (mdmTable.Columns.Contains("TelePhone") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["TelePhone"])))
                        {
                            txtPhone.Text = Convert.ToString(mdmTable.Rows[0]["TelePhone"]);
                        }
                        if (mdmTable.Columns.Contains("EmailId") && !String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["EmailId"])))
                        {
                            txtEmail.Text = Convert.ToString(mdmTable.Rows[0]["EmailId"]);
                        }
                        // Only when the mapping exposes an IsActive column is the checkbox touched
                        // at all.
                        if (mdmTable.Columns.Contains("IsActive"))
                        {
                            // The comparison is exact and case-sensitive: only "Inactive" clears
                            // the box. Any other value, including "inactive" or an empty value,
                            // checks it.
                            if (!String.IsNullOrEmpty(Convert.ToString(mdmTable.Rows[0]["IsActive"])) && Convert.ToString(mdmTable.Rows[0]["IsActive"]).Equals("Inactive"))
                            {
                                chkActive.Checked = false;
                            }
                            else
                                chkActive.Checked = true;
                        }
                    }

                }

            }
            catch (Exception e)
            {
                // The exception is written to the log and swallowed, so the page still renders
                // with whatever was filled before the failure.
                exp.WriteToLog("AutoFillForm ASPX.CS Class, Page_load Event", e.ToString());
            }
        }

        /// <summary>
        /// Adds an XmlNode node and it's children to list box. </summary>
        /// <param name="xnod">represents a single node in the XML document</param>
        /// <param name="intLevel">int value for level of the node</param>
        private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
        {
            // Element nodes have a null Value, so only text-bearing nodes such as text, CDATA and
            // comments add entries. For <a><b>x</b>y</a> the list gets "x" then "y".
            if (xnod.Value != null)
                lbNodes.Items.Add(xnod.Value);
            //are we dealing with an element node
            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                //do we have any enclosed child XML nodes, if so display
                if (xnod.HasChildNodes)
                {
                    System.Xml.XmlNode nodChild;
                    // Children are visited first-to-last through NextSibling, giving a
                    // depth-first, document-order walk. Non-element nodes are never descended
                    // into.
                    for (nodChild = xnod.FirstChild; !(nodChild == null); nodChild = nodChild.NextSibling)
                    {
                        // The level passed down is one more than the parent's, so it counts
                        // nesting depth from the first call.
                        AddWithChildren(nodChild, intLevel + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Wires the control and Load handlers before the base Init processing, so they are in
        /// place before the Load event and postback events fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ddlBranch.SelectedIndexChanged += new System.EventHandler(this.ddlBranch_SelectedIndexChanged);
            this.ddlCustClass.SelectedIndexChanged += new System.EventHandler(this.ddlCustClass_SelectedIndexChanged);
            this.ddlCustGrp.SelectedIndexChanged += new System.EventHandler(this.ddlCustGrp_SelectedIndexChanged);
            this.ddlLicType.SelectedIndexChanged += new System.EventHandler(this.ddlLicType_SelectedIndexChanged);
            this.ddlOctroiZone.SelectedIndexChanged += new System.EventHandler(this.ddlOctroiZone_SelectedIndexChanged);
            this.ddlSegment.SelectedIndexChanged += new System.EventHandler(this.ddlSegment_SelectedIndexChanged);
            this.ddlSubSegment.SelectedIndexChanged += new System.EventHandler(this.ddlSubSegment_SelectedIndexChanged);
            this.btnFormName.Click += new System.EventHandler(this.btnFormName_Click);
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Binds every lookup dropdown and sets up the required-field validators for the six that
        /// have one. Each step updates Session["ErrorPosition"] first, so the last value written
        /// names the step that was reached. Only OdbcException is caught here.
        /// </summary>
        private void fillCombo()
        {

            Session["ErrorLocation"] = "CustomerDetails ASPX.CS Class, FillCombo Function";
            Session["ErrorPosition"] = "Before FillDropDown For Octroi Zone";
            try
            {
                // Opens the shared page connection, then closes it and replaces it with a new one
                // on ConnectionString. From here on, con refers to that new connection, which the
                // finally block closes.
                con.Open();
                String sqlSelect = "select AreaId from UserMaster where id= ?";
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                con.Open();
                OdbcCommand cmd = new OdbcCommand(sqlSelect, con);
                cmd.CommandTimeout = 0;
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                // Runs the AreaId lookup for the login id; the cast expects the scalar to be a
                // string.
                string sQuery = (string)cmd.ExecuteScalar();

                // Each list unions the values already used in pcustomer with the SUBGROUPMASTER
                // entries of the matching group that pcustomer does not yet use, sorted by name.
                ddlOctroiZone.DataSource = cmGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select distinct OctroiZone as Name,OctroiZoneId as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct OctroiZoneId from pcustomer where OctroiZoneId is not null) and groupid='OCTROIZONE' ORDER BY NAME");
                ddlOctroiZone.DataTextField = "Name";
                ddlOctroiZone.DataValueField = "id";
                ddlOctroiZone.DataBind();
                // The prompt drops the label's last two characters. A label of "Octroi Zone :"
                // gives "Select Octroi Zone". A label shorter than two characters makes Substring
                // throw, which this catch does not handle.
                ddlOctroiZone.Items.Insert(0, "Select " + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2));
                // The prompt item's value equals its text, so setting InitialValue to the same
                // string makes the validator fail while the prompt is still selected.
                rfvOctroiZone.InitialValue = "Select " + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2);
                rfvOctroiZone.ErrorMessage = "Select " + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2);

                Session["ErrorPosition"] = "Before FillDropDown For Branch";

                // Limits branches to pcustomer rows in areas whose AreaParentId contains, as a
                // substring, an area mapped to the user. The user id binds to the single ?
                // placeholder.
                String s = "select distinct Branch as Name,BranchId as id from pcustomer where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a where AreaParentId like ('%' + a.UserAreaId +'%')) union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct branchid from pcustomer  where branchid is not null) and groupid='branch' ORDER BY NAME";
                OdbcCommand sqlDet = new OdbcCommand(s, con);
                sqlDet.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                DataSet ds = new DataSet();

                sqlDet.Connection = con;
                sqlDet.CommandText = s;
                sqlDet.CommandTimeout = 0;
                OdbcDataAdapter da = new OdbcDataAdapter();
                da.SelectCommand = sqlDet;
                // Filled through the replaced con directly, unlike the other lists, which go
                // through cmGen.
                da.Fill(ds);

                ddlBranch.DataSource = ds;
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "id";
                ddlBranch.DataBind();
                ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
                rfvBranch.InitialValue = "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2);
                rfvBranch.ErrorMessage = "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2);

                Session["ErrorPosition"] = "Before FillDropDown For Class";

                ddlCustClass.DataSource = cmGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select distinct CustomerClass as Name,CustomerClassId as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct CustomerClassId from pcustomer  where CustomerClassId is not null) and groupid='CUSTOMERCLASS' ORDER BY NAME"); ;
                ddlCustClass.DataTextField = "Name";
                ddlCustClass.DataValueField = "id";
                ddlCustClass.DataBind();
                ddlCustClass.Items.Insert(0, "Select " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2));
                rfvCustClass.InitialValue = "Select " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2);
                rfvCustClass.ErrorMessage = "Select " + lblCustClass.Text.Substring(0, lblCustClass.Text.Length - 2);

                Session["ErrorPosition"] = "Before FillDropDown For CustomerClass2";

                ddlCustClass2.DataSource = cmGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select distinct CustomerClass2 as Name,CustomerClass2Id as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct CustomerClass2Id from pcustomer where CustomerClass2Id is not null) and groupid='CUSTOMERCLASS2' ORDER BY NAME");
                ddlCustClass2.DataTextField = "Name";
                ddlCustClass2.DataValueField = "id";
                ddlCustClass2.DataBind();
                ddlCustClass2.Items.Insert(0, "Select " + lblCustClass2.Text.Substring(0, lblCustClass2.Text.Length - 2));
                rfvCustClass2.InitialValue = "Select " + lblCustClass2.Text.Substring(0, lblCustClass2.Text.Length - 2);
                rfvCustClass2.ErrorMessage = "Select " + lblCustClass2.Text.Substring(0, lblCustClass2.Text.Length - 2);

                Session["ErrorPosition"] = "Before FillDropDown For Group";

                ddlCustGrp.DataSource = cmGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select distinct CustomerGroup as Name,customergroupid as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct customergroupid from pcustomer  where customergroupid is not null) and groupid='CUSTOMERGROUP' ORDER BY NAME"); ;
                ddlCustGrp.DataTextField = "Name";
                ddlCustGrp.DataValueField = "id";
                ddlCustGrp.DataBind();
                ddlCustGrp.Items.Insert(0, "Select " + lblCustGrp.Text.Substring(0, lblCustGrp.Text.Length - 2));
                rfvCustGroup.InitialValue = "Select " + lblCustGrp.Text.Substring(0, lblCustGrp.Text.Length - 2);
                rfvCustGroup.ErrorMessage = "Select " + lblCustGrp.Text.Substring(0, lblCustGrp.Text.Length - 2);

                Session["ErrorPosition"] = "Before FillDropDown For Lic Type";

                ddlLicType.DataSource = cmGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select distinct licencetype as Name,licencetypeid as id from pcustomer union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct licencetypeid from pcustomer   where licencetypeid is not null) and groupid='LICENCETYPE' ORDER BY NAME");
                ddlLicType.DataTextField = "Name";
                ddlLicType.DataValueField = "id";
                ddlLicType.DataBind();
                ddlLicType.Items.Insert(0, "Select " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2));
                Session["ErrorPosition"] = "After FillDropDown For Lic Type";
                rfvLicType.InitialValue = "Select " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2);
                rfvLicType.ErrorMessage = "Select " + lblLicType.Text.Substring(0, lblLicType.Text.Length - 2);

                Session["ErrorPosition"] = "Before FillDropDown For Segment";

                // Segment and sub-segment also drop rows with a null id from the used-value half
                // of the union, so no item without a value is bound.
                ddlSegment.DataSource = cmGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select distinct CustomerSegment as Name,CustomerSegmentId as id from pcustomer where CUSTOMERSEGMENTID is not null union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct CustomerSegmentId from pcustomer where CUSTOMERSEGMENTID is not null) and groupid='CUSTOMERSEGMENT'  ORDER BY NAME");
                ddlSegment.DataTextField = "Name";
                ddlSegment.DataValueField = "id";
                ddlSegment.DataBind();
                ddlSegment.Items.Insert(0, "Select " + lblSegment.Text.Substring(0, lblSegment.Text.Length - 2));
                rfvSegment.InitialValue = "Select " + lblSegment.Text.Substring(0, lblSegment.Text.Length - 2);
                rfvSegment.ErrorMessage = "Select " + lblSegment.Text.Substring(0, lblSegment.Text.Length - 2);

                Session["ErrorPosition"] = "Before FillDropDown For SubSegment";

                ddlSubSegment.DataSource = cmGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select distinct CustomerSubSegment as Name,CustomerSubSegmentId as id from pcustomer where CustomerSubSegmentId is not null union SELECT NAME,ID FROM SUBGROUPMASTER where id not in (select distinct CustomerSubSegmentId from pcustomer where CustomerSubSegmentId is not null) and groupid='CUSTOMERSUBSEGMENT' ORDER BY NAME");
                ddlSubSegment.DataTextField = "Name";
                ddlSubSegment.DataValueField = "id";
                ddlSubSegment.DataBind();
                ddlSubSegment.Items.Insert(0, "Select " + lblSubSegment.Text.Substring(0, lblSubSegment.Text.Length - 2));
                rfvSubSegment.InitialValue = "Select " + lblSubSegment.Text.Substring(0, lblSubSegment.Text.Length - 2);
                rfvSubSegment.ErrorMessage = "Select " + lblSubSegment.Text.Substring(0, lblSubSegment.Text.Length - 2);

                Session["ErrorPosition"] = "Before FillDropDown For Default Distributor";

                // Single quotes in the login id are doubled before it is embedded. Active
                // distributors show their name, and inactive ones show the trimmed name plus "
                // (CLOSED)". An isActive value other than 0 or 1 gives a null name.
                cmbDistributor.DataSource = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "SELECT CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as NAME,DISTRIBUTORID AS ID FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY DISTRIBUTOR");
                cmbDistributor.DataTextField = "Name";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                // A single-space item is added instead of a "Select" prompt, and no validator is
                // attached, so leaving the distributor unset is allowed.
                cmbDistributor.Items.Insert(0, " ");

                Session["ErrorPosition"] = "After FillDropDown For Default Distributor";

                Session["ErrorPosition"] = "Before FillDropDown For Firm List";

                ddlFirmList.DataSource = cmGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "select distinct Name,id from GroupFirmMaster ORDER BY NAME");
                ddlFirmList.DataTextField = "Name";
                ddlFirmList.DataValueField = "id";
                ddlFirmList.DataBind();
                ddlFirmList.Items.Insert(0, " ");

                Session["ErrorPosition"] = "After FillDropDown For Firm List";

                Session["ErrorPosition"] = "Before FillDropDown For Route";

                // Routes get no leading blank or prompt item, so the first route in query order is
                // selected by default.
                ddlRoute.DataSource = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "SELECT Name,ID FROM RouteMaster");
                ddlRoute.DataTextField = "Name";
                ddlRoute.DataValueField = "id";
                ddlRoute.DataBind();

                Session["ErrorPosition"] = "After FillDropDown For Route";

            }

            catch (OdbcException e)
            {
                // Non-ODBC exceptions, such as a cast or Substring failure, pass to the caller
                // after the finally block runs.
                exp.WriteToLog("CustomerDetails ASPX.CS Class, FillCombo Function", e.ToString());
            }

            finally
            {
                // Closes whichever connection con refers to at this point, which is the one opened
                // for these lookups.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }

        }

        /// <summary>
        /// Saves the customer. It is an add when no Id query-string value is present, and otherwise
        /// an update of that Id. The success scripts in the finally block run only if lblErrorMsg
        /// is still empty, so any message set on the way suppresses them.
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            // Nothing is validated, logged or written when access is denied.
            if (isAccessDenied)
            {
                return;
            }
            string CustId = "0";
            char addMode = '0';
            string sQry = "";
            lblErrorMsg.Text = "";
            bool status = true;
            OdbcConnection insertCon = new OdbcConnection();
            OdbcConnection checkCon = new OdbcConnection();
            OdbcCommand cmdUpdate = new OdbcCommand();
            cmdUpdate.CommandTimeout = 0;

            try
            {
                // addMode stays '0' (add) with CustId "0" unless Id is present, in which case it
                // becomes '1' (update) for that customer.
                if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                {
                    addMode = '1';
                    CustId = Request.QueryString["Id"];
                }

                insertCon = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                insertCon.Open();

                if (addMode == '0')
                {
                    sQry = "SELECT ID FROM USERMASTER WHERE ERPCODE= ? and type = '4'";
                    cmdUpdate = new OdbcCommand(sQry, insertCon);
                    cmdUpdate.CommandTimeout = 0;
                    cmdUpdate.Parameters.Add(new OdbcParameter("ERPCODE", OdbcType.VarChar)).Value = txtERPCode.Text.Trim();
                }
                else
                {
                    // In update mode, the user already linked to this customer is excluded, so
                    // keeping the customer's own ERP code is not reported as a clash.
                    sQry = "SELECT ID FROM USERMASTER WHERE ERPCODE= ? and type = '4' and id <> (select userid from CUSTOMERMASTER where id= ?)";
                    cmdUpdate = new OdbcCommand(sQry, insertCon);
                    cmdUpdate.CommandTimeout = 0;
                    cmdUpdate.Parameters.Add(new OdbcParameter("ERPCODE", OdbcType.VarChar)).Value = txtERPCode.Text.Trim();
                    cmdUpdate.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = CustId;
                }

                OdbcDataReader idRd = cmdUpdate.ExecuteReader();
                // A blank ERP code never counts as a duplicate, even when other users have a blank
                // code.
                if (idRd.HasRows && txtERPCode.Text.Trim() != "")
                {
                    lblErrorMsg.Text = "ERPCode Already Exist";
                }

                else
                {
                    lblErrorMsg.Text = "";

                    // IsActive and IsConSale are set from the checkboxes before UpdateMaster runs.
                    if (chkActive.Checked)
                    {
                        IsActive = true;

                    }

                    else
                    {
                        IsActive = false;

                    }

                    if (chkConSale.Checked)
                    {
                        IsConSale = true;
                    }

                    else
                    {
                        IsConSale = false;
                    }

                    if (addMode == '0')
                    {
                        WriteToSelsalixAuditLog("Logging in for Customer Add");
                    }

                    else
                    {
                        WriteToSelsalixAuditLog("Logging in for Customer Update");
                    }

                    checkCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                    checkCon.Open();
                    // The name is compared against both Firmname and party. A match on all five
                    // trimmed values blocks only an add; an update may keep matching details.
                    String sqlCheck = "SELECT COUNT(*) FROM PCustomer WHERE Firmname = ? And party = ? AND Address = ? AND Pin = ? AND ERPCode = ?";
                    OdbcCommand sqlCheckCmd = new OdbcCommand(sqlCheck, checkCon);
                    sqlCheckCmd.Parameters.Add(new OdbcParameter("Firmname", OdbcType.VarChar)).Value = txtName.Text.Trim();
                    sqlCheckCmd.Parameters.Add(new OdbcParameter("Party", OdbcType.VarChar)).Value = txtName.Text.Trim();
                    sqlCheckCmd.Parameters.Add(new OdbcParameter("Address", OdbcType.VarChar)).Value = txtAddress.Text.Trim();
                    sqlCheckCmd.Parameters.Add(new OdbcParameter("Pin", OdbcType.VarChar)).Value = txtPin.Text.Trim();
                    sqlCheckCmd.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = txtERPCode.Text.Trim();

                    int count = Convert.ToInt32(sqlCheckCmd.ExecuteScalar());
                    if (count > 0 && addMode == '0')
                    {
                        lblErrorMsg.Text = "Customer with same details already exists!";
                        lblErrorMsg.ForeColor = System.Drawing.Color.Red;
                        // Returning here leaves the error text set, so the finally block closes
                        // the connections but skips the success scripts. The snapshot in the
                        // session is not removed on this path.
                        return;
                    }

                    // The audit entry written next depends on this result. Whether the success
                    // scripts run depends only on lblErrorMsg.
                    status = UpdateMaster();

                    // Joins the snapshot taken before the operation with the current form values.
                    // A missing snapshot concatenates as an empty string, and CustId is "0" for an
                    // add.
                    valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER CustomerDetails CustomerId=" + CustId + ",Name=" + txtName.Text + ",Address="
                        + txtAddress.Text + ",Pin=" + txtPin.Text.Trim() + ",Phone=" + txtPhone.Text.Trim() + ",Fax=" + txtFax.Text.Trim() + ",Email=" + txtEmail.Text.Trim()
                        + ",Contact Person=" + txtContactPerson.Text.Trim() + ",Licence Type=" + txtLicNo.Text.Trim() + ",ERPCode=" + txtERPCode.Text;

                    if (status)
                    {
                        // In this format string, '/' is replaced by the current culture's date
                        // separator, so the text follows the server culture.
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        if (addMode == '0')
                        {
                            WriteToSelsalixAuditLog("Logging out for Customer Add");
                        }

                        else
                        {
                            WriteToSelsalixAuditLog("Logging out for Customer Update");
                        }

                    }

                    else
                    {
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of Customer master", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        if (addMode == '0')
                        {
                            WriteToSelsalixAuditLog("Logging out for Customer Add with Exception.");
                        }

                        else
                        {
                            WriteToSelsalixAuditLog("Logging out for Customer Update with Exception.");
                        }
                    }
                }

                // Reached after a save attempt or after an ERP-code clash, clearing the snapshot
                // so a later save cannot reuse it.
                Session.Remove("valuesBeforeOperation");

            }

            catch (Exception m)
            {
                exp.WriteToLog("CustomerDetails.aspx.cs:In btnUpdate_Click Function", m.ToString());
                // Setting this text keeps the finally block from sending the success scripts.
                lblErrorMsg.Text = "Error while creating Party.";
            }

            finally
            {
                // This closes the shared page connection, and insertCon (with the ERP code's
                // reader) and checkCon, which this method opens itself.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                insertCon.Close();
                checkCon.Close();

                if (lblErrorMsg.Text == "")
                {
                    // Clicks the opener window's btnSelectedRecord element so the calling page can
                    // react to the save. The script is written straight into the response ahead of
                    // the page markup.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    if (!String.IsNullOrEmpty(Request.QueryString["Id"]))
                    {
                        // An update closes the popup. An add keeps it open, shows the green
                        // message and enables the alert-details button.
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                    else
                    {
                        lblErrorMsg.Text = "Saved Successfully, Fill Alert Details";
                        lblErrorMsg.ForeColor = System.Drawing.Color.Green;
                        btnAlertDetails.Enabled = true;
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closes the popup without saving and drops the snapshot taken before the operation.
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
            Session.Remove("valuesBeforeOperation");
        }
    }
}
