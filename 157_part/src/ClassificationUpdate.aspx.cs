/*
 * Lets a user move every item that carries one chosen classification value onto another
 * classification value, across the item detail, item and competitor item tables. Page_Load fills
 * both classification dropdowns on the first request. Each classification change then reloads its
 * value dropdown. btnUpdate_Click checks both chosen classifications and runs three updates inside
 * one transaction, so they either all commit or all roll back. strQuery is shared by every handler
 * and holds the last SQL built, which the error handler writes to the log.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class ClassificationUpdate : System.Web.UI.Page
{
    /// <summary>
    /// Helper used to run scalar queries and fill dataset tables from a connection string.
    /// </summary>
    private GenClass objGen = new GenClass();
    /// <summary>
    /// Holds the most recently built SQL, so after a failure the log shows which statement was
    /// being run.
    /// </summary>
    private string strQuery = string.Empty;
    private Export exp = new Export();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // The stored setting is placed straight inside the NOT IN (...) list, so it must
            // already be a valid SQL list of quoted ids.
            string excluded = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select name from settings where id='ExcludeClassificationForUpdate'");
            strQuery = "select ControlName,ControlId from reportcontrolmaster where controlid in (select distinct groupid from itemdetails ) and controlid not in (" + excluded + ") order by controlname";
            // Only classifications that some itemdetails row uses as a groupid are offered,
            // ordered by name.
            DataSet criteria = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", strQuery);
            DataTable criteriaTable = criteria.Tables["Criteria"];

            ddlSourceClassification.DataSource = criteriaTable;
            ddlSourceClassification.DataTextField = "ControlName";
            ddlSourceClassification.DataValueField = "ControlId";
            ddlSourceClassification.DataBind();
            // Index 0 holds the placeholder text, so the real classifications start at index 1.
            ddlSourceClassification.Items.Insert(0, "Select Filter");
            ddlSourceClassificationValue.Items.Insert(0, "Select Value");

            // Both dropdowns bind to the same table, so source and target offer the same set of
            // classifications.
            ddlTargetClassification.DataSource = criteriaTable;
            ddlTargetClassification.DataTextField = "ControlName";
            ddlTargetClassification.DataValueField = "ControlId";
            ddlTargetClassification.DataBind();
            ddlTargetClassification.Items.Insert(0, "Select Filter");
            ddlTargetClassificationValue.Items.Insert(0, "Select Value");
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction trans = null;
        OdbcConnection con = new OdbcConnection();
        con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        try
        {
            con.Open();
            // Runs the three updates below as one unit, so a failure in any of them rolls back the
            // earlier ones.
            trans = con.BeginTransaction(IsolationLevel.ReadUncommitted);
            cmd.Connection = con;
            cmd.Transaction = trans;

            // The alias is read through objGen using the connection string rather than through con
            // and trans, and it is written into the ALIAS column of both item tables.
            string alias = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select alias from subgroupmaster where id='" + SqlText(ddlTargetClassificationValue.SelectedValue) + "'");
            string targetColumn = ddlTargetClassification.SelectedValue;
            string sourceColumn = ddlSourceClassification.SelectedValue;
            string targetValue = ddlTargetClassificationValue.SelectedValue;
            string targetText = Convert.ToString(ddlTargetClassificationValue.SelectedItem);
            string sourceValue = ddlSourceClassificationValue.SelectedValue;

            // Both selected values are later joined into the SQL as column-name prefixes, so they
            // are first checked against the known classifications.
            if (!IsClassificationColumn(con, trans, targetColumn) || !IsClassificationColumn(con, trans, sourceColumn))
            {
                throw new ArgumentException("Unknown classification selected.");
            }

            // For example, a source of BRAND filters on column BRANDID. Only itemdetails rows
            // whose GroupId is the target classification get the new subgroupid.
            strQuery = "update itemdetails set subgroupid= ? where GroupId= ? and itemid in (select itemid from pitem where "
                + sourceColumn + "ID = ? )";
            exp.WriteToLog("ClassificationUpdate ", strQuery);
            cmd.CommandText = strQuery;
            // A CommandTimeout of 0 removes the time limit, so a long update is not cut off.
            cmd.CommandTimeout = 0;
            cmd.Parameters.Clear();
            // ODBC binds the ? markers by position, not by name, so the parameters must be added
            // in the same order as the markers appear.
            cmd.Parameters.AddWithValue("@subgroupid", targetValue);
            cmd.Parameters.AddWithValue("@groupid", targetColumn);
            cmd.Parameters.AddWithValue("@sourceid", sourceValue);
            cmd.ExecuteNonQuery();

            // For example, a target of SEGMENT sets SEGMENTID, SEGMENT and SEGMENTALIAS to the
            // chosen value's id, its display text and its alias.
            strQuery = "update pitem set " + targetColumn + "ID= ?," + targetColumn + "= ?," + targetColumn
                + "ALIAS= ? where itemid in (select itemid from pitem where " + sourceColumn + "ID = ? )";
            exp.WriteToLog("ClassificationUpdate ", strQuery);
            cmd.CommandText = strQuery;
            cmd.CommandTimeout = 0;
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@targetid", targetValue);
            cmd.Parameters.AddWithValue("@targetname", targetText);
            // A missing alias is stored as an empty string instead of null.
            cmd.Parameters.AddWithValue("@alias", alias ?? string.Empty);
            cmd.Parameters.AddWithValue("@sourceid", sourceValue);
            cmd.ExecuteNonQuery();

            // Does the same as the pitem update, but for competitor items, and selects them by
            // their own source column.
            strQuery = "update pitemcompetition set " + targetColumn + "ID= ?," + targetColumn + "= ?," + targetColumn
                + "ALIAS= ? where itemid in (select itemid from pitemcompetition where " + sourceColumn + "ID = ? )";
            exp.WriteToLog("ClassificationUpdate ", strQuery);
            cmd.CommandText = strQuery;
            cmd.CommandTimeout = 0;
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@targetid", targetValue);
            cmd.Parameters.AddWithValue("@targetname", targetText);
            cmd.Parameters.AddWithValue("@alias", alias ?? string.Empty);
            cmd.Parameters.AddWithValue("@sourceid", sourceValue);
            cmd.ExecuteNonQuery();

            trans.Commit();
            lblMessage.Text = "Updated Successfully";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ClassificationUpdate ASPX.CS, btnUpdate_Click() ", ex.ToString());
            exp.WriteToLog("ClassificationUpdate ASPX.CS, btnUpdate_Click() ", strQuery);
            // trans is still null if the failure happened while opening the connection or starting
            // the transaction, so there is nothing to roll back.
            if (trans != null)
            {
                trans.Rollback();
            }
            lblErrorMsg.Text = "Error while updating data,please contact admin.";
        }
        finally
        {
            con.Close();
        }
    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
    }

    protected void ddlSourceClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The filter uses the selected item's display text (ControlName), not its ControlId value.
        strQuery = "select Name,Id from subgroupmaster where groupid='" + SqlText(Convert.ToString(ddlSourceClassification.SelectedItem)) + "' order by Name";
        DataSet values = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", strQuery);
        DataTable valuesTable = values.Tables["Criteria"];
        ddlSourceClassificationValue.DataSource = valuesTable;
        ddlSourceClassificationValue.DataTextField = "Name";
        ddlSourceClassificationValue.DataValueField = "Id";
        ddlSourceClassificationValue.DataBind();
        // Index 0 holds the placeholder, so the value dropdown must have a real entry chosen
        // before an update is run.
        ddlSourceClassificationValue.Items.Insert(0, "Select Filter");
    }

    protected void ddlTargetClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        strQuery = "select Name,Id from subgroupmaster where groupid='" + SqlText(Convert.ToString(ddlTargetClassification.SelectedItem)) + "' order by Name";
        DataSet values = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", strQuery);
        DataTable valuesTable = values.Tables["Criteria"];
        ddlTargetClassificationValue.DataSource = valuesTable;
        ddlTargetClassificationValue.DataTextField = "Name";
        ddlTargetClassificationValue.DataValueField = "Id";
        ddlTargetClassificationValue.DataBind();
        ddlTargetClassificationValue.Items.Insert(0, "Select Filter");
    }

    /// <summary>
    /// Applies the same check that Page_Load uses to list classifications, without the excluded
    /// list. A null id becomes an empty string, which gives a count of 0 and returns false.
    /// </summary>
    private static bool IsClassificationColumn(OdbcConnection con, OdbcTransaction trans, string controlId)
    {
        // The command is given trans because it runs on a connection that already has an open
        // transaction.
        using (OdbcCommand check = new OdbcCommand("select count(*) from reportcontrolmaster where controlid = ? and controlid in (select distinct groupid from itemdetails )", con, trans))
        {
            check.Parameters.AddWithValue("@controlid", controlId ?? string.Empty);
            return Convert.ToInt32(check.ExecuteScalar()) > 0;
        }
    }

    private static string SqlText(string value)
    {
        // Doubles each single quote so the text can sit inside a quoted SQL literal; for example
        // O'Neil becomes O''Neil.
        return value == null ? string.Empty : value.Replace("'", "''");
    }
}
