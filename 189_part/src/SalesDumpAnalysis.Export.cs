/*
 * Handles the sales dump analysis page's reset, export, grouping lookup, paging and favourite
 * actions, with Session as the shared state between requests. Reset reloads the group choices from
 * reportcontrolmaster and clears the report keys in Session. The export and paging handlers read
 * the result set from Session["dsSalesDump"], so a report must have been generated before they are
 * used. getRows and getColumns turn the names listed in lstRows and lstColumns into
 * comma-separated Parameter codes from ReportControlMaster, without duplicates. The paging
 * handlers also store the column count in Session["ColNo"], which the HTML and CSV exports cast to
 * int.
 */
using System;
using System.Data;
using System.IO;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Web.Profile;
using Smile.net;


public partial class SalesDumpAnalysis : System.Web.UI.Page
{

    #region "   Global declaration  "

    /// <summary>
    /// Helpers shared by every handler: exp writes the export text and the error log, and objGen
    /// fills lookup DataSets and converts saved files to Excel.
    /// </summary>
    Export exp = new Export();
    GenClass objGen = new GenClass();
    Report Move = new Report();

    /// <summary>
    /// Reused by reset, getRows and getColumns to hold the SQL text of the current query.
    /// </summary>
    string query = String.Empty;
    string strLoginId = String.Empty;
    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();
    DataSet ds = new DataSet();
    DataTable dt = new DataTable();
    DataTable dataTable = new DataTable();
    DataTable newDataTable = new DataTable();
    DataTable dtItem = new DataTable();
    DataTable dtCustArea = new DataTable();
    DataTable dtDistArea = new DataTable();
    DataTable dtAreaLevel = new DataTable();
    DataTable dtUsermst = new DataTable();
    DataTable dtCustomermst = new DataTable();
    DataTable dtDefaultDist = new DataTable();
    DataTable dtFirmName = new DataTable();
    DataTable dtArea = new DataTable();
    DataTable dtCity = new DataTable();
    DataTable dtDistrict = new DataTable();
    DataTable dtCountry = new DataTable();
    DataTable dtState = new DataTable();
    DataTable dtSubzone = new DataTable();
    DataTable dtZone = new DataTable();
    DataTable dtManager = new DataTable();
    DataTable dtDistGroup = new DataTable();
    DataTable dtUOM = new DataTable();
    DataTable dtDistBranch = new DataTable();
    DataTable dtCustBranch = new DataTable();
    DataTable dtSurgeon = new DataTable();
    DataTable dtProductTree = new DataTable();
    DataTable dtRoute = new DataTable();
    DataTable dtDistERPCode = new DataTable();
    DataTable dtDistERPCodeValid = new DataTable();
    DataTable dtItemAlias = new DataTable();
    DataTable dtDistValid = new DataTable();
    DataTable dtDivisionValid = new DataTable();

    DataTable dtYear = new DataTable();
    DataTable dtMonth = new DataTable();
    DataTable dtDay = new DataTable();

    string areaViewId = String.Empty;
    /// <summary>
    /// Paging handlers load this from Session["dsSalesDump"] before rebinding the grid.
    /// </summary>
    DataSet oDS = new DataSet();
    #endregion

    #region "Buttons Events"

    /// <summary>
    /// Puts the page back to its first state: clears the selection lists, reloads the group list
    /// and drops the report's Session keys so no earlier result is exported or paged.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        try
        {
            lstGroup.SelectedIndex = -1;
            
            ddlCriteria.SelectedIndex = -1;
            // Clearing the source and binding before clearing Items drops the old values, so only
            // the "Select Value" prompt is left at index 0.
            ddlValue.DataSource = null;
            ddlValue.DataBind();
            ddlValue.Items.Clear();
            ddlValue.Items.Insert(0, "Select Value");
            lstRows.Items.Clear();
            lstColumns.Items.Clear();
            lstCriteria.Items.Clear();

            // SALESVALUE is left out of the groups the user can pick; only rows flagged
            // IsApplicable='1' are offered.
            query = "select ControlName,Parameter from reportcontrolmaster " +
                       " where IsApplicable='1' and controlid not in('SALESVALUE') order by controlname";
           
            ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);

            DataView dvGrp = ds.Tables["Category"].DefaultView;
            dvGrp.Sort = "ControlName";
            // The sorted view is kept in Session["GroupID"] so later requests can reuse the group
            // list without querying again.
            Session["GroupID"] = dvGrp;
            lstGroup.Items.Clear();
            lstGroup.DataSource = ds;
            lstGroup.DataTextField = "ControlName";
            lstGroup.DataValueField = "Parameter";
            lstGroup.DataBind();
            Session["strSql"] = null;
            Session["Criteria"] = null;
            Session["Top"] = null;
            Session["hClause"] = null;
            Session["sort"] = null;
            Session["dsSalesDump"] = null;
            Session["GeneratedOnDateTime"] = null;

            // Clears the rows of the table already in Session["grpList"] instead of replacing it,
            // so its columns stay for the next selection; if the key is not set, the exception is
            // logged by the catch below.
            dataTable = (DataTable)Session["grpList"];
            dataTable.Rows.Clear();
            // Moves the grid back to its first page so a new, shorter result set does not open on
            // a page that no longer exists.
            dgReport.CurrentPageIndex = 0;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnReset_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Goes back to the first view of the mvSales MultiView.
    /// </summary>
    protected void btnBack_Click(object sender, EventArgs e)
    {
        try
        {
            mvSales.ActiveViewIndex = 0;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :btnBack_Click()", ex.ToString());
        }

    }

    /// <summary>
    /// Builds a one-table DataSet of 14 column codes, with the same text in ID and VALUE so a list
    /// can use one field for both display and value.
    /// </summary>
    private DataSet GetColumns()
    {
        DataSet dsColumnList = new DataSet();
        DataTable dtColumnList = new DataTable();
        dtColumnList.Columns.Add("ID");
        dtColumnList.Columns.Add("VALUE");

        dtColumnList.Rows.Add(new object[] { "CY_D", "CY_D" });
        dtColumnList.Rows.Add(new object[] { "CY_MTD", "CY_MTD" });
        dtColumnList.Rows.Add(new object[] { "CY_YTD", "CY_YTD" });
        dtColumnList.Rows.Add(new object[] { "CY_LMTD", "CY_LMTD" });
        dtColumnList.Rows.Add(new object[] { "CY_LMTD_D", "CY_LMTD_D" });
        dtColumnList.Rows.Add(new object[] { "CY_LM", "CY_LM" });

        dtColumnList.Rows.Add(new object[] { "LY_D", "LY_D" });
        dtColumnList.Rows.Add(new object[] { "LY_MTD", "LY_MTD" });
        dtColumnList.Rows.Add(new object[] { "LY_YTD", "LY_YTD" });
        dtColumnList.Rows.Add(new object[] { "LY_LMTD", "LY_LMTD" });
        dtColumnList.Rows.Add(new object[] { "LY_LMTD_D", "LY_LMTD_D" });
        dtColumnList.Rows.Add(new object[] { "LY_CM", "LY_CM" });
        dtColumnList.Rows.Add(new object[] { "LY_LM", "LY_LM" });

        dtColumnList.Rows.Add(new object[] { "LY", "LY" });

        dsColumnList.Tables.Add(dtColumnList);

        return dsColumnList;

    }


    /// <summary>
    /// Sends the Session["dsSalesDump"] result in the format picked in cmbFormat: index 0 as HTML,
    /// 1 as an .xls file on the server, 2 as CSV and 3 as text.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string exlname = "";

        // The name is the user name, then "_SalesDumpAnalysis_", then the time as year,
        // three-letter month, day, 12-hour hour, minutes and seconds; because hh is 12-hour, a
        // morning and an evening export in the same minute and second get the same name.
        exlname = (string)Session["UserName"] + "_SalesDumpAnalysis_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));

        if (cmbFormat.SelectedIndex == 0)//Html Formate
        {
            int score = (int)Session["ColNo"];
            // Clearing the response before the attachment header keeps page markup out of the
            // download; Response.End after the write stops the rest of the page from being
            // rendered into the file.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + exlname + ".html");
            Response.Charset = "";
            Response.ContentType = "application/html";

            string Htmlvalue = "";
            DataSet dsExport = (DataSet)Session["dsSalesDump"];
            DataTable dtExport = dsExport.Tables[0];
            Htmlvalue = exp.Export_Master_Excel((string)Session["CompName"], lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], dsExport, true, true);
            Response.Write(Htmlvalue);
            Response.End();

        }
        else if (cmbFormat.SelectedIndex == 1)//Excel Formate
        {
            string xlsValue = "";
            DataSet ds1 = (DataSet)Session["dsSalesDump"];
            string xlsPath = string.Empty;
            string xlsName = string.Empty;
            xlsName = exlname + ".xls";
            // The .xls is written under the application folder, so the browser can open it by its
            // bare name in the popup below.
            xlsPath = Server.MapPath(xlsName);
            if (File.Exists(xlsPath))
            {
                // The old file is deleted first because File.AppendText would otherwise add this
                // export after the earlier content.
                File.Delete(xlsPath);
            }
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            xlsValue = exp.Export_Master_Excel((string)Session["CompName"], lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], ds1, true, true);
            StreamWriter stwr = File.AppendText(xlsPath);
            stwr.WriteLine(xlsValue);
            stwr.Close();

            //Opening Excel Application
            string _script;
            // Throws if Session["IsExcel"] is missing, since ToString is called on it before
            // conversion.
            bool mailStatus = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (mailStatus == true)
            {
                // Only when the flag is true is the written file passed to SaveAsExcel; otherwise
                // the popup opens the file as written.
                objGen.SaveAsExcel(xlsPath);
            }
            _script = "<script language=JavaScript>window.open('" + xlsName + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The popup script is registered at most once per request under the key
            // "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", _script);
            }


        }
        else if (cmbFormat.SelectedIndex == 2)//CSV Formate
        {
            int score = (int)Session["ColNo"];
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + exlname + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.csv";

            string CSVvalue = "";
            DataSet dsExport = (DataSet)Session["dsSalesDump"];
            DataTable dtExport = dsExport.Tables[0];
            // Unlike the other formats, CSV gets only the first table of the DataSet.
            CSVvalue = exp.Export_to_CSV((string)Session["CompName"], lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], dtExport, true, true);
            Response.Write(CSVvalue);
            Response.End();



        }
        else if (cmbFormat.SelectedIndex == 3)//TEXT Formate
        {

            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + exlname + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";

            string Txtvalue = "";
            DataSet dsExport = (DataSet)Session["dsSalesDump"];
            Txtvalue = exp.Export_To_Text((string)Session["CompName"], lblReportTitle.Text, lblControl.Text, (string)Session["rptWC"], (string)Session["Criteria"], dsExport, true, true);
            Response.Write(Txtvalue);
            Response.End();

        }

    }


    #endregion

    #region "Business Logic"

    /// <summary>
    /// Looks up the Parameter code of each name in lstRows and returns the codes comma-separated,
    /// without duplicates and in order of first appearance; it also stores the listed names in
    /// Session["GetRows"].
    /// </summary>
    string getRows()
    {
        string text = "";
        string strGroups1 = "";
        string strGroups = "";
        OdbcCommand DbComd;
        OdbcDataReader DbReader;
        try
        {
            // The connection is opened once for all lookups and closed after the loop; the finally
            // block closes it again if an exception left it open.
            if (con.State == ConnectionState.Closed)  // if sql connection state is closed, open the connection
            {
                con.Open();
            }
            foreach (ListItem li in lstRows.Items)
            {
                if (lstRows.Items.IndexOf(li) >= 0 && lstRows.Items.IndexOf(li) <= lstRows.Items.Count)
                {
                    strGroups1 = strGroups1 + " " + li.Text;
                    // The name is passed as an ODBC positional parameter ("?"), so the text in the
                    // list is never pasted into the SQL.
                    query = "select Parameter from ReportControlMaster where ControlName = ?";
                    DbComd = new OdbcCommand(query, con);
                    DbComd.Parameters.AddWithValue("@ControlName", li.Text);
                    DbReader = DbComd.ExecuteReader();
                    // If a name matches more than one row, each matching Parameter is added, and
                    // duplicates are removed further down.
                    while (DbReader.Read())
                    {
                        text = text + li.Text + ",";
                        strGroups = strGroups + DbReader["Parameter"].ToString() + ",";
                    }
                    DbReader.Close();
                }
                // Holds every listed name, each with a leading space, for example " Zone Item"
                // after two items.
                Session["GetRows"] = strGroups1;
            }
            con.Close();


            string[] ccgstr;
            if (strGroups == null)
            {
                strGroups = "";
            }
            else
            {
                // Example: "ZONE,ITEM,ZONE," loses its last comma, splits into ZONE, ITEM and
                // ZONE, keeps ZONE and ITEM, and becomes "ZONE,ITEM".
                strGroups = strGroups.Substring(0, strGroups.Length - 1);
                ccgstr = strGroups.Split(',');
                List<string> list1 = new List<string>();
                foreach (string item in ccgstr)
                {
                    if (!list1.Contains(item))
                        list1.Add(item);
                }
                strGroups = "";
                ccgstr = list1.ToArray();
                for (int i = 0; i < ccgstr.Length; i++)
                {
                    strGroups = strGroups + ccgstr[i] + ",";
                }
                strGroups = strGroups.Substring(0, strGroups.Length - 1);
            }


        }
        catch (Exception ex)
        {
            // After a logged exception the method still returns whatever strGroups held at that
            // point.
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :getRows ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)   // if sql connection state is open, close the connection
            {
                con.Close();
            }
        }
        return strGroups;
    }

    /// <summary>
    /// Same lookup as getRows but for lstColumns, with the names stored in Session["GetCols"] and
    /// three codes turned into their alias form.
    /// </summary>
    string getColumns()
    {
        string text = "";
        string strGroups1 = "";
        string strGroups = "";
        OdbcCommand DbComd;
        OdbcDataReader DbReader;
        try
        {
            if (con.State == ConnectionState.Closed)  // if sql connection state is closed, open the connection
            {
                con.Open();
            }
            foreach (ListItem li in lstColumns.Items)
            {
                if (lstColumns.Items.IndexOf(li) >= 0 && lstColumns.Items.IndexOf(li) <= lstColumns.Items.Count)
                {
                    strGroups1 = strGroups1 + " " + li.Text;
                    query = "select Parameter from ReportControlMaster where ControlName = ?";
                    DbComd = new OdbcCommand(query, con);
                    DbComd.Parameters.AddWithValue("@ControlName", li.Text);
                    DbReader = DbComd.ExecuteReader();
                    while (DbReader.Read())
                    {
                        // DISTRIBUTOR, ITEM and BRAND are returned with "ALIAS" appended, for
                        // example ITEM becomes ITEMALIAS; every other Parameter is returned as
                        // stored.
                        if (DbReader["Parameter"].ToString() == "DISTRIBUTOR" || DbReader["Parameter"].ToString() == "ITEM" || DbReader["Parameter"].ToString() == "BRAND")
                        {
                            text = text + li.Text + ",";
                            strGroups = strGroups + DbReader["Parameter"].ToString() + "ALIAS,";
                        }
                        else
                        {
                            text = text + li.Text + ",";
                            strGroups = strGroups + DbReader["Parameter"].ToString() + ",";
                        }
                    }
                    DbReader.Close();
                }
                Session["GetCols"] = strGroups1;
            }
            con.Close();

            string[] ccgstr;
            if (strGroups == null)
            {
                strGroups = "";
            }
            else
            {
                // Duplicates are removed after the alias suffix is added, so ITEMALIAS and an ITEM
                // from a non-alias path would be kept as two different codes.
                strGroups = strGroups.Substring(0, strGroups.Length - 1);
                ccgstr = strGroups.Split(',');
                List<string> list1 = new List<string>();
                foreach (string item in ccgstr)
                {
                    if (!list1.Contains(item))
                        list1.Add(item);
                }
                strGroups = "";
                ccgstr = list1.ToArray();
                for (int i = 0; i < ccgstr.Length; i++)
                {
                    strGroups = strGroups + ccgstr[i] + ",";
                }
                strGroups = strGroups.Substring(0, strGroups.Length - 1);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpAnalysis.aspx.cs :getCols ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)   // if sql connection state is open, close the connection
            {
                con.Close();
            }
        }
        return strGroups;

    }

    /// <summary>
    /// Shows or hides the three paging controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;

    }
    #endregion

    #region "Navigator"
    /// <summary>
    /// The three paging handlers do the same work: the page index comes from the command argument,
    /// which must hold a boxed int or the cast throws, and the grid is rebound from the stored
    /// result set.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        this.dgReport.CurrentPageIndex = ((int)e.CommandArgument);
        oDS = (DataSet)Session["dsSalesDump"];
        Colno = oDS.Tables[0].Columns.Count;
        // Refreshing ColNo here keeps the value the HTML and CSV exports read in step with the
        // result being shown.
        Session["ColNo"] = Colno;
        dgReport.DataSource = oDS;
        dgReport.DataBind();
    }

    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        this.dgReport.CurrentPageIndex = ((int)e.CommandArgument);
        oDS = (DataSet)Session["dsSalesDump"];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = oDS;
        dgReport.DataBind();
    }

    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        this.dgReport.CurrentPageIndex = ((int)e.CommandArgument);
        oDS = (DataSet)Session["dsSalesDump"];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = oDS;
        dgReport.DataBind();
    }



    #endregion
    /// <summary>
    /// Opens the add-favourite page in a new window for this report, passing fixed control id 546,
    /// the report title and Session["frurl"].
    /// </summary>
    protected void lnkBtnFavoutrite_Click(Object sender, EventArgs e)
    {
        string controlid = "546";
        string frurl = (string)Session["frurl"];
        string url = "AddFavouriteReport.aspx?ControlId=" + controlid + "&RptTitle=" + lblReportTitle.Text + "&selection=''&ReportHead=''&ID=" + frurl + "";

        // The script first opens a blank window and then sets its location, and focus brings that
        // window to the front.
        string _script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + url + "\";mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup in the response, so it runs as
        // the page loads.
        Response.Write(_script);
    }
    
}
