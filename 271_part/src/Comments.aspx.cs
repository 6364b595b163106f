/*
 * Shows the comment history for one tracker entry. On the first request it takes the entry id from
 * the query string and the tracker id from session. It reads that entry's comments, joined to the
 * user who wrote each one, and binds them to the grid, newest first. Any error, or an empty
 * result, is shown in red in the message label, and exceptions are also written to the log. The
 * cancel button closes the browser window through an inline script.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Data;

public partial class Comments : System.Web.UI.Page
{
    #region Private variable declarations

    /// <summary>
    /// objGen runs the SQL and exp writes the error log; both are created once for each page
    /// instance, so once per request.
    /// </summary>
    private GenClass objGen = new GenClass();
    private Export exp = new Export();
    private string query = String.Empty;
    private string UserId = String.Empty;
    private DataSet ds = new DataSet();
    private OdbcConnection con;
    private int TrackerIdId;
    private int TrackerId;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // These two session values record how far the load has got. ErrorPosition is updated
            // again before and after the database call, so the last value left in session shows
            // the step that was reached.
            Session["ErrorLocation"] = "Comments.aspx.cs, Page_Load Event";
            Session["ErrorPosition"] = "Before getting UserId from Session";
            UserId = (string)Session["UserId"];

            // The query runs only on the first request. Postbacks, such as the cancel click, do
            // not query or rebind the grid.
            if (!IsPostBack)
            {
                // Get TrackerId  and TrackerDetailId from Query string and Session.
                if (!string.IsNullOrEmpty(Request.QueryString["TrackerIdId"]) && Session["TrackerId"] != null)
                {
                    // Convert.ToInt32 throws FormatException for a non-numeric id. The catch below
                    // then shows that message in the label and logs the full exception.
                    TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                    TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));

                    // Select query to get Comments.
                    query = string.Format("select concat('[',format(t.entrydatetime, 'dd-MMM-yyyy hh:mm:ss'),'  ',u.Name,']  ',t.comments) as Comments from dbo.trackerDetails_{0} t inner join dbo.USERMASTER u on t.UserId=u.Id where trackerid={1} and trackerid_id={2} order by entrydatetime desc"
                                         , TrackerId, TrackerId, TrackerIdId);

                    // Fill dataset with data from database using query.
                    Session["ErrorPosition"] = "Before getting data is ds";
                    // The tracker id chooses the table as well as filtering it: tracker 5 reads
                    // dbo.trackerDetails_5 where trackerid=5. Each row comes back as one string:
                    // the entry time as dd-MMM-yyyy hh:mm:ss, then the user name, both inside
                    // brackets, then the comment text.
                    ds = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    Session["ErrorPosition"] = "After getting data is ds";

                    // A null DataSet, a DataSet with no tables and an empty first table are all
                    // treated the same way, as no data.
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        grdComments.DataSource = ds.Tables[0];
                        grdComments.DataBind();
                    }
                    else
                    {
                        ErrorMsg("Sorry no data found.!");
                    }
                }
                else
                {
                    ErrorMsg("Sorry invalid data.!");
                }
            }
        }
        catch (Exception ex)
        {
            // The user sees only the exception message, while the log gets ex.ToString(), which
            // includes the stack trace.
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("Comments.aspx.cs:Page_Load()", ex.ToString());
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region Functions


    // Function to Show Error Message.
    protected void ErrorMsg(string value)
    {
        try
        {
            // A null or empty message leaves the label unchanged, so earlier text stays on screen.
            if (!string.IsNullOrEmpty(value))
            {
                lblMsg.Text = value;
                lblMsg.ForeColor = System.Drawing.Color.Red;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Comments.aspx.cs:ErrorMsg()", ex.ToString());
        }
    }
    #endregion

    #region Methods

    //Method for Close Current Page.
    protected void closeCurrentPage()
    {
        // The script is written straight into the response stream, ahead of the rendered page
        // markup, and it closes the window as soon as the browser runs it.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    #endregion

    #region Events

    // Event for Close the Page.
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Nothing is saved before the window is closed.
        closeCurrentPage();
    }

    #endregion

}
