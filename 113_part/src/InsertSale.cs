/*
 * Lets a user edit twelve monthly sale quantities for one brand, one distributor and one year, and
 * writes the changes back to a target table. On first load, Page_Load checks the table and column
 * names from the query string. It then reads the existing month rows through Target.GetTarget into
 * the month text boxes and records in the session which months already had a row. On postback,
 * btUpdate_Click compares each box with that record and calls Update, Delete or Insert for each
 * month; each builds SQL with SqlQuote, SqlName and SqlNumber and runs it through
 * Target.SetTarget. The click then scripts the opener page and closes this popup window.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class InsertSale : System.Web.UI.Page
{
    private void Page_Load(object sender, EventArgs e)
    {
        BrandId = Request.QueryString["BrandID"];
        VendorId = Request.QueryString["VendorID"];
        Year = Request.QueryString["Year"];
        brandName = Request.QueryString["BrandName"];
        DB = Request.QueryString["DB"];
        Field = Request.QueryString["Field"];
        // Only this one table and column pair is accepted, compared case-insensitively, so DB and
        // Field keep the caller's casing; anything else ends the request with HTTP 400 before any
        // query runs.
        if (!string.Equals(DB, "DistributorPrimaryTarget", StringComparison.OrdinalIgnoreCase) || !string.Equals(Field, "DistributorId", StringComparison.OrdinalIgnoreCase))  // the table and column Primary Sale opens the page with
            throw new HttpException(400, "Unknown table name.");
        // The brand name comes straight from the query string, so it is HTML-encoded before it
        // reaches the label.
        this.lblMode.Text = HttpUtility.HtmlEncode(brandName);

        // Read on every request, including postbacks, where the update handlers also use it.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        if (!Page.IsPostBack)
        {
            // ErrorLocation and ErrorPosition are session values that are overwritten as each step
            // passes, recording how far the code got.
            Session["ErrorLocation"] = "Error in InsertSale.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";
            Month = SqlName(DB) + ".Month";
            // Two quantity columns follow Month, each with NULL mapped to 0; only the first,
            // SaleQuantity, is shown (rdr[1]).
            Quantity = "isnull(" + SqlName(DB) + ".SaleQuantity,0),isnull(" + SqlName(DB) + ".Quantity,0)";
            Id = SqlName(DB) + ".BrandId";
            try
            {
                // Each value is quoted after SqlQuote and each identifier is bracketed by SqlName;
                // for example, BrandId B'1 becomes 'B''1' and Field DistributorId becomes
                // [DistributorId].
                query = "select " + Month + "," + Quantity + " from " + SqlName(DB) + " where " + SqlName(DB) + ".BrandId='" + SqlQuote(BrandId) + "' and " + SqlName(DB) + "." + SqlName(Field) + "='" + SqlQuote(VendorId) + "' and Year='" + SqlQuote(Year) + "'";
                rdr = target.GetTarget(connectionString, query);
                Session["ErrorPosition"] = "After getting data in OdbcDataReader";
                while (rdr.Read())
                {
                    // The month's string form must be exactly "1" to "12"; any other value matches
                    // no case and the row is skipped. Setting initial[n] = 1 marks month n as
                    // already stored; index 0 is never used.
                    switch (rdr[0].ToString())
                    {
                        case "1":
                            this.txtJan.Text = rdr[1].ToString();
                            initial[1] = 1;
                            break;

                        case "2":
                            this.txtFeb.Text = rdr[1].ToString();
                            initial[2] = 1;
                            break;

                        case "3":
                            this.txtMar.Text = rdr[1].ToString();
                            initial[3] = 1;
                            break;

                        case "4":
                            this.txtApr.Text = rdr[1].ToString();
                            initial[4] = 1;
                            break;

                        case "5":
                            this.txtMay.Text = rdr[1].ToString();
                            initial[5] = 1;
                            break;

                        case "6":
                            this.txtJun.Text = rdr[1].ToString();
                            initial[6] = 1;
                            break;

                        case "7":
                            this.txtJul.Text = rdr[1].ToString();
                            initial[7] = 1;
                            break;

                        case "8":
                            this.txtAug.Text = rdr[1].ToString();
                            initial[8] = 1;
                            break;

                        case "9":
                            this.txtSep.Text = rdr[1].ToString();
                            initial[9] = 1;
                            break;

                        case "10":
                            this.txtOct.Text = rdr[1].ToString();
                            initial[10] = 1;
                            break;

                        case "11":
                            this.txtNov.Text = rdr[1].ToString();
                            initial[11] = 1;
                            break;

                        case "12":
                            this.txtDec.Text = rdr[1].ToString();
                            initial[12] = 1;
                            break;
                    }
                }
                rdr.Close();
                // The flags go into the session because page fields are rebuilt on every request,
                // and btUpdate_Click reads them back on postback. If an ODBC error jumps to the
                // catch, this line is skipped and the session keeps whatever it held before,
                // possibly nothing.
                Session["initial"] = initial;
            }
            catch (System.Data.Odbc.OdbcException oe)
            {
                exp.WriteToLog("InsertSale.aspx.cs:In Page_Load Function", oe.ToString());
            }
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs first, so the Load and Click handlers are attached before the
        // page raises any later events.
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion Web Form Designer generated code - do not modify
    #region "class level declaration"

    private Target target = new Target();
    private Export exp = new Export();
    /// <summary>
    /// One reader field is shared by Page_Load, Update, Delete and Insert; each closes it before
    /// the next use.
    /// </summary>
    private System.Data.Odbc.OdbcDataReader rdr;

    private string query;
    private string Month;
    private string Quantity;
    private string Id;
    private string brandName;
    private string BrandId;
    private string VendorId;
    /// <summary>
    /// Indexed 1..12 by month: 1 means a row existed when the page first loaded or was inserted
    /// during this update, and 0 means no row.
    /// </summary>
    private int[] initial = new int[13];
    private string connectionString;
    private string Year;
    private string DB;
    private string Field;

    #endregion "class level declaration"

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null is returned unchanged.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Brackets an identifier and doubles any closing bracket, e.g. a]b becomes [a]]b]; null is
    /// returned unchanged.
    /// </summary>
    private static string SqlName(string name)
    {
        return name == null ? name : "[" + name.Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Parses with invariant culture and Float style (sign, decimal point, exponent and surrounding
    /// spaces allowed, no thousands separators), then prints it back, so "1e3" gives "1000", while
    /// "1,200" or "abc" throws FormatException.
    /// </summary>
    private static string SqlNumber(string value)
    {
        return decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
    }

    private void btUpdate_Click(object sender, System.EventArgs e)
    {
        // Without the session flags, insert cannot be told apart from update, so the click does
        // nothing.
        initial = (int[])Session["initial"];
        if (initial == null)
        {
            return;
        }

        // Per month: a stored month with text is updated, a stored month with an empty box is
        // deleted, and a new month with text is inserted; a new month left empty is skipped.
        for (int i = 1; i <= 12; i++)
        {
            if (initial[i] == 1)
            {
                string qty = GetQty(i);
                // Any non-empty text counts as a quantity, including spaces; text that SqlNumber
                // cannot parse is logged inside Update or Insert and that month is left as it was.
                if (qty != "")
                {
                    Update(qty, i);
                }
                else
                {
                    Delete(qty, i);
                }
            }
            else
            {
                string qty = GetQty(i);
                if (qty != "")
                {
                    // Marks the month as stored in the flag array taken from the session.
                    initial[i] = 1;
                    Insert(qty, i);
                }
            }
        }

        // Response.Write puts these scripts ahead of the rendered page: the first clicks the
        // opener's btnSelectedRecord button, and the second closes this popup.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without writing anything.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Maps month 1..12 to its text box; any other number returns an empty string, which callers
    /// treat as no quantity.
    /// </summary>
    private string GetQty(int month)
    {
        string Qty = "";

        switch (month)
        {
            case 1:
                Qty = this.txtJan.Text;
                break;

            case 2:
                Qty = this.txtFeb.Text;
                break;

            case 3:
                Qty = this.txtMar.Text;
                break;

            case 4:
                Qty = this.txtApr.Text;
                break;

            case 5:
                Qty = this.txtMay.Text;
                break;

            case 6:
                Qty = this.txtJun.Text;
                break;

            case 7:
                Qty = this.txtJul.Text;
                break;

            case 8:
                Qty = this.txtAug.Text;
                break;

            case 9:
                Qty = this.txtSep.Text;
                break;

            case 10:
                Qty = this.txtOct.Text;
                break;

            case 11:
                Qty = this.txtNov.Text;
                break;

            case 12:
                Qty = this.txtDec.Text;
                break;

            default:
                return Qty;
        }
        return Qty;
    }

    /// <summary>
    /// Requires Session["FYear"] to hold an integer and Year to contain a hyphen; otherwise an
    /// exception is thrown here, outside the try below.
    /// </summary>
    private void Update(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertSale.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before update Query";
        string m = mon.ToString();
        string[] s = Year.Split('-');
        string dt = "";
        int day = 0;
        int fyear = Convert.ToInt32(Session["FYear"].ToString());

        // The last row of the TARGETDAY setting decides the day; a column value that is not an
        // integer throws here.
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            day = int.Parse(rdr[1].ToString());
        }
        rdr.Close();

        // With Year "Y1-Y2" and FYear 4, month 5 gives Y1-05-day and month 2 gives Y2-02-day. When
        // TARGETDAY is 0 or absent, day is the month's length in year Y2.
        if (mon >= fyear)
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(s[1]), int.Parse(m.PadLeft(2, '0')));
            }

            dt = dt + s[0] + "-" + m.PadLeft(2, '0') + "-" + day;
        }
        else
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(s[1]), int.Parse(m.PadLeft(2, '0')));
            }

            dt = dt + s[1] + "-" + m.PadLeft(2, '0') + "-" + day;
        }

        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // Only SaleQuantity changes, on the row matched by distributor column, brand, month
            // and Year. m holds only an int's digits, so it goes in unquoted.
            string queryUpdate = "update " + SqlName(DB) + " set SaleQuantity=" + SqlNumber(qty) + " where " + SqlName(Field) + "='" + SqlQuote(VendorId) + "' and BrandId='" + SqlQuote(BrandId) + "' and month=" + m + " and Year='" + SqlQuote(Year) + "'";
            target.SetTarget(connectionString, queryUpdate);
            Session["ErrorPosition"] = "After update Query";
        }
        catch (System.Data.Odbc.OdbcException oe)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Update Function", oe.ToString());
        }
        catch (FormatException fe)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Update Function", fe.ToString());
        }
    }

    /// <summary>
    /// Removes a stored month's row after its box was cleared; qty is always empty here and does
    /// not appear in the statement.
    /// </summary>
    private void Delete(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertSale.aspx.cs:In Delete()";
        Session["ErrorPosition"] = "Before delete Query";
        string m = mon.ToString();
        string[] s = Year.Split('-');
        string dt = "";
        int day = 0;
        int fyear = Convert.ToInt32(Session["FYear"].ToString());

        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            day = int.Parse(rdr[1].ToString());
        }
        rdr.Close();

        if (mon >= fyear)
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(s[1]), int.Parse(m.PadLeft(2, '0')));
            }

            dt = dt + s[0] + "-" + m.PadLeft(2, '0') + "-" + day;
        }
        else
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(s[1]), int.Parse(m.PadLeft(2, '0')));
            }

            dt = dt + s[1] + "-" + m.PadLeft(2, '0') + "-" + day;
        }

        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // Matches the row by the same four keys as Update.
            string queryDelete = "delete " + SqlName(DB) + " where " + SqlName(Field) + "='" + SqlQuote(VendorId) + "' and BrandId='" + SqlQuote(BrandId) + "' and month=" + m + " and Year='" + SqlQuote(Year) + "'";
            target.SetTarget(connectionString, queryDelete);
            Session["ErrorPosition"] = "After delete Query";
        }
        catch (System.Data.Odbc.OdbcException oe)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Delete Function", oe.ToString());
        }
    }

    /// <summary>
    /// Adds a row for a month that had none; the day rules are the same as in Update, and dt
    /// becomes the Date column.
    /// </summary>
    private void Insert(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertSale.aspx.cs:In Insert()";
        Session["ErrorPosition"] = "Before Insert Query";
        string m = mon.ToString();
        string[] s = Year.Split('-');
        string dt = "";
        int day = 0;
        int fyear = Convert.ToInt32(Session["FYear"].ToString());

        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            day = int.Parse(rdr[1].ToString());
        }
        rdr.Close();

        if (mon >= fyear)
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(s[1]), int.Parse(m.PadLeft(2, '0')));
            }

            dt = dt + s[0] + "-" + m.PadLeft(2, '0') + "-" + day;
        }
        else
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(s[1]), int.Parse(m.PadLeft(2, '0')));
            }

            dt = dt + s[1] + "-" + m.PadLeft(2, '0') + "-" + day;
        }

        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            string queryInsert = "";
            // The exact-case table name gets an explicit column list. Any other casing that passed
            // Page_Load's case-insensitive check uses positional VALUES, which depends on the
            // table's column order being distributor, brand, year, month, quantity, date.
            if (DB == "DistributorPrimaryTarget")
            {
                queryInsert = "insert into DistributorPrimaryTarget(DistributorId,BrandId,[Year],[Month],SaleQuantity,[Date]) values('" + SqlQuote(VendorId) + "','" + SqlQuote(BrandId) + "','" + SqlQuote(Year) + "'," + m + "," + SqlNumber(qty) + ",'" + SqlQuote(dt) + "' )";
            }
            else
            {
                queryInsert = "insert into " + SqlName(DB) + " values('" + SqlQuote(VendorId) + "','" + SqlQuote(BrandId) + "','" + SqlQuote(Year) + "'," + m + "," + SqlNumber(qty) + ",'" + SqlQuote(dt) + "' )";
            }

            target.SetTarget(connectionString, queryInsert);
            Session["ErrorPosition"] = "After insert into DistributorPrimaryTarget";
        }
        catch (System.Data.Odbc.OdbcException oe)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Insert Function", oe.ToString());
        }
        catch (FormatException fe)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Insert Function", fe.ToString());
        }
    }
}
