/*
 * Signs off distributors: a fetch lists the distributors under the chosen area, or under the areas
 * mapped to the logged-in user, with their stored sign-off date and time. An update collects the
 * ids of the checked grid rows and stamps each one with a single database-server timestamp, in two
 * tables. It writes an audit entry per distributor and then reloads the grid. The select-all box
 * ticks or clears every row checkbox, and a reset empties the grid and the area fields. The update
 * button and the select-all box are enabled only after a fetch has bound the grid.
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
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;



public partial class DistributorSignOff : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    string strQuery = string.Empty;
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    string valuesBeforeOperation = "";
    /// <summary>
    /// Holds the audit text for the distributor currently being updated; it is rebuilt on each pass
    /// of the update loop.
    /// </summary>
    string valuesAfterOperation = "";
    /// <summary>
    /// Filled from the session in LoadDistributor; the query only uses it when no area name has
    /// been chosen.
    /// </summary>
    string strLoginId = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Set on every request, including postbacks, so the area name box stays read-only in the
        // browser.
        txtAreaName.Attributes.Add("readonly", "readonly");
        if (!Page.IsPostBack)
        {
            // Set only on the first load; view state carries the link text across postbacks.
            MyLnkButton.Text = objGen.getLabelName("AREA");
        }
    }

    protected void btnFetchDist_Click(object sender, EventArgs e)
    {
        LoadDistributor();
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        iterateGrid();
    }

    /// <summary>
    /// Builds the distributor query for the chosen area scope, binds the result to the grid and
    /// unlocks the update and select-all controls.
    /// </summary>
    private void LoadDistributor()
    {
        string strAreaId = "";

        // Rows are rebound unchecked, so the select-all box is cleared to match them.
        chkAllDistributor.Checked = false;
        DataSet DSDistributor = new DataSet();
        strLoginId = (string)Session["LoginId"];
        // An empty area name means no area was chosen; the session area is then picked, although
        // the query branch below filters by the user's mapped areas instead.
        if (txtAreaName.Text.Trim() == "")
        {
            strAreaId = (string)Session["UserAreaID"];
        }
        else
        {
            strAreaId = txtAreaID.Text;
        }
        // Sign-off date and time are kept as separate text columns and joined with a space for
        // display in the grid.
        strQuery = "select distributorid as id,distributor as name,SignOffDate + ' ' + SignOffTime as SignOffDatetime from pdistributor,(";
        if (txtAreaName.Text.Trim() == "")
        {
            // Derived table of every area whose AreaParentId text contains any area id mapped to
            // the logged-in user; LIKE '%'+id+'%' is a substring match, and quotes in the login id
            // are doubled so the literal stays closed.
            strQuery = strQuery + "select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') as a where AreaParentId like '%' + a.UserAreaId + '%'";
        }
        else
        {
            // Same substring match, but against the single area id taken from txtAreaID.
            strQuery = strQuery + "select areaid from AreaParentList where AreaParentId like '%" + (strAreaId ?? "").Replace("'", "''") + "%'";
        }
        // Inner join keeps only distributors whose AREAID appears in the derived area list, sorted
        // by name.
        strQuery += ") as Area where pdistributor.AREAID = Area.Areaid order by distributor";

        DSDistributor = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        grdDistributor.DataSource = DSDistributor;
        grdDistributor.DataBind();

        btnUpdate.Enabled = true;
        chkAllDistributor.Visible = true;
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        grdDistributor.DataSource = null;
        grdDistributor.DataBind();

        txtAreaID.Text = "";
        txtAreaName.Text = "";

        btnUpdate.Enabled = false;
        chkAllDistributor.Visible = false;
    }
    //-------------------------------------------------------------------------------

    private void iterateGrid()
    {

        // Breadcrumbs kept in the session to tell where a failure happened;
        // UpdateDistributorMaster overwrites ErrorPosition as it goes.
        Session["ErrorLocation"] = "DistributorSignOff ASPX.CS, IterateGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        // Keyed by row id. Dictionary.Add throws ArgumentException on a repeated id, and only
        // OdbcException is caught below.
        Dictionary<string, string> DicDistributor = new Dictionary<string, string>();
        try
        {
            foreach (DataGridItem myDataGridItem in grdDistributor.Items)
            {
                CheckBox chkbox = (CheckBox)myDataGridItem.FindControl("chkbox");
                Label lblid = (Label)myDataGridItem.FindControl("lblID");

                if (chkbox.Checked)
                {
                    // Only the key is read downstream; the checkbox text stored as the value is
                    // not used by the update.
                    DicDistributor.Add(lblid.Text.Trim(), chkbox.Text.Trim());
                }
            }
            // Runs even when no row is checked; the update loop then does nothing, but the
            // timestamp is still read and the grid reloaded.
            UpdateDistributorMaster(DicDistributor);
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("DistributorSignOff ASPX.CS, IterateGrid Function", Ex.ToString());
        }
    }

    /// <summary>
    /// Reads one server timestamp, writes it to distributormaster and PDistributor for each
    /// selected id over a single ODBC connection, audits each distributor, then reloads the grid.
    /// </summary>
    private void UpdateDistributorMaster(Dictionary<string, string> DicDistributor)
    {
        string strQuery;

        OdbcConnection connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());

        try
        {
            // One query yields the full server timestamp, a date part and a time part. Style 106
            // gives "dd mon yyyy", which the nested REPLACEs turn into dd-mon-yyyy, and style 108
            // gives hh:mi:ss. Every selected distributor gets the same moment.
            strQuery = "select getdate(),REPLACE(REPLACE(CONVERT(VARCHAR,getdate(),106), ' ','-'), ',','') as DatePart,CONVERT(VARCHAR(10),Getdate(),108) as TimePart";
            DataSet DS = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            string strDate = DS.Tables[0].Rows[0][0].ToString();

            DateTime result = Convert.ToDateTime(strDate);


            // A single connection is opened and reused for every command in the loop.
            connection.Open();


            foreach (KeyValuePair<string, string> item in DicDistributor)
            {
                //--------Update DistributorMaster
                Session["ErrorPosition"] = "Before Update Into distributormaster,SignOffDatetime column";
                // A failure for one distributor is logged and the loop moves on to the next. No
                // transaction spans the two updates, so the first can stay applied when the second
                // fails.
                try
                {
                    // ODBC uses positional ? placeholders, so parameters bind by the order they
                    // are added and their names are ignored.
                    strQuery = "update distributormaster set SignOffDatetime = ? where id=?";
                    valuesAfterOperation = "After Updated SignOffDatetime in distributormaster With ID=" + item.Key.ToString() + " and SignOffDatetime = " + DS.Tables[0].Rows[0][0].ToString() + "";

                    OdbcCommand myCommand = new OdbcCommand(strQuery, connection);
                    // The server value is parsed with the current culture and rewritten as
                    // yyyy-MM-dd HH:mm:ss in 24-hour form.
                    myCommand.Parameters.AddWithValue("@SignOffDatetime", Convert.ToDateTime(DS.Tables[0].Rows[0][0].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    myCommand.Parameters.AddWithValue("@id", item.Key.ToString());
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                    //--------Update PDistributor
                    Session["ErrorPosition"] = "Before Update Into PDistributor,SignOffDate and SignOffTime";
                    // Columns 1 and 2 of the timestamp row supply the dd-mon-yyyy date and the
                    // hh:mi:ss time, in the same order as the placeholders.
                    strQuery = "update PDistributor set SignOffDate = ?,SignOffTime = ? where id=?";
                    myCommand = new OdbcCommand(strQuery, connection);
                    myCommand.Parameters.AddWithValue("@SignOffDate", DS.Tables[0].Rows[0][1].ToString());
                    myCommand.Parameters.AddWithValue("@SignOffTime", DS.Tables[0].Rows[0][2].ToString());
                    myCommand.Parameters.AddWithValue("@id", item.Key.ToString());
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                    // The audit entry is stamped with the web server's local clock in 12-hour form
                    // without AM/PM, not with the database timestamp written above.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], this.Session.SessionID,
                                (string)this.Session["UserId"], valuesAfterOperation, (System.DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));

                }
                catch (OdbcException Ex)
                {
                    exp.WriteToLog("DistributorSignOff ASPX.CS, IterateGrid Function", Ex.ToString());
                }
            }

            // Closed before the reload; the finally block covers the paths where an exception
            // skips this.
            if (connection.State == ConnectionState.Open)
            {
                connection.Close();
            }
            // Rebinding shows the new sign-off times and clears the row checkboxes.
            LoadDistributor();
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("DistributorSignOff ASPX.CS, IterateGrid Function", Ex.ToString());
        }
        finally
        {
            if (connection.State == ConnectionState.Open)
            {
                connection.Close();
            }
        }
    }

    /// <summary>
    /// The two branches together set every row checkbox to the state of the select-all box, for the
    /// rows currently bound in the grid.
    /// </summary>
    protected void chkAllDistributor_CheckedChanged(object sender, EventArgs e)
    {
        if (chkAllDistributor.Checked)
        {
            foreach (DataGridItem myDataGridItem in grdDistributor.Items)
            {
                CheckBox Chkbox = (CheckBox)myDataGridItem.FindControl("chkbox");
                Chkbox.Checked = true;
            }
        }
        if (!chkAllDistributor.Checked)
        {
            foreach (DataGridItem myDataGridItem in grdDistributor.Items)
            {
                CheckBox Chkbox = (CheckBox)myDataGridItem.FindControl("chkbox");
                Chkbox.Checked = false;
            }
        }
    }
}
