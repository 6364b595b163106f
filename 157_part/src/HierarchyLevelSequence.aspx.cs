/*
 * Lets a user maintain the ordered list of hierarchy levels for either areas or products. The
 * rbArea and rbProduct handlers decide which table, AreaLevelSequence or ProductLevelSequence,
 * fills lbAreaSequence through FillDropDown. The up and down buttons reorder the list box and
 * enable btAdd, whose handler writes the displayed order back as SeqNo 1, 2, 3 and so on.
 * btnLevelAdd inserts a new level with the next id and sequence number when its name is not
 * already present, then reloads the list. Page_Load disables btAdd on every request, so the button
 * is enabled only in the response that follows a move.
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
using System.Data.Sql;
using System.Data.Odbc;
using System.Data.Common;

public partial class HierarchyLevelSequence : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass objGen = new GenClass();
    Report Move = new Report();

    string buttonClick = "";
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";

    int maxCount, firstAdd;

    string strConn, strsql, DispOrder, areaId, oldArea;
    string strLoginId;
    string strAreaId;
    string strAreaName;
    AreaTree areaObj = new AreaTree();

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        strLoginId = (String)(Session["LoginId"]);
        strAreaId = (String)(Session["UserAreaID"]);
        btAdd.Enabled = false;
        try
        {
            if (!Page.IsPostBack)
            {
                // Each item shows the level name with its sequence number, for example
                // 'Region(2)', and carries LevelId as its value. Sorting by SeqNo makes the list
                // position match the stored order.
                lbAreaSequence.DataSource = FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select LevelName + '(' + +CAST(SeqNo AS varchar)+ + ')' as Name, LevelId as Id, SeqNo DisplayOrder from AreaLevelSequence order by SeqNo ");
                lbAreaSequence.DataTextField = "Name";
                lbAreaSequence.DataValueField = "id";
                lbAreaSequence.DataBind();
                // Setting SelectedIndex to 0 throws on an empty list. The exception is caught and
                // logged as a general Exception here, as in the radio
                // handlers.
                lbAreaSequence.SelectedIndex = 0;
            }
            valuesBeforeOperation = "Before Changes in HierarchyLevelSequence Record with Area" + oldArea;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HierarchyLevelSequence.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }

    //Method used to fill the controls based on parameters passed
    public DataSet FillDropDown(string connectionString, string TableName)
    {
        // The second argument is the full query text, and it is also used as the name of the
        // filled table. An OdbcException is logged and an empty DataSet is returned, so callers
        // bind an empty list; other exceptions reach the caller.
        DataSet ds = new DataSet();
        OdbcConnection OdbcConnection = new OdbcConnection(connectionString);
        try
        {
            OdbcConnection.Open();
            OdbcDataAdapter da = new OdbcDataAdapter(TableName, OdbcConnection);
            // A timeout of zero removes the time limit for this query.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);
            Session["ErrorPosition"] = "After da.Fill()";
            OdbcConnection.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("HierarchyLevelSequence.aspx.cs:In FillDropDown() Function", ex.ToString());
        }
        finally
        {
            // Covers the failure path, where the close inside the try was skipped.
            if (OdbcConnection.State == ConnectionState.Open)
            {
                OdbcConnection.Close();
            }
        }
        return (ds);
    }

    protected void rbArea_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // Uses the same query as Page_Load. It is also called with null sender and args after
            // an insert or a save, to reload the list.
            lbAreaSequence.DataSource = FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select LevelName + '(' + +CAST(SeqNo AS varchar)+ + ')' as Name, LevelId as Id, SeqNo DisplayOrder from AreaLevelSequence order by SeqNo ");
            lbAreaSequence.DataTextField = "Name";
            lbAreaSequence.DataValueField = "id";
            lbAreaSequence.DataBind();
            lbAreaSequence.SelectedIndex = 0;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HierarchyLevelSequence.aspx.cs:In rbArea_CheckedChanged() Function", ex.ToString());
        }
    }

    protected void rbProduct_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // Same shape of query against ProductLevelSequence, so the shared list box gets the
            // same Name and Id columns for both hierarchies.
            lbAreaSequence.DataSource = FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select LevelName + '(' + +CAST(SeqNo AS varchar)+ + ')' as Name, LevelId as Id, SeqNo DisplayOrder from ProductLevelSequence order by SeqNo ");
            lbAreaSequence.DataTextField = "Name";
            lbAreaSequence.DataValueField = "id";
            lbAreaSequence.DataBind();
            lbAreaSequence.SelectedIndex = 0;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HierarchyLevelSequence.aspx.cs:In rbProduct_CheckedChanged() Function", ex.ToString());
        }
    }

    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        // Passes true for up; the down handler passes false. This handler itself writes no SeqNo
        // values, and btAdd_Click is what saves the list order.
        Move.reorderList(lbAreaSequence, true);

        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
    }

    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbAreaSequence, false);

        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
    }

    protected void btnLevelAdd_Click(object sender, EventArgs e)
    {
        try
        {
            strsql = "";
            lblErrorMsg.Text = "";

            // An empty name does nothing except clear the text box below.
            if (txtAreaLevel.Text.Length > 0)
            {
                if (rbArea.Checked == true)
                {
                    // The next LevelId and SeqNo are fetched before the duplicate check, and they
                    // go unused when the name already exists.
                    int AreaLevel = objGen.GetNextID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "AreaLevelSequence", "LevelId");
                    int SeqNo = objGen.GetNextID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "AreaLevelSequence", "SeqNo");

                    // Single quotes are doubled, so a name such as Zone's stays one SQL literal.
                    // The match is made on the trimmed name.
                    strsql = "select COUNT(LevelId) from dbo.AreaLevelSequence where LevelName = '" + txtAreaLevel.Text.Trim().Replace("'", "''") + "'";
                    string countarea = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strsql);

                    // The text from ReturnScaler is parsed as an integer; a non-numeric result
                    // throws and is logged by the outer catch.
                    if (int.Parse(countarea) > 0)
                    {
                        lblErrorMsg.Text = "Area is available.";
                        lblErrorMsg.ForeColor = System.Drawing.Color.Red;
                    }
                    else
                    {
                        strsql = "";
                        // Area level ids are stored zero-padded to ten digits, so 7 becomes
                        // '0000000007'. Product ids below are stored unpadded.
                        string paddedLevel = AreaLevel.ToString().PadLeft(10, '0');
                        // No column list is given, so the three values fill the table's columns in
                        // order. They are bound as id, name and sequence number.
                        strsql = "Insert into AreaLevelSequence values(?,?,?)";
                        ExecuteWithParameters(strsql, paddedLevel, txtAreaLevel.Text.Trim(), SeqNo.ToString());
                    }
                    // Reloads the list whether the insert ran or was refused.
                    rbArea_CheckedChanged(null, null);
                }
                else if (rbProduct.Checked == true)
                {
                    int ProductLevel = objGen.GetNextID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "ProductLevelSequence", "LevelId");
                    int SeqNo = objGen.GetNextID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "ProductLevelSequence", "SeqNo");

                    strsql = "select COUNT(LevelId) from dbo.ProductLevelSequence where LevelName = '" + txtAreaLevel.Text.Trim().Replace("'", "''") + "'";
                    string countprod = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strsql);

                    if (int.Parse(countprod) > 0)
                    {
                        lblErrorMsg.Text = "Product is available.";
                        lblErrorMsg.ForeColor = System.Drawing.Color.Red;
                    }
                    else
                    {
                        strsql = "";
                        strsql = "Insert into ProductLevelSequence values(?,?,?)";
                        ExecuteWithParameters(strsql, ProductLevel.ToString(), txtAreaLevel.Text.Trim(), SeqNo.ToString());
                    }
                    rbProduct_CheckedChanged(null, null);
                }
            }
            txtAreaLevel.Text = "";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HierarchyLevelSequence.aspx.cs:In btnLevelAdd_Click() ", ex.ToString());
        }
    }

    /// <summary>
    /// Runs a statement as given, with no parameters. Failures are logged and not rethrown.
    /// </summary>
    private void CallConnection(string query)
    {
        try
        {
            OdbcConnection conn = new OdbcConnection();
            conn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            conn.Open();

            OdbcCommand cmd = new OdbcCommand(query, conn);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
            conn.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HierarchyLevelSequence.aspx.cs:In CallConnection() function. ", ex.ToString());
        }
    }

    /// <summary>
    /// ODBC parameters are positional: each '?' is bound to the next value in the order passed, and
    /// the '?' name given here plays no part. Errors are logged and swallowed, so callers carry on
    /// as though the statement succeeded.
    /// </summary>
    private void ExecuteWithParameters(string query, params string[] values)
    {
        try
        {
            using (OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                conn.Open();
                using (OdbcCommand cmd = new OdbcCommand(query, conn))
                {
                    foreach (string value in values)
                    {
                        cmd.Parameters.AddWithValue("?", value);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HierarchyLevelSequence.aspx.cs:In CallConnection() function. ", ex.ToString());
        }
    }

    protected void btAdd_Click(object sender, EventArgs e)
    {
        try
        {
            if (rbArea.Checked == true)
            {
                String buttonClickValue = (String)(Session["sessbuttonClick"]);
                int pos = 1;
                // Numbers the items by their current list position, starting from 1; for list
                // order C, A, B this stores C=1, A=2, B=3. Each update opens its own connection,
                // and a failing update is logged inside ExecuteWithParameters while the loop
                // continues.
                for (int i = 0; i < lbAreaSequence.Items.Count; i++)
                {
                    strsql = "Update AreaLevelSequence set SeqNo=? where LevelId =?";
                    ExecuteWithParameters(strsql, pos.ToString(), lbAreaSequence.Items[i].Value);
                    pos++;
                }
                // Rebinding shows the new numbers in the item text.
                rbArea_CheckedChanged(null, null);
            }
            else if (rbProduct.Checked == true)
            {
                int pos = 1;
                for (int i = 0; i < lbAreaSequence.Items.Count; i++)
                {
                    strsql = "Update ProductLevelSequence set SeqNo=? where LevelId =?";
                    ExecuteWithParameters(strsql, pos.ToString(), lbAreaSequence.Items[i].Value);
                    pos++;
                }
                rbProduct_CheckedChanged(null, null);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaSequence.aspx.cs:In btAdd_Click() Function", ex.ToString());
        }
    }
}
