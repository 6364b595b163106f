/*
 * Shows and edits batch numbers for the items of one sales voucher, chosen by the vouchernumber
 * and distributorid query-string values, in a page that closes its own browser window when done.
 * On the first request Page_Load makes sure a five-column table exists in session under
 * batchDetailsdt. DataBindToGrid then shows that table's rows for the voucher or, when there are
 * none, BindData loads the voucher's sales lines from the database. Saving replaces the voucher's
 * rows in the session table with the grid's values and closes the window, while cancelling only
 * closes it. The two SQL helpers at the end write and clear SALESADDITIONALBATCHDETAILS rows for a
 * distributor and voucher.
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
using System.Data.SqlClient;




public partial class SalesAdditionalBatchDetails : System.Web.UI.Page
{
    /// <summary>
    /// Per-request copies of the query-string values and the session user; a new page object serves
    /// each request, so the handlers read them again before use.
    /// </summary>
    string voucherNo;
    string distributorID;
    string distributor;
    string strUserId;
    /// <summary>
    /// Holds the SQL text of the command being built; Page_Load and BindData each reset and
    /// reassign it.
    /// </summary>
    String query;

    protected void Page_Load( object sender, EventArgs e )
    {
        DataTable dt = new DataTable();
        string connectionstring = System.Configuration.ConfigurationSettings.AppSettings[ "SqlConnectionString" ];
        strUserId = ( string )Session[ "UserId" ];
        voucherNo = Request.QueryString[ "vouchernumber" ].ToString();
        lblVoucherName.Text = voucherNo;
        distributorID = Request.QueryString[ "distributorid" ].ToString();
        query = string.Empty;
        query = "select Distributor from dbo.PDistributor where DistributorId=@DistributorId and UserId = @UserId";
        // Runs on every request, postbacks included, so the distributor label is filled again each
        // time.
        using( SqlConnection sqlConnection = new SqlConnection( connectionstring ) )
        {
            sqlConnection.Open();
            using( SqlCommand sqlCommand = new SqlCommand( query, sqlConnection ) )
            {
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.Parameters.AddWithValue( "@DistributorId", distributorID );
                sqlCommand.Parameters.AddWithValue( "@UserId", strUserId.ToString() );
                // The UserId condition returns no row when the distributor is not the signed-in
                // user's; ExecuteScalar then gives null, which Convert.ToString turns into an
                // empty string, leaving the label blank.
                distributor = Convert.ToString( sqlCommand.ExecuteScalar() );
                lblDistributorName.Text = distributor;
            }
            sqlConnection.Close();
        }
        // Only the first request fills the grid; on postbacks the save handler reads the grid rows
        // and text boxes as posted instead of a fresh copy.
        if( !this.Page.IsPostBack )
        {
            // The table is created once per session with the columns in this order; DataBindToGrid
            // relies on VoucherNumber being column 0, and the save handler's Rows.Add relies on
            // this argument order.
            if( Session[ "batchDetailsdt" ] == null )
            {
                dt.Columns.Add( "VoucherNumber" );
                dt.Columns.Add( "Code" );
                dt.Columns.Add( "Name" );
                dt.Columns.Add( "SaleQuantity" );
                dt.Columns.Add( "BatchNumber" );
                Session[ "batchDetailsdt" ] = dt;
            }
            DataBindToGrid();
        }
    }

    /// <summary>
    /// Runs a caller-built command on a new connection and returns all its rows in a fresh table;
    /// it sets the command type and connection itself, so callers supply only the text and
    /// parameters.
    /// </summary>
    private DataTable GetData( SqlCommand cmd )
    {
        DataTable dt = new DataTable();
        using( SqlConnection con = new SqlConnection( System.Configuration.ConfigurationSettings.AppSettings[ "SqlConnectionString" ] ) )
        {
            SqlDataAdapter sda = new SqlDataAdapter();
            cmd.CommandType = CommandType.Text;
            cmd.Connection = con;
            con.Open();
            sda.SelectCommand = cmd;
            sda.Fill( dt );
        }
        return dt;
    }
    /// <summary>
    /// Prefers the batch numbers held in session for this voucher over the database, so reopening
    /// the page shows what was saved last time in this session.
    /// </summary>
    private void DataBindToGrid()
    {
        voucherNo = Request.QueryString[ "vouchernumber" ].ToString();
        distributorID = Request.QueryString[ "distributorid" ].ToString();

        //To reset PageIndex of gridview while we are going to save the changed
        gdv.DataSource = null;
        gdv.DataBind();

        DataTable dt = new DataTable();
        DataTable dtnew = new DataTable();

        dtnew.Columns.Add( "VoucherNumber" );
        dtnew.Columns.Add( "Code" );
        dtnew.Columns.Add( "Name" );
        dtnew.Columns.Add( "SaleQuantity" );
        dtnew.Columns.Add( "BatchNumber" );

        if( Session[ "batchDetailsdt" ] != null )
        {
            dt = ( DataTable )Session[ "batchDetailsdt" ];
            // ItemArray[0] is the VoucherNumber column; Select() with no filter returns only
            // current rows, not those marked deleted.
            if( dt.Select().Any(e => e.ItemArray[0].ToString() == voucherNo ) )
            {
                // Single quotes are doubled because the voucher sits inside a string literal of a
                // DataTable filter expression: voucher A'1 becomes [VoucherNumber]='A''1'. Column
                // lookup by name falls back to a case-insensitive match, so "batchNumber" finds
                // BatchNumber.
                foreach( DataRow drow in dt.Select( "[VoucherNumber]='" + voucherNo.Replace( "'", "''" ) + "'" ) )
                    dtnew.Rows.Add( drow[ "VoucherNumber" ], drow[ "Code" ], drow[ "Name" ], drow[ "SaleQuantity" ], drow[ "batchNumber" ] );

                gdv.DataSource = dtnew;
                gdv.DataBind();
                dtnew = null;
            }
            else
            {
                BindData();
            }
        }
        else
        {
            BindData();
        }
    }

    /// <summary>
    /// Loads the voucher's sales lines with item name and code from itemlink and any batch number
    /// already stored in SALESADDITIONALBATCHDETAILS, limited to distributors owned by the session
    /// user.
    /// </summary>
    private void BindData()
    {
        try
        {
            voucherNo = Request.QueryString[ "vouchernumber" ].ToString();
            distributorID = Request.QueryString[ "distributorid" ].ToString();

            //To reset PageIndex of gridview while we are going to save the changed
            gdv.DataSource = null;
            gdv.DataBind();

            DataTable dtsales = new DataTable();

            string connectionstring = System.Configuration.ConfigurationSettings.AppSettings[ "SqlConnectionString" ];
            errLabel.Text = string.Empty;
            query = string.Empty;
            // The left join leaves BatchNumber null for items with no stored batch, and the
            // itemlink distributor test in the where clause drops sales rows with no matching
            // item.
            query = "select distinct sales.DistributorId,sales.VoucherNumber,sales.CustomerId,sales.ItemId,sales.SaleQuantity,itemlink.Name,itemlink.Code, BatchNumber \r\n" +
                        "                        from sales left outer join itemlink on itemlink.code=sales.itemcode and sales.DistributorId=itemlink.DistributorId left join SALESADDITIONALBATCHDETAILS on SALESADDITIONALBATCHDETAILS.DistributorId=sales.distributorid and SALESADDITIONALBATCHDETAILS.VoucherNumber=sales.VoucherNumber and SALESADDITIONALBATCHDETAILS.ItemCode=SALES.ItemCode\r\n" +
                        "                        where sales.vouchernumber=@VoucherNumber and sales.distributorid=@DistributorId and itemlink.distributorid=@DistributorId\r\n" +
                        "                        and sales.distributorid in (select DistributorId from dbo.PDistributor where UserId = @UserId)";
            SqlCommand cmd = new SqlCommand( query );
            cmd.Parameters.AddWithValue( "@VoucherNumber", voucherNo );
            cmd.Parameters.AddWithValue( "@DistributorId", distributorID );
            // A missing session user becomes SQL NULL, which equals no UserId, so the query then
            // returns no rows.
            cmd.Parameters.AddWithValue( "@UserId", ( object )strUserId ?? DBNull.Value );
            // A timeout of 0 lets the command run with no time limit.
            cmd.CommandTimeout = 0;
            dtsales = GetData( cmd );
            Session[ "dt" ] = dtsales;
            gdv.DataSource = dtsales;
            gdv.DataBind();

            if( gdv.Rows.Count == 0 )
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Data does not exists.";
            }
        }

        catch( Exception Ex )
        {
            // Any failure, connection or query, is reduced to this one message; the exception
            // details are not shown.
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "Unable to load batch details.";
        }

    }
    /// <summary>
    /// Rewrites the session table's rows for this voucher from the grid: the old rows are removed
    /// first, then one row per grid row is added with the typed batch number.
    /// </summary>
    protected void btnSaveBatchAdditionalDetails_Click( object sender, EventArgs e )
    {
        if( Page.IsValid )
        {
            try
            {
                voucherNo = Request.QueryString[ "vouchernumber" ].ToString();
                distributorID = Request.QueryString[ "distributorid" ].ToString();
                DataTable dt = new DataTable();

                if( Session[ "batchDetailsdt" ] != null )
                {
                    dt = ( DataTable )Session[ "batchDetailsdt" ];
                    if( dt.Select().Any(m => m.ItemArray[0].ToString() == voucherNo ) )
                    {
                        foreach( DataRow drow in dt.Select( "[VoucherNumber]='" + voucherNo.Replace( "'", "''" ) + "'" ) )
                        {
                            // A row added with Rows.Add and never accepted is removed from the
                            // table outright by Delete rather than kept and marked deleted.
                            drow.Delete();
                        }
                    }
                }

                bool flag = false;

                string connectionstring = System.Configuration.ConfigurationSettings.AppSettings[ "SqlConnectionString" ];
                // Values come from each row's controls as posted, so the voucher number is taken
                // from the row's hidden field rather than from the query string.
                for( int i = 0; i < gdv.Rows.Count; i++ )
                {
                    HiddenField hdfVoucherNumber = ( HiddenField )this.gdv.Rows[ i ].FindControl( "hdfVoucherNumber" );
                    Label lblItemCode = ( Label )this.gdv.Rows[ i ].FindControl( "lblItemCode" );
                    Label lblItemName = ( Label )this.gdv.Rows[ i ].FindControl( "lblName" );
                    Label lblSaleQuantity = ( Label )this.gdv.Rows[ i ].FindControl( "lblSaleQuantity" );
                    TextBox txtBatchNumber = ( TextBox )this.gdv.Rows[ i ].FindControl( "txtBatchNumber" );

                    string vchNumber = hdfVoucherNumber.Value;
                    string DistId = ( string )Session[ "DistributorId" ];
                    string itemcode = lblItemCode.Text;
                    string salequantity = lblSaleQuantity.Text;
                    string itemname = lblItemName.Text;
                    string batchNumber = txtBatchNumber.Text;

                    // Argument order must match the column order created in Page_Load.
                    dt.Rows.Add( vchNumber, itemcode, itemname, salequantity, batchNumber );
                    flag = true;
                }

                // Only when the grid had at least one row is the table stored back and the window
                // closed; with an empty grid the page stays open.
                if( flag )
                {
                    Session[ "batchDetailsdt" ] = dt;
                    // Writes a script into the response that closes the browser window this page
                    // runs in.
                    Response.Write( "<script language='javascript'> {;self.window.close();} </script>" );
                }

            }

            catch( Exception ex )
            {
                // The exception goes to the page trace, while the user sees only the generic
                // message.
                Trace.Warn( "SalesAdditionalBatchDetails", "Saving batch details failed.", ex );
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Unable to save batch details.";
            }

        }
        else
        {

            // When page validation fails, nothing in the session table changes and only this
            // message is shown.
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "* Batch Number Required.";

        }


    }

    /// <summary>
    /// Inserts one batch row for a distributor, voucher and item code. The insert names no columns,
    /// so the four values must follow the table's column order, and a null argument is stored as an
    /// empty string.
    /// </summary>
    private void InsertBatchDetailsData( string strDistId, string VoucherNumber, string code, string batchNo )
    {
        string connectionstring = System.Configuration.ConfigurationSettings.AppSettings[ "SqlConnectionString" ];
        string sql = "Insert into SALESADDITIONALBATCHDETAILS values(@DistributorId,@VoucherNumber,@Code,@BatchNumber)";
        using( SqlConnection con = new SqlConnection( connectionstring ) )
        {
            con.Open();
            using( SqlCommand cmd = new SqlCommand( sql, con ) )
            {
                cmd.Parameters.AddWithValue( "@DistributorId", ( object )strDistId ?? string.Empty );
                cmd.Parameters.AddWithValue( "@VoucherNumber", ( object )VoucherNumber ?? string.Empty );
                cmd.Parameters.AddWithValue( "@Code", ( object )code ?? string.Empty );
                cmd.Parameters.AddWithValue( "@BatchNumber", ( object )batchNo ?? string.Empty );
                cmd.ExecuteNonQuery();
            }
        }

    }

    /// <summary>
    /// Removes every stored batch row for the distributor and voucher; the appended clause tests
    /// the same voucher again, so it adds no further restriction.
    /// </summary>
    private void DeleteBatchDetailsData( string strDistId, string VoucherNumber )
    {
        string connectionstring = System.Configuration.ConfigurationSettings.AppSettings[ "SqlConnectionString" ];
        string sql = "DELETE dbo.SALESADDITIONALBATCHDETAILS where DistributorId = @DistributorId and VoucherNumber=@VoucherNumber";
        sql = sql + " and VoucherNumber = @VoucherNumber ";
        using( SqlConnection con = new SqlConnection( connectionstring ) )
        {
            con.Open();
            using( SqlCommand cmd = new SqlCommand( sql, con ) )
            {
                cmd.Parameters.AddWithValue( "@DistributorId", ( object )strDistId ?? string.Empty );
                cmd.Parameters.AddWithValue( "@VoucherNumber", ( object )VoucherNumber ?? string.Empty );
                cmd.ExecuteNonQuery();
            }
        }

    }
    /// <summary>
    /// Closes the window without changing the session table or the database.
    /// </summary>
    protected void btnCancel_Click( object sender, EventArgs e )
    {
        Response.Write( "<script language='javascript'> {;self.window.close();} </script>" );
    }
}
