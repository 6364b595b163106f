/*
 * Serves a page where a user reviews and edits the classification values of an asset or asset
 * type, after checking that the user may open the page. Page_Load checks access, then loads
 * classification rows into a DataTable that is kept in Session["dtCliassification"] across
 * requests. CreateDynamicControls turns each row into a label and an input control inside
 * TextBoxPlaceHolder. It runs on every request, including postbacks, so posted values can bind to
 * the rebuilt controls. ConfirmButton_Click walks those controls in the order they were added,
 * checks each value against the row's DataType through IsValid, and writes it into NewValue. On
 * success it stores the table back in Session and emits script that clicks ConfirmButton on the
 * opener window and closes this one.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace pridaTia
{
    public class AssetConfiguration : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected UserControl_RedirectToLogin ucId;
        protected PlaceHolder TextBoxPlaceHolder;
        protected Table tbl;
        protected Label lblErrorMsg;
        protected Button ConfirmButton;
        protected HtmlForm Form1;
        protected string Group;
        protected string Id;
        protected string FormName;
        protected OdbcDataReader rdr;
        protected string strLoginId;
        private OdbcCommand cm;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;

        /// <summary>
        /// Shared by the adapter fills in Page_Load and by the lookup queries in
        /// CreateDynamicControls, which replace it with a new DataSet.
        /// </summary>
        private System.Data.DataSet dsConfig = new System.Data.DataSet();
        protected string connectionString = string.Empty;
        protected Brands brands = new Brands();
		private GenClass dmGen = new GenClass();
        protected Export exp = new Export();
        protected AreaTree areaObj = new AreaTree();
        private string strQuery = string.Empty;
        private string strDataType = string.Empty;
        private string strDataValues = string.Empty;
        private string strLabelName = string.Empty;
        private string strClassificationId = string.Empty;
        private string strOldValue = string.Empty;
        private string strNewValue = string.Empty;
        private DataTable dtClassificationValues = new DataTable();

        private Export export = new Export();
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        /// <summary>
        /// Placeholders only; CreateDynamicControls assigns fresh instances for every
        /// classification row.
        /// </summary>
        TableRow row = new TableRow();
        TableCell cell = new TableCell();
        Label label = new Label();

        protected string valuesBeforeOperation = "";
        protected string valuesAfterOperation = "";

        protected Dictionary<string, string> dictSpecification
            = new Dictionary<string, string>();



        /// <summary>
        /// Working table of classification rows, with columns Id, Classification, DataType, Value,
        /// NewValue and OldValue. Row index i matches the "lb" + i label ID that
        /// ConfirmButton_Click parses.
        /// </summary>
        DataTable dtCliassification = new DataTable();
        protected OdbcDataAdapter da = new OdbcDataAdapter();

        /// <summary>
        /// Selects which login page the error path in Page_Load redirects to.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set when Page_Load redirects with endResponse false, which lets the page lifecycle and
        /// click events still run; ConfirmButton_Click checks this flag and returns early.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Checks access first, then on the first request fills Session["dtCliassification"]; on
        /// every request it rebuilds the controls from that table.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath with all slashes removed is the key looked up in CONTROLMASTER.Url,
                // e.g. "/AssetConfiguration.aspx" becomes "AssetConfiguration.aspx".
                String fullURL = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                //Access Rights
                String strQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = fullURL.Replace(@"/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = fullURL.Replace(@"/", "");

                // Access is granted when the user has a rights row for this page, or when the page
                // has no CONTROLMASTER entry at all; only a registered page without a rights row
                // is refused.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    export.WriteToLog("AssetConfiguration.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
                }
                else
                {
                    export.WriteToLog("AssetConfiguration.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                // The connection is closed here, yet the adapters below still use it;
                // OdbcDataAdapter.Fill opens a closed connection for the fill and closes it again.
                conUrl.Close();
            }
            catch (Exception ex)
            {
                // Any failure in the access check, such as a missing LoginId or a database error,
                // sends the user to a login page instead of showing the form.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");

                }
                export.WriteToLog("AssetConfiguration.aspx.cs :Page Load ", ex.ToString());
            }

            connectionString = ConfigurationManager.AppSettings["ConnectionString"];

            if (!IsPostBack)
            {
                //Get the Already Selected CLassification , if Any
                DataRow[] select = null;
                // Rows with a non-empty NewValue mean the user already confirmed values earlier in
                // this session. In that case the saved table is reused as is and no database query
                // runs, so earlier edits are kept.
                if (Session["dtCliassification"] != null)
                {
                    dtCliassification = (DataTable)Session["dtCliassification"];
                    if (dtCliassification.Rows.Count > 0)
                    {
                        select = dtCliassification.Select("newvalue<>''");
                    }
                }

                //Get the Asset Type Classification From the Asset Type Id
                if (!(string.IsNullOrEmpty(Request.QueryString["AssetTypeId"])) && !(Request.QueryString["AssetTypeId"] == ""))
                {
                    if (select == null || select.Length == 0)
                    {
                        strQuery = "select AssetClassificationId as Id,LabelName as Classification,DataType,Value,Sequence,'' as NewValue,'' as OldValue"
                                + "  from AssetTypeClassificationMapping where Assettypeid=? order by Sequence";

                        cm = new OdbcCommand(strQuery, conUrl);
                        cm.Parameters.Add(new OdbcParameter("Assettypeid", OdbcType.VarChar)).Value = Request.QueryString["AssetTypeId"].ToString();
                        da = new OdbcDataAdapter(cm);
                        da.Fill(dsConfig);
                        dtCliassification = dsConfig.Tables[0];
                    }
                }
                //if Asset Id is Supplied then Get The Classification Based on Asset Id
                if (!(string.IsNullOrEmpty(Request.QueryString["AssetId"])) && !(Request.QueryString["AssetId"] == ""))
                {
                    if (select == null || select.Length == 0)
                    {
                        strQuery = "select distinct AssetDetails.id as AssetDetailsID,ACM.AssetClassificationID as Id,LabelName as Classification"
                              + " , ClassificationValue as OldValue,DataType,Value,Sequence,'' as NewValue from AssetTypeClassificationMapping ACM"
                              + ",AssetDetails where assetid=? and cast(ACM.AssetClassificationID as int)=AssetDetails.ClassificationID";
                        cm = new OdbcCommand(strQuery, conUrl);
                        cm.Parameters.Add(new OdbcParameter("assetid", OdbcType.Int)).Value = Request.QueryString["AssetId"].ToString();
                        da = new OdbcDataAdapter(cm);
                        da.Fill(dsConfig);
                        dtCliassification = dsConfig.Tables[0];
                    }
                }
                // Stored even when no query ran, so CreateDynamicControls and later postbacks
                // always read the table from Session.
                Session["dtCliassification"] = dtCliassification;
                CreateDynamicControls();
            }
            else
            {
                CreateDynamicControls();
            }
        }

        /// <summary>
        /// Builds one label plus one input control per row of the session table. The kind of
        /// control depends on the row's Value column, checked in this order: an empty Value gives a
        /// text box, a ":" gives a drop-down, a "|" gives a multi-select list box, and "&lt;!&gt;"
        /// with a non-empty Id gives a drop-down filled from a query. A Value with both ":" and "|"
        /// is treated as ":".
        /// </summary>
        public void CreateDynamicControls()
        {
            List<string> TextBoxIdCollection = new List<string>();
            dtCliassification = (DataTable)Session["dtCliassification"] ?? new DataTable();
            if (dtCliassification.Rows.Count > 0)
            {
                row = new TableRow();
                cell = new TableCell();
                label = new Label();

                // The per-row order in the placeholder is label, space, input control, line break.
                // ConfirmButton_Click relies on each label coming just before its input.
                for (int i = 0; i < dtCliassification.Rows.Count; i++)
                {

                    var ltLineBreak = new LiteralControl("&nbsp;");
                    var ltLineBreak2 = new LiteralControl("<br />");
                    strDataType = dtCliassification.Rows[i]["DataType"].ToString();
                    strDataValues = dtCliassification.Rows[i]["Value"].ToString();
                    strOldValue = dtCliassification.Rows[i]["OldValue"].ToString();
                    strNewValue = dtCliassification.Rows[i]["NewValue"].ToString();
                    strClassificationId = dtCliassification.Rows[i]["Id"].ToString();

                    row = new TableRow();
                    row.EnableViewState = true;
                    row.Attributes.Add("runat", "server");
                    cell = new TableCell();
                    label = new Label();
                    // The numeric suffix after "lb" is the row index that ConfirmButton_Click
                    // reads back with Substring(2).
                    label.ID = "lb" + i;
                    label.CssClass = "tblLabel";
                    label.Width = 160;
                    label.Text = dtCliassification.Rows[i]["Classification"].ToString();

                    cell.Controls.Add(label);
                    row.Cells.Add(cell);
                    // Adding the label and input to the placeholder is what puts them on the page;
                    // the TableRow and TableCell built alongside are never added to the page in
                    // this method.
                    TextBoxPlaceHolder.Controls.Add(label);
                    TextBoxPlaceHolder.Controls.Add(ltLineBreak);
                    cell = new TableCell();
                    if (string.IsNullOrEmpty(strDataValues))
                    {
                        TextBox tb = new TextBox();

                        tb.CssClass = "txtbox";
                        tb.EnableViewState = true;
                        tb.ID = "txt" + i;
                        tb.Width = 181;
                        tb.Attributes.Add("autocomplete", "off");
                        // A non-empty NewValue always wins, and OldValue is shown only when
                        // nothing new was entered; the same rule is used for every control type
                        // below.
                        if ((!string.IsNullOrEmpty(strOldValue)) && (string.IsNullOrEmpty(strNewValue)))
                        {
                            tb.Text = strOldValue;
                        }
                        else if (!string.IsNullOrEmpty(strNewValue))
                        {
                            tb.Text = strNewValue;
                        }
                        cell.Controls.Add(tb);
                        row.Cells.Add(cell);
                        TextBoxIdCollection.Add(tb.ID);
                        TextBoxPlaceHolder.Controls.Add(tb);
                    }
                    else
                    {

                        if (strDataValues.Contains(":"))
                        {
                            DropDownList ddl = new DropDownList();
                            // Each piece becomes both the text and the value of an item, e.g.
                            // "Yes:No" gives two items, "Yes" and "No".
                            string[] DLValues = (strDataValues).Split(':');
                            DataTable dtt = new DataTable();
                            dtt.Columns.Add("Id", typeof(string));
                            dtt.Columns.Add("Name", typeof(string));
                            for (int j = 0; j < DLValues.Length; j++)
                            {
                                dtt.Rows.Add(Convert.ToString(DLValues[j]), Convert.ToString(DLValues[j]));
                            }
                            ddl.DataSource = dtt;
                            ddl.DataTextField = "Id";
                            ddl.DataValueField = "Name";
                            ddl.DataBind();
                            if ((!string.IsNullOrEmpty(strOldValue)) && (string.IsNullOrEmpty(strNewValue)))
                            {
                                ddl.SelectedValue = strOldValue;
                            }
                            else if (!string.IsNullOrEmpty(strNewValue))
                            {
                                ddl.SelectedValue = strNewValue;
                            }
                            ddl.Width = 180;
                            cell.Controls.Add(ddl);
                            row.Controls.Add(cell);
                            TextBoxIdCollection.Add(ddl.ID);
                            TextBoxPlaceHolder.Controls.Add(ddl);
                        }
                        else if (strDataValues.Contains("|"))
                        {

                            // Same one-to-one text and value mapping as the drop-down, e.g.
                            // "A|B|C" gives three items, any number of which can be selected.
                            string[] LBValues = (strDataValues).Split('|');
                            ListBox lbox = new ListBox();
                            lbox.ID = "lbox" + i; // Mono renders no name (so posts no choice) for a list box without an ID
                            DataTable dt = new DataTable();
                            dt.Columns.Add("Id", typeof(string));
                            dt.Columns.Add("Name", typeof(string));
                            for (int k = 0; k < LBValues.Length; k++)
                            {
                                dt.Rows.Add(Convert.ToString(LBValues[k]), Convert.ToString(LBValues[k]));
                            }
                            if (lbox != null)
                            {
                                lbox.DataSource = dt;
                                lbox.DataTextField = "Id";
                                lbox.DataValueField = "Name";
                                lbox.DataBind();
                                lbox.SelectionMode = ListSelectionMode.Multiple;
                                if ((!string.IsNullOrEmpty(strOldValue)) && (string.IsNullOrEmpty(strNewValue)))
                                {
                                    // A stored multi-selection is a comma-joined list, as built by
                                    // ConfirmButton_Click. Each part is matched against the item
                                    // values, so "A,C" selects A and C.
                                    if (strOldValue.Contains(","))
                                    {
                                        string[] KeyList = (strOldValue).Split(',');
                                        for (int m = 0; m < KeyList.Length; m++)
                                        {
                                            foreach (ListItem lItem in lbox.Items)
                                            {
                                                if (KeyList[m] == lItem.Value)
                                                {
                                                    lbox.Items[lbox.Items.IndexOf(lItem)].Selected = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Setting SelectedValue after DataBind to a value that is
                                        // not in the list throws ArgumentOutOfRangeException.
                                        lbox.SelectedValue = strOldValue;
                                    }

                                }
                                else if (!string.IsNullOrEmpty(strNewValue))
                                {
                                    if (strNewValue.Contains(","))
                                    {
                                        string[] KeyList = (strNewValue).Split(',');
                                        for (int n = 0; n < KeyList.Length; n++)
                                        {
                                            foreach (ListItem lItem in lbox.Items)
                                            {
                                                if (KeyList[n] == lItem.Value)
                                                {
                                                    lbox.Items[lbox.Items.IndexOf(lItem)].Selected = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        lbox.SelectedValue = strNewValue;
                                    }
                                }
                                lbox.Width = 180;
                                cell.Controls.Add(lbox);
                                row.Controls.Add(cell);
                                TextBoxIdCollection.Add(lbox.ID);
                                TextBoxPlaceHolder.Controls.Add(lbox);
                            }
                        }
                        else if (strDataValues.Contains("<!>") && (!string.IsNullOrEmpty(strClassificationId)))
                        {

                            dtClassificationValues = new DataTable();

                            string[] arrRemoveCase = null;
                            // Splits on each of the characters '<', '!' and '>', not on the
                            // sequence, so none of the parts may contain them. E.g.
                            // "T.Id<!>T.Name<!>T.Active=1" gives ["T.Id", "T.Name", "T.Active=1"].
                            string[] arrValues = strDataValues.Split(new char[] { '<', '!', '>' },
                                StringSplitOptions.RemoveEmptyEntries);

                            // The text before the first '.' of the third part is used as the table
                            // name: "T" in the example above, giving "select T.Id, T.Name from T
                            // where  T.Active=1".
                            arrRemoveCase = (arrValues[2]).Split('.');

                            strQuery = "select " + arrValues[0].ToString() + ", "
                                     + arrValues[1].ToString() + " from "
                                     + arrRemoveCase[0].ToString() + " where  " + arrValues[2].ToString();

                            dsConfig = dmGen.ExecuteSQL(connectionString, strQuery);
                            dtClassificationValues = dsConfig.Tables[0];

                            DropDownList ddl = new DropDownList();
                            ddl.DataSource = dtClassificationValues;
                            // The lookup query must return columns named Id and Name for this
                            // binding to work.
                            ddl.DataValueField = "Id";
                            ddl.DataTextField = "Name";
                            ddl.DataBind();
                            ddl.Width = 180;
                            if ((!string.IsNullOrEmpty(strOldValue)) && (string.IsNullOrEmpty(strNewValue)))
                            {
                                ddl.SelectedValue = strOldValue;
                            }
                            else if (!string.IsNullOrEmpty(strNewValue))
                            {
                                ddl.SelectedValue = strNewValue;
                            }
                            cell.Controls.Add(ddl);
                            row.Controls.Add(cell);
                            TextBoxIdCollection.Add(ddl.ID);
                            TextBoxPlaceHolder.Controls.Add(ddl);
                        }
                    }
                    TextBoxPlaceHolder.Controls.Add(ltLineBreak2);
                }
                // Saved into ViewState through the property below after all rows are built.
                this.TextBoxIdCollection = TextBoxIdCollection;
            }
        }
        /// <summary>
        /// Backed by ViewState, and returns a new empty list when nothing has been stored yet.
        /// </summary>
        private List<string> TextBoxIdCollection
        {
            get
            {
                var value = ViewState["TextBoxIdCollection"] as List<string>;
                return value == null ? new List<string>() : value;
            }

            set
            {
                ViewState["TextBoxIdCollection"] = value;
            }
        }

        /// <summary>
        /// Runs after Page_Load has rebuilt the controls, so dtCliassification holds the session
        /// table and the controls hold the posted values.
        /// </summary>
        protected void ConfirmButton_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            int i = 0;
            string strFinalValue = string.Empty;
            bool isValid = true;

            // The index i comes from the most recent label, so each input control writes to the
            // row of the label just before it. The increment after each input is overwritten by
            // the next label.
            foreach (var item in this.TextBoxPlaceHolder.Controls)
            {
                if (item is Label)
                {
                    // E.g. the ID "lb3" gives row 3.
                    i = Convert.ToInt32(((Label)item).ID.Substring(2));
                }
                if (item is TextBox)
                {
                    strLabelName = dtCliassification.Rows[i]["Classification"].ToString();
                    strDataType = dtCliassification.Rows[i]["DataType"].ToString();
                    strFinalValue = ((TextBox)item).Text;
                    // Validation stops at the first invalid value. Rows already updated keep their
                    // NewValue in memory, but the table is saved to Session only when every value
                    // passes.
                    if (IsValid(strFinalValue, strDataType))
                    {
                        dtCliassification.Rows[i]["NewValue"] = strFinalValue;
                    }
                    else
                    {
                        isValid = false;
                        break;
                    }
                    i++;
                }
                else if (item is DropDownList)
                {
                    strLabelName = dtCliassification.Rows[i]["Classification"].ToString();
                    strDataType = dtCliassification.Rows[i]["DataType"].ToString();
                    strFinalValue = ((DropDownList)item).SelectedValue.ToString();
                    if (IsValid(strFinalValue, strDataType))
                    {
                        dtCliassification.Rows[i]["NewValue"] = strFinalValue;
                    }
                    else
                    {
                        isValid = false;
                        break;
                    }
                    i++;
                }
                else if (item is ListBox)
                {
                    strLabelName = dtCliassification.Rows[i]["Classification"].ToString();
                    strDataType = dtCliassification.Rows[i]["DataType"].ToString();

                    strFinalValue = string.Empty;
                    ListBox currentListBox = (ListBox)item;
                    foreach (ListItem lItem in currentListBox.Items)
                    {
                        if (lItem.Selected)
                        {
                            // ListItem.ToString returns the item text, which equals its value
                            // here. So selecting A and C yields "A,C" after the trailing comma is
                            // trimmed, the same format the list box restore code splits.
                            strFinalValue = strFinalValue + lItem.ToString() + ",";
                        }
                    }
                    if (strFinalValue.Length > 0)
                    {
                        strFinalValue = strFinalValue.Substring(0, strFinalValue.Length - 1);
                    }
                    if (IsValid(strFinalValue, strDataType))
                    {
                        dtCliassification.Rows[i]["NewValue"] = strFinalValue;
                    }
                    else
                    {
                        isValid = false;
                        break;
                    }
                    i++;
                }

            }
            if (!isValid)
            {
                // strDataType holds the lowercased type at this point, because IsValid overwrites
                // that field.
                lblErrorMsg.Text = "Invalid data for " + strLabelName + ", data type required is " + strDataType;
                return;
            }
            else
            {
                Session["dtCliassification"] = dtCliassification;
                // The opener's ConfirmButton is clicked so that the parent page can pick up the
                // updated table from Session, and then this popup closes itself.
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ConfirmButton').click();"
             + Session["dtCliassification"] + "}</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

            }

        }

        //Validate Input Strings with Data Type
        protected bool IsValid(string value, string DataType)
        {
            bool results = true;
            // Also overwrites the shared strDataType field used by ConfirmButton_Click's error
            // message.
            strDataType = DataType.ToLower();
            int DataTypeLength = 0;

            //Validate For Int
            if (strDataType == "int")
            {
                results = IsNumber(value);
            }

            if (strDataType.Contains("varchar"))
            {
                // For "varchar(50)" the start is 8 and the end is 10, so the limit is 50. Without
                // parentheses IndexOf returns -1, the start becomes 0, the limit parses to 0, and
                // no length check is applied.
                int startIndex = DataType.IndexOf("(") + "(".Length;
                int endIndex = DataType.LastIndexOf(")");
                if (startIndex > 0 && endIndex > startIndex)
                {
                    DataType = DataType.Substring(startIndex, endIndex - startIndex);
                }

                int.TryParse(DataType, out DataTypeLength);
                if (DataTypeLength != 0)
                {
                    if (value.Length > DataTypeLength)
                    {
                        results = false;
                    }

                }
            }

            //Validate For Numeric
            if (strDataType.Contains("numeric"))
            {
                decimal dValue = 0;
                // Only parseability is checked, so the precision and scale in a type such as
                // "numeric(18,2)" are ignored; an empty value fails.
                results = decimal.TryParse(value, out dValue);
            }

            return results;
        }

        /// <summary>
        /// Accepts one or more digits, commas or dots, optionally preceded by hyphens. E.g.
        /// "1,234.5" and "-7" pass, while "" and "1e3" fail.
        /// </summary>
        public bool IsNumber(string strValue)
        {
            if (Regex.Match(strValue, @"^-*[0-9,\.]+$").Success)
            {
               return true;
            }
            else
            {
                return false;
            }

        }
	}
  

}
