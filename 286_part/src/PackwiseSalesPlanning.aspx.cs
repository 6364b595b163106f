/*
 * Builds a packwise sales-planning report page. On first load it fills the distributor and brand
 * drop-downs from ODBC queries, and when a DisplayRecent query string is given it replays a stored
 * report run. btnGenerate_Click either uses that stored parameter string, split by
 * SplitParameterList, or checks the form fields, records the run and passes seven positional
 * parameters to the prDistBrandWisePlanning procedure. The resulting DataSet is kept in
 * Session["DataSet"] and bound to the grid, and btnExportExcel_Click later writes it to a .xls
 * file. gvReportGrid_RowDataBound builds a collapsible row hierarchy from which of cells 2 to 4
 * are empty.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Web.Services;
using System.IO;
using System.Xml.Linq;
using System.Web.Configuration;

public partial class PackwiseSalesPlanning : System.Web.UI.Page
{
    Export exp = new Export();
    string brandQuery = "";
   
    string strLoginId = "";
   
    GenClass objGen = new GenClass();

    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only in Page_Load while replaying a recent report. On a normal button postback a new
    /// page instance starts with "", so btnGenerate_Click takes the form path.
    /// </summary>
    string RecentReportParameter = "";

    private OdbcConnection conn;
    private DataSet dSet;
    private OdbcDataAdapter dataAdapter;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Each button disables itself on click and then posts back through the generated postback
        // reference, because a disabled submit button would not post back on its own.
        btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, "").ToString());
        btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, "").ToString());

        // The area name is read-only in the browser; txtAreaID carries the id that is sent to the
        // procedure.
        txtAreaName.Attributes.Add("readonly", "readonly");
        if (!Page.IsPostBack)
        {
            lblDist.Text = objGen.getLabelName("DISTRIBUTOR");
            lblBrand.Text = objGen.getLabelName("BRAND");

            try
            {
                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                conn.Open();

                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    brandQuery = "SELECT DISTINCT BRANDID,BRAND FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ORDER BY BRAND";
                }
                else
                {
                    brandQuery = "SELECT DISTINCT BRANDID,BRAND FROM PITEM ORDER BY BRAND";
                }


                // Used as the UserId parameter of the distributor query below; a missing value is
                // sent as "".
                strLoginId = (string)Session["LoginId"];

                string strUserAreaId = (string)Session["UserAreaID"];

                conn.Close();

                dSet = new DataSet();
                // Lists distributors whose area appears in an AreaParentList row whose
                // AreaParentId contains one of the user's mapped area ids as a substring (LIKE
                // '%id%'). The single ? is an ODBC positional placeholder.
                dataAdapter = new OdbcDataAdapter("select DISTRIBUTORID,DISTRIBUTOR from PDistributor,(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where PDistributor.AREAID = usermultiarea.Areaid ORDER BY DISTRIBUTOR", conn);
                dataAdapter.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");


                // Fill opens the closed connection for the query and closes it again, so the Close
                // call above does not stop the binding.
                dataAdapter.Fill(dSet);

                ddlDistributor.DataSource = dSet.Tables[0];
                ddlDistributor.DataValueField = "DISTRIBUTORID";
                ddlDistributor.DataTextField = "DISTRIBUTOR";
                ddlDistributor.DataBind();

                // The prompt text drops the last two characters of the label: a label "Brand :"
                // would give "Select Brand". Its empty value is what a blank selection posts.
                ListItem lstDist = new ListItem("Select " + lblDist.Text.Substring(0, lblDist.Text.Length - 2), "");
                ddlDistributor.Items.Insert(0, lstDist);


                dSet = new DataSet();
                dataAdapter = new OdbcDataAdapter(brandQuery, conn);
                dataAdapter.Fill(dSet);

                ddlBrand.DataSource = dSet.Tables[0];
                ddlBrand.DataValueField = "BRANDID";
                ddlBrand.DataTextField = "BRAND";
                ddlBrand.DataBind();

                lstDist = new ListItem("Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2), "");
                ddlBrand.Items.Insert(0, lstDist);

                // The record id is the text after the last underscore, so DisplayRecent=abc_17
                // searches for "17". With no underscore, LastIndexOf gives -1 and the whole value
                // is used.
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    using (OdbcDataReader recordset = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)))
                    {
                        // If several rows come back, the last row's criteria and parameter are the
                        // ones kept.
                        while (recordset.Read())
                        {
                            lblRecentCriteria.Text = recordset["criteria"].ToString();
                            RecentReportParameter = recordset["parameter"].ToString();
                        }
                    }
                    // Called directly so the report is produced on first load, with
                    // RecentReportParameter already filled.
                    btnGenerate_Click(sender, e);
                }


            }
            catch (Exception ex)
            {
                exp.WriteToLog("PackwiseSalesPlanning: Page_Load", ex.ToString());

            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            DataSet dSet = new DataSet();

            OdbcDataAdapter dataAdapter = new OdbcDataAdapter();

            conn.Open();
            string strExecStmt = "";
            // Replay path: the stored string must split into exactly seven values, in the order of
            // the names below. Any other count, or a null from a parse failure, leaves strExecStmt
            // empty, so nothing is queried or bound.
            if (RecentReportParameter != "")
            {
                List<string> values = SplitParameterList(RecentReportParameter);
                if (values != null && values.Count == 7)
                {
                    strExecStmt = "EXEC prDistBrandWisePlanning ?,?,?,?,?,?,?";

                    dataAdapter = new OdbcDataAdapter(strExecStmt, conn);
                    string[] names = { "@UserId", "@ToDate", "@StockNorms", "@NoOfDays", "@AreaId", "@DistributorId", "@BrandId" };
                    // ODBC binds ? placeholders by position, so these names are only labels and
                    // the array order is what matters.
                    for (int k = 0; k < names.Length; k++)
                    {
                        dataAdapter.SelectCommand.Parameters.AddWithValue(names[k], values[k]);
                    }
                }
            }
            else if (lblToDt.Text != "")
            {
                if (txtNoOfDays.Text != "")
                {
                    if (txtStockNorms.Text != "")
                    {
                        if (txtAreaName.Text != "")
                        {
                            // A to-date that does not parse throws here and is logged by the catch
                            // below.
                            DateTime ToDate = DateTime.Parse(lblToDt.Text);

                            lblRecentCriteria.Text = "";

                            // execStmt is the replayable form of the parameters: each value is
                            // quoted by QuoteLiteral and joined with commas, the format
                            // SplitParameterList reads back.
                            execStmt = QuoteLiteral((string)Session["UserId"]) +
                                       "," + QuoteLiteral(ToDate.ToString("yyyy-MM-dd")) +
                                       "," + QuoteLiteral(txtStockNorms.Text) +
                                       "," + QuoteLiteral(txtNoOfDays.Text) +
                                       "," + QuoteLiteral(txtAreaID.Text) +
                                       "," + QuoteLiteral(ddlDistributor.SelectedItem.Value.ToString()) +
                                       "," + QuoteLiteral(ddlBrand.SelectedItem.Value.ToString());

                            // The criteria text shows the distributor and brand values (ids), not
                            // their display text.
                            execStmtCriteria = "TODATE:" + ToDate.ToString("yyyy-MM-dd") +
                                                ", STOCK NORM(N) IN DAYS:" + txtStockNorms.Text +
                                                ", NOOFDAYS:" + txtNoOfDays.Text + 
                                                ", AREA:" + txtAreaName.Text + 
                                                ", DISTRIBUTOR:" + ddlDistributor.SelectedItem.Value.ToString() + 
                                                ", BRAND:" + ddlBrand.SelectedItem.Value.ToString();

                            Session["ProcedureName"] = "prDistBrandWisePlanning";
                                                
                            string strSubMenu = Session["SubMenu"].ToString();

                        // Records the run with a key built from the procedure name and sub-menu,
                        // the quoted parameter string and the readable criteria.
                        objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"],
                                                    System.DateTime.Now.ToString(),
                                                    objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0",
                                       Session["ProcedureName"] + "_" + strSubMenu, execStmt, execStmtCriteria, "");


                            // Passes the same seven values as execStmt, as real parameters and in
                            // the same order as the replay path.
                            strExecStmt = "EXEC prDistBrandWisePlanning ?,?,?,?,?,?,?";

                            dataAdapter = new OdbcDataAdapter(strExecStmt, conn);
                            dataAdapter.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                            dataAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", ToDate.ToString("yyyy-MM-dd"));
                            dataAdapter.SelectCommand.Parameters.AddWithValue("@StockNorms", txtStockNorms.Text);
                            dataAdapter.SelectCommand.Parameters.AddWithValue("@NoOfDays", txtNoOfDays.Text);
                            dataAdapter.SelectCommand.Parameters.AddWithValue("@AreaId", txtAreaID.Text);
                            dataAdapter.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedItem.Value.ToString());
                            dataAdapter.SelectCommand.Parameters.AddWithValue("@BrandId", ddlBrand.SelectedItem.Value.ToString());
                        }
                        else
                        {
                            lblErrorMessage.Text = "Area Can Not be Blank";
                        }
                    }
                    else
                    {
                        lblErrorMessage.Text = "Stock Norms Can Not be Blank";
                    }
                }
                else
                {
                    lblErrorMessage.Text = "Number of Days Can Not be Blank";
                }
            }
            // strExecStmt is non-empty only when one of the two paths finished building the
            // command.
            if (strExecStmt != "")
            {
                // A timeout of 0 lets the procedure run with no time limit.
                dataAdapter.SelectCommand.CommandTimeout = 0;
                dataAdapter.Fill(dSet);

                // This is the same DataSet object that is renamed below, so the exported data gets
                // the trimmed column names too.
                Session["DataSet"] = dSet;
                Session["ColNo"] = dSet.Tables[0].Columns.Count;
                int ColCount = dSet.Tables[0].Columns.Count;
                for (int j = 0; j < ColCount; j++)
                {
                    string columnName = dSet.Tables[0].Columns[j].ColumnName.ToString();
                    // A leading brace prefix is cut from column names: "{2}QTY" has "}" at index
                    // 2, so Substring(3) gives "QTY". A name with "{" but no "}" gets clk = -1,
                    // and Substring(0) keeps it whole.
                    if (columnName.IndexOf("{") >= 0)
                    {
                        int clk = columnName.IndexOf("}");
                        string pit = columnName.Substring((clk + 1));
                        columnName = pit;
                        dSet.Tables[0].Columns[j].ColumnName = pit;
                        dSet.Tables[0].AcceptChanges();
                    }
                }
                gvReportGrid.DataSource = dSet;
                gvReportGrid.DataBind();

                // Export is enabled only after a successful bind, because it reads
                // Session["DataSet"].
                btnExportExcel.Enabled = true;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PackwiseSalesPlanning: btnGenerate_Click()", ex.ToString());

        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
    /// <summary>
    /// Wraps a value in single quotes and doubles any quote inside it, so it's becomes 'it''s'. A
    /// null value becomes ''.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    /// <summary>
    /// Parses the comma-separated list written with QuoteLiteral back into values, and also accepts
    /// bare unquoted values, which are trimmed. For example "'it''s', 5 ,'x'" gives it's, 5 and x.
    /// Returns null when a quote is never closed. An empty string gives an empty list, and a
    /// trailing comma adds no empty last value.
    /// </summary>
    private static List<string> SplitParameterList(string text)
    {
        List<string> values = new List<string>();
        int i = 0;
        while (i < text.Length)
        {
            while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
            StringBuilder sb = new StringBuilder();
            if (i < text.Length && text[i] == '\'')
            {
                i++;
                while (true)
                {
                    if (i >= text.Length) return null;
                    if (text[i] == '\'')
                    {
                        // Two quotes in a row inside a quoted value stand for one literal quote.
                        if (i + 1 < text.Length && text[i + 1] == '\'')
                        {
                            sb.Append('\'');
                            i += 2;
                            continue;
                        }
                        i++;
                        break;
                    }
                    sb.Append(text[i++]);
                }
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
            }
            else
            {
                while (i < text.Length && text[i] != ',') sb.Append(text[i++]);
                sb = new StringBuilder(sb.ToString().Trim());
            }
            // Consumes the separating comma. After a quoted value, any other character, as in
            // "'a'b", makes the whole list invalid.
            if (i < text.Length)
            {
                if (text[i] != ',') return null;
                i++;
            }
            values.Add(sb.ToString());
        }
        return values;
    }

    /// <summary>
    /// Writes the report held in Session["DataSet"] to a new .xls file in the page's folder and
    /// opens it in a new browser window through a startup script. Needs btnGenerate_Click to have
    /// stored a DataSet in this session first.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        DataSet ds = new DataSet();
        ds = (DataSet)Session["DataSet"];

        string username = (string)Session["UserName"];
        string secondPart = "_PackwiseSalesPlanning_";

        DateTime CurrentDate = System.DateTime.Now;
        // Formatting the time and parsing it back drops its sub-second part.
        DateTime Serverdate = DateTime.Parse(CurrentDate.ToString());

        string excelname;
        // The name is the user name, "_PackwiseSalesPlanning_" and a stamp of year, abbreviated
        // month name, day, 12-hour hour, minutes and seconds.
        excelname = username + secondPart + Convert.ToString(Serverdate.ToString("yyyyMMMddhhmmss")) + ".xls";
  

        string stringToDisplay = "";
        string fullPath = string.Empty;
        string expPath = string.Empty;

        expPath = Server.MapPath(excelname);

        // A file with the same name is removed first, since AppendText below would otherwise add
        // to it.
        if (System.IO.File.Exists(expPath))
        {
            System.IO.File.Delete(expPath);
        }

        StringWriter stw = new StringWriter();
        HtmlTextWriter htextw = new HtmlTextWriter(stw);

        // Removing PRODUCT changes the DataSet kept in the session, so later exports also lack it;
        // the Contains check keeps a second export from throwing.
        if (ds.Tables[0].Columns.Contains("PRODUCT"))
        {
            ds.Tables[0].Columns.Remove("PRODUCT");
        }

        stringToDisplay = exp.PackWise_Export_Excel((string)Session["CompName"], "Packwise Sales Planning", "Area : " +
            txtAreaName.Text + ", No. of days : " + txtNoOfDays.Text + ", Stock Norm(N) in days : " + txtStockNorms.Text, "", "", ds, true, true);

        StreamWriter sw = System.IO.File.AppendText(expPath);


        sw.WriteLine(stringToDisplay);
        sw.Close();

        // Session["IsExcel"] must hold a string that Convert.ToBoolean accepts, such as "True" or
        // "False".
        bool isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isexcel)
        {
            objGen.SaveAsExcel(expPath);
        }
        string strScript = "<script language=JavaScript>window.open('" + excelname + "','PackwiseSalesPlanning','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script is registered only once per request, under the key "clientScript".
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
        }
    }
    
    /// <summary>
    /// Hides rows and adds expand images according to which of cells 2, 3 and 4 hold text. The
    /// tests run in order and the first match wins.
    /// </summary>
    protected void gvReportGrid_RowDataBound(object sender, GridViewRowEventArgs e)
    {

        // Header text of cells 1 and 4 is blanked; in data rows, cell 1 holds the expand images.
        if (e.Row.RowType == DataControlRowType.Header)
        {
            e.Row.Cells[1].Text = "";
            e.Row.Cells[4].Text = "";
        }
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // A row whose cell 4 reads "100" is hidden and gets no expand image.
            if (e.Row.Cells[4].Text.Trim() == "100")
            {

                e.Row.Style["display"] = "none";
                e.Row.Cells[1].Text = "";

            }
            else if (e.Row.Cells[3].Text.ToString().Trim() != "&nbsp;" && e.Row.Cells[4].Text.Trim() == "&nbsp;")
            {
                // Empty cells render as "&nbsp;", which is why the tests compare against that
                // string instead of "".
                e.Row.Cells[1].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + ",4);'  src='plus.gif' /></td></tr></table>";
                // Rows with cell 3 filled and cell 4 empty get an image that calls Toggle with
                // their row index and 4, and they start hidden.
                e.Row.Style["display"] = "none";
              
               
            }

            else if (e.Row.Cells[2].Text.Trim() != "&nbsp;" && e.Row.Cells[3].Text.Trim() == "&nbsp;")
            {
                // Rows with cell 2 filled and cell 3 empty stay visible and pass 3 to Toggle. Rows
                // that match none of the cases keep their cell 1 text.
                e.Row.Cells[1].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + ",3);'  src='plus.gif' /></td></tr></table>";
            }
         

        }
        
    }
}
