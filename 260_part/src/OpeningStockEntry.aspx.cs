/*
 * Lets a user pick a distributor and an opening date, list that distributor's items, and post
 * opening-stock changes. Each request opens one ODBC connection in Page_Load and reads the
 * OUTPUTIN and ConsiderReportDate settings; the button handlers reuse that connection, and
 * OnUnload closes it. OUTPUTIN decides, by a substring test for "KG" and "RATE", whether those
 * grid columns are shown and whether their differences are stored.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;

public partial class OpeningStockEntry : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    string strLoginId = "";
    string strAreaId = "";
    string strOutputIn = "";
    string strConsiderDates = "";
    OdbcConnection con;
    DataTable dtCr;
    DataTable dtYear;
    string query;
    DataSet dsCriteria;
    DataSet dsYear;

    int FirstMonth;
    int NextMonth;

    DataTable DataGrid1;

    string connection;
    string LFromDate;
    string LToDate;
    string CFromDate;
    string CToDate;

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)HttpContext.Current.Session["LoginId"];
        strAreaId = (string)HttpContext.Current.Session["UserAreaID"];
        connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con.ConnectionTimeout = 0;
        // Opened here and kept open for the button handlers of the same request.
        con.Open();
        OdbcCommand cmd = new OdbcCommand("select name from settings where id='OUTPUTIN'", con);
        strOutputIn = cmd.ExecuteScalar().ToString();
        cmd = new OdbcCommand("select name from settings where id='ConsiderReportDate'", con);
        strConsiderDates = cmd.ExecuteScalar().ToString();

        NextMonth = FirstMonth + 2;

        if (!Page.IsPostBack)
        {
            query = "";
            // Apostrophes in the login id are doubled before it goes into the SQL text. The LIKE
            // keeps distributors whose area's AreaParentId contains any of the user's mapped area
            // ids as a substring.
            query = "select distinct DistributorId,Distributor from pDistributor where areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (strLoginId ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')  order by Distributor";
            dsCriteria = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", query);
            dtCr = dsCriteria.Tables["Distributor"];
            Session["dtCra"] = dtCr;
            ddlDistributor.DataSource = dtCr;

            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataBind();
        }
    }

    protected void btnOk_Click(object sender, EventArgs e)
    {
        DataSet da = new DataSet();
        // The '?' markers are bound by position: distributor id first, then the opening date text
        // as typed.
        OdbcDataAdapter oda = new OdbcDataAdapter("EXEC prPostedDailyStockAndSalesDistItem ?,?", con);
        oda.SelectCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
        oda.SelectCommand.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
        oda.SelectCommand.CommandTimeout = 0;
        oda.Fill(da);
        dgDistItemOpeningStock.DataSource = da.Tables[0];
        dgDistItemOpeningStock.DataBind();
        lblSaveMessage.Text = "";
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        TextBox txtID;
        TextBox txtOld, txtNew;
        TextBox txtOldKG, txtNewKG;
        TextBox txtOldRate, txtNewRate;
        decimal Stock = 0;
        decimal DifKG = 0;
        decimal DifRate = 0;
        OdbcCommand cm;
        string strQuery = "";


        foreach (DataGridItem dgItem in dgDistItemOpeningStock.Items)
        {
            txtID = (TextBox)dgItem.FindControl("txtID");

            txtOld = (TextBox)dgItem.FindControl("txtOldStock");
            txtNew = (TextBox)dgItem.FindControl("txtNewStock");

            txtOldKG = (TextBox)dgItem.FindControl("txtOldStockKG");
            txtNewKG = (TextBox)dgItem.FindControl("txtNewStockKG");

            txtOldRate = (TextBox)dgItem.FindControl("txtOldStockRATE");
            txtNewRate = (TextBox)dgItem.FindControl("txtNewStockRATE");

            // Rows with an empty or "0" new stock are skipped; any other text must parse as
            // decimal or the handler throws.
            if (txtNew.Text != "" && txtNew.Text != "0")
            {
                // Stores the change, not the new figure: old 10 and new 14 give 4, and new 7 gives
                // -3.
                Stock = decimal.Parse(txtNew.Text) - decimal.Parse(txtOld.Text);
                if (strOutputIn.Contains("KG"))
                {
                    DifKG = decimal.Parse(txtNewKG.Text) - decimal.Parse(txtOldKG.Text);
                }
                if (strOutputIn.Contains("RATE"))
                {
                    DifRate = decimal.Parse(txtNewRate.Text) - decimal.Parse(txtOldRate.Text);
                }

                // The value list follows OUTPUTIN. With only "KG" it becomes
                // values(?,?,?,?,?,NULL,convert(varchar,getdate(),120)) with five parameters, so
                // the markers and the AddWithValue calls below must stay in step.
                strQuery = "INSERT INTO OPENINGSTOCK values(?,?,?,?";
                if (strOutputIn.Contains("KG"))
                {
                    strQuery = strQuery + ",?";
                }
                else
                {
                    strQuery += ",NULL";
                }
                if (strOutputIn.Contains("RATE"))
                {
                    strQuery = strQuery + ",?";

                }
                else
                {
                    strQuery += ",NULL";
                }
                strQuery += ",convert(varchar,getdate(),120))";


                cm = new OdbcCommand(strQuery, con);
                cm.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                cm.Parameters.AddWithValue("@ItemId", txtID.Text);
                cm.Parameters.AddWithValue("@OpeningDate", txtOpeningDate.Text);
                cm.Parameters.AddWithValue("@Stock", Stock.ToString());
                if (strOutputIn.Contains("KG"))
                {
                    cm.Parameters.AddWithValue("@StockKG", DifKG.ToString());
                }
                if (strOutputIn.Contains("RATE"))
                {
                    cm.Parameters.AddWithValue("@StockRate", DifRate.ToString());
                }
                cm.ExecuteNonQuery();
                // Set only when at least one row is inserted.
                lblSaveMessage.Text = "Updated Successful";
            }
        }

    }
    /// <summary>
    /// Runs for every bound item. It hides the KG pair (columns 3 and 4) and the RATE pair (columns
    /// 5 and 6) when OUTPUTIN lacks those tokens, and repeating it has no further effect.
    /// </summary>
    protected void dgDistItemOpeningStock_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (!(strOutputIn.Contains("KG")))
        {
            dgDistItemOpeningStock.Columns[3].Visible = false;
            dgDistItemOpeningStock.Columns[4].Visible = false;
        }
        if (!(strOutputIn.Contains("RATE")))
        {
            dgDistItemOpeningStock.Columns[5].Visible = false;
            dgDistItemOpeningStock.Columns[6].Visible = false;
        }
    }

    protected override void OnUnload(EventArgs e)
    {
        if (con != null)
        {
            // Closes the connection opened in Page_Load, on postbacks and first loads alike.
            con.Close();
        }
        base.OnUnload(e);
    }
}
