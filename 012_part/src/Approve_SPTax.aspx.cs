/*
 * Lets a user pick a task available to their client and user type, fill in its variables, and
 * queue it for execution. On first load it reads the client alias from the SETTINGS table and the
 * user's type from usermaster, then fills the task dropdown from PrGetTaskListForExecution.
 * Fetching variables loads PrGetTaskVariablesDetails into the grid and turns pipe-separated option
 * lists into per-row dropdowns. Saving runs the task list query again, keeps the rows of the
 * selected task, inserts one transaction row for each, and calls PrExecuteTaskForClient. The
 * client label and the user type in ViewState carry first-load values into later postbacks.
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

public partial class HelpDesk : System.Web.UI.Page
{
    
    /// <summary>
    /// con uses the techConnectionString setting and runs the task list query; con1 uses the
    /// ConnectionString setting for the usermaster lookup.
    /// </summary>
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["techConnectionString"]);
    OdbcConnection con1 = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    DataSet ds = new DataSet();
    Export exp = new Export();
    string strCmd;
    string userId;
    string username;
    /// <summary>
    /// Field values are rebuilt on every request, so type is only set during the first load; later
    /// postbacks read the user type from ViewState instead.
    /// </summary>
    string type = string.Empty;
    OdbcDataAdapter da = new OdbcDataAdapter();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, so ExecuteData sees the current session user;
        // the cast yields null when the session key is missing.
        userId = (string)Session["UserId"];
        username = (string)Session["UserName"];
        // On postback this block is skipped; the client label and the task dropdown keep their
        // contents through view state.
        if (!Page.IsPostBack)
        {
            btnGenerate.Visible = false;
            btnExportToExcel.Visible = false;
            try
            {
                con.Open();
              
                lblClient.Text = Getclient();
                
                OdbcCommand cmdSP = new OdbcCommand();
                con1.Open();
                cmdSP.CommandText = "select Type from usermaster where id =?";
                cmdSP.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cmdSP.Connection = con1;
                // ExecuteScalar returns the first column of the first row, or null when usermaster
                // has no row for this login id.
                object result = cmdSP.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    type = result.ToString();
                    // Stored in ViewState because the type field does not survive to the postback
                    // where SaveData needs it.
                    ViewState["UserType"] = type;
                }
                con1.Close();

                cmdSP = new OdbcCommand();
                
                strCmd = "EXEC PrGetTaskListForExecution @ClientAlias=?,@UserType =?";
                
                cmdSP.CommandText = strCmd;
                cmdSP.Parameters.Add(new OdbcParameter("@ClientAlias", OdbcType.VarChar)).Value = lblClient.Text;
               

                // When the lookup found no type, an empty string is passed to the procedure.
                cmdSP.Parameters.Add(new OdbcParameter("@UserType", OdbcType.VarChar)).Value = type;
                
                cmdSP.Connection = con;
                da = new OdbcDataAdapter(cmdSP);
                // A timeout of 0 makes the command wait with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                // Session["ErrorPosition"] records the last step reached before the fill.
                Session["ErrorPosition"] = "After EXEC PrGetTaskListForExecution";
                da.Fill(ds);

                
                ddlActivityName.DataSource = ds;
                ddlActivityName.DataValueField = "TaskMasterId";
                ddlActivityName.DataTextField = "Task Name";
                ddlActivityName.DataBind();
                // Inserted after DataBind so binding does not replace it; the placeholder item's
                // value is its own text.
                ddlActivityName.Items.Insert(0, "Select Task Name");
            }
            catch (OdbcException Err)
            {
                // Only ODBC errors are caught here; the finally block still closes con.
                exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", Err.ToString());
            }
            finally
            {
                con.Close();
            }
        }

    }

    /// <summary>
    /// Returns the Name value of the SETTINGS row whose id is 'companyalias', or an empty string
    /// when the query raises an ODBC error; the result becomes lblClient.Text, which every later
    /// query sends as the client alias.
    /// </summary>
    public string Getclient()
    {
        OdbcConnection conTech = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        conTech.Open();
        String CompanyAlias = String.Empty;

        try
        {
            String strCompanyLogo = "select Name from SETTINGS where id = 'companyalias'";
            OdbcCommand cmdCompanyLogo = new OdbcCommand(strCompanyLogo, conTech);
            cmdCompanyLogo.CommandTimeout = 0;
            CompanyAlias = cmdCompanyLogo.ExecuteScalar().ToString();
            
        }
        catch (OdbcException Err)
        {
            exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", Err.ToString());
        }
        finally
        {
            conTech.Close();
        }

        return CompanyAlias;
    }

    /// <summary>
    /// Runs the task list query again for the client and the stored user type, keeps only rows
    /// whose TaskMasterId equals the selected task, and inserts one TaskEngineTransactionsForClient
    /// row per kept row. Any exception is logged and stops the loop.
    /// </summary>
    public void SaveData()
     {
         OdbcConnection li_conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["techConnectionString"]);
        String strQuery = "";



        DataTable dtTaskDetails = new DataTable();
        DataTable dtTaskFilter = new DataTable();
        
        OdbcDataAdapter sqlDA = new OdbcDataAdapter();

        try
        {
            li_conn.Open();
            
            OdbcCommand cmdMailSchedule = new OdbcCommand();
            cmdMailSchedule = new OdbcCommand();
            
            strQuery = "EXEC PrGetTaskListForExecution @ClientAlias=?,@UserType =?";
            
            cmdMailSchedule.CommandText = strQuery;

            cmdMailSchedule.Parameters.Add(new OdbcParameter("@ClientAlias", OdbcType.VarChar)).Value = lblClient.Text;
            
            cmdMailSchedule.Parameters.Add(new OdbcParameter("@UserType", OdbcType.VarChar)).Value = Convert.ToString(ViewState["UserType"]);
            
            cmdMailSchedule.Connection = li_conn;
            sqlDA = new OdbcDataAdapter(cmdMailSchedule);
            sqlDA.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC PrGetTaskListForExecution";
            // If the placeholder item is selected, Convert.ToInt32 throws a FormatException; if no
            // row matches, CopyToDataTable throws an InvalidOperationException. Both are caught
            // and logged below.
            sqlDA.Fill(dtTaskDetails);

            //select only respective task from original datatable
            dtTaskFilter = (from myRow in dtTaskDetails.AsEnumerable()
                    where myRow.Field<int>("TaskMasterId") == Convert.ToInt32(ddlActivityName.SelectedValue)
                    select myRow).CopyToDataTable();

            for (int TaskCount = 0; TaskCount < dtTaskFilter.Rows.Count; TaskCount++)
            {
                // DesktopEXE rows are inserted with no variable string; every other activity type
                // builds one from the grid.
                if ((dtTaskFilter.Rows[TaskCount]["ActivityType"]).ToString().Trim() == "DesktopEXE")
                {
                    strQuery = "";
                    // The insert has no column list, so the order of the placeholders must match
                    // the table's column order; getdate() stamps the row with the database
                    // server's time.
                    strQuery = "insert into TaskEngineTransactionsForClient values(?,?,?,?,'Selsalix Portal',Null,?,?,getdate(),Null,Null,Null,Null,Null)";

                    cmdMailSchedule = new OdbcCommand(strQuery, li_conn);
                    cmdMailSchedule.Parameters.AddWithValue("@ClientId", dtTaskFilter.Rows[TaskCount]["ClientId"]);
                    cmdMailSchedule.Parameters.AddWithValue("@ClientAlias", Convert.ToString(dtTaskFilter.Rows[TaskCount]["ClientAlias"]));
                    cmdMailSchedule.Parameters.AddWithValue("@TaskMasterId", Convert.ToString(dtTaskFilter.Rows[TaskCount]["TaskMasterId"]));
                    cmdMailSchedule.Parameters.AddWithValue("@ActivityType", Convert.ToString(dtTaskFilter.Rows[TaskCount]["ActivityType"]));
                    // A missing session user id is sent as DBNull, while a missing user name is
                    // sent as an empty string.
                    cmdMailSchedule.Parameters.AddWithValue("@UserId", (object)(string)Session["UserId"] ?? DBNull.Value);
                    cmdMailSchedule.Parameters.AddWithValue("@UserName", (string)Session["UserName"] ?? string.Empty);
                    cmdMailSchedule.ExecuteNonQuery();
                }
                else
                {
                    string TaskVariable = string.Empty;
                    Label lblTask = new Label();
                    // Every grid row adds its textbox value wrapped in quotes plus a comma;
                    // lblTask ends up holding the label of the last row.
                    foreach (GridViewRow rw in grdReport.Rows)
                    {
                        lblTask = (Label)rw.FindControl("lblTaskForExecution");
                        TextBox txtVariableValue = (TextBox)rw.FindControl("txtVariableValue");
                        TaskVariable = TaskVariable + "'" + txtVariableValue.Text + "'" + ",";
                    }

                    // With a last label of "RunX " and values a and b, TaskVariable is "'a','b',",
                    // and dropping the final comma gives "RunX 'a','b'". With an empty grid,
                    // Substring(0, -1) throws, and the error is caught below.
                    TaskVariable = lblTask.Text + TaskVariable.Substring(0, TaskVariable.Length - 1);

                    strQuery = "";

                    // Same column layout as the DesktopEXE insert, except the sixth column
                    // receives the variable string instead of Null.
                    strQuery = "insert into TaskEngineTransactionsForClient values(?,?,?,?,'Selsalix Portal',?,?,?,getdate(),Null,Null,Null,Null,Null)";
                    
                    cmdMailSchedule = new OdbcCommand(strQuery, li_conn);
                    cmdMailSchedule.Parameters.AddWithValue("@ClientId", dtTaskFilter.Rows[TaskCount]["ClientId"]);
                    cmdMailSchedule.Parameters.AddWithValue("@ClientAlias", Convert.ToString(dtTaskFilter.Rows[TaskCount]["ClientAlias"]));
                    cmdMailSchedule.Parameters.AddWithValue("@TaskMasterId", Convert.ToString(dtTaskFilter.Rows[TaskCount]["TaskMasterId"]));
                    cmdMailSchedule.Parameters.AddWithValue("@ActivityType", Convert.ToString(dtTaskFilter.Rows[TaskCount]["ActivityType"]));
                    cmdMailSchedule.Parameters.AddWithValue("@TaskVariable", TaskVariable);
                    cmdMailSchedule.Parameters.AddWithValue("@UserId", (object)(string)Session["UserId"] ?? DBNull.Value);
                    cmdMailSchedule.Parameters.AddWithValue("@UserName", (string)Session["UserName"] ?? string.Empty);
                    cmdMailSchedule.ExecuteNonQuery();
                }
                lblMessage.Text = "Data Save Successfully.";
                // Called inside the loop, so the procedure runs once for every matching task row.
                ExecuteData();

            }
            
        }
        catch (Exception Err)
        {
            exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", Err.ToString());
        }
        finally
        {
            // Runs even when an insert fails, so the connection is always released.
            li_conn.Close();
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
     SaveData();
    }

    /// <summary>
    /// Loads the variables of the selected task into the grid. The first row named exactly "Userid"
    /// gets the session user id in memory only, and any row whose DataValues contains "|" gets a
    /// dropdown of those options.
    /// </summary>
    protected void btnFetchVariable_Click(object sender, EventArgs e)
    {
        OdbcConnection li_conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["techConnectionString"]);

        String Query = "";

        DataTable dtSource = new DataTable();
        OdbcDataAdapter sqlDA = new OdbcDataAdapter();

        userId = (string)Session["UserId"];

        try
        {

            li_conn.Open();
            OdbcCommand cmdMailSchedule = new OdbcCommand();
            cmdMailSchedule = new OdbcCommand();

            Query = "EXEC PrGetTaskVariablesDetails @ClientAlias=?,@TaskId=?";

            cmdMailSchedule.CommandText = Query;
            
            cmdMailSchedule.Parameters.Add(new OdbcParameter("@ClientAlias", OdbcType.VarChar)).Value = lblClient.Text;
            
            cmdMailSchedule.Parameters.Add(new OdbcParameter("@TaskId", OdbcType.VarChar)).Value = ddlActivityName.SelectedValue;
            cmdMailSchedule.Connection = li_conn;
            sqlDA = new OdbcDataAdapter(cmdMailSchedule);
            sqlDA.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC PrGetTaskVariablesDetails";
            sqlDA.Fill(dtSource);

            foreach (DataRow dr in dtSource.Rows)
            {
                if (dr["VariableName"].ToString() == "Userid")
                {
                    dr["VariableValue"] = userId;
                    // The loop stops at the first match, so only one Userid row is filled.
                    break;
                }
            }

            grdReport.DataSource = dtSource;
            grdReport.DataBind();

            string DropDownData = string.Empty;
            int RowNo = -1;
            for (int i = 0; i < dtSource.Rows.Count; i++)
            {
                // A DataRow returns DBNull.Value, not null, for an empty cell, so this check
                // passes for every row and RowNo stays equal to i, keeping it aligned with the
                // grid rows.
                if (dtSource.Rows[i]["DataValues"] != null)
                {
                    DropDownData = dtSource.Rows[i]["DataValues"].ToString();
                    RowNo = RowNo + 1;
                    // "Yes|No" yields two items, each with ID and VALUE set to "Yes" and "No"; the
                    // textbox is disabled, so the value comes from dropdown_SelectedIndexChanged
                    // instead.
                    if (DropDownData.Contains("|"))
                    {
                        // Cell 1 holds the value textbox and cell 2 the options dropdown.
                        TextBox map = (TextBox)grdReport.Rows[RowNo].Cells[1].FindControl("txtVariableValue");
                        map.Enabled = false;
                        string[] source = new string[] { };
                        source = DropDownData.Split('|');
                        DataTable dt = new DataTable();
                        dt.Columns.Add("ID", typeof(string));
                        dt.Columns.Add("VALUE", typeof(string));

                        for (int j = 0; j < source.Length; j++)
                        {

                            dt.Rows.Add(Convert.ToString(source[j]), Convert.ToString(source[j]));
                        }

                        DropDownList dd = (DropDownList)grdReport.Rows[RowNo].Cells[2].FindControl("ddlDataValues");
                        dd.DataSource = dt;
                        dd.DataTextField = "VALUE";
                        dd.DataValueField = "ID";
                        dd.DataBind();
                        dd.Visible = true;
                    }
                }
            }

        }
        catch (Exception Err)
        {
            exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", Err.ToString());
        }
        finally
        {
            li_conn.Close();
        }


    }

    /// <summary>
    /// The dropdown sits inside a cell inside the grid row, so Parent.Parent reaches the
    /// GridViewRow. Copying the selected value into that row's textbox lets SaveData read it.
    /// </summary>
    protected void dropdown_SelectedIndexChanged(object sender, EventArgs e)
    {
        GridViewRow row = (GridViewRow)((DropDownList)sender).Parent.Parent;
        TextBox SelctedDd = (TextBox)row.FindControl("txtVariableValue");
        DropDownList dd = (DropDownList)row.FindControl("ddlDataValues");
        SelctedDd.Text = dd.SelectedItem.Value;
        dd.Visible = true;
    }

    /// <summary>
    /// Calls PrExecuteTaskForClient with the user id (empty if null), the client alias, the
    /// selected task id, and a fixed caller tag; errors are logged and not rethrown.
    /// </summary>
    public void ExecuteData()
    {
        OdbcConnection li_conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["techConnectionString"]);

        String Query = "";

        try
        {

            li_conn.Open();
            

            Query = "Exec PrExecuteTaskForClient ?, ?, ?,'SelsalixPage'";

            OdbcCommand cmdMailSchedule = new OdbcCommand(Query, li_conn);
            cmdMailSchedule.Parameters.AddWithValue("@UserId", userId ?? string.Empty);
            cmdMailSchedule.Parameters.AddWithValue("@ClientAlias", lblClient.Text);
            cmdMailSchedule.Parameters.AddWithValue("@TaskId", ddlActivityName.SelectedValue);
            cmdMailSchedule.ExecuteNonQuery();
            li_conn.Close();

        }
        catch (Exception Err)
        {
            exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", Err.ToString());
        }
    }
    /// <summary>
    /// Compares the selected value, which is the bound TaskMasterId, with "DesktopEXE". Save is
    /// shown in both branches; Fetch Variable is hidden only on an exact trimmed match.
    /// </summary>
    protected void ddlActivityName_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlActivityName.SelectedValue.Trim() == "DesktopEXE")
        {
            btnSave.Visible = true;
            btnFetchVariable.Visible = false;
        }
        else
        {
            btnFetchVariable.Visible = true;
            btnSave.Visible = true;
        }
    }
}
