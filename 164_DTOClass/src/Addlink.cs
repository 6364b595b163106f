using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Security.Cryptography;


public partial class Addlink
{
    /// <summary>
    /// Logger whose WriteToLog is called from every catch block below; depending on the method it
    /// receives either the exception message or the full exception text.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    public Addlink()
    {
    }

    /// <summary>
    /// Binds each value in order as an unnamed parameter. ODBC matches parameters to ? markers by
    /// position only, so values must be passed in the same order as the ? marks appear in the SQL.
    /// A null value is bound as an empty string, so this helper never sends DBNull.
    /// </summary>
    private static void AddParameters(OdbcCommand command, params object[] values)
    {
        foreach (object value in values)
            command.Parameters.AddWithValue("?", value ?? "");
    }

    /// <summary>
    /// Escapes a value for use inside a single-quoted SQL literal by doubling each apostrophe, e.g.
    /// a'b becomes a''b; null becomes an empty string. The caller must add the surrounding quotes
    /// itself.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    #region Fill Function Started
    /// <summary>
    /// Returns a DataSet with one table named after TableName, holding each row's id and the
    /// matching usermaster name as contactperson, ordered by that name. TableName is placed
    /// directly into the SQL text, so it must be a plain table name that has a userid column. On an
    /// OdbcException the error is logged and the DataSet is still returned, possibly without the
    /// table.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName)
    {
        DataSet ds = new DataSet();
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Fill Frop Down Function";
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            conn.Open();
            HttpContext.Current.Session["Error Position"] = "After Connection Open";
            string sql = "Select " + TableName + ".id,usermaster.name as contactperson from " + TableName + ",usermaster where usermaster.id=" + TableName + ".userid order by usermaster.name";
            OdbcDataAdapter destAdp = new OdbcDataAdapter(sql, conn);
            // A CommandTimeout of 0 lets the query run with no time limit; the same setting is
            // used on every adapter in this class.
            destAdp.SelectCommand.CommandTimeout = 0;
            destAdp.Fill(ds, TableName);
            HttpContext.Current.Session["Error Position"] = "After Filling DataSet";
            // Closed here on success; the finally block closes only while the state is still Open,
            // which covers a failure part way through.
            conn.Close();
        }
        catch (OdbcException exc) { exp.WriteToLog("AddLink Class, FillDropDown Function ", exc.Message); }
        finally { if (conn.State == System.Data.ConnectionState.Open) conn.Close(); }
        return ds;
    }
    #endregion

    #region Fill For The Dropdown , Overloaded Started
    /// <summary>
    /// Runs a SELECT supplied by the caller and stores the result in a table named TableName, so
    /// the caller controls the columns and filters. Logging and the returned DataSet on
    /// OdbcException behave as in the two-argument overload.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName, string query)
    {
        DataSet ds = new DataSet();
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Fill Frop Down Function";
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "Before Creating Connection Object";
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Creating Connection Object";
            OdbcDataAdapter destAdp = new OdbcDataAdapter(query, conn);
            destAdp.SelectCommand.CommandTimeout = 0;
            destAdp.Fill(ds, TableName);
            conn.Close();
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException exc) { exp.WriteToLog("AddLink Class, FillDropDown Function ", exc.Message); }
        finally { if (conn.State == System.Data.ConnectionState.Open) conn.Close(); }
        return ds;
    }
    #endregion

    #region Find Code To Fill In The Items Dropdown, Overloaded Started
    /// <summary>
    /// Returns the first column of the first row of query as an int, e.g. the result of a count(*).
    /// On an OdbcException it logs and returns 0, the same value a zero count gives.
    /// </summary>
    public int FindCode(string connectionString, string query)
    {
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, FindCode Function";
        int id = 0;
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "Before Creating OdbcConnection Object";
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Conection Open";
            OdbcCommand command = new OdbcCommand(query, conn);
            // The unboxing cast accepts only an Int32 result; any exception other than an
            // OdbcException is not caught here and reaches the caller.
            id = (Int32)command.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
        }
        catch (OdbcException exc) { exp.WriteToLog("AddLink Class, FindCode Function ", exc.Message); }
        finally { if (conn.State == System.Data.ConnectionState.Open) conn.Close(); }
        return id;
    }
    #endregion

    #region Find Code To Fill In The Items Dropdown, For Purchases Only Started
    /// <summary>
    /// Reads the first two columns of the first row returned by query into itemcode and
    /// bottlepercase as strings. Both outputs are set to empty strings first so they are defined if
    /// an OdbcException occurs. The query must return at least one row with two columns, because
    /// Rows[0] is read without a check.
    /// </summary>
    public void FindCode(string connectionString, string query, out string itemcode, out string bottlepercase)
    {
        itemcode = "";
        bottlepercase = "";
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, FindCode Function";
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Before Creating OdbcConnection Object";
            conn.Open();
            HttpContext.Current.Session["ErrorLocation"] = "After Connection Open";
            DataSet ds = new DataSet();
            OdbcDataAdapter destAdp = new OdbcDataAdapter(query, conn);
            destAdp.SelectCommand.CommandTimeout = 0;
            destAdp.Fill(ds, "ItemLink");
            HttpContext.Current.Session["ErrorLocation"] = "After Filling DataSet For ItemLink";
            itemcode = ds.Tables["ItemLink"].Rows[0].ItemArray[0].ToString();
            bottlepercase = ds.Tables["ItemLink"].Rows[0].ItemArray[1].ToString();
            destAdp.Dispose();
            conn.Close();
            HttpContext.Current.Session["ErrorLocation"] = "After Connection Close";
        }
        catch (OdbcException exc) { exp.WriteToLog("AddLink Class, FindCode Function", exc.ToString()); }
        finally { if (conn.State == System.Data.ConnectionState.Open) conn.Close(); }
    }

    #endregion

    #region Update Function Started
    /// <summary>
    /// Runs three phases: (1) a transaction that inserts or retargets the supplierlink row and
    /// commits; (2) a second transaction that moves each resolvable unlinkedpurchases row into
    /// purchases and commits once after the loop; (3) after the connection is closed, a reopen and
    /// an untransacted update of supplierid on purchases. Phase 1 commits before phase 2 starts, so
    /// a failure in phase 2 undoes only the purchase moves. A phase 1 failure is logged and rolled
    /// back, and phase 2 still runs.
    /// </summary>
    public void Update(string distId, string suppCode, string suppId, string suppName, string licNo, string licTyp, string connectionString)
    {
        string newsuppcode = "";
        OdbcTransaction tran = null;
        OdbcCommand command;

        string sql = "select count(*) from supplierlink where code=?";
        OdbcConnection conn = null;
        conn = new OdbcConnection(connectionString);
        try
        {
           HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Update Function";
           HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
           conn.Open();
           HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
           // ReadUncommitted lets the count below see rows written by other transactions that have
           // not yet committed.
           tran = conn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
           HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
           command = new OdbcCommand(sql, conn, tran);
           AddParameters(command, suppCode);
           // The count of supplierlink rows with this code decides between insert and update; the
           // cast expects an Int32 result.
           int valtobereturned = (Int32)command.ExecuteScalar();
           HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
           {
              try
              {
                 object[] values;
                 // With no existing row, a full row is inserted; its values map to supplierlink's
                 // columns by position, as no column list is given. Otherwise only TargetId is
                 // replaced, and only on the row matching both code and distributor.
                 if (valtobereturned == 0)
                 {
                    sql = "insert into supplierlink values(?,?,?,?)";
                    values = new object[] { distId, suppCode, suppName, suppId };
                 }
                 else
                 {
                    sql = "update supplierlink set TargetId=? where code =? and distributorid=?";
                    values = new object[] { suppId, suppCode, distId };
                 }
                 command = new OdbcCommand(sql, conn, tran);
                 AddParameters(command, values);
                 command.ExecuteNonQuery();
                 HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar For Insert SupplierLink";
                 tran.Commit();
              }
              catch (OdbcException e1){
                  exp.WriteToLog("AddLink Class, Update Function", e1.Message.ToString());
                  // This rollback covers phase 1 only; execution continues into the purchase phase
                  // below.
                  tran.Rollback();
              }
           }
           #region Purchase part of the Link

           // A new transaction is needed because the first one has already been committed or
           // rolled back.
           tran = conn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
           // The unlinked rows are read on a second connection and the DataSet is filled
           // completely before any insert or delete, so the loop works on a snapshot and these
           // reads are not part of tran.
           OdbcConnection conn1 = new OdbcConnection(connectionString);
           conn1.Open();
           HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Conn1";
           sql = "select * from unlinkedpurchases where distributorid=? and supplierCode=?";
           OdbcDataAdapter destAdp = new OdbcDataAdapter(sql, conn1);
           AddParameters(destAdp.SelectCommand, distId, suppCode);
           DataSet ds = new DataSet();
           destAdp.SelectCommand.CommandTimeout = 0;
           destAdp.Fill(ds, "UnlinkedPurchases");
           conn1.Close();
           HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For UnlinkedPurchases";
           // dr[0] to dr[9] are distributor, voucher number, voucher date, supplier code, item
           // code, purchase quantity, free quantity, bill number, bill date and bottles per case,
           // as matched by the delete below. Rows for which fnCheckAvailability returns an empty
           // string stay in unlinkedpurchases.
           foreach (DataRow dr in ds.Tables["UnlinkedPurchases"].Rows)
           {
               // newsuppcode is declared outside the loop, so after the loop it holds the supplier
               // code of the last row read, or stays empty if there were none; phase 3 uses that
               // value.
               newsuppcode = dr[3].ToString();
               string newitemcode = dr[4].ToString();
               string avail = fnCheckAvailability(connectionString, "SupplierLink", distId, newsuppcode, newitemcode);
               if (avail != "")
               {
                   // The availability string is read as fixed 15-character fields: the first 15
                   // characters are the supplier id, and characters 15 to 29 are the item id when
                   // the string is longer. E.g. a 30-character result splits into two 15-character
                   // ids, while a 15-character result yields the same value for both.
                   string newSuppid = avail.Substring(0, 15);
                   string newitemid;
                   if (avail.Length > 15)
                       newitemid = avail.Substring(15, 15);
                   else
                       newitemid = avail.Substring(0, 15);
                   // Both dates pass through Change before use, and the delete below uses the same
                   // converted text, so the insert and the delete see identical values.
                   string newvoucherdate = Change(dr[2].ToString());
                   string newbilldate = Change(dr[8].ToString());
                   HttpContext.Current.Session["ErrorPosition"] = "Before Insert Purchases";
                   // Eleven positional values: distributor, voucher number, converted voucher
                   // date, resolved supplier id, resolved item id, the quantities and bill number
                   // copied unchanged, converted bill date, and then the original supplier and
                   // item codes.
                   sql = "insert into purchases values(?,?,?,?,?,?,?,?,?,?,?)";
                   command = new OdbcCommand(sql, conn, tran);
                   AddParameters(command, dr[0].ToString(), dr[1].ToString(), newvoucherdate, newSuppid, newitemid, dr[5].ToString(), dr[6].ToString(), dr[7].ToString(), newbilldate, newsuppcode, newitemcode);
                   command.ExecuteNonQuery();
                   HttpContext.Current.Session["ErrorPosition"] = "After Insert Purchases";
                   // The source row is removed by matching every copied column plus BottlePerCase
                   // (dr[9]), which is not part of the insert. Identical duplicate rows are all
                   // deleted together.
                   sql = "delete unlinkedpurchases where distributorid=? and voucherNumber=? and VoucherDate=? and SupplierCode=? and ItemCode=? and PurchaseQuantity=? and FreeQuantity=? and BillNumber=? and BillDate=? and BottlePerCase=?";
                   command = new OdbcCommand(sql, conn, tran);
                   AddParameters(command, dr[0].ToString(), dr[1].ToString(), newvoucherdate, dr[3].ToString(), dr[4].ToString(), dr[5].ToString(), dr[6].ToString(), dr[7].ToString(), newbilldate, dr[9].ToString());
                   command.ExecuteNonQuery();
                   HttpContext.Current.Session["ErrorPosition"] = "After Delete unlinkedpurchases";
               }
           }
           // A single commit covers every moved row. A failure on any row jumps to the outer
           // catch, which rolls back all moves made in this loop.
           tran.Commit();
           #endregion
        }
        catch (OdbcException e) {
            exp.WriteToLog("AddLink Class, Update Function", e.Message.ToString());
            // tran is whichever transaction was begun last. If the failure came before the first
            // BeginTransaction, tran is null and Rollback throws; that exception is caught below
            // and the original error is logged again.
            try{
                tran.Rollback();
            }
            catch (Exception) {
                HttpContext.Current.Session["ErrorPosition"] = "Try Catch RolBack";
                exp.WriteToLog("AddLink Class, Update Function", e.Message.ToString());
            }
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
        // Runs after the finally above has closed conn, so conn is reopened. FindCode counts
        // purchases for newsuppcode and distId on its own connection; when the count is nonzero,
        // every such row gets supplierid set to suppId, outside any transaction.
        try{
          // Built as literal text because FindCode takes plain SQL; SqlText doubles any apostrophe
          // inside the quoted values.
          sql = "select count(*) from purchases where suppliercode='" + SqlText(newsuppcode) + "' and distributorid ='" + SqlText(distId) + "'";
          int purchaseCount = FindCode(connectionString,sql);
          if (purchaseCount != 0)
          {
               HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery Insert For Purchases";
               sql = "update purchases set supplierid=? where suppliercode=? and distributorid =?";
               conn.Open();
               command = new OdbcCommand(sql, conn);
               AddParameters(command, suppId, newsuppcode, distId);
               command.ExecuteNonQuery();
               HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Insert For Purchases";
           }
        }
        catch (OdbcException exc) { exp.WriteToLog("AddLink Class, Update Function", exc.Message.ToString()); }
        finally { if (conn.State == System.Data.ConnectionState.Open) conn.Close(); }
    }
    #endregion

    #region Delete Function Started
    /// <summary>
    /// Unlinks suppCode for distId: each matching purchases row is copied back into
    /// unlinkedpurchases and deleted in its own transaction, and then the supplierlink rows with
    /// that code are deleted without a transaction. Because each row has its own transaction, a
    /// failing row is rolled back and logged while the other rows still move.
    /// </summary>
    public void Delete(string connectionString, string distId, string suppCode)
    {
        string sql;
        DataSet ds = new DataSet();
        OdbcCommand command;
        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
           HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Delete Function";
           HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
           conn.Open();
           HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
           //Read the Purchases Table and Copy the Data into the UnlinkedPurchases Table
           sql = "select * from purchases where distributorid=? and suppliercode=?";
           OdbcDataAdapter destAdp = new OdbcDataAdapter(sql, conn);
           AddParameters(destAdp.SelectCommand, distId, suppCode);
           destAdp.SelectCommand.CommandTimeout = 0;
           // The whole result is buffered before the loop, so the later deletes on the same
           // connection do not disturb the iteration.
           destAdp.Fill(ds, "Purchases");
           HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Purchases";
           foreach (DataRow y in ds.Tables["Purchases"].Rows)
           {
               // Convert.ToDateTime parses with the current culture; a FormatException from a
               // value that does not parse is not caught by this method.
               DateTime vDate = Convert.ToDateTime(y[2].ToString());
               DateTime bDate = Convert.ToDateTime(y[8].ToString());
               string RetailerLicenceNumber = y[11].ToString();
               string RetailerLicenceType = y[12].ToString();
               DateTime crtDate = Convert.ToDateTime(y[13].ToString());
               string itemcode = "";
               string bottlepercase = "";
               // Looks up the itemlink row whose code equals y[10], the purchase's item code. At
               // least one such row must exist, because Rows[0] is read without a check.
               sql = "select code,bottlepercase from itemlink where code=?";
               destAdp = new OdbcDataAdapter(sql, conn);
               AddParameters(destAdp.SelectCommand, y[10].ToString());
               destAdp.SelectCommand.CommandTimeout = 0;
               // Fill appends to an existing table, so the ItemLink rows from the previous
               // iteration are cleared first; otherwise Rows[0] would keep returning the first
               // purchase's item.
               if (ds.Tables.Contains("ItemLink")) ds.Tables["ItemLink"].Clear();
               destAdp.Fill(ds, "ItemLink");
               HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For ItemLink";
               itemcode = ds.Tables["ItemLink"].Rows[0].ItemArray[0].ToString();
               bottlepercase = ds.Tables["ItemLink"].Rows[0].ItemArray[1].ToString();
               destAdp.Dispose();

               // One transaction per purchase row makes the copy and the delete succeed or fail
               // together.
               OdbcTransaction tran = conn.BeginTransaction();
               try
               {
                  HttpContext.Current.Session["ErrorPosition"] = "Before Insert unlinkedpurchases";
                  sql = "insert into unlinkedpurchases values(?,?,?,?,?,?,?,?,?,?,?,?,?)";
                  command = new OdbcCommand(sql, conn, tran);
                  // Dates are written as dd-MMM-yyyy text (day, abbreviated month name, four-digit
                  // year). Supplier and item codes come from y[9] and y[10], bottles per case from
                  // the itemlink lookup, and the licence columns and crtDate follow.
                  AddParameters(command, y[0].ToString(), y[1].ToString(), vDate.ToString("dd-MMM-yyyy"), y[9].ToString(), y[10].ToString(), y[5].ToString(), y[6].ToString(), y[7].ToString(), bDate.ToString("dd-MMM-yyyy"), bottlepercase, RetailerLicenceNumber, RetailerLicenceType, crtDate.ToString("dd-MMM-yyyy"));
                  command.ExecuteNonQuery();
                  command.Dispose();
                  HttpContext.Current.Session["ErrorPosition"] = "Before Insert unlinkedpurchases";
                  HttpContext.Current.Session["ErrorPosition"] = "Before Delete Purchases";
                  // The delete matches the row's supplierid and itemid. The voucher and bill dates
                  // are passed as DateTime.ToString() text in the current culture's default
                  // format, and itemcode comes from the itemlink lookup.
                  sql = "delete purchases where distributorid=? and supplierid=? and itemid =? and vouchernumber=?" +
                      " and voucherdate=? and PurchaseQuantity=? and FreeQuantity=? and BillNumber=?" +
                      " and BillDate =? and suppliercode=? and itemcode=?";
                  command = new OdbcCommand(sql, conn, tran);
                  AddParameters(command, distId, y[3].ToString(), y[4].ToString(), y[1].ToString(), vDate.ToString(), y[5].ToString(), y[6].ToString(), y[7].ToString(), bDate.ToString(), suppCode, itemcode);
                  command.ExecuteNonQuery();
                  command.Dispose();
                  HttpContext.Current.Session["ErrorPosition"] = "After Delete Purchases";
                  tran.Commit();
               }
               catch (OdbcException ek) {
                  exp.WriteToLog("AddLink Class, Delete Function", ek.Message.ToString());
                  // Only this row's copy and delete are undone; the loop continues with the next
                  // row.
                  tran.Rollback();
               }
           }

           HttpContext.Current.Session["ErrorPosition"] = "Before Delete supplierlink";
           // Runs even if some rows failed above, and matches on code alone, so supplierlink rows
           // with this code are removed whatever their distributor.
           sql = "delete supplierlink where code=?";
           command = new OdbcCommand(sql, conn);
           AddParameters(command, suppCode);
           command.ExecuteNonQuery();
           HttpContext.Current.Session["ErrorPosition"] = "After Delete supplierlink";
        }
        catch (OdbcException e) { exp.WriteToLog("AddLink Class, Delete Function", e.ToString()); }
        finally { if (conn.State == System.Data.ConnectionState.Open) conn.Close(); }
    }
    #endregion

    #region Fill The Data View To Display Started
    /// <summary>
    /// Builds a DataView of all customers for display, with three columns: Details is the padded
    /// summary string, Licence is the licence type name joined to the licence number, and id is the
    /// customer id. Returns null when an OdbcException was caught.
    /// </summary>
    public DataView Fill(string connectionString, string TableName)
    {
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Fill Function ";
        string sql, val;
        string retCode = "";
        OdbcConnection conn;
        OdbcDataAdapter destAdp;
        DataTable destTab = new DataTable();
        DataRow destRow;
        DataSet srcDs = new DataSet();
        DataView destDv = null;
        conn = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataColumn";
            // Column order matters: destRow[0], [1] and [2] below write Details, Licence and id by
            // index.
            destTab.Columns.Add(new DataColumn("Details", typeof(string)));
            destTab.Columns.Add(new DataColumn("Licence", typeof(string)));
            destTab.Columns.Add(new DataColumn("id", typeof(string)));
            HttpContext.Current.Session["ErrorPosition"] = "After Adding DataColumn";
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            // Area and licence-type names both come from subgroupmaster and are told apart by
            // groupid.
            sql = "select id,name from subgroupmaster where groupid='AREA'";
            destAdp = new OdbcDataAdapter(sql, conn);
            destAdp.SelectCommand.CommandTimeout = 0;
            destAdp.Fill(srcDs, "Branch");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Branch";
            sql = "select id,name from subgroupmaster where groupid='LICENCETYPE'";
            destAdp = new OdbcDataAdapter(sql, conn);
            destAdp.SelectCommand.CommandTimeout = 0;
            destAdp.Fill(srcDs, "LicenceType");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For LicenceType";
            sql = "select customermaster.id,usermaster.name as contactperson,customermaster.licenceno from customermaster,usermaster where usermaster.id=customermaster.userid order by usermaster.name";
            destAdp = new OdbcDataAdapter(sql, conn);
            destAdp.SelectCommand.CommandTimeout = 0;
            destAdp.Fill(srcDs, "Customer");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Customer";
            sql = "select customerid,subgroupid from customerdetails where groupid='AREA'";
            destAdp = new OdbcDataAdapter(sql, conn);
            destAdp.SelectCommand.CommandTimeout = 0;
            destAdp.Fill(srcDs, "CustomerBranchDetail");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For CustomerBranchDetail";
            sql = "select customerid,subgroupid from customerdetails where groupid='LICENCETYPE'";
            destAdp = new OdbcDataAdapter(sql, conn);
            destAdp.SelectCommand.CommandTimeout = 0;
            destAdp.Fill(srcDs, "CustomerLicenceDetail");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For CustomerLicenceDetail";
            HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataRelation For CustomerBranchRel";
            // Relations.Add creates constraints by default. Customer and subgroupmaster ids must
            // therefore be unique, and every customerdetails customerid and subgroupid must match
            // a parent row; otherwise an ArgumentException, which is not an OdbcException, leaves
            // this method.
            DataRelation CustomerBranchRel = srcDs.Relations.Add("CustomerBranchRel", srcDs.Tables["Customer"].Columns["id"], srcDs.Tables["CustomerBranchDetail"].Columns["customerid"]);
            HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataRelation For CustomerLicenceRel";
            DataRelation CustomerLicenceRel = srcDs.Relations.Add("CustomerLicenceRel", srcDs.Tables["Customer"].Columns["id"], srcDs.Tables["CustomerLicenceDetail"].Columns["customerid"]);
            HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataRelation For BranchRel";
            DataRelation childparentBranchRelation = srcDs.Relations.Add("BranchRel", srcDs.Tables["Branch"].Columns["id"], srcDs.Tables["CustomerBranchDetail"].Columns["subgroupid"]);
            HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataRelation For LicenceRel";
            DataRelation childparentLicenceTypeRelation = srcDs.Relations.Add("LicenceRel", srcDs.Tables["LicenceType"].Columns["id"], srcDs.Tables["CustomerLicenceDetail"].Columns["subgroupid"]);

            // This loop only writes a progress marker; it changes no data.
            foreach (DataRow branchRow in srcDs.Tables["LicenceType"].Rows)
            {
               HttpContext.Current.Session["ErrorPosition"] = "Inside ForEach For LicenceType";
            }

            // Worked example: contactperson ABC with one area North, one licence type L1 and
            // licence number 123 gives a Details value of ABC padded to 50 characters, then -North
            // plus 5 spaces, -L1 plus 8 spaces, then -123; Licence is L1123. A customer with
            // several areas or licence types gets one -name segment for each.
            foreach (DataRow custRow in srcDs.Tables["Customer"].Rows)
            {
               HttpContext.Current.Session["ErrorPosition"] = "Inside ForEach For Customer";
               destRow = destTab.NewRow();
               val = custRow["contactperson"].ToString();
               val = val.PadRight(50, ' ');
               destRow[2] = custRow["id"];
               foreach (DataRow custBranchDetailRow in custRow.GetChildRows(CustomerBranchRel))
               {
                  // GetParentRows follows BranchRel from the customerdetails row back to the
                  // subgroupmaster area row to read its name.
                  foreach (DataRow custBranchRow in custBranchDetailRow.GetParentRows("BranchRel"))
                  {
                     HttpContext.Current.Session["ErrorPosition"] = "Inside ForEach For BranchRel";
                     val += "-";
                     val += custBranchRow["name"].ToString().PadRight(10, ' ');
                  }
               }
               foreach (DataRow custLicenceTypeRow in custRow.GetChildRows(CustomerLicenceRel))
               {
                  foreach (DataRow licenceTypeRow in custLicenceTypeRow.GetParentRows("LicenceRel"))
                  {
                     HttpContext.Current.Session["ErrorPosition"] = "Inside ForEach For LicenceRel";
                     val += "-";
                     val += licenceTypeRow["name"].ToString().PadRight(10, ' ');
                     // retCode is replaced, not appended, by each licence type name, so when a
                     // customer has several types only the last one is kept.
                     retCode = licenceTypeRow["name"].ToString();
                  }
               }
               val += "-";
               // A NULL licenceno appends as an empty string, because DBNull converts to empty
               // text in string concatenation.
               val += custRow["licenceno"];
               retCode += custRow["licenceno"];
               destRow[0] = val;
               destRow[1] = retCode;
               destTab.Rows.Add(destRow);
            }
            destDv = new DataView(destTab);
            // Sorting on Details orders the rows by contact person first, since that is its padded
            // leading segment.
            destDv.Sort = "Details ASC";
            HttpContext.Current.Session["ErrorPosition"] = "After Sorting DataView For Details ASC";
        }
        catch (OdbcException e) {exp.WriteToLog("AddLink Class, Fill Function", e.ToString());}
        finally{if (conn.State == System.Data.ConnectionState.Open)conn.Close();}
        return destDv;
    }
    #endregion

    #region ItemLinkChkBoxListFill Function Started
    /// <summary>
    /// Produces the same flattened view as Fill, but limited to the customers listed in the first
    /// column of linkds's CustomerMaster table, with names read from pcustomer. srcDs refers to the
    /// caller's DataSet itself, so the Branch, LicenceType, Customer and detail tables and the four
    /// relations are added to linkds. linkds must not already hold these relation names, because
    /// Relations.Add rejects duplicates.
    /// </summary>
    public DataView ItemLinkChkBoxListFill(string connectionString, string TableName, DataSet linkds)
    {
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, ItemLinkChkBoxListFill Function";
        string sql, val;
        string retCode = "";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creting Objects";
        OdbcConnection conn;
        OdbcDataAdapter destAdp;
        DataTable destTab = new DataTable();
        DataRow destRow;
        DataView destDv = null;
        DataSet srcDs = new DataSet();
        srcDs = linkds;
        conn = new OdbcConnection(connectionString);
        string tempstr;
        DataRelation CustomerBranchRel, CustomerLicenceRel;
        DataView destDv1;
        try
        {

            tempstr = "";
            // Builds a comma-separated list of quoted ids; e.g. ids A1 and B'2 give 'A1','B''2',
            // which then becomes " in ('A1','B''2')" for the queries below.
            foreach (DataRow custRow in srcDs.Tables["CustomerMaster"].Rows)
            {
                HttpContext.Current.Session["ErrorPosition"] = "ForEach CustomerMaster";
                if (tempstr != "")
                {
                    tempstr += ",";
                    tempstr = tempstr + "'" + SqlText(custRow.ItemArray[0].ToString()) + "'";
                }
                else tempstr = tempstr + "'" + SqlText(custRow.ItemArray[0].ToString()) + "'";
            }
            // An empty CustomerMaster skips the database entirely and returns an empty DataView
            // with no columns.
            if (tempstr != "")
            {
                tempstr = " in (" + tempstr + ")";
                HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataColumn";
                destTab.Columns.Add(new DataColumn("Details", typeof(string)));
                destTab.Columns.Add(new DataColumn("Licence", typeof(string)));
                destTab.Columns.Add(new DataColumn("id", typeof(string)));
                HttpContext.Current.Session["ErrorPosition"] = "After Adding DataColumn";
                conn.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
                sql = "select id,name from subgroupmaster where groupid='AREA'";
                destAdp = new OdbcDataAdapter(sql, conn);
                destAdp.SelectCommand.CommandTimeout = 0;
                destAdp.Fill(srcDs, "Branch");
                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Branch";
                sql = "select id,name from subgroupmaster where groupid='LICENCETYPE'";
                destAdp = new OdbcDataAdapter(sql, conn);
                destAdp.SelectCommand.CommandTimeout = 0;
                destAdp.Fill(srcDs, "LicenceType");
                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For LicenceType";
                // contactperson is the trimmed PARTY, with (CLOSED) appended when isActive is 0.
                // Any other isActive value yields NULL, which reads as an empty string below.
                sql = "select customerid as id,CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end as contactperson,licenceno from pcustomer where customerid " + tempstr + " order by party";
                destAdp = new OdbcDataAdapter(sql, conn);
                destAdp.SelectCommand.CommandTimeout = 0;
                destAdp.Fill(srcDs, "Customer");
                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Customer";
                // Both customerdetails queries use the same id list, so the relations below only
                // meet customers loaded into the Customer table.
                sql = "select customerid,subgroupid from customerdetails where groupid='AREA' and customerid " + tempstr;
                destAdp = new OdbcDataAdapter(sql, conn);
                destAdp.SelectCommand.CommandTimeout = 0;
                destAdp.Fill(srcDs, "CustomerBranchDetail");
                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For CustomerBranchDetail";
                sql = "select customerid,subgroupid from customerdetails where groupid='LICENCETYPE' and customerid " + tempstr;
                destAdp = new OdbcDataAdapter(sql, conn);
                destAdp.SelectCommand.CommandTimeout = 0;
                destAdp.Fill(srcDs, "CustomerLicenceDetail");
                HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For CustomerLicenceDetail";
                HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataRelation For CustomerBranchRel";
                CustomerBranchRel = srcDs.Relations.Add("CustomerBranchRel", srcDs.Tables["Customer"].Columns["id"], srcDs.Tables["CustomerBranchDetail"].Columns["customerid"]);
                HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataRelation For CustomerLicenceRel";
                CustomerLicenceRel = srcDs.Relations.Add("CustomerLicenceRel", srcDs.Tables["Customer"].Columns["id"], srcDs.Tables["CustomerLicenceDetail"].Columns["customerid"]);
                HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataRelation For BranchRel";
                DataRelation childparentBranchRelation = srcDs.Relations.Add("BranchRel", srcDs.Tables["Branch"].Columns["id"], srcDs.Tables["CustomerBranchDetail"].Columns["subgroupid"]);
                HttpContext.Current.Session["ErrorPosition"] = "Before Adding DataRelation For LicenceRel";
                DataRelation childparentLicenceTypeRelation = srcDs.Relations.Add("LicenceRel", srcDs.Tables["LicenceType"].Columns["id"], srcDs.Tables["CustomerLicenceDetail"].Columns["subgroupid"]);

                foreach (DataRow branchRow in srcDs.Tables["LicenceType"].Rows)
                {
                    HttpContext.Current.Session["ErrorPosition"] = "ForEach For LicenceType";
                }

                foreach (DataRow custRow in srcDs.Tables["Customer"].Rows)
                {
                    HttpContext.Current.Session["ErrorPosition"] = "ForEach For Customer";
                    destRow = destTab.NewRow();
                    val = custRow["contactperson"].ToString();
                    val = val.PadRight(50, ' ');
                    destRow[2] = custRow["id"];
                    foreach (DataRow custBranchDetailRow in custRow.GetChildRows(CustomerBranchRel))
                    {
                        foreach (DataRow custBranchRow in custBranchDetailRow.GetParentRows("BranchRel"))
                        {
                            HttpContext.Current.Session["ErrorPosition"] = "ForEach For BranchRel";
                            val += "-";
                            val += custBranchRow["name"].ToString().PadRight(10, ' ');
                        }
                    }
                    foreach (DataRow custLicenceTypeRow in custRow.GetChildRows(CustomerLicenceRel))
                    {
                        foreach (DataRow licenceTypeRow in custLicenceTypeRow.GetParentRows("LicenceRel"))
                        {
                            HttpContext.Current.Session["ErrorPosition"] = "ForEach For LicenceRel";
                            val += "-";
                            val += licenceTypeRow["name"].ToString().PadRight(10, ' ');
                            retCode = licenceTypeRow["name"].ToString();
                        }
                    }
                    val += "-";
                    val += custRow["licenceno"];
                    retCode += custRow["licenceno"];
                    destRow[0] = val;
                    destRow[1] = retCode;
                    destTab.Rows.Add(destRow);
                }
                HttpContext.Current.Session["ErrorPosition"] = "Before DataView Sorting If True";
                destDv1 = new DataView(destTab);
                destDv1.Sort = "Details ASC";
                HttpContext.Current.Session["ErrorPosition"] = "After DataView Sorting If True";
                // Returning inside try still runs the finally block, so the connection is closed.
                return destDv1;
            }
            else
            {
                destDv1 = new DataView();
                return destDv1;
            }
        }
        catch (OdbcException e) { exp.WriteToLog("AddLink Class, ItemLinkChkBoxListFill Function", e.ToString()); }
        finally { if (conn.State == System.Data.ConnectionState.Open) conn.Close(); }
        // Reached only after a caught OdbcException, so the result is null.
        return destDv;
    }
   #endregion
}
