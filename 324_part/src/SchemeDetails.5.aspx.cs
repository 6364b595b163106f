/*
 * Saves a scheme and its detail rows for this page, and keeps the item-group choices that feed
 * that save. UpdateSchemeMasterInLine runs every statement on one ODBC connection inside one
 * transaction. It either inserts a new SchemeMaster row with its SCHEMEDETAILS and, when copying,
 * the source scheme's slabs, or it updates an existing row, rewrites its details and pushes some
 * values to schemes whose ParentScheme is that id. The item-group handlers keep a DataTable in
 * Session["dtItemGroup"] and bind it to a checkbox list and a list box. The copy button sets a
 * ViewState flag that the save method reads, and isValidCopyScheme compares current control values
 * with stored old values.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;




public partial class SchemeDetails : System.Web.UI.Page
{
    /// <summary>
    /// Flag '0' inserts a new scheme under a freshly generated id, but only when the name is not
    /// taken; any other Flag updates the row whose Id is mId. The out parameter schemeid gets mId
    /// only after the commit, so a caller that sees an empty schemeid knows the save failed. In
    /// insert mode the incoming uid and mId are replaced by the generated id.
    /// </summary>
    private void UpdateSchemeMasterInLine(String ConnectionString, String mId, String uid, String schemeName, String fromDate, String toDate, Dictionary<string, string> DicGroup, String[] strDistributor, Dictionary<string, string> ItemRate, String[] Item, String[] strCustomer, char Flag, Boolean loginStatus, String SchemeArea, bool strGroupCheck, string parentscheme, String[] strCustomerGroup, bool AvgGrp, Boolean strMultiLic, Boolean strExcludeExcp, string IsGeneration, int isStandard, string remark, Boolean IsProRata, Boolean maxLimitValidation, string schemeRounding, string SchemeApplicable, string SchemeBeneficiary, string LiftingUOM, string FreeProductUOM, string ClaimType, Boolean SlabAsPerDistributor, bool GroupScheme, bool AdditionalRebate, string ContributionItem, Boolean IsInvoiceBasedScheme, string SchemeOnVoucherTPDate, Boolean IsIncludeFreeQuantity, out string schemeid)
    {
        // An out parameter must be assigned before any return path, and the empty string is what
        // the caller gets when an exception ends the method.
        schemeid = "";

        // ErrorPosition is overwritten at several checkpoints below, so after a failure it holds
        // the last checkpoint that was passed.
        Session["ErrorLocation"] = "SchemeClass Class, Update Function";
        Session["ErrorPosition"] = "Before Creating Objects";

        GenClass cmGen = new GenClass();
        OdbcConnection con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        // objTrans stays null until BeginTransaction succeeds, and both catch blocks test for
        // null, so a failure while opening the connection does not try to roll back.
        OdbcTransaction objTrans = null;
        Session["ErrorPosition"] = "After Creating Objects";
        String strSql;

        // val receives the highest slab number in insert mode. The ints that follow hold 1 or 0
        // forms of the boolean arguments, and they are concatenated into the SQL text rather than
        // bound as parameters.
        int val = 0;
        int GroupCheck = 0;
        int Groupavg = 0;
        int MultiLic = 0;
        int ExcludeExcp = 0;
        int ProRata = 0;
        int MaxLimitValidtion = 0;
        string strGenerationValues = string.Empty;
        int intSlabAsPerDistributor = 0;
        int intGroupScheme = 0;
        int intAdditionalRebate = 0;
        int intInvoiceBasedScheme = 0;
        int IncludeFreeQuantity = 0;
        // Both values come from ViewState into page fields. Only "0" in strItemSelection selects
        // the plain item list; any other value, null included, selects the "group:...:id" entry
        // form.
        strItemSelection = (string)ViewState["strSchemeItemClassification"];
        IsItemClassification = (string)ViewState["IsItemClassification"];
        string itemid = string.Empty;
        int itemlen = 0;
        string gname = string.Empty;
        int val1=0;
        try
        {
            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "10");


            con.ConnectionString = ConnectionString;
            con.Open();


            Session["ErrorPosition"] = "After Connection Open";

            // ADO.NET requires every command run on a connection with a pending local transaction
            // to carry that transaction, which is why every command created below sets Transaction
            // to objTrans.
            objTrans = con.BeginTransaction();


            cmd.Connection = con;
            cmd.Transaction = objTrans;


            Session["ErrorPosition"] = "After BeginTransaction";

            // Each boolean becomes 1 or 0 in the same way. For example, AvgGrp true gives Groupavg
            // 1, which is written into the Groupavg column.
            if (AvgGrp == true)
            {
                Groupavg = 1;
            }
            else
            {
                Groupavg = 0;
            }

            if (strMultiLic == true)
            {
                MultiLic = 1;
            }
            else
            {
                MultiLic = 0;
            }
            if (strExcludeExcp == true)
            {
                ExcludeExcp = 1;
            }
            else
            {
                ExcludeExcp = 0;
            }

            if (IsProRata == true)
                // pr:ProRata
                ProRata = 1;
            else ProRata = 0;
            if (maxLimitValidation == true)
                // mlv:MaxLimitValidation
                MaxLimitValidtion = 1;
            else MaxLimitValidtion = 0;



            if (SlabAsPerDistributor == true)
                // ssd:SlabAsPerDistributor
                intSlabAsPerDistributor = 1;
            else intSlabAsPerDistributor = 0;

            if (IsInvoiceBasedScheme == true)
                // ism:IsInvoiceBasedScheme
                intInvoiceBasedScheme = 1;
            else intInvoiceBasedScheme = 0;

            if (GroupScheme == true)
                intGroupScheme = 1;
            else intGroupScheme = 0;

            if (AdditionalRebate == true)
                intAdditionalRebate = 1;
            else intAdditionalRebate = 0;

            if (IsIncludeFreeQuantity == true)
                IncludeFreeQuantity = 1;
            else
                IncludeFreeQuantity = 0;

            // A scheme with no parent takes its group check from strGroupCheck, and a child copies
            // its parent's groupapplicable value. A null parentscheme is not equal to "", so it
            // takes the lookup path with "" as the id.
            if (parentscheme == "")
            {
                // sgc:Strict Group Check
                if (strGroupCheck == true)
                    GroupCheck = 1;
                else
                    GroupCheck = 0;
            }
            else{
                strSql = "select groupapplicable from schememaster where id = ?";
                OdbcCommand cmdGroup = new OdbcCommand(strSql, con) { Transaction = objTrans };
                cmdGroup.Parameters.AddWithValue("@id", parentscheme ?? "");
                // ExecuteScalar returns null when no row matches, and Convert.ToInt32(null) gives
                // 0, so an unknown parent yields GroupCheck 0.
                GroupCheck = Convert.ToInt32(cmdGroup.ExecuteScalar());
            }
            int ID = 0;
            // Only the character '0' selects insert; any other Flag value takes the update path.
            if (Flag == '0') // Insert Mode
            {
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "20");

                // A nonzero ID means a scheme with this name already exists. In that case nothing
                // is written and only the message is set.
                ID = cmGen.GetID(ConnectionString, "SchemeMaster", "Name", schemeName);
                if (ID == 0)
                {
                    // MAX over no matching rows returns NULL, which reads back as DBNull, and its
                    // ToString is "", so val stays 0 for a new name and date range.
                    strSql = "Select max(Slab) from schemeslabs, schememaster where schemeslabs.schemeid=schememaster.id and schememaster.name=? and schememaster.fromdate=? and schememaster.todate=?";
                    // This replaces the command created at the top. Connection and Transaction are
                    // set again, and from here this single object runs every statement in the
                    // insert branch.
                    cmd = new OdbcCommand(strSql, con);
                    cmd.Connection = con;
                    cmd.Transaction = objTrans;
                    cmd.Parameters.AddWithValue("@name", schemeName ?? "");
                    cmd.Parameters.AddWithValue("@fromdate", fromDate ?? "");
                    cmd.Parameters.AddWithValue("@todate", toDate ?? "");
                    if (cmd.ExecuteScalar().ToString() != "")
                    {
                        val = Convert.ToInt32(cmd.ExecuteScalar().ToString());
                    }
                    // The command object is reused, and OdbcCommand binds parameters to the ?
                    // markers by position, so any parameters left over would shift into the next
                    // statement.
                    cmd.Parameters.Clear();

                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "30");

                    Session["ErrorPosition"] = "Before GetNextID For NO 1";
                    // The next Id number is passed through FillZero with width argument 15 to form
                    // uid. mId is set to the same value so that the slab copy and schemeid use the
                    // new id.
                    int no = cmGen.GetNextID(ConnectionString, "SchemeMaster", "Id");
                    Session["ErrorPosition"] = "After GetNextID";
                    uid = cmGen.FillZero(no, 15);
                    Session["ErrorPosition"] = "After FillZero For UID";
                    mId = uid;
                    // The statement has 15 ? markers, filled in order by the 15 AddWithValue calls
                    // below, because ODBC ignores parameter names. The flags are inlined, Active
                    // is the literal '1', and the creation and edit dates come from the server's
                    // getdate().
                    strSql = "Insert Into SchemeMaster(Id,Name,FromDate,ToDate,SchemeArea,GroupApplicable,Parentscheme,Groupavg,IsMultipleLicences,ExcludeException,IsStandard,Remark,ProRata,MaxLimitValidation,SchemeRounding,SchemeApplicable,SchemeBeneficiary,LiftingUOM,FreeQuantityUOM,ClaimType,GeneratedOn,ValidatedOn,ValidatedByUser,SlabAsPerDistributor,UploadFlag,UploadedOn,UploadedByUser,Remarks,GroupScheme,AdditionalRebate,Active,IsInvoiceBasedScheme,SchemeOnVoucherTPDate,IncludeFreeQuantityInLifting,CreatedBy,CreationDate,LasteditDate) Values (?,"
                    + "?,?,?,?," + GroupCheck + ",?," + Groupavg + "," + MultiLic + ", " + ExcludeExcp + "," + isStandard + ",?," + ProRata + "," + MaxLimitValidtion + ",?,?,?,?,?,?,NULL,NULL,NULL," + intSlabAsPerDistributor + ",NULL,NULL,NULL,NULL," + intGroupScheme + "," + intAdditionalRebate + ",'1'," + intInvoiceBasedScheme + ",?," + IncludeFreeQuantity + ",?,getdate(),getdate())";
                    cmd.CommandText = strSql;
                    cmd.Parameters.AddWithValue("@Id", uid ?? "");
                    cmd.Parameters.AddWithValue("@Name", schemeName ?? "");
                    cmd.Parameters.AddWithValue("@FromDate", fromDate ?? "");
                    cmd.Parameters.AddWithValue("@ToDate", toDate ?? "");
                    cmd.Parameters.AddWithValue("@SchemeArea", SchemeArea ?? "");
                    cmd.Parameters.AddWithValue("@Parentscheme", parentscheme ?? "");
                    cmd.Parameters.AddWithValue("@Remark", remark ?? "");
                    cmd.Parameters.AddWithValue("@SchemeRounding", schemeRounding ?? "");
                    cmd.Parameters.AddWithValue("@SchemeApplicable", SchemeApplicable ?? "");
                    cmd.Parameters.AddWithValue("@SchemeBeneficiary", SchemeBeneficiary ?? "");
                    cmd.Parameters.AddWithValue("@LiftingUOM", LiftingUOM ?? "");
                    cmd.Parameters.AddWithValue("@FreeQuantityUOM", FreeProductUOM ?? "");
                    cmd.Parameters.AddWithValue("@ClaimType", ClaimType ?? "");
                    cmd.Parameters.AddWithValue("@SchemeOnVoucherTPDate", SchemeOnVoucherTPDate ?? "");
                    // Convert.ToString of a missing session value returns "", so CreatedBy is
                    // never null.
                    cmd.Parameters.AddWithValue("@CreatedBy", Convert.ToString(Session["UserId"]));
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "40");


                    string accessValue = "";
                    // Each DicGroup entry becomes its own detail row, with the key as ControlId
                    // and the value stored as given.
                    foreach (KeyValuePair<string, string> item in DicGroup)
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "70:" + item.Key);

                        strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@SchemeId", uid ?? "");
                        cmd.Parameters.AddWithValue("@ControlId", item.Key ?? "");
                        cmd.Parameters.AddWithValue("@ControlValue", item.Value ?? "");
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }

                    accessValue = "";
                    // Non-null distributors are quoted and comma-joined. For example, {"D1", null,
                    // "D2"} builds "'D1','D2',", and the trailing comma is dropped when the value
                    // is bound.
                    for (int k = 0; k < strDistributor.Length; k++)
                    {
                        if (strDistributor[k] != null)
                        {
                            accessValue = accessValue + "'" + strDistributor[k] + "',";
                        }
                    }
                    // The DISTRIBUTOR row is written only when at least one entry was non-null.
                    if (accessValue != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "75");
                        strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'DISTRIBUTOR',?)";
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@SchemeId", uid ?? "");
                        cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }

                    // In plain mode all items go into a single ITEM row, built the same way as the
                    // distributor list.
                    if (strItemSelection == "0")
                    {
                        accessValue = "";
                        for (int i = 0; i < Item.Length; i++)
                        {
                            if (Item[i] != null)
                            {
                                accessValue = accessValue + "'" + Item[i] + "',";

                                // The generation rates are collected in the same order as the
                                // items. Every non-null item must be a key of ItemRate, or the
                                // indexer throws and the whole transaction rolls back. For
                                // example, items A and B with rates 5 and 7 give "'A','B'" and
                                // "5,7,".
                                if (IsGeneration == "1")
                                {
                                    strGenerationValues = strGenerationValues + ItemRate[Item[i]] + ",";
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(accessValue))
                        {
                            strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'ITEM',?)";
                            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "80");
                            cmd.CommandText = strSql;
                            // A CommandTimeout of 0 means no time limit. Because cmd is reused,
                            // the setting stays in force for every later statement in this branch.
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.AddWithValue("@SchemeId", uid ?? "");
                            cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                        }
                    }
                    else
                    {

                        // In group mode each entry gets its own row, and accessValue is reset on
                        // every pass so that it holds a single id.
                        for (int i = 0; i < Item.Length; i++)
                        {
                            accessValue = "";
                            if (Item[i] != null)
                            {
                                // The id is the text after the last colon and the ControlId is the
                                // text before the first colon. For example, "BRAND:Acme:42" gives
                                // ControlId "BRAND" and value "42". An entry without a colon makes
                                // Substring throw, and the transaction rolls back.
                                itemid = Item[i].Substring(Item[i].LastIndexOf(":") + 1);//contacted values
                                val1 = Item[i].IndexOf(':');//takes first value
                                gname = Item[i].Substring(0, val1);//divide that value
                                accessValue = accessValue + itemid + ",";
                            }
                            // A null entry leaves accessValue empty, so no row is written for it.
                            if (!string.IsNullOrEmpty(accessValue))
                            {
                                strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "80");
                                cmd.CommandText = strSql;
                                cmd.CommandTimeout = 0;
                                cmd.Parameters.AddWithValue("@SchemeId", uid ?? "");
                                cmd.Parameters.AddWithValue("@ControlId", gname ?? "");
                                cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                                cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();
                            }
                        }
                    }

                    // strSql is set to the GENERATIONRATE insert only here. The following block
                    // tests the same condition, because strGenerationValues starts empty and is
                    // only appended to, so it never runs with an earlier statement still in
                    // strSql.
                    if (IsGeneration == "1")
                    {
                        if (!string.IsNullOrEmpty(strGenerationValues))
                        {
                            strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'GENERATIONRATE',?)";
                        }


                    }
                    if (strGenerationValues != "" && IsGeneration == "1")
                    {

                        cmd.CommandText = strSql;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@SchemeId", uid ?? "");
                        cmd.Parameters.AddWithValue("@ControlValue", strGenerationValues.Remove(strGenerationValues.Length - 1, 1));
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }

                    // When the additional rebate is on, one CONTRIBUTIONITEM row holds
                    // ContributionItem as passed in.
                    if (AdditionalRebate == true)
                    {
                        strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'CONTRIBUTIONITEM',?)";
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "Before Additional Rebate");
                        cmd.CommandText = strSql;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@SchemeId", uid ?? "");
                        cmd.Parameters.AddWithValue("@ControlValue", ContributionItem);
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }

                    accessValue = "";
                    // Customers are collected into one quoted, comma-joined CUSTOMER row, in the
                    // same way as distributors.
                    for (int j = 0; j < strCustomer.Length; j++)
                    {
                        if (strCustomer[j] != null)
                        {
                            accessValue = accessValue + "'" + strCustomer[j] + "',";
                        }
                    }
                    if (accessValue != "")
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "90");
                        strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'CUSTOMER',?)";
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@SchemeId", uid ?? "");
                        cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }

                    // The flag comes from btnCopyScheme_Click. When it is absent, isCopyScheme
                    // keeps whatever value the field already has.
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

                    // INSERT...SELECT copies every SchemeSlabs row of the source scheme to the new
                    // one. The first marker is the new id mId and the second is the "id" query
                    // string value naming the source.
                    if (isCopyScheme == true)
                    {
                        strSql = "Insert Into SchemeSlabs(SchemeId,Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit) select ?,Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit from schemeslabs where schemeid = ? ";
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@NewSchemeId", mId ?? "");
                        cmd.Parameters.AddWithValue("@SchemeId", Request.QueryString["id"].ToString());
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                        lblErrorMsg.Text = "Scheme copied succesfully.";
                    }
                }
                else
                {
                    // For a duplicate name nothing is inserted, yet the method still commits and
                    // sets schemeid to the caller's mId.
                    lblErrorMsg.Text = "Scheme Name already exists.";
                }

                Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";

            }
            // Performing the Information updation.
            else  // Update Mode
            {
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "22");
                // The statement has 15 markers, bound in order below and ending with Id = mId.
                // EditedBy comes from the session user and LasteditDate from the server clock.
                strSql = "UPDATE SchemeMaster Set Name=?,FromDate= ?,ToDate=?,SchemeArea=?,GroupApplicable=" + GroupCheck + ", ParentScheme=?, Groupavg=" + Groupavg + ",IsMultipleLicences=" + MultiLic + ",ExcludeException=" + ExcludeExcp + ",IsStandard = " + isStandard + ",Remark = ?,ProRata=" + ProRata + ",MaxLimitValidation = " + MaxLimitValidtion + ",SchemeRounding= ?,SchemeApplicable= ?,SchemeBeneficiary= ?,LiftingUOM= ?,FreeQuantityUOM= ?,ClaimType = ?,SlabAsPerDistributor = " + intSlabAsPerDistributor + ",GroupScheme=" + intGroupScheme + ",AdditionalRebate=" + intAdditionalRebate + ",IsInvoiceBasedScheme=" + intInvoiceBasedScheme + ",SchemeOnVoucherTPDate= ?,IncludeFreeQuantityInLifting=" + IncludeFreeQuantity + ",LasteditDate=Getdate(),EditedBy=? where Id=?";
                cmd.CommandText = strSql;
                cmd.Parameters.AddWithValue("@Name", schemeName ?? "");
                cmd.Parameters.AddWithValue("@FromDate", fromDate ?? "");
                cmd.Parameters.AddWithValue("@ToDate", toDate ?? "");
                cmd.Parameters.AddWithValue("@SchemeArea", SchemeArea ?? "");
                cmd.Parameters.AddWithValue("@ParentScheme", parentscheme ?? "");
                cmd.Parameters.AddWithValue("@Remark", remark ?? "");
                cmd.Parameters.AddWithValue("@SchemeRounding", schemeRounding ?? "");
                cmd.Parameters.AddWithValue("@SchemeApplicable", SchemeApplicable ?? "");
                cmd.Parameters.AddWithValue("@SchemeBeneficiary", SchemeBeneficiary ?? "");
                cmd.Parameters.AddWithValue("@LiftingUOM", LiftingUOM ?? "");
                cmd.Parameters.AddWithValue("@FreeQuantityUOM", FreeProductUOM ?? "");
                cmd.Parameters.AddWithValue("@ClaimType", ClaimType ?? "");
                cmd.Parameters.AddWithValue("@SchemeOnVoucherTPDate", SchemeOnVoucherTPDate ?? "");
                cmd.Parameters.AddWithValue("@EditedBy", Convert.ToString(Session["UserId"]));
                cmd.Parameters.AddWithValue("@Id", mId ?? "");

                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();

                // Every scheme whose ParentScheme is mId gets the same GroupApplicable. This
                // matches the parent lookup a child performs when it is saved.
                strSql = "UPDATE SchemeMaster Set GroupApplicable=" + GroupCheck + " where ParentScheme =?";
                cmd.CommandText = strSql;
                cmd.Parameters.AddWithValue("@ParentScheme", mId ?? "");

                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();


                Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";


                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "33");
                //Deleting the Details for Updating
                exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "44");
                // All detail rows are deleted and then rebuilt from the arguments. A kind of
                // detail whose argument is empty or all null is therefore absent after the save.
                strSql = "DELETE FROM SCHEMEDETAILS WHERE SCHEMEID=?";
                cmd.CommandText = strSql;
                cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeDetails Delete";


                string accessValue = "";
                foreach (KeyValuePair<string, string> item in DicGroup)
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "66:" + item.Key);
                    strSql = "INSERT INTO SCHEMEDETAILS (SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                    cmd.CommandText = strSql;
                    cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    cmd.Parameters.AddWithValue("@ControlId", item.Key ?? "");
                    cmd.Parameters.AddWithValue("@ControlValue", item.Value ?? "");
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                }

                accessValue = "";
                for (int k = 0; k < strDistributor.Length; k++)
                {
                    if (strDistributor[k] != null)
                    {
                        accessValue = accessValue + "'" + strDistributor[k] + "',";
                    }
                }
                if (accessValue != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "67");
                    strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'DISTRIBUTOR',?)";
                    cmd.CommandText = strSql;
                    cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                }

                if (strItemSelection == "0")
                {

                    // This delete targets rows whose ControlId is a REPORTCONTROLMASTER control
                    // listed in GroupApplicability as an ITEM group, apart from BRANCH, UOM,
                    // DISTRIBUTOR, ITEMALIAS and item.
                    if (IsItemClassification == "0")
                    {
                        strSql = "delete from SchemeDetails where SchemeId=? and ControlId in (select ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId <> 'BRANCH' and GroupId<>'UOM' and GroupId <> 'DISTRIBUTOR' and GroupId<>'ITEMALIAS' and GroupId<>'item'))";
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }

                    accessValue = "";
                    for (int i = 0; i < Item.Length; i++)
                    {
                        if (Item[i] != null)
                        {
                            accessValue = accessValue + "'" + Item[i] + "',";

                            if (IsGeneration == "1")
                            {
                                strGenerationValues = strGenerationValues + ItemRate[Item[i]] + ",";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(accessValue))
                    {
                        strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'ITEM',?)";
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                        cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();

                        // Child schemes get the same item list. UPDATE only changes rows that
                        // already exist, so a child without an 'item' row still has none
                        // afterwards.
                        strSql = "UPDATE SCHEMEDETAILS set Controlvalue = ? where controlid = 'item' and schemeid in (select id from schememaster where parentscheme = ?)";
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                        cmd.Parameters.AddWithValue("@ParentScheme", mId ?? "");
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }
                }
                else
                {
                    // When moving to group mode with classification "1", any ITEM row for this
                    // scheme is removed before the per-group rows are written.
                    if (IsItemClassification == "1")
                    {
                        strSql = strSql = "delete from SchemeDetails where SchemeId=? and controlid='ITEM'";
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                    }

                    for (int i = 0; i < Item.Length; i++)
                    {
                        accessValue = "";
                        if (Item[i] != null)
                        {
                            // The entry is split in the same way as in insert mode, with the
                            // first-colon position held in itemlen.
                            itemid = Item[i].Substring(Item[i].LastIndexOf(":") + 1);//contacted values
                            itemlen = Item[i].IndexOf(':');//takes first value
                            gname = Item[i].Substring(0, itemlen);//divide that value
                            accessValue = accessValue + itemid + ",";
                        }
                        if (!string.IsNullOrEmpty(accessValue))
                        {
                            strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,?,?)";
                            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMaster() ", "80");
                            cmd.CommandText = strSql;
                            cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                            cmd.Parameters.AddWithValue("@ControlId", gname ?? "");
                            cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();

                            // Each group value is pushed to the child schemes' rows that have the
                            // same ControlId; children without such a row are left unchanged.
                            strSql = "UPDATE SCHEMEDETAILS set Controlvalue = ? where controlid = ? and schemeid in (select id from schememaster where parentscheme = ?)";
                            cmd.CommandText = strSql;
                            cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                            cmd.Parameters.AddWithValue("@ControlId", gname ?? "");
                            cmd.Parameters.AddWithValue("@ParentScheme", mId ?? "");
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                        }
                    }
                }

                // Here the trailing comma is trimmed in place, so the GENERATIONRATE insert and
                // the child update below bind strGenerationValues as it is.
                if (IsGeneration == "1")
                {
                    if (strGenerationValues != "")
                    {

                        strGenerationValues = strGenerationValues.Remove(strGenerationValues.Length - 1, 1);
                        accessValue = accessValue.Remove(accessValue.Length - 1, 1);
                    }
                }
                // strGenerationValues only grows when IsGeneration is "1", so this single test is
                // equivalent to the double check in insert mode.
                if (strGenerationValues != "")
                {
                    strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'GENERATIONRATE',?)";
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "81");
                    cmd.CommandText = strSql;
                    cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    cmd.Parameters.AddWithValue("@ControlValue", strGenerationValues);
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();

                    strSql = "UPDATE SCHEMEDETAILS set Controlvalue = ? where controlid = 'GENERATIONRATE' and schemeid in (select id from schememaster where parentscheme = ?)";
                    cmd.CommandText = strSql;
                    cmd.Parameters.AddWithValue("@ControlValue", strGenerationValues);
                    cmd.Parameters.AddWithValue("@ParentScheme", mId ?? "");
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                }

                // The customer row is rebuilt in the same way as in insert mode.
                accessValue = "";
                for (int j = 0; j < strCustomer.Length; j++)
                {
                    if (strCustomer[j] != null)
                    {
                        accessValue = accessValue + "'" + strCustomer[j] + "',";
                    }
                }
                if (accessValue != "")
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "88");
                    strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'CUSTOMER',?)";
                    cmd.CommandText = strSql;
                    cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    cmd.Parameters.AddWithValue("@ControlValue", accessValue.Remove(accessValue.Length - 1, 1));
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                }

                // The CONTRIBUTIONITEM row is written again because the earlier delete removed it.
                if (AdditionalRebate == true)
                {
                    strSql = "INSERT INTO SCHEMEDETAILS(SchemeId,ControlId,ControlValue) VALUES (?,'CONTRIBUTIONITEM',?)";
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "Before Additional Rebate");
                    cmd.CommandText = strSql;
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    cmd.Parameters.AddWithValue("@ControlValue", ContributionItem);
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                }
            }

            // Committing the Transaction
            objTrans.Commit();
            // This line is reached only after a successful commit. Any exception skips it, leaving
            // schemeid as "".
            schemeid = mId;
        }

        catch (OdbcException odbcEX)
        {
            // Both catch blocks roll back, log the full exception text and do not rethrow, so the
            // empty schemeid is the only failure signal the caller receives.
            if (objTrans != null)
                objTrans.Rollback();
            exp.WriteToLog("SchemeClass Class, Update", odbcEX.ToString());
            Console.WriteLine(odbcEX.Message.ToString());
        }
        catch (Exception ex)
        {
            // Doing RollBack
            if (objTrans != null)
                objTrans.Rollback();

            exp.WriteToLog("SchemeClass Class, Update", ex.ToString());
            Console.WriteLine(ex.Message.ToString());
        }
        finally
        {
            // The connection is closed on every path, including after a rollback.
            if (con.State == ConnectionState.Open)
                con.Close();
        }
    }
    /// <summary>
    /// This handler fills chkItemGroup with the values of the chosen group and checks the ones
    /// already saved in Session["dtItemGroup"].
    /// </summary>
    protected void ddlItemGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Selecting the first dropdown entry does nothing.
            if (ddlItemGroup.SelectedIndex != 0)
            {
                if (ddlItemGroup.SelectedValue == "ITEM")
                {
                    string strAppendItemClassification;
                    strAppendItemClassification = "";
                    // The session criteria text becomes a WHERE clause, with double quotes turned
                    // into single quotes, and an empty value lists every Pitem row. A missing
                    // session key throws, and the catch only logs it.
                    if (Session["ItemClassificationCriteria"].ToString() != "")
                    {

                        strAppendItemClassification = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                    }
                    // The columns are aliased Id and Name to match the text and value fields bound
                    // below.
                    strQuery = "SELECT ItemId as Id, Item as Name FROM Pitem " + strAppendItemClassification + " order by name";
                }
                else
                {
                    // Single quotes in the group value are doubled so that the value can sit
                    // inside the SQL string literal.
                    strQuery = "Select Id,Name from Subgroupmaster where GroupId='" + ddlItemGroup.SelectedValue.Replace("'", "''") + "'";
                }
                dtItem = (DataTable)Session["dtItemGroup"];
                DataSet ds = new DataSet();



                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                chkItemGroup.DataSource = ds;
                chkItemGroup.DataTextField = "Name";
                chkItemGroup.DataValueField = "id";
                chkItemGroup.DataBind();
                chkAllItemGroup.Checked = false;
                DataRow[] results;
                // DataTable filter expressions use single-quoted literals, so quotes are doubled
                // here too. For example, a value O'B becomes 'O''B'.
                results = dtItem.Select("GroupID ='" + ddlItemGroup.SelectedValue.Replace("'", "''") + "'");
                string strforgroup = "";
                // For each saved row of this group, the checkbox whose value equals that row's
                // ControlID is checked.
                foreach (DataRow row in results)
                {
                    strforgroup = row["ControlID"].ToString();

                    foreach (ListItem item in chkItemGroup.Items)
                    {
                        if (item.Value == strforgroup)
                        {
                            chkItemGroup.Items[chkItemGroup.Items.IndexOf(item)].Selected = true;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeDetails.aspxddlItem_SelectedIndexChanged()", ex.Message);
        }
    }
    /// <summary>
    /// This handler replaces every saved row of the current group with the items now checked, then
    /// rebinds the list box from the table.
    /// </summary>
    protected void btnAddItemGroupValue_Click(object sender, EventArgs e)
    {
        dtItemGroup = (DataTable)Session["dtItemGroup"];
        DataRow[] results;
        results = dtItemGroup.Select("GroupID ='" + ddlItemGroup.SelectedValue.Replace("'", "''") + "'");
        try
        {
            // Select returns a separate array, so rows can be removed from the table while
            // iterating over it. Removing them first keeps a re-add from duplicating entries.
            foreach (DataRow row in results)
                dtItemGroup.Rows.Remove(row);
            foreach (ListItem item in chkItemGroup.Items)
            {
                if (item.Selected == true)
                {
                    // Rows.Add fills columns by position, so the table's first three columns must
                    // be GroupID, ControlID and ControlText. For example, group value G1 with text
                    // Brand and item 42 named Acme gives ("G1", "42", "Brand:Acme").
                    dtItemGroup.Rows.Add(ddlItemGroup.SelectedValue, item.Value, ddlItemGroup.SelectedItem.Text.ToString() + ":" + item.Text);
                }
            }
            // The table is written back to the session so that later postbacks and the save see
            // the change.
            Session["dtItemGroup"] = dtItemGroup;

            lstItemValue.Items.Clear();
            lstItemValue.DataSource = dtItemGroup;
            lstItemValue.DataTextField = "ControlText";
            lstItemValue.DataValueField = "ControlID";
            lstItemValue.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeDetails.aspxbtnAddItemGroupValue_Click()", ex.Message);
        }
    }


    protected void btnRemoveItemGroupValue_Click(object sender, EventArgs e)
    {
        dtItemGroup = (DataTable)Session["dtItemGroup"];
        string strTextItemGrp = "";
        string strValueItemGrp = "";
        int index = 0;
        try
        {

            // Each pass removes the currently selected list entry and the row at the same index.
            // This relies on the list being bound from dtItemGroup in the same order. One pass per
            // entry present at the start; the loop stops removing once nothing is selected.
            for (int i = lstItemValue.Items.Count; i > 0; i--)
            {
                if (lstItemValue.SelectedIndex != -1)
                {
                    strTextItemGrp = lstItemValue.SelectedItem.Text;
                    // ControlText is built as group text, a colon, then item text, so the part
                    // before the first colon names the group. An entry with no colon makes
                    // Substring throw, and the catch logs it.
                    strTextItemGrp = strTextItemGrp.Substring(0, strTextItemGrp.IndexOf(":"));
                    // The matching checkbox is unchecked only when the entry belongs to the group
                    // currently shown, because chkItemGroup holds only that group's values.
                    if (strTextItemGrp == ddlItemGroup.SelectedItem.Text)
                    {
                        strValueItemGrp = lstItemValue.SelectedValue;
                        foreach (ListItem item in chkItemGroup.Items)
                        {
                            if (item.Value == strValueItemGrp)
                            {
                                chkItemGroup.Items[chkItemGroup.Items.IndexOf(item)].Selected = false;
                            }
                        }
                    }
                    index = lstItemValue.SelectedIndex;
                    lstItemValue.Items.RemoveAt(index);
                    // The row is removed outright so table indexes shift the same way as the list.
                    dtItemGroup.Rows.RemoveAt(index);
                }
            }
            // The list is rebound from the trimmed table, so list positions and row positions
            // match again for the next removal.
            lstItemValue.Items.Clear();
            lstItemValue.DataSource = dtItemGroup;
            lstItemValue.DataTextField = "ControlText";
            lstItemValue.DataValueField = "ControlID";
            lstItemValue.DataBind();
            Session["dtItemGroup"] = dtItemGroup;
            chkAllItemGroup.Checked = false;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeDetails.aspxbtnRemoveItemGroupValue_Click()", ex.Message);
        }
    }

    /// <summary>
    /// The scheme is loaded through the edit handler, then marked as a copy, and only the Add
    /// button is left visible.
    /// </summary>
    protected void btnCopyScheme_Click(object sender, EventArgs e)
    {        
        btnEditScheme_Click(null, null); 
        isCopyScheme = true;

        // The ViewState flag survives postbacks. UpdateSchemeMasterInLine reads it in insert mode
        // to copy the source scheme's slabs.
        ViewState["CopyScheme"] = "1";

        btnAdd.Visible = true;
        btnUpdate.Visible = false;
        btnEditScheme.Visible = false;
        btnDeleteWhole.Visible = false;
    }

    /// <summary>
    /// Returns true when at least one SCHEMEMASTER field listed in ViewState["dtMasterInfo"] now
    /// holds a value different from its stored OldValue.
    /// </summary>
    private Boolean isValidCopyScheme()
    {
        Boolean IsValid = false;
        string updatedParam = string.Empty;
        DataTable dt = new DataTable();
        try
        {
            if (this.ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
                // CopyToDataTable creates a new table, so the NewValue writes below change only dt
                // and leave the ViewState table as it was.
                dt = dtMasterInfo.Select("TableName = 'SCHEMEMASTER'").CopyToDataTable();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    updatedParam = dt.Rows[i]["ControlName"].ToString();
                    // Each row names a control by ControlName, and that ID is searched for across
                    // the whole page tree.
                    Control ctl = FindControlRecursive(this, updatedParam);

                    if (ctl != null)
                    {
                        if (ctl is TextBox)
                        {
                            TextBox txt = (TextBox)ctl;
                            dt.Rows[i]["NewValue"] = txt.Text;

                            // For the area text box, the comparison uses the area kept in
                            // Session["CopySchemeArea"] instead of the box's text.
                            if (updatedParam == "txtAreaID")
                            {
                                dt.Rows[i]["NewValue"] = (string)Session["CopySchemeArea"];
                            }

                        }
                        else if (ctl is CheckBox)
                        {
                            CheckBox chkbox = (CheckBox)ctl;
                            if (chkbox.Checked == true)
                            {
                                // A char is stored, and it becomes "1" or "0" when compared
                                // through ToString.
                                dt.Rows[i]["NewValue"] = '1';
                            }
                            else
                            {
                                dt.Rows[i]["NewValue"] = '0';
                            }
                        }
                        else if (ctl is DropDownList)
                        {
                            DropDownList drpdwn = (DropDownList)ctl;

                            dt.Rows[i]["NewValue"] = drpdwn.SelectedValue;

                            // For these two dropdowns the first entry counts as no value and is
                            // stored as "".
                            if (updatedParam == "ddlScheme")
                            {
                                if (drpdwn.SelectedIndex != 0)
                                {
                                    dt.Rows[i]["NewValue"] = drpdwn.SelectedValue.ToString();
                                }
                                else
                                {
                                    dt.Rows[i]["NewValue"] = "";
                                }
                            }
                            if (updatedParam == "ddlClaimType")
                            {
                                if (drpdwn.SelectedIndex == 0)
                                {
                                    dt.Rows[i]["NewValue"] = "";
                                }
                                else
                                {
                                    dt.Rows[i]["NewValue"] = drpdwn.SelectedValue;
                                }
                            }
                        }
                        else if (ctl is RadioButtonList)
                        {
                            RadioButtonList rdlist = (RadioButtonList)ctl;
                            dt.Rows[i]["NewValue"] = rdlist.SelectedValue;

                            // The first option maps to "1"; any other option, or no selection
                            // (index -1), maps to "0".
                            if (updatedParam == "rblSchemeType")
                            {
                                if (rdlist.SelectedIndex == 0)
                                {
                                    dt.Rows[i]["NewValue"] = "1";
                                }
                                else
                                {
                                    dt.Rows[i]["NewValue"] = "0";
                                }
                            }
                        }
                    }
                }

                // A single difference is enough. For example, if only the name changed the method
                // returns true, and if every value matches it returns false.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["OldValue"].ToString() != dt.Rows[i]["NewValue"].ToString())
                    {
                        IsValid = true;
                    }
                }
            }
        }
        catch (OdbcException odbcEx)
        {
            // Only OdbcException is caught here; any other exception reaches the caller.
            exp.WriteToLog("SchemeDetails ASPX.CS Class, isValidCopyScheme Event", odbcEx.ToString());
        }

        return IsValid;
    }

    /// <summary>
    /// Searches depth-first, testing the root before its children, and returns the first control
    /// whose ID equals Id, or null if none does. An earlier sibling's whole subtree is searched
    /// before a later sibling.
    /// </summary>
    public Control FindControlRecursive(Control Root, string Id)
    {
        if (Root.ID == Id)
            return Root;
        foreach (Control Ctl in Root.Controls)
        {
            Control FoundCtl = FindControlRecursive(Ctl, Id);
            if (FoundCtl != null)
                return FoundCtl;
        }
        return null;
    }
}
