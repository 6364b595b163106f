/*
 * Runs a customer search page. Each load checks the user's right to open this URL against
 * CONTROLMASTER and CONTROLACCESSRIGHTS, and reads the user's type to decide whether the form
 * stays editable. On the first request it fills the filter dropdowns. A search turns the chosen
 * filters into condition text that is passed as quoted arguments to the prFetchCustomerMaster
 * procedure, and the resulting DataSet is kept in Session. Paging, export and refresh handlers all
 * rebind from that Session copy, so a search must run before them. Exports build a spreadsheet,
 * either through Excel automation or an export helper, and open it in a popup; the text export
 * streams a download instead.
 */
using System;
using System.Data;
using System.Drawing;
using System.Configuration;
using System.Data.Odbc;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Web;
using System.Web.UI;
using Excel = Microsoft.Office.Interop.Excel;

namespace pridaTia
{
    /// <summary>
    /// Code-behind page. ASP.NET creates a new instance for each request, so every instance field
    /// below starts fresh on each postback, and only Session and ViewState carry values between
    /// requests.
    /// </summary>
    public class CustomerMaster : System.Web.UI.Page
    {

        #region "Fixed Code"

        /// <summary>
        /// Page Profile Method
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            // Casts the context profile to the default profile type, so a site configured with a
            // different profile class would get an InvalidCastException here.
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }

        /// <summary>
        /// Page Application Method
        /// </summary>
        protected ASP.global_asax ApplicationInstance
        {
            // Casts the running application object to the class compiled from global.asax.
            get { return (ASP.global_asax)Context.ApplicationInstance; }
        }

        /// <summary>
        /// Redirects User Control
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            // Runs during the user control's Init, which ASP.NET raises before this page's Load
            // event, so Redirect is called before Page_Load does anything.
            ucId.Redirect();
        }

        #endregion

        #region "Page Controls"

        /// <summary>
        /// These fields are bound by ASP.NET to the controls in the markup that have the same IDs;
        /// renaming one means renaming the matching markup ID too.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.Label lblName;
        protected System.Web.UI.WebControls.TextBox txtName;
        protected System.Web.UI.WebControls.Label lblLicenceNo;
        protected System.Web.UI.WebControls.TextBox txtLicenceNo;
        protected System.Web.UI.WebControls.Label lblCustomerClass;
        protected System.Web.UI.WebControls.DropDownList ddlCustClass;
        protected System.Web.UI.WebControls.Label lblCustomerClass2;
        protected System.Web.UI.WebControls.DropDownList ddlCustClass2;
        protected System.Web.UI.WebControls.Label lblBranch;
        protected System.Web.UI.WebControls.DropDownList ddlBranch;
        protected System.Web.UI.WebControls.Label lblFirmName;
        protected System.Web.UI.WebControls.DropDownList ddlFirmList;
        protected System.Web.UI.WebControls.Label lblLicenceType;
        protected System.Web.UI.WebControls.DropDownList ddlLicType;
        protected System.Web.UI.WebControls.Label lblOctroiZone;
        protected System.Web.UI.WebControls.DropDownList ddlOctroiZone;
        protected System.Web.UI.WebControls.LinkButton MyLnkButton;
        protected System.Web.UI.WebControls.TextBox txtAreaID;
        protected System.Web.UI.WebControls.TextBox txtAreaName;
        protected System.Web.UI.WebControls.DropDownList ddlArea;
        protected System.Web.UI.WebControls.Label lblCustomerGroup;
        protected System.Web.UI.ScriptManager Scriptmanager2;
        protected AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtender1;
        protected System.Web.UI.WebControls.TextBox txtCustomerGroup;
        protected System.Web.UI.WebControls.HiddenField hdfCustomerid;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.Label lblSelsalixId;
        protected System.Web.UI.WebControls.TextBox txtSelsalixId;
        protected System.Web.UI.WebControls.Button btnGo;
        protected System.Web.UI.WebControls.Button btnReset;
        protected System.Web.UI.HtmlControls.HtmlAnchor AddNewIds;
        protected System.Web.UI.WebControls.Button btnSelectedRecord;
        /// <summary>
        /// Inside this class the name Export means this button when used as a value, but in a type
        /// position such as new Export() it resolves to the Export type.
        /// </summary>
        protected System.Web.UI.WebControls.Button Export;
        protected System.Web.UI.WebControls.Button Text;
        protected System.Web.UI.WebControls.Label lblErrorMsg;
        protected System.Web.UI.WebControls.GridView dgCustomer;
        protected System.Web.UI.WebControls.ImageButton firstBtnImg;
        protected System.Web.UI.WebControls.ImageButton PrevBtnImg;
        protected System.Web.UI.WebControls.ImageButton nextBtnImg;
        protected System.Web.UI.WebControls.ImageButton lastBtnImg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        /// <summary>
        /// Receives every text value from the user's role XML file, and Page_Load scans these items
        /// to decide which export buttons to enable.
        /// </summary>
        protected System.Web.UI.WebControls.ListBox lbNodes;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        #endregion

        /// <summary>
        /// Helper instances that supply label names, dropdown data and scalar settings, and run the
        /// search.
        /// </summary>
        GenClass cmGen = new GenClass();
        Export exp = new Export();
        CustomerClass cmCust = new CustomerClass();
        /// <summary>
        /// Shared connection that Page_Load and Export_Click each open and close around their own
        /// queries; it must be closed before another method opens it again.
        /// </summary>
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);

        /// <summary>
        /// Collects readable "label = value," pairs for the report criteria line; GetWhereClause
        /// resets it and saves a trimmed copy to Session.
        /// </summary>
        string Criteria = "";

        /// <summary>
        /// Holds the usermaster type of the logged-in user; it stays empty when no usermaster row
        /// exists, which the rights check treats as a user without edit rights.
        /// </summary>
        string type = string.Empty;
        /// <summary>
        /// These six style strings are filled by fetchExcelCss from Session, each wrapped in double
        /// quotes, and are then only written to the log.
        /// </summary>
        string excelHeader = string.Empty;
        string excelTitle = string.Empty;
        string excelTD = string.Empty;
        string excelTotal = string.Empty;
        string excelMainHeader = string.Empty;
        string excelTable = string.Empty;

        string query = string.Empty;
        /// <summary>
        /// Read once per page instance. Convert.ToBoolean returns false when the setting is missing
        /// and throws FormatException for any text other than true or false.
        /// </summary>
        protected bool _IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

        OdbcCommand cm;
        string strLoginId;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;

        /// <summary>
        /// To Disable Form Controls
        /// </summary>
        public void DisableForm(System.Web.UI.ControlCollection ctrls)
        {
            //loop through all the controls
            foreach(System.Web.UI.Control ctrl in ctrls)
            {
                // Disables each server TextBox and Button it meets, and then at most one of the
                // remaining control kinds through the else-if chain, for whichever type matches
                // first.
                if (ctrl is System.Web.UI.WebControls.TextBox)
                {
                    ((System.Web.UI.WebControls.TextBox)ctrl).Enabled = false;
                }
                if (ctrl is System.Web.UI.WebControls.Button)
                {
                    ((System.Web.UI.WebControls.Button)ctrl).Enabled = false;
                }
                if (ctrl is System.Web.UI.WebControls.LinkButton)
                {
                    ((System.Web.UI.WebControls.LinkButton)ctrl).Enabled = false;
                }
                else if (ctrl is System.Web.UI.WebControls.DropDownList)
                {
                    ((System.Web.UI.WebControls.DropDownList)ctrl).Enabled = false;
                }
                else if (ctrl is System.Web.UI.WebControls.CheckBox)
                {
                    ((System.Web.UI.WebControls.CheckBox)ctrl).Enabled = false;
                }
                else if (ctrl is System.Web.UI.WebControls.RadioButton)
                {
                    ((System.Web.UI.WebControls.RadioButton)ctrl).Enabled = false;
                }
                else if (ctrl is System.Web.UI.HtmlControls.HtmlInputButton)
                {
                    ((System.Web.UI.HtmlControls.HtmlInputButton)ctrl).Disabled = true;
                }
                else if (ctrl is System.Web.UI.HtmlControls.HtmlInputText)
                {
                    ((System.Web.UI.HtmlControls.HtmlInputText)ctrl).Disabled = true;
                }
                else if (ctrl is System.Web.UI.HtmlControls.HtmlSelect)
                {
                    ((System.Web.UI.HtmlControls.HtmlSelect)ctrl).Disabled = true;
                }
                else if (ctrl is System.Web.UI.HtmlControls.HtmlInputCheckBox)
                {
                    ((System.Web.UI.HtmlControls.HtmlInputCheckBox)ctrl).Disabled = true;
                }
                else if (ctrl is System.Web.UI.HtmlControls.HtmlInputRadioButton)
                {
                    ((System.Web.UI.HtmlControls.HtmlInputRadioButton)ctrl).Disabled = true;
                }
                // Recurses into the children of every control, so a single call on Page.Controls
                // reaches controls nested in panels, update panels and the form.
                DisableForm(ctrl.Controls);
            }
        }

        /// <summary>
        /// Set only by the rights check in Page_Load, and tested at the top of every click handler;
        /// because the page object is per request, it never survives to a later postback.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Page Load Event
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            //---Reading URL and Checking user rights

            string strUrl;

            try
            {
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                // Converted below into the Url key by removing every slash. For example,
                // "/CustomerMaster.aspx" becomes "CustomerMaster.aspx", and
                // "/app/CustomerMaster.aspx" becomes "appCustomerMaster.aspx".
                strUrl = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State == System.Data.ConnectionState.Closed)
                    conUrl.Open();

                // Returns a row only when the user has a CONTROLACCESSRIGHTS entry for the control
                // registered under this Url; top 1 keeps the subquery to a single id when several
                // CONTROLMASTER rows share the Url.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and "
                    + "UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

                // Checks only whether the page is registered at all, so that it can be told apart
                // from a user who simply lacks a rights row.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

                // Access is refused only when the user has no rights row and the page is
                // registered. A page with no CONTROLMASTER row is open to every logged-in user.
                if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
                {
                    conUrl.Close();
                    // With true as the second argument, Redirect ends the response by throwing
                    // ThreadAbortException, and the handler below passes that exception on.
                    Response.Redirect("Menu.aspx", true);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();

                exp.WriteToLog("CustomerMaster.aspx.cs :Page Load ", "");
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Rethrows the abort raised by Response.Redirect, so that a normal redirect is not
                // handled as a failure by the general catch below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure in the rights check, such as a missing connection string or an
                // unreachable database, sends the user to the login page that matches the
                // IsOktaLogin setting.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("CustomerMaster.aspx.cs :Page Load ", ex.ToString());
            }

            strLoginId = (string)Session["LoginId"];

            // Looks up the user's type. ExecuteScalar runs twice, once to test for null and once
            // to read the value.
            con.Open();
            query = "SELECT type FROM usermaster WHERE id = ?";
            cm = new OdbcCommand(query, con);
            cm.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
            if (cm.ExecuteScalar() != null)
                type = cm.ExecuteScalar().ToString();
            con.Close();

            // Only types "0", "1" and "6" may edit. Any other value, including the empty string
            // when no usermaster row exists, gets the message, a disabled form and a hidden
            // AddNewIds link.
            if ((type != "0") && (type != "1") && (type != "6"))
            {
                lblErrorMsg.Text = "you have no rights to change the customer master.";
                // Disables every control on the page, including the export buttons; the role loop
                // below can turn Export and Text on again.
                DisableForm(this.Page.Controls);
                AddNewIds.Style.Add("display", "none");
            }
            else
            {
                AddNewIds.Style.Add("display", "block");
            }

            // Disables the button in the browser as soon as it is clicked, so it cannot be
            // submitted twice. Because a disabled button is not posted, the generated postback
            // call that follows is what raises the server Click event.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
            Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

            // The area name cannot be typed into; GetWhereClause adds the area filter only when
            // both the area id and the area name boxes hold text.
            txtAreaName.Attributes.Add("readonly", "readonly");
            strLoginId = (string)Session["LoginId"];
            // Labels, dropdown items and grid paging are set only on the first request, and
            // ViewState keeps them on later postbacks.
            if (!Page.IsPostBack)
            {
                // The labels must be set before fillCombo runs, because fillCombo builds each
                // dropdown's prompt text from its label.
                lblBranch.Text = cmGen.getLabelName("BRANCH");
                lblCustomerClass.Text = cmGen.getLabelName("CUSTOMERCLASS");
                lblCustomerClass2.Text = cmGen.getLabelName("CUSTOMERCLASS2");
                lblFirmName.Text = cmGen.getLabelName("FIRMNAME");
                lblOctroiZone.Text = cmGen.getLabelName("OCTROIZONE");
                lblCustomerGroup.Text = cmGen.getLabelName("CUSTOMERGROUP");
                lblLicenceNo.Text = cmGen.getLabelName("LICENCENO");
                lblLicenceType.Text = cmGen.getLabelName("LICENCETYPE");

                fillCombo();
                navigatorSetting(false);

                //Getting Grid PageSize
                int Rowcount;
                // Session RowCount sets the page size. For example, 20 gives 20 rows per page,
                // while a missing value converts to 0 and turns paging off.
                Rowcount = Convert.ToInt32(Session["RowCount"]);
                if (Rowcount > 0)
                {
                    dgCustomer.AllowPaging = true;
                    dgCustomer.PageSize = Rowcount;
                }
                else
                {
                    dgCustomer.AllowPaging = false;
                }
                //Getting Grid PageSize
            }

            // Loads the per-user file treeimgs\<LoginId>RoleAccess.XML on every request, postbacks
            // included. This code is outside the try block, so a missing file raises an exception
            // out of Page_Load.
            XmlTextReader r = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            r.WhitespaceHandling = WhitespaceHandling.None;
            // With XmlResolver set to null, external entities and DTDs named in the file are not
            // fetched.
            r.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(r);
            r.Close();
            XmlNode root = doc.DocumentElement;
            AddWithChildren(root, 1);

            foreach (System.Web.UI.WebControls.ListItem node in lbNodes.Items)
            {
                // ListItem.ToString returns the item's text, so a node must match one of these
                // strings exactly, case included, to enable its button.
                switch (node.ToString())
                {
                    case "Customer - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "Customer - ExportToText":
                        Text.Enabled = true;
                        break;
                }
            }

            // Marks the response as already expired and not cacheable, so the browser asks the
            // server again instead of showing a stored copy of the results.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";

        }

        /// <summary>
        /// Tree View Method
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            // Visits the nodes depth first. Each node whose Value is non-null, such as text, CDATA
            // or comment content, is added as a list item, while elements only supply children to
            // visit.
            XmlNode xnodWorking;
            string Stuff;

            Stuff = xnod.Value;
            if (Stuff != null)
                lbNodes.Items.Add(Stuff);
            // Only element nodes are descended into; attributes are not child nodes, so their
            // values are never added.
            if (xnod.NodeType == XmlNodeType.Element)
            {
                if (xnod.HasChildNodes)
                {
                    xnodWorking = xnod.FirstChild;
                    while (!(xnodWorking == null))
                    {
                        //Check XML Tags for the menus
                        AddWithChildren(xnodWorking, intLevel + 1);
                        // Walks the sibling chain until NextSibling returns null, passing intLevel
                        // + 1 to each child so the root starts at level 1.
                        xnodWorking = xnodWorking.NextSibling;
                    }
                }
            }
        }

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            // InitializeComponent runs before base.OnInit so the Load and Click handlers are
            // attached before ASP.NET raises those events.
            base.OnInit(e);
        }

        /// <summary>
        /// Initialize the event handler
        /// </summary>
        private void InitializeComponent()
        {
            this.btnGo.Click += new System.EventHandler(btnGo_Click);
            this.btnReset.Click += new System.EventHandler(btnReset_Click);
            this.btnSelectedRecord.Click += new System.EventHandler(btnSelectedRecord_Click);
            this.Export.Click += new System.EventHandler(Export_Click);
            this.Text.Click += new System.EventHandler(Text_Click);
            this.Load += new System.EventHandler(Page_Load);

        }
        #endregion

        /// <summary>
        /// Fills the six filter dropdowns. Each is bound first and then gets a prompt item inserted
        /// at index 0, and GetWhereClause relies on that index meaning "no filter".
        /// </summary>
        private void fillCombo()
        {
            
            ddlOctroiZone.DataSource = cmGen.ExecuteSQL(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "SELECT DISTINCT OCTROIZONE AS NAME, OCTROIZONEID AS ID FROM PCustomer ORDER BY NAME");
            ddlOctroiZone.DataTextField = "Name";
            ddlOctroiZone.DataValueField = "id";
            ddlOctroiZone.DataBind();
            // Substring drops the last two characters of the label. For example, a label "Octroi
            // Zone :" gives the prompt "Select Octroi Zone". A label shorter than two characters
            // would throw ArgumentOutOfRangeException.
            ddlOctroiZone.Items.Insert(0, "Select " + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2));
            

            // The branch list depends on the login id, so strLoginId must already be set, which
            // Page_Load does before calling fillCombo.
            ddlBranch.DataSource = cmGen.NewExecuteSQL(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], strLoginId);
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
            

            // Customer classes come from subgroupmaster rows in the CUSTOMERCLASS group. The other
            // lists take the distinct values already present in PCustomer or GroupFirmMaster.
            ddlCustClass.DataSource = cmGen.ExecuteSQL(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Id,Name,Alias from subgroupmaster where GroupId='CUSTOMERCLASS'");
            ddlCustClass.DataTextField = "Name";
            ddlCustClass.DataValueField = "id";
            ddlCustClass.DataBind();
            ddlCustClass.Items.Insert(0, "Select " + lblCustomerClass.Text.Substring(0, lblCustomerClass.Text.Length - 2));
            

            ddlCustClass2.DataSource = cmGen.ExecuteSQL(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select distinct CustomerClass2 as Name,CustomerClass2Id as id from PCUSTOMER ORDER BY NAME");
            ddlCustClass2.DataTextField = "Name";
            ddlCustClass2.DataValueField = "id";
            ddlCustClass2.DataBind();
            ddlCustClass2.Items.Insert(0, "Select " + lblCustomerClass2.Text.Substring(0, lblCustomerClass2.Text.Length - 2));
            

            ddlLicType.DataSource = cmGen.ExecuteSQL(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select distinct licencetype as Name,licencetypeid as id from PCUSTOMER ORDER BY NAME");
            ddlLicType.DataTextField = "Name";
            ddlLicType.DataValueField = "id";
            ddlLicType.DataBind();
            ddlLicType.Items.Insert(0, "Select " + lblLicenceType.Text.Substring(0, lblLicenceType.Text.Length - 2));
            

            ddlFirmList.DataSource = cmGen.ExecuteSQL(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select distinct Name,id from GroupFirmMaster ORDER BY NAME");
            ddlFirmList.DataTextField = "Name";
            ddlFirmList.DataValueField = "id";
            ddlFirmList.DataBind();
            ddlFirmList.Items.Insert(0, "Select " + lblFirmName.Text.Substring(0, lblFirmName.Text.Length - 2));
            
        }

        /// <summary>
        /// Doubles single quotes for use inside a SQL string literal
        /// </summary>
        private string EscapeQuotes(string value)
        {
            // A null value is returned unchanged, so a missing Session value becomes an empty part
            // of the concatenated string.
            if (value == null)
                return value;
            // Doubles each single quote. For example, O'Brien becomes O''Brien, which SQL reads
            // back as O'Brien.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Escapes a value placed in a SQL literal that is itself inside a SQL literal
        /// </summary>
        private string EscapeNestedQuotes(string value)
        {
            // Doubles twice. For example, O'Brien becomes O''''Brien; parsing the outer exec
            // argument turns that into O''Brien inside the condition text, and that reads as a
            // valid inner literal.
            return EscapeQuotes(EscapeQuotes(value));
        }

        /// <summary>
        /// Builds the filter text that is passed as one quoted procedure argument. Every piece
        /// starts with " and" and wraps its value in doubled quotes. For example, branch B01 with
        /// licence L9 gives " and branchid =''B01''  and LicenceNo=''L9''".
        /// </summary>
        private string GetWhereClause()
        {
            // Clears the previous criteria first, so a search with no filters does not show an
            // older criteria line in the export.
            Session.Remove("CriteriaCustMaster");
            string Condition = "";
            Criteria = "";

            if (ddlBranch.SelectedIndex != 0)
            {
                Condition = " and branchid =''" + EscapeNestedQuotes(ddlBranch.SelectedValue) + "'' ";
                Criteria = Criteria + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2) + " = " + ddlBranch.SelectedItem.Text + ",";
            }
            // The area filter is a substring match, so an id of 12 also matches parents such as
            // 112 or 120.
            if ((txtAreaID.Text != "") && (txtAreaName.Text != ""))
            {
                Condition = Condition + " and AreaParentId like (''%" + EscapeNestedQuotes(txtAreaID.Text) + "%'')";
                Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
            }
            if (ddlCustClass.SelectedIndex != 0)
            {
                Condition = Condition + " and customerclassid =''" + EscapeNestedQuotes(ddlCustClass.SelectedValue) + "''";
                Criteria = Criteria + lblCustomerClass.Text.Substring(0, lblCustomerClass.Text.Length - 2) + " = " + ddlCustClass.SelectedItem.Text + ",";
            }
            if (ddlCustClass2.SelectedIndex != 0)
            {
                Condition = Condition + " and customerclass2id =''" + EscapeNestedQuotes(ddlCustClass2.SelectedValue) + "''";
                Criteria = Criteria + lblCustomerClass2.Text.Substring(0, lblCustomerClass2.Text.Length - 2) + " = " + ddlCustClass2.SelectedItem.Text + ",";

            }
            // The group filter uses the id held in the hidden field, and applies only while the
            // visible group text is not empty as well.
            if (txtCustomerGroup.Text.Trim() != "" && hdfCustomerid.Value.ToString() != "")
            {
                Condition = Condition + " and CUSTOMERGROUPID =''" + EscapeNestedQuotes(hdfCustomerid.Value.ToString()) + "''";
                Criteria = Criteria + lblCustomerGroup.Text.Substring(0, lblCustomerGroup.Text.Length - 2) + " = " + txtCustomerGroup.Text + ",";

            }
            if (ddlLicType.SelectedIndex != 0)
            {
                Condition = Condition + " and LICENCETYPEID =''" + EscapeNestedQuotes(ddlLicType.SelectedValue) + "'' ";
                Criteria = Criteria + lblLicenceType.Text.Substring(0, lblLicenceType.Text.Length - 2) + " = " + ddlLicType.SelectedItem.Text + ",";
            }
            if (ddlOctroiZone.SelectedIndex != 0)
            {
                Condition = Condition + " and OCTROIZONEID =''" + EscapeNestedQuotes(ddlOctroiZone.SelectedValue) + "'' ";
                Criteria = Criteria + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2) + " = " + ddlOctroiZone.SelectedItem.Text + ",";
            }
            if (ddlFirmList.SelectedIndex != 0)
            {
                Condition = Condition + " and groupfirmid =''" + EscapeNestedQuotes(ddlFirmList.SelectedValue) + "''";
                Criteria = Criteria + lblFirmName.Text.Substring(0, lblFirmName.Text.Length - 2) + " = " + ddlFirmList.SelectedItem.Text + ",";
            }

            if (txtLicenceNo.Text != "")
            {
                Condition = Condition + " and LicenceNo=''" + EscapeNestedQuotes(txtLicenceNo.Text) + "''";
                Criteria = Criteria + lblLicenceNo.Text.Substring(0, lblLicenceNo.Text.Length - 2) + " = " + txtLicenceNo.Text + ",";
            }

            if(txtSelsalixId.Text != "")
            {
                // Pads the typed id with zeros to 15 characters, so "123" is matched as
                // "000000000000123"; a longer id is left unchanged.
                Condition = Condition + " and CustomerId=''" + EscapeNestedQuotes(txtSelsalixId.Text.PadLeft(15, '0')) + "''";
                Criteria = Criteria + lblSelsalixId.Text.Substring(0, lblSelsalixId.Text.Length - 2) + " = " + txtSelsalixId.Text + ",";
            }

            //Save criteria to Session used to display in what is serarched?
            if (Criteria != "")
            {
                // Removes the trailing comma. For example, "Branch = North,Area = East," is stored
                // as "Branch = North,Area = East".
                Session["CriteriaCustMaster"] = Criteria.Substring(0, Criteria.Length - 1);
            }
            return Condition;
        }

        /// <summary>
        /// Runs a new search from the current filters, stores the result in Session and shows it
        /// from the first page.
        /// </summary>
        private void btnGo_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Saves the selected branch value, which is the prompt text when no branch is chosen.
            Session["Branch"] = ddlBranch.SelectedValue;
            DataSet dsCustomers;
            string whereClause = GetWhereClause();
            //Name contains in Where Clause
            string nameClause = "";
            if (txtName.Text != "")
            {
                // The name filter travels as its own procedure argument and is a contains match.
                // It is added to Criteria after GetWhereClause has already saved the Session copy,
                // so the name does not appear there.
                nameClause = " and NAME Like ''%" + EscapeNestedQuotes(txtName.Text) + "%''";
                Criteria = Criteria + "Name Like " + txtName.Text + ",";
            }
            // The user id is escaped only once because it sits in a single literal level. For
            // example, the result is exec prFetchCustomerMaster'U1',' and branchid =''B01'' ',''
            // with no name typed.
            whereClause = "exec prFetchCustomerMaster'" + EscapeQuotes((string)Session["UserId"]) + "','" + whereClause + "','" + nameClause + "'";
            // Resets to the first page, so a new result is not shown at a page index left over
            // from the previous search.
            dgCustomer.PageIndex = 0;

            dsCustomers = cmCust.Search(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], whereClause);
            dgCustomer.DataSource = dsCustomers;
            dgCustomer.DataBind();

            // The same DataSet is kept under two keys: dtCustomers is read by
            // dgCustomer_PageIndexChanging, and ds by BindGrid and the exports.
            Session["dtCustomers"] = dsCustomers;

            if (dgCustomer.Rows.Count != 0) { navigatorSetting(true); }
            else navigatorSetting(false);

            Session["ds"] = dgCustomer.DataSource;
            // Shows the export buttons even when the search returned no rows and
            // navigatorSetting(false) has just hidden them.
            Export.Visible = true;
            Text.Visible = true;
            btnSelectedRecord.Visible = false;

            // The last-page text is taken from PageCount after the first DataBind, and the grid is
            // bound again below with these pager texts.
            dgCustomer.PagerSettings.FirstPageText = "1";

            dgCustomer.PagerSettings.LastPageText = dgCustomer.PageCount.ToString();

            dgCustomer.DataBind();
        }

        /// <summary>
        /// Rebinds the grid from Session["ds"] at its current PageIndex and always shows the
        /// navigation and export buttons; a missing Session value binds an empty grid.
        /// </summary>
        private void BindGrid()
        {
            dgCustomer.DataSource = (DataSet)Session["ds"];
            dgCustomer.DataBind();
            navigatorSetting(true);
        }

        private void dgCustomer_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
        {
            // Sets the requested page and rebinds from the Session copy instead of running the
            // query again.
            dgCustomer.PageIndex = e.NewPageIndex;
            BindGrid();
        }

        /// <summary>
        /// Clears every filter and the grid. SelectedIndex -1 removes the selection, so each
        /// dropdown shows its first item again, which is the prompt.
        /// </summary>
        private void btnReset_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtLicenceNo.Text = "";
            txtName.Text = "";
            ddlBranch.SelectedIndex = -1;
            ddlCustClass.SelectedIndex = -1;
            ddlLicType.SelectedIndex = -1;
            ddlOctroiZone.SelectedIndex = -1;
            ddlFirmList.SelectedIndex = -1;
            ddlCustClass2.SelectedIndex = -1;
            // Clearing the group text is enough to drop that filter, because GetWhereClause also
            // requires the text to be non-empty, even though hdfCustomerid keeps its value.
            txtCustomerGroup.Text = "";
            dgCustomer.DataSource = null;
            dgCustomer.DataBind();
            navigatorSetting(false);
            btnSelectedRecord.Visible = false;
            txtAreaName.Text = "";
            txtAreaID.Text = "";
            txtSelsalixId.Text = "";
        }

        private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // Unboxes CommandArgument directly, so the argument must be a boxed int; a string
            // argument throws InvalidCastException.
            dgCustomer.PageIndex = (int)e.CommandArgument; ;
            BindGrid();
            // Saves the page index, the page count and the number of rows on the current page for
            // btnSelectedRecord_Click to use later.
            Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
            Session["CustMasterPgCount"] = dgCustomer.PageCount;
            Session["OldDataSet"] = dgCustomer.Rows.Count;

            PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Pages is the page count times the rows on the current page. For example, 5 pages
            // with 20 rows shown gives 100, which btnSelectedRecord_Click compares with its saved
            // result size.
            Session["Pages"] = PageCount * Oldds;
        }

        private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgCustomer.PageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
            Session["CustMasterPgCount"] = dgCustomer.PageCount;
            Session["OldDataSet"] = dgCustomer.Rows.Count;

            PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("dgCenterNav_Command", "dgCenterNav_Command");
        }

        private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgCustomer.PageIndex = (int)e.CommandArgument;
            BindGrid();

            Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
            Session["CustMasterPgCount"] = dgCustomer.PageCount;
            Session["OldDataSet"] = dgCustomer.Rows.Count;

            PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("dgRightNav_Command", "dgRightNav_Command");
        }

        /// <summary>
        /// Shows or hides the two export buttons and the four page buttons together.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            Export.Visible = bVal;
            Text.Visible = bVal;
            firstBtnImg.Visible = bVal;
            PrevBtnImg.Visible = bVal;
            nextBtnImg.Visible = bVal;
            lastBtnImg.Visible = bVal;
        }

        /// <summary>
        /// Exports the last search result to a file under ManualExcelsheet and opens it in a popup
        /// window, choosing the writer from the settings table.
        /// </summary>
        private void Export_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strFileHeader = "Customer Master";
            string strFileData = "";
            //Create Unique File Name for each user when they create report     
            string fileName = string.Empty;
            string fileLink = string.Empty;
            string filePath = string.Empty;
            string strFileExtension = string.Empty;
            string strFileNameWithExtension = string.Empty;
            string excelDirectoryFullName = string.Empty;
            string strLinkFileNameWithExtension = string.Empty;
            string strCompanyName = string.Empty;
            bool IsExcel = false;

            con.Open();
            OdbcCommand cm = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'USEEXCELOBJECT'", con);
            object objExcel;
            // USEEXCELOBJECT must hold true or false; any other non-empty text makes
            // Convert.ToBoolean throw, and this part is outside the try block.
            objExcel = cm.ExecuteScalar();
            if (objExcel != null && objExcel != DBNull.Value)
            {
                string strUseExcelObject = objExcel.ToString();

                if (!string.IsNullOrEmpty(strUseExcelObject))
                {
                    IsExcel = Convert.ToBoolean(strUseExcelObject);
                }
            }
            con.Close();

            exp.WriteToLog("ItemMaster.aspx.cs:In Export_Click() Function", "Value of IsExcel -" + IsExcel);
            DataSet ds;

            DataTable dtCustomerMaster = new DataTable();

            try
            {
                // Goes on only when the stored result has at least one row; otherwise it logs and
                // returns without writing a file.
                if (Session["ds"] != null && ((DataSet)Session["ds"]).Tables[0].Rows.Count > 0)
                {
                    ds = (DataSet)Session["ds"];
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        dtCustomerMaster = ds.Tables[0];
                    }
                }
                else
                {
                    exp.WriteToLog("Info - CustomerMaster.aspx.cs :btnExport_Click()", "Record not found in dataset - = " + ((DataSet)Session["ds"]).Tables[0].Rows.Count);
                    return;
                }
                // The name is the user name, "_CustomerMaster_" and a timestamp with a four-digit
                // year, short month name, day, 12-hour clock hour, minutes and seconds.
                fileName = (string)Session["UserName"] + "_CustomerMaster_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                strFileNameWithExtension = fileName + ".xls";
                // A FileExtension setting replaces the default .xls; an empty setting keeps .xls.
                strFileExtension = cmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                if (!string.IsNullOrEmpty(strFileExtension))
                {
                    strFileNameWithExtension = fileName + "." + strFileExtension;
                }
                //Path where file is to be saved
                excelDirectoryFullName = Server.MapPath("~/ManualExcelsheet");
                //full path of the file
                filePath = Path.Combine(excelDirectoryFullName, strFileNameWithExtension);
                //delete the file if it already exists
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                //Link to open the created file
                strLinkFileNameWithExtension = "ManualExcelsheet/" + strFileNameWithExtension;

                exp.WriteToLog("CustomerMaster.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
                exp.WriteToLog("Info - CustomerMaster.aspx.cs :btnExport_Click()", "Value of IsExcel = " + IsExcel);
                strCompanyName = cmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");
                // Excel automation is used only when the extension is xls or xlsx in any letter
                // case and USEEXCELOBJECT is true; in every other case the export helper's string
                // is written.
                if (!string.IsNullOrEmpty(strFileExtension)
                    && (strFileExtension.ToLower() == "xlsx" || strFileExtension.ToLower() == "xls")
                    && IsExcel)
                {
                    GenerateExcelUsingExcelObject(dtCustomerMaster, filePath, strLinkFileNameWithExtension, strCompanyName, strFileHeader, "",
                        "", (string)Session["CriteriaCustMaster"], true, true, string.Empty);
                }
                else
                {
                    strFileData = exp.Export_Master_Excel(System.Configuration.ConfigurationManager.AppSettings["CompName"],
                                                                    cmGen.getPageHeading(Path.GetFileName(Request.Path), 1),
                                                                    (string)Session["CriteriaCustMaster"],
                                                                    "",
                                                                    "",
                                                                    (DataSet)Session["ds"],
                                                                    true,
                                                                    true);

                    // AppendText creates the file when it does not exist, and the earlier delete
                    // makes sure the file holds only this export.
                    StreamWriter sw = File.AppendText(filePath);
                    sw.WriteLine(strFileData);
                    sw.Close();

                    // The popup uses the relative ManualExcelsheet link, and the key
                    // "clientScript" stops a second script from being registered in the same
                    // request.
                    fileLink = "<script language=JavaScript>window.open('" + strLinkFileNameWithExtension + "','CustomerMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fileLink);
                    }
                }
                // Rebinds the grid from Session["ds"] after the export so the current results stay
                // on screen.
                BindGrid();

            }
            catch (Exception execp)
            {
                exp.WriteToLog("CustomerMaster.aspx.cs :Export_Click() event ", execp.ToString());
            }
        }

        /// <summary>
        /// Builds a single-sheet workbook through Excel automation and opens it through the
        /// fileName link. Rows 1 to 5 hold the header lines, row 6 the column names and row 7
        /// onward the data. The workbook is saved to filePath in the finally block even when
        /// filling fails.
        /// </summary>
        private void GenerateExcelUsingExcelObject(DataTable dtExportData, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
        {
            exp.WriteToLog("CustomerMaster.aspx.cs: GenerateExcelUsingExcelObject() Method", isColumnHeader.ToString() + isSrno.ToString() + strDateFormatType);
            //The below logic is to save excel file without opening an existing excel application
            //This way the security issues are sorted
            int i = 0;
            int j = 0;
            int k = 1;

            DataTable dt = dtExportData;
            exp.WriteToLog("CustomerMaster.aspx.cs: GenerateExcelUsingExcelObject() Method", "Dataset to Datatable");
            Excel.Application excelApplication = null;
            Excel.Workbook excelWorkBook = null;
            Excel.Worksheet excelWorkSheet = null;
            object misValue = System.Reflection.Missing.Value;
            // This Excel startup is outside the try block, so a failure here reaches the caller's
            // catch and skips the cleanup in finally.
            excelApplication = new Excel.ApplicationClass();
            excelApplication.DisplayAlerts = false;
            excelApplication.SheetsInNewWorkbook = 1; //This is key property in deciding no of sheet while creation of excel file
            excelWorkBook = excelApplication.Workbooks.Add(misValue);
            excelWorkSheet = (Excel.Worksheet)excelWorkBook.Worksheets.get_Item(1);
            string saveAsExcelPath = filePath;
            if (File.Exists(saveAsExcelPath))
            {
                File.Delete(saveAsExcelPath);
            }
            string saveAsNewExcelPath = fileName;
            try
            {
                // Only copies and logs the style strings from Session; none of them are applied to
                // the sheet.
                fetchExcelCss();
                //Get Header Information
                string[] headerinfo = { CName, ReportTitle, "Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
                // Has one more row than there are header entries. Empty entries are skipped and
                // the rest are packed upward; with Control and WC empty this gives company, title,
                // generated time and criteria in rows 1 to 4.
                string[,] arrHeaderInfo = new string[headerinfo.Length + 1, 1];
                // Has one more row than the data, so the last row of the array stays null,
                // matching the one-row-taller target range written below.
                object[,] arrRowValues = new object[dt.Rows.Count + 1, dt.Columns.Count];
                string[,] arrColumnNames = new string[1, dt.Columns.Count];
                //Header Information
                foreach (string strDetails in headerinfo)
                {
                    if (!string.IsNullOrEmpty(strDetails))
                    {
                        arrHeaderInfo[i, j] = strDetails;
                        i++;
                    }
                }

                //Get ColumnNames
                arrColumnNames = GetColumnNameData(arrColumnNames, dt);

                //Get RowValues
                arrRowValues = GetRowsData(arrRowValues, dt);

                //Get Header RowsSection - Styling
                excelWorkSheet.get_Range("A1", excelWorkSheet.get_Range(excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[headerinfo.Length, 1])).Value2 = arrHeaderInfo;
                excelWorkSheet.get_Range("A1", excelWorkSheet.get_Range(excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[headerinfo.Length, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                excelWorkSheet.get_Range("A1", excelWorkSheet.get_Range(excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[headerinfo.Length, 1])).Font.Bold = true;

                // Merges rows 1 to 5 across every data column so each header line spans the width
                // of the table.
                excelWorkSheet.get_Range(excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[1, dt.Columns.Count]).Merge(Type.Missing); //CompanyName
                excelWorkSheet.get_Range(excelWorkSheet.Cells[2, 1], excelWorkSheet.Cells[2, dt.Columns.Count]).Merge(Type.Missing);
                excelWorkSheet.get_Range(excelWorkSheet.Cells[3, 1], excelWorkSheet.Cells[3, dt.Columns.Count]).Merge(Type.Missing);
                excelWorkSheet.get_Range(excelWorkSheet.Cells[4, 1], excelWorkSheet.Cells[4, dt.Columns.Count]).Merge(Type.Missing);
                excelWorkSheet.get_Range(excelWorkSheet.Cells[5, 1], excelWorkSheet.Cells[5, dt.Columns.Count]).Merge(Type.Missing);
                //GetColumnsHeader
                k = 6;
                excelWorkSheet.get_Range(excelWorkSheet.Cells[k, 1], excelWorkSheet.Cells[k, dt.Columns.Count]).Value2 = arrColumnNames;
                excelWorkSheet.get_Range(excelWorkSheet.Cells[k, 1], excelWorkSheet.Cells[k, dt.Columns.Count]).Font.Bold = true;
                excelWorkSheet.get_Range(excelWorkSheet.Cells[k, 1], excelWorkSheet.Cells[k, dt.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Orange);
                excelWorkSheet.get_Range(excelWorkSheet.Cells[k, 1], excelWorkSheet.Cells[k, dt.Columns.Count]).Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                //Get Rows Info
                k++;
                // The data range runs from row 7 to row Rows + 7. For example, 10 rows and 4
                // columns write A7:D17, where row 17 receives the empty extra array row.
                excelWorkSheet.get_Range(excelWorkSheet.Cells[k, 1], excelWorkSheet.Cells[dt.Rows.Count + k, dt.Columns.Count]).Value2 = arrRowValues;
                excelWorkSheet.get_Range(excelWorkSheet.Cells[k, 1], excelWorkSheet.Cells[dt.Rows.Count + k, dt.Columns.Count]).EntireColumn.AutoFit();
                // Borders stop at row Rows + 6, the last real data row, so the empty extra row
                // gets no border.
                excelWorkSheet.get_Range(excelWorkSheet.Cells[k, 1], excelWorkSheet.Cells[dt.Rows.Count + (k - 1), dt.Columns.Count]).Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                exp.WriteToLog("CustomerMaster.aspx.cs: GenerateExcelUsingExcelObject() Method - After Excel Creation", System.DateTime.Now.ToString());

                string fileLink = "<script language=JavaScript>window.open('" + saveAsNewExcelPath + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fileLink);
                }

                exp.WriteToLog("CustomerMaster.aspx.cs: GenerateExcelUsingExcelObject() Method", saveAsNewExcelPath + " Excel downloaded successfully");
            }
            catch (Exception execp)
            {
                exp.WriteToLog("CustomerMaster.aspx.cs: GenerateExcelUsingExcelObject() Method - Excel downloaded failed", execp.ToString());
            }
            finally
            {
                // Closes with SaveChanges true and filePath as the file name, so the workbook is
                // written to disk here, before Excel is told to quit.
                excelWorkBook.Close(true, saveAsExcelPath, Type.Missing);
                excelApplication.Workbooks.Close();
                excelApplication.DisplayAlerts = true;
                excelApplication.Quit();
                // Releases the COM wrappers after Quit, so the Excel process is not held open by
                // references left in this page.
                releaseObject(excelApplication);
                releaseObject(excelWorkBook);
                releaseObject(excelWorkSheet);
            }
        }

        /// <summary>
        /// Copies each cell into a row of the array, in column order. Text that double.TryParse
        /// accepts under the current culture becomes a number, and values containing a dot are
        /// rounded to 3 decimals, so "12.34567" becomes 12.346 and "42" becomes 42.0.
        /// </summary>
        private object[,] GetRowsData(object[,] arrRowValues, DataTable dtData)
        {
            int k = 0;
            double result;
            string str = string.Empty;
            try
            {
                foreach (DataRow row in dtData.Rows)
                {
                    int r = 0;
                    foreach (DataColumn col in dtData.Columns)
                    {
                        str = row[col].ToString();
                        if (!string.IsNullOrEmpty(str) && double.TryParse(str, out result))
                        {
                            if (str.Contains("."))
                            {
                                arrRowValues[k, r] = Math.Round(Convert.ToDouble(str, CultureInfo.CurrentCulture), 3);
                            }
                            else
                            {
                                arrRowValues[k, r] = Convert.ToDouble(str);
                            }
                        }
                        else if (!string.IsNullOrEmpty(str) && str.Contains("ZZZZZ:"))
                        {
                            // Removes the "ZZZZZ:" marker and keeps the rest as trimmed text, so
                            // "ZZZZZ:00123" is stored as the string "00123".
                            arrRowValues[k, r] = str.Replace("ZZZZZ:", "").Trim();
                        }
                        else if (!string.IsNullOrEmpty(str))
                        {
                            arrRowValues[k, r] = str.Trim();
                        }
                        else
                        {
                            // Null and empty cells become empty strings, which leaves the cell
                            // blank.
                            arrRowValues[k, r] = string.Empty;
                        }

                        r = r + 1;
                    }
                    k = k + 1;
                }
                return arrRowValues;
            }
            catch (Exception execp)
            {
                exp.WriteToLog("CustomerMaster.aspx.cs :GetRowsData()", execp.StackTrace.ToString());
                exp.WriteToLog("CustomerMaster.aspx.cs :GetRowsData()", execp.Message.ToString());
                // Returns null after logging when copying fails, so the caller's data range
                // receives null.
                return null;
            }
        }

        private string[,] GetColumnNameData(string[,] arrColumnNames, DataTable dtData)
        {
            int c = 0;
            try
            {
                foreach (DataColumn col in dtData.Columns)
                {
                    // Writes each column name into row 0 at the same position it has in the
                    // DataTable.
                    arrColumnNames[0, c] = dtData.Columns[c].ColumnName;
                    c = c + 1;
                }
            }
            catch (Exception execp)
            {
                exp.WriteToLog("CustomerMaster.aspx.cs :GetColumnNameData()", execp.StackTrace.ToString());
                exp.WriteToLog("CustomerMaster.aspx.cs :GetColumnNameData()", execp.Message.ToString());
            }
            return arrColumnNames;

        }
        private void fetchExcelCss()
        {
            // Concatenating a missing Session value gives an empty string, so an absent key still
            // produces a pair of double quotes.
            excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";

            exp.WriteToLog("fetchExcelCss", excelHeader + " " + excelTitle + " " + excelTD + " " + excelTotal + " " + excelMainHeader + " " + excelTable);
        }

        /// <summary>
        /// Releases a COM wrapper and logs any failure instead of throwing; setting exbook to null
        /// only clears this method's own copy of the reference.
        /// </summary>
        private void releaseObject(object exbook)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
                exbook = null;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("", ex.Message.ToString());
            }
            finally
            {
                // Runs a full collection after each release, so each of the three cleanup calls
                // forces one collection.
                GC.Collect();
            }
        }

        /// <summary>
        /// Streams the last search result as a .txt download built by the export helper from
        /// Session["ds"], so a search must have run first.
        /// </summary>
        private void Text_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strFileName = (string)Session["UserName"] + "_CustomerMaster_" + System.DateTime.Now.ToString("yyyyMMMddhhmmss") + ".txt";
            string strFileHeader = "Customer Master";
            string strFileData = "";
            string strFileExtension = "plain"; // "plain" for .txt, "csv" for .txt seperated with ","
            exp = new Export();
            // Clears the buffered page output, so the response body holds only the exported text.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
            Response.Charset = "";

            Response.ContentType = "application/vnd." + strFileExtension;

            strFileData = "";
            strFileData = exp.Export_To_Text(System.Configuration.ConfigurationManager.AppSettings["CompName"],
                                                            strFileHeader,
                                                            "",
                                                            "",
                                                            "",
                                                            (DataSet)Session["ds"],
                                                            true,
                                                            true);
            Response.Write(strFileData);
            // Response.End stops the request by throwing ThreadAbortException once the text has
            // been written.
            Response.End();
            Export.Attributes.Add("onclick", "self.close()");
            BindGrid();
        }
        /// <summary>
        /// Temporary values that the navigation command handlers use to compute Session["Pages"].
        /// </summary>
        int Oldds;
        int PageCount;
        /// <summary>
        /// Runs the search again with the current filters and then tries to keep the user on the
        /// page they were viewing, even though rows may have been added or removed since.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string whereClause = GetWhereClause();
            //Name contains in Where Clause
            string nameClause = "";
            if (txtName.Text != "")
            {
                nameClause = " and NAME Like ''%" + EscapeNestedQuotes(txtName.Text) + "%''";
                Criteria = Criteria + "Name Like " + txtName.Text + ",";
            }

            int dssiz, OldIndex, rowcount, pagecount, lastpageindex, remainder, lastpgindex, Nchk;
            // Reads the result size saved by the previous run of this handler; Session is only
            // updated with the new size further down, so dssiz describes the earlier result.
            dssiz = Convert.ToInt32(Session["SessiondsSELECT"]);
            OldIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
            rowcount = Convert.ToInt32(Session["RowCount"]);
            pagecount = Convert.ToInt32(Session["CustMasterPgCount"]);
            lastpageindex = pagecount - 1;

            whereClause = "exec prFetchCustomerMaster '" + EscapeQuotes((string)Session["UserId"]) + "','" + whereClause + "','" + nameClause + "'";

            DataSet dsCustomers = cmCust.Search(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], whereClause);
            dgCustomer.DataSource = dsCustomers;
            dgCustomer.DataBind();

            Session["dtCustomers"] = dsCustomers;
            // Saves the new row count so the next run of this handler can compare against it.
            Session["SessiondsSELECT"] = dsCustomers.Tables[0].Rows.Count;

            //For Navigation
            if (rowcount == 0)
                remainder = 0;
            else
                remainder = dssiz % rowcount;

            Nchk = Convert.ToInt32(Session["Pages"]);


            // A previous result smaller than one page means there was only one page, so the first
            // page is shown.
            if (dssiz < rowcount)
            {
                //For Navigation
                dgCustomer.PageIndex = 0;
                dgCustomer.DataBind();
            }
            else if (OldIndex < lastpageindex)
            {
                //For Navigation
                dgCustomer.PageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
                dgCustomer.DataBind();
            }
            else if (remainder == 0)
            {
                lastpgindex = OldIndex - 1;
                // The old index was 0, so there is no earlier page to move to and the same index
                // is kept.
                if (lastpgindex < 0)
                {
                    //For Navigation
                    dgCustomer.PageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
                    dgCustomer.DataBind();
                }
                else if (dssiz == Nchk)
                {
                    dgCustomer.PageIndex = OldIndex;
                    dgCustomer.DataBind();

                    //For Navigation
                    Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
                }
                else
                {
                    dgCustomer.PageIndex = OldIndex - 1;
                    dgCustomer.DataBind();

                    //For Navigation
                    Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
                }
            }
            else
            {
                //For Navigation
                dgCustomer.PageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
                dgCustomer.DataBind();
            }

            if (dgCustomer.Rows.Count != 0) navigatorSetting(true);
            else navigatorSetting(false);

            // Replaces the stored result, so later paging and exports use the refreshed data.
            Session["ds"] = dsCustomers;
            Export.Visible = true;
            Text.Visible = true;
        }

        /// <summary>
        /// Writes a script that opens the area tree popup with the user's area id and the typed
        /// area id. Response.Write runs during the click event, so this script is emitted ahead of
        /// the rendered page markup.
        /// </summary>
        protected void MyLnkButton_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            String strpath;
            // The area id is URL-encoded first and then JavaScript-string-encoded, because it is
            // placed inside a single-quoted string in the script. Session["UserAreaID"] must be
            // set, or ToString throws.
            strpath = "ViewAreaTreeImage.aspx?parentName=CustomerMaster&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(txtAreaID.Text));
            string s = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + strpath + "';mywin.focus();</script>";
            Response.Write(s);

        }

        /// <summary>
        /// Hides columns 1 and 2 in the header and in each data row, and turns column 3 into a link
        /// that opens the detail popup with those two hidden values.
        /// </summary>
        protected void dgCustomer_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.Header)
            {
                e.Row.Cells[1].Visible = false;
                e.Row.Cells[2].Visible = false;
            }
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                System.Web.UI.WebControls.HyperLink lnkstock = new System.Web.UI.WebControls.HyperLink();

                string sId = e.Row.Cells[1].Text;
                string sUID = e.Row.Cells[2].Text;
                // Builds the popup URL from the text of cells 1 and 2, so the grid's column order
                // must keep those two values in positions 1 and 2.
                lnkstock.Attributes.Add("onclick", "window.open('CustomerDetails.aspx?ID=" + sId + " &UID=" + sUID + "','OpenPop','width=1020,height=500,left=0,top=0,resizable=no,scrollbars=no');");
                lnkstock.NavigateUrl = "#";
                lnkstock.Text = e.Row.Cells[3].Text;
                // Once a cell has child controls it renders them instead of its Text, so the link
                // copies the cell text to keep the same label.
                e.Row.Cells[3].Controls.Add(lnkstock);

                e.Row.Cells[1].Visible = false;
                e.Row.Cells[2].Visible = false;
            }

        }

        protected void dgCustomer_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Negative page indices are ignored. The grid is rebound only when dtCustomers holds a
            // result; otherwise only the index changes.
            if (e.NewPageIndex >= 0)
            {

                dgCustomer.PageIndex = e.NewPageIndex;
                if (Session["dtCustomers"] != null)
                {
                    DataSet dscustomerDetails = (DataSet)Session["dtCustomers"];
                    dgCustomer.DataSource = dscustomerDetails;
                    dgCustomer.DataBind();
                }
            }
        }
        protected void firstBtnImg_Click(object sender, ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Always moves to the first page, index 0, and rebinds from Session.
            int pagecount = 0;
            dgCustomer.PageIndex = pagecount;
            BindGrid();
        }
        protected void nextBtnImg_Click(object sender, ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            int pagecount = dgCustomer.PageIndex + 1;
            // Moves forward only while the new index is below PageCount. For example, on the last
            // of 5 pages, index 4 + 1 = 5 is not below 5, so nothing happens.
            if ((pagecount != -1) && (pagecount < dgCustomer.PageCount))
            {
                dgCustomer.PageIndex = pagecount;
                BindGrid();
            }

        }
        protected void lastBtnImg_Click(object sender, ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // With no pages, PageCount - 1 is -1, which the check below rejects, so the grid is
            // not rebound.
            int pagecount = dgCustomer.PageCount - 1;
            if ((pagecount != -1) && (pagecount < dgCustomer.PageCount))
            {
                dgCustomer.PageIndex = pagecount;
                BindGrid();
            }
        }
        protected void PrevBtnImg_Click(object sender, ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            int pagecount = dgCustomer.PageIndex - 1;
            // Moving back from page 0 gives -1, which the check rejects, so the grid stays on the
            // first page.
            if ((pagecount != -1) && (pagecount < dgCustomer.PageCount))
            {
                dgCustomer.PageIndex = pagecount;
                BindGrid();
            }
        }

    }
}
