/*
 * Saves one scheme header row and its detail rows inside a single ODBC transaction, either
 * inserting a new SchemeMaster row or updating an existing one, depending on Flag. Boolean options
 * are first turned into 0/1 values for Bit columns. The group flag is read from the parent scheme
 * when one is given. The details are handed to UpdateSchemeDetailsInLine with the same open
 * transaction, so the header and details commit or roll back together. Alongside the database
 * writes, the page-level dtMasterInfo table is filled with the saved field values, and session
 * keys record how far the method got.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class SchemeDetails : System.Web.UI.Page
    {

        /// <summary>
        /// Flag '0' means insert and any other character means update; mId must hold the existing
        /// Id when updating. schemeid stays "" unless the transaction commits, because any
        /// exception is caught, logged and rolled back inside the method rather than rethrown.
        /// Callers should therefore test schemeid for "" instead of expecting an exception.
        /// </summary>
        private void UpdateSchemeMasterInLine(string ConnectionString, string mId, string uid, string schemeName, string fromDate, string toDate, Dictionary<string, string> DicGroup, string[] strDistributor,
                                             Dictionary<string, string> ItemRate, string[] Item, string[] strCustomer, char Flag, bool loginStatus, string SchemeArea, bool strGroupCheck, string parentscheme, string[] strCustomerGroup, bool AvgGrp, bool strMultiLic,
                                             bool strExcludeExcp, string IsGeneration, int isStandard, string remark, bool IsProRata, bool maxLimitValidation, string schemeRounding, string SchemeApplicable, string SchemeBeneficiary, string LiftingUOM, string FreeProductUOM, string ClaimType, bool SlabAsPerDistributor, bool GroupScheme, bool AdditionalRebate,
                                             string ContributionItem, bool IsInvoiceBasedScheme, string SchemeOnVoucherTPDate, bool IsIncludeFreeQuantity, out string schemeid)
        {
            // An out parameter must be assigned on every path; the empty string is what callers
            // receive when the save fails.
            schemeid = "";
            // ErrorLocation and ErrorPosition are overwritten at each milestone, so after a
            // failure the session holds the last step that was reached.
            HttpContext.Current.Session["ErrorLocation"] = "SchemeClass Class, Update Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";

            GenClass cmGen = new GenClass();
            // The connection goes into the page field conn, not a local variable, which is why the
            // finally block can close it from there.
            conn = new OdbcConnection();
            OdbcCommand cmm = new OdbcCommand();
            // The transaction starts as null so the catch blocks can tell whether BeginTransaction
            // was ever reached; if Open fails, there is nothing to roll back.
            OdbcTransaction transaction = null;
            HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";

            string qry = string.Empty;
            // Each flag mirrors a bool argument as 0 or 1 for an OdbcType.Bit parameter; for
            // example, AvgGrp = true gives AvgGrpflag = 1.
            int nid, GroupCheck = 0, AvgGrpflag = 0, MultiLicflag = 0, ExceptGroupflag = 0, ProRataflag = 0, maxLimitValidationflag = 0, SlabAsPerDistributorflag = 0, GroupSchemeflag = 0,
                AdditionalRebateflag = 0, IsInvoiceBasedSchemeflag = 0;          

            // These page fields are refreshed from ViewState on every call before any database
            // work starts; a missing key leaves them null.
            strItemSelection = (string)ViewState["strSchemeItemClassification"];
            IsItemClassification = (string)(ViewState["IsItemClassification"]);

            bool check;

            // The outer try/finally exists only to close the connection; the inner try does the
            // work and converts every failure into a rollback plus a log entry.
            try
            {
                try
                {
                    exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "10");
                    conn.ConnectionString = ConnectionString;
                    conn.Open();
                    HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
                    // Every command below must be attached to this transaction, since an ODBC
                    // connection with a pending transaction rejects commands that are not enlisted
                    // in it.
                    transaction = conn.BeginTransaction();
                    cmm.Connection = conn;
                    cmm.Transaction = transaction;
                    HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

                    // check is the bool form of isStandard and feeds only the dtMasterInfo rows;
                    // the SQL parameter receives the raw int isStandard, so a value such as 2
                    // reaches the database unchanged while check becomes false.
                    if (isStandard == 1)
                    {
                        check = true;
                    }
                    else
                    {
                        check = false;
                    }

                    //Added Block For AvgGrpflag
                    if (AvgGrp == true)
                    {
                        AvgGrpflag = 1;
                    }
                    else
                    {
                        AvgGrpflag = 0;
                    }

                    //Added Block For MultiLicflag
                    if (strMultiLic == true)
                    {
                        MultiLicflag = 1;
                    }
                    else
                    {
                        MultiLicflag = 0;
                    }

                    //Added Block For ExceptGroupflag
                    if (strExcludeExcp == true)
                    {
                        ExceptGroupflag = 1;
                    }
                    else
                    {
                        ExceptGroupflag = 0;
                    }

                    //Addded Block For ProRataflag
                    if (IsProRata == true)
                    {
                        ProRataflag = 1;
                    }
                    else
                    {
                        ProRataflag = 0;
                    }

                    //Addded Block For maxLimitValidationflag
                    if (maxLimitValidation == true)
                    {
                        maxLimitValidationflag = 1;
                    }
                    else
                    {
                        maxLimitValidationflag = 0;
                    }

                    //Addded Block For SlabAsPerDistributorflag
                    if (SlabAsPerDistributor == true)
                    {
                        SlabAsPerDistributorflag = 1;
                    }
                    else
                    {
                        SlabAsPerDistributorflag = 0;
                    }

                    //Addded Block For IsInvoiceBasedSchemeflag
                    if (IsInvoiceBasedScheme == true)
                    {
                        IsInvoiceBasedSchemeflag = 1;
                    }
                    else
                    {
                        IsInvoiceBasedSchemeflag = 0;
                    }

                    //Addded Block For GroupSchemeflag
                    if (GroupScheme == true)
                    {
                        GroupSchemeflag = 1;
                    }
                    else
                    {
                        GroupSchemeflag = 0;
                    }

                    //Addded Block For AdditionalRebateflag
                    if (AdditionalRebate == true)
                    {
                        AdditionalRebateflag = 1;
                    }
                    else
                    {
                        AdditionalRebateflag = 0;
                    }

                    // A top-level scheme takes its group flag from the caller, whereas a child
                    // scheme inherits the groupapplicable value stored on its parent row.
                    if (parentscheme == "")
                    {
                        //Added Block For GroupCheck
                        if (strGroupCheck == true)
                        {
                            GroupCheck = 1;
                        }
                        else
                        {
                            GroupCheck = 0;
                        }
                    }
                    else
                    {
                        // The parent lookup runs on the same connection and transaction, so it
                        // sees any uncommitted changes made earlier in this call.
                        qry = "select groupapplicable from schememaster where id = " + '?' + "";
                        OdbcCommand cmmGrp = new OdbcCommand(qry, conn);
                        cmmGrp.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = parentscheme;
                        cmmGrp.Transaction = transaction;

                        // Convert.ToInt32 turns a null scalar (no parent row found) into 0, so a
                        // missing parent yields GroupCheck = 0.
                        GroupCheck = System.Convert.ToInt32(cmmGrp.ExecuteScalar());
                    }

                    // encid is passed through to UpdateSchemeDetailsInLine unchanged on both the
                    // insert and the update path.
                    String encid = "000000000000000";//15 Zero
                    int existId = 0;
                    if (Flag == '0')//insert
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "20");
                        // The insert only happens when no SchemeMaster row already carries this
                        // name. If one exists, nothing is written, the empty transaction still
                        // commits, and schemeid receives the caller's mId.
                        existId = this.cmGen.GetID(ConnectionString, "SchemeMaster", "Name", schemeName);
                        if (existId == 0)
                        {
                            // MAX over no matching rows returns SQL NULL, which ODBC hands back as
                            // DBNull; DBNull.ToString() is "", so maxSlab stays 0 in that case.
                            string qrySlab = "Select max(Slab) from schemeslabs, schememaster where schemeslabs.schemeid=schememaster.id and schememaster.name= ? and schememaster.fromdate= ? and schememaster.todate= ?";
                            OdbcCommand cmmSlab = new OdbcCommand(qrySlab, conn);
                            cmmSlab.Connection = conn;
                            cmmSlab.Parameters.Add(new OdbcParameter("name", OdbcType.VarChar)).Value = schemeName;
                            cmmSlab.Parameters.Add(new OdbcParameter("fromdate", OdbcType.SmallDateTime)).Value = fromDate;
                            // DateTime.Parse uses the current culture and throws FormatException
                            // on an unreadable string; the general catch then rolls the
                            // transaction back.
                            DateTime slabFromDate = DateTime.Parse(fromDate);
                            cmmSlab.Parameters["fromdate"].Value = slabFromDate.ToString("yyyy-MM-dd hh:mm:ss");
                            cmmSlab.Parameters.Add(new OdbcParameter("todate", OdbcType.SmallDateTime)).Value = fromDate;
                            DateTime slabToDate = DateTime.Parse(fromDate);
                            cmmSlab.Parameters["todate"].Value = slabToDate.ToString("yyyy-MM-dd hh:mm:ss");
                            cmmSlab.Transaction = transaction;
                            // maxSlab holds the highest slab number found for a scheme with this
                            // name and date range, or 0 when there is none.
                            int maxSlab = 0;
                            if (cmmSlab.ExecuteScalar().ToString() != "")
                            {
                                maxSlab = Convert.ToInt32(cmmSlab.ExecuteScalar().ToString());
                            }

                            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "30");
                            HttpContext.Current.Session["ErrorPosition"] = "Before GetNextID For NO 1";
                            // The new Id is the next value from GetNextID, turned into a
                            // 15-character string by FillZero. Both uid and mId are overwritten
                            // with it, so the caller's values are ignored on this path.
                            nid = cmGen.GetNextID(ConnectionString, "SchemeMaster", "Id");
                            HttpContext.Current.Session["ErrorPosition"] = "After GetNextID";
                            uid = cmGen.FillZero((nid), 15);
                            HttpContext.Current.Session["ErrorPosition"] = "After FillZero For UID";
                            mId = uid;
                            int active = 1;
                            // With ODBC, parameters bind by position rather than by name. The 33
                            // Parameters.Add calls below must therefore stay in the same order as
                            // the 33 columns listed here, and adding a column means adding its
                            // parameter at the matching spot.
                            qry = "Insert Into SchemeMaster(Id,Name,FromDate,ToDate,SchemeArea,GroupApplicable,Parentscheme,Groupavg,IsMultipleLicences,ExcludeException,IsStandard,Remark,ProRata,MaxLimitValidation,SchemeRounding,SchemeApplicable,SchemeBeneficiary,LiftingUOM,FreeQuantityUOM,ClaimType,GeneratedOn,ValidatedOn,ValidatedByUser,SlabAsPerDistributor,UploadFlag,UploadedOn,UploadedByUser,Remarks,GroupScheme,AdditionalRebate,Active,IsInvoiceBasedScheme,SchemeOnVoucherTPDate) Values (" + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + "," + '?' + ")";

                            cmm = new OdbcCommand(qry, conn, transaction);
                            cmm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = uid;
                            cmm.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = schemeName;
                            cmm.Parameters.Add(new OdbcParameter("FromDate", OdbcType.SmallDateTime)).Value = fromDate;
                            // The insert path reformats both dates as yyyy-MM-dd HH:mm:ss strings
                            // before binding, replacing the raw string set on the line above.
                            DateTime dt = DateTime.Parse(fromDate);
                            cmm.Parameters["FromDate"].Value = dt.ToString("yyyy-MM-dd HH:mm:ss");
                            cmm.Parameters.Add(new OdbcParameter("ToDate", OdbcType.SmallDateTime)).Value = toDate;
                            DateTime td = DateTime.Parse(toDate);
                            cmm.Parameters["ToDate"].Value = td.ToString("yyyy-MM-dd HH:mm:ss");
                            cmm.Parameters.Add(new OdbcParameter("SchemeArea", OdbcType.VarChar)).Value = SchemeArea;
                            cmm.Parameters.Add(new OdbcParameter("GroupApplicable", OdbcType.Bit)).Value = GroupCheck;
                            cmm.Parameters.Add(new OdbcParameter("Parentscheme", OdbcType.VarChar)).Value = parentscheme;
                            cmm.Parameters.Add(new OdbcParameter("Groupavg", OdbcType.Bit)).Value = AvgGrpflag;
                            cmm.Parameters.Add(new OdbcParameter("IsMultipleLicences", OdbcType.Bit)).Value = MultiLicflag;
                            cmm.Parameters.Add(new OdbcParameter("ExcludeException", OdbcType.Bit)).Value = ExceptGroupflag;
                            cmm.Parameters.Add(new OdbcParameter("IsStandard", OdbcType.Bit)).Value = isStandard;
                            cmm.Parameters.Add(new OdbcParameter("Remark", OdbcType.VarChar)).Value = remark;
                            cmm.Parameters.Add(new OdbcParameter("ProRata", OdbcType.Bit)).Value = ProRataflag;
                            cmm.Parameters.Add(new OdbcParameter("MaxLimitValidation", OdbcType.Bit)).Value = maxLimitValidationflag;
                            cmm.Parameters.Add(new OdbcParameter("SchemeRounding", OdbcType.TinyInt)).Value = schemeRounding;
                            cmm.Parameters.Add(new OdbcParameter("SchemeApplicable", OdbcType.TinyInt)).Value = SchemeApplicable;
                            cmm.Parameters.Add(new OdbcParameter("SchemeBeneficiary", OdbcType.TinyInt)).Value = SchemeBeneficiary;
                            cmm.Parameters.Add(new OdbcParameter("LiftingUOM", OdbcType.SmallInt)).Value = LiftingUOM;
                            cmm.Parameters.Add(new OdbcParameter("FreeQuantityUOM", OdbcType.SmallInt)).Value = FreeProductUOM;
                            cmm.Parameters.Add(new OdbcParameter("ClaimType", OdbcType.VarChar)).Value = ClaimType;
                            // The generation, validation and upload columns start as NULL on a new
                            // scheme; the rest of the code here never sets them.
                            cmm.Parameters.Add(new OdbcParameter("GeneratedOn", OdbcType.DateTime)).Value = DBNull.Value;
                            cmm.Parameters.Add(new OdbcParameter("ValidatedOn", OdbcType.DateTime)).Value = DBNull.Value;
                            cmm.Parameters.Add(new OdbcParameter("ValidatedByUser", OdbcType.VarChar)).Value = DBNull.Value;
                            cmm.Parameters.Add(new OdbcParameter("SlabAsPerDistributor", OdbcType.Bit)).Value = SlabAsPerDistributorflag;
                            cmm.Parameters.Add(new OdbcParameter("UploadFlag", OdbcType.Bit)).Value = DBNull.Value;
                            cmm.Parameters.Add(new OdbcParameter("UploadedOn", OdbcType.DateTime)).Value = DBNull.Value;
                            cmm.Parameters.Add(new OdbcParameter("UploadedByUser", OdbcType.VarChar)).Value = DBNull.Value;
                            cmm.Parameters.Add(new OdbcParameter("Remarks", OdbcType.VarChar)).Value = DBNull.Value;
                            cmm.Parameters.Add(new OdbcParameter("GroupScheme", OdbcType.Bit)).Value = GroupSchemeflag;
                            cmm.Parameters.Add(new OdbcParameter("AdditionalRebate", OdbcType.Bit)).Value = AdditionalRebateflag;
                            // Newly inserted schemes are always saved as active.
                            cmm.Parameters.Add(new OdbcParameter("Active", OdbcType.Bit)).Value = active;
                            cmm.Parameters.Add(new OdbcParameter("IsInvoiceBasedScheme", OdbcType.Bit)).Value = IsInvoiceBasedSchemeflag;                            
                            cmm.Parameters.Add(new OdbcParameter("SchemeOnVoucherTPDate", OdbcType.TinyInt)).Value = SchemeOnVoucherTPDate;
                            // The row is only written inside the transaction; it becomes visible
                            // to other connections after Commit.
                            cmm.ExecuteNonQuery();

                            exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "40");
                            // strMasterId keeps the new Id on the page for later use in the same
                            // request.
                            strMasterId = uid;

                            // These 24 rows are added in a fixed order, and the update branch
                            // later writes NewValue by index 0 through 23. Adding, removing or
                            // reordering a row here shifts every index there.
                            dtMasterInfo.Rows.Add("SchemeMaster", "Name", "", schemeName);
                            dtMasterInfo.Rows.Add("SchemeMaster", "FromDate", "", fromDate);
                            dtMasterInfo.Rows.Add("SchemeMaster", "ToDate", "", toDate);
                            dtMasterInfo.Rows.Add("SchemeMaster", "SchemeArea", "", SchemeArea);
                            dtMasterInfo.Rows.Add("SchemeMaster", "GroupApplicable", "", strGroupCheck);
                            dtMasterInfo.Rows.Add("SchemeMaster", "Parentscheme", "", parentscheme);
                            dtMasterInfo.Rows.Add("SchemeMaster", "Groupavg", "", AvgGrp);
                            dtMasterInfo.Rows.Add("SchemeMaster", "IsMultipleLicences", "", strMultiLic);
                            dtMasterInfo.Rows.Add("SchemeMaster", "ExcludeException", "", strExcludeExcp);
                            dtMasterInfo.Rows.Add("SchemeMaster", "IsStandard", "", check);
                            dtMasterInfo.Rows.Add("SchemeMaster", "Remark", "", remark);
                            dtMasterInfo.Rows.Add("SchemeMaster", "ProRata", "", IsProRata);
                            dtMasterInfo.Rows.Add("SchemeMaster", "MaxLimitValidation", "", maxLimitValidation);
                            dtMasterInfo.Rows.Add("SchemeMaster", "SchemeRounding", "", schemeRounding);
                            dtMasterInfo.Rows.Add("SchemeMaster", "SchemeApplicable", "", SchemeApplicable);
                            dtMasterInfo.Rows.Add("SchemeMaster", "SchemeBeneficiary", "", SchemeBeneficiary);
                            dtMasterInfo.Rows.Add("SchemeMaster", "LiftingUOM", "", LiftingUOM);
                            dtMasterInfo.Rows.Add("SchemeMaster", "FreeQuantityUOM", "", FreeProductUOM);
                            dtMasterInfo.Rows.Add("SchemeMaster", "ClaimType", "", ClaimType);
                            dtMasterInfo.Rows.Add("SchemeMaster", "SlabAsPerDistributor", "", SlabAsPerDistributor);
                            dtMasterInfo.Rows.Add("SchemeMaster", "GroupScheme", "", GroupScheme);
                            dtMasterInfo.Rows.Add("SchemeMaster", "AdditionalRebate", "", AdditionalRebate);
                            dtMasterInfo.Rows.Add("SchemeMaster", "IsInvoiceBasedScheme", "", IsInvoiceBasedScheme);
                            dtMasterInfo.Rows.Add("SchemeMaster", "SchemeOnVoucherTPDate", "", SchemeOnVoucherTPDate);

                            // The first argument false marks the details call as part of an
                            // insert; the update branch passes true. Passing the transaction keeps
                            // the detail writes in the same unit of work as the header row.
                            UpdateSchemeDetailsInLine(false, uid, DicGroup, strDistributor, ItemRate, Item, strCustomer, AdditionalRebate, ContributionItem, encid, transaction);

                            // StrId is cleared after the detail rows are written.
                            StrId = "";
                        }
                        HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Insert";
                    }
                    else//update
                    {
                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "22");
                        // The update path reuses the dtMasterInfo table kept in ViewState, which
                        // is expected to hold the 24 rows in insert order. A missing or shorter
                        // table makes the index writes below throw, and the catch then rolls
                        // everything back.
                        dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];

                        // Twenty-four SET placeholders plus the WHERE Id placeholder give 25
                        // positional parameters, bound in exactly this order below.
                        qry = "UPDATE SchemeMaster Set Name=" + '?' + " ,FromDate= " + '?' + ",ToDate=" + '?' + ",SchemeArea=" + '?' + " ,GroupApplicable=" + '?' + " , ParentScheme=" + '?' + ", Groupavg=" + '?' + ",IsMultipleLicences=" + '?' + " ,ExcludeException=" + '?' + " ,IsStandard = " + '?' + ",Remark =" + '?' + " ,ProRata=" + '?' + " ,MaxLimitValidation = " + '?' + " ,SchemeRounding= " + '?' + " ,SchemeApplicable= " + '?' + ",SchemeBeneficiary= " + '?' + ",LiftingUOM=" + '?' + " ,FreeQuantityUOM=" + '?' + " ,ClaimType =" + '?' + " ,SlabAsPerDistributor =" + '?' + " ,GroupScheme=" + '?' + " ,AdditionalRebate=" + '?' + " ,IsInvoiceBasedScheme=" + '?' + " ,SchemeOnVoucherTPDate=" + '?' + " where Id= " + '?' + "";

                        cmm = new OdbcCommand(qry, conn, transaction);
                        cmm.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = schemeName;
                        cmm.Parameters.Add(new OdbcParameter("FromDate", OdbcType.SmallDateTime)).Value = fromDate;
                        cmm.Parameters.Add(new OdbcParameter("ToDate", OdbcType.SmallDateTime)).Value = toDate;
                        cmm.Parameters.Add(new OdbcParameter("SchemeArea", OdbcType.VarChar)).Value = SchemeArea;
                        cmm.Parameters.Add(new OdbcParameter("GroupApplicable", OdbcType.Bit)).Value = GroupCheck;
                        cmm.Parameters.Add(new OdbcParameter("Parentscheme", OdbcType.VarChar)).Value = parentscheme;
                        cmm.Parameters.Add(new OdbcParameter("Groupavg", OdbcType.Bit)).Value = AvgGrpflag;
                        cmm.Parameters.Add(new OdbcParameter("IsMultipleLicences", OdbcType.Bit)).Value = MultiLicflag;
                        cmm.Parameters.Add(new OdbcParameter("ExcludeException", OdbcType.Bit)).Value = ExceptGroupflag;
                        cmm.Parameters.Add(new OdbcParameter("IsStandard", OdbcType.Bit)).Value = isStandard;
                        cmm.Parameters.Add(new OdbcParameter("Remark", OdbcType.VarChar)).Value = remark;
                        cmm.Parameters.Add(new OdbcParameter("ProRata", OdbcType.Bit)).Value = ProRataflag;
                        cmm.Parameters.Add(new OdbcParameter("MaxLimitValidation", OdbcType.Bit)).Value = maxLimitValidationflag;
                        cmm.Parameters.Add(new OdbcParameter("SchemeRounding", OdbcType.TinyInt)).Value = schemeRounding;
                        cmm.Parameters.Add(new OdbcParameter("SchemeApplicable", OdbcType.TinyInt)).Value = SchemeApplicable;
                        cmm.Parameters.Add(new OdbcParameter("SchemeBeneficiary", OdbcType.TinyInt)).Value = SchemeBeneficiary;
                        cmm.Parameters.Add(new OdbcParameter("LiftingUOM", OdbcType.SmallInt)).Value = LiftingUOM;
                        cmm.Parameters.Add(new OdbcParameter("FreeQuantityUOM", OdbcType.SmallInt)).Value = FreeProductUOM;
                        cmm.Parameters.Add(new OdbcParameter("ClaimType", OdbcType.VarChar)).Value = ClaimType;
                        cmm.Parameters.Add(new OdbcParameter("SlabAsPerDistributor", OdbcType.Bit)).Value = SlabAsPerDistributorflag;
                        cmm.Parameters.Add(new OdbcParameter("GroupScheme", OdbcType.Bit)).Value = GroupSchemeflag;
                        cmm.Parameters.Add(new OdbcParameter("AdditionalRebate", OdbcType.Bit)).Value = AdditionalRebateflag;
                        cmm.Parameters.Add(new OdbcParameter("IsInvoiceBasedScheme", OdbcType.Bit)).Value = IsInvoiceBasedSchemeflag;
                        cmm.Parameters.Add(new OdbcParameter("SchemeOnVoucherTPDate", OdbcType.TinyInt)).Value = SchemeOnVoucherTPDate;
                        // The Id parameter goes last because the WHERE placeholder comes after all
                        // the SET placeholders.
                        cmm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = mId;
                        cmm.ExecuteNonQuery();

                        // Every child scheme whose ParentScheme is this Id gets the same group
                        // flag, keeping children consistent with the value they inherit on insert.
                        qry = "UPDATE SchemeMaster Set GroupApplicable= " + '?' + " where ParentScheme = " + '?' + "";
                        cmm = new OdbcCommand(qry, conn, transaction);
                        cmm.Parameters.Add(new OdbcParameter("GroupApplicable", OdbcType.Bit)).Value = GroupCheck;
                        cmm.Parameters.Add(new OdbcParameter("ParentScheme", OdbcType.VarChar)).Value = mId;
                        cmm.ExecuteNonQuery();
                        HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "33");

                        exp.WriteToLog(" SchemeDetails.aspx.cs :UpdateSchemeMasterInLine() ", "44");
                        // The row index is the only link between each value and its field name, so
                        // this list must match the order of the Rows.Add calls in the insert
                        // branch.
                        dtMasterInfo.Rows[0]["NewValue"] = schemeName;
                        dtMasterInfo.Rows[1]["NewValue"] = fromDate;
                        dtMasterInfo.Rows[2]["NewValue"] = toDate;
                        dtMasterInfo.Rows[3]["NewValue"] = SchemeArea;
                        dtMasterInfo.Rows[4]["NewValue"] = strGroupCheck;
                        dtMasterInfo.Rows[5]["NewValue"] = parentscheme;
                        dtMasterInfo.Rows[6]["NewValue"] = AvgGrp;
                        dtMasterInfo.Rows[7]["NewValue"] = strMultiLic;
                        dtMasterInfo.Rows[8]["NewValue"] = strExcludeExcp;
                        dtMasterInfo.Rows[9]["NewValue"] = check;
                        dtMasterInfo.Rows[10]["NewValue"] = remark;
                        dtMasterInfo.Rows[11]["NewValue"] = IsProRata;
                        dtMasterInfo.Rows[12]["NewValue"] = maxLimitValidation;
                        dtMasterInfo.Rows[13]["NewValue"] = schemeRounding;
                        dtMasterInfo.Rows[14]["NewValue"] = SchemeApplicable;
                        dtMasterInfo.Rows[15]["NewValue"] = SchemeBeneficiary;
                        dtMasterInfo.Rows[16]["NewValue"] = LiftingUOM;
                        dtMasterInfo.Rows[17]["NewValue"] = FreeProductUOM;
                        dtMasterInfo.Rows[18]["NewValue"] = ClaimType;
                        dtMasterInfo.Rows[19]["NewValue"] = SlabAsPerDistributor;
                        dtMasterInfo.Rows[20]["NewValue"] = GroupScheme;
                        dtMasterInfo.Rows[21]["NewValue"] = AdditionalRebate;
                        dtMasterInfo.Rows[22]["NewValue"] = IsInvoiceBasedScheme;
                        dtMasterInfo.Rows[23]["NewValue"] = SchemeOnVoucherTPDate;

                        // All existing detail rows for the scheme are deleted before
                        // UpdateSchemeDetailsInLine runs, so the details end up as the replacement
                        // set passed in this call. A failure anywhere after this point restores
                        // them through the rollback.
                        qry = "DELETE FROM SCHEMEDETAILS WHERE SCHEMEID= " + '?' + "";
                        cmm = new OdbcCommand(qry, conn, transaction);
                        cmm.Parameters.Add(new OdbcParameter("SCHEMEID", OdbcType.VarChar)).Value = mId;
                        cmm.ExecuteNonQuery();
                        HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeDetails Delete";

                        StrId = "";

                        // This call runs after the delete and before Commit, so the detail rows
                        // are replaced within the same transaction.
                        UpdateSchemeDetailsInLine(true, mId, DicGroup, strDistributor, ItemRate, Item, strCustomer, AdditionalRebate,
                                                  ContributionItem, encid, transaction);
                    }

                    // Commit is reached only if every statement above succeeded, including the
                    // nested details call.
                    transaction.Commit();

                    // schemeid is set only after a successful commit. On insert it holds the new
                    // Id, or the caller's mId when a scheme with the same name already existed.
                    schemeid = mId;
                }
                catch (OdbcException OdbcEx)
                {
                    // The null check covers failures in Open or BeginTransaction, where no
                    // transaction exists. The error is logged and not rethrown.
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                    exp.WriteToLog("SchemeDeatails.aspx.cs, UpdateSchemeMasterInLine", OdbcEx.ToString());
                }
                catch (Exception ex)
                {
                    // Any non-ODBC exception, such as a FormatException from DateTime.Parse or an
                    // index error on dtMasterInfo, is handled the same way: rollback, log, and
                    // schemeid left as "".
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                    exp.WriteToLog("SchemeDeatails.aspx.cs, UpdateSchemeMasterInLine", ex.ToString());
                }
            }
            finally
            {
                // The connection is closed here whether the save committed or rolled back, since
                // the catches swallow every exception and control always reaches this block.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
    }
}
