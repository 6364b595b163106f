/*
 * Runs a holiday search page that lists HolidayMaster rows in a paged grid, filtered on Remarks,
 * and exports the result to Excel or text. Page_Load reads a per-login role XML file into the
 * lbNodes list and switches on each export button only when its permission text appears there.
 * Search and btnSelectedRecord_Click both bind the grid and store the bound DataSet in
 * Session["ds"], which the two export handlers read, so an export reflects the last search. The
 * navigator handlers write BrandPgIndex, BrandPgCount and Pages into the session, and
 * btnSelectedRecord_Click reads them back to choose which page to show.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml;

public partial class HolidayMaster : System.Web.UI.Page
{
    Brands brands = new Brands();
    Export exp = new Export();
    private String connectionString;
    GenClass objGen = new GenClass();
    /// <summary>
    /// Set by the navigator handlers to the row count of the page just shown, then multiplied by
    /// PageCount into Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    private DataSet ds;
    private string strLoginId;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each of these buttons disables itself in the browser and then posts back through the
        // generated postback reference, so it can be clicked only once per round trip.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        strLoginId = (string)Session["LoginId"];
        if (!Page.IsPostBack)
        {
            //Disable btnSelectedRecord
            navigatorsetting(false);
            //Set the Pagination
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            if (RowCount > 0)
            {
                dgHolidayMaster.AllowPaging = true;
                dgHolidayMaster.PageSize = RowCount;
            }
            else
            {
                dgHolidayMaster.AllowPaging = false;
            }
        }

       // The role file name is the login id followed by RoleAccess.XML, under the treeimgs folder.
       XmlTextReader xmlreader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
       xmlreader.WhitespaceHandling = WhitespaceHandling.None;
       // With no resolver, the reader fetches no external DTDs or entities while the file loads.
       xmlreader.XmlResolver = null;

       XmlDocument doc = new XmlDocument();

       doc.Load(xmlreader);
       xmlreader.Close();

       XmlNode root = doc.DocumentElement;

       AddWithChildren(root, 1);

        // The Export and Text buttons stay disabled unless a text node in the role file exactly
        // matches one of these permission strings.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "Holiday - ExportToExcel": this.Export.Enabled = true; break;
                case "Holiday - ExportToText": Text.Enabled = true; break;
            }
        }
       
    }

    /// <summary>
    /// Walks the XML tree depth-first in document order and adds each node with a non-null Value to
    /// lbNodes. Elements have a null Value, so only their text and other value-carrying child nodes
    /// are added, and attributes are never visited because they are not child nodes.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {

            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }

            }

        }

    }

    /// <summary>
    /// Doubles each single quote, so the value can sit inside a quoted SQL literal, and turns null
    /// into an empty string. For example, O'Neil becomes O''Neil.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs a LIKE search on Remarks, so the text matches anywhere in the column, binds the grid at
    /// its current page index, and shows the navigators and export buttons only when that page has
    /// rows.
    /// </summary>
    public void Search()
    {
        try
        {
            //Get the Sql Connection String from Web.Config
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet dataSet; string strsql = "";
            //Fetch the value from Source table
            strsql="select * from HolidayMaster ";
            if (txtRemarks.Text != "")
                {
                    strsql=strsql+" where Remarks like '%" + SqlText(txtRemarks.Text) + "%'";
             }
            // FillCombo is given the connection string, an empty second argument and the query,
            // and the grid binds to the first table of the DataSet it returns.
            dataSet = objGen.FillCombo(connectionString, "", strsql);
            //Binding the grid
            dgHolidayMaster.DataSource = dataSet.Tables[0];
            dgHolidayMaster.DataBind();

            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";
            if (dgHolidayMaster.Items.Count != 0)
                navigatorsetting(true);
            else
                navigatorsetting(false);

            // Saved here for Export_Click and Text_Click to read.
            Session["ds"] = dataSet;
        }
        catch (OdbcException SQLexc)
        {
            exp.WriteToLog("Holiday Search Function", SQLexc.ToString());
        }

    }

    protected void btSearch_Click(object sender, System.EventArgs e)
    {
        // A new search always starts on the first page, and BrandPgIndex is reset to match so
        // btnSelectedRecord_Click does not reuse an old page number.
        dgHolidayMaster.CurrentPageIndex = 0;
        Session["BrandPgIndex"] = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }

    protected void btReset_Click(object sender, System.EventArgs e)
    {
        // Clears the filter and unbinds the grid, but leaves Session["ds"] as it was.
        txtRemarks.Text = "";
        dgHolidayMaster.DataSource = null;
        dgHolidayMaster.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;

    }

    /// <summary>
    /// Repeats the search with an exact match on Remarks instead of LIKE, then picks a grid page
    /// from the paging values the navigators left in the session. Example: with PgSize 10, PgCount
    /// 3, PgIndex 2, Pages 3 (3 pages times 1 row on the last page) and a new SqlCount of 20,
    /// ebalance is 0 and 20 differs from 3, so the grid moves back to page 1 because page 2 no
    /// longer exists.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            string strsql = "select * from HolidayMaster ";
            if (txtRemarks.Text != "")
                {
                    strsql=strsql+" where Remarks ='" + SqlText(txtRemarks.Text) + "'";
                }
                
            ds = objGen.FillCombo(connectionString, "", strsql);

            dgHolidayMaster.DataSource = ds.Tables[0];
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;

        }
        catch (OdbcException SQLexc)
        {
            exp.WriteToLog("btnSelectedRecord_Click() Function", SQLexc.ToString());
        }

        int SqlCount = Convert.ToInt32(Session["SessiondsSELECT"]);
        int PgIndex = Convert.ToInt32(Session["BrandPgIndex"]);
        int PgSize = Convert.ToInt32(Session["RowCount"]);
        int PgCount = Convert.ToInt32(Session["BrandPgCount"]);
        // val is the index of the last page as it was when a navigator was last used.
        int val = PgCount - 1;
        int ebalance;
        // Guards against division by zero when paging is off, and ebalance is then 0.
        if (PgSize == 0)
        { ebalance = 0; }
        else
        {
            ebalance = SqlCount % PgSize;
        }
        int pages = Convert.ToInt32(Session["Pages"]);

        // When every row fits on one page, the grid goes to page 0 whatever index was stored.
        if (SqlCount < PgSize)
        {
            dgHolidayMaster.CurrentPageIndex = 0;
            dgHolidayMaster.DataBind();
        }
        else
        {
            // A page before the old last page still exists, so it is kept.
            if (PgIndex < val)
            {
                dgHolidayMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                dgHolidayMaster.DataBind();
            }
            else
            {

                if (ebalance == 0)
                {
                    int v = PgIndex - 1;
                    if (v < 0)
                    {
                        dgHolidayMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                        dgHolidayMaster.DataBind();
                    }
                    else
                    {
                        if (SqlCount == pages)
                        {
                            dgHolidayMaster.CurrentPageIndex = PgIndex;
                            dgHolidayMaster.DataBind();
                            Session["BrandPgIndex"] = dgHolidayMaster.CurrentPageIndex;
                        }
                        else
                        {
                            dgHolidayMaster.CurrentPageIndex = PgIndex - 1;
                            dgHolidayMaster.DataBind();
                            Session["BrandPgIndex"] = dgHolidayMaster.CurrentPageIndex;
                        }
                    }


                }
                else
                {
                    // The last page still has leftover rows, so the stored index stays valid.
                    dgHolidayMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                    dgHolidayMaster.DataBind();
                }



            }
        }
        if (dgHolidayMaster.Items.Count != 0)
            navigatorsetting(true);
        else
            navigatorsetting(false);

        // for sql export
        Session["ds"] = ds;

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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btSearch.Click +=new EventHandler(btSearch_Click);
        this.btReset.Click += new EventHandler(btReset_Click);
        this.btnSelectedRecord.Click += new EventHandler(btnSelectedRecord_Click);
        this.Export.Click +=new EventHandler(Export_Click);
        this.Text.Click +=new EventHandler(Text_Click);
        this.DataGridNavigator2.Command +=new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command+=new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command +=new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    /// <summary>
    /// Shows or hides all three pagers and both export buttons together, so exports are offered
    /// only when the grid has rows.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        this.Export.Visible = Value;
        this.Text.Visible = Value;
    }

    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
       // CommandArgument is unboxed straight to int, so each navigator must send an int page
       // index. The index is set before Search so that DataBind renders that page.
       dgHolidayMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        // Records the page index, page count and rows on this page for btnSelectedRecord_Click,
        // and Pages is the product of the last two.
        Session["BrandPgIndex"] = dgHolidayMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgHolidayMaster.PageCount;
        Session["OldDataSet"] = dgHolidayMaster.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgHolidayMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgHolidayMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgHolidayMaster.PageCount;
        Session["OldDataSet"] = dgHolidayMaster.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;    
    }

    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgHolidayMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgHolidayMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgHolidayMaster.PageCount;
        Session["OldDataSet"] = dgHolidayMaster.Items.Count;
        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds; 
    }

    /// <summary>
    /// Writes the last search result as an Excel-style file in the application folder, named from
    /// the user name and the current time, then opens it in a new browser window.
    /// </summary>
    protected void Export_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in HolidayMaster.aspx.cs:In Export_Click()";
        Session["ErrorPosition"] = "Before Export to excel HolidayMaster.aspx";
        string exportData = "";
        string CurrentDateTime;
        string path;
        string scriptcall;

        // The format yyyyMMMddhhmmss uses a 12-hour clock (hh), so the file name carries no AM or
        // PM marker.
        CurrentDateTime = (string)(this.Session["UserName"]) + "_HolidayMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        path = Server.MapPath(CurrentDateTime);

        // AppendText adds to an existing file, so any file of the same name is deleted first to
        // keep only this export's content.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        exportData = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter strwrite = System.IO.File.AppendText(path);
        strwrite.WriteLine(exportData);
        strwrite.Close();

        // Session["IsExcel"] must hold a value that Convert.ToBoolean accepts, and when it is
        // true, SaveAsExcel is run on the file just written.
        bool blnResult = Convert.ToBoolean(this.Session["IsExcel"].ToString());

        if (blnResult == true)
        {
            objGen.SaveAsExcel(path);
        }


        scriptcall = "<script language=JavaScript>window.open('" + CurrentDateTime + "','HolidayMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Only one startup script is registered per request under the key clientScript.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", scriptcall);
        }
    }

    //To export in to text
    protected void Text_Click(object sender, System.EventArgs e)
    {
        string filename = "HolidayMaster.txt";
        string headertext = "HolidayMaster";
        string textformat = "text";
        Export exp = new Export();

        // Sends the text export directly as a downloadable HolidayMaster.txt attachment, and
        // Response.End ends the request once the content is written.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + filename);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + textformat;
        string strwrite = "";
        strwrite = exp.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], headertext, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strwrite);
        Response.End();

        Export.Attributes.Add("onclick", "self.close()");
    }

}
