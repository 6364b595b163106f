/*
 * Lets a user attach inactive outlets to an area and reactivate them through an editable grid. On
 * first load, a distributor list is filled from the areas under the user's session area. The
 * search button then lists inactive outlets, optionally filtered by distributor and by whether
 * they have sales records lacking an OutletID. Editing a row fills an area drop-down, and updating
 * it runs four updates in one transaction and rebinds the grid. Paging, edit, cancel and update
 * all rebind through BindData, while only the search path keeps a header row when nothing matches.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI.WebControls.WebParts;

public partial class TorrarixOutletAreaLinkingMobile : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    /// <summary>
    /// Scratch text reused by UpdateCustomer for each of its lookups.
    /// </summary>
    string Query;
    Linking link = new Linking();
    SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    AreaTree areaObj = new AreaTree();
    string division;
    string areaId;
    string userId;
    string strAreaId;
    /// <summary>
    /// Holds the distributor list only while the first load binds it.
    /// </summary>
    DataSet dSet;

    protected void Page_Load(object sender, EventArgs e)
    {
        Page.Header.DataBind();
        string ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string oERPConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        
        // These session values are read on every request, postbacks included. A missing UserAreaID
        // is passed to the distributor query as an empty string.
        division = (string)(Session["SelDevision"]);
        userId = (string)(Session["UserId"]);
        strAreaId = (string)(Session["UserAreaID"]);
        areaId = link.GetAreaId(ConnectionString, userId);
        errLabel.Text = "";

        if (!IsPostBack)
        {
            // Bind Distributors 
            using (SqlConnection connection = new SqlConnection(oERPConnectionString))
            {
                connection.Open();
                dSet = new DataSet();

                // Only distributors whose AREAID is among the codes fngetareachildren returns for
                // the session area are listed.
                string queryDist = "SELECT DistributorId AS ID, Distributor FROM PDistributor WHERE AREAID IN (SELECT AREACODE FROM fngetareachildren(@AreaId)) order by Distributor";
                using (SqlCommand command = new SqlCommand(queryDist, connection))
                {
                    command.Parameters.AddWithValue("@AreaId", strAreaId ?? "");
                    SqlDataAdapter da = new SqlDataAdapter(command);
                    da.Fill(dSet);
                }
            }
            cmbDistributor.DataSource = dSet.Tables[0];
            cmbDistributor.DataTextField = "Distributor";
            cmbDistributor.DataValueField = "ID";
            cmbDistributor.DataBind();
            // The prompt is "Select " plus the label text minus its last two characters, so
            // "Distributor :" gives "Select Distributor". A label shorter than two characters
            // throws. With the prompt at index 0, a SelectedIndex above zero means a real
            // distributor was chosen.
            cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
        }
    }

    #region Sales Data Management Methods - LoadSales/Retrieve Data/BindData/FixGrid
    /// <summary>
    /// Runs only from the search button. Unlike BindData, it keeps the grid header visible when no
    /// outlet matches.
    /// </summary>
    private void LoadSales()
    {
        string oERPConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        DataSet ds = RetrieveData();
        System.Data.DataTable dataTable = ds.Tables[0];

        if (dataTable.Rows.Count == 0)
        {
            FixGridHeader(dataTable);
            return;
        }
        else
        {
            gdv.DataSource = dataTable;
            gdv.DataBind();
        }
    }

    private DataSet RetrieveData()
    {
        string oERPConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string queryCustomer = "";

        // Tables are listed with commas and joined in the WHERE clause. The sales derived table,
        // when added, goes before the WHERE text so that it stays in the FROM list.
        queryCustomer = "SELECT PDistributor.DistributorId ID,PDISTRIBUTOR.DISTRIBUTOR,PCustomer.CustomerId,PCUSTOMER.PARTY,USERMASTER.Address, PCustomer.AREAID, PCustomer.AREA  FROM PDistributor, PCustomer, USERMASTER ";

        if (chkHasSales.Checked)
        {
            // With the sales box ticked, the outlets are limited to those that appear in
            // TorrarixSalesMaster with no OutletID set; the distinct keeps each outlet to one row in
            // the join.
            queryCustomer += ",(select distinct SelsalixOutletID from dbo.TorrarixSalesMaster inner join dbo.PCustomer on CustomerId = SelsalixOutletID and (OutletID is null OR OutletID = '')) TorrarixSales ";
        }

        // Only inactive, untransferred outlets are listed. Since UpdateCustomer sets IsActive to
        // true, a saved outlet drops out of the list on the next bind.
        queryCustomer += " WHERE PCustomer.IsActive = 'false' AND PCUSTOMER.Transfer=0 AND USERMASTER.Id = PCustomer.UserId AND PCustomer.DefaultDistributorId = PDistributor.DistributorId ";

        if (chkHasSales.Checked)
        {
            queryCustomer += " AND TorrarixSales.SelsalixOutletID = PCustomer.CustomerId ";
        }
        else
        {
            queryCustomer += " AND PCustomer.AREA = 'INDIA' ";
        }
        
        // The filter and its parameter are added under the same test, so the query text and its
        // parameters always agree.
        if (cmbDistributor.SelectedIndex > 0)
        {
            queryCustomer += " AND DistributorId = @DistributorId";
        }

        queryCustomer += " ORDER BY PDISTRIBUTOR.DISTRIBUTOR, PCUSTOMER.PARTY ";

        DataSet dSet = new DataSet();
        using (SqlConnection connection = new SqlConnection(oERPConnectionString))
        {
            connection.Open();
            using (SqlCommand command = new SqlCommand(queryCustomer, connection))
            {
                if (cmbDistributor.SelectedIndex > 0)
                {
                    command.Parameters.AddWithValue("@DistributorId", cmbDistributor.SelectedValue);
                }
                SqlDataAdapter da = new SqlDataAdapter(command);
                da.Fill(dSet);
            }
        }
        return dSet;
    }

    /// <summary>
    /// Builds the same query text as RetrieveData, so a change to one must be made to the other. It
    /// binds through GetData without the empty-row handling.
    /// </summary>
    private void BindData()
    {
        string oERPConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string queryCustomer = "SELECT PDistributor.DistributorId ID,PDISTRIBUTOR.DISTRIBUTOR,PCustomer.CustomerId,PCUSTOMER.PARTY,USERMASTER.Address, PCustomer.AREAID, PCustomer.AREA  FROM PDistributor, PCustomer, USERMASTER ";

        if (chkHasSales.Checked)
        {
            queryCustomer += ",(select distinct SelsalixOutletID from dbo.TorrarixSalesMaster inner join dbo.PCustomer on CustomerId = SelsalixOutletID and (OutletID is null OR OutletID = '')) TorrarixSales ";
        }
                                    
        queryCustomer += " WHERE PCustomer.IsActive = 'false' AND PCUSTOMER.Transfer=0 AND USERMASTER.Id = PCustomer.UserId AND PCustomer.DefaultDistributorId = PDistributor.DistributorId ";

        if (chkHasSales.Checked)
        {
            queryCustomer += " AND TorrarixSales.SelsalixOutletID = PCustomer.CustomerId ";
        }
        else
        {
            queryCustomer += " AND PCustomer.AREA = 'INDIA' ";
        }

        if (cmbDistributor.SelectedIndex > 0)
        {
            queryCustomer += " AND DistributorId = @DistributorId";
        }

        queryCustomer += " ORDER BY PDISTRIBUTOR.DISTRIBUTOR, PCUSTOMER.PARTY ";

        // The command is created without a connection because GetData attaches one.
        SqlCommand cmd = new SqlCommand(queryCustomer);
        if (cmbDistributor.SelectedIndex > 0)
        {
            cmd.Parameters.AddWithValue("@DistributorId", cmbDistributor.SelectedValue);
        }
        gdv.DataSource = GetData(cmd);
        gdv.DataBind();
    }

    /// <summary>
    /// Used for fixing the grid header when no records are found.
    /// </summary>
    private void FixGridHeader(System.Data.DataTable dataSource)
    {
        // The added row has every field DBNull, so the grid shows its header above one empty row.
        // The passed table is changed in place.
        dataSource.Rows.Add(dataSource.NewRow());
        gdv.DataSource = dataSource;
        gdv.DataBind();
    }

    protected void OnPaging(object sender, GridViewPageEventArgs e)
    {
        // The data is bound again after the new page index is set, so the grid shows the requested
        // page.
        this.BindData();
        gdv.PageIndex = e.NewPageIndex;
        gdv.DataBind();
    }

    protected void gdv_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        string id = gdv.DataKeys[e.RowIndex].Value.ToString();
        GridViewRow row = gdv.Rows[e.RowIndex];
    }

    protected void gdv_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName.Equals("Insert"))
        {
        }
    }

    protected void CancelEdit(object sender, GridViewCancelEditEventArgs e)
    {
        // An EditIndex of -1 leaves edit mode, and the rebind redraws every row read-only.
        gdv.EditIndex = -1;
        BindData();
    }

    protected void UpdateCustomer(object sender, GridViewUpdateEventArgs e)
    {
        string SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        try
        {
            string distributorId = gdv.DataKeys[e.RowIndex].Value.ToString();
            GridViewRow row = gdv.Rows[e.RowIndex];
            Label lblDistributor = (Label)row.FindControl("lblDistributor");
            Label lblCustomerId = (Label)row.FindControl("lblCustomerId");
            Label lblParty = (Label)row.FindControl("lblParty");
            Label lblAddress = (Label)row.FindControl("lblAddress");
            DropDownList cmbArea = (DropDownList)row.FindControl("cmbArea");

            if (lblDistributor.Text != "" && lblParty.Text != "" && cmbArea.ToString() != "" && lblAddress.ToString() != "")
            {
                string customerId = ((Label)(row.FindControl("lblCustomerId"))).Text;
                // ListControl.Text returns the selected value, so areaId is the AREAID chosen in
                // the row's drop-down.
                string areaId = ((DropDownList)(row.FindControl("cmbArea"))).Text;
                string areaName = "";
                string erpCode = "";
                string uId = "";

                Query = "";
                // Each lookup opens its own connection. Convert.ToString turns both a missing row
                // and a NULL column into an empty string, which is then written as is.
                Query = @"select Name from SUBGROUPMASTER where GroupId = 'AREA' and Id = @AreaId ";
                using (SqlConnection connection = new SqlConnection(SqlConnectionString))
                {
                    connection.Open();
                    using (SqlCommand cmd = new SqlCommand(Query, connection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@AreaId", areaId);
                        areaName = Convert.ToString(cmd.ExecuteScalar());
                    }
                    connection.Close();
                }

                Query = "";
                Query = @"select ERPCode from SUBGROUPMASTER where GroupId = 'Area' and Id = @AreaId ";
                using (SqlConnection connection = new SqlConnection(SqlConnectionString))
                {
                    connection.Open();
                    using (SqlCommand cmd = new SqlCommand(Query, connection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@AreaId", areaId);
                        erpCode = Convert.ToString(cmd.ExecuteScalar());
                    }
                    connection.Close();
                }

                Query = "";
                // uId is the user linked to the outlet, and the transaction updates USERMASTER
                // through it.
                Query = @"select UserId from PCustomer where CustomerId = @CustomerId ";
                using (SqlConnection connection = new SqlConnection(SqlConnectionString))
                {
                    connection.Open();
                    using (SqlCommand cmd = new SqlCommand(Query, connection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@CustomerId", customerId);
                        uId = Convert.ToString(cmd.ExecuteScalar());
                    }
                    connection.Close();
                }

                // The success message below is shown only if this transaction commits, since
                // that method rethrows its errors after rolling back.
                ExecuteSqlTransaction(SqlConnectionString, lblDistributor.Text, lblCustomerId.Text, areaId, erpCode, uId, areaName);

                // After a save, the grid leaves edit mode and rebinds. The saved outlet no longer
                // appears because it is now active.
                gdv.EditIndex = -1;
                BindData();

                errLabel.ForeColor = System.Drawing.Color.Blue;
                errLabel.Text = "Record saved successfully.";
            }
            else {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Please fill required fields.";
            }
        }
        catch (Exception)
        {
            // Any exception ends here with a generic message: a missing control, a failed lookup
            // or the rolled-back transaction.
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "Record could not be saved.";
        }
    }

    /// <summary>
    /// Runs four updates on one connection and transaction. Either all of them take effect, or on
    /// any exception none do and the exception reaches the caller.
    /// </summary>
    private void ExecuteSqlTransaction(string connectionString, string distId, string custId, string areaId, string erpCode, string uId, string areaName)
    {
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();

            // Start a local transaction.
            SqlCommand command = connection.CreateCommand();
            SqlTransaction transaction = connection.BeginTransaction("UpdateTransaction");

            // Must assign both transaction object and connection
            // to Command object for a pending local transaction
            command.Connection = connection;
            command.Transaction = transaction;

            try
            {
                // The parameters are added once and kept while CommandText changes, so each
                // statement uses the ones it names. A null argument is sent as an empty string.
                command.Parameters.AddWithValue("@AreaId", areaId ?? "");
                command.Parameters.AddWithValue("@CustId", custId ?? "");
                command.Parameters.AddWithValue("@UId", uId ?? "");
                command.Parameters.AddWithValue("@AreaName", areaName ?? "");
                command.Parameters.AddWithValue("@ErpCode", erpCode ?? "");

                // update dbo.CUSTOMERDETAILS
                command.CommandText = "Update dbo.CUSTOMERDETAILS set SubGroupId = @AreaId where GroupId='AREA' and CustomerId = @CustId";
                command.ExecuteNonQuery();

                // update dbo.USERMASTER
                command.CommandText = "update dbo.USERMASTER set AreaId = @AreaId, IsActive = 'True' where Id = @UId";
                // The user, the customer and the customer details take the area id, while the
                // outlet record takes the ERP code.
                command.ExecuteNonQuery();

                // update dbo.PCustomer
                command.CommandText = "update dbo.PCustomer set AreaID = @AreaId, Area=@AreaName, IsActive = 'true' where CustomerId = @CustId";
                command.ExecuteNonQuery();

                //update dbo.Outlets
                command.CommandText = "update dbo.Outlets set TorrarixAreaID = @ErpCode where CustomerId = @CustId";
                command.ExecuteNonQuery();

                // Attempt to commit the transaction.
                transaction.Commit();
            }
            catch (Exception)
            {
                // Attempt to roll back the transaction.
                try
                {
                    transaction.Rollback();
                }
                catch (Exception)
                {
                    // Do nothing here, transaction is not properly configured, most likely
                    // Connection failed.
                }
                // A bare throw rethrows the original exception with its stack, so UpdateCustomer's
                // catch reports the failure.
                throw;
            }
        }
    }
    #endregion

    protected void EditCustomer(object sender, GridViewEditEventArgs e)
    {
        // Rebinding after setting EditIndex raises RowDataBound for the edited row, which fills
        // its area list.
        gdv.EditIndex = e.NewEditIndex;
        BindData();
    }

    protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = "";
        string areaIdd = "";

        // RowState is a set of flags, so the bitwise test also catches edit rows that are
        // alternating rows.
        if (e.Row.RowType == DataControlRowType.DataRow && (e.Row.RowState & DataControlRowState.Edit) > 0)
        {
            string distId = gdv.DataKeys[e.Row.RowIndex].Value.ToString();

            Query = "";
            // The area choices come from under the distributor's own area, not the user's session
            // area.
            Query = @"select AREAID from pdistributor where DistributorId = @DistId ";
            using (SqlConnection connection = new SqlConnection(SqlConnectionString))
            {
                connection.Open();
                using (SqlCommand cmd = new SqlCommand(Query, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@DistId", distId);
                    areaIdd = Convert.ToString(cmd.ExecuteScalar());
                }
                connection.Close();
            }

            DropDownList cmbArea = (DropDownList)e.Row.FindControl("cmbArea");
            cmbArea.DataTextField = "AREA";
            cmbArea.DataValueField = "AREAID";

            // Only areas registered in AREATREE at the given level and returned by
            // fnGetAreaChildren for the distributor's area are offered.
            Query = "select AREAID, AREA from AreaLevelMaster where AREAID in (select AreaId from AREATREE where LevelId = '0000000007' and AreaId in(select AREACODE from fnGetAreaChildren(@AreaId)))";
            SqlCommand cmd2 = new SqlCommand(Query);
            cmd2.Parameters.AddWithValue("@AreaId", areaIdd);
            cmbArea.DataSource = GetData(cmd2);

            cmbArea.DataBind();

            // DataItem is the bound row's DataRowView and is available only during data binding.
            DataRowView rowView = e.Row.DataItem as DataRowView;
            // SelectedValue is set only when the outlet's current AREAID is among the choices.
            if (cmbArea.Items.FindByValue(rowView["AREAID"].ToString()) != null)
            {
                cmbArea.SelectedValue = rowView["AREAID"].ToString();
            }
        }
    }

    /// <summary>
    /// Gives the passed command a fresh connection, fills a table and disposes the connection.
    /// Callers supply only the command text and parameters.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        using (SqlConnection constr = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]))
        {
            SqlDataAdapter sda = new SqlDataAdapter();
            cmd.CommandType = CommandType.Text;
            cmd.Connection = constr;
            constr.Open();
            sda.SelectCommand = cmd;
            sda.Fill(dt);
        }
        return dt;
    }

    protected void lblLogout_Click(object sender, EventArgs e)
    {
        // RemoveAll and Clear empty the session for the rest of this request, and Abandon ends the
        // session once the request finishes.
        Session.RemoveAll();
        Session.Clear();
        Session.Abandon();
        Response.ClearHeaders();
        Response.Redirect("Home.aspx");
    }
    protected void btSearch_Click(object sender, EventArgs e)
    {
        // Searching always goes through LoadSales, so the header fallback applies here but not
        // after paging or editing.
        LoadSales();
    }
}
