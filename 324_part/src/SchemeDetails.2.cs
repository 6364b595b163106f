/*
 * Builds a one-row CSV template for the scheme import from the scheme values held in view state,
 * then opens it in a new browser window. The download handler reads the visible template columns
 * in Sequence order and makes one DataTable column for each entry. It fills the single row by
 * matching each entry's base table, base column and group against dtMasterInfo rows and taking
 * their OldValue. Classification groups are joined into pipe-separated id and value lists, and
 * slab columns get empty slots sized from the lifting quantity. CreateCSV writes the row to a file
 * beside the page and passes each field through CsvField.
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
using System.IO;

public partial class SchemeDetails : System.Web.UI.Page
{
    /// <summary>
    /// Runs the template column query in the download handler, which uses only the first table of
    /// the returned DataSet.
    /// </summary>
    private GenClass cmGen = new GenClass();
    private AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Receives the exception text when writing the CSV fails.
    /// </summary>
    private Export exp = new Export();

    //For Audit Table Columns
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";

    private CustomerClass custObj = new CustomerClass();
    private Report Move = new Report();

    private string whereClauseSlab = "";

    DataTable dtGroupValue = new DataTable();
    DataTable dtItem = new DataTable();
    DataTable dtItemGroup = new DataTable();

    string strSchemeCustomerGroupTree = string.Empty;
    string strDefaultSchemeType = string.Empty;
    string strSelectedContributionItem = string.Empty;
    string IsEditScheme = string.Empty;
    string strItemSelection = string.Empty;
    string strSchemeItemClassification = string.Empty;

    string IsItemClassification = string.Empty;

    string strInvalidCustomerClassification = "'AREA'";
    string strInvalidItemClassification = "'BRANCH','UOM','DISTRIBUTOR','ITEMALIAS','DISTBRANCH','DISTRIBUTORGROUP'";

    /// <summary>
    /// The download handler replaces this with the table saved in view state. Its rows carry
    /// TableName, ColumnName, ControlName, GroupId and OldValue, and OldValue is what goes into the
    /// CSV.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Shared accumulator for the classification value lists. It is reset before each join, so
    /// nothing carries over between template entries.
    /// </summary>
    string strColumnValue = string.Empty;

    private static string uid = "";

    protected void btnDownloadTemplate_Click(object sender, EventArgs e)
    {
        DataSet dS = new DataSet();
        DataTable dtT = new DataTable();
        DataRow dR = null;
        string strItemValue = string.Empty;
        string strColumnName = string.Empty;
        string strOldValue = string.Empty;
        string strValueID = string.Empty;
        string strValue = string.Empty;
        string strValueText = string.Empty;
        string strSlabValue = string.Empty;

        // Without saved scheme values nothing is built, and no file or window is produced.
        if (ViewState["dtMasterInfo"] != null)
        {
            dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
            // Only visible columns of the SchemeMaster templates with IsUpdate 0 are listed.
            // Sequence fixes both the CSV column order and the order the fill loop visits the
            // entries, which the slab handling below depends on.
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId in(select TemplateMasterId from zylemtemplatedetails,SelsalixTemplateMaster " +
                        " where zylemtemplatedetails.TemplateMasterId =SelsalixTemplateMaster.Id and " +
                        " BaseTable ='SchemeMaster' and IsUpdate = 0) and Visible=1 " +
                        " order by Sequence";
            dS = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            for (int iT = 0; iT < dS.Tables[0].Rows.Count; iT++)
            {
                // Each template ColumnName becomes one CSV column, so a repeated name would make
                // Columns.Add throw.
                dtT.Columns.Add(dS.Tables[0].Rows[iT]["ColumnName"].ToString());
            }

            dR = dtT.NewRow();

            for (int iTemplate = 0; iTemplate < dS.Tables[0].Rows.Count; iTemplate++)
            {
                strColumnName = dS.Tables[0].Rows[iTemplate]["ColumnName"].ToString();

                if (dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString().ToUpper() == "SCHEMEMASTER")
                {
                    // When several rows match, only the first OldValue is used.
                    DataRow[] dr = dtMasterInfo.Select("TableName = '" + dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString() + "' AND " +
                              "ColumnName = '" + dS.Tables[0].Rows[iTemplate]["BaseTableColumn"].ToString() + "'");

                    if (dr.Length > 0)
                    {
                        dR[strColumnName] = dr[0]["OldValue"].ToString();
                    }
                }
                else if (dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString().ToUpper() == "SCHEMEDETAILS")
                {
                    if ((dS.Tables[0].Rows[iTemplate]["GroupId"].ToString().ToUpper() == "ITEMCLASSIFICATION"))
                    {
                        // GroupId ITEM rows are excluded, so single items, which the ITEM branch
                        // handles, stay out of the classification join.
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString() + "' AND " +
                                                 "ColumnName = '" + dS.Tables[0].Rows[iTemplate]["BaseTableColumn"].ToString() + "' and " +
                                                 "ControlName= 'lstItemValue' and GroupId <> 'ITEM'");
                        if (dr.Length > 0)
                        {
                            // The template's ControlId and ControlValue entries for this group
                            // name the two CSV columns that receive the joined ids and values.
                            DataRow[] drID = dS.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlId'");
                            if (drID.Length > 0)
                            {
                                strValueID = drID[0]["ColumnName"].ToString();
                                DataRow[] drText = dS.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlValue'");
                                strValueText = drText[0]["ColumnName"].ToString();

                                strValue = "";
                                strColumnValue = "";

                                // Rows with an empty OldValue are left out of both lists, so ids
                                // and values stay paired by position. Example: groups BRAND and
                                // SIZE with values A|B and X give ids BRAND|SIZE and values
                                // A<>B|X. The inner pipe becomes <> so that only the outer pipe
                                // separates groups.
                                for (int iRow = 0; iRow < dr.Length; iRow++)
                                {
                                    if (dr[iRow]["OldValue"].ToString().Length > 0)
                                    {
                                        strValue += dr[iRow]["GroupId"].ToString() + "|";
                                        strColumnValue += dr[iRow]["OldValue"].ToString().Replace("|", "<>") + "|";
                                    }
                                }

                                // The trailing pipe is dropped from both lists. If no row had a
                                // value, both columns stay unset and come out empty. Each template
                                // entry of this group repeats the join with its own base column
                                // and writes both columns, so the entry visited last in Sequence
                                // order decides what they hold.
                                if (strColumnValue.Length > 0)
                                {
                                    strValue = strValue.Substring(0, strValue.Length - 1);
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);

                                    dR[strValueID] = strValue;
                                    dR[strValueText] = strColumnValue;
                                }
                            }
                        }
                    }
                    else if ((dS.Tables[0].Rows[iTemplate]["GroupId"].ToString().ToUpper() == "CUSTOMERCLASSIFICATION"))
                    {
                        // Same join as the item classification, but matched on the lstValue
                        // control and with no group excluded.
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString() + "' AND " +
                                                 "ColumnName = '" + dS.Tables[0].Rows[iTemplate]["BaseTableColumn"].ToString() + "' and " +
                                                 "ControlName= 'lstValue'");
                        if (dr.Length > 0)
                        {
                            DataRow[] drID = dS.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlId'");
                            if (drID.Length > 0)
                            {
                                strValueID = drID[0]["ColumnName"].ToString();
                                DataRow[] drText = dS.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlValue'");
                                strValueText = drText[0]["ColumnName"].ToString();

                                strValue = "";
                                strColumnValue = "";

                                for (int iRow = 0; iRow < dr.Length; iRow++)
                                {
                                    if (dr[iRow]["OldValue"].ToString().Length > 0)
                                    {
                                        strValue += dr[iRow]["GroupId"].ToString() + "|";
                                        strColumnValue += dr[iRow]["OldValue"].ToString().Replace("|", "<>") + "|";
                                    }
                                }

                                if (strColumnValue.Length > 0)
                                {
                                    strValue = strValue.Substring(0, strValue.Length - 1);
                                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);

                                    dR[strValueID] = strValue;
                                    dR[strValueText] = strColumnValue;
                                }
                            }
                        }
                    }
                    else if (dS.Tables[0].Rows[iTemplate]["GroupId"].ToString().ToUpper() == "ITEM")
                    {
                        // The direct groups ITEM, CUSTOMER, DISTRIBUTOR and CONTRIBUTIONITEM each
                        // copy the first OldValue that matches their GroupId into the template's
                        // own column.
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString() + "' AND " +
                                                 "ColumnName = '" + dS.Tables[0].Rows[iTemplate]["BaseTableColumn"].ToString() + "' and " +
                                                 "GroupId= 'ITEM'");

                        if (dr.Length > 0)
                        {
                            dR[strColumnName] = dr[0]["OldValue"].ToString();
                        }
                    }
                    else if (dS.Tables[0].Rows[iTemplate]["GroupId"].ToString().ToUpper() == "CUSTOMER")
                    {
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString() + "' AND " +
                                                 "ColumnName = '" + dS.Tables[0].Rows[iTemplate]["BaseTableColumn"].ToString() + "' and " +
                                                 "GroupId= 'CUSTOMER'");

                        if (dr.Length > 0)
                        {
                            dR[strColumnName] = dr[0]["OldValue"].ToString();
                        }
                    }
                    else if (dS.Tables[0].Rows[iTemplate]["GroupId"].ToString().ToUpper() == "DISTRIBUTOR")
                    {
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString() + "' AND " +
                                                 "ColumnName = '" + dS.Tables[0].Rows[iTemplate]["BaseTableColumn"].ToString() + "' and " +
                                                 "GroupId= 'DISTRIBUTOR'");

                        if (dr.Length > 0)
                        {
                            dR[strColumnName] = dr[0]["OldValue"].ToString();
                        }
                    }
                    else if (dS.Tables[0].Rows[iTemplate]["GroupId"].ToString().ToUpper() == "CONTRIBUTIONITEM")
                    {
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString() + "' AND " +
                                                 "ColumnName = '" + dS.Tables[0].Rows[iTemplate]["BaseTableColumn"].ToString() + "' and " +
                                                 "GroupId= 'CONTRIBUTIONITEM'");

                        if (dr.Length > 0)
                        {
                            dR[strColumnName] = dr[0]["OldValue"].ToString();
                        }
                    }
                }
                else if (dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString().ToUpper() == "SCHEMESLABS")
                {
                    DataRow[] dr = dtMasterInfo.Select("TableName = '" + dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString() + "' AND " +
                                                 "ColumnName = '" + dS.Tables[0].Rows[iTemplate]["BaseTableColumn"].ToString() + "'");

                    if (dr.Length > 0)
                    {
                        if (strColumnName.ToUpper() == "LIFTINGQUANTITY")
                        {
                            strSlabValue = string.Empty;
                            // Empty slots are counted from the parts of the lifting quantity.
                            // Example: 10|20|30 splits into three parts, which gives |||, and then
                            // || once the last pipe is dropped, making three empty fields. An
                            // empty value splits into one part and gives an empty string.
                            string[] str = dr[0]["OldValue"].ToString().Split('|');
                            for (int iStr = 0; iStr < str.Length; iStr++)
                            {
                                strSlabValue += "|";
                            }
                            if (strSlabValue.Length > 0)
                            {
                                strSlabValue = strSlabValue.Substring(0, strSlabValue.Length - 1);
                            }
                        }

                        // A blank value falls back to the empty slots. strSlabValue has content
                        // only once the lifting quantity column has been visited earlier in
                        // Sequence order, and it keeps that value for every later slab column.
                        if (dr[0]["OldValue"].ToString().Trim().Length > 0)
                        {
                            dR[strColumnName] = dr[0]["OldValue"].ToString();
                        }
                        else
                        {
                            dR[strColumnName] = strSlabValue;
                        }
                    }
                    else
                    {
                        // A slab column with no match receives the empty slots of the lifting
                        // quantities (the import wants as many '|' parts in every slab column),
                        // never the classification values joined above.
                        dR[strColumnName] = strSlabValue;
                    }
                }
                else
                {
                    // Any other base table is matched on table and column alone, in the same way
                    // as SchemeMaster.
                    DataRow[] dr = dtMasterInfo.Select("TableName = '" + dS.Tables[0].Rows[iTemplate]["BaseTable"].ToString() + "' AND " +
                    "ColumnName = '" + dS.Tables[0].Rows[iTemplate]["BaseTableColumn"].ToString() + "'");

                    if (dr.Length > 0)
                    {
                        dR[strColumnName] = dr[0]["OldValue"].ToString();
                    }
                }
            }

            // The template must contain a column named Active, or this indexer throws. The value
            // set here replaces any value matched above.
            dR["Active"] = "1";

            dtT.Rows.Add(dR);

            // The name joins the session user name with the current time to the second, using an
            // abbreviated month and a 12-hour clock. The file is written next to the page and
            // opened by that relative name.
            string strFileName = (string)Session["UserName"] + "_SchemeMasterTemplate_" +
            Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

            CreateCSV(dtT, strFileName);

            string strScript1 = "<script language=JavaScript>window.open('" + strFileName + "','SchemeTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key stops the window script from being registered twice in one request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript1);
            }
        }
    }

    /// <summary>
    /// Any file with the same name is overwritten. Header names are written as they are, data
    /// fields go through CsvField, and unset fields become empty strings.
    /// </summary>
    protected void CreateCSV(DataTable dtData, string strFileName)
    {
        // Values containing a comma, quote or line break are quoted so the CSV columns stay aligned.
        string strTextData = "";
        //build the file path for the new csv file
        string filePath = Server.MapPath(strFileName);
        //create the file
        StreamWriter sw = new StreamWriter(filePath, false);
        try
        {
            //Create Header row for csv file
            strTextData = "";
            for (int iC = 0; iC < dtData.Columns.Count; iC++)
            {
                strTextData = strTextData + dtData.Columns[iC].ColumnName + ",";
            }
            //remove the last comma
            if (strTextData.Length > 0)
            {
                strTextData = strTextData.Substring(0, strTextData.Length - 1);
                sw.Write(strTextData);
                sw.Write(sw.NewLine);
            }

            foreach (DataRow dr in dtData.Rows)
            {
                strTextData = "";
                for (int iR = 0; iR < dtData.Columns.Count; iR++)
                {
                    strTextData = strTextData + CsvField(dr[iR].ToString()) + ",";
                }
                //remove the last comma
                if (strTextData.Length > 0)
                {
                    strTextData = strTextData.Substring(0, strTextData.Length - 1);
                    sw.Write(strTextData);
                    sw.Write(sw.NewLine);
                }
            }

            // Errors are logged and not rethrown, so the caller opens the window either way.
            sw.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeDetails ASPX.CS Class, CreateCSV Event", ex.ToString());
        }
    }

    /// <summary>
    /// Example: the value a,"b" is written as "a,""b""" because inner quotes are doubled inside the
    /// wrapping quotes. Values without a comma, quote or line break pass through unchanged.
    /// </summary>
    private static string CsvField(string value)
    {
        if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
        return value;
    }
}
