/*
 * Shows a summary grid whose rows each expand into a nested grid of matching detail rows, with
 * filters for distributor, financial year and unit, plus an export of the detail table.
 * BindGridview on the first request and btnGo_Click both run prDashboardDistributorGroupWiseSA and
 * put the resulting DataSet into Session["dsGetDistributorGroup"] before binding. The first table
 * feeds gvCustomers, while OnRowDataBound filters the second table for each row and btExcel_Click
 * writes it out. Paging rebinds from that same Session copy, so expanding rows never queries the
 * database again.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.Odbc;
using System.Data;
using System.IO;
using DataAccess_Net;
using System.Data.SqlClient;

public partial class ExpandCollapseGrid : System.Web.UI.Page
{
    /// <summary>
    /// Built per page instance from the ConnectionString setting; BindGridview opens and closes it
    /// around its single query.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcDataAdapter da;
    Export export = new Export();
    GenClass genClass = new GenClass();

    /// <summary>
    /// strUserId and strUserType are filled only by the first-request Page_Load and are empty again
    /// on every postback, because the page object is rebuilt each request; btnGo_Click reloads the
    /// user id from Session for that reason.
    /// </summary>
    string strUserId = string.Empty;
    string strDistributorLabelName = string.Empty;
    private bool IsHeader;
    string strSqlQuery = string.Empty;
    string strUOMIds = string.Empty;
    string strUserType = string.Empty;
    DataSet dsData = new DataSet();
    DataTable dtData = new DataTable();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                // A missing UserId in Session throws here; the catch logs it and the lists and
                // grid stay empty.
                strUserId = Session["UserId"].ToString();

                if (!this.Page.IsPostBack)
                {
                    strSqlQuery = "Select Type from UserMaster where id='" + strUserId + "'";
                    // The user type has to be known before fillCombo runs, since it narrows the
                    // distributor list and chooses the allowed units.
                    strUserType = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                                            strSqlQuery);

                    fillCombo();
                    BindGridview();
                    DivExcel.Visible = true;
                    divDisCount.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ExpandCollapseGrid: Page_Load()", (ex.InnerException ?? ex).Message);
        }
    }

    private void fillCombo()
    {
        string strDistCaption;
        DataSet dsData = new DataSet();

        strSqlQuery = "select controlname from reportcontrolmaster where controlid='Distributor'";
        strDistCaption = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                                        strSqlQuery);

        // Kept in ViewState so the distributor caption survives postbacks.
        this.ViewState["lblDistributor"] = strDistCaption;

        // Only distributors with a DistributorDivisionVerification row are listed. Type 3 users
        // see those with their own user id, types 7 and 8 see those linked to them through
        // DISTRIBUTORDIVISIONSALESMAN, and any other type sees all of them.
        strSqlQuery = "select distinct cast(PDistributor.DistributorId as int) as DistributorId,Distributor from PDistributor,DistributorDivisionVerification where DistributorDivisionVerification.DistributorId=PDistributor.DistributorId";

        if (strUserType == "3")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.Userid = '" + strUserId + "'";
        }
        else if (strUserType == "7")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')"; 
        }
        else if (strUserType == "8")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        strSqlQuery = strSqlQuery + " order by Distributor";
        dsData = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor",
        strSqlQuery);


        lstDistributor.DataSource = dsData;
        lstDistributor.DataTextField = "Distributor";
        lstDistributor.DataValueField = "DistributorId";
        lstDistributor.DataBind();

        // Years up to today come newest first, so index 0 is the latest year; that is the default
        // for the first load and what btnClear_Click returns to.
        strSqlQuery = "select distinct Fyear as FyearId,Fyear from Pdate where Date <= getdate() order by Fyear desc";
        dsData = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYear",
        strSqlQuery);

        ddlYear.DataSource = dsData;
        ddlYear.DataTextField = "Fyear";
        ddlYear.DataValueField = "FyearId";
        ddlYear.DataBind();

        // AllowedUOM is placed straight inside IN(...), so it has to be a comma list of UOMMaster
        // ids; when it is empty, every unit flagged IsQuantity is offered.
        string uomid = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                                        "select AllowedUOM from UserTypeWiseUOM where UserType= " + strUserType);
        if (!string.IsNullOrEmpty(uomid))
        {
            strSqlQuery = "select UOMKey as Id,UOMDescription as Name from UOMMaster where id in (" +
                                uomid + ") ";
            var defUOM = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                                   "select DefaultUOM from UserTypeWiseUOM where UserType= " + strUserType);
        }
        else
        {
            var defUOM = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],
                                  "select Name from SETTINGS where Id= 'DefaultUOM'");

            strSqlQuery = "select UOMKey as Id,UOMDescription as Name from UOMMaster where IsQuantity=1";
        }

        dsData = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMDescription",
        strSqlQuery);

        // Items show the unit description and carry UOMKey as their value, which btnGo_Click sends
        // as the unit id.
        ddlUnit.DataSource = dsData;
        ddlUnit.DataTextField = "Name";
        ddlUnit.DataValueField = "Id";
        ddlUnit.DataBind();
    }

    protected void btExcel_Click(object sender, EventArgs e)
    {
        try 
        {
            string strParam = string.Empty;
            string strRptCriteria = (string)ViewState["strWhereTitle"];
            string strSaveFilePath = string.Empty;
            string strDosDatePath = string.Empty;
            string strTodayDate = string.Empty;
            string strToOrgCat = string.Empty;
            string strFileExts = "xls";
            string mailbody = string.Empty;
            DataSet rptData = null;

            string strAttachmentPath = string.Empty;

            // Without a stored DataSet rptData stays null, the table access below throws, and the
            // catch logs it without writing a file.
            if (Session["dsGetDistributorGroup"] != null)
                rptData = (DataSet)Session["dsGetDistributorGroup"];

            // The name joins the session user name, a fixed tag and the current time as four-digit
            // year, short month name, day, 12-hour hour, minutes and seconds, with an .xls
            // extension. An existing file of that name is deleted so AppendText starts empty.
            strDosDatePath = (string)Session["UserName"] + "_ExpandAndCollapseGrid_" +
                             Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))
                             + "." + @strFileExts;

            string strPath = string.Empty;

            strPath = Server.MapPath(strDosDatePath);

            if (System.IO.File.Exists(strPath))
                System.IO.File.Delete(strPath);

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            IsHeader = true;
            // Only the second table, the detail rows, is exported, as the HTML table
            // ConvertDataTableToHTML builds.
            strParam = ConvertDataTableToHTML(rptData.Tables[1]);
            StreamWriter strm;
             
            strm = File.AppendText(strPath);
            strm.WriteLine(strParam);
            strm.Close();

            Boolean blIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

            // Session IsExcel decides whether SaveAsExcel also runs on the file; a missing value
            // throws on ToString and is logged.
            if (blIsExcel == true)
                genClass.SaveAsExcel(strPath);

            // Opens the written file in a named window, and the fixed key means at most one such
            // script is registered per response.
            string msg = "<script language=JavaScript>window.open('" + strDosDatePath + "','ExpandCollapseGrid','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", msg);
            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("ExpandCollapseGrid: btnExcel_Click()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Builds one HTML string: a styled header row of column names, then one row per data row
    /// holding each value's ToString text, so DBNull cells come out empty. An empty table yields
    /// only the header row.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        string html = "<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">";
        //add header row
        html += "<tr>";
        for (int i = 0; i < dt.Columns.Count; i++)
            html += "<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[i].ColumnName + "</td>";
        html += "</tr>";
        //add rows
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            html += "<tr>";
            for (int j = 0; j < dt.Columns.Count; j++)
                html += "<td>" + dt.Rows[i][j].ToString() + "</td>";
            html += "</tr>";
        }
        html += "</table>";
        return html;
    }


    protected void BindGridview()
    {
        DataSet ds = new DataSet();
        string strfilteritem = string.Empty;
        string strFilter = string.Empty;
        string query = string.Empty;
        string strYear = string.Empty;
        try
        {
            // Open throws on a connection that is already open, so any open state is closed first.
            if (odbcconn.State == ConnectionState.Open) odbcconn.Close();
            odbcconn.Open();
            // fillCombo has already bound the year list, so on the first load this is the first
            // and newest year.
            strYear = ddlYear.SelectedValue;
            // ODBC binds the four question marks by position: user, filter items, a third slot and
            // year. Here the filters and the third slot are empty strings, while btnGo_Click sends
            // the selected distributors and the unit id in the same places, so the differing
            // parameter names make no difference.
            query = "exec prDashboardDistributorGroupWiseSA ?,?,?,?";
            da = new OdbcDataAdapter(query, odbcconn);
            da.SelectCommand.CommandTimeout = 0;
            da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@FilterItem", strfilteritem);
            da.SelectCommand.Parameters.AddWithValue("@Filter", strFilter);
            da.SelectCommand.Parameters.AddWithValue("@Year", strYear ?? string.Empty);
            da.Fill(ds);
            // If the procedure returns no result set, Tables[0] throws instead of being null, and
            // the catch logs it.
            if ((ds.Tables[0] == null || ds.Tables[0].Rows.Count == 0))
            {
                Session["dsGetDistributorGroup"] = null;
                gvCustomers.DataSource = null;
                gvCustomers.DataBind();
            }
            else
            {

                // The DataSet goes into Session before DataBind because binding fires
                // OnRowDataBound, which reads the detail table from Session. The count label shows
                // the row count of the second table.
                Session["dsGetDistributorGroup"] = ds;
                gvCustomers.DataSource = ds.Tables[0];
                gvCustomers.DataBind();
                lblDistCount.Style.Add("visibility", "visible");
                lblDistCount.Text = "Count of distributors: " + ds.Tables[1].Rows.Count;
                
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ExpandCollapseGrid: BindGridview()", (ex.InnerException ?? ex).Message);
        }
        finally
        {
            if (odbcconn.State == ConnectionState.Open) odbcconn.Close();
        }
    }

    protected void OnRowDataBound(Object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Cell 1 of each summary row holds the Dealer value used to pick its detail rows for
            // the nested gvOrders grid.
            string dealerName = e.Row.Cells[1].Text;
            DataSet ordersDataSource = new DataSet();
            ordersDataSource = (DataSet)Session["dsGetDistributorGroup"];
            // Single quotes are doubled to fit DataTable.Select syntax, so A'B becomes Dealer
            // ='A''B'.
            string sortExpression = "Dealer ='" + Server.HtmlDecode(dealerName).Replace("'", "''") + "'";
            // Cell text is HTML-encoded, so "A & B" arrives as "A &amp; B"; HtmlDecode turns it
            // back into "A & B" for the filter, and removing "amp;" then finds nothing left.
            sortExpression = sortExpression.Replace("amp;", "");
            GridView gridView = e.Row.FindControl("gvOrders") as GridView;
            // CopyToDataTable throws on an empty result, so every summary row needs at least one
            // detail row with the same Dealer value.
            gridView.DataSource = ordersDataSource.Tables[1].Select(sortExpression).CopyToDataTable();
            gridView.DataBind();
        }

    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        OdbcConnection ocon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet ds = new DataSet();
        string strfilteritem = string.Empty;
        string uomId = string.Empty;
        string query = string.Empty;
        int intCount = 0;
        string tooltip = string.Empty;

        lblShowSelectedItem.Visible = true;
        lblYear.Text = ddlYear.SelectedItem.Text;
        lblUom.Text = ddlUnit.SelectedItem.Text;
        DivExcel.Visible = true;
        lblDistCount.Text = "";

        try
        {
            // Read from Session again because the field is empty on postbacks.
            strUserId = Session["UserId"].ToString();
            // A new search always starts on the first page.
            gvCustomers.PageIndex = 0;
            uomId = ddlUnit.SelectedValue.ToString();

            string strYear = ddlYear.SelectedValue;

            if(lstDistributor.SelectedItem == null)
            {
                lblT_Outlet.Visible = false;
                lblOutlet.Visible = false;
            }

            // Each selected item shows the outlet labels, raises the "n Selected" count and adds
            // its text to the tooltip, which is trimmed of its trailing comma each time.
            foreach (ListItem item in lstDistributor.Items)

                if (item.Selected)
                {
                    lblT_Outlet.Visible = true;
                    lblOutlet.Visible = true;
                    strfilteritem = strfilteritem + item.Value + ",";
                    strfilteritem = strfilteritem + item.Value + ",";
                    intCount = intCount + 1;
                    lblOutlet.Text = intCount.ToString() + " Selected";
                    tooltip = tooltip + item.Text + ",";
                    lblOutlet.ToolTip = tooltip.TrimEnd(',');

                }

            // The trailing comma is removed before the list is sent.
            if (strfilteritem.Length > 0)
                strfilteritem = strfilteritem.Substring(0, (strfilteritem.Length - 1));

            if (ocon.State == ConnectionState.Open) ocon.Close();
            ocon.Open();


            query = "exec prDashboardDistributorGroupWiseSA ?,?,?,?";

            OdbcDataAdapter oda = new OdbcDataAdapter(query, ocon);
            oda.SelectCommand.CommandTimeout = 0;
            oda.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
            oda.SelectCommand.Parameters.AddWithValue("@FilterItem", strfilteritem);
            // Positional binding puts the unit id in the third slot, the one where BindGridview
            // sends an empty filter.
            oda.SelectCommand.Parameters.AddWithValue("@UomId", uomId);
            oda.SelectCommand.Parameters.AddWithValue("@Year", strYear ?? string.Empty);
            oda.Fill(ds);
            // An empty first table also clears the Session copy, so paging and export afterwards
            // find no data.
            if ((ds.Tables[0] == null || ds.Tables[0].Rows.Count == 0))
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Data not found";
                Session["dsGetDistributorGroup"] = null;
                gvCustomers.DataSource = null;
                gvCustomers.DataBind();
            }
            else
            {
                lblMessage.Visible = false;
                lblMessage.Text = "";

                // Stored before DataBind for the same reason as in BindGridview, since the nested
                // grids read it while binding.
                Session["dsGetDistributorGroup"] = ds;
                gvCustomers.DataSource = ds.Tables[0];
                gvCustomers.DataBind();
                lblDistCount.Style.Add("visibility", "visible");
                lblDistCount.Text = "Count of distributors: " + ds.Tables[1].Rows.Count;

            }
        }
        catch (Exception ex)
        {
            if (ocon.State == ConnectionState.Open) ocon.Close();
            export.WriteToLog("ExpandCollapseGrid: btnGo_Click()", (ex.InnerException ?? ex).Message);
        }
        finally
        {
            if (ocon.State == ConnectionState.Open) ocon.Close();
        }
    }

    protected void btnClear_Click(object sender, EventArgs e)
    {
        // Resets the filters and empties the grid but leaves Session["dsGetDistributorGroup"] in
        // place, so paging still finds the last result.
        lstDistributor.ClearSelection();
        lblMessage.Visible = false;
        lblMessage.Text = "";
        ddlUnit.SelectedIndex = 0;
        gvCustomers.DataSource = null;
        gvCustomers.DataBind();
        lblMessage.Text = string.Empty;

        gvCustomers.PageIndex = 0;

        // Index 0 is the newest year, given the order fillCombo loads them in.
        ddlYear.SelectedIndex = 0;
        ddlUnit.SelectedIndex = 0;

        lblOutlet.ToolTip = string.Empty;
        lblOutlet.Text = string.Empty;
        lblShowSelectedItem.Visible = false;
        DivExcel.Visible = false;
        lblDistCount.Text = string.Empty;

    }

    protected void OnPageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // A DataSet bound without a DataMember shows its first table, so the summary table is
        // reused here and OnRowDataBound rebuilds the nested grids from the same Session copy.
        // With no stored data the index changes but nothing is rebound.
        gvCustomers.PageIndex = e.NewPageIndex;
        if (Session["dsGetDistributorGroup"] != null)
        {
            DataSet avnnn = (DataSet)Session["dsGetDistributorGroup"];
            gvCustomers.DataSource = avnnn;
            gvCustomers.DataBind();
        }
    }
}
