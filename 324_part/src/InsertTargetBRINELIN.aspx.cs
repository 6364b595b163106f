/*
 * Shows and edits twelve monthly target quantities for one brand or item, for one customer, year
 * and target type, all taken from the query string. On the first request Page_Load reads the
 * existing rows into the month text boxes and saves, in Session["initial"], which months already
 * had a row. btUpdate_Click needs that array, so it only works after a first load in the same
 * session. On Update it compares each month's box with its flag and calls Update, Delete or
 * Insert. It then clicks a button on the opener window and closes the popup.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>
/// Allows to enter the target to brand/item in  Monthly wise.
/// </summary>
public partial class InsertTargetBRINELIN : System.Web.UI.Page
{
    /// <summary>
    /// Indexed by month number 1–12, so slot 0 is never set. A 1 means the month had a stored row
    /// when the page was first loaded.
    /// </summary>
    int[] initial = new int[13];   
    string BrandId;
    string ItemId;
    /// <summary>
    /// Holds a brand id when BrandItem is "0" and an item id otherwise. It is used both as the key
    /// for the load, update and delete queries and as the lookup value in Insert.
    /// </summary>
    string BrandItemId;
    string VendorId;
    /// <summary>
    /// Helper whose GetTarget returns an open OdbcDataReader for a query, and whose SetTarget runs
    /// a non-query statement.
    /// </summary>
    Target target = new Target();
    Export exp = new Export();

    string connectionString;

    string Year;
    string DB;
    string Field;
    string BrandItem;
    string TypeId;


    OdbcDataReader rdr;
    string query;
    string Month;
    string Quantity;
    string Id;
    string brandName;
    int TargetType;
    /// <summary>
    /// Used only by Insert's ExecuteScalar lookup. Every other query goes through Target with
    /// connectionString instead.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// Function to Page_load.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Page_Load(object sender, System.EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);

        // These session markers are overwritten by Update, Delete and Insert as each statement is
        // prepared.
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before Select Query";

        // Kept raw because it is only compared with "0" and never placed in SQL text.
        BrandItem = Request.QueryString["BrandItem"];
        // Quoted query-string values are passed through SqlText so that they can sit inside '...'
        // literals in the SQL strings built below.
        BrandItemId = SqlText(Request.QueryString["TypeID"]);
        VendorId = SqlText(Request.QueryString["VendorID"]);
        Year = SqlText(Request.QueryString["Year"]);
        // A brand name already in session takes precedence over the BrandName query parameter.
        if (Session["TargetBrandName"] != null)
            brandName = (string)Session["TargetBrandName"];
        else
            brandName = Request.QueryString["BrandName"];
        // SqlName strips every character except letters, digits and '_'. For example, "Customer
        // Target" becomes "CustomerTarget", and the check below then accepts it.
        DB = SqlName(Request.QueryString["DB"]);
        Field = SqlName(Request.QueryString["Field"]);
        // The comparison ignores case, so "customertarget" also passes. Any other table or column
        // pair ends the request with HTTP 400 before any query runs.
        if (!string.Equals(DB, "CustomerTarget", StringComparison.OrdinalIgnoreCase) || !string.Equals(Field, "CustomerId", StringComparison.OrdinalIgnoreCase))  // the table and column Customer Target opens the page with
            throw new HttpException(400, "Unknown table name.");
        // A missing parameter gives 0, while non-numeric text throws. Because it is an int, it is
        // concatenated into the SQL unquoted.
        TargetType = Convert.ToInt32(Request.QueryString["TargetType"]);

        // The brand name is HTML-encoded before being shown, because it may come straight from the
        // query string.
        lblMode.Text = HttpUtility.HtmlEncode(brandName);


        // Runs only on the first request. On postback the boxes keep the values the user typed,
        // and the flags come from session.
        if (!Page.IsPostBack)
        {           
            Month = DB + ".Month";
            Quantity = DB + ".Quantity";
            Id = DB + ".BrandId";

            try
            {


                // "0" selects the BrandId column, and any other value selects ItemId. The
                // remaining filters are identical in both branches.
                if (BrandItem == "0")
                {
                    query = "select " + Month + "," + Quantity + " from " + DB + " where " + DB + ".TargetType= " + TargetType + " and " + DB + ".BrandId='" + BrandItemId + "' and " + DB + "." + Field + "='" + VendorId + "' and Year='" + Year + "'";
                }
                else 
                {
                    query = "select " + Month + "," + Quantity + " from " + DB + " where " + DB + ".TargetType= " + TargetType + " and " + DB + ".ItemId='" + BrandItemId + "' and " + DB + "." + Field + "='" + VendorId + "' and Year='" + Year + "'";
                }


                rdr = target.GetTarget(connectionString, query);
                while (rdr.Read())
                {

                    // Column 0 is the month and column 1 the quantity. Month values outside
                    // "1"–"12" are ignored, and if two rows share a month, the later one
                    // overwrites the box.
                    switch (rdr[0].ToString())
                    {
                        case "1": this.txtJan.Text = rdr[1].ToString();
                            initial[1] = 1;
                            break;
                        case "2": this.txtFeb.Text = rdr[1].ToString();
                            initial[2] = 1;
                            break;
                        case "3": this.txtMar.Text = rdr[1].ToString();
                            initial[3] = 1;
                            break;
                        case "4": this.txtApr.Text = rdr[1].ToString();
                            initial[4] = 1;
                            break;
                        case "5": this.txtMay.Text = rdr[1].ToString();
                            initial[5] = 1;
                            break;
                        case "6": this.txtJun.Text = rdr[1].ToString();
                            initial[6] = 1;
                            break;
                        case "7": this.txtJul.Text = rdr[1].ToString();
                            initial[7] = 1;
                            break;
                        case "8": this.txtAug.Text = rdr[1].ToString();
                            initial[8] = 1;
                            break;
                        case "9": this.txtSep.Text = rdr[1].ToString();
                            initial[9] = 1;
                            break;
                        case "10": this.txtOct.Text = rdr[1].ToString();
                            initial[10] = 1;
                            break;
                        case "11": this.txtNov.Text = rdr[1].ToString();
                            initial[11] = 1;
                            break;
                        case "12": this.txtDec.Text = rdr[1].ToString();
                            initial[12] = 1;
                            break;
                    }

                }

                rdr.Close();
                // The flags are saved so that the later Update postback can tell existing rows
                // from new ones.
                Session["initial"] = initial;
            }
            catch (OdbcException ex)
            {
                // Database errors are only logged. The page still renders, with whatever boxes
                // were filled before the failure.
                exp.WriteToLog("InsertTarget.aspx.cs:In Page_Load Function", ex.ToString());
            }
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Function to OnInit.
    /// </summary>
    /// <param name="e"></param>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Function to  InitializeComponent
    /// </summary>
    private void InitializeComponent()
    {
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btnCancel.Click += new EventHandler(btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    #region Button Event
    /// <summary>
    /// Function to btUpdate_Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btUpdate_Click(object sender, System.EventArgs e)
    {
         // Replaces the fresh all-zero field array with the flags saved on first load.
         initial = (int[])Session["initial"];

        for (int i = 1; i <= 12; i++)
        {
            // A month that had a row is updated when its box has text, and deleted when the box
            // was cleared.
            if (initial[i] == 1)
            {
                string qty = GetQty(i);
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
                // A month without a row gets an insert only if text was entered, so blank new
                // months create nothing.
                string qty = GetQty(i);
                if (qty != "")
                {
                    initial[i] = 1;
                    Insert(qty, i);
                }
            }
        }

        // Clicks the opener's btnSelectedRecord element and then closes this popup. Both scripts
        // are written into the response after all months are processed.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }
    #endregion

    #region Private Functions

    /// <summary>
    /// Function of GetQty are ...
    /// Apr
    /// May
    /// Jun
    /// Jul
    /// Aug
    /// Sep
    /// Oct
    /// Nov
    /// Dec
    /// Jan
    /// Feb
    /// Mar
    /// </summary>
    /// <param name="month"></param>
    /// <returns></returns>
    private string GetQty(int month)
    {
        string q = "";
        // Maps month number to its text box. Any number outside 1–12 yields an empty string, which
        // the caller treats like a blank box.
        switch (month)
        {           

            case 1:q = this.txtJan.Text;                    
                break;
            case 2:q = this.txtFeb.Text;                    
                break;
            case 3:q = this.txtMar.Text;                    
                break;
            case 4:q = this.txtApr.Text;                    
                break;
            case 5:q = this.txtMay.Text;                    
                break;
            case 6:q = this.txtJun.Text;                    
                break;
            case 7:q = this.txtJul.Text;                    
                break;
            case 8:q = this.txtAug.Text;                    
                break;
            case 9:q = this.txtSep.Text;                    
                break;
            case 10:q = this.txtOct.Text;                    
                break;
            case 11:q = this.txtNov.Text;                    
                break;
            case 12:q = this.txtDec.Text;                    
                break;
            default: return q;
                
        }

        return q;
    }

    /// <summary>
    /// Function of Update the Target for Sales/FOC/NPR..
    /// </summary>
    /// <param name="qty"></param>
    /// <param name="mon"></param>
    private void Update(string qty, int mon)
    {
        // Non-numeric text leaves the stored row unchanged without any message. This check matters
        // because qty is placed into the SQL unquoted.
        if (!IsNumber(qty))
            return;

        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before update Query";

        string month = mon.ToString();

        // Year is expected to have two parts separated by '-'. spl[0] is used for months from
        // FYear onward and spl[1] for earlier months, and a Year without '-' throws when spl[1] is
        // read.
        string[] spl = Year.Split('-');
        string date = "";
        int targetday = 0;
        // Session["FYear"] is the month number at which the first part of Year applies. For
        // example, with FYear 4, month 5 takes spl[0] and month 2 takes spl[1].
        int fyear = Convert.ToInt32(Session["FYear"].ToString());

        // Column 1 of the TARGETDAY setting gives the day of month. If several rows match, the
        // last one wins, and if there is no row or the value is 0, the month's last day is used.
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");

        while (rdr.Read())
        {
            targetday = int.Parse(rdr[1].ToString());
        }


        if (mon >= fyear)
        {

            if (targetday == 0)
            {
                targetday = DateTime.DaysInMonth(int.Parse(spl[1]), int.Parse(month.PadLeft(2, '0')));
            }
            // Builds a string of the form year part, two-digit month, then day, such as
            // "<spl[0]>-05-31" for month 5 with no TARGETDAY set.
            date += spl[0] + "-" + month.PadLeft(2, '0') + "-" + targetday;
        }
        else
        {


            if (targetday == 0)
            {
                targetday = DateTime.DaysInMonth(int.Parse(spl[1]), int.Parse(month.PadLeft(2, '0')));
            }
            date += spl[1] + "-" + month.PadLeft(2, '0') + "-" + targetday;
        }

        try
        {
            string targetUpdate = "";
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];            

            if(BrandItem == "0")
            {
                // The WHERE clause matches the same key Page_Load reads with: customer, brand or
                // item, month, Year and TargetType. As a result, only the row that filled this
                // month's box is changed.
                targetUpdate = "update " + DB + " set Quantity=" + qty + " where " + Field + "='" + VendorId + "' and BrandId='" + BrandItemId + "' and month=" + month + " and Year='" + Year + "' and TargetType =" + Convert.ToInt32(Request.QueryString["TargetType"]);
            }
            else
            {
                targetUpdate = "update " + DB + " set Quantity=" + qty + " where " + Field + "='" + VendorId + "' and itemId='" + BrandItemId + "' and month=" + month + " and Year='" + Year + "' and TargetType =" + Convert.ToInt32(Request.QueryString["TargetType"]);
            }

            target.SetTarget(connectionString, targetUpdate);
            Session["ErrorPosition"] = "After update Query";


        }
        catch (OdbcException ex)
        {
            // Logging instead of rethrowing lets btUpdate_Click go on to the remaining months.
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Update Function", ex.ToString());
        }
    }

    /// <summary>
    /// Function of Delete
    /// </summary>
    /// <param name="qty"></param>
    /// <param name="mon"></param>
    private void Delete(string qty, int mon)
    {
        // No IsNumber check is made here because qty is always empty at this point and is never
        // placed in the statement.
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Delete()";
        Session["ErrorPosition"] = "Before delete Query";

        string month = mon.ToString();

        string[] spl = Year.Split('-');
        string date = "";
        int targetday = 0;
        int fyear = Convert.ToInt32(Session["FYear"].ToString());

        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");

        while (rdr.Read())
        {
            targetday = int.Parse(rdr[1].ToString());
        }


        if (mon >= fyear)
        {

            if (targetday == 0)
            {
                targetday = DateTime.DaysInMonth(int.Parse(spl[1]), int.Parse(month.PadLeft(2, '0')));
            }
            date += spl[0] + "-" + month.PadLeft(2, '0') + "-" + targetday;
        }
        else
        {


            if (targetday == 0)
            {
                targetday = DateTime.DaysInMonth(int.Parse(spl[1]), int.Parse(month.PadLeft(2, '0')));
            }
            date += spl[1] + "-" + month.PadLeft(2, '0') + "-" + targetday;
        }


        try
        {
            string targetDelete = "";
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            if (BrandItem == "0")
            {
                // Deletes by the same key used in Update and in the Page_Load select.
                targetDelete = "delete " + DB + " where " + Field + "='" + VendorId + "' and BrandId='" + BrandItemId + "' and month=" + month + " and Year='" + Year + "' and TargetType =" + Convert.ToInt32(Request.QueryString["TargetType"]);
            }
            else
            {
                targetDelete = "delete " + DB + " where " + Field + "='" + VendorId + "' and itemId='" + BrandItemId + "' and month=" + month + " and Year='" + Year + "' and TargetType =" + Convert.ToInt32(Request.QueryString["TargetType"]);
            }

            target.SetTarget(connectionString, targetDelete);
            Session["ErrorPosition"] = "After delete Query";


        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Delete Function", ex.ToString());
        }
    }

    /// <summary>
    /// Function to Insert
    /// </summary>
    /// <param name="qty"></param>
    /// <param name="mon"></param>
    private void Insert(string qty, int mon)
    {
        // The same numeric gate as in Update. A month with non-numeric text gets no row.
        if (!IsNumber(qty))
            return;

        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Insert()";
        Session["ErrorPosition"] = "Before Insert Query";

        string month = mon.ToString();

        string[] spl = Year.Split('-');
        string date = "";
        int targetday = 0;
        int fyear = Convert.ToInt32(Session["FYear"].ToString());

        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");

        while (rdr.Read())
        {
            targetday = int.Parse(rdr[1].ToString());
        }

            
        if (mon >= fyear)
        {

            if (targetday == 0)
            {
                targetday = DateTime.DaysInMonth(int.Parse(spl[1]), int.Parse(month.PadLeft(2, '0')));
            }
            date += spl[0] + "-" + month.PadLeft(2, '0') + "-" + targetday;
        }
        else
        {


            if (targetday == 0)
            {
                targetday = DateTime.DaysInMonth(int.Parse(spl[1]), int.Parse(month.PadLeft(2, '0')));
            }
            date += spl[1] + "-" + month.PadLeft(2, '0') + "-" + targetday; 
        }

        
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            string targetInsert = "";

            if (BrandItem == "0")
            {
                // For a brand, fetches an item in that brand (ITEMID whose SUBGROUPID is the
                // brand). For an item, fetches its brand's SUBGROUPID. The result becomes TypeId.
                targetInsert = "SELECT ITEMID FROM ITEMDETAILS WHERE ITEMDETAILS.SUBGROUPID='" + BrandItemId + "' AND GROUPID='BRAND'";
            }
            else
            {
                targetInsert = "SELECT SUBGROUPID FROM ITEMDETAILS WHERE ITEMDETAILS.ITEMID='" + BrandItemId + "' AND GROUPID='BRAND'";
            }                        

            OdbcCommand objcmdbrand = new OdbcCommand(targetInsert, conn);
            conn.Open();
            // ExecuteScalar returns the first column of the first row. The value is escaped with
            // SqlText because it is placed in quoted literals below.
            TypeId = SqlText(objcmdbrand.ExecuteScalar().ToString());
            conn.Close();

            // Picks a column layout per table name, using exact case-sensitive string comparison.
            if (DB == "OutletTarget")
            {
                targetInsert = "insert into " + DB + " values('" + VendorId + "','" + BrandItemId + "','" + Year + "'," + month + "," + qty + ",'" + date + "','" + TypeId + "')";
            }
            else if (DB == "DistributorPrimaryTarget")
            {
                 targetInsert = "insert into DistributorPrimaryTarget(DistributorId,BrandId,[Year],[Month],Quantity,[Date]) values('" + VendorId + "','" + (BrandItem == "0" ? BrandItemId : TypeId) + "','" + Year + "'," + month + "," + qty + ",'" + date + "' )"; 
            }
            else if (DB == "CustomerTarget")
            {
                 // BrandId then ItemId: for a brand the brand is BrandItemId and its item TypeId, as the load, update and delete read them.
                 targetInsert = "insert into CustomerTarget values('" + VendorId + "','" + (BrandItem == "0" ? BrandItemId : TypeId) + "','" + Year + "'," + month + "," + qty + ",'" + date + "','" + (BrandItem == "0" ? TypeId : BrandItemId) + "'," + Convert.ToInt32(Request.QueryString["TargetType"]) + ",0)"; 

            }
            else if (BrandItem =="0")
            {
                targetInsert = "insert into " + DB + " values('" + VendorId + "','" + BrandItemId + "','" + Year + "'," + month + "," + qty + ",'" + date + "','" + TypeId + "'," + Convert.ToInt32(Request.QueryString["TargetType"]) + ")";
            }
            else
            {
                targetInsert = "insert into " + DB + " values('" + VendorId + "','" + TypeId + "','" + Year + "'," + month + "," + qty + ",'" + date + "','" + BrandItemId + "'," + Convert.ToInt32(Request.QueryString["TargetType"]) + " )";
            }

            // The statement is run through Target with the configured connection string, not
            // through conn.
            target.SetTarget(connectionString, targetInsert);
            Session["ErrorPosition"] = "After insert into DistributorPrimaryTarget";

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Insert Function", ex.ToString());
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can be placed inside a quoted SQL literal.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string SqlText(string value)
    {
        // Null passes through unchanged. For example, "O'Neil" becomes "O''Neil", which SQL reads
        // back as O'Neil inside quotes.
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Keeps only the characters allowed in a table or column name.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string SqlName(string value)
    {
        if (value == null)
            return null;

        StringBuilder name = new StringBuilder();
        foreach (char c in value)
        {
            // char.IsLetterOrDigit accepts Unicode letters and digits as well as ASCII ones.
            if (char.IsLetterOrDigit(c) || c == '_')
                name.Append(c);
        }
        return name.ToString();
    }

    /// <summary>
    /// Checks that the quantity is a plain number.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static bool IsNumber(string value)
    {
        double number;
        // Uses the invariant culture with NumberStyles.Float. So "12.5" and "1e3" pass, while
        // "1,5", "12 units" and an empty string fail.
        return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
    }

    #endregion

    /// <summary>
    /// Closes the window.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnCancel_Click(object sender, EventArgs e)
    {       
        // Closes the popup without saving. Unlike Update, it does not click the opener's button.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");         
    }
}
