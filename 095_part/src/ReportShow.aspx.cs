/*
 * Shows the result of a report query held in Session in a data grid, with optional paging. On
 * first load it runs the SQL from Session strSql, replaces empty CHALAN values with UNKNOWN and
 * binds the grid. It stores the DataSet under the query-string ID, so the three navigator handlers
 * can rebind other pages without querying again. The ItemDataBound handler sets fonts, bolds the
 * last column and one counted row, and right-aligns columns from the rowGroupCnt index on.
 */
using Smile.net;
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class ReportShow : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Label lblUserName;
    protected System.Web.UI.WebControls.Label lblCName;
    protected System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected System.Web.UI.WebControls.Label lblReportTitle;
    protected System.Web.UI.WebControls.Label lblControl;
    protected System.Web.UI.WebControls.Label lblWC;
    protected System.Web.UI.WebControls.Label lblRptCriteria;
    protected System.Web.UI.WebControls.DataGrid dgReportGrid;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.WebControls.Button btnExcelImport;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.Button btnDSExport;
    protected System.Web.UI.WebControls.Button btnexpfromgrd;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    /// <summary>
    /// These are instance fields, so only the first load sets rowNo and s; on navigator postbacks
    /// both are 0 and Colno is reread from the stored DataSet.
    /// </summary>
    int Colno;
    int rowNo;
    int s;
    int cindex;
    int currRow;
    DataSet oDS = new DataSet();
    DataTable dt = new DataTable();
    ArrayList headers = new ArrayList();
    String Id = "";
    string isProgressLoad = "No";
    Export exp = new Export();
    String strCmd = "";

    private void Page_Load(object sender, System.EventArgs e)
    {
        // The ID query value must be present, as ToString on a missing value throws; it keys the
        // DataSet and grid in Session, so separate reports use separate entries.
        Id = Request.QueryString["ID"].ToString();
        if (!(Page.IsPostBack))
        {
            Colno = 0;
            rowNo = 0;
            string ConnectionStr = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            System.Data.Odbc.OdbcConnection myConnection = new System.Data.Odbc.OdbcConnection(ConnectionStr);
            System.Data.Odbc.OdbcCommand myCommand = new System.Data.Odbc.OdbcCommand();
            Session["ErrorLocation"] = "Error in ReportShow.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before OdbcDataAdapter()";
            try
            {
                myConnection.Open();

                strCmd = (string)Session["strSql"];
                myCommand.Connection = myConnection;
                myCommand.CommandText = strCmd;
                myCommand.CommandTimeout = 0;
                System.Data.Odbc.OdbcDataAdapter dacC2RReport = new System.Data.Odbc.OdbcDataAdapter();
                dacC2RReport.SelectCommand = myCommand;
                dacC2RReport.Fill(oDS);
                // rowGroupCnt must hold a boxed int; it is the first column index that
                // ItemDataBound right-aligns.
                s = (int)Session["rowGroupCnt"];

                Colno = oDS.Tables[0].Columns.Count;
                 rowNo = oDS.Tables[0].Rows.Count;
                // Print an unknown chalan where the CHALAN column is empty
                cindex = -1;
                // With several columns named CHALAN the last one is used; -1 means none and makes
                // the loop below change nothing.
                for (int i = 0; i < Colno; i++)
                {
                    string colName = oDS.Tables[0].Columns[i].ColumnName.ToString();
                    if (colName == "CHALAN")
                    {
                        cindex = i;
                    }
                }
                Session["ErrorPosition"] = "Before AcceptChanges()";
                for (int i = 0; i < rowNo; i++)
                {
                    // Convert.ToString turns DBNull into an empty string, so null and empty values
                    // both become UNKNOWN; AcceptChanges then marks the edited rows as unchanged.
                    if (cindex >= 0 && Convert.ToString(oDS.Tables[0].Rows[i].ItemArray.GetValue(cindex)) == "")
                    {
                        string strDemoChalan = "UNKNOWN";
                        System.Data.DataRow dr = oDS.Tables[0].Rows[i];
                        dr["CHALAN"] = strDemoChalan;
                        dr.AcceptChanges();
                        oDS.Tables[0].Rows[i][cindex] = strDemoChalan;
                        oDS.Tables[0].AcceptChanges();
                    }
                }
                Session["ColNo"] = Colno;
                Session[Id] = oDS;
                dgReportGrid.DataSource = oDS;
                dgReportGrid.DataBind();
                {
                    string strSessionVar = "dgRG" + Id;
                    Session[strSessionVar] = dgReportGrid;
                }
            }
            catch (OdbcException myException1)
            {
                Response.Write(myException1.Message.ToString());
            }
            finally
            {
                myConnection.Close();
            }
            try
            {
                // A missing RowCount converts to 0 and turns paging off. With a positive size the
                // grid is bound again so only the first page renders, and currRow is reset because
                // the first bind already counted every row.
                int pageSize = Convert.ToInt32(Session["RowCount"]);
                if (pageSize > 0)
                {
                    this.dgReportGrid.AllowPaging = true;
                    this.dgReportGrid.PageSize = pageSize;
                    currRow = 0;
                    this.dgReportGrid.DataBind();
                }
                else
                {
                    this.dgReportGrid.AllowPaging = false;
                }
            }
            catch (OdbcException myException1)
            {
                exp.WriteToLog("  ReportShow.aspx.cs :btnExcel_Click()", myException1.ToString());
            }
        }
    }
    /// <summary>
    /// Events, Load included, are wired by hand in InitializeComponent, so Page_Load runs through
    /// this handler list.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.dgReportGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgReportGrid_ItemDataBound);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    /// <summary>
    /// Runs once per grid item, header included, so the header makes currRow 1 and data rows run
    /// from 2 to rowNo+1; the row bolded below is the last data row when the whole table is bound
    /// at once.
    /// </summary>
    private void dgReportGrid_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        e.Item.Cells[0].Font.Name = "Verdana";
        e.Item.Cells[0].Font.Size = 10;
        e.Item.Cells[0].HorizontalAlign = HorizontalAlign.Right;
        currRow++;
        string tempStr;
        int j;
        // The loop stops at the first empty cell, so Session tempdata ends up holding either that
        // empty text or the last column's text.
        for (j = 0; j < Colno; j++)
        {
            tempStr = e.Item.Cells[j].Text;
            Session["tempdata"] = tempStr;
            if (e.Item.Cells[j].Text == "")
            {
                break;
            }

            // The single | evaluates both tests; a cell is bolded when it is in the counted row or
            // in the last column.
            if (currRow == rowNo + 1 | j == Colno - 1)
            {
                e.Item.Cells[j].Font.Name = "Verdana";
                e.Item.Cells[j].Font.Size = 10;
                e.Item.Cells[j].Font.Bold = true;
            }
            if (headers.Contains(j) && (currRow != rowNo + 1))
            {
                e.Item.Cells[j].Font.Name = "Verdana";
                e.Item.Cells[j].Font.Size = 10;
                e.Item.Cells[j].Font.Italic = true;

            }
            else
            {
                e.Item.Cells[j].Font.Name = "Verdana";
                e.Item.Cells[j].Font.Size = 10;
            }
        }
        string alignData;
        alignData = Session["tempdata"].ToString();
        // Only rows whose checked cells were all non-empty get columns s to Colno-1 right-aligned;
        // e.g. s 2 with 5 columns aligns cells 2, 3 and 4.
        if (alignData != "")
        {
            for (int temp = s; temp < Colno; temp++)
            {
                e.Item.Cells[temp].HorizontalAlign = HorizontalAlign.Right;
            }
        }
    }
    private void getProgressBar()
    {
        isProgressLoad = "Yes";
        string url = "ProgressBar.aspx";
        string s = "<Script language=javascript>" + "mywin=window.open(" + "'','','status=no,scrollbars=1," + "width=525,height=275,left=200,top=250');" + "mywin.location.href='" + url + "';" + "mywin.focus();</script>";
        Response.Write(s);
    }

    /// <summary>
    /// Each navigator handler moves to the page in CommandArgument, which must be a boxed int, and
    /// rebinds from the DataSet stored under the report ID instead of running the query again.
    /// </summary>
    private void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)(e.CommandArgument);
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = this.oDS;
        dgReportGrid.DataBind();
    }
    private void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)(e.CommandArgument);
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = this.oDS;
        dgReportGrid.DataBind();
    }
    private void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)(e.CommandArgument);
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = this.oDS;
        dgReportGrid.DataBind();
    }
    void navigatorSetting(bool bVal)
    {
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
    }

    public static void PrintProgressBar()
    {

    }
    public static void ClearProgressBar()
    {

    }
}
