/*
 * Searches distillery records by area, name prefix and alias prefix, shows them in a paged grid
 * and exports them to Excel or text. Handlers are attached in InitializeComponent from OnInit.
 * btnGo_Click builds the query, binds from the first page, saves page index and count in Session
 * and caches the result in Session["ds"], which BindGrid, the three pager handlers and
 * Export_Click read. btnSelectedRecord_Click reruns the same search and tries to keep the user on
 * a sensible page. Session ErrorLocation and ErrorPosition are updated as each step is reached.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class DistilleryMaster : System.Web.UI.Page
{
   
   GenClass dmGen = new GenClass();
   DistributorClass dmDistributor = new DistributorClass();
   Export exp = new Export();
   GenClass cmGen = new GenClass();
   /// <summary>
   /// Declared with the configured connection string; the queries below go through
   /// DistributorClass.Search instead.
   /// </summary>
   OdbcConnection con=new OdbcConnection (ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Scratch values the pager handlers use to work out Session["Pages"].
    /// </summary>
    int Oldds,PageCount;
    OdbcCommand cm;
    
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Page size comes from Session["RowCount"]; Convert.ToInt32 turns a missing value into 0,
        // which switches paging off.
        if(!Page.IsPostBack)
        {
            this.fillCombo();
            this.navigatorSetting(false);

          int rowcount=Convert.ToInt32(Session["RowCount"]);
            if(rowcount>0)
            {
                dgDistillery.AllowPaging=true;
                dgDistillery.PageSize=rowcount;
            }
            else
            {
                dgDistillery.AllowPaging=false;
            }
       
        }
    }
    
    /// <summary>
    /// Only records the error-tracking position; no list is filled here.
    /// </summary>
    private void fillCombo()
    {
        
        Session["ErrorLocation"]  = "Error in DistilleryDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"]  = "Before FillDropDown()";
    }
    
    private void btnGo_Click(object sender, System.EventArgs e)
    { 
        Session["ErrorLocation"]  = "Error in DistilleryDetails.aspx.cs :btnGo_Click()";
        Session["ErrorPosition"]  = "Before SELECT";

        try
        {
            // Each non-empty box adds one "and" clause; with all boxes empty the query returns
            // every distillery.
            string strAreaid = "";
            strAreaid = txtAreaID.Text;

            string strcri = "";
            
            if (strAreaid != "")
            {
                // Area filter matches distilleries having a detail row in that area subgroup with
                // group 'AREA'; SqlText doubles quotes in the typed value.
                strcri = strcri + " and DISTILLERYMASTER.Id in (select DistilleryId from Distillerydetails where subgroupid ='" + SqlText(strAreaid) + "' and groupid='AREA') ";
            }

            
            if (txtName.Text != "")
            {
                // Prefix match: "Ram" becomes Like 'Ram%'.
                strcri = strcri + " and UserMaster.Name Like '" + SqlText(txtName.Text) + "%'";

            }

            if (txtAlias.Text != "")
            {
                strcri = strcri + " and Alias Like '" + SqlText(txtAlias.Text) + "%'";

            }
            

            // Wraps the collected clauses into the full query, joining distillery to user on
            // UserId and sorting by name.
            strcri = "SELECT DISTINCT DISTILLERYMASTER.Id, USERMASTER.Name, DISTILLERYMASTER.ContactPerson, DISTILLERYMASTER.Alias FROM USERMASTER,DISTILLERYMASTER Where USERMASTER.Id = DISTILLERYMASTER.UserId" + strcri + " order by usermaster.name";

            

            // A new result set may have fewer pages, so paging restarts at the first page.
            dgDistillery.CurrentPageIndex = 0;
            dgDistillery.DataSource = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], strcri);
            dgDistillery.DataBind();
            // Page index and count are saved for btnSelectedRecord_Click's page choice.
            Session["DistilleryMasterPgIndex"] = dgDistillery.CurrentPageIndex;
            Session["DistilleryMasterPageCount"] = dgDistillery.PageCount;

            Session["ErrorPosition"]  = "After DataBind()";
           

            if(dgDistillery.Items.Count!=0)
            {
                this.navigatorSetting(true);
            }
            else
            {
    
                this.navigatorSetting(false);
            }
            Session["ErrorPosition"]  = "Before Search()";

            
            // The search runs again and this result is what paging and export read later.
            Session["ds"] = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], strcri);
            // Export and text buttons appear only after a search has run.
            this.Export.Visible=true;
            Text.Visible=true;
        }
            
        catch(OdbcException ex)
        {
            exp.WriteToLog("DistilleryDetails.aspx.cs :Page_Load()",ex.ToString());
        } 
    }
    
    /// <summary>
    /// Rebinds from the cached search result; btnGo_Click or btnSelectedRecord_Click must have run
    /// first.
    /// </summary>
    private void BindGrid()
    {
        dgDistillery.DataSource = (DataSet)Session["ds"];
        dgDistillery.DataBind();
    }
    
    /// <summary>
    /// Clears the name and alias boxes and the grid, and hides pager, export and refresh controls.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtAlias.Text="";
        txtName.Text="";
        dgDistillery.DataSource=null;
        dgDistillery.DataBind();
        this.navigatorSetting(false);
        this.Export.Visible=false;
        Text.Visible=false;
        this.btnSelectedRecord.Visible=false;
    }
    
    /// <summary>
    /// Moves to the page in the command argument (an int) and records state for
    /// btnSelectedRecord_Click. Pages is the page count times the rows on the page just shown, e.g.
    /// 3 pages with 10 rows shown gives 30, while the last page with 4 rows gives 12. The centre
    /// and right handlers do the same.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgDistillery.CurrentPageIndex=(int)e.CommandArgument;
        this.BindGrid();
        Session["DistilleryMasterPgIndex"]=dgDistillery.CurrentPageIndex;
        Session["DistilleryMasterPageCount"]=dgDistillery.PageCount;
        Session["OldDataSet"]=dgDistillery.Items.Count;

        PageCount=Convert.ToInt32(Session["DistilleryMasterPageCount"]);
        Oldds=Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"]=PageCount*Oldds;
    }
    
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgDistillery.CurrentPageIndex=(int)e.CommandArgument;
        this.BindGrid();
        Session["DistilleryMasterPgIndex"]=dgDistillery.CurrentPageIndex;
        Session["DistilleryMasterPageCount"]=dgDistillery.PageCount;
        Session["OldDataSet"]=dgDistillery.Items.Count;

        PageCount=Convert.ToInt32(Session["DistilleryMasterPageCount"]);
        Oldds=Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"]=PageCount*Oldds;
    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgDistillery.CurrentPageIndex=(int)e.CommandArgument;
        this.BindGrid();
        Session["DistilleryMasterPgIndex"]=dgDistillery.CurrentPageIndex;
        Session["DistilleryMasterPageCount"]=dgDistillery.PageCount;
        Session["OldDataSet"]=dgDistillery.Items.Count;

        PageCount=Convert.ToInt32(Session["DistilleryMasterPageCount"]);
        Oldds=Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"]=PageCount*Oldds;

    }
    
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;

        dgLeftNav.Visible = bVal;

        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Doubles single quotes so a value stays inside its SQL string literal, e.g. O'Neil becomes
    /// O''Neil.
    /// </summary>
    private string SqlText(string value)
    {
        return value.Replace("'", "''");
    }
    
    private void Export_Click(object sender, System.EventArgs e)
    {
        

        string ReportPath;
        ReportPath = "Distillery Master";
        

        string exclFile = string.Empty;
        string fileName = string.Empty;
        string contype = string.Empty;
        exclFile = "";
        string strScript;
        string strExt;
        Session["ErrorLocation"] = "Error in DistilleryMaster.aspx.cs :Export_Click";
        Session["ErrorPosition"] = "Before calling Export_Click";
        try
        {
          // Convert.ToString gives an empty string for a missing session value, so the extension
          // is then blank.
          strExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
          
          fileName = Session["UserName"] + "_DistilleryMaster_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExt;
          exclFile = string.Empty;
          // Builds the export content from the cached search result under the company name and
          // report title.
          exclFile = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], ReportPath, "", "", "", (DataSet)Session["ds"],true,true);

          Session["ErrorPosition"] = "After calling Button2_Click()";

          contype = Server.MapPath(fileName);

          // Writes the content to the mapped file, which is then opened in a popup by its bare
          // name.
          exp.AddExcelObject(contype,exclFile, strExt);

          strScript = "<script language=JavaScript>window.open('" + fileName + "','DistilleryMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

          if (!ClientScript.IsStartupScriptRegistered("clientScript"))
          {
              ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
          }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("Export_Click()", Ex.ToString());
        }
    }
    
    /// <summary>
    /// Opens ExportForm.aspx in a small popup, passing file name, report heading and content type
    /// in the query string; Response.Write puts the script ahead of the page markup.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string fileName = "DistilleryMaster" + ".txt";
        string reportPath = "Distillery Master";
        string contype = "text";
        string contentType = "ExportForm.aspx?filename=" + fileName + "&ReportHead=" + reportPath + "&ConType=" + contype;
        string strScript = "<Script language=javascript>mywin=window.open(\"\",\"san\",\"status=no,width=200,height=100,left=300,top=300\");mywin.location.href=\"" + contentType+ "\";mywin.focus();</script>";
        Response.Write(strScript);
    }

    /// <summary>
    /// InitializeComponent attaches every handler, Page_Load included, before the base
    /// initialisation runs.
    /// </summary>
    protected override void OnInit(EventArgs e)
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
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    /// <summary>
    /// Reruns the current search and chooses a page so the user stays near where they were.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DistilleryDetails.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before SELECT";

        try
        {
            string strAreaid = "";
            strAreaid = txtAreaID.Text;

            string strcri = "";

            if (strAreaid != "")
            {
                strcri = strcri + " and DISTILLERYMASTER.Id in (select DistilleryId from Distillerydetails where subgroupid ='" + SqlText(strAreaid) + "' and groupid='AREA') ";
            }


            if (txtName.Text != "")
            {
                strcri = strcri + " and UserMaster.Name Like '" + SqlText(txtName.Text) + "%'";

            }

            if (txtAlias.Text != "")
            {
                strcri = strcri + " and Alias Like '" + SqlText(txtAlias.Text) + "%'";

            }
            strcri = "SELECT DISTINCT DISTILLERYMASTER.Id, USERMASTER.Name, DISTILLERYMASTER.ContactPerson, DISTILLERYMASTER.Alias FROM USERMASTER,DISTILLERYMASTER Where USERMASTER.Id = DISTILLERYMASTER.UserId" + strcri + " order by usermaster.name";

            DataSet ds = new DataSet();

            ds = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], strcri);
            // The grid gets its source here, but DataBind waits until a page index has been chosen
            // below.
            dgDistillery.DataSource = ds.Tables[0];
           
            Session["ErrorPosition"] = "After SELECT";

            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;

            int SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);

            int DistilleryMasterPgIndex = Convert.ToInt32(Session["DistilleryMasterPgIndex"]);
            int rowcount = Convert.ToInt32(Session["RowCount"]);

            int DistilleryMasterTotPgs = Convert.ToInt32(Session["DistilleryMasterPageCount"]);

            // Index of the last page from the earlier search, e.g. 3 saved pages give 2.
            int DistilleryMasterCurPgIndex = DistilleryMasterTotPgs - 1;

            int recperpg;

            if (rowcount == 0)
            {
                recperpg = 0;
            }
            else
            {
                // Rows that would sit on a partial last page; 0 means the total divides evenly
                // into pages.
                recperpg = SessiondsSELECT % rowcount;
            }


            int PagesNumValue = Convert.ToInt32(Session["Pages"]);


            // Fewer rows than one page fit on the first page, so any saved index is dropped.
            if (SessiondsSELECT < rowcount)
            {
                this.dgDistillery.CurrentPageIndex = 0;
                this.dgDistillery.DataBind();
            }
            else
                if (DistilleryMasterPgIndex < DistilleryMasterCurPgIndex)
                {
                    this.dgDistillery.CurrentPageIndex = Convert.ToInt32(Session["DistilleryMasterPgIndex"]);
                    this.dgDistillery.DataBind();
                }
                else
                    if (recperpg == 0)
                    {

                        // to remove blank page in multi page grid

                        int Pgcond = DistilleryMasterPgIndex - 1;

                        // Already on the first page, there is nowhere to step back to.
                        if (Pgcond < 0)
                        {
                            this.dgDistillery.CurrentPageIndex = Convert.ToInt32(Session["DistilleryMasterPgIndex"]);
                            this.dgDistillery.DataBind();
                        }
                        else
                        {
                            // When the total still equals Pages, that page still has rows and is
                            // kept.
                            if (SessiondsSELECT == PagesNumValue)
                            {
                                this.dgDistillery.CurrentPageIndex = DistilleryMasterPgIndex;
                                this.dgDistillery.DataBind();
                                Session["DistilleryMasterPgIndex"] = dgDistillery.CurrentPageIndex;
                            }
                            else
                            {
                                this.dgDistillery.CurrentPageIndex = DistilleryMasterPgIndex - 1;
                                this.dgDistillery.DataBind();
                                Session["DistilleryMasterPgIndex"] = dgDistillery.CurrentPageIndex;
                            }

                        }

                    }
                    else
                    {

                        // A partial last page still holds rows, so the saved index stays valid.
                        this.dgDistillery.CurrentPageIndex = Convert.ToInt32(Session["DistilleryMasterPgIndex"]);
                        this.dgDistillery.DataBind();
                    }
            Session["ErrorPosition"] = "Before Search";

            if (dgDistillery.Items.Count != 0)
            {
                this.navigatorSetting(true);
            }
            else
            {

                this.navigatorSetting(false);
            }

            // The search runs once more to refresh the cache used by paging and export.
            Session["ds"] = dmDistributor.Search(ConfigurationSettings.AppSettings["ConnectionString"], strcri);
        }

        catch (OdbcException ex)
        {
            exp.WriteToLog("DistilleryDetails.aspx.cs :Page_Load()", ex.ToString());
        }

    }
    /// <summary>
    /// Opens the area tree page in a popup for the user's own area, with the typed area id
    /// URL-encoded.
    /// </summary>
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        string strAreaNodeId=txtAreaID .Text;
        // Apostrophes become %27 because the URL is placed inside a single-quoted JavaScript
        // string.
        string url = "ViewAreaTreeImage.aspx?parentName=DistilleryMaster&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.UrlEncode(strAreaNodeId).Replace("'", "%27");

        string strScript1 = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + url + "';mywin.focus();</script>";
        Response.Write(strScript1);
        
    }
   
    
    
}
