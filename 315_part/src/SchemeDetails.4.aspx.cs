/*
 * Handles two parts of the scheme details page: picking item groups, and saving a scheme. When a
 * group is chosen in ddlItemGroup, its options are loaded into chkItemGroup and the entries
 * already held for that group in the session table "dtItemGroup" are ticked again.
 * btnAddItemGroupValue_Click replaces that group's rows in the session table with the ticked items
 * and rebinds lstItemValue. UpdateSchemeMasterInLine writes the scheme header to SchemeMaster and
 * its criteria rows to SchemeDetails in one ODBC transaction: it inserts a new scheme when Flag is
 * '0', and otherwise updates the scheme, rebuilds its details and copies some values to child
 * schemes. SqlText and SqlNumber shape the values that are pasted into the SQL text.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Net.Mail;

public partial class SchemeDetails : System.Web.UI.Page
{
    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Brien
    /// becomes O''Brien. Null stays null, and string concatenation then adds nothing to the
    /// statement.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Passes a numeric column value through unchanged after checking it, because callers paste it
    /// into the SQL without quotes. The text is trimmed first, so " -2.5 " gives "-2.5". The
    /// literal NULL in any letter case is accepted as is. Null, empty text, thousands separators
    /// ("1,000") and exponents ("1e3") fail the parse and throw ArgumentException. Inside
    /// UpdateSchemeMasterInLine that lands in the general catch and rolls the transaction back.
    /// </summary>
    private static string SqlNumber(string value)
    {
        string text = value == null ? "" : value.Trim();
        decimal number;
        if (text.Equals("NULL", StringComparison.OrdinalIgnoreCase))
        {
            return text;
        }
        if (!decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
        {
            throw new ArgumentException("Invalid numeric value.");
        }
        return text;
    }

    protected void ddlItemGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Index 0 is skipped, so choosing it leaves the checkbox list as it was last bound.
            if (ddlItemGroup.SelectedIndex != 0)
            {
                // ITEM lists items from Pitem, optionally filtered by the classification criteria
                // kept in session. The criteria text has its double quotes turned into single
                // quotes so it can serve as a SQL WHERE clause.
                if (ddlItemGroup.SelectedValue == "ITEM")
                {
                    string strConstraint = "";
                    // The session entry must exist. If it is null, ToString throws, the catch
                    // below logs it, and the list is not rebound.
                    if (Session["ItemClassificationCriteria"].ToString() != "")
                    {
                        strConstraint = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                    }
                    strQuery = "SELECT ItemId as Id, Item as Name FROM Pitem " + strConstraint + " order by name";
                }
                else
                {
                    // Any other group value lists that group's subgroups instead.
                    strQuery = "Select Id,Name from Subgroupmaster where GroupId='" + ddlItemGroup.SelectedValue.Replace("'", "''") + "'";
                }

                // The session table holds the selections made so far for all groups. The Select
                // here, the Add in btnAddItemGroupValue_Click and the list binding show that it
                // has GroupID, ControlID and ControlText columns.
                dtItem = (DataTable)Session["dtItemGroup"];
                DataSet ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                chkItemGroup.DataSource = ds;
                chkItemGroup.DataTextField = "Name";
                chkItemGroup.DataValueField = "id";
                chkItemGroup.DataBind();
                // The select-all box is cleared because the ticks are rebuilt below from the saved
                // rows only.
                chkAllItemGroup.Checked = false;
                // Each saved row for this group ticks every list item whose value equals its
                // ControlID. Values with no match in the freshly bound list are ignored.
                foreach (DataRow example in dtItem.Select("GroupID ='" + ddlItemGroup.SelectedValue + "'"))
                {
                    string temp = example["ControlID"].ToString();
                    foreach (ListItem item in chkItemGroup.Items)
                    {
                        if (item.Value == temp)
                        {
                            chkItemGroup.Items[chkItemGroup.Items.IndexOf(item)].Selected = true;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed, so the list may stay partly bound with no
            // message to the user.
            exp.WriteToLog("SchemeDetails.aspxddlItem_SelectedIndexChanged()", ex.Message.ToString());
        }
    }

    protected void btnAddItemGroupValue_Click(object sender, EventArgs e)
    {
        // This runs before the try, so a missing session table throws out of the handler instead
        // of being logged.
        dtItemGroup = (DataTable)Session["dtItemGroup"];
        #region AddItemGroupValue
        DataRow[] foundRows = dtItemGroup.Select("GroupID ='" + ddlItemGroup.SelectedValue + "'");
        try
        {
            foreach (DataRow dr in foundRows)
            {
                // Removing the group's old rows before adding the ticked ones makes the button
                // replace rather than append. If group A held X and Y and now Y and Z are ticked,
                // A ends with Y and Z, and clicking twice adds no duplicates.
                dtItemGroup.Rows.Remove(dr);
            }
            foreach (ListItem item in chkItemGroup.Items)
            {
                if (item.Selected)
                {
                    // Columns are filled by position: group value, item value, and a display text
                    // of the form "GroupText:ItemText", e.g. "Brand:Alpha".
                    dtItemGroup.Rows.Add(ddlItemGroup.SelectedValue, item.Value, ddlItemGroup.SelectedItem.Text.ToString() + ":" + item.Text);
                }
            }
            // The table is written back to session so the next postback and the group re-ticking
            // see the change.
            Session["dtItemGroup"] = dtItemGroup;
            // The list box is rebound from the whole table, so it shows the selections of every
            // group, not just the current one.
            lstItemValue.Items.Clear();
            lstItemValue.DataSource = dtItemGroup;
            lstItemValue.DataTextField = "ControlText";
            lstItemValue.DataValueField = "ControlID";
            lstItemValue.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeDetails.aspxbtnAddItemGroupValue_Click()", ex.Message.ToString());
        }
        #endregion

    }

    /// <summary>
    /// Saves a scheme in one transaction. Flag '0' inserts a new scheme under a fresh id unless the
    /// name is taken; any other Flag updates scheme mId and replaces all of its SchemeDetails rows.
    /// The out parameter is set to mId only after the commit, so it stays "" whenever an exception
    /// rolls the work back. When the name already exists, nothing is written, the empty transaction
    /// still commits, and schemeid gets the mId the caller passed in.
    /// </summary>
    private void UpdateSchemeMasterInLine(string ConnectionString, string mId, string uid, string schemeName, string fromDate, string toDate, Dictionary<string, string> DicGroup, string[] strDistributor, Dictionary<string, string> ItemRate, string[] Item, string[] strCustomer, char Flag, bool loginStatus, string SchemeArea, bool strGroupCheck, string parentscheme, string[] strCustomerGroup, bool AvgGrp, bool strMultiLic, bool strExcludeExcp, string IsGeneration, int isStandard, string remark, bool IsProRata, bool maxLimitValidation, string schemeRounding, string SchemeApplicable, string SchemeBeneficiary, string LiftingUOM, string FreeProductUOM, string ClaimType, bool SlabAsPerDistributor, bool GroupScheme, bool AdditionalRebate, string ContributionItem, bool IsInvoiceBasedScheme, string SchemeOnVoucherTPDate, bool IsIncludeFreeQuantity, out string schemeid)
    {
        schemeid = "";
        // These session markers are overwritten as steps complete, so after a failure they show
        // the last step that was reached.
        Session["ErrorLocation"] = "SchemeClass Class, Update Function";
        Session["ErrorPosition"] = "Before Creating Objects";
        GenClass genClass = new GenClass();

        OdbcConnection conn = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction transaction = null;

        Session["ErrorPosition"] = "After Creating Objects";

        string strQuery;
        // The boolean options are turned into 0/1 integers because they are pasted directly into
        // the SQL text.
        int groupapp = 0, avgGrp = 0, multiLic = 0, excludeExcp = 0, proRata = 0, maxLimitValid = 0, slabAsPerDist = 0, isInvoiceBasedScheme = 0, groupScheme = 0, additionalRebate = 0;
        // When strItemSelection is "0", Item holds plain item ids. Otherwise each Item entry is a
        // classified "ControlId:...:Value" string, split further down.
        strItemSelection = (string)this.ViewState["strSchemeItemClassification"];
        IsItemClassification = (string)this.ViewState["IsItemClassification"];
        String gcon = "";
        int isIncludeFreeQuantity = 0;

        try
        {
            // The numeric tags written to the log mark how far the method got.
            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "10");
            conn.ConnectionString = ConnectionString;
            conn.Open();
            Session["ErrorPosition"] = "After Connection Open";

            // All following writes share this transaction. Commands that run on the open
            // connection, such as cmd5 and cmd8, must be given it, because ADO.NET refuses to
            // execute a command that is not enlisted while the connection has a pending local
            // transaction.
            transaction = conn.BeginTransaction();
            cmd.Connection = conn;
            cmd.Transaction = transaction;
            Session["ErrorPosition"] = "After BeginTransaction";
            if (AvgGrp == true) avgGrp = 1; else avgGrp = 0;
            if (strMultiLic == true) multiLic = 1; else multiLic = 0;
            if (strExcludeExcp == true) excludeExcp = 1; else excludeExcp = 0;
            if (IsProRata == true) proRata = 1; else proRata = 0;
            if (maxLimitValidation == true) maxLimitValid = 1; else maxLimitValid = 0;
            if (SlabAsPerDistributor == true) slabAsPerDist = 1; else slabAsPerDist = 0;
            if (IsInvoiceBasedScheme == true) isInvoiceBasedScheme = 1; else isInvoiceBasedScheme = 0;
            if (GroupScheme == true) groupScheme = 1; else groupScheme = 0;
            if (AdditionalRebate == true) additionalRebate = 1; else additionalRebate = 0;
            if (IsIncludeFreeQuantity == true) isIncludeFreeQuantity = 1; else isIncludeFreeQuantity = 0;
            // Only a scheme with no parent takes GroupApplicable from the checkbox; a child copies
            // its parent's stored value. If no parent row is found, ExecuteScalar returns null and
            // Convert.ToInt32 gives 0.
            if (parentscheme == "")
            {
                if (strGroupCheck == true) groupapp = 1; else groupapp = 0;
            }
            else
            {
                strQuery = "select groupapplicable from schememaster where id = '" + SqlText(parentscheme) + "'";
                OdbcCommand cmd5 = new OdbcCommand(strQuery, conn);
                cmd5.Transaction = transaction;
                groupapp = Convert.ToInt32(cmd5.ExecuteScalar());
            }

            if (Flag == '0')
            {
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "20");
                // A nonzero result means the name is already in SchemeMaster (see the message
                // below). The check uses ConnectionString rather than conn, so it runs outside
                // this transaction, and so does GetNextID.
                int recCnt = cmGen.GetID(ConnectionString, "SchemeMaster", "Name", schemeName);
                if (recCnt == 0)
                {
                    OdbcCommand cmd8 = new OdbcCommand("Select max(Slab) from schemeslabs, schememaster where schemeslabs.schemeid=schememaster.id and schememaster.name='" + SqlText(schemeName) + "' and schememaster.fromdate='" + SqlText(fromDate) + "' and schememaster.todate='" + SqlText(toDate) + "'", conn);
                    cmd8.Connection = conn;
                    cmd8.Transaction = transaction;
                    // MAX always returns one row, and when there are no slabs its value is DBNull,
                    // whose ToString is "". That is what this guard tests for.
                    if (cmd8.ExecuteScalar().ToString() != "")
                    {
                        int itemId = Convert.ToInt32(cmd8.ExecuteScalar().ToString());
                    }
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "30");

                    Session["ErrorPosition"] = "Before GetNextID For NO 1";
                    int intID = genClass.GetNextID(ConnectionString, "SchemeMaster", "Id");
                    Session["ErrorPosition"] = "After GetNextID";
                    // The new numeric id is formatted by genClass.FillZero with width 15. The
                    // result becomes the key of the new scheme and also replaces mId, so the
                    // copied slabs and the returned schemeid use it.
                    uid = genClass.FillZero(intID, 15);
                    Session["ErrorPosition"] = "After FillZero For UID";
                    mId = uid;



                    // Text values are escaped with SqlText, and numeric ones are checked by
                    // SqlNumber and left unquoted. The generation, validation and upload columns
                    // start as NULL, Active is '1', and CreatedBy comes from Session["UserId"].
                    strQuery = @"Insert Into SchemeMaster(Id,Name,FromDate,ToDate,SchemeArea,GroupApplicable,Parentscheme," +
                            "Groupavg,IsMultipleLicences,ExcludeException,IsStandard,Remark,ProRata,MaxLimitValidation,SchemeRounding,SchemeApplicable,SchemeBeneficiary,LiftingUOM,FreeQuantityUOM,ClaimType,GeneratedOn,ValidatedOn,ValidatedByUser,SlabAsPerDistributor,UploadFlag,UploadedOn,UploadedByUser,Remarks,GroupScheme,AdditionalRebate,Active,IsInvoiceBasedScheme,SchemeOnVoucherTPDate,IncludeFreeQuantityInLifting,CreatedBy,CreationDate,LasteditDate)" +
                                                " Values ('" + uid + "','" + SqlText(schemeName) + "','" + SqlText(fromDate) + "','" + SqlText(toDate) + "','" + SqlText(SchemeArea) + "'," + groupapp + ",'" + SqlText(parentscheme) + "'," + avgGrp + "," + multiLic + ", " + excludeExcp + "," + isStandard + ",'" + SqlText(remark) + "'," + proRata + "," + maxLimitValid + "," + SqlNumber(schemeRounding) + "," + SqlNumber(SchemeApplicable) + "," + SqlNumber(SchemeBeneficiary) + "," + SqlNumber(LiftingUOM) + "," + SqlNumber(FreeProductUOM) + ",'" + SqlText(ClaimType) + "'," + "NULL" + "," + "NULL" + "," + "NULL" + "," + slabAsPerDist + "," + "NULL" + "," + "NULL" + "," + "NULL" + "," + "NULL" + "," + groupScheme + "," + additionalRebate + ",'1'," + isInvoiceBasedScheme + "," + SqlNumber(SchemeOnVoucherTPDate) + "," + isIncludeFreeQuantity + ",'" + SqlText((string)Session["UserId"]) + "',getdate(),getdate())";

                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "40");

                    string values = "";
                    // Each group criterion becomes one detail row, with the key as ControlId and
                    // the value as ControlValue.
                    foreach (KeyValuePair<string, string> item in DicGroup)
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "70:" + item.Key);
                        strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                   " VALUES ('" + uid + "','" + SqlText(item.Key) + "','" + SqlText(item.Value) + "')";
                        cmd.CommandText = strQuery;
                        cmd.ExecuteNonQuery();
                    }

                    //Insert the Distributor

                    values = "";
                    // Null slots are skipped, so the arrays may be sparse. All remaining ids go
                    // into one DISTRIBUTOR row.
                    for (int k = 0; k < strDistributor.Length; k++)
                    {
                        if (strDistributor[k] != null)
                        {
                            // Each id is escaped twice and wrapped in doubled quotes, so the
                            // stored text is itself a quoted SQL list. For D1 and D2 the string is
                            // ''D1'',''D2'', and after the trailing comma is dropped the row
                            // stores 'D1','D2'. An id like O'Brien is stored as O''Brien and stays
                            // valid when that text is pasted into later SQL.
                            values = values + "''" + SqlText(SqlText(strDistributor[k])) + "'',";
                        }
                    }
                    if (values != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "75");
                        strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                       " VALUES ('" + uid + "','DISTRIBUTOR','" + values.Remove(values.Length - 1, 1) + "')";
                        cmd.CommandText = strQuery;
                        cmd.ExecuteNonQuery();
                    }

                    if (strItemSelection == "0")
                    {
                        values = "";
                        // In item-level mode all item ids go into a single ITEM row, quoted the
                        // same way as the distributors.
                        for (int j = 0; j < Item.Length; j++)
                        {
                            if (Item[j] != null)
                            {
                                values = values + "''" + SqlText(SqlText(Item[j])) + "'',";

                                if (IsGeneration == "1")
                                {
                                    // The rate is looked up by item id, so a missing key throws
                                    // KeyNotFoundException and rolls everything back. Rates are
                                    // collected unquoted in the same order as the items, e.g.
                                    // "5,7.5,".
                                    gcon = gcon + SqlText(ItemRate[Item[j]]) + ",";
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(values))
                        {
                            strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                             " VALUES ('" + uid + "','ITEM','" + values.Remove(values.Length - 1, 1) + "')";

                            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "80");
                            cmd.CommandText = strQuery;
                            // A timeout of 0 means no limit. The setting stays on cmd for every
                            // later statement in this call.
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();

                        }
                    }
                    else
                    {

                        // In classified mode each entry gives its own row: ControlId is the text
                        // before the first colon, and the value is the text after the last colon.
                        // "BRAND:Brand A:B01" becomes ControlId BRAND with value B01. An entry
                        // with no colon makes Substring(0, -1) throw, which rolls back.
                        for (int i = 0; i < Item.Length; i++)
                        {
                            values = "";
                            string controlValue = string.Empty;
                            int ind;
                            string controlText = string.Empty;
                            if (Item[i] != null)
                            {
                                controlValue = Item[i].Substring(Item[i].LastIndexOf(":") + 1);
                                ind = Item[i].IndexOf(":");
                                controlText = Item[i].Substring(0, ind);
                                // values is reset on every pass, so each row stores one
                                // single-escaped value rather than a quoted list. gcon is not
                                // filled in this mode, so no generation rate row is written.
                                values = values + controlValue + ",";
                            }
                            if (!string.IsNullOrEmpty(values))
                            {
                                strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                          " VALUES ('" + uid + "','" + SqlText(controlText) + "','" + SqlText(values.Remove(values.Length - 1, 1)) + "')";

                                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "80");
                                cmd.CommandText = strQuery;
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    // The GENERATIONRATE statement is built and then run only when generation is
                    // on and at least one rate was collected. The trailing comma is removed inside
                    // the statement.
                    if (IsGeneration == "1" && !string.IsNullOrEmpty(gcon))
                    {
                        strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                        " VALUES ('" + uid + "','GENERATIONRATE','" + gcon.Remove(gcon.Length - 1, 1) + "')";
                    }
                    if (gcon != "" && IsGeneration == "1")
                    {

                        cmd.CommandText = strQuery;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                    }

                    // The contribution item is escaped inline; a null ContributionItem would throw
                    // here and roll back.
                    if (AdditionalRebate == true)
                    {
                        strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                      " VALUES ('" + uid + "','CONTRIBUTIONITEM','" + ContributionItem.Replace("'", "''") + "')";
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "Before Additional Rebate");
                        cmd.CommandText = strQuery;
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                    }

                    //Insert the  Customer
                    values = "";
                    for (int k = 0; k < strCustomer.Length; k++)
                    {
                        if (strCustomer[k] != null)
                        {
                            values = values + "''" + SqlText(SqlText(strCustomer[k])) + "'',";
                        }
                    }
                    if (values != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "90");
                        strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                       " VALUES ('" + uid + "','CUSTOMER','" + values.Remove(values.Length - 1, 1) + "')";
                        cmd.CommandText = strQuery;
                        cmd.ExecuteNonQuery();
                    }

                    // If ViewState has no CopyScheme entry, isCopyScheme keeps whatever value the
                    // field already held.
                    if (this.ViewState["CopyScheme"] != null)
                    {
                        if (this.ViewState["CopyScheme"].ToString() == "1")
                        {
                            isCopyScheme = true;
                        }
                        else
                        {
                            isCopyScheme = false;
                        }
                    }
                    if (isCopyScheme == true)
                    {
                        // Copies every slab of the scheme named by the query string "id" onto the
                        // new scheme id. A missing query value throws and rolls back the whole
                        // insert.
                        strQuery = "Insert Into SchemeSlabs(SchemeId,Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit) select '" + mId + "',Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit from schemeslabs where schemeid ='" + SqlText(Request.QueryString["id"].ToString()) + "' ";
                        cmd.CommandText = strQuery;
                        cmd.ExecuteNonQuery();
                        lblErrorMsg.Text = "Scheme copied succesfully."; 
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Scheme Name already exists.";
                }
                Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";
            }
            else
            {
                // The update path rewrites the header columns and stamps LasteditDate and
                // EditedBy; CreatedBy and CreationDate are left unchanged.
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "22");
                strQuery = "UPDATE SchemeMaster Set Name='" + SqlText(schemeName) + "',FromDate= '" + SqlText(fromDate) + "'," +
                        "ToDate='" + SqlText(toDate) + "',SchemeArea='" + SqlText(SchemeArea) + "',GroupApplicable=" + groupapp + ", " +
                        "ParentScheme='" + SqlText(parentscheme) + "', " +
                        "Groupavg=" + avgGrp + ",IsMultipleLicences=" + multiLic + ",ExcludeException=" + excludeExcp + ",IsStandard = " + isStandard + ",Remark = '" + SqlText(remark) + "',ProRata=" + proRata + ",MaxLimitValidation = " + maxLimitValid + ",SchemeRounding= " + SqlNumber(schemeRounding) + ",SchemeApplicable= " + SqlNumber(SchemeApplicable) + ",SchemeBeneficiary= " + SqlNumber(SchemeBeneficiary) + ",LiftingUOM= " + SqlNumber(LiftingUOM) + ",FreeQuantityUOM= " + SqlNumber(FreeProductUOM) + ",ClaimType = '" + SqlText(ClaimType) + "',SlabAsPerDistributor = " + slabAsPerDist + ",GroupScheme=" + groupScheme + ",AdditionalRebate=" + additionalRebate + ",IsInvoiceBasedScheme=" + isInvoiceBasedScheme + ",SchemeOnVoucherTPDate= " + SqlNumber(SchemeOnVoucherTPDate) + ",IncludeFreeQuantityInLifting=" + isIncludeFreeQuantity + ",LasteditDate=Getdate(),EditedBy='" + SqlText((string)Session["UserId"]) + "' where Id='" + SqlText(mId) + "'";
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                // Child schemes are kept in line with the parent's GroupApplicable value.
                strQuery = "UPDATE SchemeMaster Set GroupApplicable=" + groupapp + " where ParentScheme ='" + SqlText(mId) + "'";
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "33");
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "44");
                // Every detail row of the scheme is deleted and then re-inserted below. The lists
                // passed in must therefore be complete sets, not just the changes.
                strQuery = "DELETE FROM SCHEMEDETAILS WHERE SCHEMEID='" + SqlText(mId) + "'";
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeDetails Delete";

                string values = "";
                foreach (KeyValuePair<string, string> item in DicGroup)
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "66:" + item.Key);
                    strQuery = " INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue)" +
                               " VALUES ('" + SqlText(mId) + "','" + SqlText(item.Key) + "','" + SqlText(item.Value) + "')";
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                }

                //Insert the Distributor
                values = "";
                for (int k = 0; k < strDistributor.Length; k++)
                {
                    if (strDistributor[k] != null)
                    {
                        values = values + "''" + SqlText(SqlText(strDistributor[k])) + "'',";
                    }
                }
                if (values != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "67");
                    strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                   " VALUES ('" + SqlText(mId) + "','DISTRIBUTOR','" + values.Remove(values.Length - 1, 1) + "')";
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                }

                if (strItemSelection == "0")
                {
                    if (IsItemClassification == "0")
                    {
                        // This removes the scheme's rows whose ControlId is an item-applicable
                        // group, apart from the ids excluded in the subquery.
                        strQuery = "delete from SchemeDetails where SchemeId='" + SqlText(mId) + "' and ControlId in (select ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId <> 'BRANCH' and GroupId<>'UOM' and GroupId <> 'DISTRIBUTOR' and GroupId<>'ITEMALIAS' and GroupId<>'item'))";
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        cmd.CommandText = strQuery;
                        cmd.ExecuteNonQuery();
                    }

                    values = "";
                    for (int j = 0; j < Item.Length; j++)
                    {
                        if (Item[j] != null)
                        {
                            values = values + "''" + SqlText(SqlText(Item[j])) + "'',";
                            if (IsGeneration == "1")
                            {
                                gcon = gcon + SqlText(ItemRate[Item[j]]) + ",";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(values))
                    {
                        strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                         " VALUES ('" + SqlText(mId) + "','ITEM','" + values.Remove(values.Length - 1, 1) + "')";

                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        cmd.CommandText = strQuery;
                        cmd.ExecuteNonQuery();


                        // Child schemes get the same ITEM list, but only where they already have
                        // an 'item' row; a child without one is not given a row here.
                        strQuery = " UPDATE SCHEMEDETAILS set Controlvalue = '" + values.Remove(values.Length - 1, 1) + "' where controlid = 'item' and schemeid in (select id from schememaster where parentscheme = '" + SqlText(mId) + "')";
                        cmd.CommandText = strQuery;
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {

                    if (IsItemClassification == "1")      //To check whether Item Classification is changed.If changed, 
                    {                                     //then remove all previous record.
                        strQuery = strQuery = "delete from SchemeDetails where SchemeId='" + SqlText(mId) + "' and controlid='ITEM'";
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        cmd.CommandText = strQuery;
                        cmd.ExecuteNonQuery();
                    }
                    for (int i = 0; i < Item.Length; i++)
                    {
                        values = "";
                        string controlValue = string.Empty;
                        int ind;
                        string controlText = string.Empty;
                        if (Item[i] != null)
                        {
                            controlValue = Item[i].Substring(Item[i].LastIndexOf(":") + 1);
                            ind = Item[i].IndexOf(":");
                            controlText = Item[i].Substring(0, ind);
                            values = values + controlValue + ",";
                        }
                        if (!string.IsNullOrEmpty(values))
                        {
                            strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                     " VALUES ('" + SqlText(mId) + "','" + SqlText(controlText) + "','" + SqlText(values.Remove(values.Length - 1, 1)) + "')";

                            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                            cmd.CommandText = strQuery;
                            cmd.ExecuteNonQuery();

                            // Each classified value is also copied to the child schemes' existing
                            // rows with the same ControlId.
                            strQuery = " UPDATE SCHEMEDETAILS set Controlvalue = '" + SqlText(values.Remove(values.Length - 1, 1)) + "' where controlid = '" + SqlText(controlText) + "' and schemeid in (select id from schememaster where parentscheme = '" + SqlText(mId) + "')";
                            cmd.CommandText = strQuery;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                // Removes the trailing comma from the rates and from the last item list. gcon is
                // only non-empty in item-level mode, where every item that adds a rate also adds
                // to values, so values is never empty here. values is rebuilt before it is used
                // again.
                if (IsGeneration == "1" && gcon != "")
                {
                    gcon = gcon.Remove(gcon.Length - 1, 1);
                    values = values.Remove(values.Length - 1, 1);
                }
                // gcon can only be non-empty when IsGeneration is "1", so it has already been
                // trimmed at this point.
                if (gcon != "")
                {
                    //Insert generation rate
                    strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                   " VALUES ('" + SqlText(mId) + "','GENERATIONRATE','" + gcon + "')";
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "81");
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();

                    //update for child

                    strQuery = " UPDATE SCHEMEDETAILS set Controlvalue = '" + gcon + "' where controlid = 'GENERATIONRATE' and schemeid in (select id from schememaster where parentscheme = '" + SqlText(mId) + "')";
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();

                }

                // Customers are stored exactly as distributors are: one CUSTOMER row holding a
                // quoted, comma-separated list.
                values = "";
                for (int k = 0; k < strCustomer.Length; k++)
                {
                    if (strCustomer[k] != null)
                    {
                        values = values + "''" + SqlText(SqlText(strCustomer[k])) + "'',";
                    }
                }
                if (values != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "88");
                    strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                   " VALUES ('" + SqlText(mId) + "','CUSTOMER','" + values.Remove(values.Length - 1, 1) + "')";
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                }

                if (AdditionalRebate == true)
                {
                    strQuery = " INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue)" +
                                  " VALUES ('" + SqlText(mId) + "','CONTRIBUTIONITEM','" + ContributionItem.Replace("'", "''") + "')";
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "Before Additional Rebate");
                    cmd.CommandText = strQuery;
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }
            }
            // Nothing becomes visible until this commit. The result id is assigned only after it
            // succeeds.
            transaction.Commit();
            schemeid = mId;
        }
        catch (OdbcException exc)
        {
            // Both catch blocks roll back, log the error and return without rethrowing. The caller
            // sees the failure only as an empty schemeid.
            if (transaction != null)
                transaction.Rollback();
            exp.WriteToLog("SchemeClass Class, Update", exc.ToString());
            Console.WriteLine(exc.Message.ToString());
        }
        catch (Exception exc)
        {
            if (transaction != null)
                transaction.Rollback();
            exp.WriteToLog("SchemeClass Class, Update", exc.ToString());
            Console.WriteLine(exc.Message.ToString());
        }
        finally
        {
            // The connection is closed on every path, including after a rollback.
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
}
