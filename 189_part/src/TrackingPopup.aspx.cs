/*
 * Shows one tracker record in a popup and lets the user add a comment to it. The tracker number
 * comes from session and the record id from the TrackerIdId query string; both are reread on every
 * request so the button handlers can use them. On first load, CreateDynamicLabelFields builds a
 * name/value label row for each TrackerColumns entry flagged for the popup, and Page_Load then
 * fills the value labels from the matching Tracker_ table. btnSave_Click writes a detail row,
 * rewrites the record's last-comment and all-comments columns, then closes the window.
 */
using AjaxControlToolkit;
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Drawing;
using System.Security.Cryptography;

using MyPasswordLibrary;
using CLImport;

public partial class TrackingPopup : System.Web.UI.Page
{
    #region Global Variables

    /// <summary>
    /// Helper through which every query and statement on this page runs.
    /// </summary>
    GenClass objGen = new GenClass();
    Export exp = new Export();
    OdbcConnection con;
    string query = string.Empty;

    string UserId = string.Empty;
    string strConn = string.Empty;

    /// <summary>
    /// TrackerIdId is the row id from the query string and TrackerId the tracker number from
    /// session; together they select table Tracker_{TrackerId} and a row within it.
    /// </summary>
    int TrackerIdId = 0; int TrackerId;
    /// <summary>
    /// Shared by the data methods below, each of which overwrites it, so its content depends on
    /// which of them ran last.
    /// </summary>
    DataSet ds;
    OdbcDataReader rdr;

    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // ErrorLocation and ErrorPosition in session record how far the request got; they are
            // updated before each step throughout the class.
            Session["ErrorLocation"] = "TrackingPopup.aspx.cs, Page_Load Event";

            UserId = (string)Session["UserId"];
            strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            Session["ErrorPosition"] = "Before getting TrackerId";
            // Read on every request, postbacks included, because the page object and its fields do
            // not persist between requests.
            if (Session["TrackerId"] != null)
            {
                TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
            }

            //Fetching Row Number
            TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
            if (!IsPostBack)
            {
                // A missing query value has already given TrackerIdId the value 0 above, since
                // Convert.ToInt32 maps a null string to 0; this check turns that case into a
                // message instead.
                if (!string.IsNullOrEmpty(Request.QueryString["TrackerIdId"]))
                {
                    if (Session["TrackerId"] != null)
                    {
                        TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                        TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));

                        // The label rows are built first so the FindControl lookups below can find
                        // the value labels by id.
                        CreateDynamicLabelFields(TrackerId);
                        //Filling columns in labels by query to get data for particular Row
                        ds = getDatasetForShowLabels(TrackerId);
                        // Both parts are integers, so the table suffix and the id go into the
                        // query as plain numbers; top 1 limits the reader to at most one row.
                        query = string.Format("select top 1 * from Tracker_{0} where id={1}", TrackerId, TrackerIdId);

                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                string ColumnName = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                                if (!string.IsNullOrEmpty(ColumnName))
                                {
                                    // The value label is looked up by the row's third field (index
                                    // 2), while CreateDynamicLabelFields named it from ColumnName,
                                    // so a match needs both fields to hold the same text.
                                    System.Web.UI.WebControls.Label lbl = (System.Web.UI.WebControls.Label)tblDynamic.FindControl("lblText" + Convert.ToString(ds.Tables[0].Rows[i][2]));
                                    if (lbl != null)
                                    {
                                        // The record query runs again for every label; when no row
                                        // is found, the label keeps the column name as its text.
                                        rdr = objGen.SearchRecord(strConn, query);
                                        while (rdr.Read())
                                        {
                                            lbl.Text = Convert.ToString(rdr[Convert.ToString(ds.Tables[0].Rows[i][2])].ToString());
                                        }
                                        rdr.Close();
                                    }
                                }
                            }
                        }

                    }
                    else
                        ErrorMsg("Sorry data not available!");
                }
                else
                    ErrorMsg("Sorry data not available!");
            }
        }
        catch (Exception ex)
        {
            // Any error is both shown in lblMsg and logged in full.
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingPopup.aspx.cs:Page_Load()", ex.ToString());
        }
    }

    protected override void OnInit(EventArgs e)
    {
        // Attaches Page_Load to the Load event by hand before the base initialization runs.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
    /// becomes it''s; null is returned unchanged.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        // The three writes are separate calls; if a later one throws, the catch reports it but
        // nothing here undoes the earlier writes.
        try
        {
            string CommentWithDate = string.Empty;
            string AllCommentWithDate = string.Empty;
            DateTime datetime = DateTime.Now;
            string Username = string.Empty;
            string AllComment = string.Empty;
            Session["ErrorLocation"] = "TrackingPopup.aspx.cs, btnSave_Click";

            Session["ErrorPosition"] = "Before getting maxId";
            // Next ID for this tracker's detail table TrackerDetails_{TrackerId}; TrackerId and
            // TrackerIdId were set by Page_Load, which runs before this click handler.
            int maxId = objGen.GetNextID(ConfigurationSettings.AppSettings["ConnectionString"], string.Format("TrackerDetails_{0}", TrackerId), "ID");

            #region For inserting data into TrackerDetails_11
            Session["ErrorPosition"] = "Before insert query";
            // The remark and user id are escaped; datetime is formatted by string.Format using the
            // current culture.
            query = string.Format("INSERT INTO [dbo].[TrackerDetails_{0}]([ID],[TrackerId],[TrackerID_ID],[Comments],[UserId],[EntryDateTime]) VALUES({1},{2},{3},'{4}','{5}','{6}')", TrackerId, maxId, TrackerId, TrackerIdId, SqlEscape(txtRemark.InnerText), SqlEscape(UserId), datetime);
            objGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
            #endregion

            #region For updating LASTCOMMENT in Tracker_11
            Session["ErrorPosition"] = "Before getting username";
            query = string.Format("select name from dbo.Usermaster where Id='{0}'", SqlEscape(UserId));
            // When no name is found, the prefix below simply leaves the user out.
            Username = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            //TO MAINTAIN LAST COMMENT COLUMN    
            if (!string.IsNullOrEmpty(Username))
            {
                // The prefix uses a 12-hour clock with no AM/PM marker, in the form [dd-MMM-yyyy
                // hh:mm:ss name], followed by the remark text.
                CommentWithDate = "[" + datetime.ToString("dd-MMM-yyyy hh:mm:ss") + " " + Username + "] " + txtRemark.InnerText.ToString();
            }
            else
            {
                CommentWithDate = "[" + datetime.ToString("dd-MMM-yyyy hh:mm:ss") + "] " + txtRemark.InnerText.ToString();
            }
            Session["ErrorPosition"] = "Before update LASTCOMMENT";
            // Stores the prefixed comment as LASTCOMMENT and the same moment, in its default
            // string form, as LastEditDate.
            query = string.Format("UPDATE DBO.TRACKER_{0} SET LASTCOMMENT='{1}',LastEditDate='{2}' WHERE ID={3}", TrackerId, SqlEscape(CommentWithDate), datetime.ToString(), TrackerIdId);
            objGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);

            #endregion

            #region For Updating ALLCOMMENTS in Tracker_11
            //END OF UPDATE LASTCOMMENT COLUMN
            query = string.Format("select AllComments from dbo.Tracker_{0} where ID={1}", TrackerId, TrackerIdId);
            // The existing history is read so the new entry can be placed in front of it.
            AllComment = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            Session["ErrorPosition"] = "Before UPDATE AllComments";
            //TO MAINTAIN ALLCOMMENTS COLUMN    
            AllCommentWithDate = CommentWithDate + " " + AllComment;
            // The history runs newest first: an existing [A] x becomes [B] y [A] x after a new
            // comment [B] y.
            query = string.Format("UPDATE DBO.TRACKER_{0} SET AllComments='{1}' WHERE ID={2}", TrackerId, SqlEscape(AllCommentWithDate), TrackerIdId);
            objGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
            #endregion

            SuccessMsg("Data saved successfully.!");

            // Sends a script that closes the popup window once all writes have completed.
            closeCurrentPage();
        }
        catch (Exception ex)
        {
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("TrackingPopup.aspx.cs:btnSave_Click()", ex.ToString());
        }
    }



    protected void SuccessMsg(string value)
    {
        try
        {
            // An empty value leaves the current message and colour untouched.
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
    /// Works like SuccessMsg but in red; a failure here is logged rather than silently ignored.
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


        // The script is written straight to the response stream, so it reaches the browser ahead
        // of the rendered page markup.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        closeCurrentPage();
    }

    /// <summary>
    /// Returns all TrackerColumns rows for a tracker; on failure it shows the error and returns
    /// whatever ds held before.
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
    /// Adds the ShowOnCommentPopup=1 filter, so only columns meant for this popup are returned; on
    /// failure it logs the error and returns the fresh empty DataSet.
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
    /// Adds one row per popup column to tblDynamic: a 9px spacer cell, a label with the column name
    /// and a colon (id lbl plus the name), and a 300px value label (id lblText plus the name) that
    /// shows the name itself until Page_Load replaces it.
    /// </summary>
    private void CreateDynamicLabelFields(int id)
    {
        try
        {
            Session["ErrorLocation"] = "TrackingPopup.aspx.cs, CreateDynamicSearchFields()";
            ds = new DataSet();
            Session["ErrorPosition"] = "Before filling dataset from  getDatasetForSearchFields()";
            // Page_Load runs the same query again afterwards; this call also overwrites the shared
            // ds field.
            ds = getDatasetForShowLabels(Convert.ToInt32(id));
            Session["ErrorPosition"] = "After filling dataset from  getDatasetForSearchFields()";

            HtmlTableRow tr = new HtmlTableRow();
            int j = 1;
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    tr = new HtmlTableRow();
                    tr.EnableViewState = true;
                    //For Space column
                    HtmlTableCell td2x = new HtmlTableCell();
                    td2x.Width = "9px";
                    tr.Cells.Add(td2x);

                    //For Column Name column
                    HtmlTableCell td = new HtmlTableCell();
                    td.Align = "Left";
                    System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
                    lbl.ID = "lbl" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                    lbl.Text = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]) + ":";
                    lbl.CssClass = "tblLabel1";
                    lbl.EnableViewState = true;
                    // This only adds a runat attribute to the rendered HTML; the labels are server
                    // controls because they are added to tblDynamic's control tree.
                    lbl.Attributes.Add("runat", "server");
                    td.Controls.Add(lbl);
                    tr.Cells.Add(td);

                    //For Value column
                    HtmlTableCell td1 = new HtmlTableCell();
                    td1.Width = "300px";
                    td1.Align = "Left";

                    System.Web.UI.WebControls.Label lblDynamicText = new System.Web.UI.WebControls.Label();
                    lblDynamicText.ID = "lblText" + Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);
                    lblDynamicText.Text = Convert.ToString(ds.Tables[0].Rows[i]["ColumnName"]);


                    lblDynamicText.CssClass = "lblFont";
                    lblDynamicText.Width = 300;
                    lblDynamicText.EnableViewState = true;
                    lblDynamicText.Attributes.Add("runat", "server");
                    td1.Controls.Add(lblDynamicText);
                    tr.Cells.Add(td1);
                    // Rows are added only on first load, since this method is called from the
                    // non-postback branch of Page_Load; on a postback, tblDynamic has no dynamic
                    // rows.
                    tblDynamic.Rows.Add(tr);
                    j = j + 1;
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
