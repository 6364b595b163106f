/*
 * Lets a user enter monthly forecast quantities per brand for one branch and one month. First load
 * fills a month-year list running back to the earliest pdate date, the branch list, and a brand
 * grid with empty quantities. btnGo_Click reloads the grid with the summed plan-type-1 forecast
 * already stored for the chosen branch and month. btnGenerate_Click sends each positive quantity
 * to prInsertForecast. Each handler builds its own connection from the ConnectionString setting.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;


public partial class _DistributorItemContribution : System.Web.UI.Page
{
	Export exp = new Export();
	private string strConn;
	private OdbcConnection con;
	private OdbcCommand cmd;
	private OdbcDataReader dr;
	private OdbcDataAdapter adpt;
	private DataSet ds;
	GenClass objGen = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
		strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
		con = new OdbcConnection(strConn);
		lblErrorMsg.Text  = "";
		if(!IsPostBack)
		{
			lblBranch.Text = objGen.getLabelName("BRANCH");
			try 
			{
				con.Open();
				cmd = new OdbcCommand();
				cmd.Connection = con;
				cmd.CommandText = "Select min(date) from pdate";
				// An empty pdate gives DBNull, the cast throws, and the catch logs it, so the
				// lists are not filled.
				DateTime DStart = (DateTime)cmd.ExecuteScalar();
				ddlMonthYear.Items.Add("Select Month-Year");
				// Steps back one month at a time from the current date and time while it is still
				// at or after DStart. If today is the 20th and DStart is the 25th three months
				// back, the list shows the current month and the two before it, but not DStart's
				// month.
				for(DateTime dt = DateTime.Now;dt>=DStart; dt=dt.AddMonths(-1))
				{
					ddlMonthYear.Items.Add(dt.ToString("MMM") + "-" + dt.ToString("yyyy"));
				}
				ddlBranch.Items.Add("Select Branch");
				cmd.CommandText = "Select id,name from subgroupmaster where groupid = 'Branch'";
				dr = cmd.ExecuteReader();
				ListItem li;
				while(dr.Read())
				{
					li = new ListItem();
					li.Value = dr[0].ToString();
					li.Text = dr[1].ToString();
					ddlBranch.Items.Add(li);
				}
				dr.Close();
				cmd = new OdbcCommand();
				cmd.Connection = con;
				// null as qty gives the grid an empty quantity column for every brand.
				cmd.CommandText = "select id,name, null as qty from subgroupmaster where groupid = 'Brand'";
				ds = new DataSet();
				adpt = new OdbcDataAdapter(cmd);
				adpt.Fill(ds);
				dgBrandQty.DataSource = ds.Tables[0];
				dgBrandQty.DataBind();
			}
			catch(Exception ex)
			{
				exp.WriteToLog("DistributorItemContribution: Page_Load()",ex .ToString( ));
			}
			finally
			{
				if (con.State == ConnectionState.Open)
					con.Close();
			}
		}
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
		strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
		con = new OdbcConnection(strConn);
		try 
		{
			// Index 0 is the placeholder item in both lists.
			if(ddlBranch.SelectedIndex != 0 && ddlMonthYear.SelectedIndex != 0)
			{
				cmd = new OdbcCommand();
				cmd.Connection = con;
				// "01-" plus the list text in MMM-yyyy form is parsed with the current culture,
				// giving the first day of the chosen month.
				DateTime dt = Convert.ToDateTime("01-" + ddlMonthYear.SelectedItem.Text);
				int Month = dt.Month;
				int Year = dt.Year;
				string query = "select id,name,qty from subgroupmaster left join (select " + 
					" brandid,sum(qty) as qty from forecast where ";
				// Month and year are parsed integers and go into the SQL text directly. The branch
				// id is bound through the ? marker.
				query = query + "plantype = 1 and month = " + Convert.ToString(Month) + " and year = " +
					Convert.ToString(Year) + " and targetid in " + 
					"(select distinct distributorid from pdistributor where branchid = ?) group by brandid) " ;
				// The left join keeps every brand row, and brands with no forecast show a null
				// qty.
				query += "as forecast on subgroupmaster.id = forecast.brandid where subgroupmaster.groupid = 'Brand'";
				cmd.CommandText = query;
				cmd.Parameters.AddWithValue("@BranchId", ddlBranch.SelectedValue);
				ds = new DataSet();
				adpt = new OdbcDataAdapter(cmd);
				// Fill opens the closed connection itself and closes it again afterwards.
				adpt.Fill(ds);
				dgBrandQty.DataSource = ds.Tables[0];
				dgBrandQty.DataBind();
			}
			else
			{
				lblErrorMsg.Text = "Please select Branch and Month-Year";
			}
		}
		catch(Exception ex)
		{
			exp.WriteToLog("DistributorItemContribution: Page_Load()",ex .ToString( ));
		}
		finally 
		{
			if (con.State == ConnectionState.Open)
				con.Close();
		}
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
		strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
		con = new OdbcConnection(strConn);
		try 
		{
			if(ddlBranch.SelectedIndex != 0)
			{
				if(ddlMonthYear.SelectedIndex != 0)
				{
					con.Open();
					// One procedure call is made per qualifying row, each as its own command with
					// no surrounding transaction, so rows saved before a failure stay saved.
					foreach(DataGridItem dgi in dgBrandQty.Items)
					{
						Label lblID = (Label) dgi.FindControl("lblID");
						TextBox txtQTY = (TextBox) dgi.FindControl("txtQTY");
						// && short-circuits, so empty text never reaches Convert.ToInt32.
						// Non-numeric text throws and ends the loop. Quantities of zero or less
						// are skipped.
						if(lblID.Text != "" && txtQTY.Text != "" && Convert.ToInt32(txtQTY.Text) > 0)
						{
							string str = "Exec [prInsertForecast] ?,?,?,?";
							cmd = new OdbcCommand(str,con);
							cmd.Parameters.AddWithValue("@BrandId", lblID.Text);
							cmd.Parameters.AddWithValue("@BranchId", ddlBranch.SelectedItem.Value);
							// The month is sent as the list text in MMM-yyyy form, not as a date.
							cmd.Parameters.AddWithValue("@MonthYear", ddlMonthYear.SelectedItem.Text);
							cmd.Parameters.AddWithValue("@Qty", Convert.ToInt32(txtQTY.Text));
							cmd.ExecuteNonQuery();
						}
					}
				}
				else
				{
					lblErrorMsg.Text = "Select Month-Year";
				}
			}
			else
			{
				lblErrorMsg.Text = "Select Branch";
			}
		}
		catch(Exception ex)
		{
			exp.WriteToLog("DistributorItemContribution: btnGenerate_Click()",ex .ToString( ));
		}
		finally
		{
			if (con.State == ConnectionState.Open)
				con.Close();
		}
    }

}
