/*
 * Lets a user view and edit twelve monthly target quantities and extra scheme rates for one outlet
 * and one brand or item in a given year, in a popup window whose selection arrives in the query
 * string. Page_Load reads and checks the query string on every request. On the first load it also
 * fills the month boxes from stored rows and saves, in Session["initial"], which months already
 * have a row. The save handler compares each month's boxes with that flag to choose update, delete
 * or insert, and each write runs a parameterized statement on the shared connection through
 * Execute. If a write fails it is logged and an alert is shown; otherwise the opener is refreshed
 * and the popup closes.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;

public partial class InsertOutletTarget : System.Web.UI.Page
{
    /// <summary>
    /// Per-month flags indexed 1 to 12, with slot 0 unused. A 1 means a row for that month existed
    /// on first load or has been inserted since, so saving updates or deletes it rather than
    /// inserting.
    /// </summary>
    int[] initial = new int[13];
    Target target = new Target();
    Export exp = new Export();

    /// <summary>
    /// Query-string values are reread by Page_Load on every request because instance fields do not
    /// survive a postback. The save handler relies on them being refilled.
    /// </summary>
    string OutletId, OutletCheck, BrandId, ItemId, BrandItemId, VendorId;
    string connectionString, Year, DB, Field, BrandItem, TypeId;
    Boolean Check;
    /// <summary>
    /// Shared reader, reused by Page_Load and by each write method's settings lookup. Each use
    /// closes it before the next one opens.
    /// </summary>
    OdbcDataReader rdr;
    string query, Month, Quantity, Id, brandName;
    /// <summary>
    /// One connection shared by Execute and by Insert's lookup. It is opened and closed around each
    /// command, so it must already be closed whenever Execute is called.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// Set by any write method whose ODBC call fails. btUpdate_Click then shows an alert instead of
    /// closing the window.
    /// </summary>
    bool saveFailed;

    /* doubles single quotes so a value can sit inside an SQL string literal */
    private static string Esc(string value)
    {
        // For example, O'Brien becomes O''Brien. A null passes through as null, which the later
        // string concatenation treats as empty text.
        return value == null ? null : value.Replace("'", "''");
    }

    /* wraps each part of a table or column name in brackets */
    private static string QuoteName(string name)
    {
        // Splits on dots, brackets each part and doubles any closing bracket inside a part, so
        // dbo.OutletTarget becomes [dbo].[OutletTarget]. A null name becomes [].
        return string.Join(".", (name ?? "").Split('.').Select(p => "[" + p.Replace("]", "]]") + "]"));
    }

    /* runs a statement with its values bound as parameters */
    private void Execute(string sql, params object[] values)
    {
        using (OdbcCommand cmd = new OdbcCommand(sql, conn))
        {
            foreach (object value in values)
            {
                // ODBC binds ? markers by position, not by name, so every parameter can share the
                // name @p. Values must be passed in the same order as the markers appear in sql.
                cmd.Parameters.AddWithValue("@p", value);
            }
            conn.Open();
            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                // The connection is closed in finally even when the command throws, so the next
                // call can open it again. An OdbcException still propagates to the caller's catch.
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Runs on every request, postbacks included, so the click handlers always see fields refilled
    /// from the query string. Only the first load reads the database.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        /* getting the connection string from web.config */
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);

        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before Select Query";
        /*retriving values from querystring*/
        OutletId = Request.QueryString["OutletItem"];
        OutletCheck = Request.QueryString["OutletCheck"];
        // Throws if OutletCheck is missing or is not a text form of true or false, which stops the
        // page before anything else runs.
        Check = Convert.ToBoolean(OutletCheck.ToString());
        BrandItem = Request.QueryString["BrandItem"];
        BrandItemId = Request.QueryString["TypeID"];
        VendorId = Request.QueryString["VendorID"];
        Year = Request.QueryString["Year"];
        brandName = Request.QueryString["BrandName"];
        DB = Request.QueryString["DB"];
        Field = Request.QueryString["Field"];
        // Only table OutletTarget with column CustomerId passes, ignoring case. Any other pair
        // ends the request with a 400 before DB or Field reach a query as a bracketed name.
        if (!string.Equals(DB, "OutletTarget", StringComparison.OrdinalIgnoreCase) || !string.Equals(Field, "CustomerId", StringComparison.OrdinalIgnoreCase))  // the table and column Outlet Target opens the page with
            throw new HttpException(400, "Unknown table name.");
        /*assigning overall varibales*/
        lblMode.Text = brandName;

        if (!Page.IsPostBack)
        {
            string table = QuoteName(DB);
            // Month, Quantity and Id hold column names qualified by the bracketed table, for
            // example [OutletTarget].Month.
            Month = table + ".Month";
            Quantity = table + ".Quantity";
            Id = table + ".BrandId";

            try /*Sql Exception Checking*/
            {
                /*If BrandItem=0 it is brand else it is Item*/
                if (BrandItem == "0")
                {
                    // Brand mode filters on BrandId. The values are quote-escaped and placed
                    // inside string literals. The query returns month, quantity and extra scheme
                    // rate in that column order, which the reading loop below depends on.
                    query = "select " + Month + "," + Quantity + "," + table + ".ExtraSchemeRate from " + table + " where " + table + ".BrandId='" + Esc(BrandItemId) + "' and " + table + "." + QuoteName(Field) + "='" + Esc(VendorId) + "' and Year='" + Esc(Year) + "'";
                }
                else
                {
                    // Item mode runs the same query filtered on ItemId instead.
                    query = "select " + Month + "," + Quantity + "," + table + ".ExtraSchemeRate from " + table + " where " + table + ".ItemId='" + Esc(BrandItemId) + "' and " + table + "." + QuoteName(Field) + "='" + Esc(VendorId) + "' and Year='" + Esc(Year) + "'";
                }
                rdr = target.GetTarget(connectionString, query);
                while (rdr.Read())
                {
                    // Column 0 is the month, matched by its text form 1 to 12; any other value is
                    // skipped. A second row for the same month overwrites the boxes filled by the
                    // first.
                    switch (rdr[0].ToString())
                    {
                        case ("1"):
                            txtJan.Text = rdr[1].ToString();
                            txtJanESR.Text = rdr[2].ToString();
                            // Marks January as stored, so saving updates or deletes it instead of
                            // inserting. Each case below does the same for its month.
                            initial[1] = 1;
                            break;
                        case ("2"):
                            txtFeb.Text = rdr[1].ToString();
                            txtFebESR.Text = rdr[2].ToString();
                            initial[2] = 1;
                            break;
                        case ("3"):
                            txtMar.Text = rdr[1].ToString();
                            txtMarESR.Text = rdr[2].ToString();
                            initial[3] = 1;
                            break;
                        case ("4"):
                            txtApr.Text = rdr[1].ToString();
                            txtAprESR.Text = rdr[2].ToString();
                            initial[4] = 1;
                            break;
                        case ("5"):
                            txtMay.Text = rdr[1].ToString();
                            txtMayESR.Text = rdr[2].ToString();
                            initial[5] = 1;
                            break;
                        case ("6"):
                            txtJun.Text = rdr[1].ToString();
                            txtJunESR.Text = rdr[2].ToString();
                            initial[6] = 1;
                            break;
                        case ("7"):
                            txtJul.Text = rdr[1].ToString();
                            txtJulESR.Text = rdr[2].ToString();
                            initial[7] = 1;
                            break;
                        case ("8"):
                            txtAug.Text = rdr[1].ToString();
                            txtAugESR.Text = rdr[2].ToString();
                            initial[8] = 1;
                            break;
                        case ("9"):
                            txtSep.Text = rdr[1].ToString();
                            txtSepESR.Text = rdr[2].ToString();
                            initial[9] = 1;
                            break;
                        case ("10"):
                            txtOct.Text = rdr[1].ToString();
                            txtOctESR.Text = rdr[2].ToString();
                            initial[10] = 1;
                            break;
                        case ("11"):
                            txtNov.Text = rdr[1].ToString();
                            txtNovESR.Text = rdr[2].ToString();
                            initial[11] = 1;
                            break;
                        case ("12"):
                            txtDec.Text = rdr[1].ToString();
                            txtDecESR.Text = rdr[2].ToString();
                            initial[12] = 1;
                            break;
                    }
                }
                rdr.Close();
                // Kept in session because saving happens on a later postback, when the field array
                // is recreated all zero. It is stored only when the read succeeds.
                Session["initial"] = initial;
            }
            catch (OdbcException odbcexp)
            {
                // An ODBC failure is logged and the page still renders with empty boxes.
                exp.WriteToLog("InsertTarget.aspx.cs:In Page_Load Function", odbcexp.ToString());
            }
        }
    }

    /// <summary>
    /// Returns the quantity box text for month 1 to 12, or empty text for any other number.
    /// </summary>
    private string GetQty(int month)
    {
        string qty = "";
        switch (month)
        {
            case (1): qty = txtJan.Text; txtJanESR.Text.ToString(); break;
            case (2): qty = txtFeb.Text; txtFebESR.Text.ToString(); break;
            case (3): qty = txtMar.Text; txtMarESR.Text.ToString(); break;
            case (4): qty = txtApr.Text; txtAprESR.Text.ToString(); break;
            case (5): qty = txtMay.Text; txtMayESR.Text.ToString(); break;
            case (6): qty = txtJun.Text; txtJunESR.Text.ToString(); break;
            case (7): qty = txtJul.Text; txtJulESR.Text.ToString(); break;
            case (8): qty = txtAug.Text; txtAugESR.Text.ToString(); break;
            case (9): qty = txtSep.Text; txtSepESR.Text.ToString(); break;
            case (10): qty = txtOct.Text; txtOctESR.Text.ToString(); break;
            case (11): qty = txtNov.Text; txtNovESR.Text.ToString(); break;
            case (12): qty = txtDec.Text; txtDecESR.Text.ToString(); break;
        }
        return qty;
    }

    /// <summary>
    /// Same month mapping for the extra scheme rate boxes. Together with GetQty, this pair decides
    /// between insert, update and delete.
    /// </summary>
    private string GetQtyESR(int month)
    {
        string qty = "";

        switch (month)
        {
            case (1): qty = txtJanESR.Text; break;
            case (2): qty = txtFebESR.Text; break;
            case (3): qty = txtMarESR.Text; break;
            case (4): qty = txtAprESR.Text; break;
            case (5): qty = txtMayESR.Text; break;
            case (6): qty = txtJunESR.Text; break;
            case (7): qty = txtJulESR.Text; break;
            case (8): qty = txtAugESR.Text; break;
            case (9): qty = txtSepESR.Text; break;
            case (10): qty = txtOctESR.Text; break;
            case (11): qty = txtNovESR.Text; break;
            case (12): qty = txtDecESR.Text.ToString(); break;
        }
        return qty;
    }

    /// <summary>
    /// Overwrites the quantity and extra scheme rate of the stored row for one month.
    /// </summary>
    private void Update(string qty, int mon, string qtyESR)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before update Query";

        string month = mon.ToString();
        var date = Year.Split('-');
        string targetdate = "";
        int dayOfMonth = 0;
        int fyear = Convert.ToInt32(Session["FYear"].ToString());
        /*Target Day from SETTINGS Table*/
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            dayOfMonth = int.Parse(rdr[1].ToString());
        }
        rdr.Close();
        /*Date field in the DistributorPrimaryTarget Table.*/
        if (mon >= fyear)
        {
            if (dayOfMonth == 0)
            {
                dayOfMonth = System.DateTime.DaysInMonth(int.Parse(date[1]), int.Parse(month.PadLeft(2, '0')));
            }
            targetdate = targetdate + date[0] + "-" + month.PadLeft(2, '0') + "-" + dayOfMonth;
        }
        else
        {
            if (dayOfMonth == 0)
            {
                dayOfMonth = System.DateTime.DaysInMonth(int.Parse(date[1]), int.Parse(month.PadLeft(2, '0')));
            }
            targetdate = targetdate + date[1] + "-" + month.PadLeft(2, '0') + "-" + dayOfMonth;
        }
        try
        {
            /* getting the connection string from web.config */
            string query = "";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            // update by brand
            if (BrandItem == "0")
            {
                // DB and Field were checked in Page_Load and are bracketed. The six markers take
                // quantity, rate, vendor, brand or item id, month and year in that order, matching
                // the Execute call below.
                query = "update " + QuoteName(DB) + " set Quantity=?,ExtraSchemeRate=? where " + QuoteName(Field) + "=? and BrandId=? and month=? and Year=?";
            }
            else // update by item
            {
                query = "update " + QuoteName(DB) + " set Quantity=?,ExtraSchemeRate=? where " + QuoteName(Field) + "=? and itemId=? and month=? and Year=?";
            }

            // A null vendor or brand/item id is sent as empty text. A failure sets saveFailed,
            // while the loop in btUpdate_Click carries on with later months.
            Execute(query, qty, qtyESR, VendorId ?? "", BrandItemId ?? "", mon, Year);
            Session["ErrorPosition"] = "After update Query";
        }
        catch (OdbcException odbcexp)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Update Function", odbcexp.ToString());
            saveFailed = true;
        }
    }

    /// <summary>
    /// Removes the stored row for one month. It is chosen when a month that existed on load has
    /// either of its boxes emptied.
    /// </summary>
    private void Delete(string qty, int mon, string qtyESR)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Delete()";
        Session["ErrorPosition"] = "Before delete Query";

        string month = mon.ToString();
        var date = Year.Split('-');
        string targetdate = "";
        int dayOfMonth = 0;
        int fyear = Convert.ToInt32(Session["FYear"].ToString());
        /*Target Day from SETTINGS Table*/
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            dayOfMonth = int.Parse(rdr[1].ToString());
        }
        rdr.Close();
        /*Date field in the DistributorPrimaryTarget Table.*/
        if (mon >= fyear)
        {
            if (dayOfMonth == 0)
            {
                dayOfMonth = System.DateTime.DaysInMonth(int.Parse(date[1]), int.Parse(month.PadLeft(2, '0')));
            }
            targetdate = targetdate + date[0] + "-" + month.PadLeft(2, '0') + "-" + dayOfMonth;
        }
        else
        {
            if (dayOfMonth == 0)
            {
                dayOfMonth = System.DateTime.DaysInMonth(int.Parse(date[1]), int.Parse(month.PadLeft(2, '0')));
            }
            targetdate = targetdate + date[1] + "-" + month.PadLeft(2, '0') + "-" + dayOfMonth;
        }
        try
        {
            /* getting the connection string from web.config */
            string query = "";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            // delete by brand
            if (BrandItem == "0")
            {
                query = "delete " + QuoteName(DB) + " where " + QuoteName(Field) + "=? and BrandId=? and month=? and Year=?";
            }
            else // delete by item
            {
                query = "delete " + QuoteName(DB) + " where " + QuoteName(Field) + "=? and itemId=? and month=? and Year=?";
            }
            // Four markers in order: vendor, brand or item id, month, year.
            Execute(query, VendorId ?? "", BrandItemId ?? "", mon, Year);
            Session["ErrorPosition"] = "After delete Query";
        }
        catch (OdbcException odbcexp)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Delete Function", odbcexp.ToString());
            // A failed delete marks the save as failed, and the month's flag stays 1.
            saveFailed = true;
        }
    }

    /// <summary>
    /// Adds a row for a month that had none. It reads the target day, builds the row's date, looks
    /// up the matching brand or item id in ITEMDETAILS, and then binds all values by position.
    /// </summary>
    private void Insert(string qty, int mon, string qtyESR)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Insert()";
        Session["ErrorPosition"] = "Before Insert Query";

        string month = mon.ToString();
        // Year is expected as two years joined by a hyphen. Without a hyphen, date[1] below throws
        // an index error outside the try, so it is not logged as an ODBC failure.
        var date = Year.Split('-');
        string targetdate = "";
        int dayOfMonth = 0;
        // The session's FYear is compared with the month number to pick which half of Year goes
        // into the date. A missing entry throws here.
        int fyear = Convert.ToInt32(Session["FYear"].ToString());
        /*Target Day from SETTINGS Table*/
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            // Column 1 of the TARGETDAY settings row is the day used in the date. If no row
            // exists, the value stays 0 and the month's length is used instead.
            dayOfMonth = int.Parse(rdr[1].ToString());
        }
        rdr.Close();
        /*Date field in the DistributorPrimaryTarget Table.*/
        if (mon >= fyear)
        {
            if (dayOfMonth == 0)
            {
                dayOfMonth = System.DateTime.DaysInMonth(int.Parse(date[1]), int.Parse(month.PadLeft(2, '0')));
            }
            // Worked example: Year 2023-2024, FYear 4 and no target day. Month 5 is at least 4, so
            // it takes 2023 and gives 2023-05-31. Month 2 goes to the else branch and gives
            // 2024-02-29 from DaysInMonth(2024, 2). The day is not zero-padded, so target day 5
            // gives 2024-02-5.
            targetdate = targetdate + date[0] + "-" + month.PadLeft(2, '0') + "-" + dayOfMonth;
        }
        else
        {
            if (dayOfMonth == 0)
            {
                dayOfMonth = System.DateTime.DaysInMonth(int.Parse(date[1]), int.Parse(month.PadLeft(2, '0')));
            }
            targetdate = targetdate + date[1] + "-" + month.PadLeft(2, '0') + "-" + dayOfMonth;
        }

        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string sql = "";
            // insert by brand
            if (BrandItem == "0")
            {
                // Brand mode needs an item id for the row, taken from ITEMDETAILS where the brand
                // is the subgroup. Item mode needs the brand, taken as the item's subgroup.
                sql = "SELECT ITEMID FROM ITEMDETAILS WHERE ITEMDETAILS.SUBGROUPID=? AND GROUPID='BRAND'";
            }
            else // insert by item
            {
                sql = "SELECT SUBGROUPID FROM ITEMDETAILS WHERE ITEMDETAILS.ITEMID=? AND GROUPID='BRAND'";
            }
            OdbcCommand comm = new OdbcCommand(sql, conn);
            comm.Parameters.AddWithValue("@id", BrandItemId ?? "");
            conn.Open();
            // ExecuteScalar returns the first column of the first row. With no match,
            // Convert.ToString turns the result into empty text, so the row is inserted with an
            // empty id.
            TypeId = Convert.ToString(comm.ExecuteScalar());
            conn.Close();

            if (DB == "DistributorPrimaryTarget")
            {
                BrandId = BrandItem == "0" ? BrandItemId : TypeId;
                sql = "insert into DistributorPrimaryTarget(DistributorId,BrandId,[Year],[Month],Quantity,[Date]) values(?,?,?,?,?,? )";
                Execute(sql, VendorId ?? "", BrandId ?? "", Year, mon, qty, targetdate);
            }
            else
            {
                // No column list is given, so the ten values must follow the table's own column
                // order: outlet, vendor, brand, year, month, quantity, date, item, check flag,
                // rate.
                sql = "insert into " + QuoteName(DB) + " values(?,?,?,?,?,?,?,?,?,?)";
                if (BrandItem == "0")
                {
                    // Brand mode puts the page's id in the brand slot and the looked-up id in the
                    // item slot; the item branch swaps them. Check is stored as the text True or
                    // False.
                    Execute(sql, OutletId ?? "", VendorId ?? "", BrandItemId ?? "", Year, mon, qty, targetdate, TypeId ?? "", Check.ToString(), qtyESR);
                }
                else
                {
                    Execute(sql, OutletId ?? "", VendorId ?? "", TypeId ?? "", Year, mon, qty, targetdate, BrandItemId ?? "", Check.ToString(), qtyESR);
                }
            }
            Session["ErrorPosition"] = "After insert into DistributorPrimaryTarget";
        }
        catch (OdbcException odbcexp)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Insert Function", odbcexp.ToString());
            saveFailed = true;
            // The month is still unsaved, so a second click inserts it again.
            initial[mon] = 0;
        }
    }

    /// <summary>
    /// Walks months 1 to 12 against the flags from the first load. A stored month with both boxes
    /// filled is updated; a stored month with either box empty is deleted. A new month is inserted
    /// only when both boxes are filled; otherwise it is skipped. For example, if January existed
    /// and only its rate box is cleared, January's row is deleted.
    /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        initial = (int[])Session["initial"];
        for (int i = 1; i <= 12; i++)
        {
            if (initial[i] == 1)
            {
                string qty = GetQty(i);
                string qtyESR = GetQtyESR(i);

                if (qty != "" && qtyESR != "")
                {
                    Update(qty, i, qtyESR);
                }
                else
                {
                    Delete(qty, i, qtyESR);
                }
            }
            else
            {
                string qty = GetQty(i);
                string qtyESR = GetQtyESR(i);
                if (qty != "" && qtyESR != "")
                {
                    // The flag is set before the insert, and Insert clears it again if the insert
                    // fails.
                    initial[i] = 1;
                    Insert(qty, i, qtyESR);
                }
            }
        }
        // Any failed write leaves the window open with an alert. Months written before or after
        // the failure stay saved.
        if (saveFailed)
        {
            Response.Write("<script language='javascript' type='text/javascript'> { alert('Target could not be saved.'); }</script>");
            return;
        }
        // On success, clicks the opener's btnSelectedRecord element and then closes this window.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without writing anything that was typed.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
