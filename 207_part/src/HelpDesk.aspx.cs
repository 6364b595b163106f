/*
 * Code-behind for a page where a signed-in user picks a task, fills in its variables and queues it
 * for running. Page_Load reads the client alias and the user's type, then fills the task dropdown
 * from PrGetTaskListForExecution. btnFetchVariable_Click loads the selected task's variables into
 * grdReport, turning pipe-separated value lists into per-row dropdowns. btnSave_Click calls
 * SaveData, which inserts one TaskEngineTransactionsForClient row per matching task row and then
 * calls ExecuteData to run the task. The user type is carried between requests in ViewState, and
 * the user id and name come from Session.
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
using System.Data.OleDb;

public partial class HelpDesk : System.Web.UI.Page
{

    #region Declaration Part

    /// <summary>
    /// These connections are created per page instance, that is, per request. Page_Load opens con
    /// and closes it when done.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["techConnectionString"]);
    OdbcConnection con1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    DataSet ds = new DataSet();
    Export exp = new Export();
    /// <summary>
    /// userId and username are refilled from Session at the start of every request, so they are
    /// current in every handler that runs after Page_Load.
    /// </summary>
    string strCmd = "", userId, username;    
    string type = string.Empty;

    #endregion
    OdbcDataAdapter da = new OdbcDataAdapter();
    protected void Page_Load(object sender, EventArgs e)
    {
        userId = (string)Session["UserId"];
        username = (string)Session["UserName"];
        if (!IsPostBack)
        {
            btnGenerate.Visible = false;
            btnExportToExcel.Visible = false;

            try
            {
                // con carries the task-list query below; Getclient and the user-type lookup use
                // their own connections.
                con.Open();

                //Added to select the client alias
                lblClient.Text = Getclient();
                //for type
                
                
                OdbcCommand cmdd = new OdbcCommand();
                con1.Open();
                cmdd.CommandText = "select Type from usermaster where id =?";
                // The lookup is keyed by Session["LoginId"], which is a different session key from
                // the UserId used elsewhere on the page.
                cmdd.Parameters.Add(new OdbcParameter("id",OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cmdd.Connection = con1;
                object ty = cmdd.ExecuteScalar();
                if (ty != null && ty != DBNull.Value)
                {
                    type = ty.ToString();
                }
                con1.Close();
                // Fields such as type are reset on every request, so the value is kept in
                // ViewState for SaveData to read on a later postback.
                ViewState["UserType"] = type;

                cmdd = new OdbcCommand();                
                strCmd = "EXEC PrGetTaskListForExecution @ClientAlias=?,@UserType =?";              
                cmdd.CommandText = strCmd;                
                cmdd.Parameters.Add(new OdbcParameter("@ClientAlias", OdbcType.VarChar)).Value = lblClient.Text;
                cmdd.Parameters.Add(new OdbcParameter("@UserType", OdbcType.VarChar)).Value = type;                
                cmdd.Connection = con;

                da = new OdbcDataAdapter(cmdd);            
                // A CommandTimeout of 0 makes the command wait with no time limit for the stored
                // procedure.
                da.SelectCommand.CommandTimeout = 0;
                // This marks how far the load got, so that later diagnostics can read the last
                // completed step from the session.
                Session["ErrorPosition"] = "After EXEC PrGetTaskListForExecution";
                da.Fill(ds);
                ddlActivityName.DataSource = ds;
                ddlActivityName.DataValueField = "TaskMasterId";
                ddlActivityName.DataTextField = "Task Name";
                ddlActivityName.DataBind();//Select Task Name

                // The placeholder is inserted after DataBind, because binding replaces the item
                // list. Its value equals its text, so it is not a numeric TaskMasterId.
                ddlActivityName.Items.Insert(0, "Select Task Name");
            }
            catch (OdbcException exc)
            {
                exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", exc.ToString());
            }
            finally
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Returns the Name column of the SETTINGS row whose id is 'companyalias', using its own
    /// connection. If an OdbcException occurs, the error is logged and the empty string is
    /// returned.
    /// </summary>
    public string Getclient()
    {
        OdbcConnection con2 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcConnection con3 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);


        con2.Open();
        string client = string.Empty;

        try
        {
            string Query = "select Name from SETTINGS where id = 'companyalias'";
            OdbcCommand CommandHelp = new OdbcCommand(Query, con2);
            CommandHelp.CommandTimeout = 0;
            client = CommandHelp.ExecuteScalar().ToString();
        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", exc.ToString());
        }
        finally
        {
            con2.Close();
        }
        return client;

    }
    /// <summary>
    /// Runs the task-list procedure again with the user type stored in ViewState and keeps only the
    /// rows for the selected task. For each such row it inserts a transaction and then calls
    /// ExecuteData. Any exception is logged and not rethrown.
    /// </summary>
    public void SaveData()
    {
        OdbcConnection conTaskIns = new OdbcConnection(ConfigurationSettings.AppSettings["techConnectionString"]);
        string query = "";
        DataTable dt = new DataTable();
        DataTable dtv = new DataTable();
        OdbcDataAdapter da1 = new OdbcDataAdapter();

        try
        {
            conTaskIns.Open();
            OdbcCommand cmdTask1 = new OdbcCommand();             
            cmdTask1 = new OdbcCommand();            
            query = "EXEC PrGetTaskListForExecution @ClientAlias=?,@UserType =?";            
            cmdTask1.CommandText = query;            
            cmdTask1.Parameters.Add(new OdbcParameter("@ClientAlias", OdbcType.VarChar)).Value = lblClient.Text;            
            cmdTask1.Parameters.Add(new OdbcParameter("@UserType", OdbcType.VarChar)).Value = (string)ViewState["UserType"];            
            cmdTask1.Connection = conTaskIns;
            
            da1 = new OdbcDataAdapter(cmdTask1);           
            da1.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC PrGetTaskListForExecution";
            da1.Fill(dt);           
            // Convert.ToInt32 throws when the placeholder item is selected. CopyToDataTable throws
            // InvalidOperationException when no row matches. Both cases end in the catch block
            // below, so nothing is saved.
            var mis = dt.AsEnumerable().Where(x => x.Field<int>("TaskMasterId") == Convert.ToInt32(ddlActivityName.SelectedValue));
            dtv = mis.CopyToDataTable();
                     

            for (int i = 0; i < dtv.Rows.Count; i++)
            {
                // Rows of type DesktopEXE are inserted without variable values. Every other type
                // packs the grid's entered values into the sixth column.
                if (dtv.Rows[i]["ActivityType"].ToString().Trim() == "DesktopEXE")
                {
                    query = "";
                    // The values go in by position: ClientId, ClientAlias, TaskMasterId,
                    // ActivityType, a fixed portal name, NULL, user id, user name, then the
                    // current time from getdate().
                    query = "insert into TaskEngineTransactionsForClient values(?,?,?,?,'Selsalix Portal',Null,?,?,getdate(),Null,Null,Null,Null,Null)";//Messagebox is null b'cos user will be entering it as a variable.
                    cmdTask1 = new OdbcCommand(query, conTaskIns);
                    cmdTask1.Parameters.Add(new OdbcParameter("@ClientId", OdbcType.VarChar)).Value = Convert.ToString(dtv.Rows[i]["ClientId"]);
                    cmdTask1.Parameters.Add(new OdbcParameter("@ClientAlias", OdbcType.VarChar)).Value = Convert.ToString(dtv.Rows[i]["ClientAlias"]);
                    cmdTask1.Parameters.Add(new OdbcParameter("@TaskMasterId", OdbcType.VarChar)).Value = Convert.ToString(dtv.Rows[i]["TaskMasterId"]);
                    cmdTask1.Parameters.Add(new OdbcParameter("@ActivityType", OdbcType.VarChar)).Value = Convert.ToString(dtv.Rows[i]["ActivityType"]);
                    // A missing session value is sent as DBNull, so the column receives SQL NULL
                    // rather than failing on a null parameter value.
                    cmdTask1.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = Session["UserId"] ?? DBNull.Value;
                    cmdTask1.Parameters.Add(new OdbcParameter("@UserName", OdbcType.VarChar)).Value = Session["UserName"] ?? DBNull.Value;
                    cmdTask1.ExecuteNonQuery();
                }
                else
                {
                    string stringValues = string.Empty;

                    Label LablelblTaskForExecution = new Label();
                    foreach (GridViewRow row in grdReport.Rows)
                    {

                        LablelblTaskForExecution = (Label)row.FindControl("lblTaskForExecution");
                        TextBox TextBoxtxtVariableValue = (TextBox)row.FindControl("txtVariableValue");




                        {
                            // Each value is wrapped in single quotes, with any inner quote
                            // doubled. For example, the entries a and O'Brien give 'a','O''Brien',
                            // (the trailing comma is removed below).
                            stringValues += "'" + TextBoxtxtVariableValue.Text.Replace("'", "''") + "'" + ",";
                        }

                    }
                    // This drops the trailing comma and prefixes the lblTaskForExecution text from
                    // the last grid row. With no grid rows the string is empty, so Substring(0,
                    // -1) throws and the save is logged as a failure.
                    stringValues = LablelblTaskForExecution.Text + stringValues.Substring(0, stringValues.Length - 1);

                    string queryDesktopEXE = "";
                    

                    // Same column layout as the DesktopEXE insert, except that the sixth value is
                    // the packed variable string.
                    queryDesktopEXE = "insert into TaskEngineTransactionsForClient values(?,?,?,?,'Selsalix Portal',?,?,?,getdate(),Null,Null,Null,Null,Null)";
                    cmdTask1 = new OdbcCommand(queryDesktopEXE, conTaskIns);
                    cmdTask1.Parameters.Add(new OdbcParameter("@ClientId", OdbcType.VarChar)).Value = Convert.ToString(dtv.Rows[i]["ClientId"]);
                    cmdTask1.Parameters.Add(new OdbcParameter("@ClientAlias", OdbcType.VarChar)).Value = Convert.ToString(dtv.Rows[i]["ClientAlias"]);
                    cmdTask1.Parameters.Add(new OdbcParameter("@TaskMasterId", OdbcType.VarChar)).Value = Convert.ToString(dtv.Rows[i]["TaskMasterId"]);
                    cmdTask1.Parameters.Add(new OdbcParameter("@ActivityType", OdbcType.VarChar)).Value = Convert.ToString(dtv.Rows[i]["ActivityType"]);
                    cmdTask1.Parameters.Add(new OdbcParameter("@MessageBox", OdbcType.VarChar)).Value = stringValues;
                    cmdTask1.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = Session["UserId"] ?? DBNull.Value;
                    cmdTask1.Parameters.Add(new OdbcParameter("@UserName", OdbcType.VarChar)).Value = Session["UserName"] ?? DBNull.Value;
                    cmdTask1.ExecuteNonQuery();

                }
                // These run once for each matching row, so the task is executed after every
                // insert.
                lblMessage.Text = "Data Save Successfully.";
                ExecuteData();
            }

        }
        
        catch (Exception exc)
        {
            exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", exc.ToString());            
        }
        finally
        {
            conTaskIns.Close();
        }
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        SaveData();       
    }
    /// <summary>
    /// Loads the selected task's variables into grdReport and fills the logged-in user's id into
    /// the Userid variable. For each variable whose DataValues contains a pipe, it disables the
    /// row's textbox and shows a dropdown of the choices.
    /// </summary>
    protected void btnFetchVariable_Click(object sender, EventArgs e)
    {
        OdbcConnection conTaskIns = new OdbcConnection(ConfigurationSettings.AppSettings["techConnectionString"]);
        string query = "";

        DataTable dt = new DataTable();
        OdbcDataAdapter da1 = new OdbcDataAdapter();
        userId = (string)Session["UserId"];
        try
        {
            conTaskIns.Open();
            OdbcCommand cmdDist = new OdbcCommand();
            cmdDist = new OdbcCommand();
            query = "EXEC PrGetTaskVariablesDetails @ClientAlias=?,@TaskId=?";
            cmdDist.CommandText = query;
            cmdDist.Parameters.Add(new OdbcParameter("@ClientAlias", OdbcType.VarChar)).Value = lblClient.Text;
            cmdDist.Parameters.Add(new OdbcParameter("@TaskId", OdbcType.VarChar)).Value = ddlActivityName.SelectedValue;            
            cmdDist.Connection = conTaskIns;    

            da1 = new OdbcDataAdapter(cmdDist);
            
            da1.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC PrGetTaskVariablesDetails";
            da1.Fill(dt);           
            foreach (DataRow dr in dt.Rows)
            {
                // The comparison is case-sensitive. Only the first row named exactly Userid is
                // overwritten, and the break stops the search there.
                if (dr["VariableName"].ToString() == "Userid")
                {
                    dr["VariableValue"] = userId;
                    break;
                }
            }
            // Binding must happen before the loop below, because the row controls it looks up
            // exist only after DataBind.
            grdReport.DataSource = dt;
            grdReport.DataBind();


            #region data values

            string values = string.Empty;

            // j is the grid row index. A DataRow field returns DBNull.Value rather than null, so
            // the check below always passes and j advances in step with i.
            int j = -1;


            for (int i = 0; i < dt.Rows.Count; i++)
            {

                if (dt.Rows[i]["DataValues"] != null)
                {

                    values = dt.Rows[i]["DataValues"].ToString();

                    j = j + 1;

                    // Only pipe-separated lists get a dropdown. The textbox is disabled so that
                    // the value is set through dropdown_SelectedIndexChanged.
                    if (values.Contains("|"))
                    {
                        TextBox TextBoxtxtVariableValue = (TextBox)grdReport.Rows[j].Cells[1].FindControl("txtVariableValue");
                        TextBoxtxtVariableValue.Enabled = false;

                        string[] strfin = new string[] { };

                        strfin = values.Split('|');

                        DataTable dtfin = new DataTable();
                        dtfin.Columns.Add("ID", typeof(String));
                        dtfin.Columns.Add("VALUE", typeof(String));

                        for (int K = 0; K < strfin.Length; K++)
                        {

                            // Each piece is used both as ID and as VALUE. For example,
                            // Yes|No|Maybe yields three items whose text and value are the same.
                            dtfin.Rows.Add(Convert.ToString(strfin[K]), Convert.ToString(strfin[K]));
                        }

                        DropDownList DDLdataValues = (DropDownList)grdReport.Rows[j].Cells[2].FindControl("ddlDataValues");
                        DDLdataValues.DataSource = dtfin;
                        DDLdataValues.DataTextField = "VALUE";
                        DDLdataValues.DataValueField = "ID";
                        DDLdataValues.DataBind();
                        DDLdataValues.Visible = true;
                    }

                }
            }

            #endregion
        }
        catch (Exception exc)
        {
            exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", exc.ToString());
        }
        finally
        {
            conTaskIns.Close();
        }
    }
    /// <summary>
    /// Copies the chosen dropdown value into the textbox of the same grid row, which is where
    /// SaveData reads the variable values from.
    /// </summary>
    protected void dropdown_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The dropdown's parent is the grid cell, and the cell's parent is the GridViewRow, hence
        // the two Parent hops.
        GridViewRow row = (GridViewRow)((DropDownList)sender).Parent.Parent;
        TextBox txt = (TextBox)row.FindControl("txtVariableValue");
        DropDownList ddlDataValues = (DropDownList)row.FindControl("ddlDataValues");
        txt.Text = ddlDataValues.SelectedItem.Value;
        ddlDataValues.Visible = true;
    }

    /// <summary>
    /// Runs PrExecuteTaskForClient for the current user, client alias and selected task. The fourth
    /// argument is a fixed source label. Errors are logged and not rethrown.
    /// </summary>
    public void ExecuteData()
    {
        OdbcConnection conTaskIns = new OdbcConnection(ConfigurationSettings.AppSettings["techConnectionString"]);
        string query = "";
        DataTable dt = new DataTable();
        OdbcDataAdapter da1 = new OdbcDataAdapter();
        
        try
        {
            conTaskIns.Open();           
            query = "Exec PrExecuteTaskForClient ?, ?, ?,'SelsalixPage'";
            OdbcCommand cmd = new OdbcCommand(query, conTaskIns);
            // userId is cast to object so that ?? can fall back to DBNull.Value when there is no
            // session user.
            cmd.Parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar)).Value = (object)userId ?? DBNull.Value;
            cmd.Parameters.Add(new OdbcParameter("@ClientAlias", OdbcType.VarChar)).Value = lblClient.Text;
            cmd.Parameters.Add(new OdbcParameter("@TaskMasterId", OdbcType.VarChar)).Value = ddlActivityName.SelectedValue;
            cmd.ExecuteNonQuery();
            conTaskIns.Close(); 
            
        }
        catch (Exception exc)
        {
            exp.WriteToLog("HelpDesk.aspx.cs :Page_Load ", exc.ToString());

        }
    }

    protected void ddlActivityName_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The test compares the selected TaskMasterId value with the text DesktopEXE. btnSave is
        // shown in both branches, so only the visibility of btnFetchVariable depends on the
        // result.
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
