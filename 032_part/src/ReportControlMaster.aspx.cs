/*
 * Maintains ReportControlMaster rows, each holding a control name, the group it belongs to and an
 * applicable flag. On first load it fills the form from the row named in the ControlName query
 * string. It also builds the group list from SUBGROUPMASTER groups other than AREA plus a fixed
 * set of names, sorted. Save inserts a new name; for an existing name it only prompts and disables
 * Save, so Update does the overwrite. Picking another group turns Save back on.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;



public partial class ReportControlMaster : System.Web.UI.Page
{
    #region Global Manipulations
    GenClass genObj = new GenClass();
    OdbcConnection con;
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
    String strQuery = "";
    string query;
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    DataTable dtCr;
    Boolean isSelected;
    Export exp = new Export();
    OdbcCommand cmd, cmd1;
    OdbcDataReader rdr;
    #endregion
    #region BtnClick
    /// <summary>
    /// The connection opened here is closed at the end of the load; the handlers open their own
    /// ones.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // This connection only serves the first-load queries below.
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con.Open();
        btnSave.Attributes.Add("onclick", "return MyValidation()");
        if (!this.Page.IsPostBack)
        {
            // An absent key yields null, which passes this test; the ?? below then looks up an
            // empty name.
            if (Request.QueryString["ControlName"] != "")
            {
                strQuery = "select * from ReportControlMaster where ControlName = ?";
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.AddWithValue("@ControlName", Request.QueryString["ControlName"] ?? "");
                rdr = cmd1.ExecuteReader();
                // If several rows share the name, the last one read fills the form.
                while (rdr.Read())
                {
                    txtControlName.Text = rdr["ControlName"].ToString();
                    // The list is still empty here, so the value is kept and applied when
                    // cmbControl is bound below.
                    cmbControl.SelectedValue = rdr.GetValue(rdr.GetOrdinal("ControlId")).ToString();
                    // Boolean.Parse accepts only true/false text in any case; anything else
                    // throws.
                    CheckBox1.Checked = Boolean.Parse(rdr["IsApplicable"].ToString());
                }
            }
            query = "";
            query = "Select DISTINCT GroupId From SUBGROUPMASTER Where GroupId<>'AREA'";
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
            if (ds.Tables["Category"].Columns.Contains("GroupId"))
            {
                // Each call fills the table's first column, GroupId, with one fixed group name.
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
            // Sorting merges the database groups and the fixed names into one alphabetical list.
            dv.Sort = "GroupId";
            cmbControl.DataSource = dv;
            cmbControl.DataTextField = "GroupId";
            // With no value field, each item's value is its text; the save handlers read
            // SelectedItem.Text anyway.
            cmbControl.DataValueField = "";
            cmbControl.DataBind();
            // The placeholder sits at index 0 ahead of the sorted groups.
            cmbControl.Items.Insert(0, "Select A Group");

            Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";

            query = "Select DISTINCT GroupId From SUBGROUPMASTER as myGroup where GroupId<>'AREA'";
            daCriteria = new OdbcDataAdapter(query, con);

            dsCriteria = new DataSet();

            daCriteria.Fill(dsCriteria, "myGroup");

            dtCr = dsCriteria.Tables["myGroup"];

            // The rows added below go into this same DataTable object.
            Session["dtCra"] = dtCr;

            // DataTableCollection finds "myGroup" under this name because its lookup ignores case
            // when the name is unambiguous.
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
        con.Close();
    }
    #endregion
    #region BtnClick
    protected void btnSave_Click(object sender, EventArgs e)
    {
        int count = 0;
        if (CheckBox1.Checked)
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
            count = int.Parse(cmd.ExecuteScalar().ToString());
            // A count of exactly one means the name already exists, so nothing is inserted.
            if (count == 1)
            {
                lblMessage.Text = "Item Already Exist, Do You Want to Update";
                // Save stays off until a new group is chosen or Update runs, leaving Update as the
                // way to change the row.
                btnSave.Enabled = false;
            }
            else
            {
                // The fourth column is always written as 'false'.
                insertSql = "insert into ReportControlMaster values(?,?,?,'false')";
                // The count connection is closed and a new one opened for the insert.
                con.Close();
                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                cmd = new OdbcCommand(insertSql, con);
                cmd.Parameters.AddWithValue("@ControlName", txtControlName.Text);
                // The group is stored by its display text.
                cmd.Parameters.AddWithValue("@ControlId", cmbControl.SelectedItem.Text);
                cmd.Parameters.AddWithValue("@IsApplicable", isSelected.ToString());
                cmd.ExecuteNonQuery();

                Session["ErrorPosition"] = "After cmd.ExecuteNonQuery()";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemSequenceDetails.aspx.cs:In btnSave_Click() Function", ex.ToString());
            lblMessage.Text = "Save failed, please try again";
        }
        finally
        {
            con.Close();
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Writes a script that closes the browser window hosting the page.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        insertSql = "";
        // Moves the control of this name to the selected group and sets its applicable flag.
        insertSql = "Update ReportControlMaster set ControlId = ?, IsApplicable = ? where ControlName = ?";
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // There is no catch, so a failed update propagates after the connection is closed.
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
        // Re-enables Save after the update.
        btnSave.Enabled = true;
    }
    #endregion

    protected void cmbControl_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A new group choice re-enables Save after it was disabled for an existing name.
        btnSave.Enabled = true;
    }
}
