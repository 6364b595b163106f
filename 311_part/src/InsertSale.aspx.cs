/*
 * Lets a user edit one brand's sale quantities for each of the twelve months of one distributor
 * and year. The table, column, brand, distributor and year all come from the query string. The
 * first load reads the existing rows into twelve month text boxes and stores a per-month "row
 * exists" flag array in session. Saving reads that array back and, month by month, updates,
 * deletes or inserts rows depending on the flag and whether the box is empty. Each path builds SQL
 * text through SqlName, SqlText and IsNumber. The page then refreshes its opener window and closes
 * itself.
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

public class InsertSale : System.Web.UI.Page
{
    /// <summary>
    /// Page fields are rebuilt on every request, so the query-string values below are reassigned in
    /// Page_Load before any click handler uses them.
    /// </summary>
    System.Data.Odbc.OdbcDataReader rdr;
    Target target = new Target();
    Export exp = new Export();
    string query;
    string Month;
    string Quantity;
    string Id;
    string brandName;
    string BrandId;
    string VendorId;
    string connectionString;
    string Year;
    string DB;
    string Field;

    /// <summary>
    /// Index 1..12 is the month; index 0 is never used. A 1 means a row for that month existed when
    /// the page was first loaded.
    /// </summary>
    int[] initial = new int[13];

    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.TextBox txtJan;
    protected System.Web.UI.WebControls.RangeValidator rvJan;
    protected System.Web.UI.WebControls.TextBox txtFeb;
    protected System.Web.UI.WebControls.RangeValidator rvFeb;
    protected System.Web.UI.WebControls.TextBox txtMar;
    protected System.Web.UI.WebControls.RangeValidator rvMar;
    protected System.Web.UI.WebControls.TextBox txtApr;
    protected System.Web.UI.WebControls.RangeValidator rvApr;
    protected System.Web.UI.WebControls.TextBox txtMay;
    protected System.Web.UI.WebControls.RangeValidator rvMay;
    protected System.Web.UI.WebControls.TextBox txtJun;
    protected System.Web.UI.WebControls.RangeValidator rvJun;
    protected System.Web.UI.WebControls.TextBox txtJul;
    protected System.Web.UI.WebControls.RangeValidator rvJul;
    protected System.Web.UI.WebControls.TextBox txtAug;
    protected System.Web.UI.WebControls.RangeValidator rvAug;
    protected System.Web.UI.WebControls.TextBox txtSep;
    protected System.Web.UI.WebControls.RangeValidator rvSep;
    protected System.Web.UI.WebControls.TextBox txtOct;
    protected System.Web.UI.WebControls.RangeValidator rvOct;
    protected System.Web.UI.WebControls.TextBox txtNov;
    protected System.Web.UI.WebControls.RangeValidator rvNov;
    protected System.Web.UI.WebControls.TextBox txtDec;
    protected System.Web.UI.WebControls.RangeValidator rvDec;
    protected System.Web.UI.WebControls.Button btUpdate;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, because the Update, Delete and Insert helpers
        // rely on these fields.
        BrandId = Request.QueryString["BrandID"];
        VendorId = Request.QueryString["VendorID"];
        Year = Request.QueryString["Year"];
        brandName = Request.QueryString["BrandName"];
        DB = Request.QueryString["DB"];
        Field = Request.QueryString["Field"];
        // Only DistributorPrimaryTarget with DistributorId passes, compared case-insensitively;
        // anything else, null included, ends the request with HTTP 400.
        if (!string.Equals(DB, "DistributorPrimaryTarget", StringComparison.OrdinalIgnoreCase) || !string.Equals(Field, "DistributorId", StringComparison.OrdinalIgnoreCase))  // the table and column Primary Sale opens the page with
            throw new HttpException(400, "Unknown table name.");

        // The brand name is shown HTML-encoded, so markup in the query string renders as text.
        lblMode.Text = HttpUtility.HtmlEncode(brandName);


        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // Boxes are filled only on the first request; on postback they keep the user's edits.
        if (!Page.IsPostBack)
        {
            // These session entries record the current step; later helpers overwrite them with
            // their own step.
            Session["ErrorLocation"] = "Error in InsertSale.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";

            Month = SqlName(DB) + ".Month";
            // Column 1 of the reader is SaleQuantity with NULL turned into 0, so an existing row
            // with a null quantity shows "0" rather than an empty box.
            Quantity = "isnull(" + SqlName(DB) + ".SaleQuantity,0),isnull(" + SqlName(DB) + ".Quantity,0)";
            Id = SqlName(DB) + ".BrandId";

            try
            {

                // For DB=DistributorPrimaryTarget and BrandId O'Neil, the filter becomes
                // [DistributorPrimaryTarget].BrandId='O''Neil', with the distributor column and
                // year filtered the same way.
                query = "select " + Month + "," + Quantity + " from " + SqlName(DB) + " where " + SqlName(DB) + ".BrandId='" + SqlText(BrandId) + "' and " + SqlName(DB) + "." + SqlName(Field) + "='" + SqlText(VendorId) + "' and " + SqlName(DB) + ".[Year]='" + SqlText(Year) + "'";

                rdr = target.GetTarget(connectionString, query);
                Session["ErrorPosition"] = "After getting data in OdbcDataReader";
                while (rdr.Read())
                {
                    // The month value is matched as text "1".."12"; any other value fills no box
                    // and sets no flag.
                    switch (rdr[0].ToString())
                    {
                        case "1": txtJan.Text = rdr[1].ToString(); initial[1] = 1; break;
                        case "2": txtFeb.Text = rdr[1].ToString(); initial[2] = 1; break;
                        case "3": txtMar.Text = rdr[1].ToString(); initial[3] = 1; break;
                        case "4": txtApr.Text = rdr[1].ToString(); initial[4] = 1; break;
                        case "5": txtMay.Text = rdr[1].ToString(); initial[5] = 1; break;
                        case "6": txtJun.Text = rdr[1].ToString(); initial[6] = 1; break;
                        case "7": txtJul.Text = rdr[1].ToString(); initial[7] = 1; break;
                        case "8": txtAug.Text = rdr[1].ToString(); initial[8] = 1; break;
                        case "9": txtSep.Text = rdr[1].ToString(); initial[9] = 1; break;
                        case "10": txtOct.Text = rdr[1].ToString(); initial[10] = 1; break;
                        case "11": txtNov.Text = rdr[1].ToString(); initial[11] = 1; break;
                        case "12": txtDec.Text = rdr[1].ToString(); initial[12] = 1; break;
                        
                    }
                }
                rdr.Close();
                // Stored only after a successful read; if the query fails, no array is stored and
                // a later save does nothing.
                Session["initial"] = initial;
            }
            catch (System.Data.Odbc.OdbcException o)
            {
                // The error is logged and swallowed, so the page still renders with empty boxes.
                exp.WriteToLog("InsertSale.aspx.cs:In Page_Load Function", o.ToString());
            }
        }
        
    }
    /// <summary>
    /// Handlers are wired before base.OnInit, so they are attached before the Load event fires.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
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

    /// <summary>
    /// Decision per month: flag set and box non-empty → Update; flag set and box empty → Delete;
    /// flag clear and box non-empty → Insert; flag clear and box empty → nothing.
    /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        initial =(int[]) Session["initial"];
        // A lost session yields null here; the handler then returns without saving and without
        // closing the window.
        if (initial == null)
        {
            return;
        }
        for (int i = 1; i <= 12; i++)
        {
            if (initial[i] == 1)
            {
                string qty = GetQty(i);
                // Text is not trimmed, so a box holding only spaces counts as non-empty; IsNumber
                // then rejects it and the row is left unchanged.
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
                    // Sets the flag for a month that has just been inserted.
                    initial[i] = 1;
                    Insert(qty, i);
                }
            }
        }
        // Clicks the opener's btnSelectedRecord button so the parent page reloads its data, then
        // closes this popup.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }
    
    /// <summary>
    /// Closes the popup without touching the database.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }


    /// <summary>
    /// Maps month 1..12 to its text box; any other number returns an empty string.
    /// </summary>
    private string GetQty(int month)
    {
        string qty = "";

        switch (month)
        {
            case 1: qty = txtJan.Text; break;
            case 2: qty = txtFeb.Text; break;
            case 3: qty = txtMar.Text; break;
            case 4: qty = txtApr.Text; break;
            case 5: qty = txtMay.Text; break;
            case 6: qty = txtJun.Text; break;
            case 7: qty = txtJul.Text; break;
            case 8: qty = txtAug.Text; break;
            case 9: qty = txtSep.Text; break;
            case 10: qty = txtOct.Text; break;
            case 11: qty = txtNov.Text; break;
            case 12: qty = txtDec.Text; break;

            default: return qty;
        }
        return qty;
    }

    /// <summary>
    /// Computes a target date from the SETTINGS row and the year range. The date does not appear in
    /// the UPDATE itself, which sets only SaleQuantity.
    /// </summary>
    private void Update(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertSale.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before update Query";

        string month = mon.ToString();
        string[] DateArray = Year.Split('-');
        string Date = "";
        int day = 0;
        // Session["FYear"] is the month that starts the financial year; if it is missing, ToString
        // throws before the try block.
        int Fyear = Convert.ToInt32(Session["FYear"].ToString());
        // The last row's second column becomes the target day; with no row, day stays 0 and falls
        // back to the month's length.
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            day = int.Parse(rdr[1].ToString());
        }
        rdr.Close();
        // Year is expected as "first-second". Example: Year "2023-2024", FYear 4, day 0. Month 5
        // gives DaysInMonth(2024,5)=31 and "2023-05-31". Month 2 gives DaysInMonth(2024,2)=29 and
        // "2024-02-29". The length always comes from the second year.
        if (mon >= Fyear)
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(DateArray[1]), int.Parse(month.PadLeft(2, '0')));
            }
            Date += DateArray[0] + '-' + month.PadLeft(2, '0') + '-' + day;
        }
        else
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(DateArray[1]), int.Parse(month.PadLeft(2, '0')));
            }
            Date += DateArray[1] + '-' + month.PadLeft(2, '0') + '-' + day;
        }
        
        try
        {
            // qty is written into the SQL without quotes, so anything that does not parse as a
            // number is skipped silently.
            if (!IsNumber(qty))
            {
                return;
            }
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // The month is an integer from the loop, so it is concatenated as-is; names go through
            // SqlName and text values through SqlText.
            string insert = "update " + SqlName(DB) + " set SaleQuantity=" + qty + " where " + SqlName(Field) + "='" + SqlText(VendorId) + "' and BrandId='" + SqlText(BrandId) + "' and month=" + month + " and Year='" + SqlText(Year) + "'";
            target.SetTarget(connectionString, insert);
            Session["ErrorPosition"] = "After update Query";
           
        }
        catch (System.Data.Odbc.OdbcException o)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Update Function", o.ToString());
        }
    }

    /// <summary>
    /// Called when a month that had a row now has an empty box; it removes the row for that
    /// distributor, brand, month and year. The qty argument is always empty here and unused.
    /// </summary>
    private void Delete(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertSale.aspx.cs:In Delete()";
        Session["ErrorPosition"] = "Before delete Query";

        string month = mon.ToString();
        string[] DateArray = Year.Split('-');
        string Date = "";
        int day = 0;
        int Fyear = Convert.ToInt32(Session["FYear"].ToString());
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            day = int.Parse(rdr[1].ToString());
        }
        rdr.Close();
        if (mon >= Fyear)
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(DateArray[1]), int.Parse(month.PadLeft(2, '0')));
            }
            Date += DateArray[0] + '-' + month.PadLeft(2, '0') + '-' + day;
        }
        else
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(DateArray[1]), int.Parse(month.PadLeft(2, '0')));
            }
            Date += DateArray[1] + '-' + month.PadLeft(2, '0') + '-' + day;
        }
        
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // "delete [table] where …" omits FROM, which T-SQL accepts.
            string full = "delete " + SqlName(DB) + " where " + SqlName(Field) + "='" + SqlText(VendorId) + "' and BrandId='" + SqlText(BrandId) + "' and month=" + month + " and Year='" + SqlText(Year) + "'";
            target.SetTarget(connectionString, full);
            Session["ErrorPosition"] = "After delete Query";
        }
        catch (System.Data.Odbc.OdbcException o)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Delete Function", o.ToString());
        }
    }
    /// <summary>
    /// Adds a row for a month that had none, with the date built the same way as in Update.
    /// </summary>
    private void Insert(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertSale.aspx.cs:In Insert()";
        Session["ErrorPosition"] = "Before Insert Query";

        string month = mon.ToString();
        string[] DateArray = Year.Split('-');
        string Date = "";
        int day = 0;
        int Fyear = Convert.ToInt32(Session["FYear"].ToString());
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            day = int.Parse(rdr[1].ToString());
        }
        rdr.Close();
        if (mon >= Fyear)
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(DateArray[1]), int.Parse(month.PadLeft(2, '0')));
            }
            Date += DateArray[0] + '-' + month.PadLeft(2, '0') + '-' + day;
        }
        else
        {
            if (day == 0)
            {
                day = DateTime.DaysInMonth(int.Parse(DateArray[1]), int.Parse(month.PadLeft(2, '0')));
            }
            Date += DateArray[1] + '-' + month.PadLeft(2, '0') + '-' + day;
        }
        try
        {
            if (!IsNumber(qty))
            {
                return;
            }
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            string insert = "";
            // This is an exact-case comparison, while Page_Load accepted any case. A differently
            // cased table name therefore takes the else branch.
            if (DB == "DistributorPrimaryTarget")
            {
                insert = "insert into DistributorPrimaryTarget(DistributorId,BrandId,[Year],[Month],SaleQuantity,[Date]) values('" + SqlText(VendorId) + "','" + SqlText(BrandId) + "','" + SqlText(Year) + "'," + month + "," + qty + ",'" + SqlText(Date) + "' )";
            }
            else
            {
                // Without a column list, the values must line up with the table's column order:
                // distributor, brand, year, month, quantity, date.
                insert = "insert into " + SqlName(DB) + " values('" + SqlText(VendorId) + "','" + SqlText(BrandId) + "','" + SqlText(Year) + "'," + month + "," + qty + ",'" + SqlText(Date) + "' )";
            }
            target.SetTarget(connectionString, insert);
            Session["ErrorPosition"] = "After insert into DistributorPrimaryTarget";
        }
        catch (System.Data.Odbc.OdbcException o)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Insert Function", o.ToString());
        }
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal; O'Neil → O''Neil. Null becomes an
    /// empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Brackets an identifier and doubles any closing bracket; a]b → [a]]b]. Null yields an empty
    /// string, not an empty bracket pair.
    /// </summary>
    private static string SqlName(string name)
    {
        return name == null ? "" : "[" + name.Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Accepts an optional sign, surrounding whitespace and a '.' decimal point in invariant
    /// culture. "12.5" and " -3 " pass; "1,5", "1e3" and whitespace-only input fail.
    /// </summary>
    private static bool IsNumber(string value)
    {
        decimal number;
        return decimal.TryParse(value, NumberStyles.Integer | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number);
    }
}
