/*
 * Runs a dashboard SQL statement passed in the exec query-string value and shows its rows in a
 * paged grid. On first load, Page_Load fills the state, brand and flavour filters from the
 * database; the brand and flavour lists are narrowed by the WallBayBrands setting when it is set.
 * btnGo_Click turns the chosen filters into quoted values, checks that the statement is listed in
 * CONTROLMASTER, substitutes the @-placeholders and fills gvExecData. The result is kept in
 * Session["dsExecData"], which paging and the Excel export reuse, so both have data only after Go
 * has run.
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
using System.IO;
using System.Text;

public partial class DashboardTabExec : System.Web.UI.Page
{

    GenClass genClass = new GenClass();
    /// <summary>
    /// The filter fields start empty on each request and are filled only by btnGo_Click. strBrandId
    /// is appended to, so it depends on this fresh start.
    /// </summary>
    string strUserId = String.Empty;
    string strControl = String.Empty;
    string strQuery = String.Empty;
    string strStateId = String.Empty;
    string strBrandId = String.Empty;
    string strFlavourId = String.Empty;
    string StrWallbayInstalled = String.Empty;
    string strWallBayBrands = string.Empty;
    Export export = new Export();
    OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            // The state filter's column is configurable. The Settings row AssetStateSequence gives
            // a sequence number, and the matching AreaLevelsequence level name is used as a column
            // of AreaLevelMaster.
            strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");

            // For a level name such as Zone, this selects ZoneId as Id and Zone as Name and skips
            // rows where that column is null.
            strQuery = "select distinct " + strControl + "Id as Id," + strControl + " as Name from AreaLevelMaster where " + strControl + " is not null order by " + strControl + " ";
            DataSet dsState = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "Region", strQuery);
            ddlState.DataSource = dsState;
            ddlState.DataTextField = "Name";
            ddlState.DataValueField = "ID";
            ddlState.DataBind();
            // The level name is inserted at index 0 as a placeholder, so btnGo_Click treats only
            // SelectedIndex above 0 as a choice.
            ddlState.Items.Insert(0, strControl);
            ddlState.SelectedValue = "0";

            //Brand From Settings
            strWallBayBrands = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "select Name from SETTINGS where Id= 'WallBayBrands'");

            strQuery = "select distinct BrandId as Id, Brand as Name from PItem,pdistributor where PItem.Itemid <> pdistributor.UnkItemId and divisionid is not null";
            // The setting is pasted into an IN list unchanged, so it must already be a
            // comma-separated list of quoted ids. An empty setting leaves the lists unfiltered.
            if (strWallBayBrands != "")
            {
                strQuery = strQuery + " and BrandId in (" + strWallBayBrands + ")";
            }
            strQuery = strQuery + " order by 2";
            DataSet dsBrand = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "Brand", strQuery);
            lstbrand.DataSource = dsBrand;
            lstbrand.DataTextField = "Name";
            lstbrand.DataValueField = "Id";
            lstbrand.DataBind();

            //Flavour
            strQuery = "select SUBGROUPMASTER.id as id,SUBGROUPMASTER.name as name  from SUBGROUPMASTER  where SUBGROUPMASTER.GroupId='Flavour'  ";
            if (strWallBayBrands != "")
            {
                strQuery = strQuery + " and id in(select FlavourId from pitem where brandid in(" + strWallBayBrands + "))";
            }
            strQuery = strQuery + " order by name ";
            DataSet dsFlavour = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "Flavour", strQuery);
            ddlFlavour.DataSource = dsFlavour;
            ddlFlavour.DataTextField = "Name";
            ddlFlavour.DataValueField = "ID";
            ddlFlavour.DataBind();
            // The flavour list gets the same index-0 placeholder, which btnGo_Click skips in the
            // same way.
            ddlFlavour.Items.Insert(0, "Flavour");
            ddlFlavour.SelectedValue = "0";
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            strUserId = Session["UserId"].ToString();
            if (ddlState.SelectedIndex > 0)
            {
                strStateId = ddlState.SelectedValue.ToString();
            }
            if (ddlWallbayInstalled.SelectedIndex > 0)
            {
                StrWallbayInstalled = ddlWallbayInstalled.SelectedValue.ToString();
            }
            foreach (ListItem item in lstbrand.Items)
            {
                if (item.Selected)
                {
                    // Each selected brand is wrapped in single quotes and followed by a comma, and
                    // the last comma is cut off below. For brands B1 and B2 this gives 'B1','B2'.
                    strBrandId = strBrandId + "'" + item.Value + "',";
                }
            }
            if (strBrandId.Length > 0)
            {
                strBrandId = strBrandId.Substring(0, (strBrandId.Length - 1));
            }
            // The double quotes make the whole list one string literal, because the statement runs
            // with quoted_identifier off. With no brand chosen, the value is "", an empty string.
            strBrandId = "\"" + strBrandId + "\"";
            if (ddlFlavour.SelectedIndex > 0)
            {
                strFlavourId = ddlFlavour.SelectedValue.ToString();
            }

             conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());

            {
                // A missing exec value throws here, and the catch only logs it.
                string strExec = Request.QueryString["exec"].ToString();
                // Only a statement that a menu row of this page carries in its Url is run.
                DataSet dsTabs = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"].ToString(), "Tabs", "select Url from CONTROLMASTER where Url like 'DashboardTabExec.aspx%'");
                // The stored Url is URL-decoded before the comparison, while ASP.NET has already
                // decoded the exec value. Both sides therefore compare as plain text and must
                // match exactly, including case and spaces.
                if (!dsTabs.Tables[0].AsEnumerable().Any(tab => HttpUtility.UrlDecode(tab["Url"].ToString()) == "DashboardTabExec.aspx?exec=" + strExec))
                {
                    // Returning here leaves the grid and Session["dsExecData"] as they were.
                    return;
                }
                // Placeholders are replaced as plain text. All of them except @BrandId are wrapped
                // in single quotes here, because the brand list carries its own quoting. An unset
                // filter becomes ''.
                strExec = strExec.Replace("@UserId", "'" + strUserId + "'");
                strExec = strExec.Replace("@StateId", "'" + strStateId + "'");
                strExec = strExec.Replace("@WallbayInstalled", "'" + StrWallbayInstalled + "'");
                strExec = strExec.Replace("@BrandId", strBrandId);
                strExec = strExec.Replace("@FlavourId", "'" + strFlavourId + "'");

                {                    
                    {
                        OdbcDataAdapter da;
                        DataSet ds = new DataSet();

                        // quoted_identifier off is prefixed so the double-quoted brand list is
                        // read as a string. CommandTimeout 0 removes the time limit, and Fill
                        // opens and closes conn itself.
                        da = new OdbcDataAdapter("set quoted_identifier off " + strExec, conn);
                        da.SelectCommand.CommandTimeout = 0;
                        da.Fill(ds);
                        gvExecData.PageIndex = 0;
                        gvExecData.DataSource = ds;
                        gvExecData.DataBind();
                        // The rows are saved so paging and export reuse them without rerunning the
                        // statement.
                        Session["dsExecData"] = ds;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardTabExec : btnGo_Click", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }

    protected void gvExecData_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The grid is rebound from the saved rows. Without them, the new page index is set but
        // nothing is bound.
        gvExecData.PageIndex = e.NewPageIndex;
        DataSet ds = new DataSet();
        if (Session["dsExecData"] != null)
        {
            ds = (DataSet)Session["dsExecData"];
            gvExecData.DataSource = ds;
            gvExecData.DataBind();
        }
    }

    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        Export ep = new Export();
        GenClass gn = new GenClass();
        DataSet ds = new DataSet();

        // This is null when Go has produced no data in this session, and then nothing is exported.
        ds = (DataSet)Session["dsExecData"];

        if (ds != null)
        {
            string strTxt = "";
            string year = string.Empty;
            string filePath = string.Empty;
            string path1 = string.Empty;
            string s = string.Empty;

            // The file name joins the user name, _ExportData_ and a yyyyMMMddhhmmss timestamp,
            // with an .xls extension. The file is placed in the page's folder.
            year = (string)Session["UserName"] + "_ExportData_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            filePath = Server.MapPath(year);

            // Deleting first matters because AppendText below would otherwise add to an existing
            // file of the same name.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            StringWriter t = new StringWriter();
            HtmlTextWriter w = new HtmlTextWriter(t);


            // The file receives an HTML table, even though its name ends in .xls.
            strTxt = ConvertDataTableToHTML(ds.Tables[0]);
            
            StreamWriter sw = File.AppendText(filePath);
            sw.WriteLine(strTxt);
            sw.Close();

            // Session["IsExcel"] must hold a boolean string. When it is true, the written file is
            // passed on to SaveAsExcel.
            bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel)
            {
                gn.SaveAsExcel(filePath);
            }

            // The browser opens the file by its relative name in a new window. The key check keeps
            // the script from being registered twice in one response.
            s = "<script language=JavaScript>window.open('" + year + "','ExportData','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s);
            }
        }
    }

    /// <summary>
    /// Renders the table as HTML: one bold header row of column names, then one row per data row
    /// with each value's ToString text in column order. An empty table yields just the header row.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        sb.Append("<tr>");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>");
        }
        sb.Append("</tr>");

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            sb.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                sb.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
            }
            sb.Append("</tr>");
        }
        
        sb.Append("</table>");
        return sb.ToString();
    }

}
