/*
 * Builds a manual stock-and-sales entry grid for one distributor. Page_Load fills the distributor
 * list and sets the date range to the whole previous month. Choosing a distributor builds a SQL
 * query from rows of ManualStockAndSalesDesign, runs it with the distributor and dates as
 * positional parameters, and binds the result to gridSalesStock. The headings, keys and sizes
 * gathered while building that query are held in page fields. gridSalesStock_RowDataBound reads
 * those fields to put labels in the header row and createColumn's text boxes in each data row, so
 * binding must happen in the same request that filled them.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;

public partial class ManualSalesStock : System.Web.UI.Page
{
    Order order = new Order();
    DataSet oDS = new DataSet();
    string connection;
    OdbcCommand cmd = new OdbcCommand();
    OdbcDataAdapter da;
    OdbcDataReader rdr;
    OdbcDataReader rdr1;
    /// <summary>
    /// Index into strSizes during row binding; set back to 2 at the start of every bound row.
    /// </summary>
    public int ic = 2;
    /// <summary>
    /// Arrays hold 18 design rows. strHeading is filled from index 0, while ids and strKey are
    /// filled from offset 2.
    /// </summary>
    public string[] strHeading = new string[18];
    public int[] ids = new int[18];
    public string[] strKey = new string[18];
    public string[] strPrimarySales = new string[18];
    public string[] strSizes = new string[18];
    public int count1;
    int FirstRow;
    public string[] strOpeningStock;
    public string[] strItemIds;
    /// <summary>
    /// Number of visible design rows counted while the query is built; it sets the loop bounds in
    /// row binding.
    /// </summary>
    public int cnt1;
    public TextBox txt;
    /// <summary>
    /// Static, so one value is shared by every request in the application; createColumn sets it
    /// back to 1 before each use.
    /// </summary>
    public static int countText =1;
    protected void Page_Load(object sender, EventArgs e)
    {
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        if (!Page.IsPostBack)
        {

            
            ddlSalesStock.DataSource = order.FillDropDown(" Select Id,Name FROM USERMASTER WHERE Id IN (SELECT UserId FROM PDistributor) ORDER BY Name ");
            ddlSalesStock.DataTextField = "Name";
            ddlSalesStock.DataValueField = "Id";
            ddlSalesStock.DataBind();
            ddlSalesStock.Items.Insert(0, "--Select--");

            DateTime FromDate, ToDate;
            // The first of the previous month, e.g. 01-Feb-2024 on 15-Mar-2024. The next line
            // subtracts zero days because the day is already 1.
            FromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
            FromDate = FromDate.AddDays(-(FromDate.Day - 1));
            txtFromDate.Text = FromDate.ToString("dd-MMM-yyyy");

            DateTime now = DateTime.Now;
            // The first of the previous month plus one month is the first of this month.
            // Subtracting its day (1) gives the last day of the previous month, e.g. 29-Feb-2024
            // in March 2024.
            ToDate = new DateTime(now.Year, now.Month, 1).AddMonths(-1);
            ToDate = ToDate.AddMonths(1);
            ToDate = ToDate.AddDays(-ToDate.Day);
            txtToDate.Text = ToDate.ToString("dd-MMM-yyyy");
        }

    }
    protected void ddlSalesStock_SelectedIndexChanged(object sender, EventArgs e)
    {
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string Query;
        bool visible;
        OdbcConnection conn = new OdbcConnection(connectionString.Trim());
        conn.Open();       
        
        string colNames="";
        string tableRelation="";
        List<string> relationValues = new List<string>();
        colNames = "select ";
        // Each design row here adds Id, the display column and summed PurchaseQuantity to the
        // select list, plus a join to PURCHASES that holds three ? markers.
        Query = "select DisplayData,BoundData,Source from ManualStockAndSalesDesign where id = 1";
        cmd = new OdbcCommand(Query, conn);
        rdr = cmd.ExecuteReader();
        while (rdr.Read())
        {      
            
            colNames = colNames + rdr["Source"].ToString() + "." + rdr["BoundData"].ToString() + " As Id,";
            colNames = colNames + rdr["Source"].ToString() + "." + rdr["DisplayData"].ToString() + ",SUM(PURCHASES.PurchaseQuantity),";
            tableRelation = tableRelation + " from " + rdr["Source"].ToString() + " INNER JOIN PURCHASES ON " + rdr["Source"].ToString() + "." + rdr["BoundData"].ToString() + " = PURCHASES.ItemId";
            tableRelation = tableRelation + " where " + rdr["Source"].ToString() + ".DistributorId = ? AND (dbo.PURCHASES.VoucherDate BETWEEN ? AND ?) GROUP BY " + rdr["Source"].ToString() + "." + rdr["DisplayData"].ToString() + "," + rdr["Source"].ToString() + "." + rdr["BoundData"].ToString() +
                    " order by " + rdr["Source"].ToString() + "." + rdr["DisplayData"].ToString();
            // Adds one value per marker in marker order: distributor, from date, to date. ODBC
            // binds ? by position, so this order must match the text built above.
            relationValues.Add(ddlSalesStock.SelectedValue.ToString());
            relationValues.Add(txtFromDate.Text);
            relationValues.Add(txtToDate.Text);
        }
        rdr.Close();

        Query = "select Id,Type,[Key],Target,Visible,Description,Size from ManualStockAndSalesDesign where id > 1";

        cmd = new OdbcCommand(Query, conn);        
        rdr = cmd.ExecuteReader();
        int count=0;
        while (rdr.Read())
        {
            
            visible = Boolean.Parse(rdr["Visible"].ToString());
            if (visible)
            {
                // A visible row adds its Target text as a quoted literal column and records its
                // heading at count and its id and key at count+2.
                colNames = colNames + "'" + rdr["Target"].ToString() + "',";
                strHeading[count] = rdr["Description"].ToString();
                this.ids[count + 2] = int.Parse(rdr["Id"].ToString());
                strKey[count + 2] = rdr["Key"].ToString();
                count++;
                cnt1++;
            }
            // Runs for hidden rows too. For the sequence visible, hidden, visible, strSizes[1]
            // ends up holding the hidden row's size and strSizes[2] the third row's size.
            strSizes[count] = rdr["Size"].ToString();
        }
        rdr.Close();
        // Removes the trailing comma before the FROM clause is appended.
        colNames = colNames.Substring(0, colNames.Length - 1);



        colNames = colNames + tableRelation;
        //Opening Stock Query Begin
        Query = "select count(*) from ITEMLINK WHERE (DistributorId = ?) AND (Code IN (SELECT Code FROM DISTRIBUTORSITEMMASTER WHERE (DistributorId = ?)))";
        // Counts the distributor's linked items first so that strOpeningStock can be sized
        // exactly. The next query repeats the same filter, ordered by Name.
        cmd = new OdbcCommand(Query, conn);
        cmd.Parameters.AddWithValue("@DistributorId", ddlSalesStock.SelectedValue.ToString());
        cmd.Parameters.AddWithValue("@ItemDistributorId", ddlSalesStock.SelectedValue.ToString());
        int itemCount = int.Parse(cmd.ExecuteScalar().ToString());

        Query = "select OpeningStock from ITEMLINK WHERE (DistributorId = ?) AND (Code IN (SELECT Code FROM DISTRIBUTORSITEMMASTER WHERE (DistributorId = ?))) ORDER BY Name";
        cmd = new OdbcCommand(Query, conn);
        cmd.Parameters.AddWithValue("@DistributorId", ddlSalesStock.SelectedValue.ToString());
        cmd.Parameters.AddWithValue("@ItemDistributorId", ddlSalesStock.SelectedValue.ToString());
        rdr = cmd.ExecuteReader();
        int count2 = 0;
        strOpeningStock = new string[itemCount];
        while (rdr.Read())
        {
            strOpeningStock[count2] = rdr["OpeningStock"].ToString();
            count2++;
        }
        rdr.Close();

        //Opening Stock Query End

        da = new OdbcDataAdapter(colNames, conn);
        // ODBC ignores the parameter names; values bind to the ? markers in the order they are
        // added.
        foreach (string value in relationValues)
        {
            da.SelectCommand.Parameters.AddWithValue("@Value", value);
        }
        da.SelectCommand.CommandTimeout = 0;
        da.Fill(oDS, "DISTRIBUTORSITEMMASTER");
        da.Dispose();
        conn.Close();

        gridSalesStock.DataSource = oDS.Tables["DISTRIBUTORSITEMMASTER"];
        gridSalesStock.DataBind();
    }
    protected override void OnInit(EventArgs e)
    {
        for (int i = 0; i < cnt1; i++)
        {
            TextBox txt = new TextBox();
        }
    }
    protected void gridSalesStock_DataBound(object sender, EventArgs e)
    {
        
    }
    protected void gridSalesStock_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        e.Row.Cells[0].Visible = false;
        ic = 2;    
                   
        // FirstRow is 0 only for the first row bound on this page instance, which is the header
        // row.
        if (FirstRow == 0)
        {
            // Adds a label for each non-null heading in cell i+2; every label takes the width at
            // strSizes[2], because ic stays 2 in this branch.
            for (int i = 0; i <= cnt1+1; i++)
            {
                Label lb = new Label();
                if (strHeading[i] != null)
                {                    
                    lb.Text = strHeading[i];                    
                    lb.Width = Unit.Parse(strSizes[ic]);
                    e.Row.Cells[i + 2].Controls.Add(lb);                   
                }                
            }
            FirstRow = 1;      
        }
        else
        {
            // For data rows, createColumn is called once per visible column, with ic starting at 2
            // and rising by one per call.
            for (int i = 0; i <= cnt1; i++)
            {                
                createColumn(i + 2,ic,e);                
                ic++;
            }
            FirstRow++;
        }
        

    }
    /// <summary>
    /// Adds 17 text boxes, txtOS1 to txtOS17, to cell ic of the row. Each box shows its own ID and
    /// has width strSizes[ic].
    /// </summary>
    public void createColumn(int id, int ic,GridViewRowEventArgs e)
    {
        countText = 1;
        while (countText < 18)
        {            
            txt = new TextBox();           
            txt.ID = "txtOS" + countText.ToString();
            txt.Text = txt.ID;           
            txt.TextChanged += new EventHandler(TextBox_TextChanged);
            txt.Width = Unit.Parse(strSizes[ic]);
            e.Row.Cells[ic].Controls.Add(txt);
            countText++;                        
        }
    }
    private void TextBox_TextChanged(object sender, EventArgs e)
    {
        // Compares the sender's whole ID with the case label; Label1 is updated only on an exact
        // match.
        TextBox txt1 = (TextBox)sender;
        string id = txt1.ID;
        switch (id)
        {
            case "txtOS":                
                this.Label1.Text = "TextBox1 text was changed";
                break;
        }
        
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        
        
        foreach (GridViewRow gvrow in gridSalesStock.Rows)  
        {
        }
                     
    }
    
    
}
