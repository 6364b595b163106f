/*
 * Saves the customer form by copying the posted control values into the ViewState table
 * dtMasterInfo. The values are grouped by target table and written to each table inside one ODBC
 * transaction, with an audit log row for each statement that carries logged values. They are also
 * folded into a single PCustomer row, which is inserted or updated after the commit. UpdateMaster
 * first counts PCustomer rows for the query string Id, and that count decides whether unchanged
 * values are still written and whether PCustomer is inserted or updated. A first pass builds one
 * DataTable per target table plus the PCustomer row dr1; a second pass turns each row into SQL
 * text through the page's query-builder helpers, with QuoteSqlText doubling quotes in values
 * placed inside literals. The method returns false only when an exception is caught; other
 * failures set lblErrorMsg and still return true.
 */
using System;
using System.Data.Odbc;
using System.Data;
using System.Configuration;

namespace pridaTia
{
    public partial class CustomerDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Returns false only from the catch block. A missing ViewState["dtMasterInfo"], or a
        /// PCustomer write that affects no rows, sets lblErrorMsg and still returns true. Each
        /// dtMasterInfo row is read through ControlName, TableName, ColumnName, GroupId, OldValue
        /// and NewValue, so the table must carry all of these columns.
        /// </summary>
        private bool UpdateMaster()
        {
            // Set only when a CustomerId column is first added to the PCustomer insert list during
            // the write pass. It is later stored as targetId in SelrarenNewParty, so it stays
            // empty if no such column was added.
            string tCustomerId1 = string.Empty;
            bool returnSuccess = true;
            string tableName = string.Empty;
            string sqry = string.Empty;
            // Collects one DataTable per target table from the first pass; the write pass walks it
            // in the order the tables were added.
            DataSet dsMain = new DataSet();
            DataTable dtUpdQry = null;
            // Per-row SQL fragments, reset for each row in the write pass: strColumnNames and
            // strColumnValues feed an INSERT, strValues is a "column = value" list for an UPDATE,
            // and strLogValues becomes the audit text.
            string strColumnNames = string.Empty, strColumnValues = string.Empty, strValues = string.Empty, strLogValues = string.Empty;
            // These three PCustomer lists are never reset between rows or tables. They accumulate
            // across the whole write pass and the final PCustomer pass, and the Contains checks on
            // strInsertColumnNames keep a column from being added twice.
            string strInsertColumnNames = string.Empty, strInsertColumnValues = string.Empty, strPcustValues = string.Empty;
            Int32 iCount = 0, intCount = 0;
            string tOutletId1 = string.Empty;
            string tUserId = string.Empty;
            DataSet dsUpdData;
            string tValue = string.Empty, tSubGroupIdUpdate = string.Empty, tSubGroupNameUpdate = string.Empty, strColumnName = string.Empty, tVerifyCode = string.Empty, tUpdValue = string.Empty;
            // Bound to con and the transaction before the write pass, then replaced by a new
            // command for each audit insert and for the SelrarenNewParty update.
            OdbcCommand spOdbcCommandState = new OdbcCommand();
            OdbcCommand cmd6 = null;
            // Set back to null right after Commit, so the catch block rolls back only while the
            // master transaction is still open.
            OdbcTransaction DbTrans = null;
            // con carries the transaction for every master table write. myconn serves the lookups
            // and the final PCustomer write, which run outside that transaction.
            OdbcConnection con = new OdbcConnection();

            // Opened before the try block, so a failure to connect propagates to the caller
            // instead of being logged and shown in lblErrorMsg.
            OdbcConnection myconn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            myconn.Open();
            // Counts existing PCustomer rows for the query string Id. strDataExists keeps the
            // count as text and is parsed with Int32.Parse wherever it is tested; "0" means no
            // PCustomer row exists yet.
            sqry = "Select count(*) from PCustomer where CustomerId= ?";
            OdbcCommand cmd7 = new OdbcCommand(sqry, myconn);
            // A missing Id parameter is bound as an empty string, so the count is taken for an
            // empty CustomerId.
            cmd7.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = (Request.QueryString["Id"] ?? "");
            // A CommandTimeout of 0 lets the command wait without a time limit; every command in
            // this method is set the same way.
            cmd7.CommandTimeout = 0;
            object o1 = cmd7.ExecuteScalar();
            string strDataExists = "";
            if (o1 != null && o1 != System.DBNull.Value)
            { strDataExists = o1.ToString(); }
            con.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            try
            {
                // Without the ViewState table nothing is read or written; the else branch at the
                // end only reports an error.
                if (ViewState["dtMasterInfo"] != null)
                {
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    // Refreshes NewValue from the live controls while OldValue keeps what was
                    // loaded; comparing the two later decides which fields count as changed.
                    for (Int32 i = 0; i < dtMasterInfo.Rows.Count; i++)
                    {
                        strColumnName = dtMasterInfo.Rows[i]["ControlName"].ToString();// Control Id
                        // A control that is not found, or that is not a TextBox, CheckBox or
                        // DropDownList, leaves its row's NewValue as it was.
                        System.Web.UI.Control obj = this.FindControl(strColumnName);
                        if (obj != null)
                        {
                            if (obj is System.Web.UI.WebControls.TextBox)
                            {
                                System.Web.UI.WebControls.TextBox txt = (System.Web.UI.WebControls.TextBox)obj;
                                dtMasterInfo.Rows[i]["NewValue"] = txt.Text;
                            }
                            else if (obj is System.Web.UI.WebControls.CheckBox)
                            {
                                System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox)obj;
                                // A CheckBox is stored as the character '1' when checked and '0'
                                // otherwise, which later compares against OldValue as text.
                                if (chk.Checked)
                                    dtMasterInfo.Rows[i]["NewValue"] = '1';
                                else
                                    dtMasterInfo.Rows[i]["NewValue"] = '0';
                            }
                            else if (obj is System.Web.UI.WebControls.DropDownList)
                            {
                                System.Web.UI.WebControls.DropDownList ddl = (System.Web.UI.WebControls.DropDownList)obj;
                                dtMasterInfo.Rows[i]["NewValue"] = ddl.SelectedValue;

                            }

                        }
                    }
                    // Edit mode needs a non-empty Id. Query string lookups ignore case, so "Id"
                    // and "id" read the same parameter. In edit mode the customer Id is the query
                    // string value and the user Id is read from customermaster.UserId.
                    if ((Request.QueryString["Id"] != "" && Request.QueryString["id"] != null))
                    {
                        tOutletId1 = Request.QueryString["Id"].ToString();
                        // If no customermaster row matches, tUserId stays empty and the USERMASTER
                        // key columns are written with an empty value.
                        sqry = "select UserId from customermaster where id= ?";
                        cmd6 = new OdbcCommand(sqry, myconn);
                        cmd6.CommandTimeout = 0;
                        cmd6.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = tOutletId1;
                        o1 = cmd6.ExecuteScalar();
                        if (o1 != null && o1 != System.DBNull.Value)
                        { tUserId = o1.ToString(); }
                    }
                    else
                    {
                        // For a new customer both Ids come from the value cmGen.GetIntID returns
                        // for a MAX(ID) query, left-padded with zeros to 15 characters; for
                        // example 42 becomes "000000000000042".
                        sqry = "select MAX(ID) from USERMASTER";
                        iCount = cmGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], sqry, false);
                        tUserId = iCount.ToString().Trim().PadLeft(15, '0');
                        sqry = "select MAX(ID) from CUSTOMERMASTER";
                        intCount = cmGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], sqry, false);
                        tOutletId1 = intCount.ToString().Trim().PadLeft(15, '0');
                    }

                    ///////////////// Start PCustomer
                    sqry = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'PCustomer'";
                    // Builds an empty PCustomer-shaped table from INFORMATION_SCHEMA, so dr1 has
                    // exactly PCustomer's column names. DataColumnCollection.Add(string) creates
                    // string columns, so every value is held as text. The many
                    // dr1.Table.Columns.Contains checks below skip master columns that PCustomer
                    // lacks.
                    DataSet dsExists = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", sqry);
                    DataTable dtpcust = new DataTable();
                    dtpcust.TableName = "PCustomer";
                    for (Int32 i = 0; i < dsExists.Tables[0].Rows.Count; i++)
                    {
                        dtpcust.Columns.Add(dsExists.Tables[0].Rows[i]["COLUMN_NAME"].ToString());
                    }
                    // dr1 is the single PCustomer row. Both passes fill it, and it joins dtpcust
                    // only after the first pass has finished.
                    DataRow dr1 = dtpcust.NewRow();
                    ////////////////////// End PCustomer

                    Boolean blnChanges = false;
                    DataTable dtAlt;
                    // Distinct TableName values from dtMasterInfo. Each becomes one DataTable in
                    // dsMain, named with the upper-cased table name that the later name tests
                    // compare against.
                    dtAlt = dtMasterInfo.DefaultView.ToTable(true, "TableName");
                    for (Int32 i = 0; i < dtAlt.Rows.Count; i++)
                    {
                        tableName = dtAlt.Rows[i][0].ToString().ToUpper();
                        DataRow[] dr = dtMasterInfo.Select("TableName = '" + tableName + "'");
                        // The target table's own column list defines dtUpdQry. Every ColumnName in
                        // dtMasterInfo for that table must exist there, or the row assignment
                        // throws into the catch block.
                        sqry = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + tableName + "'";
                        dsUpdData = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", sqry);
                        dtUpdQry = new DataTable();
                        dtUpdQry.TableName = tableName;
                        for (Int32 j = 0; j < dsUpdData.Tables[0].Rows.Count; j++)
                        {
                            dtUpdQry.Columns.Add(dsUpdData.Tables[0].Rows[j]["COLUMN_NAME"].ToString());
                        }
                        if (dr.Length >= 1)
                        {
                            // Tables whose name contains DETAILS store one row per field. Each row
                            // carries CustomerId and GroupId, which the edit-mode count and update
                            // bind as parameters. Other tables get a single row per table.
                            if (tableName.ToUpper().Contains("DETAILS"))
                            {
                                for (Int32 j = 0; j < dr.Length; j++)
                                {
                                    tValue = dr[j]["ColumnName"].ToString();
                                    // A field counts as changed when the trimmed OldValue and
                                    // NewValue differ. When no PCustomer row exists yet, unchanged
                                    // fields are treated as changed too, so the whole set is
                                    // written. blnChanges is reassigned for each field, so one
                                    // field's result never carries over to the next.
                                    if (dr[j]["OldValue"].ToString().Trim() == dr[j]["NewValue"].ToString().Trim())
                                    {
                                        if (Int32.Parse(strDataExists) == 0)
                                        {
                                            blnChanges = true;
                                        }
                                        else
                                        {
                                            blnChanges = false;
                                        }
                                    }
                                    else { blnChanges = true; }
                                    if (blnChanges)
                                    {
                                        // Only the field's own column, GroupId and CustomerId are
                                        // set on this row; the rest of its columns stay empty and
                                        // are later skipped unless listed in
                                        // MasterColumnWithBlankValue.
                                        DataRow drUdt = dtUpdQry.NewRow();
                                        drUdt[tValue] = dr[j]["NewValue"].ToString();
                                        drUdt["GroupId"] = dr[j]["GroupId"].ToString();
                                        drUdt["CustomerId"] = tOutletId1;
                                        dtUpdQry.Rows.Add(drUdt);
                                        tSubGroupIdUpdate = dr[j]["GroupId"].ToString();
                                        // PCustomer holds subgroup data in columns named after the
                                        // GroupId: "<GroupId>Id" for the chosen id, "<GroupId>"
                                        // for the name, "<GroupId>Alias", and the upper-case
                                        // "<GROUPID>ALIASSEQUENCE" and "<GROUPID>SEQUENCE". Each
                                        // is filled only when PCustomer has that column. For
                                        // GroupId "AREA" the columns are AREAId, AREA, AREAAlias,
                                        // AREAALIASSEQUENCE and AREASEQUENCE.
                                        if (dr1.Table.Columns.Contains(tSubGroupIdUpdate + "Id"))
                                        {
                                            dr1[tSubGroupIdUpdate + "Id"] = dr[j]["NewValue"].ToString();


                                            // An empty selection sets only the Id column, to
                                            // empty; the name, alias and sequence lookups below
                                            // need a subgroup id.
                                            if (dr[j]["NewValue"].ToString() != "")
                                            {
                                                sqry = "Select Name,Alias from subgroupmaster where id= ?";
                                                cmd6 = new OdbcCommand(sqry, myconn);
                                                cmd6.CommandTimeout = 0;
                                                cmd6.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = dr[j]["NewValue"].ToString();
                                                // Rows[0] is read without checking the row count, so
                                                // a subgroup id with no subgroupmaster row throws
                                                // into the catch block.
                                                dsUpdData = cmGen.NewFillCombo("", cmd6);
                                                if (dr1.Table.Columns.Contains(tSubGroupIdUpdate))
                                                {
                                                    dr1[tSubGroupIdUpdate] = dsUpdData.Tables[0].Rows[0]["Name"].ToString();
                                                }
                                                if (dr1.Table.Columns.Contains(tSubGroupIdUpdate + "Alias"))
                                                {
                                                    dr1[tSubGroupIdUpdate + "Alias"] = dsUpdData.Tables[0].Rows[0]["Alias"].ToString();
                                                }
                                                if (dr1.Table.Columns.Contains(tSubGroupIdUpdate.ToUpper() + "ALIASSEQUENCE"))
                                                {
                                                    // The sequence text is DISPLAYORDER padded to two
                                                    // digits inside braces, followed by the alias.
                                                    // DISPLAYORDER 3 with alias "N1" gives "{03}N1", and
                                                    // 12 gives "{12}N1". Without a matching
                                                    // SUBGROUPMASTERSEQUENCE row for the group, the
                                                    // column is set to an empty string.
                                                    sqry = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.ALIAS AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= ? AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = ?";
                                                    cmd6 = new OdbcCommand(sqry, myconn);
                                                    cmd6.CommandTimeout = 0;
                                                    cmd6.Parameters.Add(new OdbcParameter("subgroupid", OdbcType.VarChar)).Value = dr[j]["NewValue"].ToString();
                                                    cmd6.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = tSubGroupIdUpdate;
                                                    o1 = cmd6.ExecuteScalar();
                                                    tSubGroupNameUpdate = "";
                                                    if (o1 != null && o1 != System.DBNull.Value)
                                                    { tSubGroupNameUpdate = o1.ToString(); }
                                                    dr1[tSubGroupIdUpdate.ToUpper() + "ALIASSEQUENCE"] = tSubGroupNameUpdate;
                                                }
                                                if (dr1.Table.Columns.Contains(tSubGroupIdUpdate.ToUpper() + "SEQUENCE"))
                                                {
                                                    // Same as the alias sequence, but with
                                                    // SUBGROUPMASTER.NAME after the braces.
                                                    sqry = "SELECT '{' + case when len(CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR) ) = 1 then '0'+CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  else CAST(SUBGROUPMASTERSEQUENCE.DISPLAYORDER AS VARCHAR)  end + '}' + SUBGROUPMASTER.NAME AS SEQUENCE FROM SUBGROUPMASTERSEQUENCE , SUBGROUPMASTER WHERE SUBGROUPMASTERSEQUENCE.SUBGROUPID= ? AND SUBGROUPMASTERSEQUENCE.SUBGROUPID= SUBGROUPMASTER.ID  AND SUBGROUPMASTER.GROUPID = ?";
                                                    cmd6 = new OdbcCommand(sqry, myconn);
                                                    cmd6.CommandTimeout = 0;
                                                    cmd6.Parameters.Add(new OdbcParameter("subgroupid", OdbcType.VarChar)).Value = dr[j]["NewValue"].ToString();
                                                    cmd6.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = tSubGroupIdUpdate;
                                                    o1 = cmd6.ExecuteScalar();
                                                    tSubGroupNameUpdate = "";
                                                    if (o1 != null && o1 != System.DBNull.Value)
                                                    { tSubGroupNameUpdate = o1.ToString(); }
                                                    dr1[tSubGroupIdUpdate.ToUpper() + "SEQUENCE"] = tSubGroupNameUpdate;
                                                }
                                                // For the licence type group, ONOFF becomes "OFF"
                                                // when a SETTINGS row with ID 'OFFLICENCE' has a
                                                // Name containing the chosen value (LIKE '%value%'),
                                                // and "ON" otherwise, including when no such row
                                                // exists.
                                                if (tSubGroupIdUpdate.ToUpper() == "LICENCETYPE" && dr1.Table.Columns.Contains("ONOFF"))
                                                {
                                                    sqry = "SELECT NAME FROM SETTINGS WHERE ID='OFFLICENCE' AND NAME LIKE ('%' + ? + '%')"; //Off Licence Values
                                                    cmd6 = new OdbcCommand(sqry, myconn);
                                                    cmd6.CommandTimeout = 0;
                                                    cmd6.Parameters.Add(new OdbcParameter("name", OdbcType.VarChar)).Value = dr[j]["NewValue"].ToString();
                                                    o1 = cmd6.ExecuteScalar();
                                                    tVerifyCode = "";
                                                    if (o1 != null && o1 != System.DBNull.Value)
                                                    { tVerifyCode = o1.ToString(); }
                                                    if (tVerifyCode.Trim()=="")
                                                    {
                                                        dr1["ONOFF"]="ON";
                                                    }
                                                    else
                                                    {
                                                        dr1["ONOFF"]="OFF";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                #region Creating Row for other tables

                                // drUdt is the single row for a non-DETAILS table. For
                                // CUSTOMERDIVISIONSALESMAN it only holds values while the division
                                // rows are built, and it is never added.
                                DataRow drUdt = dtUpdQry.NewRow();
                                // USERMASTER takes AreaId and BranchId from the first dtMasterInfo
                                // rows whose GroupId is AREA or BRANCH, whichever table those rows
                                // belong to. Its Type is fixed to '4', and PCustomer gets the same
                                // Type.
                                if (tableName.ToUpper() == "USERMASTER")
                                {
                                    DataRow[] drArea = dtMasterInfo.Select("GroupId = 'AREA'");
                                    if (drArea.Length >= 1)
                                    { drUdt["AreaId"] = drArea[0]["NewValue"].ToString(); }

                                    DataRow[] drBranch = dtMasterInfo.Select("GroupId = 'BRANCH'");
                                    if (drBranch.Length >= 1)
                                    { drUdt["BranchId"] = drBranch[0]["NewValue"].ToString(); }

                                    drUdt["Type"] = '4';
                                    /// For Pcustomer
                                    if (dr1.Table.Columns.Contains("Type"))
                                    {
                                        dr1["Type"] = '4';
                                    }

                                }

                                // Branch order matters. Key columns and the special columns come
                                // first. When no PCustomer row exists, every NewValue is taken;
                                // otherwise changed fields take NewValue, and an unchanged ROUTEID
                                // keeps OldValue. Any other unchanged field keeps OldValue unless
                                // Id equals the empty string. A field matching none of these stays
                                // empty.
                                for (Int32 j = 0; j < dr.Length; j++)
                                {
                                    tValue = dr[j]["ColumnName"].ToString();
                                    // USERMASTER.ID is always tUserId, never the posted value; it
                                    // is also copied into PCustomer UserId when present.
                                    if (tableName.ToUpper() == "USERMASTER" && tValue.ToUpper() == "ID")
                                    {
                                        drUdt[tValue] = tUserId;
                                        /// For Pcustomer
                                        if (dr1.Table.Columns.Contains("UserId"))
                                        {
                                            dr1["UserId"] = tUserId;
                                        }
                                        /// For Pcustomer



                                        Session["UserIdOfCustomer"] = tUserId; // Take the user ID Globally for updating field in UserMaster

                                    }
                                    else if ((tableName.ToUpper() == "CUSTOMERMASTER" && tValue.ToUpper() == "ID") || tValue.ToUpper() == "CUSTOMERID")
                                    {
                                        // CUSTOMERMASTER.ID and a CUSTOMERID column in any table
                                        // take tOutletId1, never the posted value.
                                        drUdt[tValue] = tOutletId1;
                                        /// For Pcustomer
                                        if (dr1.Table.Columns.Contains("CustomerId"))
                                        {
                                            dr1["CustomerId"] = tOutletId1;
                                        }
                                        /// For Pcustomer
                                    }
                                    else if (tableName.ToUpper() == "CUSTOMERMASTER" && tValue.ToUpper() == "VISITFREQUENCY")
                                    {
                                        // An empty VisitFrequency is stored as '0' in both
                                        // CUSTOMERMASTER and PCustomer; otherwise the posted value
                                        // is copied to both.
                                        drUdt[tValue] = dr[j]["NewValue"].ToString();
                                        if (string.IsNullOrEmpty(drUdt[tValue].ToString()))
                                        {
                                            drUdt[tValue] = '0';
                                            /// For Pcustomer
                                            if (dr1.Table.Columns.Contains("VisitFrequency"))
                                            {
                                                dr1["VisitFrequency"] = '0';
                                            }
                                            /// For Pcustomer
                                        }
                                        else
                                        {
                                            drUdt[tValue] = dr[j]["NewValue"].ToString();
                                            /// For Pcustomer
                                            if (dr1.Table.Columns.Contains("VisitFrequency"))
                                            {
                                                dr1["VisitFrequency"] = dr[j]["NewValue"].ToString();
                                            }
                                            /// For Pcustomer
                                        }
                                    }
                                    else if (tableName.ToUpper() == "CUSTOMERMASTER" && tValue.ToUpper() == "LICENCENO")
                                    {
                                        // LicenceNo follows the same rule: empty becomes '0' in
                                        // both tables, anything else is copied as posted.
                                        drUdt[tValue] = dr[j]["NewValue"].ToString();
                                        if (string.IsNullOrEmpty(drUdt[tValue].ToString()))
                                        {
                                            drUdt[tValue] = '0';
                                            /// For Pcustomer
                                            if (dr1.Table.Columns.Contains("LicenceNo"))
                                            {
                                                dr1["LicenceNo"] = '0';
                                            }
                                            /// For Pcustomer
                                        }
                                        else
                                        {
                                            drUdt[tValue] = dr[j]["NewValue"].ToString();
                                            /// For Pcustomer
                                            if (dr1.Table.Columns.Contains("LicenceNo"))
                                            {
                                                dr1["LicenceNo"] = dr[j]["NewValue"].ToString();
                                            }
                                            /// For Pcustomer
                                        }
                                    }
                                    else if ((tableName.ToUpper() == "CUSTOMERMASTER" && tValue.ToUpper() == "GROUPFIRMID"))
                                    {
                                        // With no group firm chosen, CUSTOMERMASTER.GROUPFIRMID is
                                        // left empty and PCustomer FIRMNAME falls back to the
                                        // customer name from txtName.
                                        if (dr[j]["NewValue"].ToString().Trim() == "")
                                        {
                                            if (dr1.Table.Columns.Contains("FIRMNAME"))
                                            {
                                                tSubGroupNameUpdate = txtName.Text;
                                                if (tSubGroupNameUpdate.Contains("(CLOSED)"))
                                                {
                                                    // Removing "(CLOSED)" cuts the last eight
                                                    // characters, the length of that marker: "ABC
                                                    // STORES(CLOSED)" becomes "ABC STORES".
                                                    tSubGroupNameUpdate = tSubGroupNameUpdate.Substring(0, (tSubGroupNameUpdate.Length - 8));
                                                 }
                                                dr1["FIRMNAME"] = tSubGroupNameUpdate;
                                            }
                                        }
                                        else
                                        {
                                            // A chosen firm id is stored in CUSTOMERMASTER and
                                            // copied to PCustomer's column of the same name when
                                            // present.
                                            drUdt[tValue] = dr[j]["NewValue"].ToString();
                                            /// For Pcustomer
                                            if (dr1.Table.Columns.Contains(tValue))
                                            {
                                                dr1[tValue] = dr[j]["NewValue"].ToString();
                                            }
                                            /// For Pcustomer

                                            if (dr1.Table.Columns.Contains("FIRMNAME"))
                                            {
                                                // FIRMNAME comes from GroupFirmMaster.Name for the
                                                // chosen id. An unknown or unnamed firm falls back
                                                // to txtName with the same "(CLOSED)" trimming.
                                                string tSubstrFirmId = dr[j]["NewValue"].ToString().Trim();
                                                sqry = "Select Name from GroupFirmMaster where id= ?";
                                                cmd6 = new OdbcCommand(sqry, myconn);
                                                cmd6.CommandTimeout = 0;
                                                cmd6.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = tSubstrFirmId;
                                                string shopName = "";
                                                o1 = cmd6.ExecuteScalar();
                                                if (o1 != null && o1 != System.DBNull.Value)
                                                { shopName = o1.ToString(); }
                                                if (shopName.Trim() == "")
                                                {
                                                    tSubGroupNameUpdate = txtName.Text;
                                                    if (tSubGroupNameUpdate.Contains("(CLOSED)"))
                                                    {
                                                        tSubGroupNameUpdate = tSubGroupNameUpdate.Substring(0, (tSubGroupNameUpdate.Length - 8));
                                                    }

                                                    dr1["FIRMNAME"] = tSubGroupNameUpdate;
                                                }
                                                else
                                                {
                                                    dr1["FIRMNAME"] = shopName;
                                                }

                                            }
                                        }

                                    }
                                    else if ((tableName.ToUpper() == "USERMASTER" && tValue.ToUpper() == "NAME"))
                                    {
                                        // USERMASTER.NAME has "(CLOSED)" trimmed the same way
                                        // before it is stored, and the trimmed name is copied into
                                        // PCustomer Party.
                                        tSubGroupNameUpdate = dr[j]["NewValue"].ToString();
                                        if (tSubGroupNameUpdate.Contains("(CLOSED)"))
                                        {
                                            tSubGroupNameUpdate = tSubGroupNameUpdate.Substring(0, (tSubGroupNameUpdate.Length - 8));
                                        }
                                        drUdt[tValue] = tSubGroupNameUpdate;

                                        /// For Pcustomer
                                        if (dr1.Table.Columns.Contains("Party"))
                                        {
                                            dr1["Party"] = tSubGroupNameUpdate; 
                                        }
                                        /// For Pcustomer
                                    }
                                    else if (tableName.ToUpper() == "ZYLEMCUSTOMERMDMINTEGRATION" && tValue.ToUpper() == "MDMID")
                                    {
                                        // MDMID ignores the posted value. It is the
                                        // BranchDefaultMDMID entry for the branch selected in
                                        // ddlBranch, or empty when there is none, and it is also
                                        // kept in the page's MDMID member.
                                        sqry = "Select MDMID from BranchDefaultMDMID where BranchId= ?";
                                        cmd6 = new OdbcCommand(sqry, myconn);
                                        cmd6.CommandTimeout = 0;
                                        cmd6.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = ddlBranch.SelectedItem.Value;
                                        string tMdMID = "";
                                        o1 = cmd6.ExecuteScalar();
                                        if (o1 != null && o1 != System.DBNull.Value)
                                        { tMdMID = o1.ToString(); }
                                        if (!string.IsNullOrEmpty(tMdMID))
                                        {
                                            // The page member MDMID is overwritten on every save
                                            // that reaches this table, so it reflects the last
                                            // branch looked up.
                                            MDMID = tMdMID;
                                        }
                                        else
                                        {
                                            MDMID = string.Empty;
                                        }

                                        drUdt[tValue] = MDMID;
                                        /// For Pcustomer
                                        if (dr1.Table.Columns.Contains("MDMID"))
                                        {
                                            dr1["MDMID"] = MDMID; 
                                        }
                                        /// For Pcustomer
                                    }
                                    else if (Int32.Parse(strDataExists) == 0)
                                    {
                                        // When no PCustomer row exists, every field is written
                                        // with NewValue whether or not it changed.
                                        drUdt[tValue] = dr[j]["NewValue"].ToString();
                                        /// For Pcustomer
                                        if (dr1.Table.Columns.Contains(tValue))
                                        {
                                            dr1[tValue] = dr[j]["NewValue"].ToString();
                                        }
                                        /// For Pcustomer
                                    }
                                    else if (dr[j]["OldValue"].ToString().Trim() != dr[j]["NewValue"].ToString().Trim())
                                    {
                                        drUdt[tValue] = dr[j]["NewValue"].ToString();
                                        /// For Pcustomer
                                        if (dr1.Table.Columns.Contains(tValue))
                                        {
                                            dr1[tValue] = dr[j]["NewValue"].ToString();
                                        }
                                        /// For Pcustomer
                                    }
                                    else if (tableName.ToUpper() == "ROUTEOUTLETMASTER" && tValue.ToUpper() == "ROUTEID")
                                    {
                                        // An unchanged ROUTEID keeps OldValue. If that is empty,
                                        // the write pass substitutes the unknown route.
                                        drUdt[tValue] = dr[j]["OldValue"].ToString();
                                        if (dr1.Table.Columns.Contains(tValue))
                                        {
                                            dr1[tValue] = dr[j]["OldValue"].ToString();
                                        }
                                    }
                                    else if (Request.QueryString["Id"] != "")
                                    {
                                        // Unchanged fields keep OldValue, so an UPDATE rewrites
                                        // them with the values that were loaded into the form.
                                        drUdt[tValue] = dr[j]["OldValue"].ToString();
                                        if (dr1.Table.Columns.Contains(tValue))
                                        {
                                            dr1[tValue] = dr[j]["OldValue"].ToString();
                                        }
                                    }
                                }
                                // CUSTOMERDIVISIONSALESMAN gets one row per Division subgroup,
                                // each assigned the default salesman named in SETTINGS
                                // 'DefaultSalesmanId'.
                                if (tableName.ToUpper() == "CUSTOMERDIVISIONSALESMAN")  ///////////////////////////////CustomerDivisionSalesMan Updation
                                {
                                    sqry = "select id from subgroupmaster where groupid='Division'";
                                    DataSet dsgrid = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", sqry);
                                    for (int d = 0; d < dsgrid.Tables[0].Rows.Count; d++)
                                    {

                                        drUdt["DivisionId"] = dsgrid.Tables[0].Rows[d][0].ToString();
                                        drUdt["CustomerId"] = tOutletId1;

                                        sqry = "select Name from SETTINGS where id = 'DefaultSalesmanId'";
                                        // The setting is re-read for each division, so every row
                                        // gets the same salesman unless the setting changes
                                        // mid-loop.
                                        string tSalesManid = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], sqry);
                                        drUdt["UserId"] = tSalesManid;

                                        sqry = "select Name from usermaster where id= ?";
                                        cmd6 = new OdbcCommand(sqry, myconn);
                                        cmd6.CommandTimeout = 0;
                                        cmd6.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = tSalesManid;
                                        o1 = cmd6.ExecuteScalar();
                                        string tSalesManName = "";
                                        if (o1 != null && o1 != System.DBNull.Value)
                                        { tSalesManName = o1.ToString(); }
                                        drUdt["Salesman"] = tSalesManName;


                                        // ParentIdList joins the UserCode values from
                                        // dbo.fnGetUserParent for the salesman, each followed by a
                                        // comma, using FOR XML PATH(''). SUBSTRING from position 0
                                        // with length 4000 keeps at most 3999 characters.
                                        sqry = "select SUBSTRING((SELECT UserCode + ',' FROM dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)";
                                        cmd6 = new OdbcCommand(sqry, myconn);
                                        cmd6.CommandTimeout = 0;
                                        cmd6.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = tSalesManid;
                                        o1 = cmd6.ExecuteScalar();
                                        string tParent = "";
                                        if (o1 != null && o1 != System.DBNull.Value)
                                        { tParent = o1.ToString(); }
                                        drUdt["ParentIdList"] = tParent;

                                        // Every division row gets 1900-01-01 in its last column.
                                        DateTime todate = new DateTime(1900, 1, 1);
                                        // Rows.Add with a value list fills columns by position.
                                        // These six values must match the column order read from
                                        // INFORMATION_SCHEMA for this table, or they land in the
                                        // wrong columns. drUdt only mirrored them.
                                        dtUpdQry.Rows.Add(tOutletId1, dsgrid.Tables[0].Rows[d][0].ToString(), tSalesManid, tParent, tSalesManName, todate);
                                        dtUpdQry.AcceptChanges();

                                    }
                                }

                                // Other tables add their single drUdt row here, even if every
                                // field in it stayed empty.
                                if (tableName.ToUpper() != "CUSTOMERDIVISIONSALESMAN")//////////CustomerDivisionSalesMan
                                {
                                    dtUpdQry.Rows.Add(drUdt);
                                }

                               
                                #endregion
                            }
                        }
                        // The table is added even when it has no rows, as for a DETAILS table with
                        // no changes; the write pass then emits nothing for it.
                        dsMain.Tables.Add(dtUpdQry);

                    }
                    ///////////////Start PCustomer
                    dtpcust.Rows.Add(dr1);
                    // dr1 has just joined dtpcust, after every table has contributed to it. From
                    // here to the commit, all master table statements share con and DbTrans at
                    // ReadUncommitted isolation.
                    con.Open();
                    DbTrans = con.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    spOdbcCommandState.Connection = con;
                    spOdbcCommandState.CommandTimeout = 0;
                    spOdbcCommandState.Transaction = DbTrans;

                    // Second pass: each row of each table becomes at most one INSERT or UPDATE
                    // plus an optional audit row, in the order the tables and rows were added.
                    for (Int32 i = 0; i < dsMain.Tables.Count; i++)
                    {
                        for (Int32 j = 0; j < dsMain.Tables[i].Rows.Count; j++)
                        {
                            strColumnNames = string.Empty;
                            strColumnValues = string.Empty;
                            strValues = string.Empty;
                            strLogValues = "";
                            sqry = string.Empty;

                            for (Int32 n = 0; n < dsMain.Tables[i].Columns.Count; n++)
                            {
                                // User and customer key columns go only into the INSERT lists, not
                                // into strValues, so an UPDATE never rewrites them; the UPDATE
                                // helpers receive the key as a parameter instead.
                                // CUSTOMERDIVISIONSALESMAN is excluded here so that its UserId
                                // keeps the salesman.
                                if ((dsMain.Tables[i].TableName.ToUpper() == "USERMASTER" && dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "ID") || (dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "USERID" && dsMain.Tables[i].TableName.ToUpper() != "CUSTOMERDIVISIONSALESMAN"))
                                {
                                    strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                    strColumnValues += "'" + QuoteSqlText(tUserId) + "',";
                                    /// For Pcustomer
                                    if (dsMain.Tables[i].Columns[n].ColumnName.ToUpper() != "ID" && dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName))
                                    {
                                        // USERMASTER.ID itself never goes to PCustomer; other user
                                        // key columns that PCustomer has are added once.
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strInsertColumnValues += "'" + QuoteSqlText(tUserId) + "',";
                                    }
                                    /// For Pcustomer

                                    strLogValues += "UserId : " + tUserId + ",";
                                }
                                else if ((dsMain.Tables[i].TableName.ToUpper() == "CUSTOMERMASTER" && dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "ID") || (dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "CUSTOMERID"))
                                {
                                    strColumnNames += dsMain.Tables[i].Columns[n].ColumnName.ToUpper() + ",";
                                    strColumnValues += "'" + QuoteSqlText(tOutletId1) + "',";
                                    /// For Pcustomer
                                    if (dsMain.Tables[i].Columns[n].ColumnName.ToUpper() != "ID" && dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName.ToUpper()))
                                    {
                                        // The first customer key that reaches the PCustomer list
                                        // also sets tCustomerId1. The name is upper-cased both in
                                        // the statement and in the PCustomer list.
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName.ToUpper() + ",";
                                        strInsertColumnValues += "'" + QuoteSqlText(tOutletId1) + "',";
                                        tCustomerId1 = tOutletId1;
                                    }
                                    /// For Pcustomer
                                    strLogValues += "CustomerId : " + tOutletId1 + ",";
                                }
                                else if (dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "LASTEDITDATE" || dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "MDMLASTEDITDATE" || dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "FromDate")
                                {
                                    // Edit-date columns get the server time through getdate() in
                                    // both the INSERT and UPDATE lists, and PCustomer takes them
                                    // once.
                                    strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                    strColumnValues += "getdate(),";
                                    strValues += dsMain.Tables[i].Columns[n].ColumnName + " = getdate(),";
                                    /// For Pcustomer
                                    if (dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName))
                                    {
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strInsertColumnValues += "getdate(),";
                                        strPcustValues += dsMain.Tables[i].Columns[n].ColumnName + " = getdate(),";
                                    }
                                    /// For Pcustomer
                                }
                                else if (Request.QueryString["Id"] != "" && dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "EDITEDBY")
                                {
                                    // Audit columns depend on mode. EditedBy, DeletedBy,
                                    // DeletedDate and DeleteFlag are written only when Id is not
                                    // the empty string, and CreatedBy and CreatedDate only when it
                                    // is. The user marker is "SessionID|UserId". Of these, only
                                    // EditedBy enters strValues, so the others reach the master
                                    // tables only through an INSERT.
                                    strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                    strColumnValues += "'" + Session.SessionID + "|" + ((string)Session["UserId"]) + "',";
                                    strValues += dsMain.Tables[i].Columns[n].ColumnName + " = '" + Session.SessionID + "|" + ((string)Session["UserId"]) + "',";
                                    /// For Pcustomer
                                    if (dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName))
                                    {
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strInsertColumnValues += ((string)Session["UserId"]) + ",";
                                        strPcustValues += dsMain.Tables[i].Columns[n].ColumnName + " = '" + ((string)Session["UserId"]) + "',";
                                    }
                                    /// For Pcustomer

                                }
                                else if (Request.QueryString["Id"] == "" && dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "CREATEDBY")
                                {
                                    strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                    strColumnValues += "'" + Session.SessionID + "|" + ((string)Session["UserId"]) + "',";
                                    
                                    /// For Pcustomer
                                    if (dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName))
                                    {
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strInsertColumnValues += ((string)Session["UserId"]) + ",";
                                    }
                                    /// For Pcustomer

                                }
                                else if (Request.QueryString["Id"] == "" && dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "CREATEDDATE")
                                {
                                    strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                    strColumnValues += "getdate(),";
                                    
                                    /// For Pcustomer
                                    if (dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName))
                                    {
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strInsertColumnValues += "getdate()" + ",";
                                    }
                                    /// For Pcustomer
                                }
                                else if (Request.QueryString["Id"] != "" && dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "DELETEDBY")
                                {
                                    strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                    strColumnValues += "'" + Session.SessionID + "|" + ((string)Session["UserId"]) + "',";
                                   
                                    /// For Pcustomer
                                    if (dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName))
                                    {
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strInsertColumnValues += ((string)Session["UserId"]) + ",";
                                        strPcustValues += dsMain.Tables[i].Columns[n].ColumnName + " = '" + ((string)Session["UserId"]) + "',";
                                    }
                                    /// For Pcustomer
                                }
                                else if (Request.QueryString["Id"] != "" && dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "DELETEDDATE")
                                {
                                    strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                    strColumnValues += "getdate(),";
                                    /// For Pcustomer
                                    if (dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName))
                                    {
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strInsertColumnValues += "getdate()" + ",";
                                        strPcustValues += dsMain.Tables[i].Columns[n].ColumnName + " = getdate(),";
                                    }
                                    /// For Pcustomer
                                }
                                else if (Request.QueryString["Id"] != "" && dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "DELETEFLAG")
                                {
                                    // On this path DeleteFlag is written as '1' to the master
                                    // table and, once, to PCustomer.
                                    strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                    strColumnValues += "'1',";
                                    /// For Pcustomer
                                    if (dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName))
                                    {
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strInsertColumnValues += "'1'" + ",";
                                        strPcustValues += dsMain.Tables[i].Columns[n].ColumnName + " = '1',";
                                    }
                                    /// For Pcustomer
                                }
                                else if (dsMain.Tables[i].TableName.ToUpper() == "ROUTEOUTLETMASTER" && dsMain.Tables[i].Columns[n].ColumnName.ToUpper() == "ROUTEID")
                                {
                                    // ROUTEOUTLETMASTER.ROUTEID is written even when empty. An
                                    // empty route is replaced by the SETTINGS 'UNKROUTE' value. If
                                    // that is empty too, a RouteMaster row named 'N/A' is created
                                    // when missing, its Id is taken and stored as UNKROUTE.
                                    string tRouteId = dsMain.Tables[i].Rows[j][n].ToString();
                                    string tRouteName = string.Empty;
                                    string tUnknownRouteId = string.Empty;

                                    if (tRouteId == "")
                                    {
                                        // These cmGen calls receive the connection string rather
                                        // than con or DbTrans.
                                        tRouteId = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT Name FROM SETTINGS WHERE ID ='UNKROUTE'");
                                    }
                                    if (tRouteId == "")
                                    {
                                        // The count is tested before reading the Id, so repeated
                                        // saves reuse the existing 'N/A' route instead of
                                        // inserting another.
                                        tUnknownRouteId = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM ROUTEMASTER WHERE Name ='N/A'");
                                        if (tUnknownRouteId != null && tUnknownRouteId != "")
                                        {
                                            if (Int32.Parse(tUnknownRouteId.ToString()) == 0)
                                            {
                                                // No column list is given, so the three values fill
                                                // RouteMaster's columns in table order.
                                                sqry = "Insert Into RouteMaster Values ('N/A','N/A','true')";
                                                cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], sqry);
                                            }
                                            tUnknownRouteId = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT Id FROM ROUTEMASTER WHERE Name ='N/A'");
                                            if (tUnknownRouteId != null && tUnknownRouteId != "")
                                            {
                                                tRouteId = tUnknownRouteId.ToString();
                                            }
                                            sqry = "Insert Into Settings Values ('UNKROUTE'," + tRouteId + ")";
                                            cmGen.ExecuteSQLStmt(ConfigurationManager.AppSettings["ConnectionString"], sqry);
                                        }
                                    }

                                    // The INSERT for ROUTEOUTLETMASTER adds an OutletId column
                                    // holding tOutletId1 right after the route. The UPDATE list
                                    // changes only the route and leaves the outlet to the helper's
                                    // parameter.
                                    strColumnNames += (dsMain.Tables[i].Columns[n].ColumnName) + ",OutletId,";
                                    strColumnValues += "'" + QuoteSqlText(tRouteId) + "','" + QuoteSqlText(tOutletId1) + "',";
                                    strLogValues += dsMain.Tables[i].Columns[n].ColumnName + " : " + tRouteId + ",";
                                    strValues += dsMain.Tables[i].Columns[n].ColumnName + " = '" + QuoteSqlText(tRouteId) + "',";
                                    /// For Pcustomer
                                    if (dr1.Table.Columns.Contains(dsMain.Tables[i].Columns[n].ColumnName) && !strInsertColumnNames.Contains(dsMain.Tables[i].Columns[n].ColumnName))
                                    {
                                        strInsertColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strInsertColumnValues += "'" + QuoteSqlText(tRouteId) + "',";
                                        strPcustValues += dsMain.Tables[i].Columns[n].ColumnName + " = '" + QuoteSqlText(tRouteId) + "',";
                                    }

                                    // The route name is read through con and DbTrans, so it sees
                                    // rows written earlier in this transaction. It fills PCustomer
                                    // RouteName once.
                                    sqry = "SELECT NAME FROM ROUTEMASTER WHERE ID= ?";
                                    cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                    cmd6.CommandTimeout = 0;
                                    cmd6.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = tRouteId;
                                    o1 = cmd6.ExecuteScalar();
                                    if (o1 != null && o1 != System.DBNull.Value)
                                    { tRouteName = o1.ToString(); }
                                    if (dr1.Table.Columns.Contains("RouteName") && !strInsertColumnNames.Contains("RouteName"))
                                    {
                                        strInsertColumnNames += "RouteName,";
                                        strInsertColumnValues += "'" + QuoteSqlText(tRouteName) + "',";
                                        strPcustValues += "RouteName = '" + QuoteSqlText(tRouteName) + "',";
                                    }
                                    /// For Pcustomer
                                }
                                else
                                {
                                    // For any other column, a non-empty value goes into every
                                    // list. An empty one is written only when its name is in the
                                    // SETTINGS 'MasterColumnWithBlankValue' list; otherwise the
                                    // column is left out of both the INSERT and the UPDATE.
                                    if (dsMain.Tables[i].Rows[j][n].ToString() != "")
                                    {
                                        tUpdValue = dsMain.Tables[i].Rows[j][n].ToString();

                                        strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                        strColumnValues += "'" + QuoteSqlText(tUpdValue) + "',";
                                        strLogValues += dsMain.Tables[i].Columns[n].ColumnName + " : " + tUpdValue + ",";
                                        strValues += dsMain.Tables[i].Columns[n].ColumnName + " = '" + QuoteSqlText(tUpdValue) + "',";
                                    }
                                    else
                                    {
                                        // The setting is read once per empty column. The list is
                                        // upper-cased and wrapped in commas so that only whole
                                        // names match: "Phone,Fax" becomes ",PHONE,FAX,", which
                                        // contains ",FAX," but not ",FAXNO,".
                                        sqry = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                        string Columns = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], sqry);
                                        Columns = Columns.ToUpper();
                                        if (!Columns.StartsWith(","))
                                        { Columns = "," + Columns; }
                                        if (!Columns.EndsWith(","))
                                        { Columns = Columns + ","; }
                                        if (Columns.ToUpper().Contains("," + dsMain.Tables[i].Columns[n].ColumnName.ToUpper() + ","))
                                        {
                                            tUpdValue = dsMain.Tables[i].Rows[j][n].ToString();
                                            strColumnNames += dsMain.Tables[i].Columns[n].ColumnName + ",";
                                            strColumnValues += "'" + QuoteSqlText(tUpdValue) + "',";
                                            strLogValues += dsMain.Tables[i].Columns[n].ColumnName + " : " + tUpdValue + ",";
                                            strValues += dsMain.Tables[i].Columns[n].ColumnName + " = '" + QuoteSqlText(tUpdValue) + "',";
                                        }
                                    }
                                }
                            }

                            // Drops the trailing comma each fragment was built with; an empty
                            // fragment stays empty.
                            if (strColumnNames.Length > 0)
                            {
                                strColumnNames = strColumnNames.Substring(0, strColumnNames.Length - 1);
                            }
                            if (strColumnValues.Length > 0)
                            {
                                strColumnValues = strColumnValues.Substring(0, strColumnValues.Length - 1);
                            }
                            if (strValues.Length > 0)
                            {
                                strValues = strValues.Substring(0, strValues.Length - 1);
                            }
                            if (strLogValues.Length > 0)
                            {
                                strLogValues = strLogValues.Substring(0, strLogValues.Length - 1);
                            }

                            // sqry was reused for lookup SQL during the column loop. Clearing it
                            // keeps the check before ExecuteNonQuery from running a stale cmd6
                            // when no statement is built for this row.
                            sqry = string.Empty;

                            // An empty AreaId or ParentId in the table's first row suppresses
                            // every statement for USERREPORTINGAREA or ORGANIZATIONTREE, because
                            // both the INSERT test (strColumnNames) and the UPDATE test
                            // (strValues) then fail.
                            if (dsMain.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" && dsMain.Tables[i].Rows[0]["AreaId"].ToString() == "")
                            {
                                strColumnNames = "";
                                strValues = "";
                            }
                            if (dsMain.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE" && dsMain.Tables[i].Rows[0]["ParentId"].ToString() == "")
                            {
                                strColumnNames = "";
                                strValues = "";
                            }

                            // Edit mode. Tables that may or may not already have rows for this
                            // customer are counted first. A count of "0" leads to a statement
                            // built by getUpdQuery from the column and value lists; any other
                            // result leads to an update from strValues. The remaining tables are
                            // updated by Id.
                            if (Request.QueryString["Id"] != "" && (Request.QueryString["Id"] != null))
                            {
                                if (dsMain.Tables[i].TableName.ToUpper().Contains("DETAILS") || dsMain.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" || dsMain.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE" || dsMain.Tables[i].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                {
                                    tValue = "";
                                    if (dsMain.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" || dsMain.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE")
                                    {
                                        // USERREPORTINGAREA and ORGANIZATIONTREE are counted by
                                        // tUserId, ROUTEOUTLETMASTER by the outlet Id, and DETAILS
                                        // tables by the customer Id together with the row's
                                        // GroupId.
                                        sqry = getQueryCount(dsMain.Tables[i].TableName);
                                        cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                        cmd6.CommandTimeout = 0;
                                        cmd6.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = tUserId;
                                    }
                                    else if (dsMain.Tables[i].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                    {
                                        sqry = getQuery(dsMain.Tables[i].TableName);
                                        cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                        cmd6.CommandTimeout = 0;
                                        cmd6.Parameters.Add(new OdbcParameter("outletid", OdbcType.VarChar)).Value = (Request.QueryString["Id"].ToString());
                                    }
                                    else
                                    {
                                        sqry = getCountStarQry(dsMain.Tables[i].TableName);
                                        cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                        cmd6.CommandTimeout = 0;
                                        cmd6.Parameters.Add(new OdbcParameter("customerid", OdbcType.VarChar)).Value = (Request.QueryString["Id"].ToString());
                                        cmd6.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dsMain.Tables[i].Rows[j]["GroupId"].ToString();
                                    }

                                    // A null or DBNull count leaves tValue empty. That is not "0",
                                    // so it leads to the update branch.
                                    object o = cmd6.ExecuteScalar();

                                    if (o != null && o != System.DBNull.Value)
                                    { tValue = o.ToString(); }
                                    sqry = string.Empty;
                                    if (tValue == "0")
                                    {
                                        if (strColumnNames != "")
                                        {
                                            // The statement text from getUpdQuery is run without
                                            // parameters, so every value must already be inside
                                            // strColumnValues.
                                            sqry = getUpdQuery(dsMain.Tables[i].TableName, strColumnNames, strColumnValues);
                                            cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                            cmd6.CommandTimeout = 0;
                                          }
                                    }
                                    else if (strValues != "")
                                    {
                                        if (dsMain.Tables[i].TableName.ToUpper() == "USERREPORTINGAREA" || dsMain.Tables[i].TableName.ToUpper() == "ORGANIZATIONTREE")
                                        {
                                            // For these two tables the update binds the query
                                            // string Id as its UserId parameter.
                                            sqry = getqueryUser(dsMain.Tables[i].TableName, strValues);
                                            cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                            cmd6.CommandTimeout = 0;
                                            cmd6.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (Request.QueryString["Id"].ToString());
                                       }
                                        else if (dsMain.Tables[i].TableName.ToUpper() == "ROUTEOUTLETMASTER")
                                        {
                                            sqry = getUpdqryOutlet(dsMain.Tables[i].TableName, strValues);
                                            cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                            cmd6.CommandTimeout = 0;
                                            cmd6.Parameters.Add(new OdbcParameter("outletid", OdbcType.VarChar)).Value = (Request.QueryString["Id"].ToString());
                                        }
                                        else
                                        {
                                            sqry = getUpdQuerygroupid(dsMain.Tables[i].TableName, strValues);
                                            cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                            cmd6.CommandTimeout = 0;
                                            cmd6.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = (Request.QueryString["Id"].ToString());
                                            cmd6.Parameters.Add(new OdbcParameter("groupid", OdbcType.VarChar)).Value = dsMain.Tables[i].Rows[j]["GroupId"].ToString();
                                       }
                                    }
                                }
                                else if (strValues != "")
                                {
                                    // Outside the counted tables, USERMASTER is updated by tUserId
                                    // and every other table by the query string Id. Nothing runs
                                    // when strValues is empty.
                                    if (dsMain.Tables[i].TableName.ToUpper() == "USERMASTER")
                                    {
                                        sqry = getUpdQryId(dsMain.Tables[i].TableName, strValues);
                                        cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                        cmd6.CommandTimeout = 0;
                                        cmd6.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = tUserId;
                                    }
                                    else
                                    {
                                        sqry = getUpdQryId(dsMain.Tables[i].TableName, strValues);
                                        cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                        cmd6.CommandTimeout = 0;
                                        cmd6.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = (Request.QueryString["Id"].ToString());
                                    }
                                }
                            }
                            else
                            {
                                // For a new customer, each row with at least one column becomes a
                                // statement from getInsertQuery; no count is taken.
                                if (strColumnNames != "")
                                {
                                    sqry = getInsertQuery(dsMain.Tables[i].TableName, strColumnNames, strColumnValues);
                                    cmd6 = new OdbcCommand(sqry, con, DbTrans);
                                    cmd6.CommandTimeout = 0;
                                 }
                            }

                            // cmd6 holds this row's statement only when sqry is non-empty.
                            // Otherwise nothing runs and no audit row is written.
                            if (sqry != "" )
                            {
                                cmd6.ExecuteNonQuery();

                                if (strLogValues != "")
                                {
                                    // Each audit entry starts with "Insert <table>" even for
                                    // updates, and it is written in the same transaction, so a
                                    // rollback removes it together with the data change.
                                    // TimeOfChanges is getdate() converted with style 120,
                                    // "yyyy-mm-dd hh:mi:ss".
                                    strLogValues = "Insert " + dsMain.Tables[i].TableName + " through CustomerDetails page with values," + strLogValues;
                                    sqry = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?, ?, ?,convert(varchar,getdate(),120))";
                                    spOdbcCommandState = new OdbcCommand(sqry, con, DbTrans);
                                    spOdbcCommandState.CommandTimeout = 0;
                                    spOdbcCommandState.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                                    spOdbcCommandState.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = ((string)Session["UserId"]);
                                    spOdbcCommandState.Parameters.Add(new OdbcParameter("LogOfChanges", OdbcType.VarChar)).Value = strLogValues;
                                    spOdbcCommandState.ExecuteNonQuery();
                                }

                                sqry = string.Empty;
                            }
                        }
                    }
                    // The master tables are committed before PCustomer is touched. Because DbTrans
                    // is then null, a later exception cannot roll them back.
                    DbTrans.Commit();
                    DbTrans = null;
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }

                    // LogEntry receives the refreshed dtMasterInfo and the customer Id only after
                    // the commit has succeeded.
                    LogEntry(dtMasterInfo, tOutletId1, "");
                    sqry = string.Empty;
                    // Final PCustomer pass: each PCustomer column not yet in the insert list is
                    // taken from dr1, with PARTYHISTORY composed from the form. The check looks
                    // for the name followed by a comma, matching how names were appended.
                    for (Int32 j = 0; j < dtpcust.Columns.Count; j++)
                    {
                        if (!strInsertColumnNames.Contains(dtpcust.Columns[j].ColumnName + ","))
                        {
                            if (dtpcust.Columns[j].ColumnName.ToUpper() == "PARTYHISTORY")
                            {
                                strInsertColumnNames += dtpcust.Columns[j].ColumnName + ",";
                                // PARTYHISTORY is the name without "(CLOSED)", the area, the
                                // licence type text and the licence number, joined by underscores.
                                // Names longer than 25 characters become the first 12 characters,
                                // "..." and the last 10, which is 25 in all: a 30-character name
                                // keeps characters 1–12 and 21–30.
                                int max = 25;
                                string partyHistory = string.Empty;
                                tSubGroupNameUpdate = txtName.Text;
                                if (tSubGroupNameUpdate.Contains("(CLOSED)"))
                                {
                                        tSubGroupNameUpdate = tSubGroupNameUpdate.Substring(0, (tSubGroupNameUpdate.Length - 8));
                                }
                                if (tSubGroupNameUpdate.Length > max)
                                {
                                    partyHistory = tSubGroupNameUpdate.Trim().Substring(0, (max - 13)) + "..." + tSubGroupNameUpdate.Trim().Substring(tSubGroupNameUpdate.Trim().Length - 10, 10) + "_" + txtAreaName.Text + "_" + ddlLicType.SelectedItem.Text + "_" + txtLicNo.Text;
                                }
                                else
                                {
                                    partyHistory = tSubGroupNameUpdate.Trim() + "_" + txtAreaName.Text + "_" + ddlLicType.SelectedItem.Text + "_" + txtLicNo.Text;
                                }
                                strInsertColumnValues += "'" + QuoteSqlText(partyHistory) + "',";
                            }

                            // Non-empty dr1 values go into both the insert and update lists. Empty
                            // ones go only into the insert list, and only when named in
                            // MasterColumnWithBlankValue, which is read once per empty column as
                            // in the write pass.
                            if (dtpcust.Rows[0][j].ToString() != "")
                            {
                                strInsertColumnNames += dtpcust.Columns[j].ColumnName + ",";
                                strInsertColumnValues += "'" + QuoteSqlText(dtpcust.Rows[0][j].ToString()) + "',";
                                strPcustValues += dtpcust.Columns[j].ColumnName + " = '" + QuoteSqlText(dtpcust.Rows[0][j].ToString()) + "',";
                            }
                            else
                            {
                                sqry = "select Name from settings where Id = 'MasterColumnWithBlankValue'";
                                string Columns = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], sqry);
                                Columns = Columns.ToUpper();
                                if (!Columns.StartsWith(","))
                                { Columns = "," + Columns; }
                                if (!Columns.EndsWith(","))
                                { Columns = Columns + ","; }
                                if (Columns.Contains("," + dtpcust.Columns[j].ColumnName.ToUpper() + ","))
                                {
                                    strInsertColumnNames += dtpcust.Columns[j].ColumnName + ",";
                                    strInsertColumnValues += "'" + QuoteSqlText(dtpcust.Rows[0][j].ToString()) + "',";
                                }
                            }
                        }
                    }
                    if (strInsertColumnNames.Length > 0)
                    {
                        strInsertColumnNames = strInsertColumnNames.Substring(0, strInsertColumnNames.Length - 1);
                    }
                    if (strInsertColumnValues.Length > 0)
                    {
                        strInsertColumnValues = strInsertColumnValues.Substring(0, strInsertColumnValues.Length - 1);
                    }
                    if (strPcustValues.Length > 0)
                    {
                        strPcustValues = strPcustValues.Substring(0, strPcustValues.Length - 1);
                    }

                    // Edit mode writes PCustomer only when strPcustValues has something to set. It
                    // inserts when the first count found no PCustomer row and updates by
                    // CustomerId otherwise. A new customer inserts whenever any PCustomer column
                    // was collected.
                    if (Request.QueryString["Id"] != "" && (Request.QueryString["Id"] != null))
                    {
                        if (strPcustValues != "")
                        {
                            // Edit mode builds the insert with getInsertQryPcust, while a new
                            // customer uses InsertQueryPcust further down.
                            if (Int32.Parse(strDataExists) == 0)
                            {
                                sqry = getInsertQryPcust(strInsertColumnNames, strInsertColumnValues);
                                cmd6 = new OdbcCommand(sqry, myconn);
                                cmd6.CommandTimeout = 0;
                                // With a PartyId, the SelrarenNewParty row gets tCustomerId1 as
                                // its targetId. This runs on con without a transaction and before
                                // the PCustomer statement executes, and an inline script clicks
                                // btnCancel in the opener window. con was closed after the commit,
                                // so it is reopened here, and the finally block closes it.
                                if (!string.IsNullOrEmpty(Request.QueryString["PartyId"]))
                                {
                                        con.Open();
                                        String targetlead = "UPDATE SelrarenNewParty set targetId = ? where partyid = ?";
                                        spOdbcCommandState = new OdbcCommand(targetlead, con);
                                        spOdbcCommandState.CommandTimeout = 0;
                                        spOdbcCommandState.Parameters.Add(new OdbcParameter("targetId", OdbcType.VarChar)).Value = tCustomerId1;
                                        spOdbcCommandState.Parameters.Add(new OdbcParameter("partyid", OdbcType.VarChar)).Value = Request.QueryString["partyid"].ToString();
                                        int result =  spOdbcCommandState.ExecuteNonQuery();
                                         Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnCancel').click();} </script>");
                                }
                            }
                            else
                            {
                                // The update binds the query string Id as CustomerId, so it
                                // touches only the customer being edited.
                                sqry = getUpdateQryPcust(strPcustValues);
                                cmd6 = new OdbcCommand(sqry, myconn);
                                cmd6.CommandTimeout = 0;
                                cmd6.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = (Request.QueryString["Id"].ToString());
                            }
                        }
                    }
                    else if (strInsertColumnNames != "")
                    {
                        sqry = InsertQueryPcust(strInsertColumnNames, strInsertColumnValues);
                        cmd6 = new OdbcCommand(sqry, myconn);
                        cmd6.CommandTimeout = 0;

                        // Same SelrarenNewParty step as in edit mode, run before the PCustomer
                        // insert executes.
                        if (!string.IsNullOrEmpty(Request.QueryString["PartyId"]))
                        {
                            con.Open();
                            String targetId = "UPDATE SelrarenNewParty set targetId = ? where partyid = ?";
                            spOdbcCommandState = new OdbcCommand(targetId, con);
                            spOdbcCommandState.CommandTimeout = 0;
                            spOdbcCommandState.Parameters.Add(new OdbcParameter("targetId", OdbcType.VarChar)).Value = tCustomerId1;
                            spOdbcCommandState.Parameters.Add(new OdbcParameter("partyid", OdbcType.VarChar)).Value = Request.QueryString["partyid"].ToString();
                            int result = spOdbcCommandState.ExecuteNonQuery();
                            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnCancel').click();} </script>");
                        }
                    }

                    // The PCustomer statement runs on myconn, outside the committed transaction.
                    if (sqry != "" )
                    {
                        Boolean bln = false;
                        // ExecuteNonQuery returns the number of affected rows. Zero is logged and
                        // shown in lblErrorMsg, but the method still returns true.
                        Int32 intRetVal = cmd6.ExecuteNonQuery();
                        if (intRetVal >= 1)
                        {
                            bln = true;

                        }
                        if (!bln)
                        {
                            exp.WriteToLog("CustomerDetails ASPX.CS, UpdateMaster function.", "Error while updating posted master puser.");
                            lblErrorMsg.Text = "Error while updating posted data,please contact admin.";
                        }
                    }
                }
                else
                {
                    // Without dtMasterInfo in ViewState nothing is read or written, and the method
                    // still returns true.
                    lblErrorMsg.Text = "Error while updating data,please contact admin.";
                    exp.WriteToLog("CustomerDetails ASPX.CS, UpdateMaster function.", "Error while updating data.");
                }
            }
            catch (Exception ex)
            {
                // Both the exception and the last SQL text in sqry are logged. sqry may hold a
                // lookup query rather than the statement that failed.
                exp.WriteToLog("CustomerDetails ASPX.CS, UpdateMaster function", ex.ToString());
                exp.WriteToLog("CustomerDetails ASPX.CS, UpdateMaster function", sqry);
                returnSuccess = false;
                // Rollback covers only the open master transaction. Writes made through cmGen or
                // myconn are not part of it.
                if (DbTrans != null)
                {
                    DbTrans.Rollback();
                }

                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
            finally
            {
                // Closing an OdbcConnection that is already closed does nothing, so both are
                // closed here whichever path was taken.
                con.Close();
                myconn.Close();
            }
            return returnSuccess;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal: O'Brien becomes
        /// O''Brien. A null value is returned as null.
        /// </summary>
        private static string QuoteSqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }



    }
}
