/*
 * Code-behind for a sales analysis report builder page. On first load it runs one stored procedure
 * that returns many lookup tables, keeps each table in Session under a fixed key, and fills the
 * lists and dropdowns from reportcontrolmaster and UOMMaster. On later postbacks the buttons move
 * report fields between the available lists (lstGroup, lstColumnGroup) and the chosen lists
 * (lstRows, lstColumns), or reorder the chosen ones. Every handler catches its own exceptions and
 * writes them to the log, so a failure leaves the page partly bound rather than showing an error.
 */
using ReportGen;
using CL;
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;
using Newtonsoft.Json;

public partial class SalesDumpAnalysis : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request, but only the first, non-postback load queries the database. Later
    /// postbacks rely on view state and the Session tables stored here.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {

            // Any exception in this handler, such as Session["UserAreaID"] being null at the
            // ToString call below, goes to the single catch at the end. Everything after the
            // failing step is then skipped.
            strLoginId = (string)Session["LoginId"];
            // A new connection object is built on each request and used only by the stored
            // procedure adapter. Fill opens and closes it itself when it is closed.
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string reportDate = string.Empty;
            string activeFlag;
            if (!this.Page.IsPostBack)
            {
                activeFlag = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'ACTIVEFLAG'");
                // An empty ACTIVEFLAG setting falls back to "1". Any other value must match an
                // item in ddlActive, or setting SelectedValue throws and ends the load.
                if (activeFlag == "")
                {
                    ddlActive.SelectedValue = "1";
                }
                else
                {
                    ddlActive.SelectedValue = activeFlag;
                }
                query = "select distinct top 1 lastupdatedate from SALESDUMP";
                reportDate = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                DateTime dtReportDate;
                // When lastupdatedate is empty or does not parse, txtReportDate keeps whatever the
                // markup gave it. Otherwise it shows the date as two-digit day, short month name
                // and four-digit year.
                if (DateTime.TryParse(reportDate, out dtReportDate))
                {
                    txtReportDate.Text = dtReportDate.ToString("dd-MMM-yyyy");
                }
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
                query = "";
                // The three ? placeholders are positional for ODBC, so the three parameters must
                // be added in this order. Their names do not matter.
                query = "Exec [prSalesanalysisLoad] ?,?,?";
                daCriteria = new OdbcDataAdapter(query, con);
                daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                daCriteria.SelectCommand.Parameters.AddWithValue("@UserAreaID", Session["UserAreaID"].ToString());
                daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                // A timeout of zero removes the time limit, so a slow procedure blocks the request
                // instead of failing.
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria);
                // Tables are read by position, so this mapping relies on the procedure returning
                // its result sets in exactly this order.
                dtUserCust = dsCriteria.Tables[0];
                dtUsermst = dsCriteria.Tables[1];
                dtCustomermst = dsCriteria.Tables[2];
                dtDefaultDist = dsCriteria.Tables[3];
                dtFirmName = dsCriteria.Tables[4];
                dtArea = dsCriteria.Tables[5];
                dtCity = dsCriteria.Tables[6];
                dtDistrict = dsCriteria.Tables[7];
                dtCountry = dsCriteria.Tables[8];
                dtState = dsCriteria.Tables[9];
                dtSubzone = dsCriteria.Tables[10];
                dtZone = dsCriteria.Tables[11];
                dtCustArea = dsCriteria.Tables[12];
                dtDistArea = dsCriteria.Tables[13];
                dtDistGroup = dsCriteria.Tables[14];
                dtUOM = dsCriteria.Tables[15];
                dtDistBranch = dsCriteria.Tables[16];
                dtCustBranch = dsCriteria.Tables[17];
                dtSurgeon = dsCriteria.Tables[18];
                dtRoute = dsCriteria.Tables[19];
                dtDistERPCode = dsCriteria.Tables[20];
                dtDistERPCodeValid = dsCriteria.Tables[21];
                dtYear = dsCriteria.Tables[22];
                dtMonth = dsCriteria.Tables[23];
                dtDay = dsCriteria.Tables[24];
                // The procedure's output has two shapes. When ItemClassificationCriteria is empty,
                // table 25 serves as both dt and dtUserDiv and the procedure returns 32 tables (0
                // to 31). Otherwise it returns 33 tables and each later table shifts up by one, so
                // dtItemAlias is 31 in the first case and 32 in the second.
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[25];
                    dtItem = dsCriteria.Tables[26];
                    dtManager = dsCriteria.Tables[27];
                    dtProductTree = dsCriteria.Tables[28];
                    dtDistValid = dsCriteria.Tables[29];
                    dtDivisionValid = dsCriteria.Tables[30];
                    dtItemAlias = dsCriteria.Tables[31];
                }
                else
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[26];
                    dtItem = dsCriteria.Tables[27];
                    dtManager = dsCriteria.Tables[28];
                    dtProductTree = dsCriteria.Tables[29];
                    dtDistValid = dsCriteria.Tables[30];
                    dtDivisionValid = dsCriteria.Tables[31];
                    dtItemAlias = dsCriteria.Tables[32];
                }

                // These Session keys are how the tables reach other requests. Renaming a key means
                // changing every reader of that key as well.
                Session["table1"] = dtUserCust;
                Session["UserMst"] = dtUsermst;
                Session["Customermst"] = dtCustomermst;
                Session["DefaultDist"] = dtDefaultDist;
                Session["GroupFirmMaster"] = dtFirmName;
                Session["Area"] = dtArea;
                Session["City"] = dtCity;
                Session["District"] = dtDistrict;
                Session["Country"] = dtCountry;
                Session["State"] = dtState;
                Session["Subzone"] = dtSubzone;
                Session["Zone"] = dtZone;
                Session["CustAreaMst"] = dtCustArea;
                Session["DistAreaMst"] = dtDistArea;
                Session["table"] = dt;
                Session["table2"] = dtUserDiv;
                Session["ItemMst"] = dtItem;
                Session["Manager"] = dtManager;
                Session["DistGroup"] = dtDistGroup;
                Session["dtUOM"] = dtUOM;
                Session["DistBranch"] = dtDistBranch;
                Session["CustBranch"] = dtCustBranch;
                Session["Surgeon"] = dtSurgeon;
                Session["Route"] = dtRoute;
                Session["dtProductTree"] = dtProductTree;
                Session["dtDistValid"] = dtDistValid;
                Session["dtDivisionValid"] = dtDivisionValid;
                Session["dtDistERPCode"] = dtDistERPCode;
                Session["dtDistERPCodeValid"] = dtDistERPCodeValid;
                Session["dtItemAlias"] = dtItemAlias;
                Session["dtYear"] = dtYear;
                Session["dtMonth"] = dtMonth;
                Session["dtDay"] = dtDay;
                query = "";
                // SALESVALUE is left out of the groupable fields even when it is marked
                // applicable.
                query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='1' and controlid not in('SALESVALUE') order by controlname"; 
                ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"Category",query);
                Session.Remove("GroupID");
                DataView dv = new DataView();
                dv = ds.Tables["Category"].DefaultView;
                dv.Sort = "ControlName";
                // The sorted view is kept in Session under GroupID, so later requests can reach
                // the same category list.
                Session["GroupID"] = dv;
                lstGroup.DataSource = dv;
                lstGroup.DataTextField = "ControlName";
                lstGroup.DataValueField = "Parameter";
                lstGroup.DataBind();
                Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";
                query = "select ControlName,ControlId from reportcontrolmaster where isCriteria='1' order by controlname";
                // dsCriteria is reused here, replacing the stored procedure's DataSet that was
                // read above.
                dsCriteria = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"Criteria",query);
                dtCr = dsCriteria.Tables["Criteria"];
                Session["dtCra"] = dtCr;
                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();
                // Inserting the prompts after DataBind keeps them at index 0 above the bound rows.
                // Each prompt's value equals its text.
                ddlCriteria.Items.Insert(0, "Select Filter");
                ddlValue.Items.Insert(0, "Select Value");
                Session["ErrorPosition"] = "After select query  for ITEMMASTER";
                dtset = new DataSet();
                // An empty table that holds the selected groups. Its primary key is Columns[1],
                // "Name", so adding a second row with the same Name throws a constraint exception.
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(string));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("ID", typeof(string));
                DataColumn[] keys = new DataColumn[1];
                keys[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = keys;
                Session["grpList"] = dataTable;

                string DefaultUom = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                query = "select ID,UOMDescription from UOMMaster";
                DataSet dsUOM = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
                if (dsUOM.Tables.Count > 0)
                {
                    ddlValueQty.DataSource = dsUOM;
                    ddlValueQty.DataTextField = "UOMDescription";
                    ddlValueQty.DataValueField = "ID";
                    ddlValueQty.DataBind();
                    // The extra ReportingUnit entry with value "0" is what the page selects when
                    // no DefaultUOM setting exists.
                    ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));
                    if (DefaultUom != "")
                    {
                        // A DefaultUOM value that matches no UOMMaster ID makes this setter throw.
                        // The outer catch then skips the column list binding below.
                        ddlValueQty.SelectedValue = DefaultUom;
                    }
                    else
                    {
                        ddlValueQty.SelectedValue = "0";
                    }
                }

                // Only controls flagged as date controls are offered as column groupings.
                query = "select controlid,controlname from reportcontrolmaster where isdatecontrol = 1 order by controlname";
                DataSet dsColumns = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Columns", query);
                if (dsColumns.Tables.Count > 0)
                {
                    lstColumnGroup.DataSource = dsColumns.Tables[0];
                    lstColumnGroup.DataTextField = "controlname";
                    lstColumnGroup.DataValueField = "controlid";
                    lstColumnGroup.DataBind();
                }

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :Page_Load()", ex.ToString());
        }
    }
    /// <summary>
    /// Moves the selected available field to the end of lstRows. With nothing selected,
    /// SelectedItem is null and the exception is only logged.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
        try
        {
            ListItem li = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            lstRows.Items.Add(li);
            // A new ListItem can remove the original because ListItem equality compares Text and
            // Value. If two items share both, only the first one found is removed.
            lstGroup.Items.Remove(li);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnAddRows_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Returns the selected row field to lstGroup. It then rebinds lstGroup from a sorted copy so
    /// the returned item lands in alphabetical order instead of at the end.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        try
        {

            ListItem li = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
            lstRows.Items.Remove(li);
            lstGroup.Items.Add(li);
            DataTable dt = new DataTable();
            // The column names must equal the DataTextField and DataValueField set at load
            // ("ControlName" and "Parameter"), since those settings persist across postbacks and
            // are reused by this DataBind.
            dt.Columns.Add("ControlName", typeof(string));
            dt.Columns.Add("Parameter", typeof(string));
            foreach (ListItem item in lstGroup.Items)
            {
                dt.Rows.Add(item.Text.ToString(), item.Value.ToString());
            }
            // Binding a DataTable goes through its DefaultView, so this sort decides the list
            // order.
            dt.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dt;
            lstGroup.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnRemoveRow_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Same move as btnAddRows_Click, but for date column fields from lstColumnGroup to lstColumns.
    /// </summary>
    protected void btnAddCol_Click(object sender, EventArgs e)
    {
        try
        {
            ListItem li = new ListItem(lstColumnGroup.SelectedItem.Text, lstColumnGroup.SelectedItem.Value);
            lstColumns.Items.Add(li);
            lstColumnGroup.Items.Remove(li);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnAddCol_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Mirrors btnRemoveRow_Click for columns, restoring alphabetical order in lstColumnGroup after
    /// the field is returned.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, EventArgs e)
    {
        try
        {
            ListItem li = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
            lstColumns.Items.Remove(li);
            lstColumnGroup.Items.Add(li);
            // The columns use ControlName and controlid since lstColumnGroup was first bound to
            // controlname and controlid; binding reuses the field names set at load, and DataTable
            // column lookup is case-insensitive only for an unambiguous match, so these names must
            // resolve to the bound fields.
            DataTable dt = new DataTable();
            dt.Columns.Add("ControlName", typeof(string));
            dt.Columns.Add("controlid", typeof(string));
            foreach (ListItem item in lstColumnGroup.Items)
            {
                dt.Rows.Add(item.Text.ToString(), item.Value.ToString());
            }
            dt.DefaultView.Sort = "ControlName";
            lstColumnGroup.DataSource = dt;
            lstColumnGroup.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnRemoveCol_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// The up and down handlers differ only in the flag they pass: true for up, false for down. The
    /// actual repositioning is done by Move.reorderList on the chosen list.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        try
        {
            Move.reorderList(lstRows, true);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnRowsUP_Click()", ex.ToString());
        }
    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        try
        {
            Move.reorderList(lstRows, false);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnRowDown_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Same as the row reorder handlers, but applied to lstColumns.
    /// </summary>
    protected void btnColUp_Click(object sender, EventArgs e)
    {
        try
        {
            Move.reorderList(lstColumns, true);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnColUp_Click()", ex.ToString());
        }
    }
    protected void btnColDown_Click(object sender, EventArgs e)
    {
        try
        {
            Move.reorderList(lstColumns, false);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnColDown_Click()", ex.ToString());
        }
    }

    #region Variables
    /// <summary>
    /// First holds the stored procedure's 32 or 33 result tables, then the criteria list from
    /// reportcontrolmaster. Both are filled only on the first load.
    /// </summary>
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    /// <summary>
    /// The criteria table bound to ddlCriteria, also kept in Session["dtCra"].
    /// </summary>
    DataTable dtCr;    
    OdbcConnection con;
    /// <summary>
    /// Holds the GroupList table whose Name column is the primary key.
    /// </summary>
    DataSet dtset;
    int Colno;
    int rowNo;
    int cindex;
    #endregion
}
