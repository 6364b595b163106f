/*
 * Loads, adds and edits rows of the ReportControlMaster table, each linking a control name to a
 * group id and an applicable flag. Page_Load opens a connection on every request; on first load it
 * fills the form from the row named in the query string and fills the group list from
 * SUBGROUPMASTER plus fixed group names. Save inserts only when no row has that name; otherwise it
 * disables Save and leaves Update as the way to change the row. Update writes the row and turns
 * Save back on, as does picking another group.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class ReportControlMaster : System.Web.UI.Page
{
    private OdbcConnection con;

    string query;
    GenClass genObj = new GenClass();
    DataSet ds = new DataSet();
    DataTable dataTable = new DataTable();
    DataTable newDataTable = new DataTable();
    DataTable dtItem = new DataTable();
    DataTable dtCustArea = new DataTable();
    DataTable dtDistArea = new DataTable();
    DataTable dtAreaLevel = new DataTable();
    DataTable dtUsermst = new DataTable();
    DataTable dt = new DataTable();
    string insertSql = "";
    string strQuery = "";
    private Export exp = new Export();

    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    DataTable dtCr;
    bool isSelected;
    OdbcCommand cmd;
    OdbcCommand cmd1;
    OdbcDataReader rdr;

    protected void Page_Load(object sender, EventArgs e)
    {

        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        con.Open();
        btnSave.Attributes.Add("onclick", "return MyValidation()");

        if (!Page.IsPostBack)
        {
            // A missing key gives null, and null is not equal to "", so the lookup still runs; the
            // `?? ""` below then searches for an empty name.
            if (Request.QueryString["ControlName"] != "")
            {
                strQuery = "select * from ReportControlMaster where ControlName = ?";
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.AddWithValue("@ControlName", Request.QueryString["ControlName"] ?? "");
                rdr = cmd1.ExecuteReader();
                // If several rows match, the last one read wins; if none match, the controls keep
                // their defaults.
                while (rdr.Read())
                {
                    txtControlName.Text = rdr["ControlName"].ToString();
                    // The list is not bound yet. The selected value is held and applied when
                    // DataBind runs further down.
                    cmbControl.SelectedValue = rdr.GetValue(rdr.GetOrdinal("ControlId")).ToString();
                    // bool.Parse accepts only "True" or "False", ignoring case, which is the form
                    // that Save and Update write. Any other stored text throws.
                    CheckBox1.Checked = bool.Parse(rdr["IsApplicable"].ToString());
                }
            }
            query = "";
            query = "Select DISTINCT GroupId From SUBGROUPMASTER Where GroupId<>'AREA'";

            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
            // Each Rows.Add puts its one value into the first column. This adds the fixed group
            // names to the database group ids before the list is sorted.
            if (ds.Tables["Category"].Columns.Contains("GroupId"))
            {
                ds.Tables["Category"].Rows.Add("DATE");
                ds.Tables["Category"].Rows.Add("DAY ");
                ds.Tables["Category"].Rows.Add("WEEK");
                ds.Tables["Category"].Rows.Add("MONTH");
                ds.Tables["Category"].Rows.Add("QUARTER");
                ds.Tables["Category"].Rows.Add("HALFYEAR");
                ds.Tables["Category"].Rows.Add("YEAR");
                ds.Tables["Category"].Rows.Add("DISTRIBUTOR");
                ds.Tables["Category"].Rows.Add("SALESMAN");
                ds.Tables["Category"].Rows.Add("PARTY");
                ds.Tables["Category"].Rows.Add("ITEM");
                ds.Tables["Category"].Rows.Add("CHALAN");
                ds.Tables["Category"].Rows.Add("VOUCHER");
                ds.Tables["Category"].Rows.Add("DISTAREA");
                ds.Tables["Category"].Rows.Add("CUSTAREA");
                ds.Tables["Category"].Rows.Add("AREALEVEL");
            }
            DataView dv = new DataView();
            dv = ds.Tables["Category"].DefaultView;
            dv.Sort = "GroupId";
            cmbControl.DataSource = dv;
            cmbControl.DataTextField = "GroupId";
            // With no value field, each item's value equals its text, so SelectedValue can be
            // matched against a stored ControlId.
            cmbControl.DataValueField = "";
            cmbControl.DataBind();
            // Inserted after binding, so the placeholder stays first even though the view is
            // sorted.
            cmbControl.Items.Insert(0, "Select A Group");
            // A marker in session state that records how far the request got.
            Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";

            query = "Select DISTINCT GroupId From SUBGROUPMASTER as myGroup where GroupId<>'AREA'";

            daCriteria = new OdbcDataAdapter(query, con);
            dsCriteria = new DataSet();
            daCriteria.Fill(dsCriteria, "myGroup");
            dtCr = dsCriteria.Tables["myGroup"];
            Session["dtCra"] = dtCr;
            // DataSet table lookup falls back to a case-insensitive match, so "MyGroup" finds the
            // "myGroup" table. The rows are added to the same table object that is held in
            // session.
            if (dsCriteria.Tables["MyGroup"].Columns.Contains("GroupId"))
            {
                dsCriteria.Tables["MyGroup"].Rows.Add("ITEM");
                dsCriteria.Tables["MyGroup"].Rows.Add("DISTRIBUTOR");
                dsCriteria.Tables["MyGroup"].Rows.Add("SALESMAN");
                dsCriteria.Tables["MyGroup"].Rows.Add("PARTY");
                dsCriteria.Tables["MyGroup"].Rows.Add("DISTAREA");
                dsCriteria.Tables["MyGroup"].Rows.Add("CUSTAREA");
                dsCriteria.Tables["MyGroup"].Rows.Add("AREALEVEL");
            }

        }
        // Closes the connection opened at the top of every request, which also ends the reader
        // used above.
        con.Close();
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        int RowsAffected = 0;
        if (CheckBox1.Checked == true)
        {
            isSelected = true;
        }
        else
        {
            isSelected = false;
        }
        try
        {
            strQuery = "select count(*) from ReportControlMaster where ControlName = ?";
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.Open();
            cmd = new OdbcCommand(strQuery, con);
            cmd.Parameters.AddWithValue("@ControlName", txtControlName.Text);
            RowsAffected = int.Parse(cmd.ExecuteScalar().ToString());


            // Example: a count of 1 shows the prompt and disables Save, so the user must click
            // Update. A count of 0 goes on to insert.
            if (RowsAffected == 1)
            {
                lblMessage.Text = "Item Already Exist, Do You Want to Update";
                btnSave.Enabled = false;
            }
            else
            {


                // The values are positional. ODBC binds each `?` in the order parameters are
                // added, not by their names. The fourth column is always stored as 'false'.
                insertSql = "insert into ReportControlMaster values(?,?,?,'false')";
                con.Close();
                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                cmd = new OdbcCommand(insertSql, con);
                cmd.Parameters.AddWithValue("@ControlName", txtControlName.Text);
                // The group is stored as the item's text. Page_Load runs the client-side
                // MyValidation check before this postback.
                cmd.Parameters.AddWithValue("@ControlId", cmbControl.SelectedItem.Text);
                // Stored as "True" or "False", the form that Page_Load later reads with
                // bool.Parse.
                cmd.Parameters.AddWithValue("@IsApplicable", isSelected.ToString());
                cmd.ExecuteNonQuery();
                Session["ErrorPosition"] = "After cmd.ExecuteNonQuery()";


            }
        }
        catch (OdbcException err)
        {

            // Only ODBC errors are logged and shown here. The finally block closes the connection
            // in every case.
            exp.WriteToLog("ItemSequenceDetails.aspx.cs:In btnSave_Click() Function", err.ToString());
            lblMessage.Text = "Save failed, please try again";
        }
        finally
        {
            con.Close();
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the browser window with a script written into the response.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        insertSql = "";
        // Parameters must be added in the order ControlId, IsApplicable, ControlName to match the
        // `?` placeholders.
        insertSql = "Update ReportControlMaster set ControlId = ?, IsApplicable = ? where ControlName = ?";
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // There is no catch, so a database error leaves this method once the connection is closed,
        // and Save stays disabled.
        try
        {
            con.Open();
            cmd = new OdbcCommand(insertSql, con);
            cmd.Parameters.AddWithValue("@ControlId", cmbControl.SelectedItem.Text);
            cmd.Parameters.AddWithValue("@IsApplicable", CheckBox1.Checked.ToString());
            cmd.Parameters.AddWithValue("@ControlName", txtControlName.Text);
            cmd.ExecuteNonQuery();
        }
        finally
        {
            con.Close();
        }
        Session["ErrorPosition"] = "After cmd.ExecuteNonQuery()";
        // Undoes the disable set by Save when the name already existed.
        btnSave.Enabled = true;
    }
    protected void cmbControl_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Picking a new group lifts the block set when Save found a duplicate name.
        btnSave.Enabled = true;
    }
}
