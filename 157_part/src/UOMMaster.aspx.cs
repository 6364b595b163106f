using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Xml;
using System.Data.Odbc;

public partial class UOMMaster : System.Web.UI.Page
{
    #region Controls and Variable Declaration
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblUomName;
    protected System.Web.UI.WebControls.TextBox txtUOMName;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid dgUOM;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    #endregion

    Brands brands = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();

    //Connection String Variable
    string connectionString;
    DataSet ds;
    int Oldds;
    int PageCount;
    string strLoginId;

    //Ends Here------------------------------------------------------------------

    private void Page_Load(object sender, System.EventArgs e)
    {

        //Button Attributes and Session 
        btnSelectedRecord.Attributes.Add(
           "onclick", "this.disabled=true;" +
           ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());


        Export.Attributes.Add(
            "onclick", "this.disabled=true;" +
            ClientScript.GetPostBackEventReference(Export, "").ToString());

        Text.Attributes.Add(
          "onclick", "this.disabled=true;" +
          ClientScript.GetPostBackEventReference(Text, "").ToString());

        btReset.Attributes.Add(
            "onclick", "this.disabled=true;" +
            ClientScript.GetPostBackEventReference(btReset, "").ToString());

        strLoginId = (string)Session["LoginId"];

        if (!IsPostBack)
        {
            //The purpose of calling the function is to display the navigator when the 
            //page is loaded
            navigatorsetting(false);
            int PageCount = Convert.ToInt32(Session["RowCount"]);
            if (PageCount > 0)
            {
                dgUOM.AllowPaging = true;
                dgUOM.PageSize = PageCount;
            }
            else
            {
                dgUOM.AllowPaging = false;
            }
        }

        //Tree View Part-----------------------------------------
        XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;

        XmlDocument xtree = new XmlDocument();

        xtree.Load(reader);
        reader.Close();

        XmlNode root = xtree.DocumentElement;
        AddWithChildren(root, 1);

        foreach (ListItem item in lbNodes.Items)
        {
            string s = item.ToString();
            switch (s)
            {

                case "UOM - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "UOM - ExportToText":
                    Text.Enabled = true;
                    break;


            }
        }
    }

    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string s = new string(' ', 2 * intLevel);
        string strLabel = xnod.Value;
        if (strLabel != null)
        {
            string str = strLabel.ToString();
            lbNodes.Items.Add(str);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {

            XmlNamedNodeMap nnm = xnod.Attributes;
            foreach (XmlNode n in nnm)
            {
                string Att = n.Value;
            }

            XmlNode xnodWorking;
            if (xnod.HasChildNodes)
            {
                xnodWorking = xnod.FirstChild;
                while (xnodWorking != null)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                    xnodWorking = xnodWorking.NextSibling;
                }
            }
        }
    }

    //Tree View Part End-----------------------------------------
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        btSearch.Click += new System.EventHandler(this.btSearch_Click);
        btReset.Click += new System.EventHandler(this.btReset_Click);
        btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click); //Fires on click of Export button
        Text.Click += new EventHandler(Text_Click);       //Fires on click of Export button
        DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);


    }
    //Button Click Functions:Ends Here--------------------------
    #region All Functions(Private,Public or others) are written here
    public void navigatorsetting(bool Value)
    {
        //The purpose of this function is to display the navigators
        //if the value( of the parameter Value which is a boolean variable )is true
        //otherwise hides the navigators.
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        Text.Visible = Value;
    }

    //Search Function:Starts Here--------------------------
    //This function is used to Search the records from the UOMMaster table and based
    //on the Search the DataGrid displays the records.

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        //Initially make the Current Page index to 0.
        dgUOM.CurrentPageIndex = 0;

        //This function called after clicking on the search button
        Search();

        //To enable the buttons for the searched record
        btnSelectedRecord.Visible = true;
    }
    public void Search()
    {
        //To Check whether the session was previously used 
        Session.Remove("BrandCriteria");

        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet dssearch;
            string sSQL = "Select * from UOMMaster ";
            if (txtUOMName.Text != "")
            {
                sSQL = sSQL + " Where UOMDescription like '%" + txtUOMName.Text.Replace("'", "''") + "%'";
            }
            dssearch = objGen.FillCombo(connectionString, "", sSQL);

            //Databind to the grid
            dgUOM.DataSource = dssearch.Tables[0];
            dgUOM.DataBind();
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";

            //This if statement checks the DataGrid is empty then it doesn't display the navigator
            //otherwise it displays the navigator 
            if (dgUOM.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);

            }
            //Keeping the searched records for export
            Session["ds"] = dssearch;

        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("Brand Search Function", Ex.ToString());
        }
    }
    //Search Function:Ends Here--------------------------

    //Ends Here-------------------------------------


    //Reset Button Functions
    private void btReset_Click(object sender, System.EventArgs e)
    {
        //Text boxes are made to empty when the Reset button is clicked
        txtUOMName.Text = "";
        //The allocated memories of the Datagrid is made to free.
        dgUOM.DataSource = null;
        dgUOM.DataBind();
        //After clicking the Reset button the navigator should not be displayed.
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    #region navigators
    //For the Top Navigator of the datagrid
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUOM.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    //For the Bottom Navigator of the datagrid
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUOM.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgUOM.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion navigators		

    #region exportbuttons
    private void Export_Click(object sender, System.EventArgs e)
    {
        //For Log File creation
        //===================================================

        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Error in UOMMaster.aspx.cs:In Export_Click()";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before Export to excel UOMMaster.aspx";

        //=============================================================

        // Export to MS excel program

        string strexport = "";
        string FileName = string.Empty;
        string tstamp = string.Empty;
        string path = string.Empty;

        //new code
        FileName = (string)Session["UserName"] + "_UOMMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        // Get the physical path to the file.
        path = Server.MapPath(FileName);

        // Check to see if file already exists.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        StringWriter sw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);

        strexport = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["BrandCriteria"],
            "", "", (DataSet)Session["ds"], true, true);
        //The below codings creates a new file with the FileName given as the file name
        using (StreamWriter w = File.AppendText(path))
        {
            w.WriteLine(strexport);
            w.Close();
        }

        bool IsExcel;

        IsExcel = Boolean.Parse(Session["IsExcel"].ToString());
        if (IsExcel)
        {
            objGen.SaveAsExcel(path);
        }

        string strScript = "<script language=JavaScript>window.open('" + FileName + "','UOMMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }


    }
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFileName = "UOMMaster.txt";
        string strDocumentTitle = "UOMMaster";
        string strContentType = "text";
        Export myexp = new Export();
        Response.Clear();
        //It Clear the Contents
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strContentType;
        string strStyle;

        strStyle = myexp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strDocumentTitle,
            "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strStyle);   //Writing into the TXT file
        Response.End();             //Writing the file is End Here
        Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion exportbuttons

    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";

        string sSQL;
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            sSQL = "Select * from UOMMaster ";
            if (txtUOMName.Text != "")
            {
                sSQL = sSQL + " Where UOMDescription ='" + txtUOMName.Text.Replace("'", "''") + "'";
            }
            ds = objGen.FillCombo(connectionString, "", sSQL);
            //The above method shows the list of records matched with the given UOM name and 
            //the result is stored in the "ds"  DataSet.

            //The "ds" DataSet is binded to the dgUOM Control
            dgUOM.DataSource = ds.Tables[0];
            //Session variable SessiondsSELECT holds the number of selected records
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;

        }

        catch (OdbcException Ex)
        {
            exp.WriteToLog("btnSelectedRecord_Click() Function", Ex.ToString());
        }

        int SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int BranchPgIndex = Convert.ToInt32(Session["BrandPgIndex"]);

        int RowCount = Convert.ToInt32(Session["RowCount"]);
        int PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        int PageCount1 = PageCount - 1;

        int RecordCheck;
        if (RowCount == 0)
        {
            RecordCheck = 0;
        }
        else
        {
            RecordCheck = (SessiondsSELECT % RowCount);
        }

        int Ssize1 = Convert.ToInt32(Session["Pages"]);
        if (SessiondsSELECT < (RowCount))
        {
            dgUOM.CurrentPageIndex = 0;
            dgUOM.DataBind();
        }
        else if (BranchPgIndex < PageCount1)
        {
            dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgUOM.DataBind();
        }
        else if (RecordCheck == 0)
        {
            int PageIndex = Convert.ToInt32(Session["BrandPgIndex"]);

            int pPgIndex = PageIndex - 1;
            if (pPgIndex < 0)
            {
                dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                dgUOM.DataBind();
            }
            else
            {
                if (SessiondsSELECT == Ssize1)
                {
                    dgUOM.CurrentPageIndex = PageIndex;
                    dgUOM.DataBind();
                    Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
                }
                else
                {
                    dgUOM.CurrentPageIndex = PageIndex - 1;
                    dgUOM.DataBind();
                    Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
                }
            }

        }
        else
        {
            dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgUOM.DataBind();
        }

        //This if statement checks the DataGrid is empty then it doesn't display the navigator
        //otherwise it displays the navigator 
        if (dgUOM.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        //Keeping the selected records for export
        Session["ds"] = ds;
    }
    #endregion
}
