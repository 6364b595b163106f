/*
 * Runs the prPocketwiseTSEwiseGrowth procedure for a chosen salesman, year, month and area, shows
 * the rows in a grid, and can export them to a file opened in a new window. On the first request
 * it fills the year list from sales voucher years and the salesman list from users under the
 * login. A DisplayRecent query string instead loads a saved criteria text and parameter string and
 * generates at once. btnGenerate_Click either replays that saved string, split back into values,
 * or binds fresh parameters and records them as a recent report. The DataSet is kept in
 * Session["DataSet"] for the export.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Collections.Generic;

public partial class PocketwiseTSEwiseGrowth : System.Web.UI.Page
{
    
    string abc = "";
    Export exp = new Export();
    /// <summary>
    /// Created on every Page_Load and closed in btnGenerate_Click's finally block.
    /// </summary>
    OdbcConnection conn;
    GenClass objGen = new GenClass();
    /// <summary>
    /// Set only on the DisplayRecent path and cleared once generation has run; an empty value tells
    /// btnGenerate_Click to build fresh parameters.
    /// </summary>
    string RecentReportParameter = "";

    private static string SqlQuote(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Splits a comma-separated list of single-quoted literals, the same shape as para in
    /// btnGenerate_Click, back into values. Whitespace around items is skipped, and an empty string
    /// gives an empty list. For example, "'a','O''Neil', 'x'" gives a, O'Neil and x. A missing
    /// opening quote, an unterminated quote or a separator other than a comma throws
    /// FormatException; a trailing comma ends the list.
    /// </summary>
    private static List<string> ParseQuotedList(string text)
    {
        List<string> values = new List<string>();
        int i = 0;
        while (i < text.Length)
        {
            while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
            if (i >= text.Length || text[i] != '\'') throw new FormatException();
            i++;
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (i >= text.Length) throw new FormatException();
                if (text[i] == '\'')
                {
                    // A doubled quote inside a literal stands for one quote, which matches
                    // SqlQuote's escaping; a single quote closes the item.
                    if (i + 1 < text.Length && text[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                    i++;
                    break;
                }
                sb.Append(text[i]);
                i++;
            }
            values.Add(sb.ToString());
            while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
            if (i < text.Length)
            {
                if (text[i] != ',') throw new FormatException();
                i++;
            }
        }
        return values;
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        // Sets the HTML readonly attribute on the area name box, so the user cannot type in it.
        txtAreaName.Attributes.Add("readonly", "readonly");

        if (!Page.IsPostBack)
        {
            lblSalesman.Text = objGen.getLabelName("SALESMAN");
            DataSet OBJ = new DataSet();
            OdbcDataAdapter ODA = new OdbcDataAdapter("select distinct year(voucherdate) as voucherdate " +
                "from sales order by voucherdate", conn);
            ODA.SelectCommand.CommandTimeout = 0;
            ODA.Fill(OBJ);

            ddlYear.DataSource = OBJ;
            ddlYear.DataTextField = "voucherdate";
            ddlYear.DataValueField = "voucherdate";
            ddlYear.DataBind();

            // Clear empties the rows so the same DataSet can take the salesman query; the year
            // list already holds its own items from DataBind.
            OBJ.Clear();
            OBJ.Dispose();

            // Salesmen are users of Type '2' whose id is among the codes returned by
            // fnGetUserChildren for the login id, excluding empty names.
            ODA = new OdbcDataAdapter("Select Id,Name FROM USERMASTER WHERE Type = '2' " +
                "and id in (select usercode from fnGetUserChildren (?)) " +
                "and Name<>'' ORDER BY Name ", conn);
            ODA.SelectCommand.Parameters.AddWithValue("LoginId", (string)Session["LoginId"] ?? string.Empty);
            ODA.SelectCommand.CommandTimeout = 0;
            ODA.Fill(OBJ);

            ddlSalesman.DataSource = OBJ;
            ddlSalesman.DataTextField = "name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();

            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The record id is the text after the last underscore, so "name_12" gives
                    // "12"; with no underscore, the whole string is used. If several rows come
                    // back, the last one's values win.
                    OdbcDataReader Dr = objGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],
                       Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    while (Dr.Read())
                    {
                        lblRecentCriteria.Text = Dr["criteria"].ToString();

                        RecentReportParameter = Dr["parameter"].ToString();
                    }
                    Dr.Close();
                    btnGenerate_Click(sender, e);
                }
                RecentReportParameter = "";
            }
        }


    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {

        string para = "";
        string criteria = "";


        try
        {
            string PYFDate = "";
            string PYLDate = "";
            string CYFDate = "";
            string CMonth = "";

            // Financial year bounds for the selected year Y: the previous year runs from
            // 01-Apr-(Y-1) to 31-mar-Y, and the current year starts 01-Apr-Y. ddlYear must hold a
            // numeric value.
            PYFDate = "01-Apr-" + Convert.ToString((int.Parse(ddlYear.SelectedValue.ToString())) - 1);
            PYLDate = "31-mar-" + ddlYear.SelectedValue.ToString();
            CYFDate = "01-Apr-" + ddlYear.SelectedValue.ToString();

            int month = int.Parse(ddlMonth.SelectedValue.ToString());
            int year = int.Parse(ddlYear.SelectedValue.ToString());

            // CMonth is the last day of the selected month, found as the first of the next month
            // minus a day. Months 1–3 are moved into Y+1, so month 2 gives the end of February in
            // Y+1, and month 12 gives 1-Jan-(Y+1) minus a day, which is 31-Dec-Y.
            if (month == 12)
            {
                month = 1;
                year = year + 1;
            }
            else if (month <= 3)
            {
                year = year + 1;
                month = month + 1;
            }
            else
            {
                month = month + 1;
            }

            DateTime date1 = new DateTime(year, month, 1).AddDays(-1);
            CMonth = date1.ToString("dd-MMM-yyyy");

            DataSet OBJ = new DataSet();
            OdbcDataAdapter ODA = new OdbcDataAdapter();

            // Replay path: one positional ? per saved value, bound in stored order as P0, P1 and
            // so on.
            if (RecentReportParameter != "")
            {
                List<string> values = ParseQuotedList(RecentReportParameter);
                StringBuilder placeholders = new StringBuilder();
                for (int p = 0; p < values.Count; p++)
                {
                    placeholders.Append(p == 0 ? "?" : ", ?");
                }
                ODA = new OdbcDataAdapter("EXEC prPocketwiseTSEwiseGrowth " + placeholders.ToString(), conn);
                for (int p = 0; p < values.Count; p++)
                {
                    ODA.SelectCommand.Parameters.AddWithValue("P" + p, values[p]);
                }
            }
            else
            {
                lblRecentCriteria.Text = "";
                // para is stored in the quoted, comma-separated form that ParseQuotedList reads
                // back, in the same order as the eight fresh parameters below, so a replay binds
                // them identically.
                para = "'" + SqlQuote(ddlSalesman.SelectedValue.ToString()) + 
                    "','" + SqlQuote(ddlYear.SelectedValue) + 
                    "','" + SqlQuote(ddlMonth.SelectedValue) + 
                    "','" + SqlQuote(PYFDate) + 
                    "','" + SqlQuote(PYLDate) +
                    "','" + SqlQuote(CYFDate) +
                    "','" + SqlQuote(CMonth) +
                    "','" + SqlQuote(txtAreaID.Text) + "'";


                criteria = " SALESMAN:" + ddlSalesman.SelectedItem.ToString() +
                    ", YEAR:" + ddlYear.SelectedItem.ToString() +
                    ", MONTH:" + ddlMonth.SelectedItem.ToString() +
                    ", AREA:" + txtAreaName.Text;

                Session["ProcedureName"] = "prPocketwiseTSEwiseGrowth";
                // Session["SubMenu"] must be set, since ToString is called on it; the saved entry
                // is keyed by the procedure name, an underscore and this report name.
                string ReportName = Session["SubMenu"].ToString();
                objGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],
                     (string)Session["UserId"], DateTime.Now.ToString(),
                   objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + ReportName,
                   para, criteria, "");

                ODA = new OdbcDataAdapter("EXEC prPocketwiseTSEwiseGrowth ?, ?, ?, ?, ?, ?, ?, ?", conn);
                ODA.SelectCommand.Parameters.AddWithValue("SalesmanId", ddlSalesman.SelectedValue.ToString());
                ODA.SelectCommand.Parameters.AddWithValue("Year", ddlYear.SelectedValue);
                ODA.SelectCommand.Parameters.AddWithValue("Month", ddlMonth.SelectedValue);
                ODA.SelectCommand.Parameters.AddWithValue("PYFDate", PYFDate);
                ODA.SelectCommand.Parameters.AddWithValue("PYLDate", PYLDate);
                ODA.SelectCommand.Parameters.AddWithValue("CYFDate", CYFDate);
                ODA.SelectCommand.Parameters.AddWithValue("CMonth", CMonth);
                ODA.SelectCommand.Parameters.AddWithValue("AreaId", txtAreaID.Text);
            }
            ODA.SelectCommand.CommandTimeout = 0;
            ODA.Fill(OBJ);

            Session["DataSet"] = OBJ;

            Session["ColNo"] = OBJ.Tables[0].Columns.Count;
            int i;


            int NoOfCols = OBJ.Tables[0].Columns.Count;
            string colname;
            for (i = 0; i < NoOfCols; i++)
            {
                colname = OBJ.Tables[0].Columns[i].ColumnName.ToString();
                // Drops everything up to and including the first "}" from column names containing
                // "{", so "{3}Sales" becomes "Sales". With no "}", IndexOf returns -1 and the full
                // name is kept.
                if (colname.IndexOf("{") >= 0)
                {
                    int endpos = colname.IndexOf("}");
                    string disp = colname.Substring(endpos + 1);
                    colname = disp;
                    OBJ.Tables[0].Columns[i].ColumnName = disp;
                    OBJ.Tables[0].AcceptChanges();
                }
            }

            gvReportGrid.DataSource = OBJ;
            gvReportGrid.DataBind();
            btnExportExcel.Enabled = true;
        }
        catch (Exception ex)
        {
        }
        finally
        {
            conn.Close();
        }
    }
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        DataSet exc = (DataSet)Session["DataSet"];
        string FileName = (string)Session["UserName"] + "_PocketwiseTSEwiseGrowth_" +
            Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string File_Name_Str = "";
        string criteriastring = string.Empty;
        String Site_Name_Str = string.Empty;
        Site_Name_Str = Server.MapPath(FileName);

        // An existing file of the same name is deleted first, because AppendText would otherwise
        // add to it.
        if (System.IO.File.Exists(Site_Name_Str))
        {
            System.IO.File.Delete(Site_Name_Str);
        }

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        // The HTML text from Export is written as a single line. If the session flag IsExcel is
        // true, which requires Session["IsExcel"] to be set, the file is then handed to
        // SaveAsExcel.
        File_Name_Str = exp.Export_Master_Excel((string)Session["CompName"], "Pocketwise TSEwise Growth", "", ""
            , "", exc, true, true);

        StreamWriter streamWrite = File.AppendText(Site_Name_Str);
        streamWrite.WriteLine(File_Name_Str);
        streamWrite.Close();
        bool userExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (userExcel)
        {
            objGen.SaveAsExcel(Site_Name_Str);
        }
        string oScriptNew = "<script language=JavaScript>window.open('" + (FileName) + "','PocketwiseTSEwiseGrowth','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", oScriptNew);

        }
    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {

        // The area id is URL-encoded, and single quotes are also turned into %27, because the URL
        // is placed inside a single-quoted JavaScript string. The script is written straight into
        // the response.
        string myPage = "ViewAreaTreeImage.aspx?parentName=PocketwiseTSEwiseGrowth"+"&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text).Replace("'", "%27");
        string myScriptNew = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + myPage + "';mywin.focus();</script>";
        Response.Write(myScriptNew);

    }
}
