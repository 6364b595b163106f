/*
 * Handles the scheme page's template download, classification tree and audit-log work, all driven
 * by a DataTable kept in ViewState["dtMasterInfo"] and a classification table kept in
 * Session["dtItemGroup"]. Each row of the ViewState table ties a TableName and ColumnName to a
 * page control by ControlName, with the stored OldValue beside the form's NewValue.
 * isValidCopyScheme and LogEntry compare those two values, and the download handler copies the
 * OldValues into a CSV that CreateCSV writes. The tree methods build, prune and edit nodes from
 * the session table. Class fields such as dtItemGroup, drValue and strQuery are shared between
 * methods, and each call overwrites them.
 */
using Protean;

using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.IO;

namespace pridaTia
{
    public partial class SchemeDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region Global Declaration
        /// <summary>
        /// Page controls used by the handlers below; isValidCopyScheme also finds controls by the
        /// ControlName stored in the master table, so those names have to match control IDs on the
        /// page.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddlScheme;
        protected System.Web.UI.WebControls.DropDownList ddlClaimType;
        protected System.Web.UI.WebControls.RadioButtonList rblSchemeType;
        protected System.Web.UI.WebControls.RadioButtonList rblAddClassificationType;
        protected System.Web.UI.WebControls.DropDownList ddlItemGroup;
        protected System.Web.UI.WebControls.CheckBox chkAllItemGroup;
        protected System.Web.UI.WebControls.CheckBoxList chkItemGroup;
        protected System.Web.UI.WebControls.ListBox lstItemValue;
        protected System.Web.UI.WebControls.TreeView tvItemClassification;
        protected System.Web.UI.WebControls.ListBox lstValue;
        protected System.Web.UI.WebControls.Label lblErrorMsg;
        protected System.Web.UI.WebControls.TextBox txtAreaID;
        #endregion

        #region

        /// <summary>
        /// Returns true when at least one SCHEMEMASTER row's value read from the current form
        /// differs, as text, from its OldValue. It returns false when the ViewState table is absent
        /// or no row differs. It also returns false when an ODBC error is caught, because isValid
        /// is still false at that point.
        /// </summary>
        bool isValidCopyScheme()
        {
            bool isValid = false;
            string strControlName = string.Empty;

            // A fresh table is set up on each call so that rows from an earlier call are never
            // compared again.
            dtSchemeMasterInfo = new DataTable();

            try
            {
                if (ViewState["dtMasterInfo"] != null)
                {
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    // CopyToDataTable copies the matching rows into a new table, so the NewValue
                    // writes below change the copy and not the table in ViewState. It throws
                    // InvalidOperationException when no row matches, and only OdbcException is
                    // caught below, so the ViewState table needs at least one SCHEMEMASTER row.
                    dtSchemeMasterInfo = dtMasterInfo.Select("TableName = 'SCHEMEMASTER'").CopyToDataTable();

                    //Loop for fill new values in SchemeMaster Datatable...

                    for (int iCount = 0; iCount < dtSchemeMasterInfo.Rows.Count; iCount++)
                    {
                        // Each ControlName is looked up across the whole page tree. A row whose
                        // control is not found, or is of a type not listed below, keeps the
                        // NewValue it already had.
                        strControlName = dtSchemeMasterInfo.Rows[iCount]["ControlName"].ToString();
                        System.Web.UI.Control ctrl = FindControlRecursive(this, strControlName);

                        if (ctrl != null)
                        {
                            // A text box supplies its text. txtAreaID is the exception: its
                            // NewValue is replaced by Session["CopySchemeArea"], so the copied
                            // area comes from the session and not from what is typed in the box.
                            if (ctrl is System.Web.UI.WebControls.TextBox)
                            {
                                System.Web.UI.WebControls.TextBox txtBox = (System.Web.UI.WebControls.TextBox)ctrl;
                                dtSchemeMasterInfo.Rows[iCount]["NewValue"] = txtBox.Text;

                                if (strControlName == "txtAreaID")
                                {
                                    dtSchemeMasterInfo.Rows[iCount]["NewValue"] = (string)Session["CopySchemeArea"];
                                }
                            }
                            else if (ctrl is System.Web.UI.WebControls.CheckBox)
                            {
                                System.Web.UI.WebControls.CheckBox ChkBox = (System.Web.UI.WebControls.CheckBox)ctrl;
                                if (ChkBox.Checked)
                                {
                                    // A char is stored, but the comparison below uses ToString, so
                                    // a ticked box compares as "1" and an unticked one as "0".
                                    dtSchemeMasterInfo.Rows[iCount]["NewValue"] = '1';
                                }
                                else
                                {
                                    dtSchemeMasterInfo.Rows[iCount]["NewValue"] = '0';
                                }
                            }
                            else if (ctrl is System.Web.UI.WebControls.DropDownList)
                            {
                                System.Web.UI.WebControls.DropDownList ddl = (System.Web.UI.WebControls.DropDownList)ctrl;
                                // SelectedValue is the general case. For ddlScheme and
                                // ddlClaimType, index 0 counts as no choice and is stored as an
                                // empty string, so leaving either list on its first item matches
                                // an empty OldValue.
                                dtSchemeMasterInfo.Rows[iCount]["NewValue"] = ddl.SelectedValue;

                                if (strControlName == "ddlScheme")
                                {
                                    if (ddl.SelectedIndex != 0)
                                    {
                                        dtSchemeMasterInfo.Rows[iCount]["NewValue"] = ddl.SelectedValue.ToString();
                                    }
                                    else
                                    {
                                        dtSchemeMasterInfo.Rows[iCount]["NewValue"] = "";
                                    }
                                }
                                if (strControlName == "ddlClaimType")
                                {
                                    if (ddl.SelectedIndex == 0)
                                    {
                                        dtSchemeMasterInfo.Rows[iCount]["NewValue"] = "";
                                    }
                                    else
                                    {
                                        dtSchemeMasterInfo.Rows[iCount]["NewValue"] = ddl.SelectedValue;
                                    }
                                }

                            }
                            else if (ctrl is System.Web.UI.WebControls.RadioButtonList)
                            {
                                System.Web.UI.WebControls.RadioButtonList rbl = (System.Web.UI.WebControls.RadioButtonList)ctrl;
                                dtSchemeMasterInfo.Rows[iCount]["NewValue"] = rbl.SelectedValue;

                                // rblSchemeType is stored as a flag, not as its item value: the
                                // first item gives "1", and any other index gives "0". That
                                // includes -1, which means nothing is selected.
                                if (strControlName == "rblSchemeType")
                                {
                                    if (rbl.SelectedIndex == 0)
                                    {
                                        dtSchemeMasterInfo.Rows[iCount]["NewValue"] = "1";
                                    }
                                    else
                                    {
                                        dtSchemeMasterInfo.Rows[iCount]["NewValue"] = "0";
                                    }
                                }
                            }
                        }
                    }

                    // Every row is checked even after a difference is found. The result is the
                    // same, because isValid is only ever set to true.
                    for (int iCount = 0; iCount < dtSchemeMasterInfo.Rows.Count; iCount++)
                    {
                        if (dtSchemeMasterInfo.Rows[iCount]["OldValue"].ToString() != dtSchemeMasterInfo.Rows[iCount]["NewValue"].ToString())
                        {
                            isValid = true;
                        }
                    }
                }
            }
            catch (OdbcException OdbcEx)
            {
                // Only ODBC errors are logged here. The method then returns the value isValid held
                // when the error was thrown.
                exp.WriteToLog("SchemeDetails ASPX.CS Class, isValidCopyScheme Event", OdbcEx.ToString());
            }
            return isValid;
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first control whose ID equals Id exactly.
        /// It checks Root itself before its children and returns null when nothing matches. Unlike
        /// Page.FindControl, it also looks inside nested naming containers, which is why
        /// isValidCopyScheme can find controls by their plain IDs.
        /// </summary>
        public System.Web.UI.Control FindControlRecursive(System.Web.UI.Control Root, string Id)
        {
            if (Root.ID == Id)
                return Root;

            foreach (System.Web.UI.Control Ctl in Root.Controls)
            {
                System.Web.UI.Control FoundCtl = this.FindControlRecursive(Ctl, Id);
                if (FoundCtl != null)
                    return FoundCtl;
            }

            return null;
        }

        /// <summary>
        /// Builds a one-row CSV upload template from the scheme's stored values. The template's
        /// columns come from SelsalixTemplateDetails in Sequence order, and each cell is filled from
        /// the OldValue of the matching row in the ViewState table. Nothing happens when the
        /// ViewState table is absent.
        /// </summary>
        protected void btnDownloadTemplate_Click(Object sender, EventArgs e)
        {
            // Users without access get no template, and no query runs.
            if (isAccessDenied)
            {
                return;
            }
            dsTemplateDetails = new DataSet();
            DataTable dtTemplate = new DataTable();
            DataRow drTemplateRow = null;
            string strHeaderValue;
            string strColumnName = string.Empty;
            string strItemClassification = string.Empty;
            string strItemClassificationId = string.Empty;
            string strRoleClassification = string.Empty;
            string strRoleClassificationId = string.Empty;

            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];

                // Fetches the visible template columns for templates whose BaseTable is
                // SchemeMaster and whose IsUpdate is 0. The Sequence order of this result becomes
                // the column order of the CSV.
                strQuery = "select * from SelsalixTemplateDetails where TemplateMasterId in(select TemplateMasterId from zylemtemplatedetails,SelsalixTemplateMaster " +
                            " where zylemtemplatedetails.TemplateMasterId =SelsalixTemplateMaster.Id and  BaseTable ='SchemeMaster' and IsUpdate = 0) and Visible=1 " +
                            "order by Sequence";
                dsTemplateDetails = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                for (var iCount = 0; iCount < dsTemplateDetails.Tables[0].Rows.Count; iCount++)
                {
                    // Every template ColumnName becomes a column of the one-row table. A
                    // ColumnName that appears twice would make Columns.Add throw
                    // DuplicateNameException.
                    dtTemplate.Columns.Add(dsTemplateDetails.Tables[0].Rows[iCount]["ColumnName"].ToString());
                }

                // Cells that no branch below fills stay DBNull, and they are written as empty text
                // in the CSV.
                drTemplateRow = dtTemplate.NewRow();

                for (var iCount = 0; iCount < dsTemplateDetails.Tables[0].Rows.Count; iCount++)
                {
                    strHeaderValue = dsTemplateDetails.Tables[0].Rows[iCount]["ColumnName"].ToString();

                    // The template row's BaseTable picks how the cell is filled, compared without
                    // regard to case. SCHEMEMASTER, SCHEMESLABS and the final else branch look up
                    // the row whose TableName is BaseTable and whose ColumnName is
                    // BaseTableColumn, and they use the first match's OldValue. SCHEMEDETAILS
                    // splits further by GroupId.
                    if (dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString().ToUpper() == "SCHEMEMASTER")
                    {
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString() +
                            "' AND ColumnName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTableColumn"].ToString() + "'");

                        if (dr.Length > 0)
                        {
                            drTemplateRow[strHeaderValue] = dr[0]["OldValue"].ToString();
                        }
                    }
                    else if (dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString().ToUpper() == "SCHEMEDETAILS")
                    {
                        // Item classifications are gathered from every lstItemValue row except
                        // GroupId ITEM. They are written to the two template columns whose
                        // BaseTableColumn is ControlId and ControlValue, not to strHeaderValue.
                        // Both of those template rows carry this GroupId, so the branch runs once
                        // for each and writes the same result both times.
                        if (dsTemplateDetails.Tables[0].Rows[iCount]["GroupId"].ToString().ToUpper() == "ITEMCLASSIFICATION")
                        {
                            DataRow[] dr = dtMasterInfo.Select("TableName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString() +
                                "' AND ColumnName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTableColumn"].ToString() +
                                "' and ControlName= 'lstItemValue' and GroupId <> 'ITEM'");

                            if (dr.Length > 0)
                            {
                                // The ControlId row names the column that receives the group IDs.
                                // Without it the cells are left empty.
                                DataRow[] drtemplateItemc = dsTemplateDetails.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlId'");

                                if (drtemplateItemc.Length > 0)
                                {
                                    strItemClassificationId = drtemplateItemc[0]["ColumnName"].ToString();

                                    DataRow[] drtemplateItemClsfValue = dsTemplateDetails.Tables[0].Select("GroupId = 'ITEMCLASSIFICATION' and BaseTableColumn='ControlValue'");

                                    // Element 0 is read directly, so the template has to hold a
                                    // ControlValue row for this group whenever it holds a
                                    // ControlId row.
                                    strItemClassification = drtemplateItemClsfValue[0]["ColumnName"].ToString();

                                    strRoleClassification = "";
                                    strRoleClassificationId = "";

                                    // Builds two parallel pipe-separated lists. Example: rows G1
                                    // with "a|b", G2 with "" and G3 with "c" give groups "G1|G3|"
                                    // and values "a<>b|c|". Pipes inside a value become "<>", so a
                                    // single pipe always separates one group's entry from the
                                    // next.
                                    for (var iCountItem = 0; iCountItem < dr.Length; iCountItem++)
                                    {
                                        // Groups with an empty OldValue are skipped, which keeps
                                        // the two lists the same length.
                                        if (dr[iCountItem]["OldValue"].ToString().Length > 0)
                                        {
                                            strRoleClassification = strRoleClassification + dr[iCountItem]["GroupId"].ToString() + "|";
                                            strRoleClassificationId = strRoleClassificationId + dr[iCountItem]["OldValue"].ToString().Replace("|", "<>") + "|";
                                        }
                                    }

                                    // The value list and the group list hold the same number of
                                    // entries, so testing one is enough. The trailing pipe is cut
                                    // from both, which turns the example into "G1|G3" and
                                    // "a<>b|c". When no group had a value, both cells stay empty.
                                    if (strRoleClassificationId.Length > 0)
                                    {
                                        strRoleClassification = strRoleClassification.Substring(0, strRoleClassification.Length - 1);
                                        strRoleClassificationId = strRoleClassificationId.Substring(0, strRoleClassificationId.Length - 1);

                                        drTemplateRow[strItemClassificationId] = strRoleClassification;
                                        drTemplateRow[strItemClassification] = strRoleClassificationId;
                                    }
                                }
                            }
                        }
                        else if (dsTemplateDetails.Tables[0].Rows[iCount]["GroupId"].ToString().ToUpper() == "CUSTOMERCLASSIFICATION")
                        {
                            DataRow[] dr = dtMasterInfo.Select("TableName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString() +
                                                           "' AND ColumnName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTableColumn"].ToString() + "' and ControlName= 'lstValue'");

                            if (dr.Length > 0)
                            {
                                DataRow[] drtemplateItemc = dsTemplateDetails.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlId'");

                                if (drtemplateItemc.Length > 0)
                                {
                                    strItemClassificationId = drtemplateItemc[0]["ColumnName"].ToString();

                                    DataRow[] drtemplateItemClsfValue = dsTemplateDetails.Tables[0].Select("GroupId = 'CUSTOMERCLASSIFICATION' and BaseTableColumn='ControlValue'");

                                    strItemClassification = drtemplateItemClsfValue[0]["ColumnName"].ToString();

                                    strRoleClassification = "";
                                    strRoleClassificationId = "";

                                    for (var iCountItem = 0; iCountItem < dr.Length; iCountItem++)
                                    {
                                        if (dr[iCountItem]["OldValue"].ToString().Length > 0)
                                        {
                                            strRoleClassification = strRoleClassification + dr[iCountItem]["GroupId"].ToString() + "|";
                                            strRoleClassificationId = strRoleClassificationId + dr[iCountItem]["OldValue"].ToString().Replace("|", "<>") + "|";
                                        }
                                    }

                                    if (strRoleClassificationId.Length > 0)
                                    {
                                        strRoleClassification = strRoleClassification.Substring(0, strRoleClassification.Length - 1);
                                        strRoleClassificationId = strRoleClassificationId.Substring(0, strRoleClassificationId.Length - 1);

                                        drTemplateRow[strItemClassificationId] = strRoleClassification;
                                        drTemplateRow[strItemClassification] = strRoleClassificationId;
                                    }
                                }
                            }
                        }
                        else if (dsTemplateDetails.Tables[0].Rows[iCount]["GroupId"].ToString().ToUpper() == "ITEM")
                        {
                            // ITEM, CUSTOMER, DISTRIBUTOR and CONTRIBUTIONITEM each add their own
                            // GroupId to the filter and take a single value, the first match's
                            // OldValue, into the column's own header.
                            DataRow[] dr = dtMasterInfo.Select("TableName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString() +
                                                           "' AND ColumnName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTableColumn"].ToString() + "' and GroupId= 'ITEM'");

                            if (dr.Length > 0)
                            {
                                drTemplateRow[strHeaderValue] = dr[0]["OldValue"].ToString();
                            }
                        }
                        else if (dsTemplateDetails.Tables[0].Rows[iCount]["GroupId"].ToString().ToUpper() == "CUSTOMER")
                        {
                            DataRow[] dr = dtMasterInfo.Select("TableName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString() +
                                                           "' AND ColumnName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTableColumn"].ToString() + "' and GroupId= 'CUSTOMER'");

                            if (dr.Length > 0)
                            {
                                drTemplateRow[strHeaderValue] = dr[0]["OldValue"].ToString();
                            }
                        }
                        else if (dsTemplateDetails.Tables[0].Rows[iCount]["GroupId"].ToString().ToUpper() == "DISTRIBUTOR")
                        {
                            DataRow[] dr = dtMasterInfo.Select("TableName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString() +
                                                           "' AND ColumnName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTableColumn"].ToString() + "' and GroupId= 'DISTRIBUTOR'");

                            if (dr.Length > 0)
                            {
                                drTemplateRow[strHeaderValue] = dr[0]["OldValue"].ToString();
                            }
                        }
                        else if (dsTemplateDetails.Tables[0].Rows[iCount]["GroupId"].ToString().ToUpper() == "CONTRIBUTIONITEM")
                        {
                            DataRow[] dr = dtMasterInfo.Select("TableName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString() +
                                                           "' AND ColumnName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTableColumn"].ToString() + "' and GroupId= 'CONTRIBUTIONITEM'");

                            if (dr.Length > 0)
                            {
                                drTemplateRow[strHeaderValue] = dr[0]["OldValue"].ToString();
                            }
                        }
                    }
                    else if (dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString().ToUpper() == "SCHEMESLABS")
                    {

                        // Slab columns fall back to a placeholder made of pipes when they have no
                        // stored value. strColumnName is kept from one loop pass to the next, so
                        // the placeholder is whatever the most recent LIFTINGQUANTITY column
                        // produced earlier in Sequence order. Before any such column it is empty.
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString() +
                                                           "' AND ColumnName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTableColumn"].ToString() + "'");

                        if (dr.Length > 0)
                        {
                            // The placeholder has one pipe fewer than the number of slabs.
                            // Example: "10|20|30" splits into 3 parts, builds "|||", and is
                            // trimmed to "||". The slab columns that follow then get "||" when
                            // their own value is blank or missing.
                            if (strHeaderValue.ToUpper() == "LIFTINGQUANTITY")
                            {
                                strColumnName = string.Empty;

                                string str = (dr[0]["OldValue"].ToString());
                                string[] arr = str.Split('|');

                                for (int index = 0; index < arr.Length; index++)
                                {
                                    strColumnName = strColumnName + "|";
                                }

                                if (strColumnName.Length > 0)
                                {
                                    strColumnName = strColumnName.Substring(0, strColumnName.Length - 1);
                                }
                            }

                            // A value that is not blank is copied as stored, untrimmed. Only an
                            // all-blank value falls back to the placeholder. For LIFTINGQUANTITY
                            // itself a blank value has no pipe, so its placeholder is empty.
                            if (dr[0]["OldValue"].ToString().Trim().Length > 0)
                            {
                                drTemplateRow[strHeaderValue] = dr[0]["OldValue"].ToString();
                            }
                            else
                            {
                                drTemplateRow[strHeaderValue] = strColumnName;
                            }
                        }
                        else
                        {
                            // A slab column with no matching row also receives the current
                            // placeholder.
                            drTemplateRow[strHeaderValue] = strColumnName;
                        }

                    }
                    else
                    {
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTable"].ToString() +
                                                           "' AND ColumnName = '" + dsTemplateDetails.Tables[0].Rows[iCount]["BaseTableColumn"].ToString() + "'");

                        if (dr.Length > 0)
                        {
                            drTemplateRow[strHeaderValue] = dr[0]["OldValue"].ToString();
                        }
                    }
                }

                // The template has to define a column named Active, or the indexer throws
                // ArgumentException. The template always marks its single row as active.
                drTemplateRow["Active"] = "1";
                dtTemplate.Rows.Add(drTemplateRow);

                // The name joins the session user name and a timestamp. In the format, MMM is the
                // abbreviated month name for the current culture and hh is the hour on a 12-hour
                // clock.
                string strFileName = Session["UserName"] + "_SchemeMasterTemplate_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                // The file is written beside the page, so the same relative name can be opened
                // from the browser below.
                CreateCSV(dtTemplate, strFileName);

                // The startup script opens the new file in a window named SchemeTemplate, with the
                // file name placed into the script as built.
                string strScript = "<script language=JavaScript>window.open('" + strFileName + "','SchemeTemplate',"
                        + "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // If a script under the key "clientScript" is already registered for this request,
                // the window-open script is not added.
                if (!ClientScript.IsStartupScriptRegistered("clientScript")) //To execute server side JavaScript on client side...
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }

        }

        /// <summary>
        /// Writes the table as comma-separated text, header first, to a file resolved relative to
        /// the current page and overwritten if it already exists. A value that contains a comma,
        /// a quote or a line break is quoted, so its row keeps its columns.
        /// </summary>
        protected void CreateCSV(DataTable dtData, string strFileName)
        {
            string strData = "";

            // MapPath resolves the name against the current request's folder, so the file lands
            // next to the page that asked for it.
            string strpath = Server.MapPath(strFileName);

            // The writer is opened before the try block, so an error while opening the file goes
            // to the caller and is not logged.
            StreamWriter sw = new System.IO.StreamWriter(strpath, false);

            try
            {
                strData = "";

                // Each field is followed by a comma, and the last comma is cut afterwards. For
                // columns A and B the header text is "A,B," and becomes "A,B".
                for (int iColumnCount = 0; iColumnCount < dtData.Columns.Count; iColumnCount++)
                {
                    strData = strData + Export.CsvField(dtData.Columns[iColumnCount].ColumnName) + ",";
                }

                // With no columns the header is empty and every row string is empty too, so
                // nothing at all is written to the file.
                if (strData.Length > 0)
                {
                    strData = strData.Substring(0, strData.Length - 1);
                    sw.Write(strData);
                    sw.Write(sw.NewLine);
                }

                foreach (DataRow row in dtData.Rows)
                {
                    strData = "";

                    for (int ItemArrayCount = 0; ItemArrayCount < dtData.Columns.Count; ItemArrayCount++)
                    {
                        // Fields are read by position in column order, and DBNull cells become
                        // empty text.
                        strData = strData + Export.CsvField(row[ItemArrayCount].ToString()) + ",";
                    }

                    if (strData.Length > 0)
                    {
                        strData = strData.Substring(0, strData.Length - 1);
                        sw.Write(strData);
                        sw.Write(sw.NewLine);
                    }
                }
                // Close flushes the buffered text to the file.
                sw.Close();
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed. The download handler then still registers the
                // script that opens the file.
                exp.WriteToLog("SchemeDetails ASPX.CS Class, CreateCSV Event", ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Refills ddlItemGroup with classifications whose GroupApplicability is ITEM, leaving out
        /// those in strInvalidItemClassification. Index 0 of the radio list lists top-level
        /// choices. Any other index adds sub-classifications and also leaves out the group of the
        /// first ticked tree node. strInvalidItemClassification is placed straight into the IN
        /// list, so it has to be a valid SQL list of quoted values.
        /// </summary>
        protected void rblAddClassificationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strValue = string.Empty;
            string strGroupId = string.Empty;
            strQuery = string.Empty;
            DataSet dsResult;

            // The tree check handler also calls this method with null arguments, which is possible
            // because neither argument is read.
            if (rblAddClassificationType.SelectedIndex == 0)
            {
                strQuery = "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in (" + strInvalidItemClassification + ")) order by ControlName";
            }
            else
            {
                // When no node is ticked, only the error text is set. strQuery stays empty, so the
                // dropdown and the checkbox list keep their current contents.
                if (tvItemClassification.CheckedNodes.Count == 0)
                {
                    lblErrorMsg.Text = "Please select Classification to Add Sub Classification.";
                }
                else
                {
                    // Only the first ticked node counts, and its value is an ID from the session
                    // classification table.
                    strValue = tvItemClassification.CheckedNodes[0].Value;
                    strGroupId = "";
                    dtItemGroup = (DataTable)Session["dtItemGroup"];
                    drValue = dtItemGroup.Select("ID ='" + strValue.Replace("'", "''") + "'");

                    if (drValue.Length > 0)
                    {
                        // If several rows share the ID, the last row's GroupID wins. If none
                        // match, strGroupId stays empty and the IN list gains ''.
                        foreach (DataRow iRow in drValue)
                        {
                            strGroupId = iRow["GroupID"].ToString();
                        }
                    }

                    strQuery = "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in (" + strInvalidItemClassification + ",'" + strGroupId.Replace("'", "''") + "')) order by ControlName";
                }
            }
            if (strQuery != "")
            {

                dsResult = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                ddlItemGroup.DataSource = dsResult;
                ddlItemGroup.DataTextField = "ControlName";
                ddlItemGroup.DataValueField = "ControlId";
                ddlItemGroup.DataBind();
                // The prompt item is added at index 0 after binding. The sub-item list is cleared
                // so that values from an earlier classification are not left on screen.
                ddlItemGroup.Items.Insert(0, "Select Classification");

                chkAllItemGroup.Attributes["onclick"] = "checkItems();";
                chkItemGroup.Items.Clear();
            }

        }
        /// <summary>
        /// Removes every ticked node, together with its whole subtree. Nodes under a ticked node
        /// are not visited. Unticked nodes stay, and their children are searched. A root node has
        /// no Parent, so it is taken out of the tree's Nodes collection instead.
        /// </summary>
        public void Remove(TreeNode tn)
        {
            if (tn.Checked)
            {
                if (tn.Parent != null)
                {
                    tn.Parent.ChildNodes.Remove(tn);
                }
                else
                {
                    tvItemClassification.Nodes.Remove(tn);
                }
            }
            else
            {
                if (tn.ChildNodes.Count > 0)
                {
                    // Children are visited from last to first, so removing one does not move the
                    // siblings that are still to be visited.
                    for (int iCount = tn.ChildNodes.Count - 1; iCount >= 0; iCount--)
                    {
                        Remove(tn.ChildNodes[iCount]);
                    }
                }
            }
        }

        /// <summary>
        /// Every tick change on the tree refreshes the classification dropdown, so the list of
        /// classifications it leaves out follows the first ticked node.
        /// </summary>
        protected void tvItemClassification_TreeNodeCheckChanged(object sender,
              TreeNodeEventArgs e){rblAddClassificationType_SelectedIndexChanged(null,null);}
        protected void tvItemClassification_SelectedNodeChanged
            (object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // SelectedNode.Value holds the ID that LoadItemClassificationTreeView put on the node.
            EditItemClassification(tvItemClassification.SelectedNode.Value);
        }
        /// <summary>
        /// Loads one classification into the edit controls. ddlItemGroup is set to the row's
        /// GroupID, and its change handler runs. Then the Subgroupmaster IDs for the row's
        /// ControlID are ticked in chkItemGroup. The ticks find items by value, so they only reach
        /// items the list holds after the handler call. That is why the order matters.
        /// </summary>
        private void EditItemClassification(string strClassificationId)
        {
            dtItemGroup = (DataTable)Session["dtItemGroup"];
            value = string.Empty;
            strClassification = string.Empty;
            LoadItemClassification();

            // Single quotes in the ID are doubled so that the DataTable filter expression stays
            // valid.
            drValue = dtItemGroup.Select("ID='" + strClassificationId.Replace("'", "''") + "'");

            if (drValue.Length > 0)
            {
                foreach (DataRow dr in drValue)
                {
                    // The list is unbound before the dropdown handler runs, so ticks from an
                    // earlier classification do not carry over.
                    chkItemGroup.DataSource = null;
                    chkItemGroup.DataBind();

                    value = dr["GroupID"].ToString();
                    // Setting SelectedValue to a value that is not in the list throws
                    // ArgumentOutOfRangeException, so the GroupID has to be one of the dropdown's
                    // values.
                    ddlItemGroup.SelectedValue = value;
                    ddlItemGroup_SelectedIndexChanged(null, null);
                    // value is reused here for ControlID, which QuoteSqlList turns into the
                    // contents of the IN list.
                    value = dr["ControlID"].ToString();

                    strQuery = "Select Id,Name from Subgroupmaster where Id in(" + QuoteSqlList(value) + ")";
                    dsResult = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);

                    for (int iCount = 0; iCount < dsResult.Tables[0].Rows.Count; iCount++)
                    {
                        // IDs with no matching checkbox item are ignored.
                        SelectCheckBoxList(dsResult.Tables[0].Rows[iCount]["Id"].ToString(), chkItemGroup);

                    }
                }
            }
        }


        /// <summary>
        /// Ticks the first item whose value matches. It does nothing when no item matches, and it
        /// never clears items that are already ticked.
        /// </summary>
        private static void SelectCheckBoxList(string valueToSelect, CheckBoxList lst)
        {
            ListItem li = lst.Items.FindByValue(valueToSelect);
            if (li != null)
                li.Selected = true;
        }
        private void LoadItemClassificationTreeView()
        {
            dtItemGroup = (DataTable)Session["dtItemGroup"];
            // Root rows are those whose ParentId is the empty string, and each root's subtree is
            // built before the next root is added. New nodes are added to whatever the tree
            // already holds.
            drValue = dtItemGroup.Select("ParentId=''");

            if (drValue.Length > 0)
            {
                foreach (DataRow dr in drValue)
                {
                    TreeNode tn = new TreeNode(dr["ControlText"].ToString(), dr["ID"].ToString());
                    tvItemClassification.Nodes.Add(tn);
                    PopulateTreeView(dr["ID"].ToString(), tn);
                }
            }
            // Every level is expanded, so nested classifications show without a click.
            tvItemClassification.ExpandAll();
        }

        /// <summary>
        /// Adds child nodes depth-first, ending at rows that have no children. The ID and ParentId
        /// values have to form a tree, since a cycle would make the recursion go on until the stack
        /// overflows. Each call reassigns the shared drValue field, but a foreach keeps the array
        /// it started with, so the outer loops are not disturbed.
        /// </summary>
        private void PopulateTreeView(string parentId, TreeNode parentNode)
        {
            drValue = dtItemGroup.Select("ParentId='" + parentId + "'");

            if (drValue.Length > 0)
            {
                foreach (DataRow dr in drValue)
                {
                    TreeNode tn = new TreeNode(dr["ControlText"].ToString(), dr["ID"].ToString());
                    parentNode.ChildNodes.Add(tn);
                    PopulateTreeView(dr["ID"].ToString(), tn);
                }
            }
        }

        /// <summary>
        /// Builds old and new audit strings for the scheme and writes them through
        /// WriteToSelsalixAuditLog. The operation depends on the query string: if Id is present and
        /// not empty, an empty strOperationType means Update and any other value takes the delete
        /// path; if Id is absent, it is an Insert. Each part has the form
        /// "Table_X_[col:val;col:val]", and parts are joined with "&lt;&gt;".
        /// </summary>
        private void LogEntry(DataTable MasterData, String MasterId, string strOperationType)
        {
            String strNewVals = "";
            String strParentNote = "";

            try
            {
                // The details text stored earlier in ViewState. It may be null, and it is used
                // below when there are no insert details.
                strOldValue = (string)ViewState["strOldValue"];

                // These strings are class fields, so they are cleared here and text from an
                // earlier call is not appended to.
                strOldValueMaster = "";
                strNewValueMaster = "";
                strOldValueDetails = "";
                strNewValueDetails = "";

                // When Id is absent or empty, the Insert path is taken.
                if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
                {
                    // For an update, only SCHEMEMASTER rows whose trimmed old and new values
                    // differ are recorded. Example: a row Name with old value A and new value B
                    // gives "SchemeMaster_U_[Name:A;". The closing step below turns that into
                    // "SchemeMaster_U_[Name:A]".
                    if (strOperationType.Trim() == "")
                    {
                        strOperationType = "Update";
                        // Update
                        for (int iCount = 0; iCount < MasterData.Rows.Count; iCount++)
                        {
                            strMasterName = MasterData.Rows[iCount]["TableName"].ToString();

                            if (MasterData.Rows[iCount]["OldValue"].ToString().Trim() != MasterData.Rows[iCount]["NewValue"].ToString().Trim())
                            {
                                if (strMasterName.ToUpper() == "SCHEMEMASTER")
                                {
                                    strOldValueMaster = strOldValueMaster + MasterData.Rows[iCount]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[iCount]["OldValue"].ToString().Trim() + ";";
                                    strNewValueMaster = strNewValueMaster + MasterData.Rows[iCount]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[iCount]["NewValue"].ToString().Trim() + ";";
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(strNewValueMaster))
                        {
                            strNewValueMaster = "SchemeMaster_U_[" + strNewValueMaster;
                        }
                        if (!string.IsNullOrEmpty(strOldValueMaster))
                        {
                            strOldValueMaster = "SchemeMaster_U_[" + strOldValueMaster;
                        }
                    }
                    else
                    {
                        //Delete
                        strNewValueMaster = "";
                        // The delete path records every differing row whatever its table, and only
                        // in the old string. strOperationType keeps the value the caller passed.
                        // The details are marked as deleted below only when that value is exactly
                        // "Delete".
                        for (int iCount = 0; iCount < MasterData.Rows.Count; iCount++)
                        {
                            if (MasterData.Rows[iCount]["OldValue"].ToString().Trim() != MasterData.Rows[iCount]["NewValue"].ToString().Trim())
                            {
                                strOldValueMaster = strOldValueMaster + MasterData.Rows[iCount]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[iCount]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        if (!string.IsNullOrEmpty(strOldValueMaster))
                        {
                            strOldValueMaster = "SchemeMaster_D_[" + strOldValueMaster;
                        }
                    }
                }
                else
                {
                    // Insert
                    strOperationType = "Insert";
                    strOldValueMaster = "";
                    // An insert puts master and detail rows into separate new strings. Rows whose
                    // old and new values match are left out.
                    for (int iCount = 0; iCount < MasterData.Rows.Count; iCount++)
                    {
                        strMasterName = MasterData.Rows[iCount]["TableName"].ToString();

                        if (MasterData.Rows[iCount]["OldValue"].ToString().Trim() != MasterData.Rows[iCount]["NewValue"].ToString().Trim())
                        {
                            if (strMasterName.ToUpper() == "SCHEMEMASTER")
                            {
                                strNewValueMaster = strNewValueMaster + MasterData.Rows[iCount]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[iCount]["NewValue"].ToString().Trim() + ";";
                            }
                            else if (strMasterName.ToUpper() == "SCHEMEDETAILS")
                            {
                                strNewValueDetails = strNewValueDetails + MasterData.Rows[iCount]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[iCount]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strNewValueMaster))
                    {
                        strNewValueMaster = "SchemeMaster_I_[" + strNewValueMaster;
                    }
                    if (!string.IsNullOrEmpty(strNewValueDetails))
                    {
                        strNewValueDetails = "SchemeDetails_I_[" + strNewValueDetails;
                    }
                }

                // Each non-empty part loses its trailing semicolon and gets a closing bracket. The
                // detail parts also lose every single quote.
                if (strOldValueMaster.Length > 0)
                {
                    strOldValueMaster = strOldValueMaster.Substring(0, strOldValueMaster.Length - 1);
                    strOldValueMaster += "]";
                }

                if (strNewValueMaster.Length > 0)
                {
                    strNewValueMaster = strNewValueMaster.Substring(0, strNewValueMaster.Length - 1);
                    strNewValueMaster += "]";
                }

                if (strNewValueDetails.Length > 0)
                {
                    strNewValueDetails = strNewValueDetails.Substring(0, strNewValueDetails.Length - 1);
                    strNewValueDetails = strNewValueDetails.Replace("'", "");
                    strNewValueDetails += "]";
                }

                if (strOldValueDetails.Length > 0)
                {
                    strOldValueDetails = strOldValueDetails.Substring(0, strOldValueDetails.Length - 1);
                    strOldValueDetails = strOldValueDetails.Replace("'", "");
                    strOldValueDetails += "]";
                }

                // When there are no insert details, the details part comes from strOldValue and
                // strNewValue. If strOldValue is empty, both outputs stay empty, so the master
                // text built above is not written and only the diagnostic line is logged.
                if (string.IsNullOrEmpty(strNewValueDetails))
                {
                    if (strOldValue != null && strOldValue != "")
                    {
                        strOldValue = strOldValue.Replace("'", "");

                        if (strOperationType == "Delete")
                        {
                            // A delete records only old values, for example
                            // "SchemeMaster_D_[Name:A]<>SchemeDetails_D_[...]", and it leaves
                            // strNewVals empty.
                            strParentNote = strOldValueMaster + "<>SchemeDetails_D_[" + strOldValue + "]";
                        }
                        else
                        {
                            // strNewValue is a class field and is not set in this method, so its
                            // current value is used here.
                            strNewValue = strNewValue.Replace("'", "");

                            // Details are compared as whole strings, so any edit is logged as a
                            // detail change.
                            if (strOldValue == strNewValue)
                            {
                                strParentNote = strOldValueMaster;
                                strNewVals = strNewValueMaster;
                            }
                            else
                            {
                                strParentNote = strOldValueMaster + "<>SchemeDetails_U_[" + strOldValue + "]";
                                strNewVals = strNewValueMaster + "<>SchemeDetails_U_[" + strNewValue + "]";
                            }
                        }
                    }
                }
                else
                {
                    // An insert joins the master and detail parts with "<>". When no master column
                    // changed, the result begins with "<>".
                    strNewVals = strNewValueMaster + "<>" + strNewValueDetails;
                }

                // The audit record is written only when there is an old or a new string to record.
                if (string.IsNullOrEmpty(strParentNote) && string.IsNullOrEmpty(strNewVals))
                {
                    exp.WriteToLog("SchemeDetails ASPX.CS, if condition check strOldVal", "");
                }
                else
                {
                    WriteToSelsalixAuditLog("", MasterId, strParentNote, strNewVals, strOperationType);
                }
            }
            catch (Exception ex)
            {
                // Any error is logged and swallowed, so no audit record is written for this call.
                exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
            }
        }
    }
}
