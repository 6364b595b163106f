/*
 * Lists customers that are inactive and not transferred, each with its default distributor, and
 * lets the user link each one to an area. Saving that link also activates the customer and its
 * user. On first load, Page_Load fills the distributor list with distributors under the session's
 * area. Search runs the query through LoadSales, while paging, edit and cancel rebuild the same
 * query through BindData. Putting a row into edit mode makes gdv_RowDataBound load the areas under
 * that distributor's area into the row's list. UpdateCustomer looks up the chosen area's name and
 * ERP code and the customer's user id, then ExecuteSqlTransaction writes four tables in one
 * transaction.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;

public partial class TorrarixOutletAreaLinkingMobile : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    Linking link = new Linking();
    SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// Shared query text that UpdateCustomer and gdv_RowDataBound set before each lookup. Other
    /// methods use a local variable of the same name instead.
    /// </summary>
    private string Query;

    private string division;
    private string areaId;
    private string userId;

    string strAreaId;

    DataSet dSet;

    /// <summary>
    /// Evaluates data-binding expressions in the page head on every request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Page.Header.DataBind();
        string conn = ConfigurationSettings.AppSettings["ConnectionString"];
        var sqlConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // These session and lookup values are read on every request. Only strAreaId is used by the
        // queries on this page.
        division = (string)(Session["SelDevision"]);
        userId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        areaId = link.GetAreaId(conn, userId);
        errLabel.Text = "";
        if (!IsPostBack)
        {
            using (var cnn = new SqlConnection(sqlConnection))
            {
                cnn.Open();
                dSet = new DataSet();
                using (var Command = new SqlCommand("SELECT DistributorId AS ID, Distributor FROM PDistributor WHERE AREAID IN (SELECT AREACODE FROM fngetareachildren(@AreaId)) order by Distributor", cnn))
                {
                    // A null session area is passed as an empty string, so the parameter always
                    // carries a value.
                    Command.Parameters.AddWithValue("@AreaId", strAreaId ?? string.Empty);
                    var da = new SqlDataAdapter(Command);
                    da.Fill(dSet);
                }
            }
            cmbDistributor.DataSource = dSet.Tables[0];
            cmbDistributor.DataTextField = "Distributor";
            cmbDistributor.DataValueField = "ID";
            cmbDistributor.DataBind();
            // The placeholder sits at index 0, so every SelectedIndex > 0 check means a real
            // distributor was chosen. Its text drops the label's last two characters.
            cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
        }


    }

    /// <summary>
    /// Binds the search result. An empty result goes through FixGridHeader, because a GridView
    /// bound to no rows does not render its header.
    /// </summary>
    private void LoadSales()
    {
        var sqlConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        var dataSet = RetrieveData();
        var dataSource = dataSet.Tables[0];

        if (dataSource.Rows.Count == 0)
        {
            FixGridHeader(dataSource);
            return;
        }

        gdv.DataSource = dataSource;
        gdv.DataBind();
    }

    /// <summary>
    /// Joins PDistributor, PCustomer and USERMASTER through WHERE conditions and keeps customers
    /// with IsActive 'false' and Transfer 0. When chkHasSales is checked, it adds a derived table
    /// of distinct outlet ids in TorrarixSalesMaster whose OutletID is null or empty, and keeps
    /// only customers in it. When unchecked, it keeps only customers whose AREA is 'INDIA'. For
    /// example, checked with a distributor chosen yields both the TorrarixSales condition and the
    /// DistributorId parameter condition.
    /// </summary>
    private DataSet RetrieveData()
    {
        var sqlConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = "";

        Query = "SELECT PDistributor.DistributorId ID,PDISTRIBUTOR.DISTRIBUTOR,PCustomer.CustomerId,PCUSTOMER.PARTY,USERMASTER.Address, PCustomer.AREAID, PCustomer.AREA ";
        Query = Query + " FROM PDistributor, PCustomer, USERMASTER ";
        if (chkHasSales.Checked)
        {
            Query = Query + ",(select distinct SelsalixOutletID from dbo.TorrarixSalesMaster inner join dbo.PCustomer on CustomerId = SelsalixOutletID and (OutletID is null OR OutletID = '')) TorrarixSales ";
        }
        Query = Query + " WHERE PCustomer.IsActive = 'false' AND PCUSTOMER.Transfer=0 AND USERMASTER.Id = PCustomer.UserId AND PCustomer.DefaultDistributorId = PDistributor.DistributorId ";
        if (chkHasSales.Checked)
        {
            Query = Query + " AND TorrarixSales.SelsalixOutletID = PCustomer.CustomerId ";
        }
        else
        {
            Query = Query + " AND PCustomer.AREA = 'INDIA' ";
        }

        if (cmbDistributor.SelectedIndex > 0)
        {
            Query = Query + " AND DistributorId = @DistributorId";
        }

        Query = Query + " ORDER BY PDISTRIBUTOR.DISTRIBUTOR, PCUSTOMER.PARTY ";

        var dSet = new DataSet();
        using (var cnn = new SqlConnection(sqlConnection))
        {
            cnn.Open();

            using (var Command = new SqlCommand(Query, cnn))
            {
                if (cmbDistributor.SelectedIndex > 0)
                {
                    Command.Parameters.AddWithValue("@DistributorId", cmbDistributor.SelectedValue);
                }
                var da = new SqlDataAdapter(Command);
                da.Fill(dSet);
            }
        }

        return dSet;
    }

    /// <summary>
    /// Builds the same query text as RetrieveData but binds through GetData and skips the
    /// empty-result header row. A change to the filters must be made in both methods, or paging and
    /// editing will show different rows from a search.
    /// </summary>
    private void BindData()
    {
        var sqlConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = "";

        Query = "SELECT PDistributor.DistributorId ID,PDISTRIBUTOR.DISTRIBUTOR,PCustomer.CustomerId,PCUSTOMER.PARTY,USERMASTER.Address, PCustomer.AREAID, PCustomer.AREA ";
        Query = Query + " FROM PDistributor, PCustomer, USERMASTER ";
        if (chkHasSales.Checked)
        {
            Query = Query + ",(select distinct SelsalixOutletID from dbo.TorrarixSalesMaster inner join dbo.PCustomer on CustomerId = SelsalixOutletID and (OutletID is null OR OutletID = '')) TorrarixSales ";
        }
        Query = Query + " WHERE PCustomer.IsActive = 'false' AND PCUSTOMER.Transfer=0 AND USERMASTER.Id = PCustomer.UserId AND PCustomer.DefaultDistributorId = PDistributor.DistributorId ";
        if (chkHasSales.Checked)
        {
            Query = Query + " AND TorrarixSales.SelsalixOutletID = PCustomer.CustomerId ";
        }
        else
        {
            Query = Query + " AND PCustomer.AREA = 'INDIA' ";
        }

        if (cmbDistributor.SelectedIndex > 0)
        {
            Query = Query + " AND DistributorId = @DistributorId";
        }

        Query = Query + " ORDER BY PDISTRIBUTOR.DISTRIBUTOR, PCUSTOMER.PARTY ";

        SqlCommand cmd = new SqlCommand(Query);
        if (cmbDistributor.SelectedIndex > 0)
        {
            cmd.Parameters.AddWithValue("@DistributorId", cmbDistributor.SelectedValue);
        }

        gdv.DataSource = GetData(cmd);
        gdv.DataBind();
    }

    private void FixGridHeader(DataTable dataSource)
    {
        dataSource.Rows.Add(dataSource.NewRow());
        gdv.DataSource = dataSource;
        gdv.DataBind();
    }


    /// <summary>
    /// The grid is rebound before and after PageIndex changes, so the requested page is drawn from
    /// freshly queried rows.
    /// </summary>
    protected void OnPaging(object sender, GridViewPageEventArgs e)
    {
        BindData();
        gdv.PageIndex = e.NewPageIndex;
        gdv.DataBind();
    }

    protected void gdv_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        string ID = gdv.DataKeys[e.RowIndex].Value.ToString();
        GridViewRow row = gdv.Rows[e.RowIndex];
    }

    protected void gdv_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName.Equals("Insert"))
        {

        }
    }

    /// <summary>
    /// An EditIndex of -1 leaves edit mode, and the rebind redraws the row in read mode.
    /// </summary>
    protected void CancelEdit(object sender, GridViewCancelEditEventArgs e)
    {
        gdv.EditIndex = -1;
        BindData();
    }

    /// <summary>
    /// Reads the edited row's labels and the chosen area, runs three lookups on separate
    /// connections, and then runs one transaction for the writes. Any exception, including one
    /// rethrown by the transaction, is shown in errLabel in red.
    /// </summary>
    protected void UpdateCustomer(object sender, GridViewUpdateEventArgs e)
    {
        var sqlConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        try
        {
            string key = gdv.DataKeys[e.RowIndex].Value.ToString();
            GridViewRow row = gdv.Rows[e.RowIndex];
            Label lblDistributor = (Label)row.FindControl("lblDistributor");
            Label lblCustomerId = (Label)row.FindControl("lblCustomerId");
            Label lblParty = (Label)row.FindControl("lblParty");
            Label lblAddress = (Label)row.FindControl("lblAddress");
            DropDownList cmbArea = (DropDownList)row.FindControl("cmbArea");

            if (lblDistributor.Text != "" && lblParty.Text != "" && cmbArea.ToString() != "" && lblAddress.ToString() != "")
            {
                string opnId = ((Label)row.FindControl("lblCustomerId")).Text;
                // For a DropDownList, Text returns the selected value, so opnArea is the chosen
                // AREAID.
                string opnArea = ((DropDownList)row.FindControl("cmbArea")).Text;
                string stateName, erpCode, uId;

                Query = "";
                Query = "select Name from SUBGROUPMASTER where GroupId = 'AREA' and Id = @AreaId ";
                using (SqlConnection cnn = new SqlConnection(sqlConnection))
                {
                    cnn.Open();
                    using (SqlCommand command = new SqlCommand(Query, cnn))
                    {
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@AreaId", opnArea);
                        // Convert.ToString turns a missing row or a null column into "", so an
                        // unknown area id gives an empty area name.
                        stateName = (Convert.ToString(command.ExecuteScalar()));
                    }
                    cnn.Close();
                }

                erpCode = "";
                Query = "";
                // ERPCode is read from the same area row as the name; an area without one writes
                // an empty string into Outlets.TorrarixAreaID.
                Query = "select ERPCode from SUBGROUPMASTER where GroupId = 'Area' and Id = @AreaId ";
                using (SqlConnection cnn = new SqlConnection(sqlConnection))
                {
                    cnn.Open();
                    using (SqlCommand command = new SqlCommand(Query, cnn))
                    {
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@AreaId", opnArea);
                        erpCode = (Convert.ToString(command.ExecuteScalar()));
                    }
                    cnn.Close();
                }

                Query = "";
                // The customer's user id, which the transaction uses to set the area on that
                // USERMASTER row and activate it.
                Query = "select UserId from PCustomer where CustomerId = @CustomerId ";
                using (SqlConnection cnn = new SqlConnection(sqlConnection))
                {
                    cnn.Open();
                    using (SqlCommand command = new SqlCommand(Query, cnn))
                    {
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@CustomerId", opnId);
                        uId = (Convert.ToString(command.ExecuteScalar()));
                    }
                    cnn.Close();
                }

                // Only the four writes are inside the transaction; the three lookups above were
                // run and closed before it.
                ExecuteSqlTransaction(sqlConnection, lblDistributor.Text, lblCustomerId.Text, opnArea, erpCode, uId, stateName);

                // After a save the grid leaves edit mode and is requeried. The saved customer now
                // has IsActive 'true', so it drops out of the list.
                gdv.EditIndex = -1;
                BindData();
                errLabel.ForeColor = System.Drawing.Color.Blue;
                // The success message is shown only when the transaction below committed,
                // because that method rethrows its errors after rolling back.
                errLabel.Text = "Record saved successfully.";
            }
            else
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Please fill required fields.";
            }

        }
        catch (Exception ex)
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "Record could not be saved. " + ex.Message;
        }
    }

    /// <summary>
    /// One command carries all five parameters and is reused for four statements, each using some
    /// of them. In order, the statements set the area row in CUSTOMERDETAILS, set the area and
    /// activate the user in USERMASTER, set the area id and name and activate the customer in
    /// PCustomer, and set TorrarixAreaID in Outlets. Any failure rolls back all four, a rollback
    /// error is swallowed, and the first exception is rethrown to UpdateCustomer.
    /// </summary>
    private void ExecuteSqlTransaction(string connectionString, string distId, string custId, string areaId, string erpCode, string uId, string areaName)
    {
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();

            SqlCommand command = connection.CreateCommand();
            SqlTransaction transaction = connection.BeginTransaction("UpdateTransaction");
            command.Connection = connection;
            command.Transaction = transaction;
            command.Parameters.AddWithValue("@AreaId", areaId);
            command.Parameters.AddWithValue("@CustomerId", custId);
            command.Parameters.AddWithValue("@UserId", uId);
            command.Parameters.AddWithValue("@AreaName", areaName);
            command.Parameters.AddWithValue("@ErpCode", erpCode);

            try
            {
                command.CommandText = "Update dbo.CUSTOMERDETAILS set SubGroupId = @AreaId where GroupId='AREA' and CustomerId = @CustomerId";
                command.ExecuteNonQuery();

                command.CommandText = "update dbo.USERMASTER set AreaId = @AreaId, IsActive = 'True' where Id = @UserId";
                command.ExecuteNonQuery();

                command.CommandText = "update dbo.PCustomer set AreaID = @AreaId, Area=@AreaName, IsActive = 'true' where CustomerId = @CustomerId";
                command.ExecuteNonQuery();
                    
                command.CommandText = "update dbo.Outlets set TorrarixAreaID = @ErpCode where CustomerId = @CustomerId";
                command.ExecuteNonQuery();
                // Attempt to commit the transaction.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // Attempt to roll back the transaction.
                try
                {
                    transaction.Rollback();
                }
                catch (Exception exRollback)
                {
                    // Throws an InvalidOperationException if the connection 
                    // is closed or the transaction has already been rolled 
                    // back on the server.
                }

                throw;
            }
        }
    }

    /// <summary>
    /// Rebinding after EditIndex is set lets gdv_RowDataBound see that row in edit state and fill
    /// its area list.
    /// </summary>
    protected void EditCustomer(object sender, GridViewEditEventArgs e)
    {
        gdv.EditIndex = e.NewEditIndex;
        BindData();
    }

    /// <summary>
    /// Acts only on data rows in edit state. A bitwise test is used because an edited alternate row
    /// has both the Alternate and Edit flags set.
    /// </summary>
    protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        var sqlConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = "";
        string distAreaId = "";
        if (e.Row.RowType == DataControlRowType.DataRow)
        {

            if ((e.Row.RowState & DataControlRowState.Edit) > 0)
            {
                // The row's data key value is used as the DistributorId, to find that
                // distributor's own area.
                string ID = gdv.DataKeys[e.Row.RowIndex].Value.ToString();
                this.Query = "";
                this.Query = "select AREAID from pdistributor where DistributorId = @DistributorId ";
                using (SqlConnection cnn = new SqlConnection(sqlConnection))
                {
                    cnn.Open();
                    using (SqlCommand command = new SqlCommand(this.Query, cnn))
                    {
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@DistributorId", ID);
                        distAreaId = (Convert.ToString(command.ExecuteScalar()));
                    }
                    cnn.Close();
                }

                DropDownList ddl = (DropDownList)e.Row.FindControl("cmbArea");
                ddl.DataTextField = "AREA";
                ddl.DataValueField = "AREAID";
                // Offers the areas of AREATREE at the given level that lie under the distributor's
                // area, named from AreaLevelMaster. A distributor without an area passes "" as
                // @AreaId.
                Query = "select AREAID, AREA from AreaLevelMaster where AREAID in (select AreaId from AREATREE where LevelId = '0000000007' and AreaId in(select AREACODE from fnGetAreaChildren(@AreaId)))";

                SqlCommand cmd = new SqlCommand(Query);
                cmd.Parameters.AddWithValue("@AreaId", distAreaId);
                ddl.DataSource = GetData(cmd);
                ddl.DataBind();

                DataRowView dr = e.Row.DataItem as DataRowView;
                // The outlet's current area is selected only when it is among the listed areas.
                if (dr != null && ddl.Items.FindByValue(dr["AREAID"].ToString()) != null)
                    ddl.SelectedValue = dr["AREAID"].ToString();
            }
        }
    }

    /// <summary>
    /// Attaches the command to a new connection built from SqlConnectionString, fills a DataTable,
    /// and disposes the connection when the block ends. The caller gets rows that no longer depend
    /// on an open connection.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]))
        {
            SqlDataAdapter sda = new SqlDataAdapter();
            cmd.CommandType = CommandType.Text;
            cmd.Connection = con;
            con.Open();
            sda.SelectCommand = cmd;
            sda.Fill(dt);
        }

        return dt;
    }


    /// <summary>
    /// Clears and abandons the session and drops headers already set before redirecting to
    /// Home.aspx.
    /// </summary>
    protected void lblLogout_Click(object sender, EventArgs e)
    {
        Session.RemoveAll();
        Session.Clear();
        Session.Abandon();
        Response.ClearHeaders();
        Response.Redirect("Home.aspx");
    }
    /// <summary>
    /// Search goes through LoadSales, so an empty result still shows the grid header, unlike the
    /// BindData path.
    /// </summary>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        LoadSales();
    }
}
