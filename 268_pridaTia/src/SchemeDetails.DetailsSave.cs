/*
 * Saves a scheme's detail rows into SCHEMEDETAILS inside a transaction the caller supplies, and
 * runs the page handlers that build the item-classification tree those rows draw on. The save
 * walks the inputs in a fixed order: group controls, distributors, items, generation rates,
 * customers, then the contribution item. As it goes it records an audit trail, as text in
 * strNewValue when updating or as rows in dtMasterInfo when inserting, and hands that to LogEntry
 * at the end. The add and remove handlers keep the classification in the session table
 * "dtItemGroup", which the save reads when strItemSelection is "2". The copy handler sets a
 * ViewState flag that makes a later save clone the source scheme's slabs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace pridaTia
{
    public partial class SchemeDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Every statement runs on dmlTran, so nothing here commits; any failure is logged and
        /// rethrown wrapped, and the caller decides the transaction's fate. SDId is a running row
        /// counter seeded from strSchemeDetailsMaxId. It only affects stored data in the
        /// classification branch, where it offsets ParentId values. IsUpdate picks the audit form:
        /// text appended to strNewValue for updates, rows in dtMasterInfo for inserts. On update,
        /// item-related values are also pushed to every scheme whose parentscheme is SchemeId.
        /// </summary>
        void UpdateSchemeDetailsInLine(bool IsUpdate, string SchemeId, Dictionary<string, string> DicGroup, string[] strDistributor
            , Dictionary<string,string> ItemRate,string[] Item, string[] strCustomer, bool AdditionalRebate, string ContributionItem,string strSchemeDetailsMaxId, OdbcTransaction dmlTran)
        {
            OdbcCommand cmd = new OdbcCommand();
            // StrId is a shared field reused as the accumulator for every comma-joined list below,
            // so it must be cleared before each list is built.
            StrId = "";
            string strInsSql = string.Empty;
            string strItemRate = "";
            string Cate = string.Empty;
            string Id = string.Empty;
            int index = 0;
            string strIndex = string.Empty;
            int i = 0;
            int SDId=0;
            try
            {
                // Seeds the counter one past the known maximum, for example "41" gives 42; an
                // empty string starts it at 0.
                if (strSchemeDetailsMaxId == "")
                {
                    SDId = 0;                
                }
                else
                {
                    SDId = Convert.ToInt32(strSchemeDetailsMaxId) + 1;                
                }
                cmd.Connection = dmlTran.Connection;
                cmd.Transaction = dmlTran;
                // The per-row commands below are built on conn with dmlTran, so conn is opened
                // here if closed.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }

                // Writes one row per dictionary entry, with the key as ControlId and the value as
                // ControlValue. For updates the pairs are chained onto strNewValue as
                // "key:value,".
                foreach (KeyValuePair<string, string> pair in DicGroup)
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeDetailsInLine() ", "66:" + pair.Key);
                    strInsSql = "INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                    cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                    cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                    cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = pair.Key;
                    cmd.Parameters.Add(new OdbcParameter("ControlValue", OdbcType.VarChar)).Value = pair.Value;
                    cmd.ExecuteNonQuery();
                    SDId = SDId + 1;

                    if (IsUpdate)
                        strNewValue = strNewValue + pair.Key + ":" + pair.Value + ",";
                    else
                        dtMasterInfo.Rows.Add(new object[] {"SCHEMEDETAILS", Convert.ToString(pair.Key),"",pair.Value});
                }
                // Turns the trailing comma into the section terminator, for example "A:1,B:2,"
                // becomes "A:1,B:2;".
                if(!String.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                    strNewValue += ";";
                }
                 StrId = "";
                // Builds a quoted, comma-separated list from the non-null entries. For example
                // ["D1", null, "D2"] gives "'D1','D2',", and the trailing comma is removed before
                // storing.
                for (i = 0; i < strDistributor.Length; i++)
                {
                    if (strDistributor[i] != null)
                    {
                        StrId = StrId + "'" + strDistributor[i] + "',";
                    }
                }
                // A DISTRIBUTOR row is written only when at least one non-null distributor was
                // supplied.
                if (StrId != "")
                {                    
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeDetailsInLine() ", "67");
                    strInsSql = "INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                    cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                    cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                    cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = "DISTRIBUTOR";
                    cmd.Parameters.Add(new OdbcParameter("ControlValue", OdbcType.VarChar)).Value = StrId.Remove(StrId.Length - 1, 1);
                    cmd.ExecuteNonQuery();
                    SDId = SDId + 1;

                    if (IsUpdate)
                        strNewValue = strNewValue + "DISTRIBUTOR:" + StrId.Remove(StrId.Length - 1, 1) + ";";
                    else
                        dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "DISTRIBUTOR", "", StrId.Remove(StrId.Length - 1, 1) });
                }
                #region "Item Section"
                // strItemSelection picks how items are stored. "0" or empty stores one quoted ITEM
                // list. "1" stores one row per item, keyed by a prefix taken from the item string.
                // "2" stores the classification tree from the session table.
                if (strItemSelection== "0" || strItemSelection == "")
                {
                    StrId = "";
                    for (i = 0; i < Item.Length; i++)
                    {
                        if (Item[i] != null)
                        {
                            StrId = StrId + "'" + Item[i] + "',";
                            // When IsGeneration is "1", each item's rate is looked up by the item
                            // string. An item with no key in ItemRate makes the indexer throw, and
                            // the whole save fails through the catch below.
                            if (IsGeneration=="1")
                            {
                                strItemRate = strItemRate + "'" + ItemRate[Item[i]] + "',";
                            } 
                        }
                    }
                    if (!string.IsNullOrEmpty(StrId))
                    {                        
                        strInsSql = "INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                        cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                        cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                        cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = "ITEM";
                        cmd.Parameters.Add(new OdbcParameter("ControlValue", OdbcType.VarChar)).Value = StrId.Remove(StrId.Length - 1, 1);
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        cmd.ExecuteNonQuery();
                        SDId = SDId + 1;
                        // On update, the same ITEM list is copied onto every child scheme, meaning
                        // those whose schememaster.parentscheme equals SchemeId.
                        if (IsUpdate)
                        {
                            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "90");
                            strInsSql = "UPDATE SCHEMEDETAILS set Controlvalue = ? where controlid = ? and schemeid in (select id from schememaster where parentscheme = ?)";
                            cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                            cmd.Parameters.Add(new OdbcParameter("Controlvalue", OdbcType.VarChar)).Value = StrId.Remove(StrId.Length - 1, 1);
                            cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = "ITEM";
                            cmd.Parameters.Add(new OdbcParameter("parentscheme", OdbcType.VarChar)).Value = SchemeId;
                            cmd.ExecuteNonQuery();
                        }
                        // The ViewState flag survives postbacks, while the isCopyScheme field
                        // alone does not. The field is refreshed from it here when the flag
                        // exists.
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
                            // Clones every slab of the source scheme, identified by the "id"
                            // query-string value, under the new SchemeId in a single INSERT ...
                            // SELECT. It needs that query-string key to be present; otherwise
                            // ToString on null throws.
                            strInsSql = "Insert Into SchemeSlabs(SchemeId,Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,"
                            + "CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit) select ?" + ",Slab,LiftingQuantity,FreeItemId"
                            + ",FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit from schemeslabs"
                            + " where schemeid = ? ";
                            cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                            cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                            cmd.Parameters.Add(new OdbcParameter("schemeid", OdbcType.VarChar)).Value = Request.QueryString["id"].ToString();
                            cmd.ExecuteNonQuery();
                            lblErrorMsg.Text = "Scheme copied succesfully.";
                        }

                    }
                    else
                    {
                        // Reached when every item entry was null, so no ITEM row, no slab copy and
                        // no generation rate are written on this path.
                        lblErrorMsg.Text = "Scheme Name already exists.";
                    }
                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";
                }
                else if (strItemSelection == "1")
                {
                    // Each item is handled on its own, because StrId is cleared on every pass, so
                    // each non-null item yields its own row.
                    for (i = 0; i < Item.Length; i++)
                    {
                        StrId = "";
                        if (Item[i] != null)
                        {
                            // For an item such as "BRAND:X:5", Cate is the text after the last
                            // colon ("5") and strIndex the text before the first colon ("BRAND").
                            // The row stored is ControlId "BRAND", ControlValue "5". An item with
                            // no colon makes IndexOf return -1, so Substring throws.
                            Cate = Item[i].Substring(Item[i].LastIndexOf(":") + 1);
                            index = Item[i].IndexOf(':');
                            strIndex = (Item[i].Substring(0, index));
                            StrId = StrId + Cate + ",";
                        }

                        if (!string.IsNullOrEmpty(StrId))
                        {                            
                            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                            strInsSql = "INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                            cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                            cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                            cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = strIndex;
                            cmd.Parameters.Add(new OdbcParameter("ControlValue", OdbcType.VarChar)).Value = StrId.Remove(StrId.Length - 1, 1);   
                            cmd.ExecuteNonQuery();

                            if (IsUpdate)
                            {
                                strInsSql = "UPDATE SCHEMEDETAILS set Controlvalue = ? where controlid = ? and schemeid in (select id from schememaster where parentscheme = ?)";
                                cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                                cmd.Parameters.Add(new OdbcParameter("Controlvalue", OdbcType.VarChar)).Value = StrId.Remove(StrId.Length - 1, 1);
                                cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = strIndex;
                                cmd.Parameters.Add(new OdbcParameter("parentscheme", OdbcType.VarChar)).Value = SchemeId;
                                cmd.ExecuteNonQuery();   
                             }
                        }
                    }
                }
                else if (strItemSelection == "2")
                {
                    // Reads the classification built by btnAddItemGroupValue_Click. Its rows hold
                    // ID, GroupID, ControlID (the comma-joined selected values), ControlText and
                    // ParentId, all cast as strings. Rows with an empty ControlID are skipped.
                    dtItemGroup = (DataTable)Session["dtItemGroup"];
                    int maxId = 0;
                    for (int i1 = 0; i1 < dtItemGroup.Rows.Count; i1++)
                    {
                        strItemControlId = "";
                        if (!string.IsNullOrEmpty((string)dtItemGroup.Rows[i1]["ControlID"]))
                        {
                            strItemControlId = (string)dtItemGroup.Rows[i1]["ControlID"];
                            // The single-quote-doubled copy feeds the audit text and the
                            // child-scheme UPDATE, while the INSERT below takes ControlID straight
                            // from the row.
                            strItemControlId = strItemControlId.Replace("'", "''");
                            // maxId keeps the offset ID of the last qualifying row. For example,
                            // SDId 42 and row ID "3" give 45.
                            maxId = SDId + Convert.ToInt32((string)dtItemGroup.Rows[i1]["ID"]);
                            // An empty ParentId marks a top-level classification, stored without a
                            // ParentId column. A row of ID 3 under node 1 with SDId 42 gets
                            // ParentId 43.
                            if ((string)dtItemGroup.Rows[i1]["ParentId"] == "")
                            {

                                strInsSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                                cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                                cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                                cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = (string)dtItemGroup.Rows[i1]["GroupID"];
                                cmd.Parameters.Add(new OdbcParameter("ControlValue", OdbcType.VarChar)).Value = (string)dtItemGroup.Rows[i1]["ControlID"];
                                // In this branch the audit row goes to dtMasterInfo whether or not
                                // this is an update. Updates also append to strNewValue.
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", (string)dtItemGroup.Rows[i1]["GroupID"] ?? "", "", strItemControlId });
                                if (IsUpdate) strNewValue = strNewValue + (string)dtItemGroup.Rows[i1]["GroupID"] + ":" + strItemControlId + ";";
                            }
                            else
                            {
                                strInsSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue,ParentId) VALUES (?,?,?,?)";
                                cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                                cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                                cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = (string)dtItemGroup.Rows[i1]["GroupID"];
                                cmd.Parameters.Add(new OdbcParameter("ControlValue", OdbcType.VarChar)).Value = (string)dtItemGroup.Rows[i1]["ControlID"];
                                cmd.Parameters.Add(new OdbcParameter("ParentId", OdbcType.Int)).Value = SDId + Convert.ToInt32((string)dtItemGroup.Rows[i1]["ParentId"]);
                                dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", (string)dtItemGroup.Rows[i1]["GroupID"] + "/ParentId", "", strItemControlId + "/" + (SDId + Convert.ToInt32((string)dtItemGroup.Rows[i1]["ParentId"])) });
                                if (IsUpdate) strNewValue = strNewValue + (string)dtItemGroup.Rows[i1]["GroupID"] + "/ParentId :" + strItemControlId + "/" + (SDId + Convert.ToInt32((string)dtItemGroup.Rows[i1]["ParentId"])) + ";";
                            }
                            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                            cmd.ExecuteNonQuery();

                            if (IsUpdate)
                            {
                                strInsSql = "UPDATE SCHEMEDETAILS set Controlvalue = ? where controlid = ? and schemeid in (select id from schememaster where parentscheme = ?)";
                                cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                                cmd.Parameters.Add(new OdbcParameter("Controlvalue", OdbcType.VarChar)).Value = strItemControlId;
                                cmd.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = (string)dtItemGroup.Rows[i1]["GroupID"];
                                cmd.Parameters.Add(new OdbcParameter("parentscheme", OdbcType.VarChar)).Value = SchemeId;
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    // Moves the counter past the last classification row handled. If no row had a
                    // ControlID, maxId stays 0 and SDId becomes 1.
                    SDId = maxId + 1;
                }
                #endregion

                // strItemRate is only filled in the "0"/empty item branch with IsGeneration "1".
                // Here its trailing comma is removed, so "'10','12'," becomes "'10','12'".
                if (IsGeneration == "1" && strItemRate != "")
                {
                    strItemRate = strItemRate.Remove(strItemRate.Length - 1, 1);
                    StrId = StrId.Remove(StrId.Length - 1, 1);
                }

                // Writes a GENERATIONRATE row holding the rate list in the same order as the ITEM
                // list. On update it is also copied onto the child schemes, like the item values.
                if (strItemRate != "")
                {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeDetailsInLine() ", "81");
                        strInsSql = "INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                        cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                        cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                        cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = "GENERATIONRATE";
                        cmd.Parameters.Add(new OdbcParameter("ControlValue", OdbcType.VarChar)).Value = strItemRate;
                        cmd.ExecuteNonQuery();

                        if (IsUpdate)
                        {

                            strInsSql = "UPDATE SCHEMEDETAILS set Controlvalue = ? where controlid = ? and schemeid in (select id from schememaster where parentscheme = ?)";
                            cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                            cmd.Parameters.Add(new OdbcParameter("Controlvalue", OdbcType.VarChar)).Value = strItemRate;
                            cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = "GENERATIONRATE";
                            cmd.Parameters.Add(new OdbcParameter("parentscheme", OdbcType.VarChar)).Value = SchemeId;
                            cmd.ExecuteNonQuery();

                            strNewValue = strNewValue + "GENERATIONRATE:" + strItemRate + ";";
                        }
                        else
                        {
                            dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "GENERATIONRATE", "", strItemRate.Remove(strItemRate.Length - 1, 1) });
                        }

                        SDId = SDId + 1;                    
                }

                StrId = "";
                // Customers are joined into a quoted list exactly as distributors are, and a
                // CUSTOMER row is written only if at least one entry is non-null.
                for (i = 0; i < strCustomer.Length; i++)
                {
                    if (strCustomer[i] != null)
                    {
                        StrId = StrId + "'" + strCustomer[i] + "',";
                    }
                }
                if (StrId != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeDetailsInLine() ", "88");
                    strInsSql = "INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                    cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                    cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                    cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = "CUSTOMER";
                    cmd.Parameters.Add(new OdbcParameter("ControlValue", OdbcType.VarChar)).Value = StrId.Remove(StrId.Length - 1, 1);
                    cmd.ExecuteNonQuery();
                    SDId = SDId + 1; 

                    if (IsUpdate)
                        strNewValue = strNewValue + "CUSTOMER:" + StrId.Remove(StrId.Length - 1, 1) + ";";
                    else
                        dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "CUSTOMER", "", StrId.Remove(StrId.Length - 1, 1) });
                    
                }
                // The contribution item is stored only when AdditionalRebate is set.
                // ContributionItem is then dereferenced for the audit text, so it must not be null
                // on this path.
                if(AdditionalRebate)
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeDetailsInLine() ", "Before Additional Rebate");

                    strInsSql = "INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                    cmd = new OdbcCommand(strInsSql, conn, dmlTran);
                    cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = SchemeId;
                    cmd.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = "CONTRIBUTIONITEM";
                    cmd.Parameters.Add(new OdbcParameter("ControlValue", OdbcType.VarChar)).Value = ContributionItem;
                    // A CommandTimeout of 0 lets this insert run with no time limit.
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                    SDId = SDId + 1; 


                    if (IsUpdate)
                        strNewValue = strNewValue + "CONTRIBUTIONITEM:" + ContributionItem.Replace("'", "''") + ";";
                    else
                        dtMasterInfo.Rows.Add(new object[] { "SCHEMEDETAILS", "CONTRIBUTIONITEM", "", ContributionItem.Replace("'", "''") });

                }

                // The audit rows gathered above are written under the scheme id once every detail
                // row has been inserted.
                strMasterId = SchemeId;
                LogEntry(dtMasterInfo, strMasterId, "");
            }
            catch (Exception er)
            {
                // Logs the exception and the last SQL text built, then wraps and rethrows, so the
                // failure reaches the caller that owns dmlTran.
                exp.WriteToLog("SchemeDetails.ASPX.CS, UpdateSchemeDetailsInLine function", er.ToString());
                exp.WriteToLog("SchemeDetails.ASPX.CS, UpdateSchemeDetailsInLine function", strInsSql);
                throw new Exception("Error while Inserting/Updating Scheme details.", er);
            }
        }
        /// <summary>
        /// Fills chkItemGroup with the choices for the group picked in ddlItemGroup. Index 0 is the
        /// unselected entry and does nothing. Errors are only logged, so the list may keep its old
        /// contents after a failure.
        /// </summary>
        protected void ddlItemGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dsResult = new DataSet();
            try
            {
                OdbcConnection conlocalmaster = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                cmd = new OdbcCommand();
                if (ddlItemGroup.SelectedIndex != 0)
                {
                    // "ITEM" lists rows from Pitem, filtered by the session criteria with double
                    // quotes turned into single quotes. Any other value lists subgroups whose
                    // GroupId matches the selected value, passed as a parameter. The session key
                    // must exist, or ToString throws and the error is only logged.
                    if (ddlItemGroup.SelectedValue == "ITEM")
                    {
                        String CriteriaQueryWithDuplicate = string.Empty;
                        if (Session["ItemClassificationCriteria"].ToString() != "")
                            CriteriaQueryWithDuplicate = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "\'");
                        else
                            CriteriaQueryWithDuplicate = "";
                        strQuery = "SELECT ItemId as Id, Item as Name FROM Pitem " + CriteriaQueryWithDuplicate + " order by name";// Populating Item Names to the CheckboxList
                        dsResult = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                    }
                    else
                    {
                        // conlocalmaster is opened only for the subgroup query and is closed after
                        // binding.
                        conlocalmaster.Open();
                        strQuery = "Select Id,Name from Subgroupmaster where GroupId= ?";// Populating Item SubgroupNames to the CheckboxList
                        cmd = new OdbcCommand(strQuery, conlocalmaster);
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = ddlItemGroup.SelectedValue;
                        dsResult = cmGen.NewFillCombo("", cmd);
                    }

                    dtItem = (DataTable)Session["dtItemGroup"];

                    chkItemGroup.DataSource = dsResult;
                    chkItemGroup.DataTextField = "Name";
                    chkItemGroup.DataValueField = "id";
                    chkItemGroup.DataBind();
                    // Clearing "select all" keeps it in step with the fresh, unchecked list.
                    chkAllItemGroup.Checked = false;
                   
                    // drValue holds the existing classification rows for this group, for later
                    // handlers to use.
                    drValue = dtItem.Select("GroupID ='" + ddlItemGroup.SelectedValue + "'");
                    conlocalmaster.Close();
                }
            }
            catch (Exception er)
            {
                exp.WriteToLog("SchemeDetails.aspxddlItem_SelectedIndexChanged()", er.Message);
            }
        }
        /// <summary>
        /// Adds or replaces one classification row built from the boxes checked in chkItemGroup.
        /// The row becomes either a root node or a child of the first checked tree node, following
        /// rblAddClassificationType. The session table, the tree and lstItemValue are all updated
        /// so they stay in step.
        /// </summary>
        protected void btnAddItemGroupValue_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblErrorMsg.Text = string.Empty;
            string ItemId = string.Empty;
            string ParentId = string.Empty;
            string ItemDesc = string.Empty;
            string ItemSelect = string.Empty;
            drValue = null;
            dtItemGroup = (DataTable)Session["dtItemGroup"];

            // Finds existing rows for the same group, narrowed to the checked node as parent when
            // a node is checked, so that a group appears at most once per parent.
            if (tvItemClassification.CheckedNodes.Count == 0)
            {
                drValue = dtItemGroup.Select("GroupID ='" + ddlItemGroup.SelectedValue + "'");
            }
            else
            {
                drValue = dtItemGroup.Select("GroupID ='" + ddlItemGroup.SelectedValue + "' and ParentId='" + tvItemClassification.CheckedNodes[0].Value + "'");
            }
            try
            {
                // An existing match keeps its ID, the last match's if there are several, so
                // children whose ParentId points at it still resolve. Otherwise a new ID is one
                // past the largest, for example IDs 1, 2 and 5 give 6, or 1 for an empty table.
                if (drValue.Length > 0)
                {
                    foreach (DataRow dataRow in drValue)
                    {
                        ItemId = dataRow["ID"].ToString();
                    }
                }
                else
                {
                    if (dtItemGroup.Rows.Count == 0)
                    {
                        ItemId = "1";
                    }
                    else
                    {
                        ItemId = Convert.ToString(Convert.ToInt32(dtItemGroup.Compute("max([ID])", string.Empty)) + 1);
                    }
                }
                // Selected values become a comma list such as "3,7", and their texts become the
                // description shown in the node and the list.
                foreach (ListItem item in chkItemGroup.Items)
                {
                    if (item.Selected == true)
                    {
                        ItemSelect += item.Value + ",";
                        ItemDesc = ItemDesc + item.Text + ", <br/>";
                    }
                }
                // Nothing is added when no box is checked, though the list is still rebound below.
                if (ItemSelect.Length > 0)
                {
                    ItemSelect = ItemSelect.Substring(0, ItemSelect.Length - 1);
                    ItemDesc = ItemDesc.Substring(0, ItemDesc.Length - 1);
                    TreeNode dtItem = new TreeNode(ddlItemGroup.SelectedItem.Text.ToString() + ":" + ItemDesc, ItemId);
                    // The node becomes a root when the tree is empty or the first option is
                    // chosen. Older rows for the same group and parent are removed before the new
                    // row is added, so the node replaces them in the table.
                    if (tvItemClassification.Nodes.Count == 0 || rblAddClassificationType.SelectedIndex == 0)
                    {
                        tvItemClassification.Nodes.Add(dtItem);
                        ParentId = "";
                        foreach (DataRow dataRow in drValue) dtItemGroup.Rows.Remove(dataRow);
                        dtItemGroup.Rows.Add(new object[] { ItemId, ddlItemGroup.SelectedValue, ItemSelect, ddlItemGroup.SelectedItem.Text.ToString() + ":" + ItemDesc, ParentId });
                        Session["dtItemGroup"] = dtItemGroup;
                    }
                    else if (rblAddClassificationType.SelectedIndex == 1)
                    {
                        // Adding a sub-classification needs a checked parent node. Its value, the
                        // parent's ID, is stored as ParentId, which the save later offsets by
                        // SDId.
                        if (tvItemClassification.CheckedNodes.Count == 0)
                        {
                            lblErrorMsg.Text = "Please select Classification to Add Sub Classification.";
                        }
                        else
                        {
                            tvItemClassification.CheckedNodes[0].ChildNodes.Add(dtItem);
                            ParentId = tvItemClassification.CheckedNodes[0].Value;

                            tvItemClassification.CheckedNodes[0].Expand();
                            foreach (DataRow dataRow in drValue) dtItemGroup.Rows.Remove(dataRow);
                            dtItemGroup.Rows.Add(new object[] { ItemId, ddlItemGroup.SelectedValue, ItemSelect, ddlItemGroup.SelectedItem.Text.ToString() + ":" + ItemDesc, ParentId });
                            Session["dtItemGroup"] = dtItemGroup;
                        }
                    }
                }
                // lstItemValue is rebound straight from dtItemGroup, so its item positions match
                // the table's row positions, which the remove handler relies on.
                lstItemValue.Items.Clear();
                lstItemValue.DataSource = dtItemGroup;
                lstItemValue.DataTextField = "ControlText";
                lstItemValue.DataValueField = "ControlID";
                lstItemValue.DataBind();

            }
            catch (Exception er)
            {
                exp.WriteToLog("SchemeDetails.aspxbtnAddItemGroupValue_Click()", er.Message);
            }
        }
        /// <summary>
        /// Removes the entries selected in lstItemValue together with their rows in the session
        /// table, relying on list positions matching table row positions.
        /// </summary>
        protected void btnRemoveItemGroupValue_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dtItemGroup = (DataTable)Session["dtItemGroup"];
            string itemType = "";
            string itemId = "";
            lblErrorMsg.Text = "";
            int index = 0;
            try
            {
                // The loop runs at most once per list item. Each pass removes the currently
                // selected entry, so several selections are removed one per pass until none
                // remain.
                for (int k = lstItemValue.Items.Count; k > 0; k--)
                {
                    if (lstItemValue.SelectedIndex != -1)
                    {
                        itemType = lstItemValue.SelectedItem.Text;
                        // The text before the first colon is the group name. When it matches the
                        // current dropdown group, the checkbox whose value equals the entry's
                        // value is unchecked.
                        itemType = itemType.Substring(0, itemType.IndexOf(":"));
                        if (itemType == ddlItemGroup.SelectedItem.Text)
                        {
                            itemId = lstItemValue.SelectedValue;
                            foreach (ListItem item in chkItemGroup.Items)
                            {
                                if (item.Value == itemId)
                                {
                                    chkItemGroup.Items[chkItemGroup.Items.IndexOf(item)].Selected = false;
                                }
                            }
                        }
                        index = lstItemValue.SelectedIndex;
                        lstItemValue.Items.RemoveAt(index);
                        // Deleting the row at the same index and then calling AcceptChanges
                        // removes it physically. This keeps row positions aligned with the list
                        // for the next pass.
                        dtItemGroup.Rows[index].Delete();
                        dtItemGroup.AcceptChanges();
                    }
                }
                lstItemValue.Items.Clear();
                lstItemValue.DataSource = dtItemGroup;
                lstItemValue.DataTextField = "ControlText";
                lstItemValue.DataValueField = "ControlID";
                lstItemValue.DataBind();
                Session["dtItemGroup"] = dtItemGroup;
                chkAllItemGroup.Checked = false;
            }
            catch (Exception er)
            {
                exp.WriteToLog("SchemeDetails.aspxbtnRemoveItemGroupValue_Click()", er.Message);
            }
        }
        /// <summary>
        /// Switches the page into edit mode through the edit handler, then marks the scheme as a
        /// copy. It sets both the field and the ViewState flag, the flag being what a later save
        /// reads to clone slabs.
        /// </summary>
        protected void btnCopyScheme_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            btnEditScheme_Click(null, null);
            isCopyScheme = true;
            this.ViewState["CopyScheme"] = "1";
            // Only the Add button stays available, so saving creates a new scheme rather than
            // updating or deleting the source.
            btnAdd.Visible = true;
            btnUpdate.Visible = false;
            btnEditScheme.Visible = false;
            btnDeleteWhole.Visible = false;
        }
    }
}
