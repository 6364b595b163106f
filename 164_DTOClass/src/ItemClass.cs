/*
 * Creates or updates a product item over ODBC. Given the item's attributes, it writes the
 * ItemMaster row, replaces the item's ITEMBPC and ItemDetails rows, and reads the names and
 * aliases of each chosen subgroup. It then builds brace-wrapped, zero-padded sequence strings and
 * inserts or updates one wide row in PITEM or PItemCompetition, depending on whether the item's
 * company is flagged as a competitor. UpdateNewProduct runs on a transaction passed in by the
 * caller and leaves commit and rollback to that caller. Update opens its own connection and
 * transaction, can also rescale stored sale and purchase quantities when bottles-per-case or
 * volume change, and commits at the end. Both methods treat Flag '0' as "new item" and any other
 * value as "existing item", and record session breadcrumbs so a failure can be placed; Search runs
 * a caller-supplied query into a DataSet.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Net.Mail;
using System.Collections.Generic;

/// <summary>
/// Keeps no item data between calls: every method gets its connection string or transaction as a
/// parameter. The logger field is the only state an instance carries.
/// </summary>
public class ItemClass
{
    /// <summary>
    /// Logger shared by every catch block in the class. Each catch passes it a fixed location label
    /// plus the exception text before rethrowing or, in Search, before returning.
    /// </summary>
    Export exp = new Export();

    public ItemClass()
    {
    }

    /// <summary>
    /// Writes one item on the caller's open transaction and neither commits nor rolls back, so the
    /// caller owns that decision. Flag '0' inserts ItemMaster and the PITEM or PItemCompetition
    /// row. Any other Flag updates ItemMaster, moves the flattened row between the two tables if
    /// the competitor status calls for it, runs prPostTransactions, and rewrites PITEM. The numeric
    /// text arguments such as strMRP, strRate and ReportingUOMID are spliced in without quotes, so
    /// each must be a valid SQL number. Name, Volume, BPCase, Alias, schemebpc and the subgroup ids
    /// are trimmed, so they must not be null.
    /// </summary>
    public void UpdateNewProduct(string ConnectionString, string mId, string Name, string Volume, string BPCase, string Alias, string Barcode, string Brandid, string FlavourId, string ItemSize, string ItemType, string ItemClass, string ItemGroup, string ItemSubGroup, char Flag, string schemebpc, string rateApplicable, bool IsActive, string ErpCode, bool IsRelevance, OdbcTransaction dmlTran, bool IsDiffImport, string ReportingQuantity, string strStockNorm, string strMRP, string strPriceToStk, string strPriceToRetlr, String strRate, string strWeight, string strReorderLvl, Boolean IsDashboard, string ReportingUOMID, string ReportingUOM, List<string> lstBPC, String strNetRate, string strHierarchyId, string companyId)
    {
        // These two session keys are breadcrumbs that the catch blocks do not read; other code can
        // inspect them after a failure. They are set before the try block. Without a current HTTP
        // request that has session state, the exception raised here leaves the method unwrapped
        // and unlogged.
        HttpContext.Current.Session["ErrorLocation"] = "ItemClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection objConn = new OdbcConnection();
        OdbcCommand dmlCmd = new OdbcCommand();
        OdbcDataReader dmlReader;
        String strSql;
        string PBrandName = "";
        string PBrandAlias = "";
        string Pflavour = "";
        string Pflavour_AliasName = "";
        string Pitem_size_Name = "";
        string Pitem_size_AliasName = "";
        string Pitem_type_Name = "";
        string Pitem_type_AliasName = "";
        string Pitem_class_Name = "";
        string Pitem_class_AliasName = "";
        string Pitem_group_Name = "";
        string Pitem_group_AliasName = "";
        string PITEMSEQUENCE = "";
        string PSIZEALIASSEQUENCE = "";
        string PITEMALIASSEQUENCE = "";
        string PSIZESEQUENCENAME = "";
        string PDIVID = "";
        string PDIVNAME = "";
        string PDIVALIASNAME = "";
        // Starts at "0", not empty, because the value is later spliced unquoted as a number into
        // SIZESEQUENCE. An empty value would leave a gap in the VALUES or SET list when no size
        // sequence row is found.
        string PSIZESEQUENCE = "0";
        string PBRANDSEQUENCE = "";
        string PBRANDALIASSEQUENCE = "";
        string PitemSubgroup_Name = "";
        string PitemSubgroup_AliasName = "";
        String ParentItemBPCName = "";
        // Digit count of the largest ItemMaster id. Every sequence string built below uses it as
        // its padding width, so all sequence strings share one width.
        int maxDisplayOrder = 0;
        string strItemMasterErpCode = "";
        // Ends up as a ready-to-splice SQL literal for the hierarchy parent column of the
        // ItemMaster insert, quotes included, or the empty literal '' when no hierarchy is kept.
        string strParentParam = string.Empty;
        string BPC = string.Empty;
        // Set when the product hierarchy has levels below the top one. It controls whether the
        // hierarchy parent columns are appended to the PITEM or PItemCompetition insert further
        // down.
        bool blnIsHierMaintainandProdutMap = false;

        Boolean IsCompetitor = false;
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            // The command is bound to the caller's connection and transaction. ADO.NET refuses to
            // run a command on a connection with a pending local transaction unless the command
            // carries that transaction. Binding it also lets the reads below see rows written
            // earlier in the same transaction.
            dmlCmd.Connection = dmlTran.Connection;
            dmlCmd.Transaction = dmlTran;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            // Gives the number of digits in the largest numeric id. For example, if the largest id
            // is 12345 the result is 5. Every id must convert to int, or the query fails and the
            // call ends in the catch. On an empty table the result is NULL and the width stays 0.
            object objMaxDisplayOrder = new OdbcCommand("select len(max(cast(id as int))) from itemmaster", dmlTran.Connection) { Transaction = dmlTran }.ExecuteScalar();
            if (objMaxDisplayOrder != null && objMaxDisplayOrder != DBNull.Value)
            {
                maxDisplayOrder = Convert.ToInt32(objMaxDisplayOrder.ToString());
            }

            //Hierarchy
            strSql = "select count(*) from ProductLevelSequence where levelid not in(select max(levelid) from ProductLevelSequence)";
            // Counts the ProductLevelSequence rows whose levelid is not the maximum one. For
            // example, levels 1, 2 and 3 give 2. A non-zero count means a hierarchy is maintained
            // and items map to a parent node.
            object objCount = new OdbcCommand(strSql, dmlTran.Connection) { Transaction = dmlTran }.ExecuteScalar();
            if (objCount != null && objCount != DBNull.Value)
            {
                strParentParam = objCount.ToString();
            }
            // The trim check guards the int conversion when the count came back NULL. In that case
            // strParentParam is still empty and the else branch supplies ''.
            if (strParentParam.Trim() != string.Empty && Convert.ToInt32(strParentParam) > 0)
            {
                blnIsHierMaintainandProdutMap = true;
                // Looks up the default node of the PRODUCTHIERARCHY group. If no default row
                // exists, strParentParam keeps the count text, for example 2, which is then
                // spliced unquoted as the parent value.
                object objParentId = new OdbcCommand("select id from SUBGROUPMASTER where GroupId ='PRODUCTHIERARCHY' and isdefault = '1'", dmlTran.Connection) { Transaction = dmlTran }.ExecuteScalar();
                if (objParentId != null && objParentId != DBNull.Value)
                {
                    strParentParam = objParentId.ToString();
                    // Wraps the id in single quotes so it can be placed directly into the VALUES
                    // list of the ItemMaster insert.
                    strParentParam = "'" + strParentParam + "'";
                }
            }
            else
            {
                blnIsHierMaintainandProdutMap = false;
                strParentParam = "''";
            }
            //Hierarchy Ends here

            //Blank ERPCode setting from the settings table
            bool BlankERPCode = false;
            // The settings row BlankERPCode decides whether a new ItemMaster row gets an empty
            // ErpCode. Only the insert path reads this flag. The PITEM and PItemCompetition rows
            // still receive the ErpCode argument.
            object obj_BlankERPCode = new OdbcCommand("select Name from settings where Id = 'BlankERPCode'", dmlTran.Connection) { Transaction = dmlTran }.ExecuteScalar();
            if (obj_BlankERPCode != null && obj_BlankERPCode != DBNull.Value)
            {
                // Convert.ToBoolean on text accepts only true or false, ignoring case. Any other
                // stored text, such as 1, throws and the call ends in the wrapping catch.
                BlankERPCode = Convert.ToBoolean(obj_BlankERPCode.ToString());
            }

            // Flag '0' means a new item. Every other character takes the update path, both here
            // and in the later PITEM branch.
            if (Flag == '0')
            {
                // Computes the display order for the new item as the current maximum plus one. For
                // example, a maximum of 41 gives 42. An empty table, or a NULL maximum, gives 1.
                OdbcCommand objCmd = new OdbcCommand("SELECT MAX(DISPLAYORDER) FROM ITEMMASTER", dmlTran.Connection);
                objCmd.Transaction = dmlTran;
                int n = 1;
                OdbcDataReader odrMaxOrder = objCmd.ExecuteReader();
                if (odrMaxOrder.Read())
                {
                    if (odrMaxOrder[0] != DBNull.Value)
                    {
                        n = Convert.ToInt32(odrMaxOrder[0].ToString());
                        n++;
                    }
                    else
                    {
                        n = 1;
                    }
                }
                // Releases the reader before the shared connection runs its next command. An open
                // reader keeps the connection busy.
                objCmd.Dispose();
                odrMaxOrder.Dispose();

                if (BlankERPCode)
                {
                    // With the setting on, ItemMaster stores an empty ErpCode even though ErpCode
                    // was passed.
                    strItemMasterErpCode = "";
                }
                else
                {
                    strItemMasterErpCode = ErpCode;
                }

                HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemMaster";
                // Mixes ODBC ? placeholders with concatenated values. The display order, the
                // boolean flags (which become True or False text), the numeric fields and the
                // hierarchy parent literal are concatenated. ODBC binds ? markers by position
                // only. The VALUES list must match the ItemMaster column order exactly, since no
                // column names are given.
                strSql = "Insert Into ItemMaster Values(?,?" +
                    ",?" +
                ",?" +
                ",?" +
                ",?,'" + n + "',?" +
                ",?,'" + IsActive + "',?,'" + IsRelevance +
                "'," + ReportingQuantity + "," + strStockNorm + "," + strMRP + "," + strPriceToStk +
                "," + strPriceToRetlr + "," + strRate + "," + strWeight + "," +
                 strReorderLvl + ",'" + IsDashboard + "'," + ReportingUOMID + "," + strNetRate + "," + strParentParam + ",?,getdate())";
                dmlCmd.CommandText = strSql;
                dmlCmd.Transaction = dmlTran;
                // The parameter names are ignored by ODBC, so the order of these AddWithValue
                // calls is what matters. They must follow the ? order: Id, Name, Volume, BPCase,
                // Alias, Barcode, SchemeBPC, RateApplicable, ErpCode, CompanyId.
                dmlCmd.Parameters.AddWithValue("@Id", mId);
                dmlCmd.Parameters.AddWithValue("@Name", Name.Trim());
                dmlCmd.Parameters.AddWithValue("@Volume", Volume.Trim());
                dmlCmd.Parameters.AddWithValue("@BPCase", BPCase.Trim());
                dmlCmd.Parameters.AddWithValue("@Alias", Alias.Trim());
                // A null Barcode, rateApplicable, ErpCode or companyId becomes an empty string
                // here, so only these arguments may be null on the insert path.
                dmlCmd.Parameters.AddWithValue("@Barcode", Barcode ?? "");
                dmlCmd.Parameters.AddWithValue("@SchemeBPC", schemebpc.Trim());
                dmlCmd.Parameters.AddWithValue("@RateApplicable", rateApplicable ?? "");
                dmlCmd.Parameters.AddWithValue("@ErpCode", strItemMasterErpCode ?? "");
                dmlCmd.Parameters.AddWithValue("@CompanyId", companyId ?? "");
                dmlCmd.ExecuteNonQuery();
                // Clears the bound values because dmlCmd is reused for every later statement.
                // Leftover parameters would otherwise be sent with commands that have no ?
                // markers.
                dmlCmd.Parameters.Clear();
                HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemMaster";
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before UPDATE Into ItemMaster";
                // On the update path every value is concatenated, including Barcode.Trim(), so a
                // null Barcode throws here even though the insert path allows it. ErpCode is
                // written as passed, without the BlankERPCode setting. The row is matched on id =
                // mId.
                strSql = "UPDATE ItemMaster Set Name='" + Name.Trim() + "',Volume= '" + Volume.Trim() + "',BottlePerCase='" + BPCase.Trim() + "',Alias='" + Alias.Trim() + "',ExportCode='" + Barcode.Trim() +
                    "',SchemeBPC='" + schemebpc.Trim() + "',RateApplicability='" + rateApplicable + "',IsActive='" + IsActive + "' ,ErpCode='" + ErpCode + "', TSMRelevance='" + IsRelevance +
                    "',ReportingQuantity=" + ReportingQuantity + ", StockNorm=" + strStockNorm + ", MRP=" + strMRP + ", PTS=" + strPriceToStk + ", PTR=" + strPriceToRetlr +
                    ", Rate=" + strRate + ",WeightInGrams=" + strWeight + ", ReorderLevel=" + strReorderLvl + ",IsDashboard = '" + IsDashboard + "',ReportingUOMID = " + ReportingUOMID +
                    ",NetRate=" + strNetRate + ", CompanyId='" + companyId + "',LASTEDITDATE=getdate() where id='" + mId + "'";
                dmlCmd.CommandText = strSql;
                dmlCmd.Transaction = dmlTran;
                dmlCmd.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After UPDATE Into ItemMaster";
            }

            //deleting the item bpc
            HttpContext.Current.Session["ErrorPosition"] = "Before DELETE From ITEMBPC";
            // The item's ITEMBPC rows are deleted and rebuilt from lstBPC on every call. The list
            // passed in therefore becomes the complete set, and an empty list leaves the item with
            // none.
            strSql = "DELETE FROM ITEMBPC WHERE ItemId='" + mId + "'";

            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After DELETE From ITEMBPC";
            //Inserting the item bpc
            for (int i = 0; i < lstBPC.Count; i++)
            {
                // Each entry must hold at least one comma. For example, "1,12" splits into a level
                // part and a value part. An entry without a comma raises an index error inside the
                // try and is wrapped like any other failure.
                string[] bpcParts = lstBPC[i].Split(',');

                HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ITEMBPC At Level " + (i + 1);

                // Part 0 is spliced unquoted, so it must be numeric text. Part 1 is quoted. For
                // example, "1,12" produces VALUES('id',1,'12').
                strSql = "Insert Into ITEMBPC Values('" + mId + "'," + bpcParts[0].ToString() + ",'" + bpcParts[1].ToString() + "')";
                dmlCmd.CommandText = strSql;
                dmlCmd.Transaction = dmlTran;
                dmlCmd.ExecuteNonQuery();
                if (Flag == '0')
                {
                    // For a new item, builds a run of quoted values, each followed by a comma, to
                    // sit inside a positional VALUES list. For example, entries "1,6" and "2,24"
                    // give '6','24',.
                    ParentItemBPCName = ParentItemBPCName + "'" + bpcParts[1].ToString() + "',";
                }
                else
                {
                    // For an existing item, BPC collects the same plain value run, used if the
                    // flattened row has to be inserted. ParentItemBPCName instead collects SET
                    // assignments for an UPDATE.
                    BPC = BPC + "'" + bpcParts[1].ToString() + "',";
                    if (i == 0)
                    {
                        // The first level updates column BPC and later levels update BPC1, BPC2
                        // and so on, by list index. For example, "1,6" and "2,24" give BPC =
                        // '6',BPC1 = '24',. The trailing comma is expected by the SET text that
                        // follows.
                        ParentItemBPCName = ParentItemBPCName + "BPC = '" + bpcParts[1].ToString() + "',";
                    }
                    else
                    {
                        ParentItemBPCName = ParentItemBPCName + "BPC" + i + " = '" + bpcParts[1].ToString() + "',";
                    }
                }
                HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ITEMBPC At Level " + (i + 1);
            }
            HttpContext.Current.Session["ErrorPosition"] = "Before DELETE From ItemDetails";
            // ItemDetails is replaced the same way as ITEMBPC. Six rows are written in turn for
            // BRAND, FLAVOUR, ITEMSIZE, ITEMTYPE, ITEMCLASS, ITEMGROUP and ITEMSUBGROUP, so the
            // item's old classification cannot survive.
            strSql = "DELETE FROM ItemDetails WHERE ItemId='" + mId + "'";
            dmlCmd.CommandText = strSql;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After DELETE From ItemDetails";

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails BRAND";
            // Each classification is written as an (item, group key, subgroup id) row. The
            // subgroup's display name and alias are read right after it for the flattened PITEM
            // columns.
            strSql = "Insert Into ItemDetails Values('" + mId + "','BRAND','" + Brandid.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails BRAND";

            // If several rows match, the loop keeps the last one. If none match, the brand name
            // and alias stay empty strings.
            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + Brandid.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PBrandName = dmlReader["Name"].ToString();
                PBrandAlias = dmlReader["Alias"].ToString();
            }
            // Closed before the next statement because the shared command and connection cannot
            // run another statement while this reader is open.
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails FLAVOUR";
            strSql = "Insert Into ItemDetails Values('" + mId + "','FLAVOUR','" + FlavourId.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails FLAVOUR";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + FlavourId.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pflavour = dmlReader["Name"].ToString();
                Pflavour_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails ITEMSIZE";
            // This ITEMSIZE row must be written before the size-sequence queries further down,
            // because those queries join ITEMDETAILS for this item and would return nothing
            // without it.
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMSIZE','" + ItemSize.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails ITEMSIZE";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemSize.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pitem_size_Name = dmlReader["Name"].ToString();
                Pitem_size_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails FLAVOUR ITEMTYPE";
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMTYPE','" + ItemType.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails FLAVOUR ITEMTYPE";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemType.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pitem_type_Name = dmlReader["Name"].ToString();
                Pitem_type_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails FLAVOUR ITEMCLASS";
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMCLASS','" + ItemClass.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails FLAVOUR ITEMCLASS";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemClass.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pitem_class_Name = dmlReader["Name"].ToString();
                Pitem_class_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails FLAVOUR ITEMGROUP";
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMGROUP','" + ItemGroup.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails FLAVOUR ITEMGROUP";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemGroup.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pitem_group_Name = dmlReader["Name"].ToString();
                Pitem_group_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();


            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails ITEMSUBGROUP";
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMSUBGROUP','" + ItemSubGroup.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails ITEMSUBGROUP";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemSubGroup.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PitemSubgroup_Name = dmlReader["Name"].ToString();
                PitemSubgroup_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            // DIVISIONID

            dmlCmd.CommandText = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID IN ( SELECT DIVISIONID FROM BRANCHDIVISIONITEM WHERE ITEMID = '" + mId + "' ) ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PDIVID = dmlReader["ID"].ToString();
                PDIVNAME = dmlReader["NAME"].ToString();
                PDIVALIASNAME = dmlReader["ALIAS"].ToString();
            }
            dmlReader.Close();

            // Reads the raw sequence number of the chosen size. The join to ITEMDETAILS and the
            // ITEMSIZE group check mean it is found only when the size id just written for this
            // item is a real ITEMSIZE subgroup. Otherwise PSIZESEQUENCE keeps "0".
            dmlCmd.CommandText = "SELECT SIZESEQUENCE.SEQUENCE FROM SIZESEQUENCE " +
                   ", ITEMDETAILS," +
                   "SUBGROUPMASTER " +
                   "WHERE SIZESEQUENCE.SUBGROUPID= '" + ItemSize.Trim() + "' " +
                   "AND ITEMDETAILS.ITEMID= '" + mId + "' " +
                   "AND SIZESEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID " +
                   "AND ITEMDETAILS.SUBGROUPID= SUBGROUPMASTER.ID " +
                   "AND SUBGROUPMASTER.GROUPID = 'ITEMSIZE'";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PSIZESEQUENCE = dmlReader["SEQUENCE"].ToString();
            }
            dmlReader.Close();

            // Builds the size sort key. The sequence is prefixed with 00000, repeated three times,
            // and cut to the last maxDisplayOrder characters, then braced and followed by the size
            // name. For example, sequence 7 gives 000007000007000007, and a width of 5 gives
            // {00007}Name. A width of 0 gives {}Name.
            dmlCmd.CommandText = "SELECT '{' + " +
                " RIGHT(REPLICATE('00000'+ CAST(SIZESEQUENCE.SEQUENCE AS VARCHAR),3)," +
                maxDisplayOrder + ") + '}' + SUBGROUPMASTER.NAME AS ITEMSIZESEQUENCE" +
                                " FROM SIZESEQUENCE " +
                               ", ITEMDETAILS," +
                               "SUBGROUPMASTER " +
                               "WHERE SIZESEQUENCE.SUBGROUPID= '" + ItemSize.Trim() + "' " +
                               "AND ITEMDETAILS.ITEMID= '" + mId + "' " +
                               "AND SIZESEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID " +
                               "AND ITEMDETAILS.SUBGROUPID= SUBGROUPMASTER.ID " +
                               "AND SUBGROUPMASTER.GROUPID = 'ITEMSIZE'";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PSIZESEQUENCENAME = dmlReader["ITEMSIZESEQUENCE"].ToString();
            }
            dmlReader.Close();

            // Same key as the one above, but followed by the size alias instead of the name, for
            // the alias-sorted column.
            dmlCmd.CommandText = "SELECT '{' + " +
                           " RIGHT(REPLICATE('00000'+ CAST(SIZESEQUENCE.SEQUENCE AS VARCHAR),3)," +
                           maxDisplayOrder + ") + '}' + SUBGROUPMASTER.ALIAS AS ITEMSIZEALIASSEQUENCE" +
                           " FROM SIZESEQUENCE " +
                          ", ITEMDETAILS," +
                          "SUBGROUPMASTER " +
                          "WHERE SIZESEQUENCE.SUBGROUPID= '" + ItemSize.Trim() + "' " +
                          "AND ITEMDETAILS.ITEMID= '" + mId + "' " +
                          "AND SIZESEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID " +
                          "AND ITEMDETAILS.SUBGROUPID= SUBGROUPMASTER.ID " +
                          "AND SUBGROUPMASTER.GROUPID = 'ITEMSIZE'";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PSIZEALIASSEQUENCE = dmlReader["ITEMSIZEALIASSEQUENCE"].ToString();
            }
            dmlReader.Close();

            // Builds the item sort key from the display order and the item name, using the same
            // padding as the size key. FROM also lists PITEM with no join condition, so DISTINCT
            // collapses the repeated rows. While PITEM is empty the query returns nothing and
            // PITEMSEQUENCE stays empty.
            dmlCmd.CommandText = "SELECT DISTINCT '{' + " +
            " RIGHT(REPLICATE('00000'+ CAST(ITEMMASTER.DISPLAYORDER AS VARCHAR),3)," +
                maxDisplayOrder + ") + '}' + ITEMMASTER.NAME AS ITEMSEQUENCE" +
                                " FROM ITEMMASTER, PITEM" +
                                " WHERE ITEMMASTER.ID= '" + mId + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PITEMSEQUENCE = dmlReader["ITEMSEQUENCE"].ToString();
            }
            dmlReader.Close();

            dmlCmd.CommandText = "SELECT DISTINCT '{' + " +
            " RIGHT(REPLICATE('00000'+ CAST(ITEMMASTER.DISPLAYORDER AS VARCHAR),3)," +
                maxDisplayOrder + ") + '}' + ITEMMASTER.ALIAS AS ITEMALIASSEQUENCE" +
                                " FROM ITEMMASTER, PITEM" +
                                " WHERE ITEMMASTER.ID= '" + mId + "' ";
            // Runs the alias form of the item key and shares the PITEM cross join described above,
            // so an empty PITEM leaves this empty too.
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PITEMALIASSEQUENCE = dmlReader["ITEMALIASSEQUENCE"].ToString();
            }
            dmlReader.Close();

            // Reuses the brand sort key already stored on any PITEM row of the same brand, so
            // items of one brand share a key. TOP 1 has no ORDER BY, so if rows disagree, which
            // one is returned is up to the database.
            dmlCmd.CommandText = "SELECT  TOP 1 BRANDSEQUENCE FROM PITEM WHERE BRANDID = '" + Brandid.Trim() + "'";
            object objBrandSeq = dmlCmd.ExecuteScalar();
            if (objBrandSeq != null && objBrandSeq != DBNull.Value)
            {
                PBRANDSEQUENCE = objBrandSeq.ToString();
            }
            else
            {
                // Used only when no PITEM row has this brand yet. It derives the key from this
                // item's display order and the brand name, for example {00042}BrandName when the
                // display order is 42 and the width is 5.
                dmlCmd.CommandText = "SELECT  TOP 1 '{' + " +
                    " RIGHT(REPLICATE('00000'+ CAST(ITEMMASTER.DISPLAYORDER AS VARCHAR),3)," +
                    maxDisplayOrder + ") + '}' + SUBGROUPMASTER.NAME AS BRANDSEQUENCE" +
                                     " FROM ITEMMASTER" +
                                     ", SUBGROUPMASTER" +
                                     " WHERE ITEMMASTER.ID= '" + mId + "' " +
                                     " AND SUBGROUPMASTER.ID='" + Brandid.Trim() + "' ";
                object objBrandSeq1 = dmlCmd.ExecuteScalar();
                if (objBrandSeq1 != null && objBrandSeq1 != DBNull.Value)
                {
                    PBRANDSEQUENCE = objBrandSeq1.ToString();
                }
            }

            // Follows the same reuse-then-derive order as the brand key, but with the brand alias.
            dmlCmd.CommandText = "SELECT  TOP 1 BRANDALIASSEQUENCE FROM PITEM WHERE BRANDID = '" + Brandid.Trim() + "'";
            object objBrandAliasSeq = dmlCmd.ExecuteScalar();
            if (objBrandAliasSeq != null && objBrandAliasSeq != DBNull.Value)
            {
                PBRANDALIASSEQUENCE = objBrandAliasSeq.ToString();
            }
            else
            {
                dmlCmd.CommandText = "SELECT  TOP 1 '{' + " +
                    " RIGHT(REPLICATE('00000'+ CAST(ITEMMASTER.DISPLAYORDER AS VARCHAR),3)," +
                    maxDisplayOrder + ") + '}' + SUBGROUPMASTER.ALIAS AS BRANDALIASSEQUENCE" +
                                    " FROM ITEMMASTER" +
                                     ", SUBGROUPMASTER" +
                                     " WHERE ITEMMASTER.ID= '" + mId + "' " +
                                     " AND SUBGROUPMASTER.ID='" + Brandid.Trim() + "' ";
                object objBrandAliasSeq1 = dmlCmd.ExecuteScalar();
                if (objBrandAliasSeq1 != null && objBrandAliasSeq1 != DBNull.Value)
                {
                    PBRANDALIASSEQUENCE = objBrandAliasSeq1.ToString();
                }
            }

            // companyId is spliced unquoted into the WHERE clause, so it must be numeric text. A
            // missing company or a NULL flag leaves IsCompetitor false, and the item then goes to
            // PITEM.
            object objIsCompetitor = new OdbcCommand("select IsCompetitor from CompanyMaster where ID = " + companyId, dmlTran.Connection) { Transaction = dmlTran }.ExecuteScalar();
            if (objIsCompetitor != null && objIsCompetitor != DBNull.Value)
            {
                IsCompetitor = Convert.ToBoolean(objIsCompetitor.ToString());
            }

            #region Hierarchy

            // Collects the hierarchy ancestors of the parent node as three quoted columns per
            // level. The empty string is kept when no hierarchy is maintained or nothing is
            // returned, so no extra columns are appended.
            string strHierAdditionalCols = "";
            if (blnIsHierMaintainandProdutMap)
            {
                // Takes the parent from strParentParam, which is already quoted. The all-zero
                // usercode rows are excluded from the ancestor list.
                dmlCmd.CommandText = "select usercode,username,shortname from fnGetProductParent(" + strParentParam + ") where usercode not in ('000000000000000') ";

                dmlReader = dmlCmd.ExecuteReader();
                while (dmlReader.Read())
                {
                    // Appends one triple per row, each followed by a comma. For example, two
                    // ancestors give 'u1','n1','s1','u2','n2','s2',.
                    strHierAdditionalCols = strHierAdditionalCols + "'" + dmlReader["usercode"].ToString() + "','" + dmlReader["username"].ToString() + "','" + dmlReader["shortname"].ToString() + "',";
                }
                dmlReader.Close();
                if (strHierAdditionalCols.Length > 1)
                {
                    // Drops the trailing comma and adds a leading one, so the text can follow the
                    // last fixed value of the insert. Continuing the example gives
                    // ,'u1','n1','s1','u2','n2','s2'. The number of ancestors must match the
                    // number of hierarchy columns in the target table.
                    strHierAdditionalCols = "," + strHierAdditionalCols.Substring(0, strHierAdditionalCols.Length - 1);
                }
            }
            #endregion

            // For a new item, only one flattened row is inserted. It goes to PItemCompetition when
            // the company is a competitor and to PITEM otherwise, and no update or stored
            // procedure follows.
            if (Flag == '0')
            {
                if (IsCompetitor == true)
                {
                    // Positional insert, so the value order has to match the table's columns. The
                    // BPC run from ParentItemBPCName fills the BPC columns, and the literal 1
                    // fills ReportingQuantity regardless of the argument. The number of lstBPC
                    // entries must equal the table's BPC column count.
                    strSql = "Insert Into PItemCompetition Values('" + mId + "','" + Name.Trim() + "','" + Alias.Trim() + "'," +
                              "" + ParentItemBPCName +
                              "'" + IsActive + "','" + rateApplicable + "','" + ErpCode + "','" + Volume + "','" + schemebpc +
                              "','" + IsRelevance + "',1," + strStockNorm + "," +
                              "" + strMRP + "," + strPriceToStk + "," + strPriceToRetlr + "," + strRate + "," +
                              "" + strNetRate + "," + strWeight + "," + strReorderLvl + ",'" + IsDashboard + "'," + ReportingUOMID + ",'" + ReportingUOM + "','" +
                              strHierarchyId + "'," + companyId + ",getdate(),'" + Brandid.Trim() + "','" + PBrandName.ToString() + "','" + PBrandAlias.ToString() + "','" + PDIVID.ToString() + "','" + PDIVNAME.ToString() + "','" + PDIVALIASNAME.ToString() + "'," +
                              "'" + FlavourId.Trim() + "','" + Pflavour.ToString() + "','" + Pflavour_AliasName.ToString() + "'," +
                              "'" + ItemClass.Trim() + "','" + Pitem_class_Name.ToString() + "','" + Pitem_class_AliasName.ToString() + "'," +
                              "'" + ItemGroup.Trim() + "','" + Pitem_group_Name.ToString() + "','" + Pitem_group_AliasName.ToString() + "'," +
                              "'" + ItemSize.Trim() + "','" + Pitem_size_Name.ToString() + "','" + Pitem_size_AliasName.ToString() + "'," +
                              "'" + ItemSubGroup.Trim() + "','" + PitemSubgroup_Name.ToString() + "','" + PitemSubgroup_AliasName.ToString() + "'," +
                              "'" + ItemType.Trim() + "','" + Pitem_type_Name.ToString() + "','" + Pitem_type_AliasName.ToString() + "'," +
                              "" + PSIZESEQUENCE.ToString() + "," +
                              "'" + PSIZESEQUENCENAME.ToString() + "'," +
                              "'" + PSIZEALIASSEQUENCE.ToString() + "'," +
                              "'" + PITEMSEQUENCE.ToString() + "'," +
                              "'" + PITEMALIASSEQUENCE.ToString() + "'," +
                              "'" + PBRANDSEQUENCE.ToString() + "'," +
                              "'" + PBRANDALIASSEQUENCE.ToString() + "'" +
                               strHierAdditionalCols +
                           ")";
                }
                else
                {
                    // Same value layout as the competitor insert above, with the same literal 1
                    // for ReportingQuantity, written to PITEM instead.
                    strSql = "Insert Into PITEM Values('" + mId + "','" + Name.Trim() + "','" + Alias.Trim() + "'," +
                              "" + ParentItemBPCName +
                              "'" + IsActive + "','" + rateApplicable + "','" + ErpCode + "','" + Volume + "','" + schemebpc +
                              "','" + IsRelevance + "',1," + strStockNorm + "," +
                              "" + strMRP + "," + strPriceToStk + "," + strPriceToRetlr + "," + strRate +
                              "," + strNetRate + "," + strWeight + "," + strReorderLvl + ",'" + IsDashboard + "'," + ReportingUOMID + ",'" + ReportingUOM + "','" +
                    strHierarchyId + "'," + companyId + ",getdate(),'" + Brandid.Trim() + "','" + PBrandName.ToString() + "','" + PBrandAlias.ToString() + "','" + PDIVID.ToString() + "','" + PDIVNAME.ToString() + "','" + PDIVALIASNAME.ToString() + "'," +
                              "'" + FlavourId.Trim() + "','" + Pflavour.ToString() + "','" + Pflavour_AliasName.ToString() + "'," +
                              "'" + ItemClass.Trim() + "','" + Pitem_class_Name.ToString() + "','" + Pitem_class_AliasName.ToString() + "'," +
                              "'" + ItemGroup.Trim() + "','" + Pitem_group_Name.ToString() + "','" + Pitem_group_AliasName.ToString() + "'," +
                              "'" + ItemSize.Trim() + "','" + Pitem_size_Name.ToString() + "','" + Pitem_size_AliasName.ToString() + "'," +
                              "'" + ItemSubGroup.Trim() + "','" + PitemSubgroup_Name.ToString() + "','" + PitemSubgroup_AliasName.ToString() + "'," +
                              "'" + ItemType.Trim() + "','" + Pitem_type_Name.ToString() + "','" + Pitem_type_AliasName.ToString() + "'," +
                              "" + PSIZESEQUENCE.ToString() + "," +
                              "'" + PSIZESEQUENCENAME.ToString() + "'," +
                              "'" + PSIZEALIASSEQUENCE.ToString() + "'," +
                              "'" + PITEMSEQUENCE.ToString() + "'," +
                              "'" + PITEMALIASSEQUENCE.ToString() + "'," +
                              "'" + PBRANDSEQUENCE.ToString() + "'," +
                              "'" + PBRANDALIASSEQUENCE.ToString() + "'" +
                               strHierAdditionalCols +
                           ")";
                }
                // A failure here leaves the caller's transaction holding all the earlier writes.
                // The caller must roll back to undo them.
                dmlCmd.CommandText = strSql;
                dmlCmd.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PITEM Insert";
            }
            else
            {
                //UPDATE
                String strItemId = string.Empty;
                // For an existing item, the competitor flag decides which table should hold the
                // flattened row. The row is updated when it is already there. Otherwise it is
                // inserted into the correct table and removed from the other one.
                if (IsCompetitor == true)
                {
                    // An existence probe: a non-empty result means PItemCompetition already has
                    // this item, so an UPDATE is prepared rather than an insert.
                    dmlCmd.CommandText = "select ItemId from PItemCompetition where ItemId = '" + mId + "'";
                    object objItemId = dmlCmd.ExecuteScalar();
                    if (objItemId != null && objItemId != DBNull.Value)
                    {
                        strItemId = objItemId.ToString();
                    }

                    if (!string.IsNullOrEmpty(strItemId))
                    {
                        // Only built here; it runs at the shared execute after the branches. The
                        // SET list starts with ParentItemBPCName, whose assignments end in a
                        // comma, and ReportingQuantity is fixed at 1.
                        strSql = "UPDATE PItemCompetition Set Item='" + Name.Trim() + "',ItemAlias='" + Alias.Trim() + "'," +
                               "" + ParentItemBPCName +
                               "BRANDID='" + Brandid.Trim() + "',BRAND='" + PBrandName.ToString() + "',BRANDALIAS='" + PBrandAlias.ToString() + "',DIVISIONID='" + PDIVID.ToString() + "',DIVISION='" + PDIVNAME.ToString() + "',DIVISIONALIAS='" + PDIVALIASNAME.ToString() + "'," +
                               "FLAVOURID='" + FlavourId.Trim() + "',FLAVOUR='" + Pflavour.ToString() + "',FLAVOURALIAS='" + Pflavour_AliasName.ToString() + "'," +
                               "ITEMCLASSID='" + ItemClass.Trim() + "',ITEMCLASS='" + Pitem_class_Name.ToString() + "',ITEMCLASSALIAS='" + Pitem_class_AliasName.ToString() + "'," +
                               "ITEMGROUPID='" + ItemGroup.Trim() + "',ITEMGROUP='" + Pitem_group_Name.ToString() + "',ITEMGROUPALIAS='" + Pitem_group_AliasName.ToString() + "'," +
                               "ITEMSIZEID='" + ItemSize.Trim() + "',ITEMSIZE='" + Pitem_size_Name.ToString() + "',ITEMSIZEALIAS='" + Pitem_size_AliasName.ToString() + "'," +
                               "ITEMTYPEID='" + ItemType.Trim() + "',ITEMTYPE='" + Pitem_type_Name.ToString() + "',ITEMTYPEALIAS='" + Pitem_type_AliasName.ToString() + "'," +
                               "" + " SIZESEQUENCE =" + PSIZESEQUENCE.ToString() + ", ITEMSIZESEQUENCE='" + PSIZESEQUENCENAME.ToString() + "'" +
                               ",ITEMSIZEALIASSEQUENCE='" + PSIZEALIASSEQUENCE.ToString() + "',ITEMSEQUENCE='" + PITEMSEQUENCE.ToString() + "'," +
                               "ITEMALIASSEQUENCE='" + PITEMALIASSEQUENCE.ToString() + "'," +
                               "BRANDSEQUENCE='" + PBRANDSEQUENCE.ToString() + "'," +
                               "BRANDALIASSEQUENCE='" + PBRANDALIASSEQUENCE.ToString() + "'," +
                               "IsActive='" + IsActive + "',RateApplicability='" + rateApplicable + "',ErpCode='" + ErpCode + "',Volume='" + Volume + "',SchemeBPC='" + schemebpc + "'" +
                               ", TSMRelevance='" + IsRelevance + "'" +
                               ", ReportingQuantity=1" +
                               ", StockNorm=" + strStockNorm + ", MRP=" + strMRP + ", PTS=" + strPriceToStk +
                               ", PTR=" + strPriceToRetlr + ", Rate=" + strRate + ", WeightInGrams=" + strWeight + ", ReorderLevel=" + strReorderLvl +
                               ",ITEMSUBGROUPID='" + ItemSubGroup.Trim() + "',ITEMSUBGROUP='" + PitemSubgroup_Name.ToString() + "',ITEMSUBGROUPALIAS='" + PitemSubgroup_AliasName.ToString() + "',IsDashboard='" + IsDashboard + "',ReportingUOMID = " + ReportingUOMID + ",ReportingUOM = '" + ReportingUOM + "'" +
                               ",NetRate='" + strNetRate + "',LASTEDITDATE=getdate() WHERE ITEMID = '" + mId + "' ";
                    }
                    else
                    {

                        // Inserts the item into PItemCompetition with BPC, not ParentItemBPCName.
                        // On this path ParentItemBPCName holds SET assignments, which cannot sit
                        // in a VALUES list.
                        strSql = "Insert Into PItemCompetition Values('" + mId + "','" + Name.Trim() + "','" + Alias.Trim() + "'," +
                             "" + BPC +
                              "'" + IsActive + "','" + rateApplicable + "','" + ErpCode + "','" + Volume + "','" + schemebpc +
                              "','" + IsRelevance + "',1," + strStockNorm + "," +
                              "" + strMRP + "," + strPriceToStk + "," + strPriceToRetlr + "," + strRate + "," +
                              "" + strNetRate + "," + strWeight + "," + strReorderLvl + ",'" + IsDashboard + "'," + ReportingUOMID + ",'" + ReportingUOM + "','" + strHierarchyId + "'," + companyId + ",getdate(),'" + Brandid.Trim() + "','" + PBrandName.ToString() + "','" + PBrandAlias.ToString() + "','" + PDIVID.ToString() + "','" + PDIVNAME.ToString() + "','" + PDIVALIASNAME.ToString() + "'," +
                              "'" + FlavourId.Trim() + "','" + Pflavour.ToString() + "','" + Pflavour_AliasName.ToString() + "'," +
                              "'" + ItemClass.Trim() + "','" + Pitem_class_Name.ToString() + "','" + Pitem_class_AliasName.ToString() + "'," +
                              "'" + ItemGroup.Trim() + "','" + Pitem_group_Name.ToString() + "','" + Pitem_group_AliasName.ToString() + "'," +
                              "'" + ItemSize.Trim() + "','" + Pitem_size_Name.ToString() + "','" + Pitem_size_AliasName.ToString() + "'," +
                              "'" + ItemSubGroup.Trim() + "','" + PitemSubgroup_Name.ToString() + "','" + PitemSubgroup_AliasName.ToString() + "'," +
                              "'" + ItemType.Trim() + "','" + Pitem_type_Name.ToString() + "','" + Pitem_type_AliasName.ToString() + "'," +
                              "" + PSIZESEQUENCE.ToString() + "," +
                              "'" + PSIZESEQUENCENAME.ToString() + "'," +
                              "'" + PSIZEALIASSEQUENCE.ToString() + "'," +
                              "'" + PITEMSEQUENCE.ToString() + "'," +
                              "'" + PITEMALIASSEQUENCE.ToString() + "'," +
                              "'" + PBRANDSEQUENCE.ToString() + "'," +
                              "'" + PBRANDALIASSEQUENCE.ToString() + "'" +
                               strHierAdditionalCols +
                           ")";
                        dmlCmd.CommandText = strSql;
                        dmlCmd.Transaction = dmlTran;
                        dmlCmd.ExecuteNonQuery();
                        // Left in strSql and executed after the branch, so that an item whose
                        // company became a competitor no longer keeps a row in PItem.
                        strSql = "DELETE FROM PItem WHERE ItemId='" + mId + "'";
                    }

                }
                else
                {

                    // Mirrors the competitor probe above, but for PItem.
                    dmlCmd.CommandText = "select ItemId from PItem where ItemId = '" + mId + "'";
                    object objItemId1 = dmlCmd.ExecuteScalar();
                    if (objItemId1 != null && objItemId1 != DBNull.Value)
                    {
                        strItemId = objItemId1.ToString();
                    }

                    if (!string.IsNullOrEmpty(strItemId))
                    {
                        // Built for execution at the shared step below, and follows the same
                        // layout as the PItemCompetition update.
                        strSql = "UPDATE PITEM Set Item='" + Name.Trim() + "',ItemAlias='" + Alias.Trim() + "'," +
                                "" + ParentItemBPCName +
                                "BRANDID='" + Brandid.Trim() + "',BRAND='" + PBrandName.ToString() + "',BRANDALIAS='" + PBrandAlias.ToString() + "',DIVISIONID='" + PDIVID.ToString() + "',DIVISION='" + PDIVNAME.ToString() + "',DIVISIONALIAS='" + PDIVALIASNAME.ToString() + "'," +
                                "FLAVOURID='" + FlavourId.Trim() + "',FLAVOUR='" + Pflavour.ToString() + "',FLAVOURALIAS='" + Pflavour_AliasName.ToString() + "'," +
                                "ITEMCLASSID='" + ItemClass.Trim() + "',ITEMCLASS='" + Pitem_class_Name.ToString() + "',ITEMCLASSALIAS='" + Pitem_class_AliasName.ToString() + "'," +
                                "ITEMGROUPID='" + ItemGroup.Trim() + "',ITEMGROUP='" + Pitem_group_Name.ToString() + "',ITEMGROUPALIAS='" + Pitem_group_AliasName.ToString() + "'," +
                                "ITEMSIZEID='" + ItemSize.Trim() + "',ITEMSIZE='" + Pitem_size_Name.ToString() + "',ITEMSIZEALIAS='" + Pitem_size_AliasName.ToString() + "'," +
                                "ITEMTYPEID='" + ItemType.Trim() + "',ITEMTYPE='" + Pitem_type_Name.ToString() + "',ITEMTYPEALIAS='" + Pitem_type_AliasName.ToString() + "'," +
                                "" + " SIZESEQUENCE =" + PSIZESEQUENCE.ToString() + ", ITEMSIZESEQUENCE='" + PSIZESEQUENCENAME.ToString() + "'" +
                                ",ITEMSIZEALIASSEQUENCE='" + PSIZEALIASSEQUENCE.ToString() + "',ITEMSEQUENCE='" + PITEMSEQUENCE.ToString() + "'," +
                                "ITEMALIASSEQUENCE='" + PITEMALIASSEQUENCE.ToString() + "'," +
                                "BRANDSEQUENCE='" + PBRANDSEQUENCE.ToString() + "'," +
                                "BRANDALIASSEQUENCE='" + PBRANDALIASSEQUENCE.ToString() + "'," +
                                "IsActive='" + IsActive + "',RateApplicability='" + rateApplicable + "',ErpCode='" + ErpCode + "',Volume='" + Volume + "',SchemeBPC='" + schemebpc + "'" +
                                ", TSMRelevance='" + IsRelevance + "'" +
                                ", ReportingQuantity=1" +
                                ", StockNorm=" + strStockNorm + ", MRP=" + strMRP + ", PTS=" + strPriceToStk +
                                ", PTR=" + strPriceToRetlr + ", Rate=" + strRate + ", WeightInGrams=" + strWeight + ", ReorderLevel=" + strReorderLvl +
                                ",ITEMSUBGROUPID='" + ItemSubGroup.Trim() + "',ITEMSUBGROUP='" + PitemSubgroup_Name.ToString() + "',ITEMSUBGROUPALIAS='" + PitemSubgroup_AliasName.ToString() + "',IsDashboard='" + IsDashboard + "',ReportingUOMID = " + ReportingUOMID + ",ReportingUOM = '" + ReportingUOM + "'" +
                                ",NetRate='" + strNetRate + "',LASTEDITDATE=getdate() WHERE ITEMID = '" + mId + "' ";
                    }
                    else
                    {

                        // Inserts into PITEM with the plain BPC value run, for an item that had no
                        // PITEM row.
                        strSql = "Insert Into PITEM Values('" + mId + "','" + Name.Trim() + "','" + Alias.Trim() + "'," +
                                "" + BPC +
                                "'" + IsActive + "','" + rateApplicable + "','" + ErpCode + "','" + Volume + "','" + schemebpc +
                                "','" + IsRelevance + "',1," + strStockNorm + "," +
                                "" + strMRP + "," + strPriceToStk + "," + strPriceToRetlr + "," + strRate + "," +
                                "" + strNetRate + "," + strWeight + "," + strReorderLvl + ",'" + IsDashboard + "'," + ReportingUOMID + ",'" + ReportingUOM + "','" + strHierarchyId + "'," + companyId + ",getdate(),'" + Brandid.Trim() + "','" + PBrandName.ToString() + "','" + PBrandAlias.ToString() + "','" + PDIVID.ToString() + "','" + PDIVNAME.ToString() + "','" + PDIVALIASNAME.ToString() + "'," +
                                "'" + FlavourId.Trim() + "','" + Pflavour.ToString() + "','" + Pflavour_AliasName.ToString() + "'," +
                                "'" + ItemClass.Trim() + "','" + Pitem_class_Name.ToString() + "','" + Pitem_class_AliasName.ToString() + "'," +
                                "'" + ItemGroup.Trim() + "','" + Pitem_group_Name.ToString() + "','" + Pitem_group_AliasName.ToString() + "'," +
                                "'" + ItemSize.Trim() + "','" + Pitem_size_Name.ToString() + "','" + Pitem_size_AliasName.ToString() + "'," +
                                "'" + ItemSubGroup.Trim() + "','" + PitemSubgroup_Name.ToString() + "','" + PitemSubgroup_AliasName.ToString() + "'," +
                                "'" + ItemType.Trim() + "','" + Pitem_type_Name.ToString() + "','" + Pitem_type_AliasName.ToString() + "'," +
                                "" + PSIZESEQUENCE.ToString() + "," +
                                "'" + PSIZESEQUENCENAME.ToString() + "'," +
                                "'" + PSIZEALIASSEQUENCE.ToString() + "'," +
                                "'" + PITEMSEQUENCE.ToString() + "'," +
                                "'" + PITEMALIASSEQUENCE.ToString() + "'," +
                                "'" + PBRANDSEQUENCE.ToString() + "'," +
                                "'" + PBRANDALIASSEQUENCE.ToString() + "'" +
                                strHierAdditionalCols +
                            ")";
                        dmlCmd.CommandText = strSql;
                        dmlCmd.Transaction = dmlTran;
                        dmlCmd.ExecuteNonQuery();
                        // Removes the item from PItemCompetition once it lives in PITEM, so the
                        // item appears in only one of the two tables after this step.
                        strSql = "DELETE FROM PItemCompetition WHERE ItemId='" + mId + "'";
                    }
                }
                // Runs whichever statement the branch left in strSql: the UPDATE when the row
                // already existed, or the DELETE from the other table after an insert.
                dmlCmd.CommandText = strSql;
                dmlCmd.ExecuteNonQuery();

                // Runs prPostTransactions for the item inside the same transaction. A
                // CommandTimeout of 0 means no time limit, and that setting stays on dmlCmd for
                // the statement that follows.
                strSql = "exec prPostTransactions '" + mId + "'";
                dmlCmd.CommandText = strSql;
                dmlCmd.Transaction = dmlTran;
                dmlCmd.CommandTimeout = 0;
                dmlCmd.ExecuteNonQuery();

                // Rewrites the PITEM row again, this time with ReportingQuantity from the argument
                // instead of 1, and with NetRate unquoted. It runs for competitor items too. If
                // PITEM has no row for mId it matches nothing, which is not an error.
                strSql = "UPDATE PITEM Set Item='" + Name.Trim() + "',ItemAlias='" + Alias.Trim() + "'," +
                "" + ParentItemBPCName +
                "BRANDID='" + Brandid.Trim() + "',BRAND='" + PBrandName.ToString() + "',BRANDALIAS='" + PBrandAlias.ToString() + "',DIVISIONID='" + PDIVID.ToString() + "',DIVISION='" + PDIVNAME.ToString() + "',DIVISIONALIAS='" + PDIVALIASNAME.ToString() + "'," +
                "FLAVOURID='" + FlavourId.Trim() + "',FLAVOUR='" + Pflavour.ToString() + "',FLAVOURALIAS='" + Pflavour_AliasName.ToString() + "'," +
                "ITEMCLASSID='" + ItemClass.Trim() + "',ITEMCLASS='" + Pitem_class_Name.ToString() + "',ITEMCLASSALIAS='" + Pitem_class_AliasName.ToString() + "'," +
                "ITEMGROUPID='" + ItemGroup.Trim() + "',ITEMGROUP='" + Pitem_group_Name.ToString() + "',ITEMGROUPALIAS='" + Pitem_group_AliasName.ToString() + "'," +
                "ITEMSIZEID='" + ItemSize.Trim() + "',ITEMSIZE='" + Pitem_size_Name.ToString() + "',ITEMSIZEALIAS='" + Pitem_size_AliasName.ToString() + "'," +
                "ITEMTYPEID='" + ItemType.Trim() + "',ITEMTYPE='" + Pitem_type_Name.ToString() + "',ITEMTYPEALIAS='" + Pitem_type_AliasName.ToString() + "'," +
                "" + " SIZESEQUENCE =" + PSIZESEQUENCE.ToString() + ", ITEMSIZESEQUENCE='" + PSIZESEQUENCENAME.ToString() + "'" +
                ",ITEMSIZEALIASSEQUENCE='" + PSIZEALIASSEQUENCE.ToString() + "',ITEMSEQUENCE='" + PITEMSEQUENCE.ToString() + "'," +
                "ITEMALIASSEQUENCE='" + PITEMALIASSEQUENCE.ToString() + "'," +
                "BRANDSEQUENCE='" + PBRANDSEQUENCE.ToString() + "'," +
                "BRANDALIASSEQUENCE='" + PBRANDALIASSEQUENCE.ToString() + "'," +
                "IsActive='" + IsActive + "',RateApplicability='" + rateApplicable + "',ErpCode='" + ErpCode + "',Volume='" + Volume + "',SchemeBPC='" + schemebpc + "'" +
                ", TSMRelevance='" + IsRelevance + "'" +
                ",ReportingQuantity=" + ReportingQuantity +
                ", StockNorm=" + strStockNorm + ", MRP=" + strMRP + ", PTS=" + strPriceToStk +
                ", PTR=" + strPriceToRetlr + ", Rate=" + strRate + ", WeightInGrams=" + strWeight + ", ReorderLevel=" + strReorderLvl +
                ",ITEMSUBGROUPID='" + ItemSubGroup.Trim() + "',ITEMSUBGROUP='" + PitemSubgroup_Name.ToString() + "',ITEMSUBGROUPALIAS='" + PitemSubgroup_AliasName.ToString() + "',IsDashboard='" + IsDashboard + "',ReportingUOMID = " + ReportingUOMID + ",ReportingUOM = '" + ReportingUOM + "'" +
                ",NetRate=" + strNetRate + ",LASTEDITDATE=getdate()  WHERE ITEMID = '" + mId + "' ";

                dmlCmd.CommandText = strSql;
                dmlCmd.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PITEM Update";
            }
        }
        catch (OdbcException odbcex)
        {
            // Logs the ODBC message and rethrows as a general Exception with a fixed message,
            // keeping the original as InnerException. Callers therefore cannot catch OdbcException
            // directly.
            exp.WriteToLog("ItemClass Class, Update Function", odbcex.Message);
            throw new Exception("Error while creating Unknown Item for Distributor.", odbcex);
        }
        catch (Exception ex)
        {
            // Any other failure, such as a bad lstBPC entry or a null trimmed argument inside the
            // try, is logged and wrapped the same way.
            exp.WriteToLog("ItemClass Class, Update Function", ex.Message);
            throw new Exception("Error while creating Unknown Item for Distributor.", ex);
        }
        finally
        {
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }
        }
    }

    /// <summary>
    /// Full item save on its own connection and transaction. It commits only when every step
    /// succeeds. Compared with UpdateNewProduct, the new-item path also records MDMID when one is
    /// given. The existing-item path parameterises the ItemMaster update, rescales stored
    /// quantities after a bottles-per-case or volume change, and takes the hierarchy from
    /// strHierarchyId. On the existing-item path, session keys OldBPC and OldVolume must be set
    /// beforehand.
    /// </summary>
    public void Update(string ConnectionString, string mId, string Name, string Volume, string BPCase, string Alias, string Barcode, string Brandid, string FlavourId, string ItemSize, 
        string ItemType, string ItemClass, string ItemGroup, string ItemSubGroup, char Flag, string schemebpc, string rateApplicable, bool IsActive, string ErpCode, bool IsRelevance, 
        bool IsDiffImport, String strReportingQuantity, string strStockNorm, string strMRP, string strPriceToStk, string strPriceToRetlr, String strRate, string strWeight, 
        string strReorderLvl, Boolean IsDashboard, string ReportingUOMID, string ReportingUOM, List<string> lstBPC, String strNetRate, string strHierarchyId, 
        string companyId, string MDMID)
    {
        // Set before the try, so without a current HTTP request that has session state the method
        // fails before any connection opens.
        HttpContext.Current.Session["ErrorLocation"] = "ItemClass Class, Update Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection objConn = new OdbcConnection();
        OdbcCommand dmlCmd = new OdbcCommand();
        OdbcDataReader dmlReader;
        // Starts null so the catch can tell whether a transaction was begun before the failure.
        OdbcTransaction dmlTran = null;

        String strSql;
        string PBrandName = "";
        string PBrandAlias = "";
        string Pflavour = "";
        string Pflavour_AliasName = "";
        string Pitem_size_Name = "";
        string Pitem_size_AliasName = "";
        string Pitem_type_Name = "";
        string Pitem_type_AliasName = "";
        string Pitem_class_Name = "";
        string Pitem_class_AliasName = "";
        string Pitem_group_Name = "";
        string Pitem_group_AliasName = "";
        string PITEMSEQUENCE = "";
        string PSIZEALIASSEQUENCE = "";
        string PITEMALIASSEQUENCE = "";
        string PSIZESEQUENCENAME = "";
        string PDIVID = "";
        string PDIVNAME = "";
        string PDIVALIASNAME = "";
        string PSIZESEQUENCE = "0";
        string PBRANDSEQUENCE = "";
        string PBRANDALIASSEQUENCE = "";
        string PitemSubgroup_Name = "";
        string PitemSubgroup_AliasName = "";
        String ParentItemBPCName = "";
        string BPC = string.Empty;

        int maxDisplayOrder = 0;
        int IsUpcFromTextFile = 0;
        int IsUnitFromVolume = 0;

        try
        {
            // Everything below runs on this single connection and transaction, so a failure at any
            // later step can be rolled back as one unit.
            objConn.ConnectionString = ConnectionString;
            objConn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            dmlTran = objConn.BeginTransaction();
            dmlCmd.Connection = objConn;
            dmlCmd.Transaction = dmlTran;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            // Same width calculation as in UpdateNewProduct. For example, a largest id of 987
            // gives a padding width of 3.
            object objMaxDisplayOrder = new OdbcCommand("select len(max(cast(id as int))) from itemmaster", objConn) { Transaction = dmlTran }.ExecuteScalar();
            if (objMaxDisplayOrder != null && objMaxDisplayOrder != DBNull.Value)
            {
                maxDisplayOrder = Convert.ToInt32(objMaxDisplayOrder.ToString());
            }

            // Flag '0' inserts a new ItemMaster row. Any other value updates the existing row and
            // may trigger the quantity rescaling block.
            if (Flag == '0')
            {
                OdbcCommand objCmd = new OdbcCommand("SELECT MAX(DISPLAYORDER) FROM ITEMMASTER", objConn);
                objCmd.Transaction = dmlTran;
                // Next display order is the maximum plus one, or 1 for an empty table. For
                // example, a maximum of 9 gives 10.
                int n = 1;
                OdbcDataReader odrMaxOrder = objCmd.ExecuteReader();
                if (odrMaxOrder.Read())
                {
                    if (odrMaxOrder[0] != DBNull.Value)
                    {
                        n = Convert.ToInt32(odrMaxOrder[0].ToString());
                        n++;
                    }
                    else
                    {
                        n = 1;
                    }
                }
                objCmd.Dispose();
                odrMaxOrder.Dispose();

                HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemMaster";
                // Fully concatenated positional insert. Unlike UpdateNewProduct, it writes
                // strHierarchyId and companyId as quoted values and applies no BlankERPCode
                // setting. The value order must match the ItemMaster columns.
                strSql = "Insert Into ItemMaster Values('" + mId + "','" + Name.Trim() + "','" + Volume.Trim() + "','" + BPCase.Trim() + "','" + Alias.Trim() + "','" + Barcode + "','" + n + "','" + schemebpc.Trim() + 
                    "','" + rateApplicable + "','" + IsActive + "','" + ErpCode + "','" 
                    + IsRelevance +  "'," + strReportingQuantity + "," + strStockNorm + 
                    "," + strMRP + "," + strPriceToStk +  "," + strPriceToRetlr + "," + strRate +
                    "," + strWeight + "," +  strReorderLvl + ",'" + IsDashboard + "'," +
                    ReportingUOMID + "," + strNetRate + ",'" + strHierarchyId + "','" + companyId + "',getdate())";

                dmlCmd.CommandText = strSql;
                dmlCmd.Transaction = dmlTran;
                dmlCmd.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemMaster";

                // The MDM link row is written only for new items with a non-empty MDMID. Existing
                // items never get one here.
                if (!string.IsNullOrEmpty(MDMID))
                {
                    // Both values are placed inside quotes by string.Format, and the column names
                    // are given, so only ItemID and MDMID are set.
                    strSql = string.Format("INSERT INTO DBO.SelsalixItemMDMIntegration(ItemID,MDMID) " + "Values('{0}','{1}')", mId, MDMID);
                    dmlCmd.CommandText = strSql;
                    dmlCmd.ExecuteNonQuery();
                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For SelsalixCustomerMDMIntegration UPDATE";
                }
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before UPDATE Into ItemMaster";
                // ODBC binds the ? markers by position. The booleans, the numeric text and
                // ReportingUOMID are concatenated in directly.
                strSql = "UPDATE ItemMaster Set Name=?,Volume= ?,BottlePerCase=?,Alias=?,ExportCode=?" +
                    ",SchemeBPC=?,RateApplicability=?,IsActive='" + IsActive + "' ,ErpCode=?, TSMRelevance='" + IsRelevance +
                    "', ReportingQuantity=" + strReportingQuantity + ", StockNorm=" + strStockNorm + ", MRP=" + strMRP + ", PTS=" + strPriceToStk + ", PTR=" + strPriceToRetlr +
                    ", Rate=" + strRate + ",WeightInGrams=" + strWeight + ", ReorderLevel=" + strReorderLvl + ",IsDashboard='" + IsDashboard + "',ReportingUOMID = " + ReportingUOMID +
                    ",NetRate = " + strNetRate + ",CompanyID=?, LASTEDITDATE=getdate() where id=?";
                dmlCmd.CommandText = strSql;
                dmlCmd.Transaction = dmlTran;
                // This order has to match the ? markers: Name, Volume, BottlePerCase, Alias,
                // ExportCode, SchemeBPC, RateApplicability, ErpCode, CompanyID, and last the id in
                // the WHERE clause.
                dmlCmd.Parameters.AddWithValue("@Name", Name.Trim());
                dmlCmd.Parameters.AddWithValue("@Volume", Volume.Trim());
                dmlCmd.Parameters.AddWithValue("@BPCase", BPCase.Trim());
                dmlCmd.Parameters.AddWithValue("@Alias", Alias.Trim());
                dmlCmd.Parameters.AddWithValue("@Barcode", Barcode.Trim());
                dmlCmd.Parameters.AddWithValue("@SchemeBPC", schemebpc.Trim());
                dmlCmd.Parameters.AddWithValue("@RateApplicable", rateApplicable ?? "");
                dmlCmd.Parameters.AddWithValue("@ErpCode", ErpCode ?? "");
                dmlCmd.Parameters.AddWithValue("@CompanyId", companyId ?? "");
                dmlCmd.Parameters.AddWithValue("@Id", mId);
                dmlCmd.ExecuteNonQuery();
                // Clears the bound values so the next statements on the reused command are sent
                // without them.
                dmlCmd.Parameters.Clear();
                HttpContext.Current.Session["ErrorPosition"] = "After UPDATE Into ItemMaster";

                #region Volume-Block
                // Requires OldBPC and OldVolume in the session, holding the values before the
                // edit. A missing key throws a NullReferenceException, which this method does not
                // catch, so the exception propagates and no commit happens.
                string sOldBPC = System.Web.HttpContext.Current.Session["OldBPC"].ToString();
                string sOldVolume = System.Web.HttpContext.Current.Session["OldVolume"].ToString();
                string strItemVolumeBlock = "";
                // Counts distributors whose quantities are entered as units. Any non-zero count
                // enables the bottles-per-case rescaling below.
                object objTextVal = new OdbcCommand("select count(*) from DistributorMaster where UPCFROMTEXTFILE='true'", objConn) { Transaction = dmlTran }.ExecuteScalar();
                if (objTextVal != null && objTextVal != DBNull.Value)
                {
                    IsUpcFromTextFile = Convert.ToInt32(objTextVal.ToString());
                }

                // Counts distributors whose quantities depend on volume. This count is used only
                // when the bottles-per-case branch does not run.
                object objVolume = new OdbcCommand("select count(*) from DistributorMaster where UNITFROMVOLUME='true'", objConn) { Transaction = dmlTran }.ExecuteScalar();
                if (objVolume != null && objVolume != DBNull.Value)
                {
                    IsUnitFromVolume = Convert.ToInt32(objVolume.ToString());
                }

                // Rescales only when bottles-per-case changed. The comparison is on the raw
                // strings, so "12" and "12.0" count as different. The else-if means that when both
                // BPC and volume change, only the BPC rescaling runs.
                if (IsUpcFromTextFile > 0 && sOldBPC != BPCase)
                {
                    // Converts stored quantities as quantity divided by the old BPC times the new
                    // BPC. For example, 36 with BPC going from 12 to 24 becomes (36/12)*24 = 72.
                    // Free quantity is converted the same way.
                    strItemVolumeBlock = "UPDATE SALES SET SALEQUANTITY = (SALEQUANTITY/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM SALES, PDistributor  ";
                    // The join to PDistributor limits the change to this item's rows at
                    // distributors flagged UPCFROMTEXTFILE. Rows at other distributors keep their
                    // numbers.
                    strItemVolumeBlock += "WHERE Sales.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    // A timeout of 0 lets these bulk updates run without a time limit. The setting
                    // remains on dmlCmd for all later statements.
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    // Repeats the same conversion for purchases, where the quantity column is
                    // PurchaseQuantity rather than SaleQuantity.
                    strItemVolumeBlock = "UPDATE PURCHASES SET PurchaseQuantity = (PurchaseQuantity/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM PURCHASES, PDistributor ";
                    strItemVolumeBlock += "WHERE PURCHASES.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM OTHERTRANSACTION, PDistributor ";
                    strItemVolumeBlock += "WHERE OTHERTRANSACTION.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    // The competition tables receive the identical BPC conversion, so competitor
                    // figures stay in the same units as the item's own sales.
                    strItemVolumeBlock = "UPDATE COMPETITIONSALES SET SALEQUANTITY = (SALEQUANTITY/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM COMPETITIONSALES, PDistributor  ";
                    strItemVolumeBlock += "WHERE COMPETITIONSALES.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONPURCHASES SET PurchaseQuantity = (PurchaseQuantity/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM COMPETITIONPURCHASES, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONPURCHASES.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONOTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM COMPETITIONOTHERTRANSACTION, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONOTHERTRANSACTION.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    // The exception tables are rescaled too, so rows held there keep the same
                    // units as the main tables when they are reconciled.
                    strItemVolumeBlock = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM SALES_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE SALES_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = (PurchaseQuantity/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM PURCHASES_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE PURCHASES_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM OTHERTRANSACTION_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE OTHERTRANSACTION_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONSALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM COMPETITIONSALES_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONSALES_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONPURCHASES_EXCEPTION SET PurchaseQuantity = (PurchaseQuantity/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM COMPETITIONPURCHASES_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONPURCHASES_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY/" + sOldBPC + ")*" + BPCase + ", FREEQUANTITY = (FREEQUANTITY/" + sOldBPC + ")*" + BPCase;
                    strItemVolumeBlock += " FROM COMPETITIONOTHERTRANSACTION_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONOTHERTRANSACTION_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UPCFROMTEXTFILE = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();
                }
                else if (IsUnitFromVolume > 0 && sOldVolume != Volume)
                {
                    // Converts as quantity times the old volume divided by the new volume. For
                    // example, 10 with volume going from 500 to 1000 becomes (10*500)/1000 = 5.
                    // The target volume must not be zero.
                    strItemVolumeBlock = "UPDATE SALES SET SALEQUANTITY = (SALEQUANTITY*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM SALES, PDistributor ";
                    // Limited to this item at distributors flagged UNITFROMVOLUME, mirroring the
                    // BPC block's filter.
                    strItemVolumeBlock += "WHERE SALES.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE PURCHASES SET PurchaseQuantity = (PurchaseQuantity*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM PURCHASES,PDistributor ";
                    strItemVolumeBlock += "WHERE PURCHASES.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE OTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM OTHERTRANSACTION, PDistributor ";
                    strItemVolumeBlock += "WHERE OTHERTRANSACTION.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONSALES SET SALEQUANTITY = (SALEQUANTITY*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM COMPETITIONSALES, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONSALES.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONPURCHASES SET PurchaseQuantity = (PurchaseQuantity*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM COMPETITIONPURCHASES,PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONPURCHASES.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONOTHERTRANSACTION SET SALEQUANTITY = (SALEQUANTITY*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM COMPETITIONOTHERTRANSACTION, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONOTHERTRANSACTION.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    // The exception tables get the same volume conversion as the main tables, for
                    // the same reason as in the BPC block.
                    strItemVolumeBlock = "UPDATE SALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM SALES_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE SALES_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE PURCHASES_EXCEPTION SET PurchaseQuantity = (PurchaseQuantity*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM PURCHASES_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE PURCHASES_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE OTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM OTHERTRANSACTION_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE OTHERTRANSACTION_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONSALES_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM COMPETITIONSALES_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONSALES_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONPURCHASES_EXCEPTION SET PurchaseQuantity = (PurchaseQuantity*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM COMPETITIONPURCHASES_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONPURCHASES_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();

                    strItemVolumeBlock = "UPDATE COMPETITIONOTHERTRANSACTION_EXCEPTION SET SALEQUANTITY = (SALEQUANTITY*" + sOldVolume + ")/" + Volume + ", FREEQUANTITY = (FREEQUANTITY*" + sOldVolume + ")/" + Volume;
                    strItemVolumeBlock += " FROM COMPETITIONOTHERTRANSACTION_EXCEPTION, PDistributor ";
                    strItemVolumeBlock += "WHERE COMPETITIONOTHERTRANSACTION_EXCEPTION.DistributorId=PDistributor.Distributorid AND PDistributor.UNITFROMVOLUME = 'true' and ItemId='" + mId + "' ";
                    dmlCmd.CommandText = strItemVolumeBlock;
                    dmlCmd.Transaction = dmlTran;
                    dmlCmd.CommandTimeout = 0;
                    dmlCmd.ExecuteNonQuery();
                }
                #endregion
            }

            //deleting the item bpc
            HttpContext.Current.Session["ErrorPosition"] = "Before DELETE From ITEMBPC";
            // ITEMBPC rows are fully replaced by the contents of lstBPC, exactly as in
            // UpdateNewProduct.
            strSql = "DELETE FROM ITEMBPC WHERE ItemId='" + mId + "'";

            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After DELETE From ITEMBPC";
            //Inserting the item bpc
            for (int i = 0; i < lstBPC.Count; i++)
            {
                string[] bpcParts = lstBPC[i].Split(',');

                HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ITEMBPC At Level " + (i + 1);

                strSql = "Insert Into ITEMBPC Values('" + mId + "'," + bpcParts[0].ToString() + ",'" + bpcParts[1].ToString() + "')";
                dmlCmd.CommandText = strSql;
                dmlCmd.Transaction = dmlTran;
                dmlCmd.ExecuteNonQuery();
                // Builds the values the same way as UpdateNewProduct. A new item gets a quoted
                // value run. An existing item gets both the plain run in BPC and the BPC, BPC1,
                // ... SET assignments.
                if (Flag == '0')
                {
                    ParentItemBPCName = ParentItemBPCName + "'" + bpcParts[1].ToString() + "',";
                }
                else
                {
                    BPC = BPC + "'" + bpcParts[1].ToString() + "',";
                    if (i == 0)
                    {
                        ParentItemBPCName = ParentItemBPCName + "BPC = '" + bpcParts[1].ToString() + "',";
                    }
                    else
                    {
                        ParentItemBPCName = ParentItemBPCName + "BPC" + i + " = '" + bpcParts[1].ToString() + "',";
                    }
                }
                HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ITEMBPC At Level " + (i + 1);
            }
            HttpContext.Current.Session["ErrorPosition"] = "Before DELETE From ItemDetails";
            // ItemDetails is cleared and rebuilt from the six classification arguments. The
            // size-sequence joins further down depend on the ITEMSIZE row written here.
            strSql = "DELETE FROM ItemDetails WHERE ItemId='" + mId + "'";
            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After DELETE From ItemDetails";

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails BRAND";
            strSql = "Insert Into ItemDetails Values('" + mId + "','BRAND','" + Brandid.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails BRAND";

            // Name and alias lookups follow the same pattern for each classification. The last
            // matching row wins, and no match leaves the field empty.
            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + Brandid.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PBrandName = dmlReader["Name"].ToString();
                PBrandAlias = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails FLAVOUR";
            strSql = "Insert Into ItemDetails Values('" + mId + "','FLAVOUR','" + FlavourId.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails FLAVOUR";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + FlavourId.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pflavour = dmlReader["Name"].ToString();
                Pflavour_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails ITEMSIZE";
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMSIZE','" + ItemSize.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails ITEMSIZE";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemSize.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pitem_size_Name = dmlReader["Name"].ToString();
                Pitem_size_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails FLAVOUR ITEMTYPE";
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMTYPE','" + ItemType.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails FLAVOUR ITEMTYPE";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemType.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pitem_type_Name = dmlReader["Name"].ToString();
                Pitem_type_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails FLAVOUR ITEMCLASS";
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMCLASS','" + ItemClass.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails FLAVOUR ITEMCLASS";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemClass.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pitem_class_Name = dmlReader["Name"].ToString();
                Pitem_class_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails FLAVOUR ITEMGROUP";
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMGROUP','" + ItemGroup.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails FLAVOUR ITEMGROUP";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemGroup.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                Pitem_group_Name = dmlReader["Name"].ToString();
                Pitem_group_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();


            HttpContext.Current.Session["ErrorPosition"] = "Before Insert Into ItemDetails ITEMSUBGROUP";
            strSql = "Insert Into ItemDetails Values('" + mId + "','ITEMSUBGROUP','" + ItemSubGroup.Trim() + "')";
            dmlCmd.CommandText = strSql;
            dmlCmd.Transaction = dmlTran;
            dmlCmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert Into ItemDetails ITEMSUBGROUP";

            dmlCmd.CommandText = "SELECT Name, Alias FROM SUBGROUPMASTER WHERE ID='" + ItemSubGroup.Trim() + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PitemSubgroup_Name = dmlReader["Name"].ToString();
                PitemSubgroup_AliasName = dmlReader["Alias"].ToString();
            }
            dmlReader.Close();

            // DIVISIONID

            dmlCmd.CommandText = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID IN ( SELECT DIVISIONID FROM BRANCHDIVISIONITEM WHERE ITEMID = '" + mId + "' ) ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PDIVID = dmlReader["ID"].ToString();
                PDIVNAME = dmlReader["NAME"].ToString();
                PDIVALIASNAME = dmlReader["ALIAS"].ToString();
            }
            dmlReader.Close();

            // The result is found only if ItemSize is an ITEMSIZE subgroup now linked to this item
            // in ITEMDETAILS. Otherwise the numeric default "0" stays in place.
            dmlCmd.CommandText = "SELECT SIZESEQUENCE.SEQUENCE FROM SIZESEQUENCE " +
                   ", ITEMDETAILS," +
                   "SUBGROUPMASTER " +
                   "WHERE SIZESEQUENCE.SUBGROUPID= '" + ItemSize.Trim() + "' " +
                   "AND ITEMDETAILS.ITEMID= '" + mId + "' " +
                   "AND SIZESEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID " +
                   "AND ITEMDETAILS.SUBGROUPID= SUBGROUPMASTER.ID " +
                   "AND SUBGROUPMASTER.GROUPID = 'ITEMSIZE'";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PSIZESEQUENCE = dmlReader["SEQUENCE"].ToString();
            }
            dmlReader.Close();

            // Same padded key as in UpdateNewProduct: for example, sequence 3 at width 4 gives
            // {0003} followed by the size name.
            dmlCmd.CommandText = "SELECT '{'" +
                " + RIGHT(REPLICATE('00000'+ CAST(SIZESEQUENCE.SEQUENCE AS VARCHAR),3)," +
                maxDisplayOrder + ")"  + " + '}' + SUBGROUPMASTER.NAME AS ITEMSIZESEQUENCE" +
                                " FROM SIZESEQUENCE " +
                               ", ITEMDETAILS," +
                               "SUBGROUPMASTER " +
                               "WHERE SIZESEQUENCE.SUBGROUPID= '" + ItemSize.Trim() + "' " +
                               "AND ITEMDETAILS.ITEMID= '" + mId + "' " +
                               "AND SIZESEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID " +
                               "AND ITEMDETAILS.SUBGROUPID= SUBGROUPMASTER.ID " +
                               "AND SUBGROUPMASTER.GROUPID = 'ITEMSIZE'";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PSIZESEQUENCENAME = dmlReader["ITEMSIZESEQUENCE"].ToString();
            }
            dmlReader.Close();

            dmlCmd.CommandText = "SELECT '{' + " +
                           " RIGHT(REPLICATE('00000'+ CAST(SIZESEQUENCE.SEQUENCE AS VARCHAR),3)," +
                           maxDisplayOrder + ") + '}' + SUBGROUPMASTER.ALIAS AS ITEMSIZEALIASSEQUENCE" +
                           " FROM SIZESEQUENCE " +
                          ", ITEMDETAILS," +
                          "SUBGROUPMASTER " +
                          "WHERE SIZESEQUENCE.SUBGROUPID= '" + ItemSize.Trim() + "' " +
                          "AND ITEMDETAILS.ITEMID= '" + mId + "' " +
                          "AND SIZESEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID " +
                          "AND ITEMDETAILS.SUBGROUPID= SUBGROUPMASTER.ID " +
                          "AND SUBGROUPMASTER.GROUPID = 'ITEMSIZE'";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PSIZEALIASSEQUENCE = dmlReader["ITEMSIZEALIASSEQUENCE"].ToString();
            }
            dmlReader.Close();

            // Unlike UpdateNewProduct, only ITEMMASTER is read here. The key is therefore found
            // whenever the item's ItemMaster row exists, whatever PITEM holds.
            dmlCmd.CommandText = "SELECT DISTINCT '{' + " +
            " RIGHT(REPLICATE('00000'+ CAST(ITEMMASTER.DISPLAYORDER AS VARCHAR),3)," +
                maxDisplayOrder + ") + '}' + ITEMMASTER.NAME AS ITEMSEQUENCE" +
                                " FROM ITEMMASTER WHERE ITEMMASTER.ID= '" + mId + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PITEMSEQUENCE = dmlReader["ITEMSEQUENCE"].ToString();
            }
            dmlReader.Close();

            dmlCmd.CommandText = "SELECT DISTINCT '{' + " +
            " RIGHT(REPLICATE('00000'+ CAST(ITEMMASTER.DISPLAYORDER AS VARCHAR),3)," +
                maxDisplayOrder + ")+ '}' + ITEMMASTER.ALIAS AS ITEMALIASSEQUENCE" +
                                " FROM ITEMMASTER WHERE ITEMMASTER.ID= '" + mId + "' ";
            dmlReader = dmlCmd.ExecuteReader();
            while (dmlReader.Read())
            {
                PITEMALIASSEQUENCE = dmlReader["ITEMALIASSEQUENCE"].ToString();
            }
            dmlReader.Close();

            // Reuses any stored brand key for the brand first, and derives one from this item only
            // when none exists. Items of a brand therefore share the first key written.
            dmlCmd.CommandText = "SELECT TOP 1 BRANDSEQUENCE FROM PITEM WHERE BRANDID = '" + Brandid.Trim() + "'";
            object objBrandSeq = dmlCmd.ExecuteScalar();
            if (objBrandSeq != null && objBrandSeq != DBNull.Value)
            {
                PBRANDSEQUENCE = objBrandSeq.ToString();
            }
            else
            {
                dmlCmd.CommandText = "SELECT TOP 1 '{' + " +
                    " RIGHT(REPLICATE('00000'+ CAST(ITEMMASTER.DISPLAYORDER AS VARCHAR),3)," +
                    maxDisplayOrder + ") + '}' + SUBGROUPMASTER.NAME AS BRANDSEQUENCE" +
                                     " FROM ITEMMASTER" +
                                     ", SUBGROUPMASTER" +
                                     " WHERE ITEMMASTER.ID= '" + mId + "' " +
                                     " AND SUBGROUPMASTER.ID='" + Brandid.Trim() + "' ";

                object objBrandSeq1 = dmlCmd.ExecuteScalar();
                if (objBrandSeq1 != null && objBrandSeq1 != DBNull.Value)
                {
                    PBRANDSEQUENCE = objBrandSeq1.ToString();
                }
            }

            dmlCmd.CommandText = "SELECT TOP 1 BRANDALIASSEQUENCE FROM PITEM WHERE BRANDID = '" + Brandid.Trim() + "'";
            object objBrandAliasSeq = dmlCmd.ExecuteScalar();
            if (objBrandAliasSeq != null && objBrandAliasSeq != DBNull.Value)
            {
                PBRANDALIASSEQUENCE = objBrandAliasSeq.ToString();
            }
            else
            {
                dmlCmd.CommandText = "SELECT TOP 1 '{' + " +
                    " RIGHT(REPLICATE('00000'+ CAST(ITEMMASTER.DISPLAYORDER AS VARCHAR),3)," +
                    maxDisplayOrder + ")+ '}' + SUBGROUPMASTER.ALIAS AS BRANDALIASSEQUENCE" +
                                     " FROM ITEMMASTER" +
                                     ", SUBGROUPMASTER" +
                                     " WHERE ITEMMASTER.ID= '" + mId + "' " +
                                     " AND SUBGROUPMASTER.ID='" + Brandid.Trim() + "' ";
                object objBrandAliasSeq1 = dmlCmd.ExecuteScalar();
                if (objBrandAliasSeq1 != null && objBrandAliasSeq1 != DBNull.Value)
                {
                    PBRANDALIASSEQUENCE = objBrandAliasSeq1.ToString();
                }
            }


            Boolean IsCompetitor = false;

            // companyId goes in unquoted, so it must be numeric text. A missing row leaves the
            // item treated as a non-competitor.
            object objIsCompetitor = new OdbcCommand("select IsCompetitor from CompanyMaster where ID = " + companyId, objConn) { Transaction = dmlTran }.ExecuteScalar();
            if (objIsCompetitor != null && objIsCompetitor != DBNull.Value)
            {
                IsCompetitor = Convert.ToBoolean(objIsCompetitor.ToString());
            }

            #region Hierarchy
            string strHierAdditionalCols = "";
            // Here the hierarchy comes from the strHierarchyId argument rather than the default
            // node. Any non-null value, even an empty one, runs the lookup, and a lookup with no
            // rows appends nothing.
            if (strHierarchyId != null)
            {
                dmlCmd.CommandText = "select usercode,username,shortname from fnGetProductParent('" + strHierarchyId + "') where usercode not in ('000000000000000') ";

                dmlReader = dmlCmd.ExecuteReader();
                while (dmlReader.Read())
                {
                    // Appends a quoted triple per ancestor. The trailing comma is swapped for a
                    // leading one below, for example giving ,'u1','n1','s1'.
                    strHierAdditionalCols = strHierAdditionalCols + "'" + dmlReader["usercode"].ToString() + "','" + dmlReader["username"].ToString() + "','" + dmlReader["shortname"].ToString() + "',";
                }
                dmlReader.Close();
                if (strHierAdditionalCols.Length > 1)
                {
                    strHierAdditionalCols = "," + strHierAdditionalCols.Substring(0, strHierAdditionalCols.Length - 1);
                }
            }

            #endregion

            // New item: inserts the flattened row into the table chosen by the competitor flag.
            // Unlike UpdateNewProduct, ReportingQuantity comes from strReportingQuantity.
            if (Flag == '0')
            {
                if (IsCompetitor == true)
                {
                    // Positional VALUES list, so the number of lstBPC entries and of hierarchy
                    // ancestors must match the table's columns.
                    strSql = "Insert Into PItemCompetition Values('" + mId + "','" + Name.Trim() + "','" + Alias.Trim() + "'," +
                              "" + ParentItemBPCName +
                              "'" + IsActive + "','" + rateApplicable + "','" + ErpCode + "','" + Volume + "','" + schemebpc +
                              "','" + IsRelevance + "'," + strReportingQuantity + "," + strStockNorm + "," +
                              "" + strMRP + "," + strPriceToStk + "," + strPriceToRetlr + "," + strRate + "," +
                              "" + strNetRate + "," + strWeight + "," + strReorderLvl + ",'" + IsDashboard + "'," + ReportingUOMID + ",'" + ReportingUOM + "','" +
                              strHierarchyId + "'," + companyId + ",getdate(),'" + Brandid.Trim() + "','" + PBrandName.ToString() + "','" + PBrandAlias.ToString() + "','" + PDIVID.ToString() + "','" + PDIVNAME.ToString() + "','" + PDIVALIASNAME.ToString() + "'," +
                              "'" + FlavourId.Trim() + "','" + Pflavour.ToString() + "','" + Pflavour_AliasName.ToString() + "'," +
                              "'" + ItemClass.Trim() + "','" + Pitem_class_Name.ToString() + "','" + Pitem_class_AliasName.ToString() + "'," +
                              "'" + ItemGroup.Trim() + "','" + Pitem_group_Name.ToString() + "','" + Pitem_group_AliasName.ToString() + "'," +
                              "'" + ItemSize.Trim() + "','" + Pitem_size_Name.ToString() + "','" + Pitem_size_AliasName.ToString() + "'," +
                              "'" + ItemSubGroup.Trim() + "','" + PitemSubgroup_Name.ToString() + "','" + PitemSubgroup_AliasName.ToString() + "'," +
                              "'" + ItemType.Trim() + "','" + Pitem_type_Name.ToString() + "','" + Pitem_type_AliasName.ToString() + "'," +
                              "" + PSIZESEQUENCE.ToString() + "," +
                              "'" + PSIZESEQUENCENAME.ToString() + "'," +
                              "'" + PSIZEALIASSEQUENCE.ToString() + "'," +
                              "'" + PITEMSEQUENCE.ToString() + "'," +
                              "'" + PITEMALIASSEQUENCE.ToString() + "'," +
                              "'" + PBRANDSEQUENCE.ToString() + "'," +
                              "'" + PBRANDALIASSEQUENCE.ToString() + "'" +
                               strHierAdditionalCols +
                           ")";
                }
                else
                {
                    strSql = "Insert Into PITEM Values('" + mId + "','" + Name.Trim() + "','" + Alias.Trim() + "'," +
                              "" + ParentItemBPCName +
                              "'" + IsActive + "','" + rateApplicable + "','" + ErpCode + "','" + Volume + "','" + schemebpc +
                              "','" + IsRelevance + "'," + strReportingQuantity + "," + strStockNorm + "," +
                              "" + strMRP + "," + strPriceToStk + "," + strPriceToRetlr + "," + strRate +
                              "," + strNetRate + "," + strWeight + "," + strReorderLvl + ",'" + IsDashboard + "'," + ReportingUOMID + ",'" + ReportingUOM + "','" +
                    strHierarchyId + "'," + companyId + ",getdate(),'" + Brandid.Trim() + "','" + PBrandName.ToString() + "','" + PBrandAlias.ToString() + "','" + PDIVID.ToString() + "','" + PDIVNAME.ToString() + "','" + PDIVALIASNAME.ToString() + "'," +
                              "'" + FlavourId.Trim() + "','" + Pflavour.ToString() + "','" + Pflavour_AliasName.ToString() + "'," +
                              "'" + ItemClass.Trim() + "','" + Pitem_class_Name.ToString() + "','" + Pitem_class_AliasName.ToString() + "'," +
                              "'" + ItemGroup.Trim() + "','" + Pitem_group_Name.ToString() + "','" + Pitem_group_AliasName.ToString() + "'," +
                              "'" + ItemSize.Trim() + "','" + Pitem_size_Name.ToString() + "','" + Pitem_size_AliasName.ToString() + "'," +
                              "'" + ItemSubGroup.Trim() + "','" + PitemSubgroup_Name.ToString() + "','" + PitemSubgroup_AliasName.ToString() + "'," +
                              "'" + ItemType.Trim() + "','" + Pitem_type_Name.ToString() + "','" + Pitem_type_AliasName.ToString() + "'," +
                              "" + PSIZESEQUENCE.ToString() + "," +
                              "'" + PSIZESEQUENCENAME.ToString() + "'," +
                              "'" + PSIZEALIASSEQUENCE.ToString() + "'," +
                              "'" + PITEMSEQUENCE.ToString() + "'," +
                              "'" + PITEMALIASSEQUENCE.ToString() + "'," +
                              "'" + PBRANDSEQUENCE.ToString() + "'," +
                              "'" + PBRANDALIASSEQUENCE.ToString() + "'" +
                               strHierAdditionalCols +
                           ")";
                }
                dmlCmd.CommandText = strSql;
                dmlCmd.Transaction = dmlTran;
                dmlCmd.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PITEM Insert";
            }
            else
            {
                //UPDATE
                String strItemId = string.Empty;
                // Existing item: updates the flattened row in place if it exists. Otherwise it
                // inserts the row into the correct table and prepares a delete from the other one,
                // as UpdateNewProduct does.
                if (IsCompetitor == true)
                {
                    dmlCmd.CommandText = "select ItemId from PItemCompetition where ItemId = '" + mId + "'";
                    object objItemId = dmlCmd.ExecuteScalar();
                    if (objItemId != null && objItemId != DBNull.Value)
                    {
                        strItemId = objItemId.ToString();
                    }

                    if (!string.IsNullOrEmpty(strItemId))
                    {
                        // Only prepared here. It runs at the shared execute after the branch and
                        // takes ReportingQuantity from the argument.
                        strSql = "UPDATE PItemCompetition Set Item='" + Name.Trim() + "',ItemAlias='" + Alias.Trim() + "'," +
                               "" + ParentItemBPCName +
                               "BRANDID='" + Brandid.Trim() + "',BRAND='" + PBrandName.ToString() + "',BRANDALIAS='" + PBrandAlias.ToString() + "',DIVISIONID='" + PDIVID.ToString() + "',DIVISION='" + PDIVNAME.ToString() + "',DIVISIONALIAS='" + PDIVALIASNAME.ToString() + "'," +
                               "FLAVOURID='" + FlavourId.Trim() + "',FLAVOUR='" + Pflavour.ToString() + "',FLAVOURALIAS='" + Pflavour_AliasName.ToString() + "'," +
                               "ITEMCLASSID='" + ItemClass.Trim() + "',ITEMCLASS='" + Pitem_class_Name.ToString() + "',ITEMCLASSALIAS='" + Pitem_class_AliasName.ToString() + "'," +
                               "ITEMGROUPID='" + ItemGroup.Trim() + "',ITEMGROUP='" + Pitem_group_Name.ToString() + "',ITEMGROUPALIAS='" + Pitem_group_AliasName.ToString() + "'," +
                               "ITEMSIZEID='" + ItemSize.Trim() + "',ITEMSIZE='" + Pitem_size_Name.ToString() + "',ITEMSIZEALIAS='" + Pitem_size_AliasName.ToString() + "'," +
                               "ITEMTYPEID='" + ItemType.Trim() + "',ITEMTYPE='" + Pitem_type_Name.ToString() + "',ITEMTYPEALIAS='" + Pitem_type_AliasName.ToString() + "'," +
                               "" + " SIZESEQUENCE =" + PSIZESEQUENCE.ToString() + ", ITEMSIZESEQUENCE='" + PSIZESEQUENCENAME.ToString() + "'" +
                               ",ITEMSIZEALIASSEQUENCE='" + PSIZEALIASSEQUENCE.ToString() + "',ITEMSEQUENCE='" + PITEMSEQUENCE.ToString() + "'," +
                               "ITEMALIASSEQUENCE='" + PITEMALIASSEQUENCE.ToString() + "'," +
                               "BRANDSEQUENCE='" + PBRANDSEQUENCE.ToString() + "'," +
                               "BRANDALIASSEQUENCE='" + PBRANDALIASSEQUENCE.ToString() + "'," +
                               "IsActive='" + IsActive + "',RateApplicability='" + rateApplicable + "',ErpCode='" + ErpCode + "',Volume='" + Volume + "',SchemeBPC='" + schemebpc + "'" +
                               ", TSMRelevance='" + IsRelevance + "'" +
                               ", ReportingQuantity=" + strReportingQuantity +
                               ", StockNorm=" + strStockNorm + ", MRP=" + strMRP + ", PTS=" + strPriceToStk +
                               ", PTR=" + strPriceToRetlr + ", Rate=" + strRate + ", WeightInGrams=" + strWeight + ", ReorderLevel=" + strReorderLvl +
                               ",ITEMSUBGROUPID='" + ItemSubGroup.Trim() + "',ITEMSUBGROUP='" + PitemSubgroup_Name.ToString() + "',ITEMSUBGROUPALIAS='" + PitemSubgroup_AliasName.ToString() + "',IsDashboard='" + IsDashboard + "',ReportingUOMID = " + ReportingUOMID + ",ReportingUOM = '" + ReportingUOM + "'" +
                               ",NetRate='" + strNetRate + "',LASTEDITDATE=getdate() WHERE ITEMID = '" + mId + "' ";
                    }
                    else
                    {
                        // Uses the plain BPC run, because ParentItemBPCName holds SET assignments
                        // on this path.
                        strSql = "Insert Into PItemCompetition Values('" + mId + "','" + Name.Trim() + "','" + Alias.Trim() + "'," +
                             "" + BPC +
                              "'" + IsActive + "','" + rateApplicable + "','" + ErpCode + "','" + Volume + "','" + schemebpc +
                              "','" + IsRelevance + "'," + strReportingQuantity + "," + strStockNorm + "," +
                              "" + strMRP + "," + strPriceToStk + "," + strPriceToRetlr + "," + strRate + "," +
                              "" + strNetRate + "," + strWeight + "," + strReorderLvl + ",'" + IsDashboard + "'," + ReportingUOMID + ",'" + ReportingUOM + "','" + strHierarchyId + "'," + companyId + ",getdate(),'" + Brandid.Trim() + "','" + PBrandName.ToString() + "','" + PBrandAlias.ToString() + "','" + PDIVID.ToString() + "','" + PDIVNAME.ToString() + "','" + PDIVALIASNAME.ToString() + "'," +
                              "'" + FlavourId.Trim() + "','" + Pflavour.ToString() + "','" + Pflavour_AliasName.ToString() + "'," +
                              "'" + ItemClass.Trim() + "','" + Pitem_class_Name.ToString() + "','" + Pitem_class_AliasName.ToString() + "'," +
                              "'" + ItemGroup.Trim() + "','" + Pitem_group_Name.ToString() + "','" + Pitem_group_AliasName.ToString() + "'," +
                              "'" + ItemSize.Trim() + "','" + Pitem_size_Name.ToString() + "','" + Pitem_size_AliasName.ToString() + "'," +
                              "'" + ItemSubGroup.Trim() + "','" + PitemSubgroup_Name.ToString() + "','" + PitemSubgroup_AliasName.ToString() + "'," +
                              "'" + ItemType.Trim() + "','" + Pitem_type_Name.ToString() + "','" + Pitem_type_AliasName.ToString() + "'," +
                              "" + PSIZESEQUENCE.ToString() + "," +
                              "'" + PSIZESEQUENCENAME.ToString() + "'," +
                              "'" + PSIZEALIASSEQUENCE.ToString() + "'," +
                              "'" + PITEMSEQUENCE.ToString() + "'," +
                              "'" + PITEMALIASSEQUENCE.ToString() + "'," +
                              "'" + PBRANDSEQUENCE.ToString() + "'," +
                              "'" + PBRANDALIASSEQUENCE.ToString() + "'" +
                               strHierAdditionalCols +
                           ")";
                        dmlCmd.CommandText = strSql;
                        dmlCmd.Transaction = dmlTran;
                        dmlCmd.ExecuteNonQuery();
                        // Left in strSql so the shared execute removes any PItem row once the item
                        // lives in PItemCompetition.
                        strSql = "DELETE FROM PItem WHERE ItemId='" + mId + "'";
                    }

                }
                else
                {
                    dmlCmd.CommandText = "select ItemId from PItem where ItemId = '" + mId + "'";
                    object objItemId1 = dmlCmd.ExecuteScalar();
                    if (objItemId1 != null && objItemId1 != DBNull.Value)
                    {
                        strItemId = objItemId1.ToString();
                    }
                    if (!string.IsNullOrEmpty(strItemId))
                    {
                        // Prepared for the shared execute and written with the same layout as the
                        // PItemCompetition update.
                        strSql = "UPDATE PITEM Set Item='" + Name.Trim() + "',ItemAlias='" + Alias.Trim() + "'," +
                                "" + ParentItemBPCName +
                                "BRANDID='" + Brandid.Trim() + "',BRAND='" + PBrandName.ToString() + "',BRANDALIAS='" + PBrandAlias.ToString() + "',DIVISIONID='" + PDIVID.ToString() + "',DIVISION='" + PDIVNAME.ToString() + "',DIVISIONALIAS='" + PDIVALIASNAME.ToString() + "'," +
                                "FLAVOURID='" + FlavourId.Trim() + "',FLAVOUR='" + Pflavour.ToString() + "',FLAVOURALIAS='" + Pflavour_AliasName.ToString() + "'," +
                                "ITEMCLASSID='" + ItemClass.Trim() + "',ITEMCLASS='" + Pitem_class_Name.ToString() + "',ITEMCLASSALIAS='" + Pitem_class_AliasName.ToString() + "'," +
                                "ITEMGROUPID='" + ItemGroup.Trim() + "',ITEMGROUP='" + Pitem_group_Name.ToString() + "',ITEMGROUPALIAS='" + Pitem_group_AliasName.ToString() + "'," +
                                "ITEMSIZEID='" + ItemSize.Trim() + "',ITEMSIZE='" + Pitem_size_Name.ToString() + "',ITEMSIZEALIAS='" + Pitem_size_AliasName.ToString() + "'," +
                                "ITEMTYPEID='" + ItemType.Trim() + "',ITEMTYPE='" + Pitem_type_Name.ToString() + "',ITEMTYPEALIAS='" + Pitem_type_AliasName.ToString() + "'," +
                                "" + " SIZESEQUENCE =" + PSIZESEQUENCE.ToString() + ", ITEMSIZESEQUENCE='" + PSIZESEQUENCENAME.ToString() + "'" +
                                ",ITEMSIZEALIASSEQUENCE='" + PSIZEALIASSEQUENCE.ToString() + "',ITEMSEQUENCE='" + PITEMSEQUENCE.ToString() + "'," +
                                "ITEMALIASSEQUENCE='" + PITEMALIASSEQUENCE.ToString() + "'," +
                                "BRANDSEQUENCE='" + PBRANDSEQUENCE.ToString() + "'," +
                                "BRANDALIASSEQUENCE='" + PBRANDALIASSEQUENCE.ToString() + "'," +
                                "IsActive='" + IsActive + "',RateApplicability='" + rateApplicable + "',ErpCode='" + ErpCode + "',Volume='" + Volume + "',SchemeBPC='" + schemebpc + "'" +
                                ", TSMRelevance='" + IsRelevance + "'" +
                                ", ReportingQuantity=" + strReportingQuantity +
                                ", StockNorm=" + strStockNorm + ", MRP=" + strMRP + ", PTS=" + strPriceToStk +
                                ", PTR=" + strPriceToRetlr + ", Rate=" + strRate + ", WeightInGrams=" + strWeight + ", ReorderLevel=" + strReorderLvl +
                                ",ITEMSUBGROUPID='" + ItemSubGroup.Trim() + "',ITEMSUBGROUP='" + PitemSubgroup_Name.ToString() + "',ITEMSUBGROUPALIAS='" + PitemSubgroup_AliasName.ToString() + "',IsDashboard='" + IsDashboard + "',ReportingUOMID = " + ReportingUOMID + ",ReportingUOM = '" + ReportingUOM + "'" +
                                ",NetRate='" + strNetRate + "',LASTEDITDATE=getdate() WHERE ITEMID = '" + mId + "' ";
                    }
                    else
                    {
                        strSql = "Insert Into PITEM Values('" + mId + "','" + Name.Trim() + "','" + Alias.Trim() + "'," +
                                "" + BPC +
                                "'" + IsActive + "','" + rateApplicable + "','" + ErpCode + "','" + Volume + "','" + schemebpc +
                                "','" + IsRelevance + "'," + strReportingQuantity + "," + strStockNorm + "," +
                                "" + strMRP + "," + strPriceToStk + "," + strPriceToRetlr + "," + strRate + "," +
                                "" + strNetRate + "," + strWeight + "," + strReorderLvl + ",'" + IsDashboard + "'," + ReportingUOMID + ",'" + ReportingUOM + "','" + strHierarchyId + "'," + companyId + ",getdate(),'" + Brandid.Trim() + "','" + PBrandName.ToString() + "','" + PBrandAlias.ToString() + "','" + PDIVID.ToString() + "','" + PDIVNAME.ToString() + "','" + PDIVALIASNAME.ToString() + "'," +
                                "'" + FlavourId.Trim() + "','" + Pflavour.ToString() + "','" + Pflavour_AliasName.ToString() + "'," +
                                "'" + ItemClass.Trim() + "','" + Pitem_class_Name.ToString() + "','" + Pitem_class_AliasName.ToString() + "'," +
                                "'" + ItemGroup.Trim() + "','" + Pitem_group_Name.ToString() + "','" + Pitem_group_AliasName.ToString() + "'," +
                                "'" + ItemSize.Trim() + "','" + Pitem_size_Name.ToString() + "','" + Pitem_size_AliasName.ToString() + "'," +
                                "'" + ItemSubGroup.Trim() + "','" + PitemSubgroup_Name.ToString() + "','" + PitemSubgroup_AliasName.ToString() + "'," +
                                "'" + ItemType.Trim() + "','" + Pitem_type_Name.ToString() + "','" + Pitem_type_AliasName.ToString() + "'," +
                                "" + PSIZESEQUENCE.ToString() + "," +
                                "'" + PSIZESEQUENCENAME.ToString() + "'," +
                                "'" + PSIZEALIASSEQUENCE.ToString() + "'," +
                                "'" + PITEMSEQUENCE.ToString() + "'," +
                                "'" + PITEMALIASSEQUENCE.ToString() + "'," +
                                "'" + PBRANDSEQUENCE.ToString() + "'," +
                                "'" + PBRANDALIASSEQUENCE.ToString() + "'" +
                                strHierAdditionalCols +
                            ")";
                        dmlCmd.CommandText = strSql;
                        dmlCmd.Transaction = dmlTran;
                        dmlCmd.ExecuteNonQuery();
                        // Prepared so the item no longer appears in PItemCompetition after being
                        // inserted into PITEM.
                        strSql = "DELETE FROM PItemCompetition WHERE ItemId='" + mId + "'";
                    }
                }
                // Executes either the prepared UPDATE or the DELETE from the other table,
                // depending on which branch ran.
                dmlCmd.CommandText = strSql;
                dmlCmd.ExecuteNonQuery();

                // Runs the stored procedure for the item without a time limit. Unlike
                // UpdateNewProduct, no PITEM rewrite follows.
                strSql = "exec prPostTransactions '" + mId + "'";
                dmlCmd.CommandText = strSql;
                dmlCmd.Transaction = dmlTran;
                dmlCmd.CommandTimeout = 0;
                dmlCmd.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For PITEM Update";
            }
            // The only commit in the method. Until this point none of the ItemMaster, ITEMBPC,
            // ItemDetails, rescaling or flattened-row changes are visible to other connections.
            dmlTran.Commit();
        }
        catch (OdbcException odbcex)
        {
            // For ODBC failures, logs the message, rolls back if the transaction was started, and
            // rethrows with throw so the original exception type and stack are kept.
            exp.WriteToLog("ItemClass Class, Update Function", odbcex.Message);
            if (dmlTran != null)
            {
                dmlTran.Rollback();
            }
            throw;
        }
        finally
        {
            // Closes the connection on every exit. A non-ODBC exception has no catch here, and
            // OdbcConnection.Close rolls back a transaction that is still pending.
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }
        }
    }
    /// <summary>
    /// Fills a DataSet from a query given as text. Despite its name, the tableName argument is used
    /// as the whole SQL statement.
    /// </summary>
    public DataSet Search(string ConnectionString,String tableName)
    {
        DataSet ds = new DataSet();
        // A fresh connection for each call, closed both inside the try and again in finally. The
        // state check keeps the second close from acting twice.
        OdbcConnection objConn = new OdbcConnection(ConnectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "ItemClass Class, Search Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            objConn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            string sql = "";
            sql = tableName;
            OdbcDataAdapter cmd = new OdbcDataAdapter(sql, objConn);
            // A timeout of 0 removes the time limit, so a long query keeps the request waiting
            // until it finishes.
            cmd.SelectCommand.CommandTimeout = 0;
            // Fill puts the results in a table named Table, with further result sets in Table1 and
            // so on, in the returned DataSet.
            cmd.Fill(ds);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            objConn.Close();
        }
        catch (OdbcException odbcex)
        {
            // Logs the full exception text and does not rethrow. An ODBC failure therefore returns
            // the DataSet with whatever was filled before the error, which may be nothing. Other
            // exception types propagate.
            exp.WriteToLog("ItemClass Class, Search Function", odbcex.ToString());
        }
        finally
        {
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }
        }
        // Callers get an empty DataSet rather than null when the query failed with an ODBC error.
        return ds;
    }
}
