/*
 * Lists CONTROLMASTER entries with an optional name filter, shows them in a paged grid and opens a
 * detail popup for a chosen row. On every request, Page_Load reads the login and area IDs from
 * Session, loads a per-login role-access XML file into lbNodes through AddWithChildren, and marks
 * the response as not cacheable. btnGo_Click keeps the result DataSet in Session["ds"], the pager
 * handlers rebind from it, and btnReset_Click clears the grid.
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
using System.Xml.Linq;
using Smile.net;
using System.Xml;
using Microsoft.VisualBasic;
using System.Data.Odbc;

public partial class TileMaster : System.Web.UI.Page
{
    private OdbcConnection conn;
    private OdbcCommand cmd;

    private GenClass objGen = new GenClass();

  Export objEx = new Export();


    private string strImageName = string.Empty;
    private string constr = string.Empty;
    private string strQuery = string.Empty;
    string mv_Id;
    private int Oldds;
    private int PageCount;
    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();
    private String Criteria = "";
    private String strLoginId;

    String strAreaId;


    protected void Page_Load(object sender, System.EventArgs e)
    {


        // Each button disables itself on click and then posts back through the generated
        // reference. A disabled button does not post its own value, so the explicit postback call
        // is what still raises its Click event while blocking double clicks.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());

        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        // Read on every request, postbacks included; the login ID forms the role-access file name
        // below.
        strLoginId = (String)Session["LoginId"];
        strAreaId = (String)Session["UserAreaID"];

        if (!Page.IsPostBack)
        {

            navigatorSetting(false);

            // Number of Records Displayed per Page

            int RowPerPage = Convert.ToInt32(Session["RowCount"]);
            // Zero, negative or missing Session["RowCount"] turns paging off; otherwise it is the
            // rows per page.
            if (RowPerPage > 0)
            {
                dgControls.AllowPaging = true;
                dgControls.PageSize = RowPerPage;
            }
            else
            {
                dgControls.AllowPaging = false;
            }

        }


        // Reads treeimgs\<LoginId>RoleAccess.XML under the application, and doc.Load throws if it
        // is missing. Whitespace nodes are skipped so they do not become list items, and a null
        // resolver stops external resources from being fetched.
        System.Xml.XmlTextReader xmlr = new System.Xml.XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xmlr.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
        xmlr.XmlResolver = null;

        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();


        doc.Load(xmlr);

        xmlr.Close();

        System.Xml.XmlNode nod = doc.DocumentElement;
        AddWithChildren(nod, 1);

        foreach (ListItem LI in lbNodes.Items)
        {

            string strNode = LI.ToString();

            switch (strNode)
            {
                case "User - ExportToExcel":
                    break;

                case "User - ExportToText":
                    break;

            }


        }


        // Buffered output, an expiry in the past and no-cache make the browser request the page
        // again instead of showing a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";



    }

    /// <summary>
    /// Depth-first walk: a node whose Value is not null, such as a text node, adds that value to
    /// lbNodes. Element nodes have a null Value, so only their children are visited. For
    /// &lt;a&gt;&lt;b&gt;User - ExportToExcel&lt;/b&gt;&lt;/a&gt; this adds the single item "User -
    /// ExportToExcel".
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {


        System.Xml.XmlNode node;

        string strLvl = new string(' ', 2 * intLevel);


        string strVal = xnod.Value;
        if (strVal != null)
        {
            lbNodes.Items.Add(strVal);
        }

        // Only element nodes are descended into. Attributes are not child nodes, so their values
        // never reach the list.
        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {

            System.Xml.XmlNamedNodeMap attrs = xnod.Attributes;

            foreach (System.Xml.XmlAttribute attr in attrs)
            {

                System.Xml.XmlAttribute Attribute = attr;
            }


            if (xnod.HasChildNodes)
            {

                for (node = xnod.FirstChild; node != null; node = node.NextSibling)
                {
                    AddWithChildren(node, intLevel + 1);
                }
            }
        }


    }

    protected override void OnInit(EventArgs e)
    {

        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Wires the Go and Reset buttons, the grid's item command, the three pager controls and Load.
    /// </summary>
    private void InitializeComponent()
    {
        btnGo.Click += new System.EventHandler(btnGo_Click);
        btnReset.Click += new System.EventHandler(btnReset_Click);
        this.dgControls.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgUser_ItemCommand);
        dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);


    }

    private void txtLicenceNo_TextChanged(object sender, System.EventArgs e)
    {

    }
    private void btnGo_Click(object sender, System.EventArgs e)
    {
      Session.Remove("UserMasterCriteria");


      String strQuery = "";

      Criteria = "";

      
      // Leaves out rows with main_menu_id 0 and rows under the Id of the top-level
      // AdvancedOptions.aspx entry with MenuId '00.00'. Under standard SQL null rules, if that
      // subquery finds no row, its NULL makes NOT IN return no rows at all.
      strQuery = "select cast(id as int) as Id, Name, MenuDescription,Alias from CONTROLMASTER where main_menu_id not in  (0,(select Id from CONTROLMASTER where Url = 'AdvancedOptions.aspx' and MenuId = '00.00' and Main_Menu_Id = 0))";

      OdbcCommand cmdSearch = new OdbcCommand();

      // The name is matched as a substring: "Tile" is sent as "%Tile%".
      if (txtName.Text != "")
      {
          strQuery = strQuery + " and CONTROLMASTER.Name Like ?";
          cmdSearch.Parameters.AddWithValue("Name", "%" + txtName.Text + "%");
      }

      strQuery = strQuery + " order by Name";

      // Going back to page 0 before binding keeps an old index from pointing past the end of the
      // new result.
      dgControls.CurrentPageIndex = 0;

      cmdSearch.CommandText = strQuery;
      cmdSearch.Connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
      DataSet dsSearch = new DataSet();
      OdbcDataAdapter searchAdapter = new OdbcDataAdapter(cmdSearch);
      searchAdapter.Fill(dsSearch);

      dgControls.DataSource = dsSearch;
      dgControls.DataBind();

      btnSelectedRecord.Visible = true;


      // Here the pager shows for any non-empty result, whatever the row count.
      if (dgControls.Items.Count != 0)
      {
          navigatorSetting(true);
      }
      else
      {
          navigatorSetting(false);
      }

      // DataSource still holds the DataSet set above, which BindGrid casts back when paging.
      Session["ds"] = dgControls.DataSource;

      if (Criteria != "")
      {
          Session["TileMasterCriteria"] =Criteria.Substring(0, Criteria.Length - 1);
      }

        
    }
    private void BindGrid()
    {
        dgControls.DataSource = (DataSet)Session["ds"];
        dgControls.DataBind();
    }
    /// <summary>
    /// Sets the page from the boxed int argument and rebinds from Session. Session["Pages"] is page
    /// count times rows on this page: 3 pages with 10 rows gives 30.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgControls.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["TileMasterPgIndex"] = this.dgControls.CurrentPageIndex;
        Session["TileMasterPgCount"] = this.dgControls.PageCount;

        Session["OldDataSet"] = this.dgControls.Items.Count;

        PageCount = Convert.ToInt32(Session["TileMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    /// <summary>
    /// Same steps as dgLeftNav_Command, with its own Session keys.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgControls.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["TileMasterMasterPgIndex"] = this.dgControls.CurrentPageIndex;
        Session["TileMasterPgCount"] = this.dgControls.PageCount;


        Session["OldDataSet"] = this.dgControls.Items.Count;

        PageCount = Convert.ToInt32(Session["TileMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    /// <summary>
    /// Same steps as dgLeftNav_Command, with its own Session keys.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgControls.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["UserMasterPgIndex"] = this.dgControls.CurrentPageIndex;
        Session["UserMasterPgCount"] = this.dgControls.PageCount;

        Session["OldDataSet"] = this.dgControls.Items.Count;

        PageCount = Convert.ToInt32(Session["UserMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// Clears the name, grid, pager and select-record button; Session["ds"] is left as it was.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {

        txtName.Text = "";

        dgControls.DataSource = null;
        dgControls.DataBind();

        navigatorSetting(false);

        btnSelectedRecord.Visible = false;

    }

    private void dgUser_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // The argument is cast to string, so a non-string CommandArgument throws
        // InvalidCastException. The value is passed as the id query value, and the popup reuses
        // the window named 'insert'.
        mv_Id = (String)e.CommandArgument;
        String url = "UserDetails.aspx?id=" + mv_Id;
        String strWinSettings = "<Script language=javascript>mywin=window.open('','insert','status=no,width=900,height=300,left=50,top=220');mywin.location.href='" + url + "';mywin.focus();</script>";
        Response.Write(strWinSettings);
    }
}
