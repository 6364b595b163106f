/*
 * Shows a popup form for entering target quantities per period for one entity and group, then
 * writes the entered values back into a DataTable that the opening page keeps in session.
 * Page_Load rebuilds one label, text box and range validator per entry of the session string
 * strDateDiff on every request. It prefills the boxes from the targetdetails rows that match the
 * ID and ClassTypeId query values. btUpdate_Click reads those boxes through GetQty, stores each
 * value and a running total in the session table's row, then makes the opener refresh and the
 * popup close. btnDelete_Click removes the matching master row and its details rows from the table
 * pair named by the DB query value, while Insert, Update and Delete build SQL for the same tables,
 * escaping text with SqlText and names with SqlName.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

public partial class InsertTarget : System.Web.UI.Page
{
    private GenClass objGen = new GenClass();
    /// <summary>
    /// Thirteen zeroed counters, stored in Session["initial"] on the first load and read back in
    /// btUpdate_Click.
    /// </summary>
    private int[] initial = new int[13];
    /// <summary>
    /// Request values captured in Page_Load; DB and Field name the target table and its entity
    /// column and are checked against a fixed list before anything else uses them.
    /// </summary>
    string BrandId, ItemId, BrandItemId, VendorId, connectionString, Year, DB, Field, BrandItem, TypeId, GROUP,UniqueId,ClassType,ClassTypeId,ClassTypeName, UOMID, UOM;
    /// <summary>
    /// Helper whose GetTarget returns a reader and whose SetTarget runs a statement, each given the
    /// connection string.
    /// </summary>
    Target target = new Target();
    Export exp = new Export();
    OdbcCommand cm = new OdbcCommand();
    OdbcDataReader rdr;
    string query;
    string Month, Quantity, Id, brandName,ID;
    int TargetType;

    OdbcConnection conn;
    private DataView dvtargetDetails;
    /// <summary>
    /// Working copy of the grid table the opener put in Session["dgTargetDetails"]; btUpdate_Click
    /// edits it and stores it back.
    /// </summary>
    private DataTable dtTargetDetails;
    private string strDateDiff;
    /// <summary>
    /// Period entries split from strDateDiff; the three characters after each '}' name the
    /// controls, so an entry ending "}Jan" gives txtJan and "{0}Target" gives txtTar.
    /// </summary>
    private string[] month;


    /// <summary>
    /// Doubles every single quote so a value can sit inside a '...' SQL literal; null stays null,
    /// which concatenates as an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Wraps a table or column name in square brackets and doubles any ']' inside it, so "a]b"
    /// becomes "[a]]b]"; a null name gives "[]".
    /// </summary>
    private static string SqlName(string name)
    {
        return "[" + (name ?? "").Replace("]", "]]") + "]";
    }

    private void Page_Load(object sender, EventArgs e)
    {

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // This connection is opened only around the prefill query below and closed right after it.
        conn = new OdbcConnection(connectionString);

        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before Select Query";
        ID = Request.QueryString["ID"];
        VendorId = Request.QueryString["VendorID"];
        ClassType = Request.QueryString["ClassType"];
        ClassTypeId = Request.QueryString["ClassTypeId"];
        UOM = Request.QueryString["UOM"];
        Year = Request.QueryString["Year"];

        // A brand name left in session takes priority over the BrandName query value.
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
        if (!Array.Exists(new[] { "SalesmanTarget.SalesmanId", "SalesmanTarget.UserId", "CustomerTarget.CustomerId", "DistributorTarget.DistributorId", "DistributorPrimaryTarget.DistributorId" }, t => string.Equals(t, DB + "." + Field, StringComparison.OrdinalIgnoreCase)))
            throw new HttpException(400, "Unknown table name.");
        // Convert.ToInt32 gives 0 for a missing TargetType and throws on text that is not a whole
        // number.
        TargetType = Convert.ToInt32(Request.QueryString["TargetType"]);
        // Encoded because brandName and UOM come straight from the request or session.
        lblMode.Text = Server.HtmlEncode(brandName);
        lblUOM.Text = "In " + Server.HtmlEncode(UOM);
        // Requires the opener to have placed both the table and strDateDiff in session before this
        // popup loads.
        dtTargetDetails = (DataTable)Session["dgTargetDetails"];

        dvtargetDetails = dtTargetDetails.DefaultView;

            strDateDiff = Session["strDateDiff"].ToString();

            // Drops the trailing separator before splitting, so "{0}Target," yields the single
            // entry "{0}Target".
            month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');



            Dictionary<string, string> dict = new Dictionary<string, string>();
            string findValue = "";
            conn.Open();
            // A single overall target: the query returns one row labelled 'Tar', which matches the
            // three characters after '}' in "{0}Target", so the one box gets prefilled.
            if (strDateDiff == "{0}Target,")
            {
                cm.Connection = conn;
                Session["ErrorPosition"] = "Before SELECT Query";
                cm.CommandText = "select top 1 'Tar' as [MonthName],target from targetdetails where targetmasterid=? and entityid=?";
                cm.Parameters.Clear();
                cm.Parameters.AddWithValue("@ID", ID ?? "");
                cm.Parameters.AddWithValue("@ClassTypeId", ClassTypeId ?? "");
                OdbcDataReader rdr1 = cm.ExecuteReader();
                if (rdr1.HasRows)
                {
                    while (rdr1.Read())
                    {
                        // Dictionary.Add throws if the query returns two rows with the same key.
                        dict.Add(rdr1["MonthName"].ToString(), rdr1["target"].ToString());
                    }
                }
            }
            else
            {
                cm.Connection = conn;
                Session["ErrorPosition"] = "Before SELECT Query";
                // Each details row is keyed by the first three letters of its fromdate month name,
                // such as Jan, which line up with the control IDs built below.
                cm.CommandText = "select cast(datename(mm,fromdate) as varchar(3)) as [MonthName],target from targetdetails where targetmasterid=? and entityid=?";
                cm.Parameters.Clear();
                cm.Parameters.AddWithValue("@ID", ID ?? "");
                cm.Parameters.AddWithValue("@ClassTypeId", ClassTypeId ?? "");
                OdbcDataReader rdr1 = cm.ExecuteReader();
                if (rdr1.HasRows)
                {
                    while (rdr1.Read())
                    {
                        dict.Add(rdr1["MonthName"].ToString(), rdr1["target"].ToString());
                    }
                }
            }
            conn.Close();
            Table table1 = new Table();
            table1.ID = "Table1";

            panelTable.Controls.Add(table1);

            TableRow tr = new TableRow();

            // Runs on every request, postbacks included, because dynamic controls must be
            // recreated before their posted values can be read back.
            for (int i = 0; i < month.Length; i++)
            {
                int rem = 0;
                // rem is 1 when i is even, so a new row starts at entries 0, 2, 4 and so on, and
                // each row holds two periods.
                Math.DivRem(i + 1, 2, out rem);
                if (rem != 0)
                {
                    tr = new TableRow();
                }

                TableCell tc = new TableCell();
                Label lbl = new Label();
                // The same three-character suffix keys the label, text box, validator and
                // dictionary lookup; GetQty rebuilds it to find the box again.
                lbl.ID = "lbl" + month[i].Substring(month[i].IndexOf('}') + 1, 3);
                lbl.Text = month[i].Substring(month[i].IndexOf('}') + 1, 3) + ": ";
                lbl.CssClass = "tblLabel";
                Form1.Controls.Add(lbl);
                tc.Controls.Add(lbl);
                tr.Cells.Add(tc);

                TextBox txt = new TextBox();
                txt.ID = "txt" + month[i].Substring(month[i].IndexOf('}') + 1, 3);
                txt.Attributes.Add("runat", "server");
                txt.CssClass = "txtbox";
                txt.Width = 75;
                Form1.Controls.Add(txt);

                RangeValidator rngValidator = new RangeValidator();
                rngValidator.ControlToValidate = "txt" + month[i].Substring(month[i].IndexOf('}') + 1, 3);

                // Compared as doubles, so 0 through 9999999 passes; a RangeValidator does not
                // check an empty box, so blanks count as valid.
                rngValidator.MinimumValue = "0";
                rngValidator.MaximumValue = "9999999";
                rngValidator.Type = ValidationDataType.Double;
                rngValidator.ErrorMessage = "Target Must be > 0";
                rngValidator.Attributes.Add("runat", "server");
                rngValidator.ID = "validatorID" + month[i].Substring(month[i].IndexOf('}') + 1, 3);
                Form1.Controls.Add(rngValidator);
                // Prefills only when this period has a stored target; other boxes stay empty.
                if (dict.Count > 0)
                {
                    if (dict.TryGetValue(month[i].Substring(month[i].IndexOf('}') + 1, 3), out findValue))
                    {
                        txt.Text = dict[month[i].Substring(month[i].IndexOf('}') + 1, 3)];
                    }
                }

                tc.Controls.Add(txt);
                tr.Cells.Add(tc);
                table1.Rows.Add(tr);

            }

            // Reports validation failures in a message box instead of inline text.
            Form.Controls.Add(new ValidationSummary() { ShowMessageBox = true, ShowSummary = false });

            // With a single entry the label reads "Target: " rather than a month name.
            if (month.Length == 1)
            {
                Label lbl1 = new Label();
                lbl1 = (Label)this.Form1.FindControl("lbl" + month[0].Substring(month[0].IndexOf('}') + 1, 3));
                lbl1.Text = "Target: ";
            }


        // Stored only on the first load, so postbacks reuse the same array from session.
        if (!this.Page.IsPostBack)
        {
            try
            {
                Session["initial"] = initial;
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("InsertTarget.aspx.cs:In Page_Load Function", ex.ToString());
            }


        }


    }


    #region Web Form Designer generated code
    /// <summary>
    /// Wires the button and load handlers before the base class raises Init.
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void btUpdate_Click(object sender, EventArgs e)
    {
        // Stops when any range validator failed; the message box already shows why.
        if (!Page.IsValid)
            return;

        // Finds this group's row, with ClassTypeId escaped because it sits inside a quoted filter
        // literal. The table must hold such a row, since chkrow[0] is read directly.
        DataRow[] chkrow = dtTargetDetails.Select("BrandId='" + SqlText(ClassTypeId) + "'");
        int j = dtTargetDetails.Rows.IndexOf(chkrow[0]);

        initial = (int[])Session["initial"];
        int i = 0;
        int k = 1;
        decimal ach = 0;
        // Column 1 takes the running total and column n+1 the nth period. With boxes 100 and 50,
        // column 2 gets "100", column 3 gets "50" and column 1 ends as "150"; a blank box leaves
        // its column unchanged and adds nothing.
        for (int n = 1; n <= month.Length; n++)
        {
            string str = GetQty(n);
            i = n + 1;
            if (str != "")
            {
                // Non-blank values have passed the range validator, so they parse as numbers.
                ach = ach + decimal.Parse(str);
                dtTargetDetails.Rows[j][i] = str;
                dtTargetDetails.Rows[j][k] = ach.ToString();
            }
        }
        // AcceptChanges marks the edits as original values, so the table carries no pending row
        // changes back to the opener.
        dtTargetDetails.AcceptChanges();
        
        Session["dgTargetDetails"] = dtTargetDetails;

        // No database write happens here: the opener's btnRefreshTarget is clicked and the popup
        // then closes itself.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnRefreshTarget').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }

    /// <summary>
    /// Returns the text of the box for the cnt-th entry, counted from 1, using the same ID rule as
    /// Page_Load.
    /// </summary>
    private string GetQty(int cnt)
    {
        string value = "";
        TextBox txtCtrl = new TextBox();
        txtCtrl = (TextBox)this.Form1.FindControl("txt" + month[cnt - 1].Substring(month[cnt - 1].IndexOf('}') + 1, 3));
        value = txtCtrl.Text;
        return value;
    }


    private void Update(string qty, int mon)
    {
        Session["ErrorLocation"] = "Error in InsertTarget.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before update Query";
        string month = mon.ToString();
        string[] sYear = Year.Split('-');
        string tDate = "";
        int lsDay = 0;
        // For a Year of the form "first-second", months numbered at or above Session["FYear"] take
        // the first part and earlier months take the second.
        int FinYear = Convert.ToInt32(Session["FYear"].ToString());
        // From settings
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            lsDay = int.Parse(rdr[1].ToString());
        }
        // Example: with FYear 4, month 5 builds its date from sYear[0] and month 2 from sYear[1];
        // in both branches the day count comes from sYear[1].
        if (mon >= FinYear)
        {
            //Date Settings
            if (lsDay == 0)
            {
                lsDay = System.DateTime.DaysInMonth(int.Parse(sYear[1]), int.Parse(month.PadLeft(2, '0')));
            }
            tDate = sYear[0] + "-" + month.PadLeft(2, '0') + "-" + lsDay;
        }
        else
        {
            //Date Settings
            if (lsDay == 0)
            {
                lsDay = System.DateTime.DaysInMonth(int.Parse(sYear[1]), int.Parse(month.PadLeft(2, '0')));
            }
            tDate = sYear[1] + "-" + month.PadLeft(2, '0') + "-" + lsDay;
        }
        try
        {
            string query = "";
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // BrandItem "0" matches on BrandId; any other value matches on itemId.
            if (BrandItem == "0")
            {
                // qty and month are concatenated without quotes, so qty must be numeric text.
                query = "update " + SqlName(DB) + " set Quantity=" + qty + " where " + SqlName(Field) + "='" + SqlText(VendorId) + "' and BrandId='" + SqlText(BrandItemId) + "' and month=" + month + " and Year='" + SqlText(Year) + "' and TargetType =" + Convert.ToInt32(Request.QueryString["TargetType"]);
            }
            else
            {
                query = "update " + SqlName(DB) + " set Quantity=" + qty + " where " + SqlName(Field) + "='" + SqlText(VendorId) + "' and itemId='" + SqlText(BrandItemId) + "' and month=" + month + " and Year='" + SqlText(Year) + "' and TargetType =" + Convert.ToInt32(Request.QueryString["TargetType"]);
            }
            target.SetTarget(connectionString, query);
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
        string month = mon.ToString();
        string[] sYear = Year.Split('-');
        string tDate = "";
        int lsDay = 0;
        int FinYear = Convert.ToInt32(Session["FYear"].ToString());
        // From settings
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            lsDay = int.Parse(rdr[1].ToString());
        }
        // Same date derivation as Update.
        if (mon >= FinYear)
        {
            //Date Settings
            if (lsDay == 0)
            {
                lsDay = System.DateTime.DaysInMonth(int.Parse(sYear[1]), int.Parse(month.PadLeft(2, '0')));
            }
            tDate = sYear[0] + "-" + month.PadLeft(2, '0') + "-" + lsDay;
        }
        else
        {
            //Date Settings
            if (lsDay == 0)
            {
                lsDay = System.DateTime.DaysInMonth(int.Parse(sYear[1]), int.Parse(month.PadLeft(2, '0')));
            }
            tDate = sYear[1] + "-" + month.PadLeft(2, '0') + "-" + lsDay;
        }
        try
        {
            string query = "";
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // Same BrandId/itemId choice as Update, but TargetType is not part of the match, so
            // every target type for that month and year is removed.
            if (BrandItem == "0")
            {
                query = "delete " + SqlName(DB) + " where " + SqlName(Field) + "='" + SqlText(VendorId) + "' and BrandId='" + SqlText(BrandItemId) + "' and month=" + month + " and Year='" + SqlText(Year) + "'";
            }
            else
            {
                query = "delete " + SqlName(DB) + " where " + SqlName(Field) + "='" + SqlText(VendorId) + "' and itemId='" + SqlText(BrandItemId) + "' and month=" + month + " and Year='" + SqlText(Year) + "'";
            }
            target.SetTarget(connectionString, query);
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
        string month = mon.ToString();
        string[] sYear = Year.Split('-');
        string tDate = "";
        int lsDay = 0;
        int FinYear = Convert.ToInt32(Session["FYear"].ToString());
        // From settings
        rdr = target.GetTarget(connectionString, "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
        while (rdr.Read())
        {
            lsDay = int.Parse(rdr[1].ToString());
        }
        if (mon >= FinYear)
        {
            if (lsDay == 0)
            {
                lsDay = System.DateTime.DaysInMonth(int.Parse(sYear[1]), int.Parse(month.PadLeft(2, '0')));
            }
            tDate = sYear[0] + "-" + month.PadLeft(2, '0') + "-" + lsDay;
        }
        else
        {
            //Date Settings
            if (lsDay == 0)
            {
                lsDay = System.DateTime.DaysInMonth(int.Parse(sYear[1]), int.Parse(month.PadLeft(2, '0')));
            }
            tDate = sYear[1] + "-" + month.PadLeft(2, '0') + "-" + lsDay;
        }
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            string query = "";
            // OutletTarget rows are written positionally with TypeId as the last value, while
            // DistributorPrimaryTarget names its columns explicitly.
            if (DB == "OutletTarget")
            {
                query = "insert into " + SqlName(DB) + " values('" + SqlText(VendorId) + "','" + SqlText(BrandItemId) + "','" + SqlText(Year) + "'," + month + "," + qty + ",'" + tDate + "','" + SqlText(TypeId) + "')";
            }
            else if (DB == "DistributorPrimaryTarget")
            {
                query = "insert into DistributorPrimaryTarget(DistributorId,BrandId,[Year],[Month],Quantity,[Date]) values('" + SqlText(VendorId) + "','" + SqlText(BrandId) + "','" + SqlText(Year) + "'," + month + "," + qty + ",'" + tDate + "' )";
            }
            else
            {
                // The master table is DB+"Master", and its entity column is DB with "Target"
                // removed plus "Id", so SalesmanTarget searches SalesmanTargetMaster by
                // SalesmanId.
                rdr = target.GetTarget(connectionString, "select ID from dbo." + SqlName(DB + "Master") + " where " + SqlName(DB.Replace("Target", "") + "Id") + " = '"+SqlText(VendorId)+"' and TARGETTYPEID = '"+TargetType+"' and [GROUP] = '"+SqlText(ClassType)+"'  and GROUPID = '"+SqlText(ClassTypeId)+"' ");
                
               while (rdr.Read())
                {
                    UniqueId = rdr["ID"].ToString();
                }

                // If no master row exists yet, one is created with today's date, formatted
                // dd/MMM/yyyy, in both of its date columns.
                if (string.IsNullOrEmpty(UniqueId))
                {
                    DateTime date = DateTime.Today;
                    DateTime d = date.Date;
                    string ss1 = d.ToString("dd/MMM/yyyy");
                    query = " insert into "+SqlName(DB+"Master")+" values('"+SqlText(VendorId)+"','"+TargetType+"','"+SqlText(ClassType)+"','"+SqlText(ClassTypeId)+"','"+ss1+"','"+ss1+"')";
                    target.SetTarget(connectionString, query);
                    Torrarix objTorrarix = new Torrarix();
                    // Takes the new master ID as one less than GetNextID's result, which holds
                    // only while the row just inserted is the newest in that table.
                    UniqueId = (objTorrarix.GetNextID(connectionString,DB+"Master", "ID")-1).ToString();


                    query = "insert into "+SqlName(DB +"Details")+" values('"+SqlText(UniqueId)+"','"+month+"','"+SqlText(Year)+"','"+SqlText(qty)+"')";
                }
                else
                {
                    query = "insert into " + SqlName(DB + "Details") + " values('" + SqlText(UniqueId) + "','" + month + "','" + SqlText(Year) + "','" + SqlText(qty) + "')";
                }
                
            }

            // Runs whichever insert was built above; in the master case this is the details row.
            target.SetTarget(connectionString, query);
            Session["ErrorPosition"] = "After insert into DistributorPrimaryTarget";

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Insert Function", ex.ToString());
        }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without touching session or the database.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        
    }
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        // Looks up the master row the same way Insert does.
        rdr = target.GetTarget(connectionString, "select ID from dbo." + SqlName(DB + "Master") + " where " + SqlName(DB.Replace("Target", "") + "Id") + " = '" + SqlText(VendorId) + "' and TARGETTYPEID = '" + TargetType + "' and [GROUP] = '" + SqlText(ClassType) + "' and GROUPID = '" + SqlText(ClassTypeId) + "' ");

        while (rdr.Read())
        {
            UniqueId = rdr["ID"].ToString();
        }
        if (!string.IsNullOrEmpty(UniqueId))
        {
            // Details rows point to the master through a column named DB+"Id", such as
            // SalesmanTargetId, and are removed before the master row.
            query = " Delete " + SqlName(DB + "Details") + " where " + SqlName(DB + "Id") + "='" + SqlText(UniqueId) + "'";
            target.SetTarget(connectionString, query);

            query = " Delete " + SqlName(DB + "Master") + " where id='" + SqlText(UniqueId) + "'";
            target.SetTarget(connectionString, query);
        }
        // The opener's btnSelectedRecord is clicked and the popup closes whether or not a master
        // row was found.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }
}
