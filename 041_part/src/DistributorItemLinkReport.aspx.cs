/*
 * Builds a report of the item links for the distributors a user gathers in a list box.
 * btnAdd_Click and btnRemove_Click maintain that list. btnGo_Click queries the VW_LINK_ITEM view
 * for every listed id, binds the rows to the grid and keeps the DataSet in ViewState. The three
 * navigator handlers page through that saved DataSet without querying again, and btnExcel_Click
 * exports it. Go must therefore succeed before paging or export can work; Go also leaves the
 * selected names in Session for the export heading.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;
using System.Data.Odbc;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using Smile.net;

public partial class DistributorItemLinkReport : System.Web.UI.Page
{
    #region "CLASS/FORM LEVEL STATEMENTS"

    GenClass cmGen = new GenClass();
    /// <summary>
    /// Holds the rows filled in btnGo_Click; the paging handlers replace it with the copy saved in
    /// ViewState, because a new empty DataSet is created on every request.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Serves both for error logging and for building and writing the Excel export.
    /// </summary>
    Export exp = new Export();
    #endregion

    #region "VARIABLE DECLARATION REGION"
    /// <summary>
    /// Colno only carries the column count of the bound table into Session["ColNo"] during paging.
    /// </summary>
    string strLoginId; string strConn; int Colno;
    SqlConnection sqlCon; OdbcConnection conn;
    #endregion
    #region "PAGE_LOAD CALLING REGION"
    protected void Page_Load(object sender, EventArgs e)
    {
        sqlCon = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"]);
        // The ODBC connection is created on each request but not opened here; in btnGo_Click the
        // data adapter's Fill opens and closes it.
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            lblDistributor.Text = cmGen.getLabelName("DISTRIBUTOR");
            // Drops the last two characters of the label text before building the watermark, and
            // the same trim is used for the error message and the export title. A label shorter
            // than two characters makes Substring throw, and the catch below logs it.
            TextBoxWatermarkExtender1.WatermarkText = "Enter " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name or ERPCode (Minimum 3 character)";
            strLoginId = (string)Session["LoginId"]; strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            if (!this.Page.IsPostBack)
            {
               // On first load the pager controls stay hidden until a report has been produced.
               navigatorSetting(false);
               CustAutoCompleteExtender1.ContextKey = "";
            }
        }
        catch (Exception exp) { this.exp.WriteToLog("DistributorItemLinkReport.aspx.cs :Page_Load ", exp.ToString()); }
        finally
        { if (conn.State == ConnectionState.Open) { conn.Close(); } }
    }
    #endregion

    #region "GO BUTTON CLICK CALLING REGION"
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = "";
            // Clears the message and the grid first, so that an empty selection or a failed query
            // does not leave the previous report on screen.
            dgDistItemLink.DataSource = null; dgDistItemLink.DataBind();
            String strDistributorIds = ""; String strDistributorName = ""; String strPlaceholders = "";
            // Asks the server for the view's column names in ordinal order as one string. FOR XML
            // PATH joins them, STUFF removes the leading ", ", and REPLACE turns the XML-escaped
            // &amp; back into &. For example, columns A and B give ", [A], [B]", which becomes
            // "[A], [B]".
            string strColumnList = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select REPLACE(Stuff((Select ', [' + cast(COLUMN_NAME as varchar) +']' from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME ='VW_LINK_ITEM' Order By ORDINAL_POSITION For Xml Path('')), 1, 2, ''),'&amp;','&')");
            // Removes the distributor id column from the select list so the grid does not show it;
            // the match needs the trailing comma, so the column is removed only when it is not the
            // last one.
            strColumnList = strColumnList.Replace("[DistributorId],", "");
            // Builds three parallel strings, each ending in a comma: quoted ids, display names and
            // one ODBC "?" placeholder per list item.
            foreach (ListItem item in lstDistributor.Items)
            {
                // The quoted ids only go into Session; the query itself receives the ids as
                // parameters.
                strDistributorIds = strDistributorIds + "'" + item.Value + "'" + ",";
                strDistributorName = strDistributorName + item.Text + ",";
                strPlaceholders = strPlaceholders + "?,";
            }

            // A non-empty id string means at least one distributor is in the list.
            if (strDistributorIds.Length>0)
            {
                Session["strDistributor"] = strDistributorIds; Session["strDistributorNames"] = strDistributorName;
                // The placeholder string loses its trailing comma; for example, three items give
                // "in (?,?,?)". "order by 2,4" sorts by the second and fourth columns of the built
                // select list, so the column order of the view decides the sort.
                OdbcDataAdapter sqlDADistItemLink = new OdbcDataAdapter("select " + strColumnList + " from [VW_LINK_ITEM] where distributorid in (" + strPlaceholders.Substring(0, strPlaceholders.Length - 1) + ") order by 2,4", conn);
                foreach (ListItem item in lstDistributor.Items)
                {
                    // ODBC parameters are positional, so every one can share the same name; their
                    // order matches the placeholders because both loops walk the list in the same
                    // order.
                    sqlDADistItemLink.SelectCommand.Parameters.AddWithValue("@DistributorId", item.Value);
                }
                // A timeout of zero lets the query run without any time limit.
                sqlDADistItemLink.SelectCommand.CommandTimeout = 0;
                sqlDADistItemLink.Fill(ds);
                dgDistItemLink.DataSource = ds;
                dgDistItemLink.DataBind();
                // Saving the DataSet in ViewState lets the paging handlers and the Excel export
                // reuse it on later postbacks.
                this.ViewState.Add("DistItemLink", dgDistItemLink.DataSource);
                btnExcel.Enabled = true;
                navigatorSetting(true);
            }
            else
            {
                // Reached when the list box is empty; no query runs.
                lblErrorMsg.Text = "Please Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
            }


        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("DistributorItemLinkReport.aspx.cs :btnGo_Click ", exp.ToString());
            lblErrorMsg.Text = "Error while processing report,please contact Admin.";
            // After a failure the grid is cleared, and the pager and export button keep their
            // previous state.
            dgDistItemLink.DataSource = null; dgDistItemLink.DataBind();
        }
        finally
        { if (conn.State == ConnectionState.Open) { conn.Close(); } }

    }
    #endregion
    #region Excel Button Event
    /// <summary>
    /// Writes the report saved by the last Go as a file under the page's folder and opens it in a
    /// popup window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string FileName = string.Empty; string filePath = string.Empty; string fileExtension = string.Empty;
        Session["ErrorLocation"] = "Error in DistributorItemLinkReport.aspx.cs :btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click";

        try
        {
            // Convert.ToString turns a missing Session value into an empty string, so the file
            // then ends with a bare dot.
            fileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name joins the user name and the current time in a 12-hour format without
            // an AM/PM designator.
            FileName = ((string)Session["UserName"]) + "_DistributorItemLinkReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileExtension;
            string strReportTitle = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Item Link Report";
            string body = String.Empty;
            // Needs a prior successful Go: the names in Session still carry their trailing comma,
            // which Substring removes, and the ViewState DataSet supplies the rows.
            body = this.exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], strReportTitle, (string)Session["UserName"], "For: " + Session["strDistributorNames"].ToString().Substring(0, Session["strDistributorNames"].ToString().Length - 1), "", (DataSet)this.ViewState["DistItemLink"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // MapPath resolves the bare file name against the current page's folder, so the popup
            // below can open the file by the same relative name.
            filePath = Server.MapPath(FileName);
            exp.AddExcelObject(filePath, body, fileExtension);
            string popupScript = "<script language=JavaScript>window.open('" + FileName + "','DistributorItemLinkReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" lets the popup script be registered only once per response.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            { ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript); }

        }
        catch (OdbcException oleEXP)
        {
            // Only ODBC failures are logged here; any other exception leaves the handler
            // unhandled.
            exp.WriteToLog("DistributorItemLinkReport.aspx.cs :btnExcel_Click()", oleEXP.ToString()); return;
        }

    }
    #endregion

    #region "NAVIGATOR SETTING REGION"
    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion

    #region "NAVIGATOR COMMANDS LEFT/CENTER/RIGHT REGION"
    /// <summary>
    /// The left, centre and right pager handlers are identical: each sets the page index from the
    /// command argument and rebinds the DataSet saved by btnGo_Click, which must be present in
    /// ViewState.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgDistItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)this.ViewState["DistItemLink"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgDistItemLink.DataSource = ds;
        dgDistItemLink.DataBind();
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgDistItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)this.ViewState["DistItemLink"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgDistItemLink.DataSource = ds;
        dgDistItemLink.DataBind();
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgDistItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)this.ViewState["DistItemLink"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgDistItemLink.DataSource = ds;
        dgDistItemLink.DataBind();
    }
    #endregion

    
    #region "ADD/REMOVE CONTROL REGION"
    protected void btnAdd_Click(object sender, System.EventArgs e)
    {
        lblErrorMsg.Text = "";
        // The hidden field holds the id chosen through the autocomplete; an empty id or one
        // already in the list is ignored, so each distributor appears at most once.
        if (hdfDistributorid.Value != ""
            && lstDistributor.Items.FindByValue(hdfDistributorid.Value) == null)
        {
            lstDistributor.Items.Add(new ListItem(txt_Distributor.Text, hdfDistributorid.Value));
        }
    }

    protected void btnRemove_Click(object sender, System.EventArgs e)
    {
        // Each pass removes the first selected item, if any, and the loop runs Count + 1 times.
        // For example, with three items of which two are selected, the first two passes remove
        // both and the remaining passes do nothing.
        for (int i = 0; i <= lstDistributor.Items.Count; i++)
        {
            if (lstDistributor.SelectedIndex != -1)
            {
                int index = lstDistributor.SelectedIndex;
                lstDistributor.Items.RemoveAt(index);
            }
        }
    }
    #endregion
}
