/*
 * Builds a one-row CSV template for a scheme and opens it in the browser. The column layout comes
 * from SelsalixTemplateDetails rows ordered by Sequence. Each of those rows names a CSV column
 * (ColumnName) and the source it is filled from (BaseTable, BaseTableColumn, GroupId). Values are
 * looked up in dtMasterInfo, which the button handler restores from ViewState and reads through
 * its TableName, ColumnName, ControlName, GroupId and OldValue columns. CreateCSV writes the table
 * to a file beside the page, and a startup script then opens that same file name in a new window.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;

public partial class SchemeDetails : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper; FillCombo runs the template query and returns its rows as a DataSet.
    /// </summary>
    GenClass cmGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Used by CreateCSV to quote each field and to log write failures.
    /// </summary>
    Export exp = new Export();

    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    CustomerClass custObj = new CustomerClass();
    Report Move = new Report();

    public SchemeDetails()
    {
    }
    /* Usage:           To create csv file for scheme and update
     */
    protected void btnDownloadTemplate_Click(object sender, EventArgs e)
    {
        DataSet ds = new DataSet();
        DataTable dt = new DataTable();
        DataRow dr = null;

        string GroupIdValue = string.Empty;
        string baseColumn = string.Empty;
        string strLiftingQuantity = string.Empty;
        string colId = string.Empty;
        string colNo = string.Empty;
        string colValue = string.Empty;

        // Without dtMasterInfo in ViewState the click does nothing: no file is written and no
        // script is registered.
        if (this.ViewState["dtMasterInfo"] != null)
        {
            dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
            // Picks the visible template columns of SchemeMaster templates with IsUpdate = 0. The
            // Sequence order fixes the CSV column order. It also fixes the order in which slab
            // columns are filled, which matters for strLiftingQuantity below.
            strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId in(select TemplateMasterId from zylemtemplatedetails,"
                    + "SelsalixTemplateMaster  where zylemtemplatedetails.TemplateMasterId =SelsalixTemplateMaster.Id and"
                    + "  BaseTable ='SchemeMaster' and IsUpdate = 0) and Visible=1 order by Sequence";
            ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            
            // Adds one DataTable column per template row, named by ColumnName; a repeated name
            // would make Columns.Add throw.
            for (int intRow = 0; intRow < ds.Tables[0].Rows.Count; intRow++)
            {
                dt.Columns.Add(ds.Tables[0].Rows[intRow]["ColumnName"].ToString());
            }

            // Only one data row is built. Each column starts empty and is filled only where a
            // matching dtMasterInfo row exists.
            dr = dt.NewRow();

            for (int intRow = 0; intRow < ds.Tables[0].Rows.Count; intRow++)
            {
                baseColumn = ds.Tables[0].Rows[intRow]["ColumnName"].ToString();

                // A SchemeMaster column takes the first matching OldValue for the same table and
                // column.
                if (ds.Tables[0].Rows[intRow]["BaseTable"].ToString().ToUpper() == "SCHEMEMASTER")
                {
                    DataRow[] dr2 = dtMasterInfo.Select("TableName = '" + ds.Tables[0].Rows[intRow]["BaseTable"].ToString()
                                    + "' AND ColumnName = '" + ds.Tables[0].Rows[intRow]["BaseTableColumn"].ToString() + "'");

                    if (dr2.Length > 0)
                    {
                        dr[baseColumn] = dr2[0]["OldValue"].ToString();
                    }
                }
                else if (ds.Tables[0].Rows[intRow]["BaseTable"].ToString().ToUpper() == "SCHEMEDETAILS")
                {
                    if (ds.Tables[0].Rows[intRow]["GroupId"].ToString().ToUpper() == "ITEMCLASSIFICATION")
                    {
                        // Classification values can span several groups, so every matching row
                        // except those with GroupId ITEM is collected, not just the first.
                        DataRow[] dr4 = dtMasterInfo.Select("TableName = '" + ds.Tables[0].Rows[intRow]["BaseTable"].ToString()
                                        + "' AND ColumnName = '" + ds.Tables[0].Rows[intRow]["BaseTableColumn"].ToString()
                                        + "' and ControlName= 'lstItemValue' and GroupId <> 'ITEM'");

                        if (dr4.Length > 0)
                        {
                            // The classification is written into two template columns: the one
                            // whose BaseTableColumn is ControlId gets the group names, and the one
                            // for ControlValue gets the values. If the template has no ControlId
                            // column, nothing is written.
                            DataRow[] dContId = ds.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlId'");
                            if (dContId.Length > 0)
                            {
                                colId = dContId[0]["ColumnName"].ToString();
                                DataRow[] dContValue = ds.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlValue'");
                                colValue = dContValue[0]["ColumnName"].ToString();
                                GroupIdValue = "";  
                                colNo = "";
                                // Rows with an empty OldValue are skipped. In each kept value,
                                // pipes are replaced by "<>" so that "|" only separates groups.
                                // For example, rows (G1, "A|B") and (G2, "X") give "G1|G2|" and
                                // "A<>B|X|" before trimming.
                                for (int i = 0; i < dr4.Length; i++)
                                {
                                    if (dr4[i]["OldValue"].ToString().Length > 0)
                                    {
                                        GroupIdValue = GroupIdValue + dr4[i]["GroupId"].ToString() + "|";
                                        colNo = colNo + dr4[i]["OldValue"].ToString().Replace("|","<>") + "|";
                                    }
                                }
                                // Drops the trailing pipe, giving "G1|G2" and "A<>B|X" in the
                                // example. If no row had a value, both columns stay empty.
                                if (colNo.Length > 0)
                                {
                                    GroupIdValue = GroupIdValue.Substring(0, GroupIdValue.Length - 1);
                                    colNo = colNo.Substring(0, colNo.Length - 1);
                                    dr[colId] = GroupIdValue;
                                    dr[colValue] = colNo;   
                                }
                            }
                        }
                    }
                    else if (ds.Tables[0].Rows[intRow]["GroupId"].ToString().ToUpper() == "CUSTOMERCLASSIFICATION")
                    {
                        // Same collection as for the item classification, limited to rows from the
                        // lstValue control.
                        DataRow[] dr3 = dtMasterInfo.Select("TableName = '" + ds.Tables[0].Rows[intRow]["BaseTable"].ToString()
                                        + "' AND ColumnName = '" + ds.Tables[0].Rows[intRow]["BaseTableColumn"].ToString()
                                        + "' and ControlName= 'lstValue'");
                        
                        if (dr3.Length > 0)
                        {
                            DataRow[] dContId = ds.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlId'");
                            if (dContId.Length > 0)
                            {
                                colId = dContId[0]["ColumnName"].ToString();
                                DataRow[] dContValue = ds.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlValue'");
                                colValue = dContValue[0]["ColumnName"].ToString();
                                GroupIdValue = "";
                                colNo = "";
                                for (int i = 0; i < dr3.Length; i++)
                                {
                                    if (dr3[i]["OldValue"].ToString().Length > 0)
                                    {
                                        GroupIdValue = GroupIdValue + dr3[i]["GroupId"].ToString() + "|";
                                        colNo = colNo + dr3[i]["OldValue"].ToString().Replace("|", "<>") + "|";
                                    }
                                }
                                if (colNo.Length > 0)
                                {
                                    GroupIdValue = GroupIdValue.Substring(0, GroupIdValue.Length - 1);
                                    colNo = colNo.Substring(0, colNo.Length - 1);
                                    dr[colId] = GroupIdValue;
                                    dr[colValue] = colNo;
                                }
                            }
                        }
                    }
                    else if (ds.Tables[0].Rows[intRow]["GroupId"].ToString().ToUpper() == "ITEM")
                    {
                        // The single-value groups ITEM, CUSTOMER, DISTRIBUTOR and CONTRIBUTIONITEM
                        // each take only the first row with that exact GroupId.
                        DataRow[] dr3 = dtMasterInfo.Select("TableName = '" + ds.Tables[0].Rows[intRow]["BaseTable"].ToString()
                                        + "' AND ColumnName = '" + ds.Tables[0].Rows[intRow]["BaseTableColumn"].ToString() + "' and GroupId= 'ITEM'");

                        if (dr3.Length > 0)
                        {
                            dr[baseColumn] = dr3[0]["OldValue"].ToString();
                        }
                    }
                    else if (ds.Tables[0].Rows[intRow]["GroupId"].ToString().ToUpper() == "CUSTOMER")
                    {
                        DataRow[] dr3 = dtMasterInfo.Select("TableName = '" + ds.Tables[0].Rows[intRow]["BaseTable"].ToString()
                                        + "' AND ColumnName = '" + ds.Tables[0].Rows[intRow]["BaseTableColumn"].ToString() + "' and GroupId= 'CUSTOMER'");

                        if (dr3.Length > 0)
                        {
                            dr[baseColumn] = dr3[0]["OldValue"].ToString();
                        }
                    }
                    else if (ds.Tables[0].Rows[intRow]["GroupId"].ToString().ToUpper() == "DISTRIBUTOR")
                    {
                        DataRow[] dr3 = dtMasterInfo.Select("TableName = '" + ds.Tables[0].Rows[intRow]["BaseTable"].ToString()
                                        + "' AND ColumnName = '" + ds.Tables[0].Rows[intRow]["BaseTableColumn"].ToString() + "' and GroupId= 'DISTRIBUTOR'");

                        if (dr3.Length > 0)
                        {
                            dr[baseColumn] = dr3[0]["OldValue"].ToString();
                        }
                    }
                    else if (ds.Tables[0].Rows[intRow]["GroupId"].ToString().ToUpper() == "CONTRIBUTIONITEM")
                    {
                        DataRow[] dr3 = dtMasterInfo.Select("TableName = '" + ds.Tables[0].Rows[intRow]["BaseTable"].ToString()
                                        + "' AND ColumnName = '" + ds.Tables[0].Rows[intRow]["BaseTableColumn"].ToString() + "' and GroupId= 'CONTRIBUTIONITEM'");

                        if (dr3.Length > 0)
                        {
                            dr[baseColumn] = dr3[0]["OldValue"].ToString();
                        }
                    }
                }
                else if (ds.Tables[0].Rows[intRow]["BaseTable"].ToString().ToUpper() == "SCHEMESLABS")
                {
                    DataRow[] dr2 = dtMasterInfo.Select("TableName = '" + ds.Tables[0].Rows[intRow]["BaseTable"].ToString()
                                    + "' AND ColumnName = '" + ds.Tables[0].Rows[intRow]["BaseTableColumn"].ToString() + "'");

                    if (dr2.Length > 0)
                    {
                        // For the lifting quantity column, builds one pipe per slab and then drops
                        // one. OldValue "10|20|30" splits into three parts, giving "|||" and then
                        // "||".
                        if (baseColumn.ToUpper() == "LIFTINGQUANTITY")
                        {
                            strLiftingQuantity = string.Empty;
                            string[] strRange = dr2[0]["OldValue"].ToString().Split('|');
                            for (int i = 0; i < strRange.Length; i++)
                            {
                                strLiftingQuantity += "|";
                            }
                            if (strLiftingQuantity.Length > 0)
                            {
                                strLiftingQuantity = strLiftingQuantity.Substring(0, strLiftingQuantity.Length - 1);
                            }
                        }

                        // A non-blank OldValue is used as it is; a blank one falls back to
                        // strLiftingQuantity.
                        if (dr2[0]["OldValue"].ToString().Trim().Length > 0)
                        {
                            dr[baseColumn] = dr2[0]["OldValue"].ToString();
                        }
                        else
                        {
                            // strLiftingQuantity keeps its value across loop passes. A slab column
                            // handled after the lifting quantity column, with a blank or missing
                            // value, gets the same empty pipe-separated slots, e.g. "||" for three
                            // slabs. Before that column has been seen, it is empty.
                            dr[baseColumn] = strLiftingQuantity;
                        }
                    }
                    else
                    {
                        dr[baseColumn] = strLiftingQuantity;
                    }
                }
                else
                {
                    // Any other base table takes the first OldValue for its table and column.
                    DataRow[] dr3 = dtMasterInfo.Select("TableName = '" + ds.Tables[0].Rows[intRow]["BaseTable"].ToString()
                                    + "' AND ColumnName = '" + ds.Tables[0].Rows[intRow]["BaseTableColumn"].ToString() + "'");
                    
                    if (dr3.Length > 0)
                    {
                        dr[baseColumn] = dr3[0]["OldValue"].ToString();
                    }
                }
            }

            // The template must contain a column named Active, or this indexer throws; the row is
            // always marked active.
            dr["Active"] = "1";
            dt.Rows.Add(dr);

            // The user name plus a timestamp down to the second keeps files from different users
            // and clicks apart. CreateCSV writes this same relative name, and the script opens it.
            string strFileName = Convert.ToString(Session["UserName"]) + "_SchemeMasterTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

            CreateCSV(dt, strFileName);
            String csname1 = "clientScript";
            String sStartupScript = "<script language=JavaScript>window.open('" + strFileName + "','SchemeTemplate','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The script key is registered once per response, so a second registration in the same
            // request is skipped.
            if (!ClientScript.IsStartupScriptRegistered(csname1))
            {
                System.Web.UI.ClientScriptManager cs = ClientScript;
                cs.RegisterStartupScript(this.GetType(), csname1, sStartupScript);
            }
        }
    }

    /* Usage:           To create csv file
     */
    protected void CreateCSV(DataTable dtData, string strFileName)
    {

        string strLine = "";
        // Server.MapPath resolves the bare file name relative to the page, so window.open can
        // fetch the file by the same relative name.
        string strPath = Server.MapPath(strFileName);
        // Opened with append set to false, so an existing file of the same name is overwritten.
        System.IO.StreamWriter writer = new System.IO.StreamWriter(strPath, false);

        try
        {
            strLine = "";
            // Header line: every column name is passed through Export.CsvField and joined with
            // commas.
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                strLine = strLine + Export.CsvField(dtData.Columns[i].ColumnName) + ",";
            }

            // Removes the trailing comma; a table with no columns writes no header line.
            if (strLine.Length > 0)
            {
                strLine = strLine.Substring(0, strLine.Length - 1);
                writer.Write(strLine);
                writer.Write(writer.NewLine);
            }

            // Each data row is written the same way, one line per row, with values in column
            // order.
            foreach (DataRow dr in dtData.Rows)
            {
                strLine = "";
                for (int i = 0; i < dtData.Columns.Count; i++)
                {
                    strLine = strLine + Export.CsvField(dr[i].ToString()) + ",";
                }

                if (strLine.Length > 0)
                {
                    strLine = strLine.Substring(0, strLine.Length - 1);
                    writer.Write(strLine);
                    writer.Write(writer.NewLine);

                }
            }
            writer.Close();
        }
        catch (Exception e)
        {
            // Failures are logged, not rethrown, so the caller still registers the script that
            // opens the file.
            exp.WriteToLog("SchemeDetails ASPX.CS Class, CreateCSV Event", e.ToString());    
        }
    }
    private string whereClauseSlab = "";
    DataTable dtGroupValue = new DataTable();
    DataTable dtItem = new DataTable();
    DataTable dtItemGroup = new DataTable();
    private string strSchemeCustomerGroupTree = string.Empty;
    string strDefaultSchemeType = string.Empty;
    string strSelectedContributionItem = string.Empty;
    string IsEditScheme = string.Empty;
    string strItemSelection = string.Empty;
    string strSchemeItemClassification = string.Empty;
    string IsItemClassification = string.Empty;
    /// <summary>
    /// Classification names, quoted and comma-separated in the form used inside an SQL IN list.
    /// </summary>
    string strInvalidCustomerClassification = "'AREA'";
    string strInvalidItemClassification = "'BRANCH','UOM','DISTRIBUTOR','ITEMALIAS','DISTBRANCH','DISTRIBUTORGROUP'";
    /// <summary>
    /// Filled from ViewState in btnDownloadTemplate_Click; it starts empty on each request.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    string strColumnValue = string.Empty;
    /// <summary>
    /// Static, so one value is shared by every instance of the page, across all requests and users.
    /// </summary>
    private static string uid = "";
}
