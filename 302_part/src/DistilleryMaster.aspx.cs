/*
 * Searches distillery records by area, name prefix and alias prefix, shows them in a paged grid,
 * and exports the last result to Excel or hands a text export to ExportForm.aspx. btnGo_Click and
 * btnSelectedRecord_Click build the same SELECT from the filter boxes, bind it to dgDistillery and
 * keep a second copy of the result in Session["ds"]. BindGrid and Export_Click read that session
 * copy, so a search has to run before paging or Excel export can show anything. The page index,
 * the page count and a page-count-times-rows total are kept in session so that
 * btnSelectedRecord_Click can choose a valid page after the result set changes. On first load,
 * Session["RowCount"] sets the page size, and a value of zero or less turns paging off.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Smile.net;
using System.IO;


public partial class DistilleryMaster : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    /// <summary>
    /// Supplies Search, which runs a query string and returns a DataSet.
    /// </summary>
    DistributorClass dmDistributor = new DistributorClass();
    #region "Declaration" 
    /// <summary>
    /// Used both for writing caught ODBC errors to the log and for building the Excel export.
    /// </summary>
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Oldds and PageCount are working values for the navigator handlers when they compute
    /// Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    #endregion
    OdbcCommand cm;

    #region Event

    #region  Page_load()

    /// <summary>
    /// Handlers are attached before base.OnInit, so they are in place before Load and the postback
    /// events are raised.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);

    }

    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgLeftNav.Command += new CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new CommandEventHandler(this.dgRightNav_Command);
        this.Load += new EventHandler(this.Page_Load);
    }


    /// <summary>
    /// Grid settings are applied on the first request only; on postbacks the grid keeps the state
    /// it already has.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!Page.IsPostBack)
        {
  
            fillCombo();
            navigatorSetting(false);
            // A missing session entry converts to 0, so paging is off unless a positive row count
            // was stored. For example, 10 gives pages of 10 rows.
            int i = Convert.ToInt32(Session["RowCount"]);
            if (i > 0)
            {
                dgDistillery.AllowPaging = true;

                dgDistillery.PageSize = i;
            }
            else
            {
                dgDistillery.AllowPaging = false;


            }

        }
    }

    #endregion

    #region fillCombo()

    /// <summary>
    /// This method only records where an error happened. It fills no control.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in DistilleryDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before FillDropDown()";
    }

    #endregion

    /// <summary>
    /// Builds the filter from the three text boxes, runs the search from page 0, and stores the
    /// result in session for paging and export.
    /// </summary>
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DistilleryDetails.aspx.cs :btnGo_Click()";
        Session["ErrorPosition"] = "Before SELECT";


        try
        {

            string AreaId = "";

            AreaId = txtAreaID.Text;
            string filterqry = "";


            if (AreaId != "")
            {
                // Keeps only distilleries that have a detail row in the AREA group whose
                // subgroupid equals the entered area id. Single quotes are doubled so the value
                // stays inside the SQL literal.
                filterqry = filterqry + " and DISTILLERYMASTER.Id in (select DistilleryId from Distillerydetails where subgroupid ='" + AreaId.Replace("'", "''") + "' and groupid='AREA') ";
            }


            if (txtName.Text != "")
            {
                // Prefix match: an entered value of "Ab" becomes LIKE 'Ab%'. A value of O'Neil
                // becomes 'O''Neil%'.
                filterqry = filterqry + " and UserMaster.Name Like '" + txtName.Text.Replace("'", "''") + "%'";
            }
            if (txtAlias.Text != "")
            {
                filterqry = filterqry + " and Alias Like '" + txtAlias.Text.Replace("'", "''") + "%'";
            }



            string strQuery;
            // Each filter clause starts with " and", so the clauses join onto the
            // USERMASTER-to-DISTILLERYMASTER join condition. DISTINCT removes the duplicates that
            // the join can produce.
            strQuery = "SELECT DISTINCT DISTILLERYMASTER.Id, USERMASTER.Name, DISTILLERYMASTER.ContactPerson, DISTILLERYMASTER.Alias FROM USERMASTER,DISTILLERYMASTER Where USERMASTER.Id = DISTILLERYMASTER.UserId" + filterqry;
            strQuery = strQuery + " order by usermaster.name";
            // The grid goes back to page 0 so that a smaller new result is never shown at an old
            // page index past its end.
            dgDistillery.CurrentPageIndex = 0;
            dgDistillery.DataSource = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            dgDistillery.DataBind();
            // These saved values are what btnSelectedRecord_Click later uses to decide which page
            // to show.
            Session["DistilleryMasterPgIndex"] = dgDistillery.CurrentPageIndex;
            Session["DistilleryMasterPageCount"] = dgDistillery.PageCount;
            Session["ErrorPosition"] = "After DataBind()";

            // The navigators are shown only when the current page has rows.
            if (dgDistillery.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ErrorPosition"] = "Before Search()";
            // Runs the query a second time and keeps the DataSet in session. BindGrid and
            // Export_Click read it from there.
            Session["ds"] = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // The export buttons appear only after a search completes without an ODBC error.
            Export.Visible = true;
            Text.Visible = true;
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught here; any other exception propagates out of the
            // handler.
            exp.WriteToLog("DistilleryDetails.aspx.cs :Page_Load()", ex.ToString());
        }

    }


    /// <summary>
    /// Rebinds from the session copy without querying again, so paging shows the rows as they were
    /// at the last search.
    /// </summary>
    private void BindGrid()
    {
        dgDistillery.DataSource = (DataSet)Session["ds"];
        dgDistillery.DataBind();
    }

    /// <summary>
    /// Clears the name and alias boxes, empties the grid, and hides the navigators and the export
    /// and selected-record buttons. Session values are left unchanged.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {

        txtAlias.Text = "";
        txtName.Text = "";

        dgDistillery.DataSource = null;
        dgDistillery.DataBind();

        //--------------SET THE NAVIGATORS SETTING------------------//

        navigatorSetting(false);
        //---------// Hide Export button //--------//
        Export.Visible = false;
        Text.Visible = false;
        //----------------------------------------//
        btnSelectedRecord.Visible = false;
    }

    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must be a boxed int, otherwise this cast throws InvalidCastException.
        dgDistillery.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        // Maintain Page Index
        Session["DistilleryMasterPgIndex"] = dgDistillery.CurrentPageIndex;
        // Maintain Page Count
        Session["DistilleryMasterPageCount"] = dgDistillery.PageCount;
        // Maintain Old Data Set
        Session["OldDataSet"] = dgDistillery.Items.Count;

        // Get Page Count From Session
        PageCount = Convert.ToInt32(Session["DistilleryMasterPageCount"]);
        // Get Old Data Set From Session
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Stores page count times the rows on the page just shown. For example, 3 pages with 4
        // rows on the last page gives 12. btnSelectedRecord_Click compares this total with the new
        // record count.
        Session["Pages"] = PageCount * Oldds;

    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, for the center navigator.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgDistillery.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        // Maintain Page Index
        Session["DistilleryMasterPgIndex"] = dgDistillery.CurrentPageIndex;
        // Maintain Page Count
        Session["DistilleryMasterPageCount"] = dgDistillery.PageCount;
        // Maintain Old Data Set
        Session["OldDataSet"] = dgDistillery.Items.Count;

        // Get Page Count From Session
        PageCount = Convert.ToInt32(Session["DistilleryMasterPageCount"]);
        // Get Old Data Set From Session
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command, for the right navigator.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgDistillery.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        // Maintain Page Index
        Session["DistilleryMasterPgIndex"] = dgDistillery.CurrentPageIndex;
        // Maintain Page Count
        Session["DistilleryMasterPageCount"] = dgDistillery.PageCount;
        // Maintain Old Data Set
        Session["OldDataSet"] = dgDistillery.Items.Count;

        // Get Page Count From Session
        PageCount = Convert.ToInt32(Session["DistilleryMasterPageCount"]);
        // Get Old Data Set From Session
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Shows or hides the three navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Builds Excel content from the session DataSet, saves it under the page's folder and opens it
    /// in a new window.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        String ReportHead = "Distillery Master";
        string strFilename = String.Empty;
        string strResponse = String.Empty;
        string extension = String.Empty;



        Session["ErrorLocation"] = "Error in DistilleryMaster.aspx.cs :Export_Click";

        Session["ErrorPosition"] = "Before calling Export_Click";
        //CHeck For the Excel File extension xls or xslx, based on selection below code will be implemented.
        try
        {

            // Convert.ToString turns a missing session value into an empty string, so the
            // extension is then empty.
            extension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name is made of user name, report name, a timestamp and the extension. The
            // format uses hh, a 12-hour clock without an AM/PM marker.
            strFilename = Session["UserName"] + "_DistilleryMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + extension;

            string strMsg = string.Empty;
            strMsg = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], ReportHead, "", "", "", (DataSet)Session["ds"], true, true);

            Session["ErrorPosition"] = "After calling Button2_Click()";
            // MapPath resolves the bare file name against this page's folder, which is also the
            // relative URL opened below.
            string strPath = Server.MapPath(strFilename);
            exp.AddExcelObject(strPath, strMsg, extension);
            // JavaScriptStringEncode escapes the file name so it stays inside the quoted
            // window.open argument.
            String strResponse1 = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(strFilename) + "','DistilleryMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered only once per page, under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strResponse1);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Export_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Does not build the file itself. It opens ExportForm.aspx in a small popup with a fixed file
    /// name, heading and type "text". Response.Write places the script ahead of the page markup.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFilename = "DistilleryMaster.txt";
        string ReportHead = "Distillery Master";
        string strType = "text";
        string strPath = "ExportForm.aspx?filename=" + strFilename + "&ReportHead=" + ReportHead + "&ConType=" + strType;

        string js = "<Script language=javascript>mywin=window.open(\"\",\"san\",\"status=no,width=200,height=100,left=300,top=300\");mywin.location.href=\"" + strPath + "\";mywin.focus();</script>";
        Response.Write(js);

    }
    #endregion

    /// <summary>
    /// Runs the current search again and picks a page index that is still valid for the new record
    /// count.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e) 
    {
        Session["ErrorLocation"] = "Error in DistilleryDetails.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before SELECT";

        try
        {
            string AreaId = "";

            AreaId = txtAreaID.Text;
            string filterqry = "";


            if (AreaId != "")
            {
                filterqry = filterqry + " and DISTILLERYMASTER.Id in (select DistilleryId from Distillerydetails where subgroupid ='" + AreaId.Replace("'", "''") + "' and groupid='AREA') ";
            }

            if (txtName.Text != "")
            {
                filterqry = filterqry + " and UserMaster.Name Like '" + txtName.Text.Replace("'", "''") + "%'";
            }
            if (txtAlias.Text != "")
            {
                filterqry = filterqry + " and Alias Like '" + txtAlias.Text.Replace("'", "''") + "%'";
            }

            string strQuery;
            strQuery = "SELECT DISTINCT DISTILLERYMASTER.Id, USERMASTER.Name, DISTILLERYMASTER.ContactPerson, DISTILLERYMASTER.Alias FROM USERMASTER,DISTILLERYMASTER Where USERMASTER.Id = DISTILLERYMASTER.UserId" + filterqry;
            strQuery = strQuery + " order by usermaster.name";
            DataSet ds = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            dgDistillery.DataSource = ds.Tables[0];
            Session["ErrorPosition"] = "After SELECT";

            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
            int srecords = Convert.ToInt32(Session["SessiondsSELECT"]);
            int GridPgindex = Convert.ToInt32(Session["DistilleryMasterPgIndex"]);
            int rcount = Convert.ToInt32(Session["RowCount"]);
            int PageCount = Convert.ToInt32(Session["DistilleryMasterPageCount"]);
            int LastPage = PageCount - 1;
            int res;
            // A row count of zero means paging is off. It is also checked so that the modulus
            // below never divides by zero.
            if (rcount == 0)
            {
                res = 0;
            }
            else
            {
                res = (int)(srecords % rcount);
            }


            int Pages = Convert.ToInt32(Session["Pages"]);

            // Fewer records than one page means there is only page 0.
            if (srecords < rcount)
            {
                dgDistillery.CurrentPageIndex = 0;
                dgDistillery.DataBind();
            }
            else if (GridPgindex < LastPage)
            {
                // A page before the last one still exists, so the saved index is kept.
                dgDistillery.CurrentPageIndex = Convert.ToInt32(Session["DistilleryMasterPgIndex"]);
                dgDistillery.DataBind();
            }
            else if (res == 0)
            {
                // This branch is reached when the records fill whole pages exactly and the saved
                // index is on or past the last page.
                int nPageIndex = GridPgindex - 1;
                if (nPageIndex < 0)
                {
                    // At index 0 there is no earlier page to fall back to.
                    dgDistillery.CurrentPageIndex = Convert.ToInt32(Session["DistilleryMasterPgIndex"]);
                    dgDistillery.DataBind();
                }
                else if (srecords == Pages)
                {
                    // The count equals the total saved by the last navigator click, so that page
                    // is still full and stays shown.
                    dgDistillery.CurrentPageIndex = GridPgindex;
                    dgDistillery.DataBind();
                    Session["DistilleryMasterPgIndex"] = dgDistillery.CurrentPageIndex;
                }
                else
                {
                    // Otherwise the page steps back one. For example, with 10 rows per page, 3
                    // saved pages and an index of 2, a result of 20 records moves to index 1.
                    dgDistillery.CurrentPageIndex = GridPgindex - 1;
                    dgDistillery.DataBind();
                    Session["DistilleryMasterPgIndex"] = dgDistillery.CurrentPageIndex;
                }
            }
            else
            {
                // A partial last page still exists, so the saved index is kept.
                dgDistillery.CurrentPageIndex = Convert.ToInt32(Session["DistilleryMasterPgIndex"]);
                dgDistillery.DataBind();
            }

            Session["ErrorPosition"] = "Before Search";
            if (dgDistillery.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            // The result is queried once more and stored for later paging and export.
            Session["ds"] = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistilleryDetails.aspx.cs :Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// Opens the area tree popup, passing the user's area id and the current area text, both
    /// URL-encoded. A missing Session["UserAreaID"] throws a NullReferenceException.
    /// </summary>
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        string js = "ViewAreaTreeImage.aspx?parentName=DistilleryMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);

        string ERPScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(js) + "';mywin.focus();</script>";
        Response.Write(ERPScript);
    }
}
