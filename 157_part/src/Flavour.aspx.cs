using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Xml;

public partial class Flavour : System.Web.UI.Page
{
    #region Controls and Variable Declaration
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblFlavour;
    protected System.Web.UI.WebControls.TextBox txtFlavourName;
    protected System.Web.UI.WebControls.Label lblAlias;
    protected System.Web.UI.WebControls.TextBox txtFlavourAlias;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid dgFlavour;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    #endregion

    Brands brands = new Brands();
    GenClass objGen = new GenClass();

    //Connection String Variable
    string connectionString;
    string strLoginId;

    //Button Click Function:Starts Here--------------------------------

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
                dgFlavour.AllowPaging = true;
                dgFlavour.PageSize = PageCount;
            }
            else
            {
                dgFlavour.AllowPaging = false;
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

                case "Flavour - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Flavour - ExportToText":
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
        dgFlavour.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgFlavour_ItemCommand);
        dgFlavour.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgFlavour_PageIndexChanged);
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
    //This function is used to Search the flavour records and based
    //on the Search the DataGrid displays the records.

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        //Initially make the Current Page index to 0.
        dgFlavour.CurrentPageIndex = 0;
        Session["FlavourPgIndex"] = 0;

        //This function called after clicking on the search button
        Search();

        //To enable the buttons for the searched record
        btnSelectedRecord.Visible = true;
    }
    public void Search()
    {

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        //To Check whether the session was previously used 
        Session.Remove("FlavourCriteria");

        //Get the values and store in the variables.
        string flavourName = txtFlavourName.Text;
        string flavourAlias = txtFlavourAlias.Text;
        string subGroup = "FLAVOUR";

        DataSet dsSearch = brands.Search(connectionString, flavourName, flavourAlias, subGroup);

        //Databind to the grid
        dgFlavour.DataSource = dsSearch.Tables["subgroupmaster"];
        dgFlavour.DataBind();

        //Function call to make the session variable for search criteria

        objGen.GetFilterString(flavourName, flavourAlias, "FlavourCriteria");

        //This if statement checks the DataGrid is empty then it doesn't display the navigator
        //otherwise it displays the navigator 
        if (dgFlavour.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        //Keeping the searched records for export
        Session["ds"] = dsSearch;
    }
    //Search Function:Ends Here--------------------------

    //Add New Panel:Starts Here--------------------------
    private void dgFlavour_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            string editUrl = "AddNew.aspx?Group=FLAVOUR&ID=" + e.CommandArgument;
            //After clicking on the "Add" link in a particular record, Addnew.aspx 
            //will appear where the corresponding record details are obtained by passing the "Id".
            string Script = "<Script language=javascript>" +
            "mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=280,top=220');" +
            "mywin.location.href='" + editUrl + "';mywin.focus();</script>";

            Response.Write(Script);
        }

    }
    //Ends Here-------------------------------------


    private void dgFlavour_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        //This portion to allows the datagrid to move to corrensponding page
        dgFlavour.CurrentPageIndex = e.NewPageIndex;
        //The Search() is executed once the datagrid changes its portion
        Search();
    }

    //Reset Button Functions
    private void btReset_Click(object sender, System.EventArgs e)
    {
        //Text boxes are made to empty when the Reset button is clicked
        txtFlavourAlias.Text = "";
        txtFlavourName.Text = "";
        //The allocated memories of the Datagrid is made to free.
        dgFlavour.DataSource = null;
        dgFlavour.DataBind();
        //After clicking the Reset button the navigator should not be displayed.
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    #region navigators
    //For the Top Navigator of the datagrid
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgFlavour.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["FlavourPgIndex"] = dgFlavour.CurrentPageIndex;
        Session["FlavourPgCount"] = dgFlavour.PageCount;
        Session["OldDataSet"] = dgFlavour.Items.Count;

        int PageCount = Convert.ToInt32(Session["FlavourPgCount"]);
        int Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    //For the Bottom Navigator of the datagrid
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgFlavour.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["FlavourPgIndex"] = dgFlavour.CurrentPageIndex;
        Session["FlavourPgCount"] = dgFlavour.PageCount;
        Session["OldDataSet"] = dgFlavour.Items.Count;

        int PageCount = Convert.ToInt32(Session["FlavourPgCount"]);
        int Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgFlavour.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["FlavourPgIndex"] = dgFlavour.CurrentPageIndex;
        Session["FlavourPgCount"] = dgFlavour.PageCount;
        Session["OldDataSet"] = dgFlavour.Items.Count;

        int PageCount = Convert.ToInt32(Session["FlavourPgCount"]);
        int Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion navigators

    #region exportbuttons
    private void Export_Click(object sender, System.EventArgs e)
    {
        //For Log File creation
        //===================================================

        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Export_Click()";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";

        //=============================================================
        // Export to MS excel program
        Export myexp = new Export();
        string strScript = "";
        string FileName = string.Empty;
        string tstamp = string.Empty;
        string path = string.Empty;

        //new code
        FileName = (string)Session["UserName"] + "_FlavourMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        // Get the physical path to the file.
        path = Server.MapPath(FileName);
        // Check to see if file already exists.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        StringWriter sw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);

        strScript = myexp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1),
            (string)Session["FlavourCriteria"], "", "", (DataSet)Session["ds"], true, true);


        //The below codings creates a new file with the FileName given as the file name
        using (StreamWriter w = File.AppendText(path))
        {
            w.WriteLine(strScript);
            w.Close();
        }
        bool IsExcel;

        IsExcel = Boolean.Parse(Session["IsExcel"].ToString());
        if (IsExcel)
        {
            objGen.SaveAsExcel(path);
        }

        strScript = "<script language=JavaScript>window.open('" + FileName + "','FlavourMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";


        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }

    }
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFileName = "Flavour.txt";
        string strDocumentTitle = "Flavour";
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
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        //Get the values and store in the variables.
        string flavourName = txtFlavourName.Text;
        string flavourAlias = txtFlavourAlias.Text;
        string subGroup = "FLAVOUR";

        DataSet dsSelect;
        dsSelect = brands.Search(connectionString, flavourName, flavourAlias, subGroup);
        //The above method shows the list of records matched with the given flavour name and 
        //the result is stored in the "dsSelect"  DataSet.

        //The "dsSelect" DataSet is binded to the dgFlavour Control
        dgFlavour.DataSource = dsSelect.Tables["subgroupmaster"];


        //Session variable SessiondsSELECT holds the number of selected records
        Session["SessiondsSELECT"] = dsSelect.Tables["subgroupmaster"].Rows.Count;
        int SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int FlavourPgIndex = Convert.ToInt32(Session["FlavourPgIndex"]);

        int RowCount = Convert.ToInt32(Session["RowCount"]);
        int PageCount = Convert.ToInt32(Session["FlavourPgCount"]);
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
            dgFlavour.CurrentPageIndex = 0;
            dgFlavour.DataBind();
        }
        else if (FlavourPgIndex < PageCount1)
        {
            dgFlavour.CurrentPageIndex = Convert.ToInt32(Session["FlavourPgIndex"]);
            dgFlavour.DataBind();
        }
        else if (RecordCheck == 0)
        {
            int PageIndex = Convert.ToInt32(Session["FlavourPgIndex"]);

            int pPgIndex = PageIndex - 1;
            if (pPgIndex < 0)
            {
                dgFlavour.CurrentPageIndex = Convert.ToInt32(Session["FlavourPgIndex"]);
                dgFlavour.DataBind();
            }
            else
            {
                if (SessiondsSELECT == Ssize1)
                {
                    dgFlavour.CurrentPageIndex = PageIndex;
                    dgFlavour.DataBind();
                    Session["FlavourPgIndex"] = dgFlavour.CurrentPageIndex;
                }
                else
                {
                    dgFlavour.CurrentPageIndex = PageIndex - 1;
                    dgFlavour.DataBind();
                    Session["FlavourPgIndex"] = dgFlavour.CurrentPageIndex;
                }
            }
        }
        else
        {
            dgFlavour.CurrentPageIndex = Convert.ToInt32(Session["FlavourPgIndex"]);
            dgFlavour.DataBind();
        }

        //This if statement checks the DataGrid is empty then it doesn't display the navigator
        //otherwise it displays the navigator 
        if (dgFlavour.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        //Keeping the selected records for export
        Session["ds"] = dsSelect;
    }
    #endregion
}
