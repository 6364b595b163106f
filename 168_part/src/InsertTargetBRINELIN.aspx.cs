/*
 * Lets a user view and edit one year's target quantities, month by month, for one customer and one
 * brand or item, and write the changes back over ODBC. On the first request, Page_Load reads the
 * existing month and quantity rows into twelve text boxes. It also marks in a 13-slot array, kept
 * in session, which months already had a row. On Update, those marks decide per month whether to
 * run an update, a delete or an insert. Insert builds the row's date from the year string, a
 * financial-year start month in session and a day count from a settings row. Once all months are
 * handled, the response tells the opener window to refresh and closes this popup.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;

public partial class InsertTargetBRINELIN : System.Web.UI.Page
{
    /// <summary>
    /// Used for every read (GetTarget hands back an OdbcDataReader) and every write (SetTarget is
    /// given the full statement text).
    /// </summary>
    private Target target = new Target();
    private Export exp = new Export();
    private string BrandId;
    private string ItemId;
    private string BrandItemId;
    private string VendorId;
    private string connectionString;
    private string Year;
    private string DB;
    private string Field;
    private string BrandItem;
    private string TypeId;
    private OdbcDataReader rdr;
    private string query;
    private string Month;
    private string Quantity;
    private string Id;
    private string brandName;
    /// <summary>
    /// Slots 1 to 12 stand for January to December, and slot 0 is never used. A 1 means the table
    /// already held a row for that month when the page first loaded, which later picks update or
    /// delete over insert.
    /// </summary>
    private int[] initial = new int[13];
    private int TargetType;
    /// <summary>
    /// Opened and closed only in Insert, for the single scalar lookup of the related brand or item
    /// id.
    /// </summary>
    OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Page fields start empty on every request, so this setup runs on postbacks as well. The
        // click handlers run after Load and depend on the values read here.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before Select Query";

        BrandItem = Request.QueryString["BrandItem"];
        // Doubling apostrophes keeps a value inside its quoted SQL literal, for example A'B
        // becomes A''B. BrandItem is left raw because it is only ever compared with "0".
        BrandItemId = SqlText(Request.QueryString["TypeID"]);
        VendorId = SqlText(Request.QueryString["VendorID"]);
        Year = SqlText(Request.QueryString["Year"]);

        // A brand name already cached in session wins over the query string. The query-string
        // value is HTML-encoded because it ends up in a label.
        if (Session["TargetBrandName"] != null)
        {
            brandName = (string)Session["TargetBrandName"];
        }
        else
        {
            brandName = Server.HtmlEncode(Request.QueryString["BrandName"]);
        }
        // Names with anything other than word characters come back as "". Those, like a missing DB
        // or Field, fail the check below and end the request with a 400.
        DB = SqlName(Request.QueryString["DB"]);
        Field = SqlName(Request.QueryString["Field"]);
        if (!string.Equals(DB, "CustomerTarget", StringComparison.OrdinalIgnoreCase) || !string.Equals(Field, "CustomerId", StringComparison.OrdinalIgnoreCase))  // the table and column Customer Target opens the page with
            throw new System.Web.HttpException(400, "Unknown table name.");
        // A missing TargetType becomes 0. Non-numeric text throws FormatException, which nothing
        // here catches.
        TargetType = Convert.ToInt32(Request.QueryString["TargetType"]);
        lblMode.Text = brandName;
        // Existing quantities are loaded only on the first request. On postback the text boxes
        // keep what the user typed.
        if (!Page.IsPostBack)
        {
            Month = DB + ".Month";
            Quantity = DB + ".Quantity";
            Id = DB + ".BrandId";
            try
            {
                // BrandItem "0" means BrandItemId holds a brand id and is matched against BrandId.
                // Any other value matches it against ItemId. Update, Delete and Insert make the
                // same choice.
                if (BrandItem == "0")
                {
                    query = "select " + Month + "," + Quantity + " from " + DB + " where " + DB + ".TargetType= " + TargetType + " and " + DB + ".BrandId='" + BrandItemId + "' and " + DB + "." + Field + "='" + VendorId + "' and Year='" + Year + "'";
                }
                else
                {
                    query = "select " + Month + "," + Quantity + " from " + DB + " where " + DB + ".TargetType= " + TargetType + " and " + DB + ".ItemId='" + BrandItemId + "' and " + DB + "." + Field + "='" + VendorId + "' and Year='" + Year + "'";
                }
                rdr = target.GetTarget(connectionString, query);
                // Each row is (Month, Quantity). Month text outside "1" to "12" is ignored, and a
                // month that appears twice keeps its last quantity.
                while (rdr.Read())
                {
                    switch (rdr[0].ToString())
                    {
                        case "1":
                            txtJan.Text = rdr[1].ToString();
                            initial[1] = 1;
                            break;
                        case "2":
                            txtFeb.Text = rdr[1].ToString();
                            initial[2] = 1;
                            break;
                        case "3":
                            txtMar.Text = rdr[1].ToString();
                            initial[3] = 1;
                            break;
                        case "4":
                            txtApr.Text = rdr[1].ToString();
                            initial[4] = 1;
                            break;
                        case "5":
                            txtMay.Text = rdr[1].ToString();
                            initial[5] = 1;
                            break;
                        case "6":
                            txtJun.Text = rdr[1].ToString();
                            initial[6] = 1;
                            break;
                        case "7":
                            txtJul.Text = rdr[1].ToString();
                            initial[7] = 1;
                            break;
                        case "8":
                            txtAug.Text = rdr[1].ToString();
                            initial[8] = 1;
                            break;
                        case "9":
                            txtSep.Text = rdr[1].ToString();
                            initial[9] = 1;
                            break;
                        case "10":
                            txtOct.Text = rdr[1].ToString();
                            initial[10] = 1;
                            break;
                        case "11":
                            txtNov.Text = rdr[1].ToString();
                            initial[11] = 1;
                            break;
                        case "12":
                            txtDec.Text = rdr[1].ToString();
                            initial[12] = 1;
                            break;
                    }
                }
                rdr.Close();
                // The marks go into session because fields do not survive to the Update postback.
                // If the query throws, the catch below logs it and this entry is not written.
                Session["initial"] = initial;

            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("InsertTarget.aspx.cs:In Page_Load Function", ex.ToString());
            }
        }
    }

    /// <summary>
    /// A null value stays null, and string concatenation later treats it as empty text.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Accepts only letters, digits and underscores (for example CustomerTarget), so the value can
    /// be pasted in as a table or column name. A null input is returned unchanged.
    /// </summary>
    private static string SqlName(string name)
    {
        if (name == null || Regex.IsMatch(name, @"^\w+$"))
        {
            return name;
        }
        return "";
    }

    /// <summary>
    /// Handlers are attached before base.OnInit so the Load and click events reach them.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }


    /// <summary>
    /// For each month there are four cases. Had a row and the box is filled: update. Had a row and
    /// the box is empty: delete. No row and the box is filled: insert. No row and the box is empty:
    /// nothing happens.
    /// </summary>
    private void btUpdate_Click(object sender, EventArgs e)
    {
        // Relies on the array saved during the first load. If that session entry is missing, the
        // cast gives null and the loop throws.
        initial = (int[])Session["initial"];
        for (int i = 1; i <= 12; i++)
        {
            if (initial[i] == 1)
            {
                string strQty = GetQty(i);
                if (strQty != "")
                {
                    //update
                    Update(strQty, i);
                }
                else
                {
                    // Clearing a box that had a value removes that month's row instead of storing
                    // an empty quantity.
                    Delete(strQty, i);
                }

            }
            else
            {
                string strQty1 = GetQty(i);
                if (strQty1 != "")
                {
                    ///fresh insert
                    initial[i] = 1;
                    // The mark is set before Insert runs, even if Insert later skips the value as
                    // non-numeric.
                    Insert(strQty1, i);
                }
            }
        }
        // Both scripts are written only after all twelve months are processed. They click the
        // opener's btnSelectedRecord element and then close this window.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }

    /// <summary>
    /// Returns the text of the box for months 1 to 12. Any other number gives "".
    /// </summary>
    private string GetQty(int month)
    {
        string strqty ="";
      
        switch (month)
        {
            case 1:
                strqty = txtJan.Text;
                break;
            case 2:
                strqty = txtFeb.Text;
                break;
            case 3:
                strqty = txtMar.Text;
                break;
            case 4:
                strqty = txtApr.Text;
                break;
            case 5:
                strqty = txtMay.Text;
                break;
            case 6:
                strqty = txtJun.Text;
                break;
            case 7:
                strqty = txtJul.Text;
                break;
            case 8:
                strqty = txtAug.Text;
                break;
            case 9:
                strqty = txtSep.Text;
                break;
            case 10:
                strqty = txtOct.Text;
                break;
            case 11:
                strqty = txtNov.Text;
                break;
            case 12:
                strqty = txtDec.Text;
                break;
            default:
                return strqty;
        }
        return strqty;

    }

    private void Update(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before update Query";
        string strMonth = mon.ToString();
        //TargetDate for Update
        string strYear = Year;
        // Session must hold FYear, and Year must contain a '-' with a numeric part after it.
        // Otherwise the steps below throw before any write.
        string[] arrSplit = strYear.Split('-');
        string UDate = "";
        int DayCnt = 0;
        int Fymonth = Convert.ToInt32(Session["FYear"].ToString());

        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            DayCnt = int.Parse(rdr[1].ToString());
        }
        rdr.Close();

        if (mon >= Fymonth)
        {
            if (DayCnt == 0)
            {
                DayCnt = DateTime.DaysInMonth(int.Parse(arrSplit[1]), int.Parse(strMonth.PadLeft(2, '0')));
            }
            UDate = UDate + arrSplit[0] + "-" + strMonth.PadLeft(2, '0') + "-" + DayCnt;
        }
        else
        {
            if (DayCnt == 0)
            {
                DayCnt = DateTime.DaysInMonth(int.Parse(arrSplit[1]), int.Parse(strMonth.PadLeft(2, '0')));
            }
            UDate = UDate + arrSplit[1] + "-" + strMonth.PadLeft(2, '0') + "-" + DayCnt;
        }
        try
        {
            decimal qtyValue;
            // Non-numeric input returns without touching the row. With invariant culture and Float
            // style, "1,000" is rejected, while "1e3" is accepted and written as 1000.
            if (!decimal.TryParse(qty, NumberStyles.Float, CultureInfo.InvariantCulture, out qtyValue))
            {
                return;
            }
            qty = qtyValue.ToString(CultureInfo.InvariantCulture);
            string updateQuery = "";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (BrandItem == "0")
            {
                // The row is matched on the customer column, the brand or item column, month, year
                // and TargetType. TargetType is re-read from the query string here.
                updateQuery = "update " + DB + " set Quantity=" + qty + " where " + Field + "='" + VendorId + "' and BrandId='" + BrandItemId + "' and month=" + strMonth + " and Year='" + Year + "' and TargetType =" + Convert.ToInt32(Request.QueryString["TargetType"]);
            }
            else
            {
                updateQuery = "update " + DB + " set Quantity=" + qty + " where " + Field + "='" + VendorId + "' and itemId='" + BrandItemId + "' and month=" + strMonth + " and Year='" + Year + "' and TargetType =" + Convert.ToInt32(Request.QueryString["TargetType"]);
            }
            target.SetTarget(connectionString, updateQuery);
            Session["ErrorPosition"] = "After update Query";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Update Function", ex.ToString());
        }
    }

    private void Delete(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Delete()";
        Session["ErrorPosition"] = "Before delete Query";
        string strMonth = mon.ToString();
        //TargetDate for Delete
        string strYear = Year;
        string[] arrSplit = strYear.Split('-');
        string UDate = "";
        int DayCnt = 0;
        int Fymonth = Convert.ToInt32(Session["FYear"].ToString());

        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            DayCnt = int.Parse(rdr[1].ToString());
        }
        rdr.Close();

        if (mon >= Fymonth)
        {
            if (DayCnt == 0)
            {
                DayCnt = DateTime.DaysInMonth(int.Parse(arrSplit[1]), int.Parse(strMonth.PadLeft(2, '0')));
            }
            UDate = UDate + arrSplit[0] + "-" + strMonth.PadLeft(2, '0') + "-" + DayCnt;
        }
        else
        {
            if (DayCnt == 0)
            {
                DayCnt = DateTime.DaysInMonth(int.Parse(arrSplit[1]), int.Parse(strMonth.PadLeft(2, '0')));
            }
            UDate = UDate + arrSplit[1] + "-" + strMonth.PadLeft(2, '0') + "-" + DayCnt;
        }
        try
        {
            string deleteQuery = "";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (BrandItem == "0")
            {
                // Uses the same key columns as Update, with TargetType taken from the value parsed
                // in Page_Load.
                deleteQuery = "delete " + DB + " where " + Field + "='" + VendorId + "' and BrandId='" + BrandItemId + "' and month=" + strMonth + " and Year='" + Year + "' and TargetType =" + TargetType;
            }
            else
            {
                deleteQuery = "delete " + DB + " where " + Field + "='" + VendorId + "' and itemId='" + BrandItemId + "' and month=" + strMonth + " and Year='" + Year + "' and TargetType =" + TargetType;
            }
            target.SetTarget(connectionString, deleteQuery);
            Session["ErrorPosition"] = "After delete Query";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Delete Function", ex.ToString());
        }
    }

    private void Insert(string qty, int mon)
    {

        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Insert()";
        Session["ErrorPosition"] = "Before Insert Query";
        string strMonth = mon.ToString();
        //TargetDate for Insert
        string strYear = Year;
        string[] arrSplit = strYear.Split('-');
        string IDate = "";
        int DayCnt = 0;
        int Fymonth = Convert.ToInt32(Session["FYear"].ToString());

        // Takes the second column of the TARGETDAY settings row, and the last row wins if there
        // are several. With no row, DayCnt stays 0 and the month's length is used instead.
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            DayCnt = int.Parse(rdr[1].ToString());
        }
        rdr.Close();

        // Months from the financial-year start onward take the first year in Year, and earlier
        // months take the second. Example: Year 2023-2024, FYear 4, month 2 and no setting gives
        // 2024-02-29. The month length always comes from the second year.
        if (mon >= Fymonth)
        {
            if (DayCnt == 0)
            {
                DayCnt = DateTime.DaysInMonth(int.Parse(arrSplit[1]), int.Parse(strMonth.PadLeft(2, '0')));
            }
            IDate = IDate + arrSplit[0] + "-" + strMonth.PadLeft(2, '0') + "-" + DayCnt;
        }
        else
        {
            if (DayCnt == 0)
            {
                DayCnt = DateTime.DaysInMonth(int.Parse(arrSplit[1]), int.Parse(strMonth.PadLeft(2, '0')));
            }
            IDate = IDate + arrSplit[1] + "-" + strMonth.PadLeft(2, '0') + "-" + DayCnt;
        }
        try
        {
            decimal qtyValue;
            if (!decimal.TryParse(qty, NumberStyles.Float, CultureInfo.InvariantCulture, out qtyValue))
            {
                return;
            }
            qty = qtyValue.ToString(CultureInfo.InvariantCulture);
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string gpIdquery = "";
            // Looks up the counterpart id: for a brand, an item id under that subgroup; for an
            // item, its subgroup. The result is stored in TypeId.
            if (BrandItem == "0")
            {
                gpIdquery = "SELECT ITEMID FROM ITEMDETAILS WHERE ITEMDETAILS.SUBGROUPID='" + BrandItemId + "' AND GROUPID='BRAND'";
            }
            else
            {
                gpIdquery = "SELECT SUBGROUPID FROM ITEMDETAILS WHERE ITEMDETAILS.ITEMID='" + BrandItemId + "' AND GROUPID='BRAND'";
            }
            OdbcCommand cmdGroupId = new OdbcCommand(gpIdquery, conn);
            conn.Open();
            // ExecuteScalar returns the first column of the first row. With no matching row it
            // returns null, and ToString then throws NullReferenceException, which the
            // OdbcException catch does not handle.
            TypeId = cmdGroupId.ExecuteScalar().ToString();
            conn.Close();
            // Page_Load lets DB through in any casing of CustomerTarget, but these comparisons are
            // case-sensitive. A differently cased name falls to the last two branches.
            if (DB == "OutletTarget") 
            {
                gpIdquery = "insert into " + DB + " values('" + VendorId + "','" + BrandItemId + "','" + Year + "'," + strMonth + "," + qty + ",'" + IDate + "','" + SqlText(TypeId) + "')";
            }
            else if (DB == "DistributorPrimaryTarget")
            {
                gpIdquery = "insert into DistributorPrimaryTarget(DistributorId,BrandId,[Year],[Month],Quantity,[Date]) values('" + VendorId + "','" + (BrandItem == "0" ? BrandItemId : SqlText(TypeId)) + "','" + Year + "'," + strMonth + "," + qty + ",'" + IDate + "' )";
            }
            else if (DB == "CustomerTarget")
            {
                // The values are positional, so they must follow the table's column order:
                // customer, TypeId, year, month, quantity, date, BrandItemId, TargetType and a
                // trailing 0.
                gpIdquery = "insert into CustomerTarget values('" + VendorId + "','" + SqlText(TypeId) + "','" + Year + "'," + strMonth + "," + qty + ",'" + IDate + "','" + BrandItemId + "'," + Convert.ToInt32(Request.QueryString["TargetType"]) + ",0)";
            }
            else if (BrandItem == "0")
            {
                gpIdquery = "insert into " + DB + " values('" + VendorId + "','" + BrandItemId + "','" + Year + "'," + strMonth + "," + qty + ",'" + IDate + "','" + SqlText(TypeId) + "'," + Convert.ToInt32(Request.QueryString["TargetType"]) + ")";
            }
            else
            {
                gpIdquery = "insert into " + DB + " values('" + VendorId + "','" + SqlText(TypeId) + "','" + Year + "'," + strMonth + "," + qty + ",'" + IDate + "','" + BrandItemId + "'," + Convert.ToInt32(Request.QueryString["TargetType"]) + " )";
            }
            target.SetTarget(connectionString, gpIdquery);
            Session["ErrorPosition"] = "After insert into DistributorPrimaryTarget";
            
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Insert Function", ex.ToString());
        }
    }
    /// <summary>
    /// Closes the popup without writing anything.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
