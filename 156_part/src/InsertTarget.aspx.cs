/*
 * Shows a popup for entering one target quantity per period for a single brand or group entity.
 * For each period listed in the session value strDateDiff it builds a label, a text box and a
 * range validator, then prefills them from targetdetails for the master ID and entity given in the
 * query string. Page_Load rebuilds these controls on every request, because the Update button
 * handler finds the boxes by ID and writes their values into the session DataTable dgTargetDetails
 * before asking the opener page to refresh. The Delete button removes the matching master record
 * and its details rows from the database. The Update, Delete and Insert helpers build SQL for
 * per-month target rows and share the TARGETDAY setting and a financial-year date rule.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Collections.Generic;

public partial class InsertTarget : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    string BrandId;
    string ItemId;
    string BrandItemId;
    string VendorId;
    string connectionString;
    string Year;    
    string DB;
    string Field;
    string BrandItem;
    string TypeId;
    string GROUP;
    string UniqueId;

    string ClassType;
    string ClassTypeId;
    string ClassTypeName;
    string UOMID;
    string UOM;

    OdbcDataReader rdr;
    string query;
    /// <summary>
    /// Thirteen zeros, stored in session on the first load and read back by btUpdate_Click.
    /// </summary>
    int[] initial = new int[13];
    Target target = new Target();
    Export exp = new Export();
    OdbcCommand cm = new OdbcCommand();
    string Month;
    string Quantity;
    string Id;
    string brandName;
    string ID;
    int TargetType;
    OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before Select Query";

        // ID is the target master id and ClassTypeId the entity id used by the targetdetails
        // lookup; the same ClassTypeId also picks the row in the session table on Update.
        ID = Request.QueryString["ID"];
        VendorId = Request.QueryString["VendorID"];
        ClassType = Request.QueryString["ClassType"];
        ClassTypeId = Request.QueryString["ClassTypeId"];
        UOM = Request.QueryString["UOM"];

        Year = Request.QueryString["Year"];
        // A brand name left in session takes precedence over the BrandName query value.
        if (Session["TargetBrandName"] != null)
        {
            brandName = (string)Session["TargetBrandName"];
        }
        else
        {
            brandName = Request.QueryString["BrandName"];
        }
        ClassTypeName = brandName;
        GROUP = Request.QueryString["GROUP"];
        DB = Request.QueryString["DB"];
        Field = Request.QueryString["Field"];
        // the tables and columns its openers pass: Target Details, Salesman, Customer, Distributor and Primary Target
        if (!new[] { "SalesmanTarget.SalesmanId", "SalesmanTarget.UserId", "CustomerTarget.CustomerId", "DistributorTarget.DistributorId", "DistributorPrimaryTarget.DistributorId" }.Contains(DB + "." + Field, StringComparer.OrdinalIgnoreCase))
            throw new HttpException(400, "Unknown table name.");
        // A missing TargetType becomes 0, as Convert.ToInt32 returns 0 for a null string; any
        // other non-numeric text throws.
        TargetType =Convert.ToInt32(Request.QueryString["TargetType"]);

        // Query and session values are HTML-encoded before they are shown in the labels.
        lblMode.Text = Server.HtmlEncode(brandName);
        lblUOM.Text = "In " + Server.HtmlEncode(UOM);

        // Both session values must already be set by the opener page; a missing strDateDiff throws
        // on ToString.
        dtTargetDetails = (DataTable)Session["dgTargetDetails"];
        dvtargetDetails = dtTargetDetails.DefaultView;
        strDateDiff = Session["strDateDiff"].ToString();
        // strDateDiff is a comma-joined list with a trailing comma, which is trimmed before
        // splitting. Each item carries a three-character period name right after a '}'. For
        // example, an item ending in '}Jan' gives the suffix Jan, which is used for control IDs
        // and lookup keys.
        month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

        Dictionary<string, string> dic = new Dictionary<string, string>();
        string value = "";

        conn.Open();
        // In single-target mode the list holds exactly one item, whose suffix is Tar. The query
        // therefore aliases its one value as Tar, which lines up with the box ID txtTar.
        if (strDateDiff == "{0}Target,")
        {
            cm.Connection = conn;
            Session["ErrorPosition"] = "Before SELECT Query";
            cm.CommandText = "select top 1 'Tar' as [MonthName],target from targetdetails where targetmasterid=? and entityid=?";
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@targetmasterid", ID ?? "");
            cm.Parameters.AddWithValue("@entityid", ClassTypeId ?? "");

            rdr = cm.ExecuteReader();
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    dic.Add(rdr["MonthName"].ToString(), rdr["target"].ToString());                   
                }
            }
        }
        else
        {
            cm.Connection = conn;
            Session["ErrorPosition"] = "Before SELECT Query";
            // Each detail row's fromdate gives a month name cut to three letters, e.g. January
            // becomes Jan, matching the box suffixes. dic.Add throws if two rows share a month, so
            // each month must appear at most once per master and entity.
            cm.CommandText = "select cast(datename(mm,fromdate) as varchar(3)) as [MonthName],target from targetdetails where targetmasterid=? and entityid=?";
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@targetmasterid", ID ?? "");
            cm.Parameters.AddWithValue("@entityid", ClassTypeId ?? "");

            rdr = cm.ExecuteReader();
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    dic.Add(rdr["MonthName"].ToString(), rdr["target"].ToString());                    
                }
            }
        }
        conn.Close();

        // The table is rebuilt on every request, postbacks included, because dynamically added
        // controls must exist again for their posted values to be read in the click handlers.
        Table Table1 = new Table();
        Table1.ID = "Table1";
        panelTable.Controls.Add(Table1);

        TableRow tr = new TableRow();

        for (int cnt = 0; cnt < month.Length; cnt++)
        {
            // DivRem sets modu to 1 for cnt 0, 2 and 4 and to 0 for cnt 1, 3 and 5. A new row
            // therefore starts every other period, and the periods sit two to a row.
            int modu = 0;
            Math.DivRem(cnt + 1, 2, out modu);

            if (modu != 0)
            { tr = new TableRow(); }
          
            TableCell tc1 = new TableCell();

            Label lblMonth = new Label();

            // Control IDs use the same three-character suffix: label lblJan, box txtJan, validator
            // validatorIDJan. GetQty and the single-period relabel below rely on these names.
            lblMonth.ID = "lbl" + month[cnt].Substring(month[cnt].IndexOf('}') + 1, 3);
            lblMonth.Text = month[cnt].Substring(month[cnt].IndexOf('}') + 1, 3) + ": ";
            lblMonth.CssClass = "tblLabel";
            
            Form1.Controls.Add(lblMonth);
            tc1.Controls.Add(lblMonth);
            tr.Cells.Add(tc1);
            
            TextBox txtMonth = new TextBox();
            string strText=month[cnt].Substring(month[cnt].IndexOf('}') + 1, 3);
            txtMonth.ID = "txt" +  month[cnt].Substring(month[cnt].IndexOf('}') + 1, 3);
            txtMonth.Attributes.Add("runat", "server");
            txtMonth.CssClass = "txtbox";
            txtMonth.Width = 75;

            Form1.Controls.Add(txtMonth);
             
            //Range validator   
            RangeValidator rngVal = new RangeValidator();
            // The validator accepts numbers from 0 to 9999999 compared as Double. It does not
            // check an empty box, which btUpdate_Click then skips.
            rngVal.ControlToValidate = "txt" + month[cnt].Substring(month[cnt].IndexOf('}') + 1, 3);
            rngVal.MinimumValue = "0";
            rngVal.MaximumValue = "9999999";
            rngVal.Type = ValidationDataType.Double;
            rngVal.ErrorMessage = "Target Must be > 0";
            rngVal.Attributes.Add("runat", "server");
            rngVal.ID = "validatorID" +month[cnt].Substring(month[cnt].IndexOf('}') + 1, 3);
            Form1.Controls.Add(rngVal);
           
            // A box is prefilled only when a stored target exists for its suffix; otherwise it
            // starts empty.
            if (dic.Count > 0)
            {
                if (dic.TryGetValue(month[cnt].Substring(month[cnt].IndexOf('}') + 1, 3), out value))
                {
                    txtMonth.Text = dic[month[cnt].Substring(month[cnt].IndexOf('}') + 1, 3)];
                }

            }
            
            tc1.Controls.Add(txtMonth);
            tr.Cells.Add(tc1);
            Table1.Rows.Add(tr);
           
        }
        
        // Validation errors are shown only in a message box, not on the page.
        Form.Controls.Add(new ValidationSummary() { ShowMessageBox = true, ShowSummary = false });
        // With a single period, the label is renamed to 'Target: ' instead of showing the
        // three-character suffix.
        if (month.Length == 1)
        {
            Label lblMonth1 = new Label();
            lblMonth1 = (Label)Form1.FindControl("lbl" + month[0].Substring(month[0].IndexOf('}') + 1, 3));
            lblMonth1.Text = "Target: ";            
        }

        if (!this.Page.IsPostBack)
        {                   
            try
            {

                // The zero array is stored once, on the first load; btUpdate_Click reads it back
                // from session.
                Session["initial"] = initial;
               
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("InsertTarget.aspx.cs:In Page_Load Function", ex.ToString());
            }

        }


    } 

    string strDateDiff;
    string[] month;

    DataTable dtTargetDetails;
    DataView dvtargetDetails;

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent wires the Update, Cancel and Load handlers before the base init runs.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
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
    #endregion
    private void btUpdate_Click(object sender, System.EventArgs e)
    {

        // Nothing is written when any range validator fails.
        if (!Page.IsValid)
            return;

        // The session table must hold a row whose BrandId equals ClassTypeId, or drs[0] throws;
        // only the first match is updated.
        DataRow[] drs = dtTargetDetails.Select("BrandId='" + ClassTypeId + "'");
        int rowIndex = dtTargetDetails.Rows.IndexOf(drs[0]);        

        initial = (int[])(Session["initial"]);
        int col = 0;
        int totalCol = 1;
        decimal total = 0;
        // Period i, counted from 1, goes to column i+1, and column 1 takes the running total of
        // the filled boxes. Example with boxes 100, empty and 50: column 2 gets 100 and the total
        // is 100, column 3 keeps its old value, and column 4 gets 50 with a total of 150.
        for (int i = 1; i <= month.Length; i++)
        {
            string qty = GetQty(i);
            col = i + 1;
            if (qty != "")
            {                
                total += decimal.Parse(qty);
                dtTargetDetails.Rows[rowIndex][col] = qty;
                dtTargetDetails.Rows[rowIndex][totalCol] = total.ToString();
            }
        }

        // Changes are accepted and the table is put back in session before the opener's
        // btnRefreshTarget button is clicked to redraw from it; then the popup closes.
        dtTargetDetails.AcceptChanges();
        Session["dgTargetDetails"] = dtTargetDetails;

        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnRefreshTarget').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }


    /// <summary>
    /// Take the value in each textbox in obj
    /// </summary>
    /// <param name="cnt"></param>
    private string GetQty(int cnt)
    {
        // cnt counts from 1, so period cnt maps to month[cnt - 1]. The box is found by the
        // txt-plus-suffix ID given in Page_Load, and its posted text is returned, which is empty
        // when nothing was entered.
        string QTY="";
        TextBox obj = new TextBox();
        string mon = "txt" +  month[cnt - 1].Substring(month[cnt - 1].IndexOf('}') + 1, 3);

        obj = (TextBox)Form1.FindControl("txt" + month[cnt - 1].Substring(month[cnt - 1].IndexOf('}') + 1, 3));
        QTY = obj.Text;
        return QTY;
    }
    void Update(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before update Query";
        string lstMonth = mon.ToString();
        // Update, Delete and Insert share the same date step. Year is expected as 'first-second'.
        // Months at or after FYear take the first year and earlier months take the second. Example
        // with FYear 4: month 5 gives first-05-day and month 2 gives second-02-day.
        string[] yr = Year.Split('-');
        string Date = "";
        int lngth = 0;
        int fYear = Convert.ToInt32(Session["FYear"].ToString());
        // The second column of the TARGETDAY settings row gives the day, and the last row read
        // wins. A day of 0 is replaced below by the number of days in the month.
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            lngth = int.Parse(rdr[1].ToString());
        }

        if (mon >= fYear)
        {

            if (lngth == 0)
                lngth = DateTime.DaysInMonth(int.Parse(yr[1]), int.Parse(lstMonth.PadLeft(2, '0')));

            Date = "" + yr[0] + "-" + lstMonth.PadLeft(2, '0') + "-" + lngth;
        }
        else
        {
            if (lngth == 0)
                lngth = DateTime.DaysInMonth(int.Parse(yr[1]), int.Parse(lstMonth.PadLeft(2, '0')));
            Date = "" + yr[1] + "-" + lstMonth.PadLeft(2, '0') + "-" + lngth;
        }

        try
        {
            string sql = "";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // A BrandItem of "0" selects the BrandId column and any other value selects itemId.
            // The row is matched by entity, brand or item, month, Year and TargetType.
            if (BrandItem == "0")
            {
                sql = "update " + DB + " set Quantity=" + qty + " where " + Field + "='" + VendorId + "' and BrandId='" + BrandItemId + "' and month=" + lstMonth + " and Year='" + Year + "' and TargetType =" + TargetType;
            }
            else
            {
                sql = "update " + DB + " set Quantity=" + qty + " where " + Field + "='" + VendorId + "' and itemId='" + BrandItemId + "' and month=" + lstMonth + " and Year='" + Year + "' and TargetType =" + TargetType; 
            }
            target.SetTarget(connectionString, sql);
            Session["ErrorPosition"] = "After update Query";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Update Function", ex.ToString());
        }

    }

    void Delete(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Delete()";
        Session["ErrorPosition"] = "Before delete Query";
        string lstMonth = mon.ToString();        
        string[] yr = Year.Split('-');
        string Date = "";
        int lngth = 0;
        int fYear = Convert.ToInt32(Session["FYear"].ToString());
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            lngth = int.Parse(rdr[1].ToString());
        }

        if (mon >= fYear)
        {

            if (lngth == 0)
                lngth = DateTime.DaysInMonth(int.Parse(yr[1]), int.Parse(lstMonth.PadLeft(2, '0')));

            Date = "" + yr[0] + "-" + lstMonth.PadLeft(2, '0') + "-" + lngth;
        }
        else
        {
            if (lngth == 0)
                lngth = DateTime.DaysInMonth(int.Parse(yr[1]), int.Parse(lstMonth.PadLeft(2, '0')));
            Date = "" + yr[1] + "-" + lstMonth.PadLeft(2, '0') + "-" + lngth;
        }

        try
        {
            string sql = "";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (BrandItem == "0")
            {
                // This uses the same matching as Update but without TargetType, so rows of every
                // target type for that month are removed.
                sql = "delete " + DB + " where " + Field + "='" + VendorId + "' and BrandId='" + BrandItemId + "' and month=" + lstMonth + " and Year='" + Year + "'"; 
            }
            else
            {
                sql = "delete " + DB + " where " + Field + "='" + VendorId + "' and itemId='" + BrandItemId + "' and month=" + lstMonth + " and Year='" + Year + "'"; 
            }
            target.SetTarget(connectionString, sql);
            Session["ErrorPosition"] = "After delete Query";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Delete Function", ex.ToString());
        }

    }


    void Insert(string qty, int mon)
    {

        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Insert()";
        Session["ErrorPosition"] = "Before Insert Query";
        string lstMonth = mon.ToString();
        string[] yr = Year.Split('-');
        string Date="";
        int lngth=0;
        int fYear=Convert.ToInt32(Session["FYear"].ToString());
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            lngth =int.Parse(rdr[1].ToString());
        }
       
        if (mon >= fYear )
        {

            if (lngth == 0)
                lngth = DateTime.DaysInMonth(int.Parse(yr[1]), int.Parse(lstMonth.PadLeft(2, '0')));
            
            Date = "" + yr[0] + "-" + lstMonth.PadLeft(2, '0') + "-" + lngth;
        }
        else
        {
            if (lngth == 0)
                lngth = DateTime.DaysInMonth(int.Parse(yr[1]), int.Parse(lstMonth.PadLeft(2, '0')));
            Date = "" + yr[1] + "-" + lstMonth.PadLeft(2, '0')  + "-" + lngth;
        }

        
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string sqlInsert = "";

            // OutletTarget and DistributorPrimaryTarget rows go straight into their own table;
            // every other DB value uses a master row plus details rows.
            if (DB == "OutletTarget")
            {
                sqlInsert = "insert into " + DB + " values('" + VendorId + "','" + BrandItemId + "','" + Year + "'," + lstMonth + "," + qty + ",'" + Date + "','"+TypeId+"')";               
            }

            else if (DB == "DistributorPrimaryTarget")
            {
                sqlInsert = "insert into DistributorPrimaryTarget(DistributorId,BrandId,[Year],[Month],Quantity,[Date]) values('" + VendorId + "','" + BrandId + "','" + Year + "'," + lstMonth + "," + qty + ",'" + Date + "' )";
            }

            else // changes for Brand/Item/TTM Target
            {
                // The entity column is DB with 'Target' removed, e.g. SalesmanTarget gives
                // SalesmanId in SalesmanTargetMaster. If several masters match, the last one read
                // sets UniqueId.
                rdr = target.GetTarget(connectionString, "select ID from dbo." + DB + "Master where " +  DB.Replace("Target","") +  "Id = '" + VendorId + "' and TARGETTYPEID = '" + TargetType + "' and [GROUP] = '" + ClassType + "'  and GROUPID = '" + ClassTypeId + "' ");

                while (rdr.Read())
                {
                    UniqueId = rdr["ID"].ToString();
                }

                if (string.IsNullOrEmpty(UniqueId))
                {
                    string CreatedDate = System.DateTime.Today.Date.ToString("dd/MMM/yyyy");

                    // With no master yet, one is inserted with today's date as both of its date
                    // values. Its ID is then taken as one less than what GetNextID reports for the
                    // master table, and the details row is linked to that ID.
                    sqlInsert = " insert into " + DB + "Master values('" + VendorId + "','" + TargetType + "','" + ClassType + "','" + ClassTypeId + "','" + CreatedDate + "','" + CreatedDate + "')";
                    target.SetTarget(connectionString, sqlInsert);

                    Torrarix bizObj = new Torrarix();
                    UniqueId = (bizObj.GetNextID(connectionString, DB + "Master", "ID") - 1).ToString();

                    sqlInsert = "insert into " + DB + "Details values('" + UniqueId + "','" + lstMonth + "','" + Year + "','" + qty + "')";
                }
                else
                {
                    sqlInsert = "insert into " + DB  + "Details values('" + UniqueId + "','" + lstMonth + "','" + Year + "','" + qty + "')";
                }
            }

           
            // Runs the single insert for the first two branches, or the details insert for the
            // master branch.
            target.SetTarget(connectionString, sqlInsert);
            Session["ErrorPosition"] = "After insert into DistributorPrimaryTarget";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Insert Function", ex.ToString());
        }
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    private static string QuoteName(string name)
    {
        // Wraps a name in brackets and doubles any ']' inside it, e.g. a]b becomes [a]]b].
        return "[" + name.Replace("]", "]]") + "]";
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        conn.Open();
        try
        {
            // Table and column names are bracketed by QuoteName, while the four values go in as
            // positional ODBC parameters. The column is DB without 'Target', e.g. CustomerTarget
            // gives [CustomerId] in [CustomerTargetMaster].
            OdbcCommand cmdDelete = new OdbcCommand("select ID from dbo." + QuoteName(DB + "Master") + " where " + QuoteName(DB.Replace("Target", "") + "Id") + " = ? and TARGETTYPEID = ? and [GROUP] = ? and GROUPID = ? ", conn);
            cmdDelete.Parameters.AddWithValue("@vendorid", VendorId ?? "");
            cmdDelete.Parameters.AddWithValue("@targettypeid", TargetType.ToString());
            cmdDelete.Parameters.AddWithValue("@group", ClassType ?? "");
            cmdDelete.Parameters.AddWithValue("@groupid", ClassTypeId ?? "");
            rdr = cmdDelete.ExecuteReader();
            // If several master rows match, the last one read sets UniqueId; if none match,
            // UniqueId stays empty and nothing is deleted.
            while (rdr.Read())
            {
                UniqueId = rdr["ID"].ToString();
            }
            rdr.Close();

            if (!string.IsNullOrEmpty(UniqueId))
            {
                string CreatedDate = System.DateTime.Today.Date.ToString("dd/MMM/yyyy");

                // Details rows are removed before their master so that none are left pointing at a
                // missing ID. They are keyed by the DB-plus-Id column, e.g. [CustomerTargetId] in
                // [CustomerTargetDetails].
                query = " Delete " + QuoteName(DB + "Details") + " where " + QuoteName(DB + "Id") + "=?";
                cmdDelete = new OdbcCommand(query, conn);
                cmdDelete.Parameters.AddWithValue("@id", UniqueId);
                cmdDelete.ExecuteNonQuery();

                query = " Delete " + QuoteName(DB + "Master") + " where id=?";
                cmdDelete = new OdbcCommand(query, conn);
                cmdDelete.Parameters.AddWithValue("@id", UniqueId);
                cmdDelete.ExecuteNonQuery();
            }
        }
        finally
        {
            conn.Close();
        }
        
        // The opener's btnSelectedRecord button is clicked so it reloads, then the popup closes;
        // these scripts run even when no master matched.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }
}
