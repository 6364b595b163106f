/*
 * Maintains rows of ReportControlMaster, each mapping a control name to a group id and an
 * applicable flag. On first load, a ControlName from the query string fills the text box, the
 * group combo and the check box from its row. The combo lists the distinct non-AREA group ids from
 * SUBGROUPMASTER plus a fixed set of extra categories, sorted by name. Save inserts a row only
 * when the name is not already counted once. If it is, Save is disabled and the user is asked to
 * update instead. Update and a new group choice both re-enable Save.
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

public partial class ReportControlMasterPage : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    OdbcConnection con;
    String query;
    DataSet ds = new DataSet();
    DataTable dataTable = new DataTable();
    DataTable newDataTable = new DataTable();
    DataTable dtItem = new DataTable();
    DataTable dtCustArea = new DataTable();
    DataTable dtDistArea = new DataTable();
    DataTable dtAreaLevel = new DataTable();
    DataTable dtUsermst = new DataTable();
    DataTable dt = new DataTable();
    String insertSql = "";
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    DataTable dtCr;
    String strQuery = "";
    Boolean isSelected;
    OdbcCommand cmd;
    OdbcCommand cmd1;
    OdbcDataReader rdr;
    Export exp = new Export();
    /// <summary>
    /// The connection opened here is used by the reader and the group adapter on first load, and
    /// closed at the end of the load; the handlers open their own.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        con.Open();
        btnSave.Attributes.Add("onclick","return MyValidation()");
        if (!Page.IsPostBack)
        {
            // A missing ControlName key gives null, which differs from "" and so still enters this
            // branch; the ?? below then binds an empty name.
            if (Request.QueryString["ControlName"] != "")
            {
                strQuery = "select * from ReportControlMaster where ControlName = ?";
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.AddWithValue("?", Request.QueryString["ControlName"] ?? "");
                rdr = cmd1.ExecuteReader();

                // If several rows share the name, the last one read sets the controls; the reader
                // stays open until con closes at the end of the load.
                while (rdr.Read())
                {
                    txtControlName.Text = rdr["ControlName"].ToString();
                    // The combo is bound later in this method; the list control keeps this value
                    // and applies it when DataBind runs, so it must be among the bound items.
                    cmbControl.SelectedValue = rdr.GetValue(rdr.GetOrdinal("ControlId")).ToString();
                    // IsApplicable must read as "True" or "False", in any letter case, for
                    // Boolean.Parse to succeed.
                    CheckBox1.Checked = Boolean.Parse(rdr["IsApplicable"].ToString());
                }
            }

            query = "";
            query = "Select DISTINCT GroupId From SUBGROUPMASTER Where GroupId<>'AREA'";
            ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
            // The extra categories are appended as single-column rows only when the query returned
            // a GroupId column; the DataView sort then places them alphabetically among the
            // database groups.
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
            DataView dataView = new DataView();
            dataView = ds.Tables["Category"].DefaultView;
            dataView.Sort = "GroupId";
            cmbControl.DataSource = dataView;
            cmbControl.DataTextField = "GroupId";
            // With no value field, each item's value equals its text, which is why save and update
            // read SelectedItem.Text.
            cmbControl.DataValueField = "";
            cmbControl.DataBind();
            // Inserted after binding so the prompt stays first whatever the sort order.
            cmbControl.Items.Insert(0, "Select A Group");
            Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";
            query = "Select DISTINCT GroupId From SUBGROUPMASTER as myGroup where GroupId<>'AREA'";
            // Fills a second copy of the group list on the page's open connection and stores the
            // table in session under dtCra before the extra names are appended below.
            daCriteria = new OdbcDataAdapter(query, con);
            dsCriteria = new DataSet();
            daCriteria.Fill(dsCriteria, "myGroup");
            dtCr = dsCriteria.Tables["myGroup"];
            Session["dtCra"] = dtCr;
            
            // The table was filled as "myGroup"; DataTableCollection falls back to a
            // case-insensitive name match, so "MyGroup" resolves to that same table.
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

    protected void btnSave_Click(object sender, EventArgs e)
    {
        int a = 0;
     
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
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            con.Open();
            cmd = new OdbcCommand(strQuery, con);
            cmd.Parameters.AddWithValue("?", txtControlName.Text);
            // ExecuteScalar returns the count as an object, which is converted through its string
            // form.
            a = int.Parse(cmd.ExecuteScalar().ToString());
            
            // A count of exactly one marks an existing name: Save stays disabled until Update runs
            // or another group is picked.
            if (a == 1)
            {
                lblMessage.Text = "Item Already Exist, Do You Want to Update";
                btnSave.Enabled = false;
            }
            else
            {
                // The three parameters fill the first three columns in table order (name, group
                // text, applicable flag as "True" or "False"), and the fourth column gets a
                // literal 'false'.
                insertSql = "insert into ReportControlMaster values(?,?,?,'false')";
                // The counting connection is closed and a fresh one opened for the insert; the
                // finally block closes whichever connection con holds last.
                con.Close();
                con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                cmd = new OdbcCommand(insertSql, con);
                cmd.Parameters.AddWithValue("?", txtControlName.Text);
                cmd.Parameters.AddWithValue("?", cmbControl.SelectedItem.Text);
                cmd.Parameters.AddWithValue("?", isSelected.ToString());
                cmd.ExecuteNonQuery();
                Session["ErrorPosition"] = "After cmd.ExecuteNonQuery()";
            }
        }
        catch (OdbcException odbcException)
        {
            // Only OdbcException is caught here; any other exception still runs the finally block
            // and then propagates.
            exp.WriteToLog("ItemSequenceDetails.aspx.cs:In btnSave_Click() Function", odbcException.ToString());
            lblMessage.Text = "Save failed, please try again";
        }
        finally
        {
            con.Close();
        }

    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Emits a script that closes the browser window instead of navigating.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Moves the control of this name to the selected group text and sets its applicable flag,
    /// then re-enables Save.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        insertSql = "";
        insertSql = "Update ReportControlMaster set ControlId = ?, IsApplicable = ? where ControlName = ?";
        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            con.Open();
            cmd = new OdbcCommand(insertSql, con);
            cmd.Parameters.AddWithValue("?", cmbControl.SelectedItem.Text);
            // Checked.ToString() stores "True" or "False", the same form Save writes.
            cmd.Parameters.AddWithValue("?", CheckBox1.Checked.ToString());
            cmd.Parameters.AddWithValue("?", txtControlName.Text);
            cmd.ExecuteNonQuery();
        }
        finally
        {
            con.Close();
        }
        Session["ErrorPosition"] = "After cmd.ExecuteNonQuery()";
        btnSave.Enabled = true;
    }
    protected void cmbControl_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A new group choice lets Save be tried again after the duplicate-name warning disabled
        // it.
        btnSave.Enabled = true;
    }
}
