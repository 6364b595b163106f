/*
 * Writes and reads order records over ODBC: received orders with their detail lines, order
 * placements and dispatches. Each master row gets a generated id that later detail rows carry.
 * Every public method opens its own connection from the ConnectionString app setting and records
 * progress in the session under ErrorLocation and ErrorPosition. An OdbcException is logged
 * through exp.WriteToLog rather than rethrown, and the connection is closed in finally.
 * FillDropDown and ExecuteNonQuery run caller-supplied SQL text, while the save methods bind their
 * values as positional parameters, and SavePlacementMaster and SaveDispatchMaster return the id
 * their detail methods take.
 */
using System.Data.Odbc;
using System.Web;
using System.Configuration;
using System.Data;

public class Order
{
    /// <summary>
    /// Logger shared by all methods of this instance; each catch block hands it a location label
    /// and the full exception text.
    /// </summary>
    private Export exp = new Export();
    /// <summary>
    /// Read once when the instance is created; every method connects with this value, and the save
    /// methods also pass it to GenClass.GetNextID.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    /// <summary>
    /// ODBC binds ? markers by position, so parameters must be added in the same order as the
    /// markers appear in the SQL. A null value is sent as an empty string and anything else as its
    /// ToString text.
    /// </summary>
    private static void AddParameter(OdbcCommand cmd, object value)
    {
        cmd.Parameters.AddWithValue("?", value == null ? "" : value.ToString());
    }

    /// <summary>
    /// Runs the given SELECT text and returns its rows, or null after a logged OdbcException, so
    /// callers must check for null before using the table.
    /// </summary>
    public DataTable FillDropDown(string query)
    {

        // These session entries hold the last location and step reached, so a failure can be
        // traced to its stage; HttpContext.Current must be non-null, which ties these methods to a
        // web request.
        HttpContext.Current.Session["ErrorLocation"] = "Order Class, FillDropDown Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Conn = new OdbcConnection();
        try
        {
            Conn.ConnectionString = connectionString;

            DataTable dt = new DataTable();

            OdbcDataAdapter sda = new OdbcDataAdapter(query, Conn);
            // A CommandTimeout of 0 lets the query run with no time limit.
            sda.SelectCommand.CommandTimeout = 0;
            // Fill opens the closed connection itself and closes it again afterwards, so the
            // finally block normally finds it closed.
            sda.Fill(dt);

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            return dt;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Order Class, FillDropDown Function", ex.ToString());
        }
        finally
        {
            if (Conn.State == System.Data.ConnectionState.Open)
            {
                Conn.Close();
            }
        }
        // Reached only after a logged OdbcException; any other exception type propagates to the
        // caller.
        return null;

    }

    /// <summary>
    /// Runs caller-supplied SQL that returns no rows; a failure is logged and swallowed, so the
    /// caller gets no sign that the statement did not run.
    /// </summary>
    public void ExecuteNonQuery(string query)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Order Class, ExecuteNonQuery Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Conn = new OdbcConnection();
        try
        {

            Conn.ConnectionString = connectionString;
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            OdbcCommand com = new OdbcCommand(query, Conn);
            com.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Order Class, ExecuteNonQuery Function", ex.ToString());
        }
        finally
        {
            if (Conn.State == System.Data.ConnectionState.Open)
            {
                Conn.Close();
            }
        }

    }

    /// <summary>
    /// With flag false, creates a new received order plus one detail row per row of dt, and Id is
    /// ignored. With flag true, updates order Id and rebuilds its details. dt needs ItemId, Cases
    /// and Date columns, plus Status when flag is true; a missing column throws an
    /// ArgumentException, which this method does not catch. Each statement runs on its own with no
    /// transaction, so a failure partway leaves the earlier rows in the database.
    /// </summary>
    public void Save(string Id, string Distributorid, string IndentDate, string DispatchDate, string Remark, string Contact, DataTable dt, bool flag)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Order Class, Save Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Conn = new OdbcConnection();
        try
        {

            Conn.ConnectionString = connectionString;
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            string query = "";
            if (!flag)
            {

                HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery Insert For Orderreceivedmaster ";
                GenClass gc = new GenClass();
                // The new id is not returned, so a caller cannot learn the created order's id from
                // this method.
                string nxtId = gc.FillZero(gc.GetNextID(connectionString, "OrderReceivedMaster", "Id"), 15); ;

                // Unlike the update branch, this sets distributorid, which the update never
                // changes afterwards.
                query = "insert into Orderreceivedmaster(id,distributorid,indentdate,dispatchdate,remarks, contact) values(?,?,?,?,?,?)";
                OdbcCommand com = new OdbcCommand(query, Conn);
                AddParameter(com, nxtId);
                AddParameter(com, Distributorid);
                AddParameter(com, IndentDate);
                AddParameter(com, DispatchDate);
                AddParameter(com, Remark);
                AddParameter(com, Contact);
                com.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Insert For Orderreceivedmaster ";

                foreach (DataRow dr in dt.Rows)
                {

                    HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery Insert For Orderreceiveddetails ";
                    // No column list, so the four values fill the table's columns in declared
                    // order: order id, item, cases, date.
                    query = "insert into Orderreceiveddetails values(?,?,?,?)";

                    com = new OdbcCommand(query, Conn);
                    AddParameter(com, nxtId);
                    AddParameter(com, dr["ItemId"].ToString());
                    AddParameter(com, dr["Cases"].ToString());
                    AddParameter(com, dr["Date"].ToString());
                    com.ExecuteNonQuery();
                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Insert For Orderreceiveddetails ";
                }
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery Update For orderreceivedmaster ";

                // The five markers bind in order, with Id last for the where clause.
                query = "update orderreceivedmaster set indentdate=?,DispatchDate=?,Remarks=?,Contact=? where id=?";
                OdbcCommand com1 = new OdbcCommand(query, Conn);
                AddParameter(com1, IndentDate);
                AddParameter(com1, DispatchDate);
                AddParameter(com1, Remark);
                AddParameter(com1, Contact);
                AddParameter(com1, Id);
                com1.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Update For orderreceivedmaster ";

                HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery Delete For orderreceiveddetails";

                // Deletes this order's detail rows except those whose orderid+itemid concatenation
                // equals id+itemid of a row in the join of orderplacedmaster and
                // orderplaceddetails. For example, orderid A1 with itemid B2 gives A1B2, and that
                // row survives only if A1B2 appears in the join.
                query = "delete orderreceiveddetails from orderreceiveddetails  where orderid=? and orderid+itemid not in(select id+itemid from orderplacedmaster,orderplaceddetails where orderplacedmaster.id=orderplaceddetails.orderid)";
                com1 = new OdbcCommand(query, Conn);
                AddParameter(com1, Id);
                com1.ExecuteNonQuery();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Delete For orderreceiveddetails";

                foreach (DataRow dr in dt.Rows)
                {
                    // Only rows whose Status text is exactly "0" are inserted; rows with any other
                    // Status are left out of this loop.
                    if (dr["Status"].ToString() == "0")
                    {
                        HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery Insert For Orderreceiveddetails ";
                        query = "insert into Orderreceiveddetails values(?,?,?,?)";
                        com1 = new OdbcCommand(query, Conn);
                        AddParameter(com1, Id);
                        AddParameter(com1, dr["ItemId"].ToString());
                        AddParameter(com1, dr["Cases"].ToString());
                        AddParameter(com1, dr["Date"].ToString());
                        com1.ExecuteNonQuery();

                        HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Insert For Orderreceiveddetails ";
                    }
                }
            }

        }
        catch (OdbcException ex)
        {
            // Logged and swallowed; statements that already ran before the failure stay applied.
            exp.WriteToLog("Order Class, Save Function", ex.ToString());
        }
        finally
        {
            if (Conn.State == System.Data.ConnectionState.Open)
            {
                Conn.Close();
            }
        }

    }

    /// <summary>
    /// Returns the new placement id for use with SavePlacementDetails. If the insert fails, an
    /// empty string is returned.
    /// </summary>
    public string SavePlacementMaster(string OrderRecvId, string DistilleryId, string Date, string Remarks)
    {
        string nxtId = "";

        HttpContext.Current.Session["ErrorLocation"] = "Order Class, SavePlacementMaster Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        GenClass gc = new GenClass();

        OdbcConnection Conn = new OdbcConnection();
        try
        {
            // The id is computed before the connection opens. If GetNextID throws anything other
            // than an OdbcException, it propagates and no row is inserted.
            nxtId = gc.FillZero(gc.GetNextID(connectionString, "OrderPlacedMaster", "Id"), 15);
            // Five positional values in table column order: new id, received-order id, distillery,
            // date, remarks.
            string query = "insert into orderplacedmaster values(?,?,?,?,?)";

            Conn.ConnectionString = connectionString;
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            OdbcCommand com = new OdbcCommand(query, Conn);
            AddParameter(com, nxtId);
            AddParameter(com, OrderRecvId);
            AddParameter(com, DistilleryId);
            AddParameter(com, Date);
            AddParameter(com, Remarks);
            com.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Order Class, SavePlacementMaster Function", ex.ToString());
            // nxtId was already assigned before the insert failed, so it is cleared here;
            // otherwise the caller would receive an id that has no saved row.
            nxtId = "";
        }
        finally
        {
            if (Conn.State == System.Data.ConnectionState.Open)
            {
                Conn.Close();
            }
        }
        return nxtId;
    }

    /// <summary>
    /// Inserts one placement line with a connection of its own per call. A failure is only logged,
    /// so a caller saving several lines can end up with some of them missing and no way to tell.
    /// </summary>
    public void SavePlacementDetails(string OrderId, string ItemId, string Qty)
    {

        HttpContext.Current.Session["ErrorLocation"] = "Order Class, SavePlacementDetails Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Conn = new OdbcConnection();
        try
        {

            Conn.ConnectionString = connectionString;
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            string query = "insert into OrderPlacedDetails values(?,?,?)";
            OdbcCommand com = new OdbcCommand(query, Conn);
            AddParameter(com, OrderId);
            AddParameter(com, ItemId);
            AddParameter(com, Qty);
            com.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Order Class, SavePlacementDetails Function", ex.ToString());
        }
        finally
        {
            if (Conn.State == System.Data.ConnectionState.Open)
            {
                Conn.Close();
            }
        }

    }

    /// <summary>
    /// Returns the new dispatch id, or an empty string when the insert fails.
    /// </summary>
    public string SaveDispatchMaster(string OrderPlacedId, string DistilleryId, string DistributorId, string Date, string Remarks)
    {

        HttpContext.Current.Session["ErrorLocation"] = "Order Class, SaveDispatchMaster Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Conn = new OdbcConnection();
        string nxtId = "";
        try
        {
            GenClass gc = new GenClass();
            // Same id scheme as the other masters, computed before connecting, against the
            // DispatchMaster table.
            nxtId = gc.FillZero(gc.GetNextID(connectionString, "DispatchMaster", "Id"), 15);

            // Six positional values: new id, placed-order id, distillery, distributor, date,
            // remarks.
            string query = "insert into dispatchmaster values(?,?,?,?,?,?)";

            Conn.ConnectionString = connectionString;
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            OdbcCommand com = new OdbcCommand(query, Conn);
            AddParameter(com, nxtId);
            AddParameter(com, OrderPlacedId);
            AddParameter(com, DistilleryId);
            AddParameter(com, DistributorId);
            AddParameter(com, Date);
            AddParameter(com, Remarks);
            com.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Order Class, SaveDispatchMaster Function", ex.ToString());
            // Cleared for the same reason as in SavePlacementMaster: no id is returned for a row
            // that was not saved.
            nxtId = "";
        }
        finally
        {
            if (Conn.State == System.Data.ConnectionState.Open)
            {
                Conn.Close();
            }
        }
        return nxtId;
    }

    /// <summary>
    /// Inserts one dispatch line with three positional values; a failure is logged, not thrown, so
    /// the caller cannot tell whether the line was saved.
    /// </summary>
    public void SaveDispatchDetails(string OrderId, string ItemId, string Qty)
    {

        HttpContext.Current.Session["ErrorLocation"] = "Order Class, SaveDispatchDetails Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcConnection Conn = new OdbcConnection();
        try
        {
            Conn.ConnectionString = connectionString;
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            string query = "insert into DispatchDetails values(?,?,?)";
            OdbcCommand com = new OdbcCommand(query, Conn);
            AddParameter(com, OrderId);
            AddParameter(com, ItemId);
            AddParameter(com, Qty);
            com.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Order Class, SaveDispatchDetails Function", ex.ToString());
        }
        finally
        {
            if (Conn.State == System.Data.ConnectionState.Open)
            {
                Conn.Close();
            }
        }

    }

}
