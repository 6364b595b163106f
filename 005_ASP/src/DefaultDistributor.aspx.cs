/*
 * Lets a user pick a distributor, narrow customers and items by classification criteria, and save
 * the checked customers and items against that distributor from a date. On first load, Page_Load
 * runs prAreaJumpingLoad and caches its result tables in Session, fills the distributor and
 * criteria dropdowns, and seeds a Session table named grpList. That table mirrors the two criteria
 * list boxes row for row and is keyed on the shown text. The criteria handlers filter the cached
 * tables into the value dropdowns, the add and remove buttons keep grpList and the list boxes in
 * step, and the Go buttons turn grpList into IN clauses through ConcatQuery before binding the
 * grids. btnSave_Click then reads the checked grid rows and calls prDefaultDistributor.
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
using System.Data.Odbc;

public partial class DefaultDistributor : System.Web.UI.Page
{
    /// <summary>
    /// Logging helper. Every catch block on this page passes the exception text to WriteToLog and
    /// carries on, so failures show up in that log and not on the page.
    /// </summary>
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Shared scratch field for SQL text. Page_Load and btnSave_Click write it, while
    /// btnCustomerGo_Click and btnItemGo_Click declare a local of the same name that hides it.
    /// </summary>
    string query = string.Empty;
    GenClass objGen = new GenClass();
    /// <summary>
    /// Opened at the start of every request in Page_Load and closed in OnUnload. The Go handlers
    /// close it and put a fresh connection in its place, which OnUnload then closes instead.
    /// </summary>
    OdbcConnection con;
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    /// <summary>
    /// dtCr holds the group list last read from GroupApplicability. dt holds the item
    /// classification values that Page_Load caches in Session as "table".
    /// </summary>
    private DataTable dtCr, dt = new DataTable();
    /// <summary>
    /// dataTable is reused for the grpList criteria table and, in the Go handlers, for its distinct
    /// GroupID projection. newDataTable keeps the full grpList after dataTable has been replaced.
    /// </summary>
    DataTable dataTable, newDataTable;
    /// <summary>
    /// Per-request copies of the Session tables: dtItem is ItemMst, dtUserCust is table1 (customer
    /// classification values) and dtUserDiv is table2 (division values).
    /// </summary>
    private DataTable dtItem = new DataTable(), dtUserCust = new DataTable(), dtUserDiv = new DataTable();
    /// <summary>
    /// UserId, strLoginId and strAreaId are read from Session again on every request. areaViewId
    /// starts empty each time the page object is created, so it holds an area ID only within one
    /// request.
    /// </summary>
    String  UserId, strLoginId, strAreaId, areaViewId = "";




    /// <summary>
    /// Runs on every request: it sets control attributes, reads the user from Session and opens
    /// con. The data loading inside the IsPostBack check runs only on the first request, because
    /// later postbacks rely on the Session tables and on view state for the dropdown items.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The box renders read-only, so the user cannot type the area name that
        // btnCustomerAddCriteria_Click reads from it.
        txtAreaName.Attributes.Add("readonly", "readonly");
        // Messages are cleared on each request so text from an earlier postback does not linger; a
        // handler later in the same request may set them again.
        lblMsg.Text = "";
        lblSuccessMsg.Text = "";
        // Wires the header check boxes to the client-side checkAllBoxes function, passing the grid
        // and the check box IDs it should toggle.
        chkAllCustomer.Attributes["onclick"] = "checkAllBoxes(grdCustomer,'chkAllCustomer','chkBoxCustomer');";
        chkAllItem.Attributes["onclick"] = "checkAllBoxes(grdItem,'chkAllItem','chkBoxItem');";
        // A missing LoginId or UserId gives null here; the queries below substitute an empty
        // string for null.
        strLoginId = (string)(Session["LoginId"]);
        UserId = (string)(Session["UserId"]);
        strAreaId = (string)(Session["UserAreaID"]);

        // ErrorLocation and ErrorPosition act as breadcrumbs. Each step writes where it is before
        // running, so after a failure they name the last step reached.
        Session["ErrorPosition"] = "Before OdbcConnection";
        Session["ErrorLocation"] = "DefaultDistributor.aspx.cs, Page_Load Event";

        // Opened on every request, postback or not, because the event handlers below use con.
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con.Open();
        #region Data On Page Load
        if (!IsPostBack)
        {
            Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before select Query";
            try
            {
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;

                lblCustomer.Text = objGen.getLabelName("PARTY");
                lblItem.Text = objGen.getLabelName("ITEM");

                query = "";

                // prAreaJumpingLoad returns several result sets. The three ? marks are ODBC
                // positional parameters, so only the order of the AddWithValue calls matters, not
                // the names given to them.
                query = "Exec [prAreaJumpingLoad] ?,?,?";
                daCriteria = new OdbcDataAdapter(query, con);
                daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                // ToString throws if UserAreaID or SelDevision is missing from Session; the catch
                // below then logs it and the rest of the first-load setup is skipped.
                daCriteria.SelectCommand.Parameters.AddWithValue("@UserAreaId", Session["UserAreaID"].ToString());
                daCriteria.SelectCommand.Parameters.AddWithValue("@Division", Session["SelDevision"].ToString());
                // A timeout of 0 lets the stored procedure run with no time limit.
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria);
                // The first result set holds the customer classification rows (groupid, Name, Id)
                // that ddlCustomerCriteria_SelectedIndexChanged filters later.
                dtUserCust = dsCriteria.Tables[0];

                // The layout of the procedure's output depends on ItemClassificationCriteria. When
                // it is empty, table 1 serves as both the item values and the division values and
                // table 2 is the item master; otherwise divisions move to table 2 and the item
                // master to table 3.
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    dt = dsCriteria.Tables[1];
                    dtUserDiv = dsCriteria.Tables[1];
                    dtItem = dsCriteria.Tables[2];
                }
                else
                {
                    dt = dsCriteria.Tables[1];
                    dtUserDiv = dsCriteria.Tables[2];
                    dtItem = dsCriteria.Tables[3];
                }

                // Cached in Session because handlers on later postbacks do not rerun the
                // procedure; these key names are what the criteria handlers read back.
                Session["table"] = dt;
                Session["table1"] = dtUserCust;
                Session["table2"] = dtUserDiv;

                Session["ItemMst"] = dtItem;


                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                // The distributor list is limited to areas under the user's mapped areas: an area
                // qualifies when its AreaParentId contains any UserAreaId of this login as a
                // substring. Single quotes in the login ID are doubled so the ID stays one SQL
                // string literal. The text shown is the trimmed distributor name followed by its
                // area.
                ddlDistributor.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct distributorid,RTRIM(DISTRIBUTOR) + ', ' + AREA as distributor from pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) order by distributor");
                ddlDistributor.DataTextField = "distributor";
                ddlDistributor.DataValueField = "distributorId";
                ddlDistributor.DataBind();
                // Placeholder at index 0, which is why every handler tests SelectedIndex > 0
                // before using the distributor. Substring drops the label's last two characters.
                ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));


                //Customer Criteria
                query = "select GroupId from GroupApplicability where Applicable = 'CUSTOMER' order by GroupId";
                // Customer criteria groups are the GroupApplicability rows marked CUSTOMER.
                daCriteria = new OdbcDataAdapter(query, con);
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria, "myGroup");
                dtCr = dsCriteria.Tables["myGroup"];
                // dtCra is set here and overwritten by the item group list further down, so after
                // the first load it holds the item groups.
                Session["dtCra"] = dtCr;
                ddlCustomerCriteria.DataSource = dsCriteria.Tables["myGroup"];
                ddlCustomerCriteria.DataTextField = "GroupId";
                ddlCustomerCriteria.DataValueField = "GroupId";
                ddlCustomerCriteria.DataBind();
                // These placeholders have their text as their value, which is what the handlers
                // compare against "Select Filter" and "Select Value".
                ddlCustomerCriteria.Items.Insert(0, "Select Filter");
                ddlCustomerValue.Items.Insert(0, "Select Value");

                DataSet gDataTable;
                gDataTable = new DataSet();
                // grpList backs both criteria list boxes. Each row stores the group (GroupId), the
                // exact list box text (Name) and the chosen value's ID.
                dataTable = gDataTable.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(string));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("ID", typeof(string));
                // Name is the primary key, so Rows.Contains and Rows.Find can look up a row by
                // list box text, and adding a second row with the same Name throws
                // ConstraintException.
                DataColumn[] parentKey = new DataColumn[1];
                parentKey[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = parentKey;
                Session["grpList"] = dataTable;


                // The user's reporting area, if there is one, becomes a starting AREA criterion
                // before the user adds anything.
                OdbcCommand areaCmd = new OdbcCommand("select AreaId from UserReportingArea where userid=?", con);
                areaCmd.Parameters.AddWithValue("@UserId", UserId ?? "");
                string areaId = (string)areaCmd.ExecuteScalar();
                if (areaId != null)
                {


                    OdbcCommand name = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                    name.Parameters.AddWithValue("@Id", areaId);
                    Object tempvalue = name.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches and DBNull for a NULL column;
                    // either case leaves the criteria list empty.
                    if (tempvalue != null && tempvalue != DBNull.Value)
                    {
                        string areaName = tempvalue.ToString();

                        Session["ReportingArea"] = areaName;
                        Session["ReportingAreaID"] = areaId;
                        // The list text and the grpList Name use the same "AREA:  name" form, with
                        // two spaces after the colon, so the remove buttons can find the row from
                        // the text.
                        lstCustomerCriteria.Items.Add("AREA:  " + areaName);
                        dataTable = (DataTable)Session["grpList"];
                        DataRow newRow = dataTable.NewRow();
                        // GroupID matches the GroupId column because DataTable column lookup by
                        // name ignores case when only one column matches.
                        newRow["GroupID"] = "AREA";
                        newRow["Name"] = "AREA:  " + areaName;
                        newRow["ID"] = areaId;
                        dataTable.Rows.Add(newRow);
                        Session["grpList"] = dataTable;
                    }
                }

                //Item Criteria
                query = "select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','ITEMALIAS','UOM','BRANDALIAS','DISTBRANCH') order by GroupId";
                // Item groups named in the NOT IN list never appear in ddlItemCriteria, so they
                // can never reach grpList or btnItemGo_Click.
                daCriteria = new OdbcDataAdapter(query, con);
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria, "myGroup");
                dtCr = dsCriteria.Tables["myGroup"];
                Session["dtCra"] = dtCr;
                ddlItemCriteria.DataSource = dsCriteria.Tables["myGroup"];
                ddlItemCriteria.DataTextField = "GroupId";
                ddlItemCriteria.DataValueField = "GroupId";
                ddlItemCriteria.DataBind();
                ddlItemCriteria.Items.Insert(0, "Select Filter");
                ddlItemValue.Items.Insert(0, "Select Value");
            }
            catch (Exception ex)
            {
                // Any failure stops the first-load setup and is only logged; the page still
                // renders with whatever was bound before the failure.
                exp.WriteToLog("DefaultDistributor.aspx.cs:Page_Load()", ex.ToString());
            }
        }
        #endregion
    }

    /// <summary>
    /// InitializeComponent hooks Page_Load to the Load event before base.OnInit runs.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Closes the per-request connection once the page is done. con may be the one from Page_Load
    /// or the replacement made by a Go handler.
    /// </summary>
    protected override void OnUnload(EventArgs e)
    {
        if (con != null)
            con.Close();
        base.OnUnload(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(Page_Load);
    }

    /// <summary>
    /// Refills ddlCustomerValue from the cached table1 rows of the chosen group, or switches to the
    /// area text box and link when AREA is chosen.
    /// </summary>
    protected void ddlCustomerCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            #region Fill Customer Classification Values
            Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs:In ddlCustomerCriteria_SelectedIndexChanged()";
            string id = ddlCustomerCriteria.SelectedValue.ToString();
            // Choosing the placeholder empties the value list.
            if (ddlCustomerCriteria.SelectedValue.ToString() == "Select Filter")
            {
                ddlCustomerValue.DataSource = null;
                ddlCustomerValue.DataBind();
                ddlCustomerValue.Items.Clear();
            }

            // AREA values come from the area text box and the link button, not from the dropdown,
            // so the dropdown is hidden and those controls are shown.
            if (ddlCustomerCriteria.SelectedValue == "AREA")
            {
                ddlCustomerValue.Visible = false;
                txtAreaName.Visible = true;
                MyLnkButton.Visible = true;
            }
            else
            {
                ddlCustomerValue.Visible = true;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
            }

            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :ddlCustomerCriteria_SelectedIndexChanged()";
            Session["ErrorPosition"] = "Before Session[table]";
            // A list control's DataSource is not kept across postbacks, so the tables cached by
            // Page_Load are read back from Session.
            dt = (DataTable)Session["table"];
            dtUserCust = (DataTable)Session["table1"];
            dtUserDiv = (DataTable)Session["table2"];

            Session["ErrorPosition"] = "Total Record For table ";
            Session["ErrorPosition"] = "Before Session[ItemMst]";
            dtItem = (DataTable)Session["ItemMst"];
            Session["ErrorPosition"] = "Total Record For ItemMst ";

            Session["ErrorPosition"] = "Before Creating DataView Object For DT";
            DataView userCustView = new DataView(dtUserCust);

            // Only these groups are bound from table1. The view keeps rows whose groupid matches
            // the chosen group, ordered by Name; for example, choosing BRANCH lists only the
            // BRANCH rows, sorted by name.
            if (id == "BRANCH" || id == "CUSTOMERCLASS" || id == "CUSTOMERCLASS2" || id == "CUSTOMERGROUP" || id == "LICENCETYPE" || id == "OCTROIZONE" || id == "AREA" || id == "CUSTOMERSEGMENT" || id == "CUSTOMERSUBSEGMENT")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                userCustView.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else";
                userCustView.RowFilter = "groupid='" + ddlCustomerCriteria.SelectedValue.ToString() + "'";
                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlCustomerValue.DataSource = userCustView;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }

            // Text comes from the Name column and the value from Id; btnCustomerAddCriteria_Click
            // stores that value in grpList's id column.
            ddlCustomerValue.DataTextField = "Name";
            ddlCustomerValue.DataValueField = "Id";
            ddlCustomerValue.DataBind();
            #endregion
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs:ddlCustomerCriteria_SelectedIndexChanged()", ex.ToString());
        }
    }

    /// <summary>
    /// Same flow for item criteria, except that group values come from dt and division values come
    /// from dtUserDiv.
    /// </summary>
    protected void ddlItemCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            #region Fill Item Classification Values
            Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs:In ddlItemCriteria_SelectedIndexChanged()";
            string id = ddlItemCriteria.SelectedValue.ToString();
            if (ddlItemCriteria.SelectedValue.ToString() == "Select Filter")
            {
                ddlItemValue.DataSource = null;
                ddlItemValue.DataBind();
                ddlItemValue.Items.Clear();
            }

            // The area text box and link button are shared with the customer side, so this toggles
            // them as well.
            if (ddlItemCriteria.SelectedValue == "AREA")
            {
                ddlItemValue.Visible = false;
                txtAreaName.Visible = true;
                MyLnkButton.Visible = true;
            }
            else
            {
                ddlItemValue.Visible = true;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
            }

            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :ddlItemCriteria_SelectedIndexChanged()";
            Session["ErrorPosition"] = "Before Session[table]";
            dt = (DataTable)Session["table"];
            dtUserCust = (DataTable)Session["table1"];
            dtUserDiv = (DataTable)Session["table2"];

            Session["ErrorPosition"] = "Total Record For table ";
            Session["ErrorPosition"] = "Before Session[ItemMst]";
            dtItem = (DataTable)Session["ItemMst"];
            Session["ErrorPosition"] = "Total Record For ItemMst ";

            Session["ErrorPosition"] = "Before Creating DataView Object For DT";
            // Two views are built: one on dt for item classification groups and one on dtUserDiv
            // for DIVISION. When ItemClassificationCriteria was empty, both wrap the same table.
            DataView itemView = new DataView(dt);

            DataView userDivView = new DataView(dtUserDiv);
            // The listed item groups are taken from dt, filtered by groupid and sorted by Name.
            if (id == "BRAND" || id == "FLAVOUR" || id == "ITEMCLASS" || id == "ITEMGROUP" || id == "ITEMSIZE" || id == "ITEMSUBGROUP" || id == "ITEMTYPE")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                itemView.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else";
                itemView.RowFilter = "groupid='" + ddlItemCriteria.SelectedValue.ToString() + "'";
                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlItemValue.DataSource = itemView;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }

            // DIVISION values are drawn from the division table instead of dt.
            if (id == "DIVISION")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                userDivView.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else";
                userDivView.RowFilter = "groupid='" + ddlItemCriteria.SelectedValue.ToString() + "'";
                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlItemValue.DataSource = userDivView;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }

            // As on the customer side, the value stored later in grpList is the row's Id.
            ddlItemValue.DataTextField = "Name";
            ddlItemValue.DataValueField = "Id";
            ddlItemValue.DataBind();
            #endregion
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs:ddlItemCriteria_SelectedIndexChanged()", ex.ToString());
        }
    }


    /// <summary>
    /// Adds the chosen customer criterion to both lstCustomerCriteria and grpList, keeping the two
    /// in step so the remove button and the Go handlers see the same set.
    /// </summary>
    protected void btnCustomerAddCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // An AREA criterion takes its text from txtAreaName and its ID from txtAreaID instead
            // of from ddlCustomerValue.
            if (ddlCustomerCriteria.SelectedValue.ToString() == "AREA")
            {
                if (areaViewId == "")
                {
                    dataTable = (DataTable)Session["grpList"];
                    // Duplicates are checked against grpList's Name key, which holds the same text
                    // that goes into the list box.
                    if (!(dataTable.Rows.Contains(ddlCustomerCriteria.SelectedItem.Text + ":  " + txtAreaName.Text)))
                    {
                        lstCustomerCriteria.Items.Add(ddlCustomerCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                        DataRow newRow = dataTable.NewRow();
                        newRow["GroupID"] = ddlCustomerCriteria.SelectedValue.ToString();
                        newRow["Name"] = ddlCustomerCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                        // The ID stored here is the area that btnCustomerGo_Click later expands
                        // into the area IDs listed under it in AreaParentList.
                        areaViewId = txtAreaID.Text;
                        newRow["id"] = areaViewId;
                        dataTable.Rows.Add(newRow);
                        Session["grpList"] = dataTable;
                    }
                }
            }
            else if (lstCustomerCriteria.Items.FindByText(ddlCustomerCriteria.SelectedItem.Text + ":  " + ddlCustomerValue.SelectedItem.Text) == null && ddlCustomerCriteria.SelectedItem.Text != "Select Criteria" && ddlCustomerValue.SelectedItem.Text != "Select Value")
            {
                // This branch is reached only when the same "criteria:  value" text is not already
                // listed and the value is not "Select Value". For example, CUSTOMERCLASS with
                // value Gold gives the list text "CUSTOMERCLASS:  Gold" and a row with that Name.
                lstCustomerCriteria.Items.Add(ddlCustomerCriteria.SelectedItem.Text + ":  " + ddlCustomerValue.SelectedItem.Text);

                dataTable = (DataTable)Session["grpList"];
                DataRow newRow = dataTable.NewRow();
                newRow["GroupID"] = ddlCustomerCriteria.SelectedValue.ToString();
                newRow["Name"] = ddlCustomerCriteria.SelectedItem.Text + ":  " + ddlCustomerValue.SelectedItem.Text;
                // The stored id is the dropdown's value, the Id column bound in
                // ddlCustomerCriteria_SelectedIndexChanged.
                newRow["id"] = ddlCustomerValue.SelectedValue.ToString();
                dataTable.Rows.Add(newRow);
                Session["grpList"] = dataTable;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs:btnCustomerAddCriteria_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Adds an item criterion to lstItemCriteria and to the same grpList table the customer side
    /// uses; customer and item rows are told apart later only by their GroupID.
    /// </summary>
    protected void btnItemAddCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs:In btnItemAddCriteria_Click()";
            if (lstItemCriteria.Items.FindByText(ddlItemCriteria.SelectedItem.Text + ":  " + ddlItemValue.SelectedItem.Text) == null && ddlCustomerCriteria.SelectedItem.Text != "Select Criteria" && ddlItemValue.SelectedItem.Text != "Select Value")
            {
                // The list text and the row's Name must stay identical, because
                // btnItemRemoveCriteria_Click finds the row by that text.
                lstItemCriteria.Items.Add(ddlItemCriteria.SelectedItem.Text + ":  " + ddlItemValue.SelectedItem.Text);

                dataTable = (DataTable)Session["grpList"];
                DataRow newRow = dataTable.NewRow();
                newRow["GroupID"] = ddlItemCriteria.SelectedValue.ToString();
                newRow["Name"] = ddlItemCriteria.SelectedItem.Text + ":  " + ddlItemValue.SelectedItem.Text;
                newRow["id"] = ddlItemValue.SelectedValue.ToString();
                dataTable.Rows.Add(newRow);
                Session["grpList"] = dataTable;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs:btnItemAddCriteria_Click()", ex.ToString());
        }
    }


    /// <summary>
    /// Removes the selected customer criterion from grpList and from the list box.
    /// </summary>
    protected void btnCustomerRemoveCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs:In btnCustomerRemoveCriteria_Click()";
            // SelectedIndex is -1 when nothing is selected, and then nothing is removed.
            if (lstCustomerCriteria.SelectedIndex != -1)
            {
                dataTable = (DataTable)Session["grpList"];
                // Find searches the Name primary key, so the lookup works only because the list
                // text and the row's Name were written identically when the criterion was added.
                DataRow searchRow = dataTable.Rows.Find(lstCustomerCriteria.SelectedItem.Text);
                dataTable.Rows.Remove(searchRow);
                Session["grpList"] = dataTable;
                // The list item is removed after the grpList row, keeping the two collections in
                // step.
                lstCustomerCriteria.Items.Remove(lstCustomerCriteria.SelectedItem.Text);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs:btnCustomerRemoveCriteria_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Item counterpart of btnCustomerRemoveCriteria_Click, working on lstItemCriteria and the
    /// shared grpList table.
    /// </summary>
    protected void btnItemRemoveCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs:In btnItemRemoveCriteria_Click()";
            if (lstItemCriteria.SelectedIndex != -1)
            {
                dataTable = (DataTable)Session["grpList"];
                // Looks up the row by the selected list text through the Name key, as the customer
                // side does.
                DataRow searchRow = dataTable.Rows.Find(lstItemCriteria.SelectedItem.Text);
                dataTable.Rows.Remove(searchRow);
                Session["grpList"] = dataTable;
                lstItemCriteria.Items.Remove(lstItemCriteria.SelectedItem.Text);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs:btnItemRemoveCriteria_Click()", ex.ToString());
        }
    }



    /// <summary>
    /// Builds a combined PCustomer and PItem query string from grpList through ConcatQuery for
    /// customer and item groups, then binds both grids to the result of the fixed usermaster query
    /// assigned below.
    /// </summary>
    protected void btnCustomerGo_Clickssssssssssss(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs :btnCustomerGo_Click()";
            if (ddlDistributor.SelectedIndex > 0)
            {
                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

                #region New

                newDataTable = (DataTable)Session["grpList"];
                dataTable = (DataTable)Session["grpList"];

                dtCr = (DataTable)Session["dtCra"];
                string strArea = "";

                int currow;
                DataRow[] dr = null;
                dtCr.Select(null);
                Session["ColNo"] = 0;

                String[] selector = { "GroupID" };
                if (dataTable != null)
                {
                    // Keeps one row per distinct GroupID, so each group is handled once however
                    // many values it has.
                    dataTable = dataTable.DefaultView.ToTable(true, selector);
                    dr = dataTable.Select(null, "GroupID ASC");
                }

                // The query starts without WHERE, so the first ConcatQuery call adds WHERE and
                // each later call adds "and".
                string selectQuery = "Select * from dbo.PCustomer,DBO.PItem";
                string branch = "";
                string customerClass = "";
                string customerGroup = "";
                string customerClass2 = "";
                string customerSegment = "";
                string customerSubSegment = "";
                string licenceType = "";
                string octroiZone = "";
                string brand = "";
                string flavour = "";
                string itemGroup = "";
                string itemClass = "";
                string itemSubGroup = "";
                string division = "";
                string itemSize = "";
                string itemType = "";

                if (con.State == ConnectionState.Closed)
                    con.Open();

                #region Condition For Array

                int r;
                for (r = 0; r <= dr.GetUpperBound(0); r++)
                {
                    Session["ErrorPosition"] = "Before AREA";
                    if (dr[r][0].ToString() == "AREA")
                    {
                        strArea = strArea + "\"";
                        DataRow[] rows = newDataTable.Select("GroupID = 'AREA'", "Name ASC");
                        currow = 0;
                        for (; currow <= rows.GetUpperBound(0); currow++)
                        {
                            // Expands a chosen area into the AreaIds listed under it in
                            // AreaParentList, as btnCustomerGo_Click does.
                            OdbcCommand getAreaId = new OdbcCommand("SELECT SUBSTRING((SELECT Areaid + '\",\"' FROM AreaParentList where AreaParentid like '%' + ? + '%' FOR XML PATH('')),0,2000000)", con);
                            getAreaId.Parameters.AddWithValue("@AreaParentId", rows[currow][2].ToString());
                            strArea = strArea + getAreaId.ExecuteScalar();
                        }
                        selectQuery = ConcatQuery(selectQuery, "PCustomer.AREA", strArea);
                    }

                    Session["ErrorPosition"] = "Before BRANCH";
                    if (dr[r][0].ToString() == "BRANCH")
                    {
                        for (int b = 0; b <= newDataTable.Select("GroupID = 'BRANCH'", "Name ASC").GetUpperBound(0); b++)
                        {
                            branch = branch + "\"" + newDataTable.Select("GroupID = 'BRANCH'", "Name ASC")[b][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PCustomer.BRANCHID", branch);
                    }

                    Session["ErrorPosition"] = "Before CUSTOMERCLASS";
                    if (dr[r][0].ToString() == "CUSTOMERCLASS")
                    {
                        for (int c = 0; c <= newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC").GetUpperBound(0); c++)
                        {
                            customerClass = customerClass + "\"" + newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC")[c][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PCustomer.CUSTOMERCLASSID", customerClass);
                    }

                    Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
                    if (dr[r][0].ToString() == "CUSTOMERCLASS2")
                    {
                        for (int cu = 0; cu <= newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC").GetUpperBound(0); cu++)
                        {
                            customerClass2 = customerClass2 + "\"" + newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC")[cu][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PCustomer.CUSTOMERCLASS2ID", customerClass2);
                    }
                    Session["ErrorPosition"] = "Before CUSTOMERGROUP";
                    if (dr[r][0].ToString() == "CUSTOMERGROUP")
                    {
                        for (int d = 0; d <= newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC").GetUpperBound(0); d++)
                        {
                            customerGroup = customerGroup + "\"" + newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC")[d][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PCustomer.CUSTOMERGROUPID", customerGroup);
                    }

                    Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
                    if (dr[r][0].ToString() == "CUSTOMERSEGMENT")
                    {
                        for (int sg = 0; sg <= newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC").GetUpperBound(0); sg++)
                        {
                            customerSegment = customerSegment + "\"" + newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC")[sg][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PCustomer.CUSTOMERSEGMENTID", customerSegment);
                    }

                    Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
                    if (dr[r][0].ToString() == "CUSTOMERSUBSEGMENT")
                    {
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC").GetUpperBound(0); f++)
                        {
                            customerSubSegment = customerSubSegment + "\"" + newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PCustomer.CUSTOMERSUBSEGMENTID", customerSubSegment);
                    }

                    Session["ErrorPosition"] = "Before LICENCETYPE";
                    if (dr[r][0].ToString() == "LICENCETYPE")
                    {
                        for (int g = 0; g <= newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC").GetUpperBound(0); g++)
                        {
                            licenceType = licenceType + "\"" + newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC")[g][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PCustomer.LICENCETYPEID", licenceType);
                    }

                    Session["ErrorPosition"] = "Before OCTROIZONE";
                    if (dr[r][0].ToString() == "OCTROIZONE")
                    {
                        for (int h = 0; h <= newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC").GetUpperBound(0); h++)
                        {
                            octroiZone = octroiZone + "\"" + newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC")[h][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PCustomer.OCTROIZONEID", octroiZone);
                    }

                    Session["ErrorPosition"] = "Before BRAND";
                    if (dr[r][0].ToString() == "BRAND")
                    {
                        for (int i = 0; i <= newDataTable.Select("GroupID = 'BRAND'", "Name ASC").GetUpperBound(0); i++)
                        {
                            brand = brand + "\"" + newDataTable.Select("GroupID = 'BRAND'", "Name ASC")[i][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PItem.BRANDID", brand);
                    }

                    Session["ErrorPosition"] = "Before DIVISION";
                    if (dr[r][0].ToString() == "DIVISION")
                    {
                        for (int j = 0; j <= newDataTable.Select("GroupID = 'DIVISION'", "Name ASC").GetUpperBound(0); j++)
                        {
                            division = division + "\"" + newDataTable.Select("GroupID = 'DIVISION'", "Name ASC")[j][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PItem.DIVISIONID", division);
                    }

                    Session["ErrorPosition"] = "Before FLAVOUR";
                    if (dr[r][0].ToString() == "FLAVOUR")
                    {
                        for (int k = 0; k <= newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC").GetUpperBound(0); k++)
                        {
                            flavour = flavour + "\"" + newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC")[k][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PItem.FLAVOURID", flavour);
                    }

                    Session["ErrorPosition"] = "Before ITEMCLASS";
                    if (dr[r][0].ToString() == "ITEMCLASS")
                    {
                        for (int l = 0; l <= newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC").GetUpperBound(0); l++)
                        {
                            itemClass = itemClass + "\"" + newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC")[l][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PItem.ITEMCLASSID", itemClass);
                    }

                    Session["ErrorPosition"] = "Before ITEMGROUP";
                    if (dr[r][0].ToString() == "ITEMGROUP")
                    {
                        for (int m = 0; m <= newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC").GetUpperBound(0); m++)
                        {
                            itemGroup = itemGroup + "\"" + newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC")[m][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PItem.ITEMGROUPID", itemGroup);
                    }

                    if (dr[r][0].ToString() == "ITEMSIZE")
                    {
                        for (int a = 0; a <= newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC").GetUpperBound(0); a++)
                        {
                            itemSize = itemSize + "\"" + newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC")[a][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PItem.ITEMSIZEID", itemSize);
                    }

                    if (dr[r][0].ToString() == "ITEMSUBGROUP")
                    {
                        for (int v = 0; v <= newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC").GetUpperBound(0); v++)
                        {
                            itemSubGroup = itemSubGroup + "\"" + newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC")[v][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "ITEMSUBGROUPID", itemSubGroup);
                    }

                    if (dr[r][0].ToString() == "ITEMTYPE")
                    {
                        for (int n = 0; n <= newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC").GetUpperBound(0); n++)
                        {
                            itemType = itemType + "\"" + newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC")[n][2].ToString() + "\", ";
                        }
                        selectQuery = ConcatQuery(selectQuery, "PItem.ITEMTYPEID", itemType);
                    }
                }




                #endregion
                #endregion
                #region Bind To GridView
                query = "select Id,name,address from dbo.usermaster where Address='KHAR (W)'";


                DataSet dsGridView = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                grdCustomer.DataSource = dsGridView.Tables[0];
                grdCustomer.DataBind();

                grdItem.DataSource = dsGridView.Tables[0];
                grdItem.DataBind();


                if (dsGridView.Tables[0] != null)
                {
                    tblReport.Style.Remove("display");

                }
                #endregion
            }
            else
            {
                lblMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs :btnCustomerGo_Click ", Ex.ToString());
        }

    }


    /// <summary>
    /// Filters customers by the criteria in grpList and binds the result to grdCustomer; it does
    /// nothing but show a message until a distributor is chosen.
    /// </summary>
    protected void btnCustomerGo_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs :btnCustomerGo_Click()";
            if (ddlDistributor.SelectedIndex > 0)
            {
                // Closes the connection opened in Page_Load and replaces it; OnUnload later closes
                // the replacement.
                if (con != null)
                    con.Close();
                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

                #region New

                // newDataTable keeps every criterion row, while dataTable is replaced below by the
                // distinct group list.
                newDataTable = (DataTable)Session["grpList"];
                dataTable = (DataTable)Session["grpList"];

                dtCr = (DataTable)Session["dtCra"];

                string strArea = "", strCustomerClass = "";

                int currow;
                DataRow[] dr = null;


                dtCr.Select(null);
                Session["ColNo"] = 0;

                String[] selector = { "GroupID" };
                if (dataTable != null)
                {
                    // ToTable(true, GroupID) keeps one row per distinct GroupID, sorted next. For
                    // example, rows BRANCH/B1, BRANCH/B2 and AREA/A1 give dr = AREA, BRANCH.
                    dataTable = dataTable.DefaultView.ToTable(true, selector);
                    dr = dataTable.Select(null, "GroupID ASC");
                }




                // The base query lists customers returned by fnGetCustomersOnly for the ? argument
                // and drops any customer used as UNKCUSTOMERID in DISTRIBUTORMASTER. SET
                // QUOTED_IDENTIFIER OFF makes SQL Server read double-quoted text as string
                // literals, which is how the IN lists below quote their values. The query already
                // contains WHERE, so each ConcatQuery call appends with "and".
                string query = "SET QUOTED_IDENTIFIER OFF SELECT p.CustomerId,p.Party,p.Area,p.LicenceType,p.LicenceNo FROM DBO.PCustomer P,(select CustomerId from fnGetCustomersOnly(?)) myc WHERE P.CustomerId=myc.Customerid  and P.CustomerId not in(SELECT UNKCUSTOMERID FROM DBO.DISTRIBUTORMASTER)";


                if (con.State == ConnectionState.Closed)
                    con.Open();

                #region Conditon For Arrays

                int r;
                // Each pass handles one distinct group. Item groups present in grpList match none
                // of these branches, so they never narrow the customer query.
                for (r = 0; r <= dr.GetUpperBound(0); r++)
                {
                    Session["ErrorPosition"] = "Before AREA";
                    if (dr[r][0].ToString() == "AREA")
                    {
                        // strArea starts with a quote because each lookup below returns IDs that
                        // are each followed by ",". For example, children A1 and A2 build
                        // "A1","A2"," and ConcatQuery's two-character trim leaves "A1","A2".
                        strArea = strArea + "\"";
                        DataRow[] rows = newDataTable.Select("GroupID = 'AREA'", "Name ASC");
                        currow = 0;
                        for (; currow <= rows.GetUpperBound(0); currow++)
                        {
                            // FOR XML PATH('') concatenates the AreaId of every area whose
                            // AreaParentId contains the chosen area ID into one string. When
                            // several areas are chosen, their lists are appended in turn.
                            OdbcCommand getAreaId = new OdbcCommand("SELECT SUBSTRING((SELECT Areaid + '\",\"' FROM AreaParentList where AreaParentid like '%' + ? + '%' FOR XML PATH('')),0,2000000)", con);
                            getAreaId.Parameters.AddWithValue("@AreaParentId", rows[currow][2].ToString());
                            // A lookup that finds no area yields NULL, which adds nothing to the
                            // string.
                            strArea = strArea + getAreaId.ExecuteScalar();
                        }
                        // P.AREA is matched against the expanded area IDs, not the chosen area ID
                        // itself.
                        query = ConcatQuery(query, "P.AREA", strArea);
                    }

                    Session["ErrorPosition"] = "Before BRANCH";
                    if (dr[r][0].ToString() == "BRANCH")
                    {
                        // Reset for each group, so one group's values do not carry into the next
                        // IN list.
                        strCustomerClass = "";
                        for (int b = 0; b <= newDataTable.Select("GroupID = 'BRANCH'", "Name ASC").GetUpperBound(0); b++)
                        {
                            // Each value is wrapped in double quotes and followed by a comma and a
                            // space. For example, IDs B1 and B2 build "B1", "B2", and ConcatQuery
                            // turns that into and P.BRANCHID in("B1", "B2").
                            strCustomerClass = strCustomerClass + "\"" + newDataTable.Select("GroupID = 'BRANCH'", "Name ASC")[b][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "P.BRANCHID", strCustomerClass);
                    }


                    Session["ErrorPosition"] = "Before CUSTOMERCLASS";
                    if (dr[r][0].ToString() == "CUSTOMERCLASS")
                    {
                        strCustomerClass = "";
                        for (int c = 0; c <= newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC").GetUpperBound(0); c++)
                        {
                            strCustomerClass = strCustomerClass + "\"" + newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC")[c][2].ToString() + "\", ";
                        }
                        // Same pattern for each customer group below; only the group name and the
                        // PCustomer column change.
                        query = ConcatQuery(query, "P.CUSTOMERCLASSID", strCustomerClass);
                    }


                    Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
                    if (dr[r][0].ToString() == "CUSTOMERCLASS2")
                    {
                        strCustomerClass = "";
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC").GetUpperBound(0); f++)
                        {
                            strCustomerClass = strCustomerClass + "\"" + newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "P.CUSTOMERCLASS2ID", strCustomerClass);
                    }


                    Session["ErrorPosition"] = "Before CUSTOMERGROUP";
                    if (dr[r][0].ToString() == "CUSTOMERGROUP")
                    {
                        strCustomerClass = "";
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC").GetUpperBound(0); f++)
                        {
                            strCustomerClass = strCustomerClass + "\"" + newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "P.CUSTOMERGROUPID", strCustomerClass);
                    }


                    Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
                    if (dr[r][0].ToString() == "CUSTOMERSEGMENT")
                    {
                        strCustomerClass = "";
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC").GetUpperBound(0); f++)
                        {
                            strCustomerClass = strCustomerClass + "\"" + newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "P.CUSTOMERSEGMENTID", strCustomerClass);
                    }


                    Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
                    if (dr[r][0].ToString() == "CUSTOMERSUBSEGMENT")
                    {
                        strCustomerClass = "";
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC").GetUpperBound(0); f++)
                        {
                            strCustomerClass = strCustomerClass + "\"" + newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "P.CUSTOMERSUBSEGMENTID", strCustomerClass);
                    }


                    Session["ErrorPosition"] = "Before LICENCETYPE";
                    if (dr[r][0].ToString() == "LICENCETYPE")
                    {
                        strCustomerClass = "";
                        for (int g = 0; g <= newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC").GetUpperBound(0); g++)
                        {
                            strCustomerClass = strCustomerClass + "\"" + newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC")[g][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "P.LICENCETYPEID", strCustomerClass);
                    }


                    Session["ErrorPosition"] = "Before OCTROIZONE";
                    if (dr[r][0].ToString() == "OCTROIZONE")
                    {
                        strCustomerClass = "";
                        for (int h = 0; h <= newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC").GetUpperBound(0); h++)
                        {
                            strCustomerClass = strCustomerClass + "\"" + newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC")[h][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "P.OCTROIZONEID", strCustomerClass);
                    }

                }
                #endregion
                #endregion
                #region Bind To GridView
                Session["ErrorPosition"] = "Before binding grdCustomer";
                DataSet bindCustomer = new DataSet();
                // FillComboQuery receives the built query together with UserId, which is empty
                // when null; the query's only ? placeholder is the argument of fnGetCustomersOnly.
                bindCustomer = objGen.FillComboQuery(ConfigurationSettings.AppSettings["ConnectionString"], query, UserId ?? "");
                // The grid is cleared first so an empty result does not leave the previous
                // customers on screen.
                grdCustomer.DataSource = null;
                grdCustomer.DataBind();
                if (bindCustomer.Tables.Count > 0)
                {
                    grdCustomer.DataSource = bindCustomer.Tables[0];
                    grdCustomer.DataBind();
                    if (bindCustomer.Tables[0] != null)
                    {
                        // Removing the inline display style shows the report table.
                        tblReport.Style.Remove("display");
                    }
                }
                #endregion
            }
            else
            {
                // Without a distributor, no query runs and only the message is shown.
                lblMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs :btnCustomerGo_Click ", Ex.ToString());
        }

    }


    /// <summary>
    /// Filters items by the item criteria in grpList and binds grdItem, in the same way
    /// btnCustomerGo_Click does for customers.
    /// </summary>
    protected void btnItemGo_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs :btnItemGo_Click()";
            if (ddlDistributor.SelectedIndex > 0)
            {
                if (con != null)
                    con.Close();
                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

                #region New

                newDataTable = (DataTable)Session["grpList"];
                dataTable = (DataTable)Session["grpList"];

                dtCr = (DataTable)Session["dtCra"];

                int currow;

                DataRow[] dr = null;


                dtCr.Select(null);

                String[] selector = { "GroupID" };
                if (dataTable != null)
                {
                    dataTable = dataTable.DefaultView.ToTable(true, selector);
                    dr = dataTable.Select(null, "GroupID ASC");
                }

                // Base query: items whose DivisionId is among the divisions returned by
                // fnGetCustomersOfUser for the ? argument, excluding any item used as UNKITEMID in
                // DISTRIBUTORMASTER.
                string query = "SET QUOTED_IDENTIFIER OFF SELECT I.ItemId,I.Item FROM DBO.PItem I,(select DISTINCT DivisionId from fnGetCustomersOfUser(?)) D WHERE I.DivisionId=D.DivisionId and I.Itemid not in (SELECT UNKITEMID FROM DBO.DISTRIBUTORMASTER)";
                // Each accumulator serves a single group, and dr holds each GroupID once, so each
                // accumulator is filled by one pass.
                string brand = "";
                string flavour = "";
                string itemGroup = "";
                string itemClass = "";
                string itemSubGroup = "";
                string division = "";
                string itemSize = "";
                string itemType = "";

                if (con.State == ConnectionState.Closed)
                    con.Open();

                #region Conditon For Arrays

                int r;
                // Customer groups and AREA match none of these branches, so customer criteria
                // never narrow the item query.
                for (r = 0; r <= dr.GetUpperBound(0); r++)
                {
                    Session["ErrorPosition"] = "Before BRAND";
                    if (dr[r][0].ToString() == "BRAND")
                    {
                        DataRow[] rows = newDataTable.Select("GroupID = 'BRAND'", "Name ASC");
                        currow = 0;
                        for (; currow <= rows.GetUpperBound(0); currow++)
                        {
                            // For example, brands BR1 and BR2 build "BR1", "BR2", which
                            // ConcatQuery trims and appends as and I.BRANDID in("BR1", "BR2").
                            brand = brand + "\"" + rows[currow][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "I.BRANDID", brand);
                    }


                    Session["ErrorPosition"] = "Before DIVISION";
                    if (dr[r][0].ToString() == "DIVISION")
                    {
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'DIVISION'", "Name ASC").GetUpperBound(0); f++)
                        {
                            division = division + "\"" + newDataTable.Select("GroupID = 'DIVISION'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "I.DIVISIONID", division);
                    }


                    Session["ErrorPosition"] = "Before FLAVOUR";
                    if (dr[r][0].ToString() == "FLAVOUR")
                    {
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC").GetUpperBound(0); f++)
                        {
                            flavour = flavour + "\"" + newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "I.FLAVOURID", flavour);
                    }


                    Session["ErrorPosition"] = "Before ITEMCLASS";
                    if (dr[r][0].ToString() == "ITEMCLASS")
                    {
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC").GetUpperBound(0); f++)
                        {
                            itemClass = itemClass + "\"" + newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "I.ITEMCLASSID", itemClass);
                    }


                    Session["ErrorPosition"] = "Before ITEMGROUP";
                    if (dr[r][0].ToString() == "ITEMGROUP")
                    {
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC").GetUpperBound(0); f++)
                        {
                            itemGroup = itemGroup + "\"" + newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "I.ITEMGROUPID", itemGroup);
                    }



                    if (dr[r][0].ToString() == "ITEMSIZE")
                    {
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC").GetUpperBound(0); f++)
                        {
                            itemSize = itemSize + "\"" + newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "I.ITEMSIZEID", itemSize);
                    }


                    if (dr[r][0].ToString() == "ITEMSUBGROUP")
                    {
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC").GetUpperBound(0); f++)
                        {
                            itemSubGroup = itemSubGroup + "\"" + newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "I.ITEMSUBGROUPID", itemSubGroup);
                    }


                    if (dr[r][0].ToString() == "ITEMTYPE")
                    {
                        for (int f = 0; f <= newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC").GetUpperBound(0); f++)
                        {
                            itemType = itemType + "\"" + newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC")[f][2].ToString() + "\", ";
                        }
                        query = ConcatQuery(query, "I.ITEMTYPEID", itemType);
                    }

                }
                #endregion
                #endregion

                #region Bind To GridView
                Session["ErrorPosition"] = "Before binding grdItem";
                DataSet bindItem = new DataSet();
                // Same call as in btnCustomerGo_Click; here the ? is the argument of
                // fnGetCustomersOfUser.
                bindItem = objGen.FillComboQuery(ConfigurationSettings.AppSettings["ConnectionString"], query, UserId ?? "");
                grdItem.DataSource = null;
                // Cleared first so an empty result does not leave the previous items on screen.
                grdItem.DataBind();
                if (bindItem.Tables.Count > 0)
                {
                    grdItem.DataSource = bindItem.Tables[0];
                    grdItem.DataBind();
                    if (bindItem.Tables[0] != null)
                    {
                        tblReport.Style.Remove("display");
                    }
                }
                #endregion
            }
            else
            {
                lblMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs :btnItemGo_Click ", Ex.ToString());
        }

    }


    /// <summary>
    /// Appends columnName in(values) to the query, using WHERE if the text has none yet and "and"
    /// otherwise. values must end in a two-character separator, which is cut off; an empty column
    /// or value list returns the query unchanged.
    /// </summary>
    protected string ConcatQuery(string selectQuery, string columnName, string values)
    {
        Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs :ConcatQuery()";
        try
        {
            if (!string.IsNullOrEmpty(columnName) && !string.IsNullOrEmpty(values))
            {
                // Drops the trailing ", " or ,\" left by the callers' loops. A one-character value
                // string would make Substring throw, in which case the catch logs it and the query
                // is returned unchanged.
                values = values.Substring(0, values.Length - 2);
                // The test looks for WHERE anywhere in the text, ignoring case. For example, the
                // customer base query plus P.BRANCHID and "B1", gives the same query followed by
                // and P.BRANCHID in("B1").
                if (selectQuery.ToUpper().Contains("WHERE"))
                {
                    selectQuery = selectQuery + " and " + columnName + " in(" + values + ")";
                }
                else
                {
                    selectQuery = selectQuery + " WHERE " + columnName + " in(" + values + ")";
                }
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs :ConcatQuery() ", Ex.ToString());
        }
        // The query is returned unchanged if the values were empty or the trim failed.
        return selectQuery;

    }

    /// <summary>
    /// Saves the checked customers and items for the chosen distributor, from the date in
    /// txtFromDt, through prDefaultDistributor. Checks run in the order distributor, date,
    /// customers, items, and the first one that fails sets lblMsg.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DefaultDistributor.aspx.cs :btnSave_Click()";
        try
        {
            if (ddlDistributor.SelectedIndex > 0)
            {
                if (!string.IsNullOrEmpty(txtFromDt.Text))
                {
                    string strCustomerIds = "";
                    string strItemIds = "";
                    bool selectCustomer = false, selectItem = false;

                    Session["ErrorPosition"] = "Before foreach of grdCustomer.Rows";
                    // index tracks row position so the matching DataKeys entry can be read.
                    // GridView.Rows holds only data rows, so position and DataKeys index agree.
                    int index = 0;

                    foreach (GridViewRow gvrow in grdCustomer.Rows)
                    {
                        if (gvrow.RowType == DataControlRowType.DataRow)
                        {
                            // The check box is found by ID in the first cell. Rows exist here only
                            // if a Go handler bound the grid earlier and view state carried the
                            // rows over.
                            CheckBox Customerchkrow = (CheckBox)gvrow.Cells[0].FindControl("chkBoxCustomer");
                            if (Customerchkrow.Checked)
                            {
                                selectCustomer = true;
                                // Each checked key is wrapped in single quotes with a trailing
                                // comma; for example, keys C1 and C2 give 'C1','C2',.
                                strCustomerIds = strCustomerIds + "'" + grdCustomer.DataKeys[index].Value.ToString() + "',";
                            }
                        }
                        index = index + 1;
                    }
                    Session["ErrorPosition"] = "Before foreach of grdItem.Rows";
                    index = 0;
                    foreach (GridViewRow gvrow in grdItem.Rows)
                    {
                        if (gvrow.RowType == DataControlRowType.DataRow)
                        {
                            CheckBox Itemchkrow = (CheckBox)gvrow.Cells[0].FindControl("chkBoxItem");
                            if (Itemchkrow.Checked)
                            {
                                selectItem = true;
                                strItemIds = strItemIds + "'" + grdItem.DataKeys[index].Value.ToString() + "',";
                            }
                        }
                        index = index + 1;
                    }

                    Session["ErrorPosition"] = "Before EXEC prDefaultDistributor";
                    // Customers are checked before items, so with neither selected the message
                    // asks for a customer.
                    if (selectCustomer == true)
                    {
                        if (selectItem == true)
                        {
                            // Reached only when both lists hold at least one ID, so cutting the
                            // trailing comma never works on an empty string; 'C1','C2', becomes
                            // 'C1','C2'.
                            strCustomerIds = strCustomerIds.Substring(0, strCustomerIds.Length - 1);
                            strItemIds = strItemIds.Substring(0, strItemIds.Length - 1);
                            // Arguments are, in order, distributor ID, from date, customer IDs and
                            // item IDs. With QUOTED_IDENTIFIER OFF, the double-quoted lists are
                            // string literals, so the procedure receives text such as 'C1','C2'
                            // with its single quotes intact; single quotes in the date are doubled
                            // so it stays one literal.
                            query = string.Format("SET QUOTED_IDENTIFIER OFF EXEC prDefaultDistributor '{0}','{1}',\"{2}\",\"{3}\"", ddlDistributor.SelectedItem.Value.ToString(),txtFromDt.Text.ToString().Replace("'", "''"),strCustomerIds.ToString(),strItemIds.ToString());
                            // ReturnScaler hands back the procedure's message text.
                            string result = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                            // A message containing "successfully!" is shown as a success; any
                            // other text is shown as an error.
                            if (result.Contains("successfully!"))
                            {
                                lblSuccessMsg.Text = result;
                            }
                            else
                            {
                                lblMsg.Text = result;
                            }
                        }
                        else
                        {
                            // Substring drops the label's last two characters, as with the
                            // distributor prompt.
                            lblMsg.Text = "Please select atlease one " + lblItem.Text.Substring(0, lblItem.Text.Length - 2);
                        }
                    }
                    else
                    {
                        lblMsg.Text = "Please select atlease one " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2);
                    }
                }
                else
                {
                    lblMsg.Text = "Please select From Date!";
                }
            }
            else
            {
                lblMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DefaultDistributor.aspx.cs :btnSave_Click()", Ex.ToString());
        }
    }
}
