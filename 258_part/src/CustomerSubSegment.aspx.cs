/*
 * Lists customer sub-segments that match a name and alias search, pages through them in a DataGrid
 * and exports the results to an Excel file or a text download. Every request reads a per-login
 * role XML file and turns on the export buttons only when matching entries are found in it. A
 * search stores its DataSet in Session["ds"], and the three navigators and both exports read that
 * stored copy rather than querying again. The navigator handlers record page index, page count and
 * item count in session. The selected-record button then reads those values back to decide which
 * page to show after searching again.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;

/// <summary>
/// Code-behind page whose controls are wired in InitializeComponent, which OnInit calls before
/// base.OnInit so the handlers exist before Load fires.
/// </summary>
public class CustomerSubSegment : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblName;
    protected TextBox txtName;
    protected Label lblAlias;
    protected TextBox txtAlias;
    protected Button btnSearch;
    protected Button btnReset;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid grdCustomerSubSegment;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    /// <summary>
    /// Data-access object whose Search method supplies every DataSet this page shows or exports.
    /// </summary>
    Brands customerSubSegment = new Brands();
    string connectionString = null;
    /// <summary>
    /// Used for both error logging and the Excel export.
    /// </summary>
    Export exp = new Export();
    string Name;
    string Alias;
    /// <summary>
    /// Scratch values read back from session in the navigator handlers to compute Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    string Group;
    string strLoginId;
    GenClass objGen = new GenClass();
    protected new DefaultProfile Profile  // for strong typed access
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }
    private void Page_Load(object sender, System.EventArgs e)
    {
        // The client handler disables the button and then calls the postback reference directly,
        // because a disabled button would otherwise not post back; this blocks double clicks.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "")); //disable btnSearch
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "")); //disable btnExport
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "")); //disable btnText
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "")); //disable btnReset
        
       connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
       strLoginId = (string)Session["LoginId"];
       
       // Paging setup runs only on the first request; on postbacks the grid keeps these settings.
       if (!this.Page.IsPostBack)
        {
           navigatorSetting(false);

            // Convert.ToInt32 turns a missing session value into 0, which falls through to the
            // branch that turns paging off.
            int lRowCount = Convert.ToInt32(Session["RowCount"]);
            if (lRowCount > 0)
            {
                grdCustomerSubSegment.AllowPaging = true;
                grdCustomerSubSegment.PageSize = lRowCount;
            }
            else
            {
                grdCustomerSubSegment.AllowPaging = false;
            }
        }
        // The role file is named from the login ID, so a session without "LoginId" points at a
        // file named just "RoleAccess.XML". This load runs on every request, postbacks included.
        XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With a null resolver, external references in the XML are not fetched while loading.
            reader.XmlResolver = null;
            XmlDocument xmlRoleDoc = new XmlDocument();
            xmlRoleDoc.Load(reader);
            reader.Close();
            XmlNode NodeObj = xmlRoleDoc.DocumentElement;
            AddWithChildren(NodeObj, 1);

            // Only exact text matches switch an export button on; nothing here switches one off,
            // so with no match the button keeps the state it had before.
            foreach (ListItem item in lbNodes.Items)
            {
                switch (item.ToString())
                {
                    case "CustomerSubSegment - ExportToExcel": Export.Enabled = true;
                        continue;
                    case "CustomerSubSegment - ExportToText": Text.Enabled = true;
                        continue;
                }
            }
    }
    /// <summary>
    /// Walks the XML depth first and adds the Value of each node that has one to lbNodes. Elements
    /// have a null Value, so for &lt;Root&gt;&lt;Item&gt;CustomerSubSegment -
    /// ExportToExcel&lt;/Item&gt;&lt;/Root&gt; only the inner text node is added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strNodeValue = xnod.Value;
        switch (strNodeValue)
        {
            case null: break;
            default: strNodeValue = strNodeValue.ToString();
                lbNodes.Items.Add(strNodeValue);
                break;
        }
        //Make sure it's an element before processing its children
        if (xnod.NodeType == XmlNodeType.Element)
        {
            //Process the body nodes...
            if (xnod.HasChildNodes)
            {

                //Get the children in a loop
                for (XmlNode xnodWorking = xnod.FirstChild;
                xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    //Write out the children
                    AddWithChildren(xnodWorking, intLevel + 1);
                }

               

            }
        }//End If

    }//End Function AddWithChildren
        

    #region Web Form Designer generated code
    /// <summary>
    /// Handlers must be attached before base.OnInit raises Init so that Load and the control events
    /// reach this page.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }
   
    private void InitializeComponent()
    { 
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
        this.btnSelectedRecord.Click += new EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new EventHandler(this.Export_Click);
        this.Text.Click += new EventHandler(this.Text_Click);
        this.grdCustomerSubSegment.ItemCommand += new DataGridCommandEventHandler(this.grdCustomerSubSegment_ItemCommand);
        this.dgLeftNav.Command += new CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    /// <summary>
    /// Runs a fresh search from the two text boxes and always starts the grid at page 0, keeping
    /// Session["CustClassPgIndex"] in step so later selected-record logic starts from the first
    /// page.
    /// </summary>
    private void btnSearch_Click(object sender, System.EventArgs e)
     {
        //Removing the criteria from the Session.When Search button is pressed then
        //only the Criteria has to get loaded in the Session
        Session.Remove("CustomerSubSegmentCriteria");
        Name = txtName.Text;
        Alias = txtAlias.Text;

        Group = "CUSTOMERSUBSEGMENT";
        //Filling the DataSet with data
        grdCustomerSubSegment.DataSource = customerSubSegment.Search(connectionString, Name, Alias, Group);
        //Assigning the Current page index to zero which will display the first page
        grdCustomerSubSegment.CurrentPageIndex = 0;
        Session["CustClassPgIndex"] = 0;
        //Loading the filtered records into the Customer DataGrid.
        grdCustomerSubSegment.DataBind();
        // Passes the session key under which the criteria are kept; Export_Click later reads
        // Session["CustomerSubSegmentCriteria"] for the Excel heading.
        objGen.GetFilterString(Name, Alias, "CustomerSubSegmentCriteria");
        //Getting filter string formatted.
        //Loading the Selected record button
        btnSelectedRecord.Visible = true;

        // Navigators and export buttons appear only when the bound page has at least one row.
        if (grdCustomerSubSegment.Items.Count != 0)
        {
            //Calling the Enable Record Navigators function to add the icons on the 3 panels
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        //Storing the Filtered data set into the Session for the NAV_CURRENT postback event
        Session["ds"] = customerSubSegment.Search(connectionString, Name, Alias, Group);
    }

        //Function for handling the the postback event for the Edit button.
       private void grdCustomerSubSegment_ItemCommand(object source, DataGridCommandEventArgs e)
        {
           // Every grid command is treated as an edit request, and its CommandArgument is passed
           // as the record ID.
           string url = "AddNew.aspx?Group=CUSTOMERSUBSEGMENT&ID=" + e.CommandArgument;
           string s = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + url + "';mywin.focus();</script>";
           // Written straight into the response ahead of the page markup, so the popup opens when
           // the browser parses the response.
           Response.Write(s);
        }
    private void txtName_TextChanged(object sender, System.EventArgs e)
    {
    }
    /// <summary>
    /// Shows the requested page from Session["ds"] and records the paging state that
    /// btnSelectedRecord_Click relies on. The ErrorPosition values trace how far the handler got
    /// before any exception.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerSubSegment, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            // The unboxing cast requires the navigator to send a boxed int; any other type throws
            // and is only logged.
            grdCustomerSubSegment.CurrentPageIndex = (int)e.CommandArgument;
            grdCustomerSubSegment.DataSource = Session["ds"];
            grdCustomerSubSegment.DataBind();

            Session["ErrorPosition"] = "After DataBinding";

            Session["CustClassPgIndex"] = grdCustomerSubSegment.CurrentPageIndex;
            Session["CustClassPgCount"] = grdCustomerSubSegment.PageCount;
            // Stores how many items the current page shows, not the total row count.
            Session["OldDataSet"] = grdCustomerSubSegment.Items.Count;

            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Page count times current page items; for 3 pages with a last page holding 1 item
            // this stores 3, which btnSelectedRecord_Click compares with the new row count.
            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed, so the page still renders with whatever the
            // grid held.
            exp.WriteToLog("CustomerSubSegment, dgLeftNav_Command Function", ex.ToString());
        }
    } //End pagecommand event for Left Navigator
    /// <summary>
    /// Same steps as dgLeftNav_Command, for the center navigator.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerSubSegment, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdCustomerSubSegment.CurrentPageIndex = (int)e.CommandArgument;
            grdCustomerSubSegment.DataSource = Session["ds"];
            grdCustomerSubSegment.DataBind();

            Session["ErrorPosition"] = "After DataBinding";

            Session["CustClassPgIndex"] = grdCustomerSubSegment.CurrentPageIndex;
            Session["CustClassPgCount"] = grdCustomerSubSegment.PageCount;
            Session["OldDataSet"] = grdCustomerSubSegment.Items.Count;

            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerSubSegment, dgCenterNav_Command Function", ex.ToString());
        }
    }//End pagecommand event for center Navigator
    /// <summary>
    /// Same steps as dgLeftNav_Command, for the right navigator.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerSubSegment, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdCustomerSubSegment.CurrentPageIndex = (int)e.CommandArgument;
            grdCustomerSubSegment.DataSource = Session["ds"];
            grdCustomerSubSegment.DataBind();

            Session["ErrorPosition"] = "After DataBinding";

            Session["CustClassPgIndex"] = grdCustomerSubSegment.CurrentPageIndex;
            Session["CustClassPgCount"] = grdCustomerSubSegment.PageCount;
            Session["OldDataSet"] = grdCustomerSubSegment.Items.Count;

            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerSubSegment, dgRightNav_Command Function", ex.ToString());
        }
    }//End pagecommand event for Right Navigator
    /// <summary>
    /// Shows or hides all three navigators and both export buttons together; visibility is separate
    /// from the Enabled state set from the role file.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;

        //Display or hide the Export and text button in the display Panel
        Export.Visible = bVal;
       Text.Visible = bVal;
    }
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        // Binding a null source empties the grid; session state such as Session["ds"] is left as
        // it was.
        grdCustomerSubSegment.DataSource = null;
        grdCustomerSubSegment.DataBind();
        navigatorSetting(false);

        //Hiding the Selected record button
        btnSelectedRecord.Visible = false;
    }

    private void Export_Click(object sender, System.EventArgs e)
        {
        string str = "";
        string FileName = string.Empty;
        string PhysicalPath = string.Empty;

        // The name combines the session user name with a timestamp of year, abbreviated month
        // name, day, 12-hour hour, minutes and seconds. Two exports in the same second therefore
        // share one name, and the existing file is deleted first.
        FileName = (string)Session["UserName"] + "_CustomerSubSegmentMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // MapPath resolves the name relative to this page's folder, so the file is written where
        // the browser can open it by the same relative name.
        PhysicalPath = Server.MapPath(FileName);

       //checking file existance
        if(File.Exists(PhysicalPath))
            {//if file exists,then delete. 
            File.Delete(PhysicalPath);
            }
       //Creating a StringWriter object,that writes to a String Buffer.
        StringWriter stringWrite = new StringWriter();
        //Creating an HtmlWriter object to write the contents from the StringWriter to HTML	
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        //Calling the Export_Master_Excel function in the Export class and assigning the return value 
        // to the Html variable.
        str = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],
                                      objGen.getPageHeading(Path.GetFileName(Request.Path), 1),
                                      (string)Session["CustomerSubSegmentCriteria"],
                                      "",
                                      "",
                                      (DataSet)Session["ds"], true, true);

        //Create the file.
        StreamWriter w = File.AppendText(PhysicalPath);
        //here the contents of the file is written through the StreamWriter object
        w.WriteLine(str);      
        //close the file after writing.     
        w.Close();

        //Checking the client whether the system have Excel Program    
        bool Excel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (Excel == true)
        {
            objGen.SaveAsExcel(PhysicalPath);
        }
        string Script;
        Script = "<script language=JavaScript>window.open('" + FileName + "','CustomerSubSegmentMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The startup script is registered only once per request under the "clientScript" key.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
        }
    }//End Export_Click

    /// <summary>
    /// Streams the stored DataSet as a text attachment in place of the page output.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFileName = "CustomerSubSegment.txt";
        string Title = "Customer Class";

        //Send format to response so response contain type of file.
        string strFormat = "text";

        Export ExportObj = new Export();

        //Clear the response
        Response.Clear();

        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        //Create the header.
        Response.ContentType = "application/vnd." + strFormat;
        string str = "";

        str = ExportObj.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], Title,
        "",
        "",
        "",
        (DataSet)Session["ds"],
        true,
        true);

        //Writing the file with the string content		
        Response.Write(str);
        // Response.End stops page processing here, so the download is the whole response.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");

    }//End Text_Click

    /// <summary>
    /// Searches again and chooses a grid page from the paging state left in session by the search
    /// and navigator handlers. If the navigators were never used, the stored page count is 0 and
    /// the upper bound is -1.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerSubSegment Class, BtnSelectedRecord_Click";

            Name = txtName.Text;
            Alias = txtAlias.Text;

            Group = "CUSTOMERSUBSEGMENT";
            Session["ErrorPosition"] = "Before Creating DataSet Object";

            DataSet ds = customerSubSegment.Search(connectionString, Name, Alias, Group);

            Session["ErrorPosition"] = "After Creating DataSet Object";

            // The grid binds only the "subgroupmaster" table, but Session["ds"] later keeps the
            // whole DataSet.
            grdCustomerSubSegment.DataSource = ds.Tables["subgroupmaster"];

            Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";

            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
            int ScreenRecordsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
            int LiveCustClassPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            int LiveCustClassPageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            int LuserPgUpperBound = LiveCustClassPageCount - 1;
            // mm is the row count left over after filling whole pages; a zero page size gives 0
            // instead of a division by zero.
            int mm;

            if (RowCount == 0)
            {
                mm = 0;
            }
            else
            {
                mm = ScreenRecordsSELECT % RowCount;
            }

            int Pages = Convert.ToInt32(Session["Pages"]);

            // Results that fit in less than one page always show page 0; with a page size of 0
            // this test is never true.
            if (ScreenRecordsSELECT < RowCount)
            {
                grdCustomerSubSegment.CurrentPageIndex = 0;
                //Populating the grid
                grdCustomerSubSegment.DataBind();
            }
            else if (LiveCustClassPageIndex < LuserPgUpperBound)
            {
                grdCustomerSubSegment.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdCustomerSubSegment.DataBind();
            }
            else if (mm == 0)
            {
                int nn;
                nn = LiveCustClassPageIndex - 1;
                // Already on page 0, so there is no earlier page to step back to.
                if (nn < 0)
                {
                    grdCustomerSubSegment.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                    grdCustomerSubSegment.DataBind();
                }
                else if (ScreenRecordsSELECT == Pages)
                {
                    grdCustomerSubSegment.CurrentPageIndex = LiveCustClassPageIndex;
                    grdCustomerSubSegment.DataBind();
                    Session["CustClassPgIndex"] = grdCustomerSubSegment.CurrentPageIndex;
                }
                else
                {
                    grdCustomerSubSegment.CurrentPageIndex = LiveCustClassPageIndex - 1;
                    grdCustomerSubSegment.DataBind();
                    Session["CustClassPgIndex"] = grdCustomerSubSegment.CurrentPageIndex;
                }
            }
            else
            {
                // With a partial last page the stored index is still valid.
                grdCustomerSubSegment.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                grdCustomerSubSegment.DataBind();
            }

            if (grdCustomerSubSegment.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            //Resetting the Session to the filtered DataSet
            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // Replaces the stored DataSet so later navigation and exports use the refreshed
            // result.
            Session["ds"] = customerSubSegment.Search(connectionString, Name, Alias, Group);
            Session["ErrorLocation"] = "After Setting DataSet To Session";
        }

        catch (Exception ex)
        {
            exp.WriteToLog("CustomerSubSegment Class, BtnSelectedRecord_Click", ex.ToString());
        }
    }//End  Form button Function
}
