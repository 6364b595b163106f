using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;



public class DistributorProductContributionExcel : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected DropDownList ddlFinacialYear;
    protected DropDownList ddlMonthName;
    protected Label lblDistributor;
    protected CheckBoxList chkListDistributor;
    protected Button btnCreateExcel;
    protected Panel CreateExcel;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected FileUpload FileUpload1;
    protected Button btnImportExcel;
    protected Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane2;
    protected AjaxControlToolkit.Accordion UserAccordion;
    protected HtmlForm Form1;

    private string Query;

    GenClass genObj = new GenClass();
    Export exp = new Export();
    GenClass objGen = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!this.Page.IsPostBack)
            {
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                Query = "select DistributorId,Distributor from Pdistributor order by Distributor";
                chkListDistributor.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                chkListDistributor.DataTextField = "Distributor";
                chkListDistributor.DataValueField = "DistributorId";
                chkListDistributor.DataBind();


                Query = "select distinct FYear from pdate order by FYear";
                ddlFinacialYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlFinacialYear.DataTextField = "FYear";
                ddlFinacialYear.DataValueField = "FYear";
                ddlFinacialYear.DataBind();

                Query = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonthName.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                ddlMonthName.DataTextField = "monthname";
                ddlMonthName.DataValueField = "month";
                ddlMonthName.DataBind();
 
            }

            

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorProductContributionExcel page, In page load", ex.Message);
        }
       
    }

    protected void btnCreateExcel_click(object sender, EventArgs e)
    {
        string strDistributorValue = "";
        string strDistributorValueId = "";

        string sql = string.Empty;       
        string strCSVFileName = "DistributorProductContributionExcel_" + Guid.NewGuid().ToString("N") + ".csv";
        string path = Server.MapPath("ManualExcelSheet\\" + strCSVFileName);
        int intcnt;
        DataSet ds;

        try
        {
            for (intcnt = 0; intcnt <= chkListDistributor.Items.Count - 1; intcnt++)
            {
                if (chkListDistributor.Items[intcnt].Selected)
                {
                    strDistributorValue = strDistributorValue + chkListDistributor.Items[intcnt].Text + ",";
                    strDistributorValueId = strDistributorValueId + "'" + chkListDistributor.Items[intcnt].Value + "',";
                   
                }
            }

            if (strDistributorValueId != "")
            {
                strDistributorValue = strDistributorValue.Substring(0, strDistributorValue.Length - 1);
                strDistributorValueId = strDistributorValueId.Substring(0, strDistributorValueId.Length - 1);
                strDistributorValueId = "\"" + strDistributorValueId + "\"";
               
            }
            else
            {
                strDistributorValueId = "''";
            }

            sql = "SET QUOTED_IDENTIFIER OFF EXEC prDistributorProductContributionExcel " + strDistributorValueId;

            ds = genObj.ExecuteSQL (ConfigurationSettings.AppSettings["ConnectionString"], sql);
            ExportToCSV(ds.Tables[0],path);
        }

        catch (Exception ex)
        {
            exp.WriteToLog("DistributorProductContributionExcel page, create excel function", ex.Message);
            return;
        }
        string filename = "ManualExcelSheet\\" + strCSVFileName;
        string path1 = System.IO.Path.GetFileName(filename);
        Response.Cache.SetCacheability(HttpCacheability.NoCache);
        Response.Buffer = true;

        Response.AppendHeader("content-disposition", "attachment; filename=" + path1);
        Response.ContentType = "text/csv";

        Response.WriteFile(filename);
        Response.End();
    }

    protected void btnImportExcel_click(object sender, EventArgs e)
    {

        string strypear = "";
        string strmonth = "";

        string strfileName = string.Empty;
        strfileName = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);

        if (strfileName != string.Empty)
        {
            string strPhysicalPath = Server.MapPath("ManualExcelSheet") + "\\" + Guid.NewGuid().ToString("N") + ".csv";
            FileUpload1.PostedFile.SaveAs(strPhysicalPath);
            try
            {
                DataTable dtData = new DataTable();
                string[] readText = File.ReadAllLines(strPhysicalPath);
                string strLine = string.Empty;
                int i;
                ArrayList list;
                int j;
                DataColumn column;
                DataRow row;
                int intcols;

                for (i = 0; i < readText.Length; i++)
                {


                    strLine = readText[i].ToString();
                    list = new ArrayList();

                    list.AddRange(strLine.Split(new char[] { ',' }));

                    if (strLine != "" && strLine.Contains("YEAR"))
                    {
                        strypear = list[3].ToString();
                    }

                    else if (strLine != "" && strLine.Contains("Month"))
                    {
                        strmonth = list[3].ToString();                                
                    }


                    else if (strLine != "" && strLine.Contains("DISTRIBUTOR"))
                    {

                        for (j = 0; j < list.Count; j++)
                        {
                            column = new DataColumn(list[j].ToString(), typeof(string));
                            dtData.Columns.Add(column);

                        }
                    }
                    else if (list[0].ToString() != "" && !strLine.Contains("Distributor"))
                    {                                                        
                        row = dtData.NewRow();
                        for (intcols = 0; intcols < list.Count; intcols++)
                        {
                            row[intcols] = list[intcols].ToString();
                        }
                        dtData.Rows.Add(row);                       
                     }
                }

                string strsaleid = "P";
                
                  string strCYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct year from pdate where Fyear='" + SqlText(strypear.Trim()) + "' and month='" + SqlText(strmonth.Trim()) + "'");

                for (int k = 0; k < dtData.Rows.Count; k++)
                {
                   
                        if (dtData.Rows[k][4].ToString() != "0")
                        {
                            for (int sizeColumnIndex = 5; sizeColumnIndex < dtData.Columns.Count; sizeColumnIndex++)
                            {
                                string strdata="";
                                string strquery="";

                                if (dtData.Rows[k][sizeColumnIndex].ToString() != "0" && dtData.Rows[k][sizeColumnIndex].ToString() != "N/A" && dtData.Rows[k][sizeColumnIndex].ToString() != "")
                                {                                   
                                        strquery = "select itemid from pitem where brandid='" + SqlText(dtData.Rows[k][2].ToString().Trim().PadLeft(15,'0')) + "' and itemsize='" + SqlText(dtData.Columns[sizeColumnIndex].ColumnName.ToString().Trim()) + "'";
                                   
                                    strdata = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strquery);
                                   
                                    if (strdata != "")
                                    {

                                        strquery = "insert into DISTRIBUTOR_PRODUCT_CONTRIBUTION values('" + SqlText(dtData.Rows[k][0].ToString().PadLeft(15, '0')) + "','" + SqlText(strdata) + "'," + SqlNumber(strCYear) + ",'" + SqlText(strypear) + "'," + SqlNumber(strmonth) + "," + SqlNumber(dtData.Rows[k][4].ToString()) + "," + SqlNumber(dtData.Rows[k][sizeColumnIndex].ToString()) + ",'" + strsaleid + "')";

                                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strquery);

                                    }
                                }
                            }
                        }

                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorProductContributionExcel page, import excel function", ex.Message);
            }
           

        }
    }

    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    private static string SqlNumber(string value)
    {
        decimal number;
        if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
        {
            throw new FormatException("Invalid numeric value: " + value);
        }
        return value;
    }

    public void ExportToCSV(DataTable dataTable, string fileName)
    {
        StreamWriter sw = new StreamWriter(fileName, false);

        string csv = string.Empty;

        sw.Write(sw.NewLine);
        csv = ",FYEAR,," + ddlFinacialYear.SelectedItem.Text;
        //headers to be written
        sw.Write(csv);
        sw.Write(sw.NewLine);

        csv = ",Month,," + ddlMonthName.SelectedValue;
        //headers to be written
        sw.Write(csv);
        sw.Write(sw.NewLine);
        csv = "";
        foreach (DataColumn dc in dataTable.Columns)
        {
            csv += dc.ColumnName + ',';
        }
        //with end of line
        sw.Write(csv.Substring(0, csv.Length - 1));
        sw.Write(sw.NewLine);

        csv = string.Empty;

       
        
      
            foreach (DataRow dr in dataTable.Rows)
            {
                for (int fieldCount = 0; fieldCount < dataTable.Columns.Count; fieldCount++)
                {
                    if (dr[fieldCount].ToString() == "")
                    {
                        csv += "N/A" + ',';
                    }
                    else
                    {
                        csv += dr[fieldCount].ToString() + ',';
                    }
                }
                //with end of line
                sw.Write(csv.Substring(0, csv.Length - 1));
                sw.Write(sw.NewLine);

                csv = string.Empty;

             }
           
   
        

        sw.Close();

    }
}

#if COPY_OF_230_DistributorProductContributionReport // a copy of 230_part's page, which is built
public class _DistributorProductContributionReport : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label Label3;
    protected DropDownList ddlYear;
    protected Label lblDistributor;
    protected CheckBox chkAllDistributor;
    protected CheckBoxList chkDistributor;
    protected HtmlGenericControl DIV1;
    protected Label Label4;
    protected DropDownList ddlMonth;
    protected Label lblBranch;
    protected DropDownList ddlBranch;
    protected Label lblErrorMsg;
    protected Label lblRecentCriteria;
    protected Button btnGenerate;
    protected Button btnExcel;
    protected DataGrid dgReportGrid;
    protected HtmlGenericControl DIV2;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected HtmlForm Form1;

    private string strConn;
    private OdbcConnection con;
    private OdbcCommand cmd;
    private OdbcDataReader dr;
    private OdbcDataAdapter adpt;
    private DataSet ds;
    Export exp = new Export();
    GenClass objGen = new GenClass();
    DataSet oDS = new DataSet();
    string Id = "";
    ArrayList headers = new ArrayList();
    private string abc;
    private string Query;
    private int Colno;
    private int s;
    private int rowNo;
    private int currRow;
    private int Oldds;
    private int PageCount;
    private string RecentReportParameter = "";
    private string strDistListId = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn);
        chkAllDistributor.Attributes["onclick"] = "checkDist();";
        lblErrorMsg.Text = "";

        if (!IsPostBack)
        {
            lblBranch.Text = objGen.getLabelName("BRANCH");
            lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
            chkAllDistributor.Text = "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);

            navigatorSetting(false);
            try
            {
                con.Open();
                cmd = new OdbcCommand();
                cmd.Connection = con;
       

                cmd.CommandText = "Select min(date) from pdate";
                DateTime strMinDt = (DateTime)cmd.ExecuteScalar();
                int intMinYear = strMinDt.Year;

                int intMaxYear = DateTime.Now.Year;
                ddlYear.Items.Add("Select Year");
                for (int i = intMaxYear; i >= intMinYear; i--)
                {
                    ddlYear.Items.Add(Convert.ToString(i));
                }

                ddlBranch.Items.Add("Select Branch");
                string strQry = "select distinct Branchid,subgroupmaster.name from usermaster,subgroupmaster where usermaster.id in (";
                cmd.CommandText = strQry + "select usercode from fngetuserchildren('" + (string)Session["UserId"] + "')) and groupid = 'Branch' and usermaster.Branchid = subgroupmaster.id";


                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    ListItem item = new ListItem();
                    item.Value = dr[0].ToString();
                    item.Text = dr[1].ToString();
                    ddlBranch.Items.Add(item);
                }

                Colno = 0;
                rowNo = 0;

                OdbcDataReader odrReader;
                if (Request.QueryString["DisplayRecent"] != null)
                {
                    if (Request.QueryString["DisplayRecent"].ToString() != "")
                    {

                        odrReader = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        
                        while (odrReader.Read())
                        {
                            lblRecentCriteria.Text = odrReader["criteria"].ToString();
                            RecentReportParameter = odrReader["parameter"].ToString();
                            strDistListId = RecentReportParameter.Substring(RecentReportParameter.LastIndexOf('_') + 1);
                            RecentReportParameter = RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf('_'));
                        }
                        odrReader.Close();
                        btnGenerate_Click(sender, e);
                    }
                    RecentReportParameter = "";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DistributorProductContributionReport: Page_Load()", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }

    protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlBranch.SelectedIndex != 0)
        {
            Query = "select DistributorId,Distributor from Pdistributor where branchid = '" + ddlBranch.SelectedValue.ToString().Replace("'", "''") + "' order by Distributor";

            chkDistributor.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            chkDistributor.DataTextField = "Distributor";
            chkDistributor.DataValueField = "DistributorId";
            chkDistributor.DataBind();
            chkAllDistributor.Visible = true;
            lblDistributor.Visible = true;
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string strGetParameters = "";
        string strGetParameters1 = "";

        if (ddlYear.SelectedIndex > 0 || RecentReportParameter != "")
        {
            if (ddlMonth.SelectedIndex > 0 || RecentReportParameter != "")
            {
                if (ddlBranch.SelectedIndex > 0 || RecentReportParameter != "")
                {
                    string strDistributorValue = "";
                    string strDistributorValueId = "";
                    for (int i = 0; i <= chkDistributor.Items.Count - 1; i++)
                    {
                        if (chkDistributor.Items[i].Selected)
                        {
                            strDistributorValueId = strDistributorValueId + "'" + chkDistributor.Items[i].Value.Replace("'", "''") + "',";
                            strDistributorValue = strDistributorValue + chkDistributor.Items[i].Text + ",";
                        }
                    }
                    if (strDistributorValueId != "" || RecentReportParameter != "")
                    {
                        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
                       
                        
                        con = new OdbcConnection(strConn);

                       
                        
                        string sql = "SET QUOTED_IDENTIFIER OFF EXEC [prDistributorProductContributionReport] ?,?,?";
                        string[] procArgs;
                        if (RecentReportParameter != "")
                        {
                            string[] monthYear = RecentReportParameter.Split(',');
                            procArgs = new string[] { strDistListId.TrimEnd(','), monthYear[0].Trim(), monthYear[1].Trim() };
                        }
                        else
                        {
                            lblRecentCriteria.Text = "";
                            strGetParameters = ddlMonth.SelectedValue + "," + ddlYear.SelectedValue + "_" + strDistributorValueId;
                            strGetParameters1 = "DISTRIBUTOR:" + strDistributorValue + ", MONTH:" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString();
                            strDistributorValueId = strDistributorValueId.Substring(0, strDistributorValueId.Length - 1);

                            Session["ProcedureName"] = "VW_DIST_LINK_CUSTOMER";
                            string submenuId = Session["SubMenu"].ToString();

                            objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + submenuId, strGetParameters, strGetParameters1, "");

                            procArgs = new string[] { strDistributorValueId, ddlMonth.SelectedValue, ddlYear.SelectedValue };

                        }

                        adpt = new OdbcDataAdapter(sql, con);
                        foreach (string procArg in procArgs)
                        {
                            adpt.SelectCommand.Parameters.AddWithValue("?", procArg);
                        }
                        ds = new DataSet();
                        adpt.SelectCommand.CommandTimeout = 0;
                        adpt.Fill(ds);
                        dgReportGrid.DataSource = ds;
                        dgReportGrid.DataBind();
                        Session["ds"] = dgReportGrid.DataSource;
                     
                        Session["rptCriteria"] = "Branch : " + ddlBranch.SelectedItem.Text + " Month : " + ddlMonth.SelectedItem.Text + " Year : " + ddlYear.SelectedItem.Text;
                        btnExcel.Enabled = true;
                    }

                    else
                    {
                        lblErrorMsg.Text = "Please select atleast one Distributor";
                    }

                }

                else
                {
                    lblErrorMsg.Text = "Please select Branch";
                }

            }

            else
            {
                lblErrorMsg.Text = "Please select Month";
            }
        }

        else
        {
            lblErrorMsg.Text = "Please select YEAR";
        }

    }

    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        string strFilename = string.Empty;
        string strFilename1 = string.Empty;
        string strFileExtension = string.Empty;

        Session["ErrorLocation"] = "Error in DistributorProductContributionReport.aspx.cs :Error in Exporting to Excel on btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click()";
        try
        {
            strFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            strFilename = (string)Session["UserName"] + "_DistributorProductDistributionReport_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))+"."+strFileExtension;
            string strExcelPath = string.Empty;
            
            strExcelPath = exp.Export_Master_Excel((string)Session["CompName"], "Distributor Product Distribution Report", "", "", (string)Session["rptCriteria"], (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            strFilename1 = Server.MapPath(strFilename);
            exp.AddExcelObject(strFilename1, strExcelPath, strFileExtension);
            string strOpenNewWin;
            strOpenNewWin = "<script language=JavaScript>window.open('" + strFilename + "','Distributor Product Distribution Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strOpenNewWin);
            }


        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnExcel_Click()", ex.ToString());

        }

    }

    private void BindGrid()
    {
        dgReportGrid.DataSource = (DataSet)Session["ds"];
        dgReportGrid.DataBind();
    }

  
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = Convert.ToInt32(dgReportGrid.CurrentPageIndex);
        Session["DistMasterPgCount"] = Convert.ToInt32(dgReportGrid.PageCount);
        Session["OldDataSet"] = Convert.ToInt32(dgReportGrid.Items.Count);
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }


    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = Convert.ToInt32(dgReportGrid.CurrentPageIndex);
        Session["DistMasterPgCount"] = Convert.ToInt32(dgReportGrid.PageCount);
        Session["OldDataSet"] = Convert.ToInt32(dgReportGrid.Items.Count);
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }


    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = Convert.ToInt32(dgReportGrid.CurrentPageIndex);
        Session["DistMasterPgCount"] = Convert.ToInt32(dgReportGrid.PageCount);
        Session["OldDataSet"] = Convert.ToInt32(dgReportGrid.Items.Count);
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    
    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
    }
    #endregion



    protected void dgReportGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
    {

    }
}
#endif
