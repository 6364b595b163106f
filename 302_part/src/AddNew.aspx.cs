/*
 * Serves a popup page that adds, edits or deletes one SUBGROUPMASTER row within a group taken from
 * the query string, or from the session when the query has none. The ID query parameter picks the
 * mode: an empty ID means add, and any other value means edit of that row. On every request,
 * Page_Load reads a per-login role XML file into lbNodes and enables the Save and Delete buttons
 * from its entries. The click handlers run after Page_Load and rely on the group, id and
 * connection fields it has just set. They share the edit row's "before" text through Session,
 * write audit entries around each change, and finish by writing script that refreshes the opener
 * window and closes the popup.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class AddNew : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Label lblTitle;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected System.Web.UI.WebControls.Label lblAlias;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected System.Web.UI.WebControls.Button btAdd;
    protected System.Web.UI.WebControls.Button btDelete;
    protected System.Web.UI.WebControls.Button btCancel;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.CheckBox chkIsDefault;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    protected System.Web.UI.WebControls.Label lblErpCode;
    protected System.Web.UI.WebControls.TextBox txtErpCode;

    /// <summary>
    /// Read from appSettings in Page_Load on every request, and read again in btAdd_Click; Delete
    /// receives this field value from btDelete_Click.
    /// </summary>
    private string connectionString;
    private Brands brands = new Brands();
    private GenClass dmGen = new GenClass();
    /// <summary>
    /// Group code such as "BRAND" or "assettype". It is compared case-sensitively in most
    /// permission cases, lowercased for the asset cases, and uppercased before insert and delete.
    /// </summary>
    private string Brand_Group;
    /// <summary>
    /// Raw ID query value. It is compared against "" throughout: equal means add mode, and anything
    /// else means edit mode for that row.
    /// </summary>
    private string Brand_Id;
    private string FormName;
    /// <summary>
    /// Holds the row from GetBrandName. Columns are read by position: 0 name, 1 alias, 2 the
    /// "1"/other flag behind chkIsDefault, 3 ERP code.
    /// </summary>
    private System.Data.Odbc.OdbcDataReader rdr;
    private Export exp = new Export();
    private AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Instance fields are rebuilt on each request, so the before-text reaches the postback
    /// handlers only through the Session copy made in Page_Load.
    /// </summary>
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";
    /// <summary>
    /// Selects which RoleAccess XML file under treeimgs supplies this user's permission entries.
    /// </summary>
    private string strLoginId;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Session "LoginId" is read as a string. Its value becomes part of the role-file name
        // below.
        strLoginId = (string)Session["LoginId"];
        FormName = Request.QueryString["Form"];

        // The query string wins; the session "GroupId" is used only when the Group parameter is
        // null or empty.
        Brand_Group = Request.QueryString["Group"];
        if (string.IsNullOrEmpty(Brand_Group))
        {
            Brand_Group = (string)Session["GroupId"];
        }

        Brand_Id = Request.QueryString["ID"];
        // Page_Load runs before any click handler, so this value is already set when
        // btDelete_Click passes it to Delete.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        // Fields are filled only on the first request; on postback the controls keep what the user
        // typed, and the click handlers read those values.
        if (IsPostBack == false)
        {
            txtName.Focus();
            // Edit mode. If GetBrandName returns no row, the inputs stay empty and no before-text
            // is stored.
            if (Brand_Id != "")
            {
                string AdminProdSetting = "";
                rdr = brands.GetBrandName(connectionString, Brand_Group, Brand_Id);

                if (rdr.Read())
                {
                    txtName.Text = rdr[0].ToString();
                    txtAlias.Text = rdr[1].ToString();
                    AdminProdSetting = rdr[2].ToString();
                    // Only the exact string "1" checks the box; any other stored value, including
                    // empty, leaves it unchecked.
                    if (AdminProdSetting == "1")
                    {
                        chkIsDefault.Checked = true;
                    }
                    else
                    {
                        chkIsDefault.Checked = false;
                    }
                    txtErpCode.Text = rdr[3].ToString();
                    lblTitle.Text = "Edit ";

                    // Captures name and alias as they were before editing. btAdd_Click,
                    // btDelete_Click and btCancel_Click read or remove this Session entry later.
                    valuesBeforeOperation = "Before Changes In SubGroupmaster Record with Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                }
            }
            else
            {
                // Add mode: the Delete button is hidden, because there is no existing row to
                // remove.
                lblTitle.Text = "Add";
                btAdd.Text = "Add";
                btDelete.Visible = false;

            }

        }

        #region [RightsNavigation]

        // The file name is the login id followed by "RoleAccess.XML". With XmlResolver set to
        // null, no external resources are fetched while reading, and WhitespaceHandling.None drops
        // whitespace-only nodes so they never reach the list.
        XmlTextReader objXmlR = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        objXmlR.WhitespaceHandling = WhitespaceHandling.None;
        objXmlR.XmlResolver = null;


        XmlDocument docoXMLR = new XmlDocument();
        docoXMLR.Load(objXmlR);
        objXmlR.Close();


        // AddWithChildren walks the whole document from the root and adds each node value it finds
        // to lbNodes. The switch below then matches those strings.
        XmlNode contacts = docoXMLR.DocumentElement;
        // Display the contents of the child nodes.
        AddWithChildren(contacts, 1);

        // Each entry reads "Entity - Action". Add enables btAdd only when ID is empty, Edit
        // enables it only when ID is set, and Delete enables btDelete for the group in either
        // mode. Example: group "BRAND", ID "7", entries "Brand - Add" and "Brand - Delete": only
        // btDelete is enabled. This loop only ever sets Enabled to true, so a button with no
        // matching entry keeps the state it had before.
        foreach (ListItem items in lbNodes.Items)
        {

            switch (items.ToString())
            {
                #region CustomerGroup

                case "CustomerGroup - Add":
                    if (Brand_Id == "" && Brand_Group == "CUSTOMERGROUP")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "CustomerGroup - Edit":
                    if (Brand_Id != "" && Brand_Group == "CUSTOMERGROUP")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "CustomerGroup - Delete":
                    if (Brand_Group == "CUSTOMERGROUP")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region CustomerClass

                case "CustomerClass - Add":
                    if (Brand_Id == "" && Brand_Group == "CUSTOMERCLASS")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "CustomerClass - Edit":
                    if (Brand_Id != "" && Brand_Group == "CUSTOMERCLASS")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "CustomerClass - Delete":
                    if (Brand_Group == "CUSTOMERCLASS")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region SupplierClass

                case "SupplierClass - Add":
                    if (Brand_Id == "" && Brand_Group == "SUPPLIERCLASS")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "SupplierClass - Edit":
                    if (Brand_Id != "" && Brand_Group == "SUPPLIERCLASS")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "SupplierClass - Delete":
                    if (Brand_Group == "SUPPLIERCLASS")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region SupplierGroup
                case "SupplierGroup - Add":
                    if (Brand_Id == "" && Brand_Group == "SUPPLIERGROUP")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "SupplierGroup - Edit":
                    if (Brand_Id != "" && Brand_Group == "SUPPLIERGROUP")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "SupplierGroup - Delete":
                    if (Brand_Group == "SUPPLIERGROUP")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region SupplierType
                case "SupplierType - Add":
                    if (Brand_Id == "" && Brand_Group == "SUPPLIERTYPE")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "SupplierType - Edit":
                    if (Brand_Id != "" && Brand_Group == "SUPPLIERTYPE")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "SupplierType - Delete":
                    if (Brand_Group == "SUPPLIERTYPE")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region CustomerClass2

                case "CustomerClass2 - Add":
                    if (Brand_Id == "" && Brand_Group == "CUSTOMERCLASS2")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "CustomerClass2 - Edit":
                    if (Brand_Id != "" && Brand_Group == "CUSTOMERCLASS2")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "CustomerClass2 - Delete":
                    if (Brand_Group == "CUSTOMERCLASS2")
                    {
                        btDelete.Enabled = true;

                    }
                    break;

                #endregion

                #region DistributorGroup

                case "DistributorGroup - Add":
                    if (Brand_Id == "" && Brand_Group == "DISTRIBUTORGROUP")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "DistributorGroup - Edit":
                    if (Brand_Id != "" && Brand_Group == "DISTRIBUTORGROUP")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "DistributorGroup - Delete":
                    if (Brand_Group == "DISTRIBUTORGROUP")
                    {
                        btDelete.Enabled = true;

                    }
                    break;

                #endregion
                #region LicenceType

                case "LicenceType - Add":
                    if (Brand_Id == "" && Brand_Group == "LICENCETYPE")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "LicenceType - Edit":
                    if (Brand_Id != "" && Brand_Group == "LICENCETYPE")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "LicenceType - Delete":
                    if (Brand_Group == "LICENCETYPE")
                    {
                        btDelete.Enabled = true;

                    }
                    break;

                #endregion
                #region OutletClass

                case "OutletClass - Add":
                    if (Brand_Id == "" && Brand_Group == "OUTLETCLASS")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "OutletClass - Edit":
                    if (Brand_Id != "" && Brand_Group == "OUTLETCLASS")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "OutletClass - Delete":
                    if (Brand_Group == "OUTLETCLASS")
                    {
                        btDelete.Enabled = true;

                    }
                    break;

                #endregion
                #region OutletType

                case "OutletType - Add":
                    if (Brand_Id == "" && Brand_Group == "OUTLETTYPE")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "OutletType - Edit":
                    if (Brand_Id != "" && Brand_Group == "OUTLETTYPE")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "OutletType - Delete":
                    if (Brand_Group == "OUTLETTYPE")
                    {
                        btDelete.Enabled = true;

                    }
                    break;

                #endregion
                #region CustomerSegment

                case "CustomerSegment - Add":
                    if (Brand_Id == "" && Brand_Group == "CUSTOMERSEGMENT")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "CustomerSegment - Edit":
                    if (Brand_Id != "" && Brand_Group == "CUSTOMERSEGMENT")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "CustomerSegment - Delete":
                    if (Brand_Group == "CUSTOMERSEGMENT")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region CustomerSubSegment

                case "CustomerSubSegment - Add":
                    if (Brand_Id == "" && Brand_Group == "CUSTOMERSUBSEGMENT")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "CustomerSubSegment - Edit":
                    if (Brand_Id != "" && Brand_Group == "CUSTOMERSUBSEGMENT")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "CustomerSubSegment - Delete":
                    if (Brand_Group == "CUSTOMERSUBSEGMENT")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion


                #region Brands

                case "Brand - Add":
                    if (Brand_Id == "" && Brand_Group == "BRAND")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "Brand - Edit":
                    if (Brand_Id != "" && Brand_Group == "BRAND")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "Brand - Delete":
                    if (Brand_Group == "BRAND")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region FLAVOUR

                case "Flavour - Add":
                    if (Brand_Id == "" && Brand_Group == "FLAVOUR")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "Flavour - Edit":
                    if (Brand_Id != "" && Brand_Group == "FLAVOUR")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "Flavour - Delete":
                    if (Brand_Group == "FLAVOUR")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region ITEMSIZE

                // The entry label ("Size") and the group code ("ITEMSIZE") differ here, so both
                // must match exactly for the button to be enabled.
                case "Size - Add":
                    if (Brand_Id == "" && Brand_Group == "ITEMSIZE")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "Size - Edit":
                    if (Brand_Id != "" && Brand_Group == "ITEMSIZE")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "Size - Delete":
                    if (Brand_Group == "ITEMSIZE")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region ITEMTYPE

                case "ItemType - Add":
                    if (Brand_Id == "" && Brand_Group == "ITEMTYPE")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "ItemType - Edit":
                    if (Brand_Id != "" && Brand_Group == "ITEMTYPE")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "ItemType - Delete":
                    if (Brand_Group == "ITEMTYPE")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region ITEMCLASS

                case "ItemClass - Add":
                    if (Brand_Id == "" && Brand_Group == "ITEMCLASS")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "ItemClass - Edit":
                    if (Brand_Id != "" && Brand_Group == "ITEMCLASS")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "ItemClass - Delete":
                    if (Brand_Group == "ITEMCLASS")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region ITEMGROUP

                // The entry text contains a space ("Item Group"), while the group code is
                // "ITEMGROUP".
                case "Item Group - Add":
                    if (Brand_Id == "" && Brand_Group == "ITEMGROUP")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "Item Group - Edit":
                    if (Brand_Id != "" && Brand_Group == "ITEMGROUP")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "Item Group - Delete":
                    if (Brand_Group == "ITEMGROUP")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region OCTROIZONE

                case "OctroiZone - Add":
                    if (Brand_Id == "" && Brand_Group == "OCTROIZONE")
                    {
                        btAdd.Enabled = true;
                    }


                    break;
                case "OctroiZone - Edit":
                    if (Brand_Id != "" && Brand_Group == "OCTROIZONE")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "OctroiZone - Delete":
                    if (Brand_Group == "OCTROIZONE")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region BRANCH

                case "Branch - Add":
                    if (Brand_Id == "" && Brand_Group == "BRANCH")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "Branch - Edit":
                    if (Brand_Id != "" && Brand_Group == "BRANCH")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                // This case matches the entry text exactly as spelled here; only an identical
                // string in the role file enables btDelete for BRANCH.
                case "Branch - Dalete":
                    if (Brand_Group == "BRANCH")
                    {
                        btDelete.Enabled = true;
                    }
                    break;
                #endregion
                #region DIVISION

                case "Division - Add":
                    if (Brand_Id == "" && Brand_Group == "DIVISION")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "Division - Edit":
                    if (Brand_Id != "" && Brand_Group == "DIVISION")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "Division - Delete":
                    if (Brand_Group == "DIVISION")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region ITEMSUBGROUP

                case "ItemSubgroup - Add":
                    if (Brand_Id == "" && Brand_Group == "ITEMSUBGROUP")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "ItemSubgroup - Edit":
                    if (Brand_Id != "" && Brand_Group == "ITEMSUBGROUP")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "ItemSubgroup - Delete":
                    if (Brand_Group == "ITEMSUBGROUP")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region CLAIMTYPE

                case "ClaimType - Add":
                    if (Brand_Id == "" && Brand_Group == "CLAIMTYPE")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "ClaimType - Edit":
                    if (Brand_Id != "" && Brand_Group == "CLAIMTYPE")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "ClaimType - Delete":
                    if (Brand_Group == "CLAIMTYPE")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion
                #region DISTRIBUTORTYPE
                case "DistributorType - Add":
                    if (Brand_Id == "" && Brand_Group == "DISTRIBUTORTYPE")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "DistributorType - Edit":
                    if (Brand_Id != "" && Brand_Group == "DISTRIBUTORTYPE")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "DistributorType - Delete":
                    if (Brand_Group == "DISTRIBUTORTYPE")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                #endregion

                #region Assets

                // AssetType
                case "AssetType - Add":
                    // The asset cases lowercase Brand_Group before comparing, so "AssetType" or
                    // "ASSETTYPE" both match. The sections above compare the uppercase code
                    // exactly.
                    if (Brand_Id == "" && Brand_Group.ToLower() == "assettype")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "AssetType - Edit":
                    if (Brand_Id != "" && Brand_Group.ToLower() == "assettype")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "AssetType - Delete":
                    if (Brand_Group.ToLower() == "assettype")
                    {
                        btDelete.Enabled = true;

                    }
                    break;

                //AssetClassification
                case "AssetClassification - Add":
                    if (Brand_Id == "" && Brand_Group.ToLower() == "assetclassification")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "AssetClassification - Edit":
                    if (Brand_Id != "" && Brand_Group.ToLower() == "assetclassification")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "AssetClassification - Delete":
                    if (Brand_Group.ToLower() == "assetclassification")
                    {
                        btDelete.Enabled = true;

                    }
                    break;

                //AssetManufacturer
                case "AssetManufacturer - Add":
                    if (Brand_Id == "" && Brand_Group.ToLower() == "assetmanufacturer")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "AssetManufacturer - Edit":
                    if (Brand_Id != "" && Brand_Group.ToLower() == "assetmanufacturer")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "AssetManufacturer - Delete":
                    if (Brand_Group.ToLower() == "assetmanufacturer")
                    {
                        btDelete.Enabled = true;

                    }
                    break;

                //AssetOwnership
                case "AssetOwnership - Add":
                    if (Brand_Id == "" && Brand_Group.ToLower() == "assetownership")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "AssetOwnership - Edit":
                    if (Brand_Id != "" && Brand_Group.ToLower() == "assetownership")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "AssetOwnership - Delete":
                    if (Brand_Group.ToLower() == "assetownership")
                    {
                        btDelete.Enabled = true;

                    }
                    break;

                //AssetStatus
                case "AssetStatus - Add":
                    if (Brand_Id == "" && Brand_Group.ToLower() == "assetstatus")
                    {
                        btAdd.Enabled = true;
                    }

                    break;
                case "AssetStatus - Edit":
                    if (Brand_Id != "" && Brand_Group.ToLower() == "assetstatus")
                    {
                        btAdd.Enabled = true;
                    }
                    break;
                case "AssetStatus - Delete":
                    if (Brand_Group.ToLower() == "assetstatus")
                    {
                        btDelete.Enabled = true;

                    }
                    break;
                    #endregion

            }
        }

        #endregion

        //Chache control

        Response.Buffer = true;
        // An expiry one day in the past plus no-cache tells the browser to request the page again
        // rather than reuse a stored copy.
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }


    /// <summary>
    /// Depth-first, pre-order walk. A node's Value is added only when it is non-null, which holds
    /// for text, CDATA and comment nodes but not for elements, so &lt;R&gt;&lt;P&gt;Brand -
    /// Add&lt;/P&gt;&lt;/R&gt; yields the single entry "Brand - Add". Recursion follows child nodes
    /// only for elements, in document order.
    /// </summary>
    private void AddWithChildren(XmlNode node, int intLevel)
    {
        string sNodevalue, SNodeName;
        XmlNode nodec;
        SNodeName = node.Value;
        if (SNodeName != null)
        {
            sNodevalue = SNodeName;
            lbNodes.Items.Add(sNodevalue);
        }
        if (node.NodeType == XmlNodeType.Element)
        {
            if (node.HasChildNodes)
            {
                // Siblings are visited left to right, so list order follows document order.
                for (nodec = node.FirstChild; nodec != null; nodec = nodec.NextSibling)
                {
                    AddWithChildren(nodec, intLevel + 1);
                }
            }

        }


    }



    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent attaches the button handlers and Page_Load to Load before base.OnInit
    /// runs, so they are in place for the rest of the page lifecycle.
    /// </summary>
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
        this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Validates that name and alias are present, rejects an alias or ERP code already used in the
    /// same group, then edits or inserts the row with audit entries before and after. On success it
    /// writes script that refreshes the opener and closes the popup. Any exception is logged and
    /// the popup stays open.
    /// </summary>
    private void btAdd_Click(object sender, System.EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Called on every save, but the id it returns is used only by the add branch, both for the
        // insert and in the after-text.
        string strId = brands.GetBrandId(connectionString);
        string strName = txtName.Text;
        string strAlias = txtAlias.Text;

        string SQLS = "";
        string ErrString = "";


        try
        {
            // Both fields must be non-empty. If either is empty, ErrString stays "" and no close
            // script is written, so the popup stays open.
            if ((strName != "") & (strAlias != ""))
            {
                if (Brand_Id == "")
                {
                    // Duplicate-alias check within the group. In edit mode the row's own id is
                    // excluded, so re-saving an unchanged alias is not a conflict.
                    SQLS = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID='" + EscapeSql(Brand_Group) + "' AND ALIAS ='" + EscapeSql(txtAlias.Text.Trim()) + "'";
                }
                else
                    SQLS = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID='" + EscapeSql(Brand_Group) + "' AND ALIAS ='" + EscapeSql(txtAlias.Text.Trim()) + "' and id <> '" + EscapeSql(Brand_Id) + "'";
                System.Data.Odbc.OdbcDataReader dr = dmGen.SearchRecord(connectionString, SQLS);

                if (Brand_Id != "")
                {
                    // Duplicate-ERPCode check within the group, excluding the edited row itself.
                    SQLS = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = '" + EscapeSql(Brand_Group) + "' and ERPCode='" + EscapeSql(txtErpCode.Text.Trim()) + "' and id <> '" + EscapeSql(Brand_Id.Trim()) + "' ";
                }
                else
                {
                    // In add mode, rows with an empty ERPCode are excluded, so leaving the code
                    // blank never matches an existing blank code.
                    SQLS = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = '" + EscapeSql(Brand_Group) + "' and ERPCode='" + EscapeSql(txtErpCode.Text.Trim()) + "' and ERPCode<>''";
                }
                System.Data.Odbc.OdbcDataReader dr1 = dmGen.SearchRecord(connectionString, SQLS);

                // The alias conflict is checked first and replaces the message. The ERP conflict
                // is reported only when the alias is free, and its text is appended to lblErrorMsg
                // rather than replacing it.
                if (dr.HasRows == true)
                {
                    ErrString = "Yes";
                    lblErrorMsg.Text =  "Alias Already Exist";
                }
                else if (dr1 != null && dr1.HasRows == true)
                {
                    ErrString = "Yes";
                    lblErrorMsg.Text += " ERPCode Already Exist";
                }
                else
                {

                    // The checkbox is stored as the character '1' or '0', matching the "1" test
                    // used when the row is loaded.
                    char AdminProd;
                    if (chkIsDefault.Checked == true)
                    {
                        AdminProd = '1';
                    }
                    else
                    {
                        AdminProd = '0';
                    }
                    // Edit branch: log the Session before-text, apply the edit, then log the
                    // after-text built from the current inputs.
                    if (Brand_Id != "")
                    {
                        #region AuditLog
                        //AuditLOG
                        //logging for auditlog
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        WriteToSelsalixAuditLog("Logging in for " + Brand_Group + " Edit");

                        #endregion


                        // The Session value is unboxed directly. If it is absent, the cast throws
                        // and the outer catch logs the error before any edit happens.
                        bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];
                        brands.Edit(connectionString, Brand_Group, Brand_Id, txtName.Text, txtAlias.Text, AdminProd, flagIsDiffImport, txtErpCode.Text.Trim());


                        #region AuditLog
                        //logging for auditlog
                        valuesAfterOperation = "After Updated Record From SubGroupmaster With Group=" + Brand_Group + ",Id=" + Brand_Id + ",Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        WriteToSelsalixAuditLog("Logging out for " + Brand_Group + " Edit");

                        #endregion


                    }
                    else
                    {
                        #region AuditLog

                        //AuditLOG
                        //logging for auditlog
                        WriteToSelsalixAuditLog("Logging in for " + Brand_Group + " Add");
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        #endregion


                        // The group is uppercased on insert; Delete also receives an uppercased
                        // group, so both use the same form of the code.
                        brands.Add(connectionString, strId, Brand_Group.ToUpper().ToString(), strName, strAlias, AdminProd, txtErpCode.Text.Trim());


                        #region AuditLog

                        //logging for auditlog
                        valuesAfterOperation = "After Inserted Record From SubGroupmaster With BrandId=" + strId + ",Group=" + Brand_Group + ",BrandName=" + strName + ",BrandAlias=" + strAlias;
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        WriteToSelsalixAuditLog("Logging out for " + Brand_Group + " Add");
                        #endregion
                    }
                    // Set only after a successful add or edit; the close script below depends on
                    // it.
                    ErrString = "No";
                }
            }
            // Set whenever no exception occurred, including when validation failed.
            Session["Return"] = true;
                    if (ErrString == "No")
                    {
                        // Detail-page openers are refreshed by clicking their btnFormName button.
                        // Other openers get their form re-posted (Form1, or aspnetForm when Form1
                        // is absent), and btnSelectedRecord is clicked if present, before the
                        // popup closes.
                        if (FormName == "CustomerDetails" || FormName == "ItemDetails")
                        {
                            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnFormName').click();self.window.close();} </script>");
                        }
                        else
                        {
                                string strScript = "<SCRIPT language=javascript>var openerForm = opener.document.forms.Form1; if(openerForm==null) {openerForm = opener.document.forms.aspnetForm;}openerForm.method = 'post';openerForm.submit(); var Button=opener.document.getElementById('btnSelectedRecord'); if(Button!=null) { Button.click(); }self.close();</SCRIPT>";
                                Response.Write(strScript);
                            Response.Write("<script language='javascript'> {self.window.close();} </script>");
                        }

                    }
        }
        catch (Exception errMessage)
        {
            // The exception is swallowed after logging. The user sees no message, and the popup
            // remains open because no close script was written.
            exp.WriteToLog("AddNew.ASPX.CS, btnAdd function", errMessage.ToString());
            WriteToSelsalixAuditLog("Logging out for " + Brand_Group + " Add/Edit with Exception");

        }
    }
    /// <summary>
    /// Closes the popup and drops the stored before-text so a later operation in this session does
    /// not log it.
    /// </summary>
    private void btCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Logs the before-text, calls Delete, logs the after-text, then removes the Session entry. The
    /// after-entry is written even when Delete declined because the row is in use, since Delete
    /// reports that only through an alert script.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e)
    {
        try
        {
            //logging for auditlog
            WriteToSelsalixAuditLog("Logging in for " + Brand_Group + " Delete");
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // The group is uppercased here because Delete compares it against uppercase codes with
            // Equals.
            Delete(connectionString, Brand_Group.ToUpper().ToString(), Brand_Id);


            valuesAfterOperation = "After Deleted Record From SubGroupMaster With Group=" + Brand_Group + ",Id=" + Brand_Id;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            WriteToSelsalixAuditLog("Logging out for " + Brand_Group + " Delete");

            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception errMessage)
        {
            // Catches what Delete does not: Delete handles only OdbcException itself, so other
            // errors surface here.
            exp.WriteToLog("AddNew.ASPX.CS, btnDelete function", errMessage.ToString());
            WriteToSelsalixAuditLog("Logging out for " + Brand_Group + " Delete with Exception");
        }

    }

    //User defined Functions
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        // Writes one row to this month's audit table, running prCreateMonthWiseTables first when
        // no table for the month exists. Every error is logged and swallowed, so a failed audit
        // write never stops the calling operation.
        string SQL = string.Empty;
        try
        {
            string MonthYear;
            string ExistOrNot;
            // Builds a year-month key on the database server: four-digit year followed by a
            // two-digit month. Example: month 3 becomes '0'+'3' = "03", and LEFT keeps two
            // characters; month 11 already has length 2 and is used as is. The result is a key
            // like "YYYY03".
            MonthYear = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // Returns the count as a string; "0" means no table with this month's suffix exists
            // yet.
            ExistOrNot = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + MonthYear + "'");
            if (ExistOrNot == "0")
            {
                SQL = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], SQL);
            }
            // MasterId comes straight from the ID query parameter, ControlName is the page's file
            // name, and the three value columns are left empty. User, id, page, description and IP
            // values pass through EscapeSql.
            SQL = "insert into SelsalixAuditLog_" + MonthYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(Request.QueryString["ID"]) + "',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','','','','" + EscapeSql((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], SQL);
        }
        catch (Exception err)
        {
            exp.WriteToLog("AddNew.ASPX.CS, WriteToSelsalixAuditLog function", err.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example it's
    /// becomes it''s. A null input returns null, which concatenates as an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }


    /// <summary>
    /// Deletes one SUBGROUPMASTER row unless a dependent table still references it. The group picks
    /// which table is checked. If a match is found, an alert script is written and nothing is
    /// deleted. Otherwise the row is deleted, sequence rows are also removed for the listed groups,
    /// and script closes the popup and clicks the opener's btnSelectedRecord. A group matching none
    /// of the lists gets no check and is deleted directly.
    /// </summary>
    public void Delete(string connectionString, string Group, string Id)
    {
        System.Data.Odbc.OdbcConnection objCon = null;
        System.Data.Odbc.OdbcCommand objCommand = null;
        System.Data.Odbc.OdbcDataReader rdrCheck;

        string SQL = "";
        string sql = "";
        try
        {
            // Breadcrumbs in Session record how far the method got. ErrorPosition is updated after
            // the connection opens and after the work finishes.
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Delete Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
            // The delete statement is built first but runs only after the in-use check passes.
            sql = "Delete subgroupmaster where groupid='" + EscapeSql(Group) + "' and id='" + EscapeSql(Id) + "'";

            if (Group.Equals("BRAND") || Group.Equals("FLAVOUR") || Group.Equals("ITEMSIZE") || Group.Equals("ITEMTYPE") || Group.Equals("ITEMGROUP") || Group.Equals("ITEMCLASS") || Group.Equals("ITEMSUBGROUP"))
            {
                SQL = "select * from ItemDetails where SubGroupId='" + EscapeSql(Id) + "'";
            }
            if (Group.Equals("ASSETTYPE") || Group.Equals("ASSETMANUFACTURER") || Group.Equals("ASSETOWNERSHIP") || Group.Equals("ASSETSTATUS"))
            {
                // The group name itself becomes the column name. It is not escaped, but this
                // branch is reached only when Group equals one of the four listed names.
                SQL = "select * from assetmaster where " + Group + " ='" + EscapeSql(Id) + "'";
            }
            if (Group.Equals("ASSETCLASSIFICATION"))
            {
                SQL = "select * from assetdetails where ClassificationID='" + EscapeSql(Id) + "'";
            }
            if (Group.Equals("LICENCETYPE") || Group.Equals("OCTROIZONE") || Group.Equals("CUSTOMERGROUP") || Group.Equals("SUPPLIERRGROUP") || Group.Equals("SUPPLIERCLASS") || Group.Equals("CUSTOMERCLASS") || Group.Equals("BRANCH") || Group.Equals("CUSTOMERCLASS2") || Group.Equals("CUSTOMERSEGMENT") || Group.Equals("CUSTOMERSUBSEGMENT"))
            {
                SQL = "select * from CustomerDetails where SubGroupId='" + EscapeSql(Id) + "'";
            }
            if (Group.Equals("DIVISION"))
            {
                SQL = "select * from branchdivisionitem where divisionid='" + EscapeSql(Id) + "'";
            }
            if (Group.Equals("DISTRIBUTORGROUP") || Group.Equals("DISTRIBUTORTYPE"))
            {
                // Distributor checks match both the group and the sub-group id.
                SQL = "select * from distributordetails where groupid='" + EscapeSql(Group) + "' and subgroupid='" + EscapeSql(Id) + "'";
            }


            objCon = new System.Data.Odbc.OdbcConnection(connectionString);
            objCon.Open();

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            bool IsInUse = false;
            // The alert below drops the label's last two characters, so this label must be at
            // least two characters long.
            string myStr = dmGen.getLabelName(Group);
            if (!String.IsNullOrEmpty(SQL))
            {
                objCommand = new System.Data.Odbc.OdbcCommand(SQL, objCon);
                rdrCheck = objCommand.ExecuteReader();
                // A single matching row is enough to treat the value as in use.
                if (rdrCheck.Read())
                {
                    System.Web.HttpContext.Current.Response.Write("<script language='javascript'> {alert('" + myStr.Substring(0, myStr.Length - 2) + " In Use,Cant Delete.');} </script>");
                    IsInUse = true;
                }
            }
            if (!IsInUse)
            {
                objCommand = new System.Data.Odbc.OdbcCommand(sql, objCon);
                objCommand.ExecuteNonQuery();

                // The first connection is closed before a fresh one is opened for the sequence
                // delete, so the two statements run on separate connections.
                objCommand.Dispose();
                objCon.Close();
                // Only these group codes also clear SUBGROUPMASTERSEQUENCE rows for the deleted
                // id.
                if (Group == "CUSTOMERCLASS" || Group == "SUPPLIERRCLASS" || Group == "OCTROIZONE")
                {
                    sql= "Delete subgroupmastersequence where subgroupid='" + EscapeSql(Id) + "'";
                    objCon = new System.Data.Odbc.OdbcConnection(connectionString);
                    objCon.Open();
                    objCommand = new System.Data.Odbc.OdbcCommand(sql, objCon);
                    objCommand.ExecuteNonQuery();
                    objCommand.Dispose();
                    objCon.Close();
                }
                

                // Both scripts go into the same response: the close is written first and the
                // opener's refresh click second.
                System.Web.HttpContext.Current.Response.Write("<script language='javascript'> {self.window.close();} </script>");
                
                string strScript = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click(); }</SCRIPT>";
                System.Web.HttpContext.Current.Response.Write(strScript);
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (System.Data.Odbc.OdbcException err)
        {
            exp.WriteToLog("Brands Class, Edit Function", err.ToString());
        }
        finally
        {
            // Disposes the command and closes the connection if it is still open, covering the
            // in-use path and the error path where no explicit close ran.
            objCommand.Dispose();
            if (objCon.State == ConnectionState.Open)
            {
                objCon.Close();
            }
        }

    }
}
