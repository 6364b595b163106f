/*
 * Runs a popup form that adds, edits or deletes one SUBGROUPMASTER row for the group named in the
 * query string, falling back to the session group. Page_Load loads the row on the first request
 * when an ID is given. On every request it then flattens a per-login XML role file into lbNodes
 * and enables btAdd and btDelete by matching entries such as "Brand - Edit" against the group and
 * the ID. btAdd_Click rejects duplicate aliases and ERP codes, then calls the brands helper to add
 * or edit. btDelete_Click calls Delete, which first looks for dependent rows. Both handlers record
 * a before and after audit entry and write script that refreshes the opener window.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class AddNew : System.Web.UI.Page
{
    #region Class-Level Declarations

    /// <summary>
    /// Supplies the row lookup, the new-ID generator and the Add and Edit calls used by this page.
    /// </summary>
    Brands brands=new Brands();
    /// <summary>
    /// General data helper used here for duplicate searches, scalar queries, raw statements and the
    /// label text in delete alerts.
    /// </summary>
    GenClass dmGen=new GenClass();
    /// <summary>
    /// Writes exception text to the error log from each catch block.
    /// </summary>
    Export exp=new Export();
    /// <summary>
    /// Only its AddToAuditLog is used; every save and delete writes one entry before the change and
    /// one after it.
    /// </summary>
    AreaTree areaObj=new AreaTree();



    private string connectionString;
    /// <summary>
    /// Built on the first load of an edit. It reaches the click handlers through
    /// Session["valuesBeforeOperation"], because this page object is created anew for each
    /// postback.
    /// </summary>
    private string valuesBeforeOperation="";
    /// <summary>
    /// Filled just after a successful Add, Edit or Delete and passed straight to the audit log.
    /// </summary>
    private string valuesAfterOperation="";
    /// <summary>
    /// Group code such as "BRAND" or "ITEMSIZE". It selects the table rows, the permission cases
    /// and the usage check in Delete.
    /// </summary>
    private string Group=null;

    /// <summary>
    /// Raw "ID" query value. An empty string means add mode and any other value means edit mode in
    /// the permission checks and in btAdd_Click.
    /// </summary>
    private string Id=null;
    /// <summary>
    /// Caller's form name. After a save it chooses which opener button gets clicked.
    /// </summary>
    private string FormName=null;
    private OdbcDataReader rdr;
    /// <summary>
    /// Names the per-user role XML file under treeimgs.
    /// </summary>
    private string strLoginId;
#endregion

    

    /// <summary>
    /// Reads the query and session inputs again on every request, because postbacks rebuild the
    /// page object and these fields are not kept.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId=(string)Session["LoginId"];
		FormName=Request.QueryString["Form"];
		Group=Request.QueryString["Group"];
		if (string.IsNullOrEmpty(Group))
        {
            Group = (string)Session["GroupId"];
        }
		Id=Request.QueryString["ID"];
		// Stored in a field so that btDelete_Click can pass it to Delete. The Load event runs
		// before postback click events.
		connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
         
		if (!IsPostBack)
		{
			this.txtName.Focus();
			// Edit mode: fills the form from the reader. Column 0 is the name, 1 the alias, 2 the
			// default flag, 3 the ERP code.
			if(Id != "")
			{
					rdr = brands.GetBrandName(connectionString,Group,Id);

				if(rdr.Read())
				{
					this.txtName.Text=rdr[0].ToString();
					this.txtAlias.Text=rdr[1].ToString();
					string IsDefault=rdr[2].ToString();

					// Only the exact text "1" ticks the box. Any other value, including an empty
					// one, leaves it cleared.
					if (IsDefault == "1")
					{
						this.chkIsDefault.Checked=true;
					}
					else
					{
						this.chkIsDefault.Checked=false;
					}
					this.txtErpCode.Text=rdr[3].ToString();
					this.lblTitle.Text = "Edit ";
					// Saved to Session so that a later Save or Delete postback can log this state
					// as its audit "before" value.
					valuesBeforeOperation="Before Changes In SubGroupmaster Record with Name=" + txtName.Text +",Alias="+ txtAlias.Text ;
					Session["valuesBeforeOperation"] =valuesBeforeOperation ;
				}
			}
			else
			{
				// Add mode: a new row cannot be deleted, so the Delete button is hidden.
				this.lblTitle.Text = "Add";
				this.btAdd.Text = "Add";
				btDelete.Visible=false;
			}
			
		}
       

		System.Xml.XmlTextReader XMLReader;

		

		// Runs on every request, postbacks included, so the buttons are re-checked before any
		// click handler reads their Enabled state. Setting XmlResolver to null stops the reader
		// from fetching external resources the file refers to.
		XMLReader = new System.Xml.XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
		XMLReader.XmlResolver = null;

		//this will remove white space.
		XMLReader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
		
		//load XMLDocument
		
		System.Xml.XmlDocument XMLDoc;
		
		XMLDoc = new System.Xml.XmlDocument();
		// No whitespace nodes are created here. Without that setting they would carry non-null
		// values and AddWithChildren would list blank entries.
		XMLDoc.Load(XMLReader);
		
		//close XMLReader
		XMLReader.Close();
		//get Nodes
		System.Xml.XmlNode xNodes;
		xNodes = XMLDoc.DocumentElement;
		
		// The document root enters at level 1 and its descendants are visited depth first.
		AddWithChildren(xNodes, 1);
		// Both buttons start disabled, and the switch below can only enable them. A user with no
		// matching role entry therefore gets a form that cannot save or delete.
		btAdd.Enabled=false;
		btDelete.Enabled=false;
		foreach(ListItem lstItem in lbNodes.Items)
			{
				// Each case needs the exact entry text. "Add" entries enable btAdd only when Id is
				// empty, "Edit" entries enable btAdd only when Id is non-empty, and "Delete"
				// entries check only the group. Example: entry "Brand - Edit" with Group "BRAND"
				// and Id "12" enables btAdd as the save button. "Brand - Add" with the same inputs
				// does nothing.
				switch(lstItem.ToString())
				{
					case "CustomerGroup - Add":
						if((Id=="")&& (Group=="CUSTOMERGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerGroup - Edit":
						if((Id!="")&& (Group=="CUSTOMERGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerGroup - Delete":
						if(Group=="CUSTOMERGROUP")
						{
							btDelete.Enabled=true;
						}
						break;
					case "CustomerClass - Add":
						if((Id=="")&& (Group=="CUSTOMERCLASS"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerClass - Edit":
						if((Id!="")&& (Group=="CUSTOMERCLASS"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerClass - Delete":
						if(Group=="CUSTOMERCLASS")
						{
							btDelete.Enabled=true;
						}
						break;
					case "SupplierClass - Add":
						if((Id=="")&& (Group=="SUPPLIERCLASS"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "SupplierClass - Edit":
						if((Id!="")&& (Group=="SUPPLIERCLASS"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "SupplierClass - Delete":
						if(Group=="SUPPLIERCLASS")
						{
							btDelete.Enabled=true;
						}
						break;
					case "SupplierGroup - Add":
						if((Id=="")&& (Group=="SUPPLIERGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "SupplierGroup - Edit":
						if((Id!="")&& (Group=="SUPPLIERGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "SupplierGroup - Delete":
						if(Group=="SUPPLIERGROUP")
						{
							btDelete.Enabled=true;
						}
						break;
						
					case "SupplierType - Add":
						if((Id=="")&& (Group=="SUPPLIERGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "SupplierType - Edit":
						if((Id!="")&& (Group=="SUPPLIERGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "SupplierType - Delete":
						if(Group=="SUPPLIERGROUP")
						{
							btDelete.Enabled=true;
						}
						break;
						
					case "CustomerClass2 - Add":
						if((Id=="")&& (Group=="CUSTOMERCLASS2"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerClass2 - Edit":
						if((Id!="")&& (Group=="CUSTOMERCLASS2"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerClass2 - Delete":
						if(Group=="CUSTOMERCLASS2")
						{
							btDelete.Enabled=true;
						}
						break;
					case "DistributorGroup - Add":
						if((Id=="")&& (Group=="DISTRIBUTORGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "DistributorGroup - Edit":
						if((Id!="")&& (Group=="DISTRIBUTORGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "DistributorGroup - Delete":
						if(Group=="DISTRIBUTORGROUP")
						{
							btDelete.Enabled=true;
						}
						break;
					case "LicenceType - Add":
						if((Id=="")&& (Group=="LICENCETYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "LicenceType - Edit":
						if((Id!="")&& (Group=="LICENCETYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "LicenceType - Delete":
						if(Group=="LICENCETYPE")
						{
							btDelete.Enabled=true;
						}
						break;
					case "OutletClass - Add":
						if((Id=="")&& (Group=="OUTLETCLASS"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "OutletClass - Edit":
						if((Id!="")&& (Group=="OUTLETCLASS"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "OutletClass - Delete":
						if(Group=="OUTLETCLASS")
						{
							btDelete.Enabled=true;
						}
						break;
					case "OutletType - Add":
						if((Id=="")&& (Group=="OUTLETTYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "OutletType - Edit":
						if((Id!="")&& (Group=="OUTLETTYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "OutletType - Delete":
						if(Group=="OUTLETTYPE")
						{
							btDelete.Enabled=true;
						}
						break;

					case "CustomerSegment - Add":
						if((Id=="")&& (Group=="CUSTOMERSEGMENT"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerSegment - Edit":
						if((Id!="")&& (Group=="CUSTOMERSEGMENT"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerSegment - Delete":
						if(Group=="CUSTOMERSEGMENT")
						{
							btDelete.Enabled=true;
						}
						break;
					case "CustomerSubSegment - Add":
						if((Id=="")&& (Group=="CUSTOMERSUBSEGMENT"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerSubSegment - Edit":
						if((Id!="")&& (Group=="CUSTOMERSUBSEGMENT"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "CustomerSubSegment - Delete":
						if(Group=="CUSTOMERSUBSEGMENT")
						{
							btDelete.Enabled=true;
						}
						break;

					case "Brand - Add":
						if((Id=="")&& (Group=="BRAND"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Brand - Edit":
						if((Id!="")&& (Group=="BRAND"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Brand - Delete":
						if(Group=="BRAND")
						{
							btDelete.Enabled=true;
						}
						break;
					case "Flavour - Add":
						if((Id=="")&& (Group=="FLAVOUR"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Flavour - Edit":
						if((Id!="")&& (Group=="FLAVOUR"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Flavour - Delete":
						if(Group=="FLAVOUR")
						{
							btDelete.Enabled=true;
						}
						break;
					case "Size - Add":
						if((Id=="")&& (Group=="ITEMSIZE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Size - Edit":
						if((Id!="")&& (Group=="ITEMSIZE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Size - Delete":
						if(Group=="ITEMSIZE")
						{
							btDelete.Enabled=true;
						}
						break;
					case "ItemType - Add":
						if((Id=="")&& (Group=="ITEMTYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "ItemType - Edit":
						if((Id!="")&& (Group=="ITEMTYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "ItemType - Delete":
						if(Group=="ITEMTYPE")
						{
							btDelete.Enabled=true;
						}
						break;
					case "ItemClass - Add":
						if((Id=="")&& (Group=="ITEMCLASS"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "ItemClass - Edit":
						if((Id!="")&& (Group=="ITEMCLASS"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "ItemClass - Delete":
						if(Group=="ITEMCLASS")
						{
							btDelete.Enabled=true;
						}
						break;
					case "Item Group - Add":
						if((Id=="")&& (Group=="ITEMGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Item Group - Edit":
						if((Id!="")&& (Group=="ITEMGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Item Group - Delete":
						if(Group=="ITEMGROUP")
						{
							btDelete.Enabled=true;
						}
						break;
					
					case "OctroiZone - Add":
						if((Id=="")&& (Group=="OCTROIZONE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "OctroiZone - Edit":
						if((Id!="")&& (Group=="OCTROIZONE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "OctroiZone - Delete":
						if(Group=="OCTROIZONE")
						{
							btDelete.Enabled=true;
						}
						break;
					case "Branch - Add":
						if((Id=="")&& (Group=="BRANCH"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Branch - Edit":
						if((Id!="")&& (Group=="BRANCH"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Branch - Dalete":
						if(Group=="BRANCH")
						{
							btDelete.Enabled=true;
						}
						break;
					case "Division - Add":
						if((Id=="")&& (Group=="DIVISION"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Division - Edit":
						if((Id!="")&& (Group=="DIVISION"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "Division - Delete":
						if(Group=="DIVISION")
						{
							btDelete.Enabled=true;
						}
						break;
					case "ItemSubgroup - Add":
						if((Id=="")&& (Group=="ITEMSUBGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "ItemSubgroup - Edit":
						if((Id!="")&& (Group=="ITEMSUBGROUP"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "ItemSubgroup - Delete":
						if(Group=="ITEMSUBGROUP")
						{
							btDelete.Enabled=true;
						}
						break;
					case "ClaimType - Add":
						if((Id=="")&& (Group=="CLAIMTYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "ClaimType - Edit":
						if((Id!="")&& (Group=="CLAIMTYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "ClaimType - Delete":
						if(Group=="CLAIMTYPE")
						{
							btDelete.Enabled=true;
						}
						break;
					case "DistributorType - Add":
						if((Id=="")&& (Group=="DISTRIBUTORTYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "DistributorType - Edit":
						if((Id!="")&& (Group=="DISTRIBUTORTYPE"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "DistributorType - Delete":
						if(Group=="DISTRIBUTORTYPE")
						{
							btDelete.Enabled=true;
						}
						break;
					// The asset groups compare a lower-cased Group, so "AssetType" and "ASSETTYPE"
					// both match. The cases above need the exact upper-case code.
					case "AssetType - Add":
						if((Id=="")&& (Group.ToLower()=="assettype"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetType - Edit":
						if((Id!="")&& (Group.ToLower()=="assettype"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetType - Delete":
						if(Group.ToLower()=="assettype")
						{
							btDelete.Enabled=true;
						}
						break;
					case "AssetClassification - Add":
						if((Id=="")&& (Group.ToLower()=="assetclassification"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetClassification - Edit":
						if((Id!="")&& (Group.ToLower()=="assetclassification"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetClassification - Delete":
						if(Group.ToLower()=="assetclassification")
						{
							btDelete.Enabled=true;
						}
						break;
					case "AssetManufacturer - Add":
						if((Id=="")&& (Group.ToLower()=="assetmanufacturer"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetManufacturer - Edit":
						if((Id!="")&& (Group.ToLower()=="assetmanufacturer"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetManufacturer - Delete":
						if(Group.ToLower()=="assetmanufacturer")
						{
							btDelete.Enabled=true;
						}
						break;
					case "AssetOwnership - Add":
						if((Id=="")&& (Group.ToLower()=="assetownership"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetOwnership - Edit":
						if((Id!="")&& (Group.ToLower()=="assetownership"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetOwnership - Delete":
						if(Group.ToLower()=="assetownership")
						{
							btDelete.Enabled=true;
						}
						break;
					case "AssetStatus - Add":
						if((Id=="")&& (Group.ToLower()=="assetstatus"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetStatus - Edit":
						if((Id!="")&& (Group.ToLower()=="assetstatus"))
						{
							btAdd.Enabled=true;
						}
						break;
					case "AssetStatus - Delete":
						if(Group.ToLower()=="assetstatus")
						{
							btDelete.Enabled=true;
						}
						break;
				}
			}
		///////added for browser back button problem
		
		Response.Buffer = true;
		// An expiry date in the past plus no-cache makes the browser request the page again
		// instead of showing a stored copy.
		Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
		Response.Expires = 0;
		Response.CacheControl = "no-cache";
		
		
    }

    /// <summary>
    /// Walks the XML tree recursively and appends the value of every node that has one, in document
    /// order. In an XmlDocument, elements have null values, so the list holds their text contents.
    /// Attributes are never added, because only child nodes are followed.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
	{
		if(xnod.Value != null)
		{
			string strValue=null;

			strValue = xnod.Value;
			this.lbNodes.Items.Add(strValue);
		}

		// Only elements can have children here, so text nodes end the recursion.
		if (xnod.NodeType == System.Xml.XmlNodeType.Element)
		{
			//get Attributes of the node.
			System.Xml.XmlNamedNodeMap XMLAttributes;
			XMLAttributes = xnod.Attributes;
		
			foreach(System.Xml.XmlNode Xatt in XMLAttributes)
			{
			}

			if (xnod.HasChildNodes)
			{
				//add child nodes
				for (System.Xml.XmlNode xnode = xnod.FirstChild; xnode != null; xnode = xnode.NextSibling)
				{
					// Siblings are visited in order from FirstChild through NextSibling, so each
					// element's text appears before the text of later siblings.
					AddWithChildren(xnode, intLevel+1);
				}			
			}
		}
	}
    

    /// <summary>
    /// The handlers, Load included, must be attached before base.OnInit lets the page move on to
    /// its Load stage.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {		
		InitializeComponent();
		base.OnInit(e);
    }
		
	/// <summary>
	///		Required method for Designer support - do not modify
	///		the contents of this method with the code editor.
	/// </summary>
    private void InitializeComponent()
    {    
		this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
		this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
		this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
		this.Load += new System.EventHandler(this.Page_Load);

    }


	/// <summary>
	/// Doubles each single quote so the value can sit inside a '...' SQL literal. For example,
	/// O'Neil becomes O''Neil. Null stays null and concatenates as nothing.
	/// </summary>
	private static string SqlQuote(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}

	#region btAdd Function
	/// <summary>
	/// Saves the form. Both name and alias must be non-empty; otherwise nothing is written and the
	/// window stays open. Otherwise it checks for a duplicate alias, then a duplicate ERP code, and
	/// only with neither does it add or edit, with audit entries on both sides of the change.
	/// </summary>
	private void btAdd_Click(object sender, System.EventArgs e)
	{
		// Page_Load has just recomputed Enabled from the role file for this postback. This return
		// is what actually stops a click the user has no permission for.
		if(!btAdd.Enabled)
		{
			return;
		}
		connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
		
		// Fetched on every save but used only in the add branch.
		string strBrandId=brands.GetBrandId(connectionString);
		string strBrandName=txtName.Text;
		string strBrandAlias=txtAlias.Text;
		string strSQL="";
		string strMsg="";
		try
		{
			if(strBrandName!="" & strBrandAlias!="")
			{
                // Alias must be unique within the group. In edit mode the row's own ID is
                // excluded, so saving an unchanged alias does not count as a clash.
                if (Id == "")
                {
                    strSQL = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID='" + SqlQuote(Group) + "' AND ALIAS ='" + SqlQuote(txtAlias.Text.Trim()) + "'";
                }
                else
                {
                    strSQL = "SELECT ID FROM SUBGROUPMASTER WHERE GROUPID='" + SqlQuote(Group) + "' AND ALIAS ='" + SqlQuote(txtAlias.Text.Trim()) + "' and id <> '" + SqlQuote(Id) + "'";
                }
                OdbcDataReader rdr = dmGen.SearchRecord(connectionString, strSQL);
                if (Id != "")
                {
                    // ERP code must also be unique within the group. In add mode the ERPCode<>''
                    // filter lets any number of rows leave the code blank.
                    strSQL = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = '" + SqlQuote(Group) + "' and ERPCode='" + SqlQuote(txtErpCode.Text.Trim()) + "' and id <> '" + SqlQuote(Id.Trim()) + "' ";
                }
                else
                {
                    strSQL = "SELECT ID FROM SUBGROUPMASTER WHERE GroupId = '" + SqlQuote(Group) + "' and ERPCode='" + SqlQuote(txtErpCode.Text.Trim()) + "' and ERPCode<>''";
                }
                OdbcDataReader rdr1 = dmGen.SearchRecord(connectionString, strSQL);
                // An alias clash is reported first and replaces the message. An ERP clash is
                // appended with += instead.
                if (rdr.HasRows)
                {
                    strMsg = "Yes";
                    lblErrorMsg.Text = "Alias Already Exist";
                }
                else if (rdr1 != null && rdr1.HasRows)
                {
                    strMsg = "Yes";
                    lblErrorMsg.Text += " ERPCode Already Exist";
                }
                else
                {
                    // The checkbox becomes the character '1' or '0', matching the "1" test used
                    // when the form is loaded.
                    char IsDefault;
                    if (chkIsDefault.Checked)
                    {
                        IsDefault = '1';
                    }
                    else
                    {
                        IsDefault = '0';
                    }
                    if (Id != "")
                    {

                        // The "before" audit text comes from the Session value stored on first
                        // load, not from the field, which is empty on a postback.
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        this.WriteToSelsalixAuditLog("Logging in for " + Group + " Edit");
                        bool IsDiffImport;
                        // Unboxing a missing session entry to bool throws, and the catch below
                        // then logs the error and the save is abandoned.
                        IsDiffImport = (bool)Session["flagIsDiffImport"];
                        brands.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text, IsDefault, IsDiffImport, txtErpCode.Text.Trim());
                        this.valuesAfterOperation = "After Updated Record From SubGroupmaster With Group=" + Group + ",Id=" + Id + ",Name=" + txtName.Text + ",Alias=" + txtAlias.Text;
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)Session["UserId"], this.valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        this.WriteToSelsalixAuditLog("Logging out for " + Group + " Edit");
                    }
                    else
                    {
                        this.WriteToSelsalixAuditLog("Logging in for " + Group + " Add");
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // Group is upper-cased here, so a mixed-case asset group is stored under
                        // its upper-case code.
                        brands.Add(connectionString, strBrandId, Group.ToUpper().ToString(), strBrandName, strBrandAlias, IsDefault, txtErpCode.Text.Trim());
                        this.valuesAfterOperation = "After Inserted Record From SubGroupmaster With BrandId=" + strBrandId + ",Group=" + Group + ",BrandName=" + strBrandName + ",BrandAlias=" + strBrandAlias;
                        areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID, (string)Session["UserId"], this.valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        this.WriteToSelsalixAuditLog("Logging out for " + Group + " Add");
                    }
                    // "No" marks a completed save. Only then is script written to refresh the
                    // opener and close the popup.
                    strMsg = "No";

                }
			}
            // Set on every pass through the try block, whether or not a save happened.
            Session["Return"] = true;

            if (strMsg == "No")
            {
                // The two detail forms are refreshed by clicking their btnFormName button. Any
                // other opener has Form1, or aspnetForm if Form1 is absent, posted back, its
                // btnSelectedRecord clicked if present, and the popup closed.
                if (FormName == "CustomerDetails" || FormName == "ItemDetails")
                {
                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnFormName').click();self.window.close();} </script>");
                }
                else
                {
                    string s;
                    s = "<SCRIPT language=javascript>var openerForm = opener.document.forms.Form1; if(openerForm==null) {openerForm = opener.document.forms.aspnetForm;}openerForm.method = 'post';openerForm.submit(); var Button=opener.document.getElementById('btnSelectedRecord'); if(Button!=null) { Button.click(); }self.close();</SCRIPT>";
                    Response.Write(s);
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                }
            }
			
		}
		catch(Exception exc)
		{
			// Any failure is only logged and audited. No message reaches the user and the popup
			// stays open.
			exp.WriteToLog("AddNew.ASPX.CS, btnAdd function",exc.ToString());
			this.WriteToSelsalixAuditLog("Logging out for " + Group + " Add/Edit with Exception");
		}
	}
	#endregion

	#region btnCancel Function
	private void btCancel_Click(object sender, System.EventArgs e)
	{
		// Removing the snapshot keeps a later edit from logging this record's old values.
		Response.Write("<script language='javascript'> {self.window.close();} </script>");
		Session.Remove("valuesBeforeOperation");
	}
	#endregion
	#region btDelete_Click Function
	/// <summary>
	/// Deletes the current row. It rechecks the same permission guard as btAdd_Click and brackets
	/// Delete with audit entries.
	/// </summary>
	private void btDelete_Click(object sender, System.EventArgs e)
	{
		if(!btDelete.Enabled)
		{
			return;
		}
		try
		{
			this.WriteToSelsalixAuditLog("Logging in for "+ Group +" Delete");
			areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],this.Session.SessionID,(string)Session["UserId"],(string)Session["valuesBeforeOperation"],DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			
			// Upper-casing lets Delete's exact-case Equals tests match mixed-case asset codes.
			Delete(connectionString,Group.ToUpper().ToString(),Id);
			this.valuesAfterOperation="After Deleted Record From SubGroupMaster With Group="+ Group +",Id="+ Id; 
			areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],this.Session.SessionID,(string)Session["UserId"],valuesAfterOperation,DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
			this.WriteToSelsalixAuditLog("Logging out for "+ Group +" Delete"); 
			Session.Remove("valuesBeforeOperation");			
		}
		catch(Exception exc)
		{
			exp.WriteToLog("AddNew.ASPX.CS, btnDelete function",exc.ToString());
			this.WriteToSelsalixAuditLog("Logging out for "+ Group +" Delete with Exception"); 
		}
	}
	#endregion
	#region WriteToSelsalixAuditLog
	/// <summary>
	/// Appends one row to a month-wise audit table named from the server's current year and month,
	/// creating that table first when needed. Errors are only logged, so a failed audit write never
	/// stops the caller's add, edit or delete.
	/// </summary>
	private void WriteToSelsalixAuditLog(string ChangeDescription)
	{
		string strSQL=string.Empty;
		try
		{
            // Produces the four-digit year followed by a two-digit month. A one-digit month is
            // zero-padded by LEFT('0'+m,2), so month 7 gives "07" while month 11 stays "11".
            string MonthYear = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4)) "
                                                                                                                         + " + '' + case when len(MONTH(GetDate())) = 2 "
                                                                                                                         + " then CAST(MONTH(GetDate()) as varchar) "
                                                                                                                         + " else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            // ReturnScaler's text is compared with "0". A missing table for the month is created
            // through prCreateMonthWiseTables before the insert.
            if (dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + MonthYear + "'") == "0")
            {
                strSQL = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
            }
            // MasterId comes straight from the ID query value and ControlName is this page's file
            // name. The operation type, before value and after value are left blank.
            strSQL = "insert into SelsalixAuditLog_" + MonthYear + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlQuote((string)Session["UserId"]) + "','" + SqlQuote(Request.QueryString["ID"]) + "',getdate(),'" + SqlQuote(System.IO.Path.GetFileName(Request.Path)) + "','" + SqlQuote(ChangeDescription) + "','','','','" + SqlQuote((string)Session["IPAddress"]) + "','" + SqlQuote(Session.SessionID) + "')";
            dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSQL);

        }
        catch (Exception exc)
		{
			exp.WriteToLog("AddNew.ASPX.CS, WriteToSelsalixAuditLog function",exc.ToString());
		}
	}
	#endregion


	/// <summary>
	/// Method to delete a record
	/// </summary>
	public void Delete(string connectionString, string Group, string Id)
	{
		// Checks whether other tables still refer to the row. It alerts and stops if they do;
		// otherwise it deletes the row, and for some groups its sequence row too, then closes the
		// popup and refreshes the opener.
		OdbcConnection mysqlConnection = null;
		OdbcCommand mysqlCommand = null;
		string strSQL = "";
		string strSQL1 = "";

		try
		{
			// These session values act as markers showing how far the method got before an error.
			HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Delete Function";
			HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection Object";
			// Built first but run only if the usage check finds no rows.
			strSQL1 = "Delete subgroupmaster where groupid='" + SqlQuote(Group) + "' and id='" + SqlQuote(Id) + "'";
			// check whether the record is in use before deleting it
			if ((Group.Equals("BRAND")) || (Group.Equals("FLAVOUR")) || (Group.Equals("ITEMSIZE")) || (Group.Equals("ITEMTYPE")) || (Group.Equals("ITEMGROUP")) || (Group.Equals("ITEMCLASS")) || (Group.Equals("ITEMSUBGROUP")))
			{
				// Item-side groups are checked against ItemDetails.SubGroupId.
				strSQL = "select * from ItemDetails where SubGroupId='" + SqlQuote(Id) + "'";
			}
			if ((Group.Equals("ASSETTYPE")) || (Group.Equals("ASSETMANUFACTURER")) || (Group.Equals("ASSETOWNERSHIP")) || (Group.Equals("ASSETSTATUS")))
			{
				// The group code doubles as the column name in assetmaster. For example, ASSETTYPE
				// with Id 5 gives "where ASSETTYPE ='5'".
				strSQL = "select * from assetmaster where " + Group + " ='" + SqlQuote(Id) + "'";
			}
			if ((Group.Equals("ASSETCLASSIFICATION")))
			{
				strSQL = "select * from assetdetails where ClassificationID='" + SqlQuote(Id) + "'";
			}
			// A group matched by none of these tests leaves strSQL empty, and the delete then runs
			// with no usage check.
			if ((Group.Equals("LICENCETYPE")) || (Group.Equals("OCTROIZONE")) || (Group.Equals("CUSTOMERGROUP")) || (Group.Equals("SUPPLIERRGROUP")) || (Group.Equals("SUPPLIERCLASS")) || (Group.Equals("CUSTOMERCLASS")) || (Group.Equals("BRANCH")) || (Group.Equals("CUSTOMERCLASS2")) || (Group.Equals("CUSTOMERSEGMENT")) || (Group.Equals("CUSTOMERSUBSEGMENT")))
			{
				strSQL = "select * from CustomerDetails where SubGroupId='" + SqlQuote(Id) + "'";
			}
			if ((Group.Equals("DIVISION")))
			{
				strSQL = "select * from branchdivisionitem where divisionid='" + SqlQuote(Id) + "'";
			}
			if ((Group.Equals("DISTRIBUTORGROUP")) || (Group.Equals("DISTRIBUTORTYPE")))
			{
				// Distributor rows are matched on both the group and the subgroup ID.
				strSQL = "select * from distributordetails where groupid='" + SqlQuote(Group) + "' and subgroupid='" + SqlQuote(Id) + "'";
			}
			mysqlConnection = new OdbcConnection(connectionString);
			mysqlConnection.Open();

			HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
			var flag = false;
			// Fetched before the check and used only in the in-use alert.
			var Label = dmGen.getLabelName(Group);
			if (!string.IsNullOrEmpty(strSQL))
			{
				mysqlCommand = new OdbcCommand(strSQL, mysqlConnection);
				var rdr = mysqlCommand.ExecuteReader();
				if (rdr.Read())
				{
					// The alert shows the label without its last two characters, and flag blocks
					// the delete.
					HttpContext.Current.Response.Write("<script language='javascript'> {alert('" + Label.Substring(0, Label.Length - 2) + " In Use,Cant Delete.');} </script>");
					flag = true;
				}
			}
			if (!flag)
			{
				mysqlCommand = new OdbcCommand(strSQL1, mysqlConnection);
				mysqlCommand.ExecuteNonQuery();
				mysqlCommand.Dispose();
				mysqlConnection.Close();

				// For these groups a matching subgroupmastersequence row is removed too. This uses
				// a new connection, because the first one was closed just above.
				if (Group == "CUSTOMERCLASS" || Group == "SUPPLIERRCLASS" || Group == "OCTROIZONE")
				{
					strSQL1 = "Delete subgroupmastersequence where subgroupid='" + SqlQuote(Id) + "'";
					mysqlConnection = new OdbcConnection(connectionString);
					mysqlConnection.Open();
					mysqlCommand = new OdbcCommand(strSQL1, mysqlConnection);
					mysqlCommand.ExecuteNonQuery();
					mysqlCommand.Dispose();
					mysqlConnection.Close();
				}

				// Closes the popup and clicks the opener's btnSelectedRecord, if it exists, so its
				// list reloads.
				HttpContext.Current.Response.Write("<script language='javascript'> {self.window.close();} </script>");
				string StrJsRef1 = "<SCRIPT language=javascript>var Button=window.opener.document.getElementById('btnSelectedRecord'); if(Button!=null) {Button.click(); }</SCRIPT>";
				HttpContext.Current.Response.Write(StrJsRef1);
			}
			// Reached whether or not the row was deleted.
			HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";

		}
		catch (OdbcException OdbcExc)
		{
			// Only ODBC errors are caught here. Other exceptions pass to the catch in
			// btDelete_Click.
			exp.WriteToLog("Brands Class, Edit Function", OdbcExc.ToString());
		}
		finally
		{
			// Runs on every exit to release the command and close a connection that is still open.
			mysqlCommand.Dispose();
			if (mysqlConnection.State == ConnectionState.Open)
				mysqlConnection.Close();
		}
	}
}
