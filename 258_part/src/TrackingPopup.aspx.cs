/*
 * Shows chosen columns of one tracker row in a popup and adds a user comment to that row. The
 * tracker number comes from Session["TrackerId"] and the row id from the TrackerIdId query string.
 * Page_Load reads both on every request, so btnSave_Click sees them too. On first load,
 * CreateDynamicLabelFields adds one label pair per column flagged ShowOnCommentPopup, and
 * Page_Load then fills each value label from Tracker_{TrackerId}. Saving inserts a
 * TrackerDetails_{TrackerId} row, rewrites LASTCOMMENT, puts the comment at the front of
 * AllComments and writes a script that closes the window.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Drawing;

public partial class TrackingPopup : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    string query = string.Empty;
    string UserId = string.Empty;
    string strConn = string.Empty;
    OdbcConnection con;
    int TrackerIdId;
    int TrackerId;
    /// <summary>
    /// Shared by getColumns, getDatasetForShowLabels and CreateDynamicLabelFields; each overwrites
    /// it, so it holds whatever the last of them loaded.
    /// </summary>
    DataSet ds;
    OdbcDataReader rdr;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "TrackingPopup.aspx.cs, Page_Load Event";
            UserId = (string)Session["UserId"];
            strConn = ConfigurationSettings.AppSettings["ConnectionString"];
            Session["ErrorPosition"] = "Before getting TrackerId";

            // Without a session value TrackerId stays 0.
            if (Session["TrackerId"] != null)
            {
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            }
            // Convert.ToInt32 gives 0 for a missing query value and throws FormatException for
            // text that is not a number. The catch below shows that error in lblMsg and logs it.
            TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);

            if (!IsPostBack)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["TrackerIdId"]))
                {
                    if (Session["TrackerId"] != null)
                    {
                        TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                        TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
                        // The labels must exist before the loop below looks them up by ID, so this
                        // call comes first; the column list is then loaded again for the loop.
                        CreateDynamicLabelFields(TrackerId);
                        ds = getDatasetForShowLabels(TrackerId);

                        // Both values are ints, so TrackerId 7 and TrackerIdId 15 give a query on
                        // Tracker_7 where id=15.
                        query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                string strColName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                                if (!string.IsNullOrEmpty(strColName))
                                {
                                    // The labels were named from ColumnName, but this lookup uses
                                    // the row's third column. A value label is found only when
                                    // that column holds the same name; otherwise the row is
                                    // skipped.
                                    Label lblCtrl = (Label)tblDynamic.FindControl("lblText" + Convert.ToString(ds.Tables[0].Rows[i][2]));
                                    if (lblCtrl != null)
                                    {
                                        // A new reader runs the same query once for each shown
                                        // column, and using closes it each time. With top 1 at
                                        // most one row is read; if no row matches, the label keeps
                                        // the column name it was created with.
                                        using (rdr = objGen.SearchRecord(strConn, query))
                                        {
                                            while (rdr.Read())
                                            {
                                                lblCtrl.Text = Convert.ToString(rdr[Convert.ToString(ds.Tables[0].Rows[i][2])].ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        ErrorMsg("Sorry data not available!");
                    }
                }
                else
                {
                    ErrorMsg("Sorry data not available!");
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingPopup.aspx.cs:Page_Load()", ex.ToString());
        }
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new EventHandler(Page_Load);
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            string strCmt = string.Empty;
            string strHAllComments = string.Empty;
            DateTime dtTime = DateTime.Now;
            string strUN = string.Empty;
            string strCmt1 = string.Empty;

            
            Session["ErrorLocation"] = "TrackingPopup.aspx.cs, btnSave_Click";
            Session["ErrorPosition"] = "Before getting maxId";
            // Page_Load has already set TrackerId and TrackerIdId on this postback. The detail
            // row's ID comes from GetNextID on TrackerDetails_{TrackerId} before the insert.
            int MaxId = objGen.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], string.Format("TrackerDetails_{0}",TrackerId), "ID");
            Session["ErrorPosition"] = "Before insert query";
            // Single quotes in the remark and user id are doubled, a missing UserId becomes empty,
            // and dtTime is written in the server's default date format.
            query = string.Format("INSERT INTO [dbo].[TrackerDetails_{0}]([ID],[TrackerId],[TrackerID_ID],[Comments],[UserId],[EntryDateTime]) VALUES({1},{2},{3},'{4}','{5}','{6}')", TrackerId, MaxId, TrackerId, TrackerIdId, (txtRemark.InnerText ?? string.Empty).Replace("'", "''"), (UserId ?? string.Empty).Replace("'", "''"), dtTime);
            objGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);


            Session["ErrorPosition"] = "Before getting username";
            query = string.Format("select name from dbo.Usermaster where Id='{0}'", (UserId ?? string.Empty).Replace("'", "''"));
            strUN = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            // If no user name is found, strCmt stays empty, so LASTCOMMENT is cleared and
            // AllComments gains only a leading space.
            if (!string.IsNullOrEmpty(strUN))
            {
                strCmt = "[" + dtTime.ToString("dd-MMM-yyyy hh:mm:ss") + " " + strUN + "] " + txtRemark.InnerText.ToString();
            }
            Session["ErrorPosition"] = "Before update LASTCOMMENT";
            query = string.Format("UPDATE DBO.TRACKER_{0} SET LASTCOMMENT='{1}',LastEditDate='{2}' WHERE ID={3}", TrackerId, strCmt.Replace("'", "''"), dtTime.ToString(), TrackerIdId);
            objGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);

            // AllComments is read after LASTCOMMENT is written; the three statements go through
            // separate ExecuteSQLStmt calls.
            query = string.Format("select AllComments from dbo.Tracker_{0} where ID={1}", TrackerId, TrackerIdId);
            strHAllComments = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            Session["ErrorPosition"] = "Before UPDATE AllComments";
            // The newest entry goes first: an old value "[A] x" and a new comment "[B] y" give
            // "[B] y [A] x".
            strCmt1 = strCmt + " " + strHAllComments;
            query = string.Format("UPDATE DBO.TRACKER_{0} SET AllComments='{1}' WHERE ID={2}", TrackerId, strCmt1.Replace("'", "''"), TrackerIdId);
            objGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);


            SuccessMsg("Data saved successfully.!");
            // The close script is written with Response.Write, ahead of the rendered markup, so
            // the popup closes as the response loads.
            closeCurrentPage();
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingPopup.aspx.cs:btnSave_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Ignores null or empty text and leaves the current message in place; any exception is
    /// dropped.
    /// </summary>
    protected void SuccessMsg(string value)
    {
        try
        {
            if (!string.IsNullOrEmpty(value))
            {
                lblMsg.Text = value;
                lblMsg.ForeColor = Color.Green;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Works like SuccessMsg but shows the text in red and logs its own failures.
    /// </summary>
    protected void ErrorMsg(string value)
    {
        try
        {
            if (!string.IsNullOrEmpty(value))
            {
                lblMsg.Text = value;
                lblMsg.ForeColor = Color.Red;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TrackingPopup.aspx.cs:ErrorMsg()", ex.ToString());
        }
    }
    protected void closeCurrentPage()
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        closeCurrentPage();
    }

    /// <summary>
    /// Loads every TrackerColumns row for the tracker into the shared ds. On error it shows the
    /// message and returns ds as it was before the call.
    /// </summary>
    protected DataSet getColumns(int trackerId)
    {
        try
        {
            query = string.Format("SELECT * FROM DBO.TrackerColumns  where TrackerId={0}", trackerId);
            ds = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
        }
        return ds;
    }
    /// <summary>
    /// Returns only the columns flagged for this popup. Because ds is reset to an empty DataSet
    /// first, a failed query returns a set with no tables, which the callers' Tables.Count checks
    /// skip.
    /// </summary>
    protected DataSet getDatasetForShowLabels(int id)
    {
        try
        {
            Session["ErrorLocation"] = "TrackingPopup.aspx.cs, getDatasetForShowLabels()";
            ds = new DataSet();
            query = string.Format("SELECT * FROM DBO.TrackerColumns  where TrackerId={0} and ShowOnCommentPopup=1", id);
            Session["ErrorPosition"] = "Before calling objGen.ExecuteSQL()";
            ds = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingPopup.aspx.cs:getDatasetForShowLabels()", ex.ToString());
        }
        return ds;
    }
    
    /// <summary>
    /// Each flagged column becomes a table row in query order. The row holds a 9px spacer cell, a
    /// header label "lbl"+ColumnName showing the name with a colon, and a value label
    /// "lblText"+ColumnName that shows the name until Page_Load fills it.
    /// </summary>
    private void CreateDynamicLabelFields(int id)
    {
        try
        {
            Session["ErrorLocation"] = "TrackingPopup.aspx.cs, CreateDynamicSearchFields()";
            ds = new DataSet();
            Session["ErrorPosition"] = "Before filling dataset from  getDatasetForSearchFields()";
            ds = getDatasetForShowLabels(Convert.ToInt32(id));
            Session["ErrorPosition"] = "After filling dataset from  getDatasetForSearchFields()";
            HtmlTableRow TROne = new HtmlTableRow();
            int checkIncrement = 1;
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    TROne = new HtmlTableRow();
                    TROne.EnableViewState = true;

                    HtmlTableCell tableCell0 = new HtmlTableCell();
                    tableCell0.Width = "9px";
                    TROne.Cells.Add(tableCell0);
                    HtmlTableCell tableCell1 = new HtmlTableCell();
                    tableCell1.Align = "Left";
                    Label lblColH = new Label();
                    lblColH.ID = "lbl" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                    lblColH.Text = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]) + ":";
                    lblColH.CssClass = "tblLabel1";
                    lblColH.EnableViewState = true;
                    lblColH.Attributes.Add("runat", "server");
                    tableCell1.Controls.Add(lblColH);

                    TROne.Cells.Add(tableCell1);

                    HtmlTableCell tableCell2 = new HtmlTableCell();
                    tableCell2.Width = "300px";
                    tableCell2.Align = "Left";
                    Label lblColT = new Label();
                    lblColT.ID = "lblText" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                    lblColT.Text = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                    lblColT.CssClass = "lblFont";
                    lblColT.Width = 300;
                    lblColT.EnableViewState = true;
                    lblColT.Attributes.Add("runat", "server");
                    tableCell2.Controls.Add(lblColT);

                    TROne.Cells.Add(tableCell2);

                    tblDynamic.Rows.Add(TROne);
                    checkIncrement += 1;
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingDetails.aspx.cs:CreateDynamicSearchFields()", ex.ToString());
        }
    }
}
