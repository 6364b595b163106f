/*
 * Builds one input control per classification row of an asset type or of an existing asset, checks
 * the entered values against each row's DataType, and stores them in the NewValue column. The rows
 * live in a DataTable kept in Session["dtCliassification"] between requests. Page_Load fills that
 * table from the database only when no row holds a new value yet, and rebuilds the controls on
 * every request so that posted values come back. The Value column picks the control: empty gives a
 * TextBox, ':' a DropDownList, '|' a multi-select ListBox, and '<!>' a DropDownList filled by a
 * query. ConfirmButton_Click walks the placeholder's controls in order, then tells the opener's
 * ConfirmButton to click and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data;
using System.Configuration;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Net.Mail;

public partial class AssetConfiguration : System.Web.UI.Page
{
    private string Group;
    private string Id;
    private string FormName;
    string connectionString = string.Empty;
    Brands brands = new Brands();
    private OdbcDataReader rdr;
    
    GenClass dmGen = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    string strQuery = string.Empty;
    string strDataType = string.Empty;
    string strDataValues = string.Empty;
    string strLabelName = string.Empty;
    string strClassificationId = string.Empty;
    string strOldValue = string.Empty;
    string strNewValue = string.Empty;
    String valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    private string strLoginId;
    DataSet dsConfig = new DataSet();
    Dictionary<string, string> dictSpecification = new Dictionary<string, string>();
    /// <summary>
    /// This is the working table, with columns Id, Classification, DataType, Value, Sequence,
    /// NewValue and OldValue. On postbacks CreateDynamicControls reloads it from Session during
    /// Page_Load, which is how ConfirmButton_Click, running later in the same request, sees it.
    /// </summary>
    DataTable dtCliassification = new DataTable();
    static int rowCount;

    protected PlaceHolder TextBoxPlaceHolder;
    protected Table tbl;
    protected Label lblErrorMsg;
    protected Button ConfirmButton;
    protected HtmlForm Form1;

    /// <summary>
    /// Page Load Event and Create Asset Specification Controls
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        
        if (!IsPostBack)
        {
            // Rows that already carry a value confirmed earlier in this session.
            DataRow[] dr = null;

            if (Session["dtCliassification"] != null)
            {
                dtCliassification = (DataTable)Session["dtCliassification"];

                if (dtCliassification.Rows.Count > 0)
                {
                    // Selects the rows whose NewValue is not empty.
                    dr = dtCliassification.Select("newvalue<>''");
                }
            }

            if (!string.IsNullOrEmpty(Request.QueryString["AssetTypeId"]) && Request.QueryString["AssetTypeId"] != "")
            {
                // The table is loaded from the database only when the cached one has no confirmed
                // values. Otherwise the cached table is reused whichever AssetTypeId or AssetId is
                // in the URL.
                if (dr == null || dr.Length == 0)
                {
                    // Rows for an asset type start with empty OldValue and NewValue and are shown
                    // in Sequence order.
                    strQuery = "select AssetClassificationId as Id,LabelName as Classification,DataType,Value,Sequence,'' as NewValue,'' as OldValue  from AssetTypeClassificationMapping where Assettypeid='" + Request.QueryString["AssetTypeId"].Replace("'", "''") +
                               "' order by Sequence";

                    dsConfig = dmGen.ExecuteSQL(connectionString, strQuery);
                    dtCliassification = dsConfig.Tables[0];
                }
            }
            long assetId;
            // AssetId is concatenated into the SQL without quotes, and this branch runs only when
            // it parses as a long. When both AssetTypeId and AssetId are present, this query runs
            // second and its table is the one kept.
            if (!string.IsNullOrEmpty(Request.QueryString["AssetId"]) && Request.QueryString["AssetId"] != "" && long.TryParse(Request.QueryString["AssetId"], out assetId))
            {
                if (dr == null || dr.Length == 0)
                {
                    // Each row's current value comes from AssetDetails.ClassificationValue as
                    // OldValue, matched to the mapping through the cast of AssetClassificationID
                    // to int.
                    strQuery = "select distinct AssetDetails.id as AssetDetailsID,ACM.AssetClassificationID as Id,LabelName as Classification, ClassificationValue as OldValue,DataType,Value,Sequence,'' as NewValue from AssetTypeClassificationMapping ACM,AssetDetails where assetid=" + Request.QueryString["AssetId"] +
                               " and cast(ACM.AssetClassificationID as int)=AssetDetails.ClassificationID";

                    dsConfig = dmGen.ExecuteSQL(connectionString, strQuery);
                    dtCliassification = dsConfig.Tables[0];
                }
            }
            // The table is stored even when it is empty or unchanged, because
            // CreateDynamicControls and later postbacks read it only from Session.
            Session["dtCliassification"] = dtCliassification;
            CreateDynamicControls();
        }
        else
        {
            // Dynamic controls must be re-added on every postback, in the same order, for their
            // posted values to be restored before the click handler runs.
            CreateDynamicControls();
        }
    }

    /// <summary>
    /// Asset Specification Controls creation in runtime
    /// </summary>
    public void CreateDynamicControls()
    {
        // The ID of each input is collected and saved to view state at the end; a DropDownList or
        // ListBox is given no ID here, so it adds null.
        List<string> idCollection = new List<string>();
        // With no cached table the method builds nothing.
        dtCliassification = (DataTable)Session["dtCliassification"] ?? new DataTable();
        if (dtCliassification.Rows.Count > 0)
        {
            TableRow tblRow = new TableRow();
            TableCell tblCell = new TableCell();
            Label myLabel = new Label();

            for (int j = 0; j < dtCliassification.Rows.Count; j++)
            {
                LiteralControl lc = new LiteralControl("&nbsp;");
                LiteralControl br = new LiteralControl("<br />");
                strDataType = dtCliassification.Rows[j]["DataType"].ToString();
                strDataValues = dtCliassification.Rows[j]["Value"].ToString();
                strOldValue = dtCliassification.Rows[j]["OldValue"].ToString();
                strNewValue = dtCliassification.Rows[j]["NewValue"].ToString();
                strClassificationId = dtCliassification.Rows[j]["Id"].ToString();


                //Creating Specification Label
                tblRow = new TableRow();
                tblRow.EnableViewState = true;
                tblRow.Attributes.Add("runat", "server");
                tblCell = new TableCell();

                myLabel = new Label();
                // ConfirmButton_Click parses the digits after the two-letter "lb" prefix to find
                // the row index, so the prefix and the index j must stay in step.
                myLabel.ID = "lb" + j;
                myLabel.CssClass = "tblLabel";
                myLabel.Width = 160;

                myLabel.Text = dtCliassification.Rows[j]["Classification"].ToString();

                // Adding to a table cell
                tblCell.Controls.Add(myLabel);
                tblRow.Cells.Add(tblCell);
                // Each row is added to the placeholder as label, spacer, input and line break, and
                // this is the order ConfirmButton_Click walks.
                TextBoxPlaceHolder.Controls.Add(myLabel);
                TextBoxPlaceHolder.Controls.Add(lc);

                // Creating controls or Input Forms

                tblCell = new TableCell();

                //For textBox
                if (string.IsNullOrEmpty(strDataValues))
                {
                    // A row with an empty Value gets free-text entry.
                    TextBox tBox = new TextBox();
                    tBox.CssClass = "txtbox";
                    tBox.EnableViewState = true;
                    // The TextBox ID ties the posted text to this control on later postbacks, so j
                    // must give the same row order each time.
                    tBox.ID = "txt" + j;
                    tBox.Width = 181;

                    tBox.Attributes.Add("autocomplete", "off");
                    // A confirmed NewValue wins over the stored OldValue. For example, Old "4"
                    // with New "" shows "4", while Old "4" with New "8" shows "8".
                    if (!string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
                    {
                        tBox.Text = strOldValue;
                    }
                    else if (!string.IsNullOrEmpty(strNewValue))
                    {
                        tBox.Text = strNewValue;
                    }


                    tblCell.Controls.Add(tBox);
                    tblRow.Cells.Add(tblCell);

                    idCollection.Add(tBox.ID);

                    TextBoxPlaceHolder.Controls.Add(tBox);

                }
                //For Drop down

                else if (strDataValues.Contains(":"))
                {

                    // A ':' list becomes a single-choice list. This test comes before the '|'
                    // test, so a Value holding both characters is split on ':' only.
                    DropDownList dropDownList = new DropDownList();
                    // For example, "Red:Green" gives two items whose text and value are the same
                    // string.
                    string[] ddlValues = strDataValues.Split(':');
                    DataTable dtPath = new DataTable();
                    dtPath.Columns.Add("Id", typeof(string));
                    dtPath.Columns.Add("Name", typeof(string));
                    for (int i = 0; i < ddlValues.Length; i++)
                    {
                        dtPath.Rows.Add(Convert.ToString(ddlValues[i]), Convert.ToString(ddlValues[i]));
                    }
                    dropDownList.DataSource = dtPath;
                    dropDownList.DataTextField = "Id";
                    dropDownList.DataValueField = "Name";
                    dropDownList.DataBind();


                    if (!string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
                    {
                        // A stored value that is not among the items makes the SelectedValue
                        // setter throw.
                        dropDownList.SelectedValue = strOldValue;
                    }
                    else if (!string.IsNullOrEmpty(strNewValue))
                    {
                        dropDownList.SelectedValue = strNewValue;
                    }

                    dropDownList.Width = 180;
                    tblCell.Controls.Add(dropDownList);
                    tblRow.Controls.Add(tblCell);

                    idCollection.Add(dropDownList.ID);
                    TextBoxPlaceHolder.Controls.Add(dropDownList);
                }
                else
                {


                    //For ListBox

                    if (strDataValues.Contains("|"))
                    {
                        // A '|' list becomes a multi-select ListBox whose item text and value are
                        // the same.
                        string[] lbValues = strDataValues.Split('|');
                        ListBox listBox = new ListBox();


                        DataTable dtPath = new DataTable();
                        dtPath.Columns.Add("Id", typeof(string));
                        dtPath.Columns.Add("Name", typeof(string));
                        for (int i = 0; i < lbValues.Length; i++)
                        {
                            dtPath.Rows.Add(Convert.ToString(lbValues[i]), Convert.ToString(lbValues[i]));
                        }
                        if (listBox != null)
                        {
                            listBox.DataSource = dtPath;
                            listBox.DataTextField = "Id";
                            listBox.DataValueField = "Name";
                            listBox.DataBind();
                            listBox.SelectionMode = ListSelectionMode.Multiple;

                            if (!string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
                            {
                                // Several selections are stored comma-joined, matching the join in
                                // ConfirmButton_Click. For example, "A,C" selects items A and C; a
                                // single value uses SelectedValue.
                                if (strOldValue.Contains(","))
                                {
                                    string[] selectedValues = strOldValue.Split(',');

                                    for (int count = 0; count < selectedValues.Length; count++)
                                    {
                                        foreach (ListItem li in listBox.Items)
                                        {
                                            if (selectedValues[count] == li.Value)
                                            {
                                                listBox.Items[listBox.Items.IndexOf(li)].Selected = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    listBox.SelectedValue = strOldValue;
                                }
                            }
                            else if (!string.IsNullOrEmpty(strNewValue))
                            {
                                if (strNewValue.Contains(","))
                                {
                                    string[] selectedValues = strNewValue.Split(',');

                                    for (int count = 0; count < selectedValues.Length; count++)
                                    {
                                        foreach (ListItem li in listBox.Items)
                                        {
                                            if (selectedValues[count] == li.Value)
                                            {
                                                listBox.Items[listBox.Items.IndexOf(li)].Selected = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    listBox.SelectedValue = strNewValue;
                                }
                            }

                            listBox.Width = 180;
                            tblCell.Controls.Add(listBox);
                            tblRow.Controls.Add(tblCell);

                            idCollection.Add(listBox.ID);
                            TextBoxPlaceHolder.Controls.Add(listBox);
                        }
                    }
                    else if (strDataValues.Contains("<!>") && !string.IsNullOrEmpty(strClassificationId))   //For Dynamically Collecting DropdownList Values
                    {
                        DataTable dt = new DataTable();
                        string[] dArray = null;
                        // The split is on each of the characters '<', '!' and '>', with empty
                        // parts dropped. For example, "Id<!>Name<!>Dept.Active=1" gives the parts
                        // "Id", "Name" and "Dept.Active=1".
                        var ddArray = strDataValues.Split(new[] { '<', '!', '>' }, StringSplitOptions.RemoveEmptyEntries);
                        // The table name is the text before the first '.' in the third part, so
                        // that part must start with the table name. The example gives "select Id,
                        // Name from Dept where Dept.Active=1".
                        dArray = ddArray[2].Split('.');
                        strQuery = "select " + ddArray[0].ToString() + ", " + ddArray[1].ToString() + " from " + dArray[0].ToString() + " where  " +
                                   ddArray[2].ToString();
                        dsConfig = dmGen.ExecuteSQL(connectionString, strQuery);
                        dt = dsConfig.Tables[0];
                        DropDownList ddl1 = new DropDownList();
                        ddl1.DataSource = dt;
                        // The query result must have columns named Id and Name, because the
                        // binding uses those names whatever the first two parts say.
                        ddl1.DataValueField = "Id";
                        ddl1.DataTextField = "Name";
                        ddl1.DataBind();
                        ddl1.Width = 180;
                        if (!string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
                        {
                            ddl1.SelectedValue = strOldValue;
                        }
                        else if (!string.IsNullOrEmpty(strNewValue))
                        {
                            ddl1.SelectedValue = strNewValue;
                        }
                        tblCell.Controls.Add(ddl1);
                        tblRow.Controls.Add(tblCell);

                        idCollection.Add(ddl1.ID);
                        TextBoxPlaceHolder.Controls.Add(ddl1);
                    }
                }
                // A row whose Value fits none of the formats gets only its label and line break.
                // That does not shift the row index, because the next label resets it.
                TextBoxPlaceHolder.Controls.Add(br);
            }

            // The collection is saved to view state through the TextBoxIdCollection property.
            TextBoxIdCollection = idCollection;
        }
    }

    #region Page Properties For IDs
    /// <summary>
    /// Collecting All text Box Controls 
    /// </summary>

    private List<string> TextBoxIdCollection
    {
        get
        {
            // The property returns an empty list, never null, when nothing is stored.
            List<string> result = this.ViewState["TextBoxIdCollection"] as List<string>;
            return (result ?? new List<string>());
        }
        set
        {
            this.ViewState["TextBoxIdCollection"] = value;
        }
    }

    #endregion

    /// <summary>
    /// Checking Textbox Values With DataType
    /// </summary>
    /// <param name="value"></param>
    /// <param name="DataType"></param>
    /// <returns></returns>
    protected bool IsValid(string value, string DataType)
    {
        // The checks run one after another against the lower-cased type. Any type other than int,
        // varchar or numeric passes every value. This also overwrites the strDataType field, so
        // the error message in ConfirmButton_Click shows the type in lower case.
        bool valid = true;
        strDataType = DataType.ToLower();
        int sizeOfDataType = 0;
        // Only the exact type "int" uses IsNumber; a type such as "bigint" is not checked by it.
        if (strDataType == "int")
        {
            valid = IsNumber(value);
        }

        if (strDataType.Contains("varchar"))
        {
            // The length limit is the text between the first '(' and the last ')'. For example,
            // "varchar(50)" gives 50, so a 51-character value fails. With no '(' the start is 0,
            // the check fails and the type text stays as it is.
            int firstBracePos = DataType.IndexOf("(") + "(".Length;
            int lastBracePos = DataType.LastIndexOf(")");
            if (firstBracePos > 0 && lastBracePos > firstBracePos)
            {
                DataType = DataType.Substring(firstBracePos, lastBracePos - firstBracePos);
            }
            // A length that does not parse, such as "max", leaves the size at 0, which means no
            // limit. "nvarchar(n)" also matches this branch.
            int.TryParse(DataType, out sizeOfDataType);
            if (sizeOfDataType != 0 && value.Length > sizeOfDataType)
            {
                valid = false;
            }
        }

        // A numeric value must parse with Decimal.TryParse under the current culture.
        if (strDataType.Contains("numeric"))
        {
            decimal num = new decimal(0);
            valid = Decimal.TryParse(value, out num);
        }

        return valid;       // Checks All Values By DataType
    }

    /// <summary>
    ///  Whether Value is Integer Or Not
    /// </summary>
    /// <param name="strValue"></param>
    /// <returns></returns>
    public bool IsNumber(string strValue)
    {
        // The pattern allows any number of leading '-' and then one or more digits, commas or
        // dots. For example, "-3" and "1,200.5" pass, while "1e5" and "" fail.
        if (Regex.Match(strValue, @"^-*[0-9,\.]+$").Success)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// OK Button Click Event For Checking Validations For All Controls
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ConfirmButton_Click(object sender, EventArgs e)
    {
        // n is the row index of the current label. Each input control that follows a label is
        // checked against that row, and the first failure stops the loop.
        int n = 0;
        string text = string.Empty;
        bool valid = true;
        foreach (Control c in TextBoxPlaceHolder.Controls)
        {
            if (c is Label)
            {
                // For example, a label ID of "lb3" gives row 3.
                n = Convert.ToInt32(c.ID.Substring(2));
            }
            if (c is TextBox)
            {
                // The values are kept in fields so that the error message can name the row and the
                // type of the first failure.
                strLabelName = dtCliassification.Rows[n]["Classification"].ToString();
                strDataType = dtCliassification.Rows[n]["DataType"].ToString();
                text = ((TextBox)c).Text;
                if (IsValid(((TextBox)c).Text, strDataType))
                {
                    dtCliassification.Rows[n]["NewValue"] = text;
                }
                else
                {
                    valid = false;
                    break;
                }
                // The increment is overwritten by the next label, so the index always comes from
                // the label IDs.
                n++;
            }
            else if (c is DropDownList)
            {
                strLabelName = dtCliassification.Rows[n]["Classification"].ToString();
                strDataType = dtCliassification.Rows[n]["DataType"].ToString();
                text = ((DropDownList)c).SelectedValue.ToString();
                if (IsValid(((DropDownList)c).SelectedValue.ToString(), strDataType))
                {
                    dtCliassification.Rows[n]["NewValue"] = text;
                }
                else
                {
                    valid = false;
                    break;
                }
                n++;
            }
            else if (c is ListBox)
            {
                strLabelName = dtCliassification.Rows[n]["Classification"].ToString();
                strDataType = dtCliassification.Rows[n]["DataType"].ToString();
                text = string.Empty;
                ListBox selectedLB = (ListBox)c;
                foreach (ListItem item in selectedLB.Items)
                {
                    if (item.Selected)
                    {
                        // Item text is joined with commas; the text equals the value here, so
                        // CreateDynamicControls can select the items again. No selection gives "".
                        text = text + item.ToString() + ",";
                    }
                }
                // Removes the trailing comma, so "A,C," becomes "A,C".
                if (text.Length > 0)
                {
                    text = text.Substring(0, text.Length - 1);
                }

                if (IsValid(text, strDataType))
                {
                    dtCliassification.Rows[n]["NewValue"] = text;
                }
                else
                {
                    valid = false;
                    break;
                }
                n++;
            }
        }

        if (!valid)
        {
            // Only the first invalid row is reported, and the popup stays open.
            lblErrorMsg.Text = "Invalid data for " + strLabelName + ", data type required is " + strDataType;
        }
        else
        {
            // Storing the updated table makes Page_Load reuse it, and not reload from the
            // database, the next time the popup opens in this session.
            Session["dtCliassification"] = dtCliassification;
            // The script clicks the ConfirmButton element in the opener before this popup closes.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ConfirmButton').click();" + Session["dtCliassification"] + "}</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
    }
}
