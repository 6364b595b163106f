/*
 * Handles several actions on a scheme maintenance page: removing selected entries from the
 * item-group value list, switching an edited scheme into copy mode, checking whether a copied
 * scheme's master fields differ from their stored values, and exporting a one-row CSV template.
 * The shared source is the DataTable in ViewState["dtMasterInfo"], whose rows pair a table and a
 * column or control name with an OldValue. The copy check writes a NewValue beside each OldValue,
 * and the template export reads OldValue. The list lstItemValue and the session table
 * "dtItemGroup" are kept in step by index. CreateCSV writes the template to a file that the
 * browser then opens.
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
using System.Security.Cryptography;
using System.IO;
using System.Data.SqlClient;

public partial class SchemeDetails : System.Web.UI.Page
{
    private GenClass cmGen = new GenClass();
    private AreaTree areaObj = new AreaTree();
    private Export exp = new Export();
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";
    private CustomerClass custObj = new CustomerClass();
    Report Move = new Report();

    string whereClauseSlab = "";
    DataTable dtGroupValue = new DataTable();
    DataTable dtItem = new DataTable();
    DataTable dtItemGroup = new DataTable();

    string strSchemeCustomerGroupTree = string.Empty;
    string strDefaultSchemeType = string.Empty;
    string strSelectedContributionItem = string.Empty;
    private string IsEditScheme = string.Empty;
    private string strItemSelection = string.Empty;
    private string strSchemeItemClassification = string.Empty;
    private string IsItemClassification = string.Empty;
    /// <summary>
    /// These values are already single-quoted and comma-separated, which is the form of a SQL IN
    /// list.
    /// </summary>
    private string strInvalidCustomerClassification = "'AREA'";
    private string strInvalidItemClassification = "'BRANCH','UOM','DISTRIBUTOR','ITEMALIAS','DISTBRANCH','DISTRIBUTORGROUP'";

    private DataTable dtMasterInfo=new DataTable();
    private string strColumnValue = string.Empty;

    /// <summary>
    /// Because the field is static, one value is shared by every request in the application domain
    /// rather than held per page instance.
    /// </summary>
    private static string uid = "";

    /// <summary>
    /// Removes every selected entry from lstItemValue together with the row at the same index in
    /// the session table. It then rebinds the list from that table, so row i must match list item i
    /// when the handler starts.
    /// </summary>
    protected void btnRemoveItemGroupValue_Click(object sender, EventArgs e)
    {
        dtItemGroup = (System.Data.DataTable)Session["dtItemGroup"];

        string strGroupValue = "";
        string strGroupControl = "";
        int nIndex = 0;

        try
        {
            // One pass per entry present at the start, so the loop keeps running until no item is
            // selected; each pass removes the current first selected entry.
            for (int nCnt = lstItemValue.Items.Count; nCnt > 0; nCnt--)
            {
                if (lstItemValue.SelectedIndex != -1)
                {
                    strGroupValue = lstItemValue.SelectedItem.Text;
                    // The text before the first ':' is taken as the group name. For example,
                    // "Brand:X" gives "Brand". A text without ':' makes IndexOf return -1 and
                    // Substring throw, and the catch below logs that.
                    strGroupValue = strGroupValue.Substring(0, strGroupValue.IndexOf(":"));

                    // Only an entry from the group now shown in ddlItemGroup has a matching box in
                    // chkItemGroup. That box is unticked so the checkbox list agrees with the
                    // shortened value list.
                    if (strGroupValue == ddlItemGroup.SelectedItem.Text)
                    {
                        strGroupControl = lstItemValue.SelectedValue;
                        foreach (ListItem li in chkItemGroup.Items)
                        {
                            if (li.Value == strGroupControl)
                            {
                                chkItemGroup.Items[chkItemGroup.Items.IndexOf(li)].Selected = false;
                            }
                        }
                    }

                    nIndex = lstItemValue.SelectedIndex;
                    lstItemValue.Items.RemoveAt(nIndex);
                    // The row is removed outright so table indexes shift the same way as the list.
                    dtItemGroup.Rows.RemoveAt(nIndex);
                }
            }
            // The list is rebuilt from the trimmed table, so its text and values come from the
            // ControlText and ControlID columns.
            lstItemValue.Items.Clear();
            lstItemValue.DataSource = dtItemGroup;
            lstItemValue.DataTextField = "ControlText";
            lstItemValue.DataValueField = "ControlID";
            lstItemValue.DataBind();
            // The updated table is stored under the "dtItemGroup" key it was read from.
            Session["dtItemGroup"] = dtItemGroup;
            // After a removal, not all values are chosen any more, so the "select all" box is
            // cleared.
            chkAllItemGroup.Checked = false;
        }
        catch (Exception ec)
        {
            exp.WriteToLog("SchemeDetails.aspxbtnRemoveItemGroupValue_Click()", ec.Message);
        }
    }


    /// <summary>
    /// Reuses the edit handler with null arguments to load the scheme into the controls, then turns
    /// the page into copy mode. The "CopyScheme" flag in ViewState keeps that mode across
    /// postbacks. Only Add stays visible, so saving creates a new scheme instead of updating or
    /// deleting the loaded one.
    /// </summary>
    protected void btnCopyScheme_Click(object sender, EventArgs e)
    {
        btnEditScheme_Click(null, null);
        isCopyScheme = true;
        ViewState["CopyScheme"] = "1";
        btnAdd.Visible = true;
        btnUpdate.Visible = false;
        btnEditScheme.Visible = false;
        btnDeleteWhole.Visible = false;
    }


    /// <summary>
    /// Returns true when at least one SCHEMEMASTER field on the page differs from its stored
    /// OldValue. It returns false when no master info is in ViewState, when nothing changed, or
    /// when an OdbcException is caught.
    /// </summary>
    private bool isValidCopyScheme()
    {
        bool isUpdate = false;
        string strColumnName = string.Empty;
        DataTable dtChildGrid = new DataTable();
        try
        {
            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                // CopyToDataTable returns a separate table, so the NewValue writes below do not
                // change the table held in ViewState.
                dtChildGrid = dtMasterInfo.Select("TableName = 'SCHEMEMASTER'").CopyToDataTable();
                for (int i = 0; i < dtChildGrid.Rows.Count; i++)
                {
                    strColumnName = dtChildGrid.Rows[i]["ControlName"].ToString();
                    Control ctrl = FindControlRecursive(this, strColumnName);
                    if (ctrl != null)
                    {
                        if (ctrl is TextBox)
                        {
                            TextBox txtBox = (TextBox)ctrl;
                            dtChildGrid.Rows[i]["NewValue"] = txtBox.Text;
                            if (strColumnName == "txtAreaID")
                            {
                                // For the area field, the value is taken from
                                // Session["CopySchemeArea"] rather than from the text box, so the
                                // copy is compared against the area chosen for it.
                                dtChildGrid.Rows[i]["NewValue"] = (string)Session["CopySchemeArea"];
                            }
                        }
                        else if (ctrl is CheckBox)
                        {
                            CheckBox chkBox = (CheckBox)ctrl;
                            if (chkBox.Checked == true)
                            {
                                // A checkbox is compared as '1' when ticked and '0' when not.
                                dtChildGrid.Rows[i]["NewValue"] = '1';
                            }
                            else
                            {
                                dtChildGrid.Rows[i]["NewValue"] = '0';
                            }
                        }
                        else if (ctrl is DropDownList)
                        {
                            DropDownList ddlList = (DropDownList)ctrl;
                            dtChildGrid.Rows[i]["NewValue"] = ddlList.SelectedValue;
                            if (strColumnName == "ddlScheme")
                            {
                                // Index 0 is treated as "nothing chosen" and compared as an empty
                                // string.
                                if (ddlList.SelectedIndex != 0)
                                {
                                    dtChildGrid.Rows[i]["NewValue"] = ddlList.SelectedValue.ToString();
                                }
                                else
                                {
                                    dtChildGrid.Rows[i]["NewValue"] = "";
                                }
                            }

                            if (strColumnName == "ddlClaimType")
                            {
                                if (ddlList.SelectedIndex == 0)
                                {
                                    dtChildGrid.Rows[i]["NewValue"] = "";
                                }
                                else
                                {
                                    dtChildGrid.Rows[i]["NewValue"] = ddlList.SelectedValue;
                                }
                            }
                        }
                        else if (ctrl is RadioButtonList)
                        {
                            RadioButtonList radList = (RadioButtonList)ctrl;
                            dtChildGrid.Rows[i]["NewValue"] = radList.SelectedValue;

                            if (strColumnName == "rblSchemeType")
                            {
                                // The mapping is by position: the first option compares as "1" and
                                // any other selection, or none, compares as "0".
                                if (radList.SelectedIndex == 0)
                                {
                                    dtChildGrid.Rows[i]["NewValue"] = "1";
                                }
                                else
                                {
                                    dtChildGrid.Rows[i]["NewValue"] = "0";
                                }
                            }
                        }
                    }
                }

                // The loop does not stop at the first difference; any single differing row makes
                // the result true.
                for (int j = 0; j < dtChildGrid.Rows.Count; j++)
                {
                    if (dtChildGrid.Rows[j]["OldValue"].ToString() != dtChildGrid.Rows[j]["NewValue"].ToString())
                    {
                        isUpdate = true;
                    }
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, isValidCopyScheme Event", ex.ToString());
        }
        return isUpdate;
    }

    /// <summary>
    /// Searches depth-first, checking a control before its children, and returns the first control
    /// whose ID matches, possibly Root itself. It returns null when nothing matches. Only ID is
    /// compared, so if two controls in separate naming containers share an ID, the one met first in
    /// tree order is returned.
    /// </summary>
    public Control FindControlRecursive(Control Root, string Id)
    {
        if (Root.ID == Id)
        {
            return Root;
        }

        foreach (Control Ctl in Root.Controls)
        {
            Control FoundCtl = FindControlRecursive(Ctl, Id);
            if (FoundCtl != null)
            {
                return FoundCtl;
            }
        }

        return null;
    }


    /// <summary>
    /// Builds a one-row CSV whose columns follow the visible template fields for SchemeMaster
    /// templates with IsUpdate = 0, in Sequence order. Each cell is filled from the matching
    /// OldValue in dtMasterInfo. Nothing happens if that ViewState entry is missing.
    /// </summary>
    protected void btnDownloadTemplate_Click(object sender, EventArgs e)
    {
        DataSet dsMasterTemplate = new DataSet();
        DataTable dtTemplate = new DataTable();
        DataRow drTemplate = null;
        string strControlText = string.Empty;
        string strColumnName = string.Empty;
        string strBaseField = string.Empty;
        string strGroupField = string.Empty;
        string strClassification = string.Empty;
        string strTag = string.Empty;
        string strDataFileName = string.Empty;

        if (ViewState["dtMasterInfo"] != null)
        {
            dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId in(select TemplateMasterId from zylemtemplatedetails,SelsalixTemplateMaster  where zylemtemplatedetails.TemplateMasterId =SelsalixTemplateMaster.Id and  BaseTable ='SchemeMaster' and IsUpdate = 0) and Visible=1 order by Sequence";
            dsMasterTemplate = cmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            for (int nCnt = 0; nCnt < dsMasterTemplate.Tables[0].Rows.Count; nCnt++)
            {
                // Each template row adds one column named by ColumnName, and a repeated ColumnName
                // would make Columns.Add throw.
                dtTemplate.Columns.Add(dsMasterTemplate.Tables[0].Rows[nCnt]["ColumnName"].ToString());
            }

            drTemplate = dtTemplate.NewRow();
            for (int i = 0; i < dsMasterTemplate.Tables[0].Rows.Count; i++)
            {
                strColumnName = dsMasterTemplate.Tables[0].Rows[i]["ColumnName"].ToString();
                if (dsMasterTemplate.Tables[0].Rows[i]["BaseTable"].ToString().ToUpper() == "SCHEMEMASTER")
                {
                    DataRow[] drs = dtMasterInfo.Select("TableName = '" + dsMasterTemplate.Tables[0].Rows[i]["BaseTable"].ToString() + "' AND ColumnName = '" + dsMasterTemplate.Tables[0].Rows[i]["BaseTableColumn"].ToString() + "'");
                    if (drs.Length > 0)
                    {
                        drTemplate[strColumnName] = drs[0]["OldValue"].ToString();
                    }
                }
                else if (dsMasterTemplate.Tables[0].Rows[i]["BaseTable"].ToString().ToUpper() == "SCHEMEDETAILS")
                {
                    string strGroupId = dsMasterTemplate.Tables[0].Rows[i]["GroupId"].ToString().ToUpper();
                    string strFilter = "TableName = '" + dsMasterTemplate.Tables[0].Rows[i]["BaseTable"].ToString() + "' AND ColumnName = '" + dsMasterTemplate.Tables[0].Rows[i]["BaseTableColumn"].ToString() + "'";

                    // For an ITEMCLASSIFICATION or CUSTOMERCLASSIFICATION row, the data goes into
                    // two template columns of that group rather than into this row's own column:
                    // the one whose BaseTableColumn is ControlId and the one whose BaseTableColumn
                    // is ControlValue.
                    if (strGroupId == "ITEMCLASSIFICATION" || strGroupId == "CUSTOMERCLASSIFICATION")
                    {
                        // Classification values are exported as a group list and a matching value list
                        string strValueFilter = strGroupId == "ITEMCLASSIFICATION" ? " and ControlName= 'lstItemValue' and GroupId <> 'ITEM'" : " and ControlName= 'lstValue'";
                        DataRow[] drs = dtMasterInfo.Select(strFilter + strValueFilter);
                        if (drs.Length > 0)
                        {
                            DataRow[] drIdColumn = dsMasterTemplate.Tables[0].Select("GroupId = '" + strGroupId + "' and BaseTableColumn='ControlId'");
                            if (drIdColumn.Length > 0)
                            {
                                strClassification = drIdColumn[0]["ColumnName"].ToString();
                                DataRow[] drValueColumn = dsMasterTemplate.Tables[0].Select("GroupId = '" + strGroupId + "' and BaseTableColumn='ControlValue'");
                                strTag = drValueColumn[0]["ColumnName"].ToString();
                                strGroupField = "";
                                strBaseField = "";
                                // Empty OldValues are skipped. Inside a value, '|' becomes "<>" so
                                // that '|' only separates entries. For example, rows BRAND "A|B"
                                // and PACK "C" give the groups "BRAND|PACK" and the values
                                // "A<>B|C".
                                for (int j = 0; j < drs.Length; j++)
                                {
                                    if (drs[j]["OldValue"].ToString().Length > 0)
                                    {
                                        strGroupField = strGroupField + drs[j]["GroupId"].ToString() + "|";
                                        strBaseField = strBaseField + drs[j]["OldValue"].ToString().Replace("|", "<>") + "|";
                                    }
                                }
                                // The trailing separator is cut off, and the two columns are
                                // written only when at least one non-empty value was found.
                                if (strBaseField.Length > 0)
                                {
                                    strGroupField = strGroupField.Substring(0, strGroupField.Length - 1);
                                    strBaseField = strBaseField.Substring(0, strBaseField.Length - 1);
                                    drTemplate[strClassification] = strGroupField;
                                    drTemplate[strTag] = strBaseField;
                                }
                            }
                        }
                    }
                    else if (strGroupId == "ITEM" || strGroupId == "CUSTOMER" || strGroupId == "DISTRIBUTOR" || strGroupId == "CONTRIBUTIONITEM")
                    {
                        // Single-value groups take the first matching row whose GroupId equals the
                        // template row's group.
                        DataRow[] drs = dtMasterInfo.Select(strFilter + " and GroupId= '" + strGroupId + "'");
                        if (drs.Length > 0)
                        {
                            drTemplate[strColumnName] = drs[0]["OldValue"].ToString();
                        }
                    }
                }
                else if (dsMasterTemplate.Tables[0].Rows[i]["BaseTable"].ToString().ToUpper() == "SCHEMESLABS")
                {
                    DataRow[] drs = dtMasterInfo.Select("TableName = '" + dsMasterTemplate.Tables[0].Rows[i]["BaseTable"].ToString() + "' AND ColumnName = '" + dsMasterTemplate.Tables[0].Rows[i]["BaseTableColumn"].ToString() + "'");
                    if (drs.Length > 0)
                    {
                        // This makes a string with one '|' fewer than the number of slabs. For
                        // example, "10|20|30" splits into 3 parts, giving "|||" and then "||". A
                        // blank OldValue splits into 1 part and ends as "".
                        if (strColumnName.ToUpper() == "LIFTINGQUANTITY")
                        {
                            strControlText = string.Empty;
                            string[] arrSlabs = drs[0]["OldValue"].ToString().Split('|');
                            for (int j = 0; j < arrSlabs.Length; j++)
                            {
                                strControlText += "|";
                            }
                            if (strControlText.Length > 0)
                            {
                                strControlText = strControlText.Substring(0, strControlText.Length - 1);
                            }
                        }
                        // strControlText is not reset for each column. A slab column whose
                        // OldValue is blank, or that has no matching row, gets whatever the last
                        // LIFTINGQUANTITY pass left, or an empty string if none has run yet.
                        if (drs[0]["OldValue"].ToString().Trim().Length > 0)
                        {
                            drTemplate[strColumnName] = drs[0]["OldValue"].ToString();
                        }
                        else
                        {
                            drTemplate[strColumnName] = strControlText;
                        }
                    }
                    else
                    {
                        drTemplate[strColumnName] = strControlText;
                    }
                }
                else
                {
                    DataRow[] drs = dtMasterInfo.Select("TableName = '" + dsMasterTemplate.Tables[0].Rows[i]["BaseTable"].ToString() + "' AND ColumnName = '" + dsMasterTemplate.Tables[0].Rows[i]["BaseTableColumn"].ToString() + "'");
                    if (drs.Length > 0)
                    {
                        drTemplate[strColumnName] = drs[0]["OldValue"].ToString();
                    }
                }
            }
            // The template must contain a column named Active, which is set to "1" in the exported
            // row.
            drTemplate["Active"] = "1";
            dtTemplate.Rows.Add(drTemplate);
            // The file name joins the session user name with a timestamp down to the second, so
            // repeated downloads by one user get separate files.
            strDataFileName = (string)Session["UserName"] + "_SchemeMasterTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            // Server.MapPath resolves the bare file name against the current page's folder, and
            // the browser opens it by the same relative name.
            CreateCSV(dtTemplate, strDataFileName);
            string strScript = "<script language=JavaScript>window.open('" + strDataFileName + "','SchemeTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key "clientScript" lets the popup script be registered at most once per
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
    }

    /// <summary>
    /// Writes a header line of column names, then one line per row, with fields separated by commas
    /// in column order. An existing file at the mapped path is overwritten because append is false.
    /// </summary>
    protected void CreateCSV(DataTable dtData, string strFileName)
    {
        string myString = "";
        string physicalPath = Server.MapPath(strFileName);
        System.IO.StreamWriter output = new System.IO.StreamWriter(physicalPath, false);
        try
        {
            myString = "";
            for (int nCnt = 0; nCnt < dtData.Columns.Count; nCnt++)
            {
                myString = myString + dtData.Columns[nCnt].ColumnName + ",";
            }
            // With no columns, myString stays empty and no header line is written; every data line
            // is skipped the same way.
            if (myString.Length > 0)
            {
                myString = myString.Substring(0, myString.Length - 1);
                output.Write(myString);
                output.Write(output.NewLine);
            }
            foreach (DataRow dr in dtData.Rows)
            {
                myString = "";
                for (int i = 0; i < dtData.Columns.Count; i++)
                {
                    // Each field is written exactly as ToString() renders it, with no quoting
                    // added.
                    myString = myString + dr[i].ToString() + ",";
                }
                if (myString.Length > 0)
                {
                    myString = myString.Substring(0, myString.Length - 1);
                    output.Write(myString);
                    output.Write(output.NewLine);
                }
            }
            output.Close();
        }
        catch (Exception exc)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, CreateCSV Event", exc.ToString());
        }
    }
}
