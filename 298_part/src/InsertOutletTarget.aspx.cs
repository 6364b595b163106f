/*
 * Edits an outlet's monthly sales targets for one brand or item in a popup page. On first load it
 * reads the OutletTarget rows that match the vendor, year and brand or item from the query string,
 * fills twelve pairs of quantity and extra-scheme-rate boxes, and records in a Session array which
 * months already had a row. On save, each month is checked against that array: an existing row is
 * updated when both boxes are filled and deleted when either is blank, and a new month with both
 * boxes filled is inserted. Any failed statement sets a flag that shows an alert instead of
 * refreshing the opener and closing the window.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class InsertOutletTarget : System.Web.UI.Page
{
    string OutletId;
    string OutletCheck;
    string BrandId;
    string ItemId;
    string BrandItemId;
    string VendorId;
    /// <summary>
    /// Indexed by month number, so slot 0 is unused and slots 1 to 12 hold 1 when that month had a
    /// stored row. Each request starts with a fresh zeroed array, so the save handler must reload
    /// it from Session.
    /// </summary>
    private int[] initial = new int[13];
    string connectionString;
    string Year;
    string DB;
    string Field;
    string BrandItem;
    string TypeId;
    /// <summary>
    /// Parsed from the OutletCheck query value and written as text into the ninth column of
    /// inserted rows.
    /// </summary>
    bool Check;
    /// <summary>
    /// Set by Update, Delete or Insert when a statement throws an OdbcException, and checked once
    /// after all twelve months are processed.
    /// </summary>
    bool saveFailed;
    Target target = new Target();
    Export exp = new Export();
    private OdbcDataReader rdr;
    string query;
    string Month;
    string Quantity;
    string Id;
    string brandName;

    /// <summary>
    /// Shared by the TypeId lookup in Insert and by Execute, and each of them opens and closes it
    /// around a single command.
    /// </summary>
    OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Page_Load runs on postbacks too, so every field below is rebuilt from the query string
        // before the click handlers use it.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);

        // These Session entries act as breadcrumbs for an error page, and each data method
        // overwrites them with its own stage.
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before Select Query";
        
        OutletId = Request.QueryString["OutletItem"];
        OutletCheck = Request.QueryString["OutletCheck"];
        // Convert.ToBoolean accepts only "True" or "False" in any case, so any other text throws
        // FormatException and stops the page.
        Check = Convert.ToBoolean(OutletCheck.ToString());
        BrandItem = Request.QueryString["BrandItem"];
        BrandItemId = Request.QueryString["TypeID"];
        VendorId = Request.QueryString["VendorID"];
        Year = Request.QueryString["Year"];
        brandName = Request.QueryString["BrandName"];
        DB = Request.QueryString["DB"];
        Field = Request.QueryString["Field"];
        if (!string.Equals(DB, "OutletTarget", StringComparison.OrdinalIgnoreCase) || !string.Equals(Field, "CustomerId", StringComparison.OrdinalIgnoreCase))  // the table and column Outlet Target opens the page with
            throw new HttpException(400, "Unknown table name.");
        // Encoded so the brand name from the query string is shown as text and not parsed as
        // markup.
        lblMode.Text = HttpUtility.HtmlEncode(brandName);
        if (!this.Page.IsPostBack)
        {
            // Column names are qualified with the bracketed table name that Name builds.
            Month = Name(DB) + ".Month";
            Quantity = Name(DB) + ".Quantity";
            Id = Name(DB) + ".BrandId";
            try
            {
                // A BrandItem of "0" means TypeID holds a brand id and rows are matched on
                // BrandId. Any other value means TypeID holds an item id and rows are matched on
                // ItemId.
                if (BrandItem == "0")
                {
                    // Values are inlined into quoted literals, with Sql doubling embedded quotes
                    // so that, for example, O'Neil becomes O''Neil, and identifiers are bracketed
                    // by Name.
                    query = "select " + Month + "," + Quantity + "," + Name(DB) + ".ExtraSchemeRate from " + Name(DB) + " where " + Name(DB) + ".BrandId='" + Sql(BrandItemId) + "' and " + Name(DB) + "." + Name(Field) + "='" + Sql(VendorId) + "' and Year='" + Sql(Year) + "'";
                }
                else
                {
                    query = "select " + Month + "," + Quantity + "," + Name(DB) + ".ExtraSchemeRate from " + Name(DB) + " where " + Name(DB) + ".ItemId='" + Sql(BrandItemId) + "' and " + Name(DB) + "." + Name(Field) + "='" + Sql(VendorId) + "' and Year='" + Sql(Year) + "'";
                }

                rdr = target.GetTarget(connectionString, query);
                while (rdr.Read())
                {
                    // Column 0 is the month as text from "1" to "12", column 1 the quantity and
                    // column 2 the extra scheme rate. Rows with any other month value fill nothing
                    // and leave initial untouched.
                    switch (rdr[0].ToString())
                    {
                        case "1":
                            txtJan.Text = rdr[1].ToString();
                            txtJanESR.Text = rdr[2].ToString();
                            initial[1] = 1;
                            break;
                        case "2":
                            txtFeb.Text = rdr[1].ToString();
                            txtFebESR.Text = rdr[2].ToString();
                            initial[2] = 1;
                            break;
                        case "3":
                            txtMar.Text = rdr[1].ToString();
                            txtMarESR.Text = rdr[2].ToString();
                            initial[3] = 1;
                            break;
                        case "4":
                            txtApr.Text = rdr[1].ToString();
                            txtAprESR.Text = rdr[2].ToString();
                            initial[4] = 1;
                            break;
                        case "5":
                            txtMay.Text = rdr[1].ToString();
                            txtMayESR.Text = rdr[2].ToString();
                            initial[5] = 1;
                            break;
                        case "6":
                            txtJun.Text = rdr[1].ToString();
                            txtJunESR.Text = rdr[2].ToString();
                            initial[6] = 1;
                            break;
                        case "7":
                            txtJul.Text = rdr[1].ToString();
                            txtJulESR.Text = rdr[2].ToString();
                            initial[7] = 1;
                            break;
                        case "8":
                            txtAug.Text = rdr[1].ToString();
                            txtAugESR.Text = rdr[2].ToString();
                            initial[8] = 1;
                            break;
                        case "9":
                            txtSep.Text = rdr[1].ToString();
                            txtSepESR.Text = rdr[2].ToString();
                            initial[9] = 1;
                            break;
                        case "10":
                            txtOct.Text = rdr[1].ToString();
                            txtOctESR.Text = rdr[2].ToString();
                            initial[10] = 1;
                            break;
                        case "11":
                            txtNov.Text = rdr[1].ToString();
                            txtNovESR.Text = rdr[2].ToString();
                            initial[11] = 1;  
                            break;
                        case "12":
                            txtDec.Text = rdr[1].ToString();
                            txtDecESR.Text = rdr[2].ToString();
                            initial[12] = 1;
                            break;

                    }
                }
                rdr.Close();
                // Stored so the save postback knows which months need an update or delete rather
                // than an insert.
                Session["initial"] = initial;
            }
            catch (OdbcException err)
            {
                exp.WriteToLog("InsertTarget.aspx.cs:In Page_Load Function", err.ToString());
            }
        }
    }

    /// <summary>
    /// Returns the quantity box text for months 1 to 12, and an empty string for any other number.
    /// </summary>
    private string GetQty(int month)
    {
        string retval = "";

        switch (month)
        {
            case 1:
                retval = txtJan.Text;
                string retval1 = txtJanESR.Text;
                break;
            case 2:
                retval = txtFeb.Text;
                string retval2 = txtFebESR.Text;
                break;
            case 3:
                retval = txtMar.Text;
                string retval3 = txtMarESR.Text;
                break;
            case 4:
                retval = txtApr.Text;
                string retval4 = txtAprESR.Text;
                break;
            case 5:
                retval = txtMay.Text;
                string retval5 = txtMayESR.Text;
                break;
            case 6:
                retval = txtJun.Text;
                string retval6 = txtJunESR.Text;
                break;
            case 7:
                retval = txtJul.Text;
                string retval7 = txtJulESR.Text;
                break;
            case 8:
                retval = txtAug.Text;
                string retval8 = txtAugESR.Text;
                break;
            case 9:
                retval = txtSep.Text;
                string retval9 = txtSepESR.Text;
                break;
            case 10:
                retval = txtOct.Text;
                string retval10 = txtOctESR.Text;
                break;
            case 11:
                retval = txtNov.Text;
                string retval11 = txtNovESR.Text;
                break;
            case 12:
                retval = txtDec.Text;
                string retval12 = txtDecESR.Text;
                break;

        }

        return retval;
    }

    /// <summary>
    /// Returns the extra-scheme-rate box text for months 1 to 12, and an empty string otherwise.
    /// </summary>
    private string GetQtyESR(int month)
    {
        string retval = "";

        switch (month)
        {
            case 1:
                retval = txtJanESR.Text;
                break;
            case 2:
                retval = txtFebESR.Text;
                break;
            case 3:
                retval = txtMarESR.Text;
                break;
            case 4:
                retval = txtAprESR.Text;
                break;
            case 5:
                retval = txtMayESR.Text;
                break;
            case 6:
                retval = txtJunESR.Text;
                break;
            case 7:
                retval = txtJulESR.Text;
                break;
            case 8:
                retval = txtAugESR.Text;
                break;
            case 9:
                retval = txtSepESR.Text;
                break;
            case 10:
                retval = txtOctESR.Text;
                break;
            case 11:
                retval = txtNovESR.Text;
                break;
            case 12:
                retval = txtDecESR.Text;
                break;

        }

        return retval;
    }


    /// <summary>
    /// Rewrites the quantity and extra scheme rate of the stored row for one month.
    /// </summary>
    private void Update(string qty, int mon, string qtyESR)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before update Query";
        string month = mon.ToString();
        string year = Year;
        string[] years = year.Split('-');
        string datetime = "";
        int day = 0;
        // Session["FYear"] is compared with month numbers, so it holds the month that starts the
        // financial year.
        int financialYear = Convert.ToInt32(Session["FYear"].ToString());
        // The second column of the TARGETDAY settings row gives a fixed day of the month. If
        // several rows match, the last one wins, and a non-numeric value makes int.Parse throw.
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            day = int.Parse(rdr[1].ToString());
        }
        rdr.Close();
        if (mon >= financialYear)
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(years[1]), int.Parse(month.PadLeft(2, '0')));
            }
            datetime = datetime + years[0] + "-" + month.PadLeft(2, '0') + "-" + day;

        }
        else
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(years[1]), int.Parse(month.PadLeft(2, '0')));
            }
            datetime = datetime + years[1] + "-" + month.PadLeft(2, '0') + "-" + day;
        }
        try
        {
            string query = "";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (BrandItem == "0")
            {
                // OdbcCommand binds parameters by position, so the Execute arguments below must
                // follow the order of the ? marks: quantity, rate, vendor, brand or item id,
                // month, year.
                query = "update " + Name(DB) + " set Quantity=?,ExtraSchemeRate=? where " + Name(Field) + "=? and BrandId=? and month=? and Year=?";
            }
            else
            {
                query = "update " + Name(DB) + " set Quantity=?,ExtraSchemeRate=? where " + Name(Field) + "=? and itemId=? and month=? and Year=?";
            }
            Execute(query, qty, qtyESR, VendorId, BrandItemId, mon, year);
            Session["ErrorPosition"] = "After update Query";

        }
        catch (OdbcException err)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Update Function", err.ToString());
            saveFailed = true;
        }
    }

    /// <summary>
    /// Removes the stored row for one month. It is called when an existing month has its quantity
    /// or rate box cleared.
    /// </summary>
    private void Delete(string qty, int mon, string qtyESR)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Delete()";
        Session["ErrorPosition"] = "Before delete Query";
        string month = mon.ToString();
        string year = Year;
        string[] years = year.Split('-');
        string datetime = "";
        int day = 0;
        int financialYear = Convert.ToInt32(Session["FYear"].ToString());
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            day = int.Parse(rdr[1].ToString());
        }
        rdr.Close();
        if (mon >= financialYear)
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(years[1]), int.Parse(month.PadLeft(2, '0')));
            }
            datetime = datetime + years[0] + "-" + month.PadLeft(2, '0') + "-" + day;

        }
        else
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(years[1]), int.Parse(month.PadLeft(2, '0')));
            }
            datetime = datetime + years[1] + "-" + month.PadLeft(2, '0') + "-" + day;
        }
        try
        {
            string query = "";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (BrandItem == "0")
            {
                query = "delete " + Name(DB) + " where " + Name(Field) + "=? and BrandId=? and month=? and Year=?";
            }
            else
            {
                query = "delete " + Name(DB) + " where " + Name(Field) + "=? and itemId=? and month=? and Year=?";
            }
            // Only four values are bound because the delete statement has four ? marks.
            Execute(query, VendorId, BrandItemId, mon, year);
            Session["ErrorPosition"] = "After delete Query";

        }
        catch (OdbcException err)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Delete Function", err.ToString());
            saveFailed = true;
        }
    }

    /// <summary>
    /// Adds a new row for one month. The date is built from Year split on '-': months at or after
    /// FYear take the first part and earlier months take the second. For example, with FYear 4,
    /// month 2 uses the second part and month 4 the first. The month is padded to two digits, so 3
    /// becomes "03".
    /// </summary>
    private void Insert(string qty, int mon, string qtyESR)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Insert()";
        Session["ErrorPosition"] = "Before Insert Query";
        string month = mon.ToString();
        string year = Year;
        string[] years = year.Split('-');
        string datetime = "";
        int day = 0;
        int financialYear = Convert.ToInt32(Session["FYear"].ToString());
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            day = int.Parse(rdr[1].ToString());
        }
        rdr.Close();
        if (mon >= financialYear)
        {
            if (day == 0)
            {
                // Without a TARGETDAY setting, day falls back to the length of the month, computed
                // using the second part of Year.
                day = DateTime.DaysInMonth(int.Parse(years[1]), int.Parse(month.PadLeft(2, '0')));
            }
            datetime = datetime + years[0] + "-" + month.PadLeft(2, '0') + "-" + day;

        }
        else
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(years[1]), int.Parse(month.PadLeft(2, '0')));
            }
            datetime = datetime + years[1] + "-" + month.PadLeft(2, '0') + "-" + day;
        }
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string query = "";
            // TypeId is the companion id for the row. In brand mode it is an ITEMID in that
            // brand's subgroup, and in item mode it is the item's SUBGROUPID. ExecuteScalar reads
            // the first column of the first row, and Convert.ToString turns a missing result into
            // an empty string.
            if (BrandItem == "0")
            {
                query = "SELECT ITEMID FROM ITEMDETAILS WHERE ITEMDETAILS.SUBGROUPID=? AND GROUPID='BRAND'";
            }
            else
            {
                query = "SELECT SUBGROUPID FROM ITEMDETAILS WHERE ITEMDETAILS.ITEMID=? AND GROUPID='BRAND'";
            }

            OdbcCommand cmd = new OdbcCommand(query, conn);
            cmd.Parameters.AddWithValue("@ItemId", BrandItemId ?? "");
            conn.Open();
            TypeId = Convert.ToString(cmd.ExecuteScalar());
            conn.Close();

            object[] values;
            if (DB == "DistributorPrimaryTarget")
            {
                query = "insert into " + Name(DB) + "(DistributorId,BrandId,[Year],[Month],Quantity,[Date]) values(?,?,?,?,?,? )";
                values = new object[] { VendorId, BrandItemId, Year, mon, qty, datetime };
            }
            else if (BrandItem == "0")
            {
                // The insert has no column list, so the ten values must match the table's column
                // order: outlet, vendor, brand, year, month, quantity, date, item, check flag and
                // extra scheme rate.
                query = "insert into " + Name(DB) + " values(?,?,?,?,?,?,?,?,?, ?)";
                values = new object[] { OutletId, VendorId, BrandItemId, Year, mon, qty, datetime, TypeId, Check.ToString(), qtyESR };
            }
            else
            {
                query = "insert into " + Name(DB) + " values(?,?,?,?,?,?,?,?,?, ?)";
                // In item mode the ids swap places: TypeId fills the brand slot and BrandItemId
                // fills the item slot.
                values = new object[] { OutletId, VendorId, TypeId, Year, mon, qty, datetime, BrandItemId, Check.ToString(), qtyESR };
            }

            Execute(query, values);

            Session["ErrorPosition"] = "After insert into DistributorPrimaryTarget";


        }
        catch (OdbcException err)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Insert Function", err.ToString());
            saveFailed = true;
            // The month is still unsaved, so a second click inserts it again.
            initial[mon] = 0;
        }
    }

    /// <summary>
    /// Runs on the save postback and acts on each month from the pair of box values and the stored
    /// initial flag.
    /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        // The cast assumes Page_Load stored the array on the first visit in this session.
        initial = (int[])Session["initial"];

        for (int i = 1; i <= 12; i++)
        {
            if (initial[i] == 1)
            {
                string retval = GetQty(i);
                string retval1 = GetQtyESR(i);

                if (retval != "" && retval1 != "")
                {
                    Update(retval, i, retval1);
                }
                else
                {
                    // A month that had a row is removed when either box is blank, even if the
                    // other box still holds a value.
                    Delete(retval, i, retval1);
                }
            }
            else
            {
                string retval = GetQty(i);
                string retval1 = GetQtyESR(i);
                if (retval != "" && retval1 != "")
                {
                    // The flag is set before the insert so a later save in the same session
                    // updates this month, and Insert clears it again when the statement fails.
                    initial[i] = 1;
                    Insert(retval, i, retval1);
                }
            }
        }
        // On failure the popup stays open with an alert, so the user can retry without losing what
        // they typed.
        if (saveFailed)
        {
            Response.Write("<script language='javascript' type='text/javascript'> { alert('Target could not be saved.'); }</script>");
            return;
        }
        // On success, the script clicks the btnSelectedRecord button in the opener window so that
        // page reloads its data, and the next script closes the popup.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Doubles single quotes so the value stays inside a '...' literal. A null input returns null,
    /// which concatenates as an empty string.
    /// </summary>
    private static string Sql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Wraps an identifier in square brackets and doubles any ']' inside it, so a]b becomes [a]]b]
    /// and null becomes [].
    /// </summary>
    private static string Name(string value)
    {
        return "[" + (value ?? "").Replace("]", "]]") + "]";
    }

    private void Execute(string sql, params object[] values)
    {
        OdbcCommand cmd = new OdbcCommand(sql, conn);
        for (int i = 0; i < values.Length; i++)
        {
            cmd.Parameters.AddWithValue("@p" + i, values[i] ?? "");
        }
        conn.Open();
        try
        {
            cmd.ExecuteNonQuery();
        }
        finally
        {
            conn.Close();
        }
    }
}
