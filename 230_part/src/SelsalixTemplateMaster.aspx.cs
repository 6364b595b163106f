/*
 * Search page for template masters. Go builds an exec string for prFetchSelsalixTemplateMaster
 * with a LIKE pattern from the name box, runs it through CustomerClass.Search, binds the grid and
 * keeps the data set in Session["ds"]. The three navigators and the export handlers rebind or read
 * that session copy instead of querying again. Page_Load turns off caching on every request, sets
 * the page size from Session RowCount on the first load and reads the user's role-access XML file.
 * OnInit wires the handlers, including Load.
 */
using System;
using System.Data;
using System.Configuration;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;



public partial class SelsalixTemplateMaster : System.Web.UI.Page
{
    #region Variables

    GenClass cmGen = new GenClass();
    CustomerClass cmCust = new CustomerClass();
    //Db Declaration

    private string Criteria = "";

    /// <summary>
    /// Created once per page instance from the ConnectionString setting.
    /// </summary>
    private OdbcConnection con=new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
  
    // for Data grid Performance
    int Oldds, PageCount;
    OdbcCommand cm;
    string strLoginId, strAreaId, strCustomer;
    
    #endregion

    #region Page_Load
    private void Page_Load(object sender, System.EventArgs e)
    {
       //for Disabling button when user clicks on the button to avoid multiple saving..      


       btnGo.Attributes.Add("onclick","this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo,"").ToString());
       btnReset.Attributes.Add("onclick","this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset,"").ToString());

       strLoginId = (string)Session["LoginId"];
       strAreaId = (string)Session["UserAreaID"];
        if (this.Page.IsPostBack == false)
        {
            // hides the data grid items...
            navigatorSetting(false);

            // A missing or zero RowCount converts to 0 and turns paging off; otherwise it sets the
            // rows per page.
            int iNoOfRows = Convert.ToInt32(Session["RowCount"]);
            if (iNoOfRows > 0)
            {
            dgTemplateMasters.AllowPaging=true;
            dgTemplateMasters.PageSize = iNoOfRows;
            }
            else
            {
                dgTemplateMasters.AllowPaging=false;
            }
           
        }

        XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xmlreader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, external DTDs and entities in the file are not fetched.
        xmlreader.XmlResolver = null;
        XmlDocument docXml = new XmlDocument();
        docXml.Load(xmlreader);
        xmlreader.Close();
        XmlElement root = docXml.DocumentElement;

        //Disable cache pages..
        Response.Buffer = true;
        // An expiry in the past plus no-cache makes the browser fetch the page again instead of
        // showing a stored copy.
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// InitializeComponent must run before base.OnInit so the Load and click handlers are attached
    /// in time.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {       
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion

    #region Button_Click

    /// <summary>
    /// function for for searching  customer name
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        String strCriteria;

        //for spaces
        string sp = "'%" + Convert.ToString(txtName.Text).Replace("'", "''") + "%'";

        // An empty box sets sp to null, and concatenating null adds nothing, so the call passes ''
        // as the argument.
        if (txtName.Text == "")
        {
           // for Null Case
            sp = null;
            strCriteria = "exec prFetchSelsalixTemplateMaster " + "'" + sp + "'";
        }
        else
        {
            
              strCriteria = "exec prFetchSelsalixTemplateMaster " + sp;
        }

        // added while impl exec
        dgTemplateMasters.CurrentPageIndex = 0;
        // new ones
        dgTemplateMasters.DataSource = cmCust.Search(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strCriteria);
        dgTemplateMasters.DataBind();

        // Navigators are shown only when at least one row came back.
        if (dgTemplateMasters.Items.Count != 0)
        {
            //to anable the page navigator
            navigatorSetting(true);
        }
        else
        {
            //to  disable the page navigator
            navigatorSetting(false);
        }

        // Kept for BindGrid, the navigators and the exports, which cast it back to DataSet.
        Session["ds"] = dgTemplateMasters.DataSource;

        btnSelectedRecord.Visible = true;
    }

    private void BindGrid()
    {
        dgTemplateMasters.DataSource = (DataSet)Session["ds"];
        dgTemplateMasters.DataBind();
    }
    /// <summary>
    /// Moves to the requested page and rebinds from the session data set.
    /// </summary>
    private void dgCustdgTemplateMastersomer_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        //set the new page index to the datagrid
       
        dgTemplateMasters.CurrentPageIndex = e.NewPageIndex;
        //rebind the DataGrid to include newly requested record
        BindGrid();
    }

    /// <summary>
    /// function for resetting all input fields to empty
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        // Clears the grid and the box; Session["ds"] is left as it was.
        txtName.Text = "";
        dgTemplateMasters.DataSource = null;
        dgTemplateMasters.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// the below functions handles the first,last,next,prev events of the datagrid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    #endregion

    #region Data Grid Paging

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // All three navigators set the page, rebind and store paging state. Pages is the page
        // count times the rows shown, e.g. 4 pages of 25 rows gives 100.
        dgTemplateMasters.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["CustMasterPgIndex"] = dgTemplateMasters.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgTemplateMasters.PageCount;
        Session["OldDataSet"] = dgTemplateMasters.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgTemplateMasters.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgTemplateMasters.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgTemplateMasters.PageCount;
        Session["OldDataSet"] = dgTemplateMasters.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgTemplateMasters.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgTemplateMasters.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgTemplateMasters.PageCount;
        Session["OldDataSet"] = dgTemplateMasters.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    private void navigatorSetting(bool bVal)   //function to hide items in data grid...
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion

    #region Excel,Word,and Report
    /// <summary>
    /// function for generating excel 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Export_Click(object sender, System.EventArgs e)
    {
        Export exp = new Export();
        string strexport = "";
        string attachment = string.Empty;
        string strPath = string.Empty;
        string script = string.Empty;

        //For Excel
        attachment = Session["UserName"] + "_CustomerMaster_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + ".xls";
        strPath = Server.MapPath(attachment);
        // Deleted first because File.AppendText would otherwise add to an existing file of the
        // same name.
        if (File.Exists(strPath))
            File.Delete(strPath);

        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        //For Export

       //  for first Sheet...
       strexport = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["CriteriaCustMaster"],  "", "", (DataSet)Session["ds"], true, true);
            
        StreamWriter sw = File.AppendText(strPath);
        sw.WriteLine(strexport);
        sw.Close();

        // Session IsExcel must hold text such as "True" or "False"; only true triggers the
        // SaveAsExcel conversion of the written file.
        bool status = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (status == true)
        {
            cmGen.SaveAsExcel(strPath);
        }
        //To Open the Excel File

        script = "<script language=JavaScript>window.open('" + attachment + "','CustomerMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }
    /// <summary>
    /// Method for generating text document
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strAttachment = "CustomerMaster.txt";
        string strReportName = "Customer Master";
        string type = "text";
        Export exp=new Export();
        // Clears buffered page output so the download holds only the exported text.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strAttachment);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + type;
        string strexport = "";

        strexport = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strReportName, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strexport);
        // Ends the request here, so no page markup is appended to the file.
        Response.End();

    }

    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        int rowCount = Convert.ToInt32(Session["SessiondsSELECT"]);
        int currPage = Convert.ToInt32(Session["CustMasterPgIndex"]);

        int rowno = Convert.ToInt32(Session["RowCount"]);

        int CustMasterPgCount = Convert.ToInt32(Session["CustMasterPgCount"]);

        if (rowno != 0)
        {
            // Remainder of the row count over the page size, e.g. 45 rows with 20 per page gives
            // 5. The guard avoids dividing by zero when RowCount is unset.
            int value = (rowCount % rowno);
        }

        int page = Convert.ToInt32(Session["Pages"]);
    }
    
    #endregion

    protected void btnGo_Click1(object sender, EventArgs e)
    {

    }
}
