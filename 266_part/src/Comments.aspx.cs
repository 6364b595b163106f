/*
 * Shows the comment history of one tracker entry in a grid. On first load it takes the entry id
 * from the query string and the tracker id from session, then reads that tracker's detail table
 * joined to user names, newest first. Each row comes back as one string: the timestamp and author
 * in brackets, then the comment. Empty results, bad input and exceptions all end up as red text
 * through ErrorMsg, and exceptions are also written to the log through exp.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;
using System.Configuration;

public partial class Comments : System.Web.UI.Page
{
    #region GLOBAL DECLARATION
    GenClass objGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Rebuilt on every first load from the two ids; it is not kept between requests.
    /// </summary>
    string query = string.Empty;
    string UserId = string.Empty;
    DataSet ds = new DataSet();    
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // These session values record which step the page reached. ErrorPosition is
            // overwritten before and after the query, so after a failure it holds the last step
            // that started.
            Session["ErrorLocation"] = "Comments.aspx.cs, Page_Load Event";
            Session["ErrorPosition"] = "Before getting UserId from Session";
            UserId = (string)Session["UserId"];
            // Postbacks, such as the Cancel click, skip the query entirely.
            if (!IsPostBack)
            {
                // Both ids must be present; if either is missing, the page shows "invalid data"
                // instead of querying.
                if (!string.IsNullOrEmpty(Request.QueryString["TrackerIdId"]) && Session["TrackerId"] != null)
                {
                    // A non-numeric query value makes Convert.ToInt32 throw, and the catch below
                    // shows that exception's message.
                    int TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                    int TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));
                    // The table name is built from the tracker id, so tracker 7 reads
                    // dbo.trackerDetails_7. Each result row looks like "[<date time>  <user name>]
                    // <comment>".
                    query = "select concat('[',format(t.entrydatetime, 'dd-MMM-yyyy hh:mm:ss'),'  ',u.Name,']  ',t.comments) as Comments from dbo.trackerDetails_" + TrackerId + " t inner join dbo.USERMASTER u on t.UserId=u.Id where trackerid="+TrackerId+" and trackerid_id="+TrackerIdId+" order by entrydatetime desc";
                    Session["ErrorPosition"] = "Before getting data is ds";
                    ds = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    Session["ErrorPosition"] = "After getting data is ds";
                    // A null result, no tables or zero rows all lead to the same "no data found"
                    // message.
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
            // The user sees only the exception message; the log gets the full text, including the
            // stack trace.
            ErrorMsg(ex.Message.ToString());
            exp.WriteToLog("Comments.aspx.cs:Page_Load()", ex.ToString());            
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region Page Accesories
    /// <summary>
    /// A null or empty value is ignored, so any earlier text in lblMsg stays as it was.
    /// </summary>
    protected void ErrorMsg(string value)
    {
        try
        {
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
    protected void closeCurrentPage()
    {
        // Writes a script into the response that closes the browser window the page is in.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    #endregion 
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        closeCurrentPage();
    }
}
