/*
 * Lets the signed-in user view and change the order of their favourite reports, which are kept in
 * XML files rather than database tables. Every request reads a folder path from the settings
 * table, then loads the report list and the per-user links; the links' DisplayOrder column holds
 * each user's order. fillCombo joins the two into list box titles ending in " (n)" and keeps that
 * table in Session. Up, Down, and a move passed in the query string on first load change only the
 * on-screen order. btAdd_Click then writes positions 1 to n back into the user links file and
 * rebinds the list.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Xml.XPath;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Mail;

public partial class FavouriteSequence : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Report Move = new Report();
    /// <summary>
    /// Holds "Up" or "Down" after a button move; the value is copied to Session["sessbuttonClick"].
    /// </summary>
    string buttonClick = "";
    Export exp = new Export();
    /// <summary>
    /// Text written to the audit log before each item is saved; it names the item moved through the
    /// query string, if any.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    string strTORVOLORMailerPath = "";

    /// <summary>
    /// maxCount and firstAdd are derived in btAdd_Click from the largest stored DisplayOrder.
    /// </summary>
    private int maxCount;
    private int firstAdd;
    private string strConn;
    private string strsql;
    private string DispOrder;
    private string favouriteId;
    /// <summary>
    /// Reassigned by each handler that needs a connection, so it never carries an open connection
    /// between methods.
    /// </summary>
    OdbcConnection conn;
    OdbcDataReader rdr;
    OdbcCommand cmd;
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Bare title of the item that sat at the new position during a query string move, or null
    /// otherwise.
    /// </summary>
    string oldItem;
    string UserId;

    /// <summary>
    /// Every favourite report, read from FavouriteReport.xml.
    /// </summary>
    DataTable dtFav;
    /// <summary>
    /// User-to-report links read from FavouriteReportUsers.xml; DisplayOrder is the user's position
    /// for that report.
    /// </summary>
    DataTable dtFavUSers;
    /// <summary>
    /// Id and display title pairs bound to the list box and kept in Session for later postbacks.
    /// </summary>
    DataTable dtFavSeq;

    protected void Page_Load(object sender, EventArgs e)
    {
        // UserId picks which link rows are shown and rewritten. ErrorLocation and ErrorPosition
        // keep a breadcrumb in session that is updated as the request proceeds.
        UserId = (string)(Session["UserId"]);
        Session["ErrorLocation"] = "Error in FavouriteSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";

        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        // The name column of this settings row is the folder that holds both XML files. It is read
        // on every request, postbacks included, so both tables are fresh before any click handler
        // runs.
        OdbcCommand getTORVOLORMailerPath = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", conn);
        conn.Open();
        strTORVOLORMailerPath = getTORVOLORMailerPath.ExecuteScalar().ToString();
        conn.Close();

        // Columns are declared before ReadXml so the table has a schema to fill; they are untyped,
        // so every value, DisplayOrder included, is held as a string.
        dtFav = new DataTable("FAVOURITEREPORT");
        dtFav.Columns.Add("Id");
        dtFav.Columns.Add("ControlId");
        dtFav.Columns.Add("UserId");
        dtFav.Columns.Add("ReportTitle");
        dtFav.Columns.Add("Criteria");
        dtFav.Columns.Add("Format");
        dtFav.Columns.Add("Action");
        dtFav.Columns.Add("Frequency");
        dtFav.Columns.Add("ExecutedOn");
        dtFav.Columns.Add("Executeperuser");
        dtFav.Columns.Add("IsCompanyDashboard");
        dtFav.Columns.Add("SendMailAs");
        dtFav.Columns.Add("DayFrequency");
        dtFav.Columns.Add("SendAt");
        dtFav.Columns.Add("TimeFrequency");

        dtFav.ReadXml(strTORVOLORMailerPath + "//FavouriteReport.xml");

        dtFavUSers = new DataTable("FAVOURITEREPORTUSERS");
        dtFavUSers.Columns.Add("FavouriteId");
        dtFavUSers.Columns.Add("UserId");
        dtFavUSers.Columns.Add("IsDashboard");
        dtFavUSers.Columns.Add("GraphType");
        dtFavUSers.Columns.Add("IsPreProcessed");
        dtFavUSers.Columns.Add("DisplayOrder");

        dtFavUSers.ReadXml(strTORVOLORMailerPath + "//FavouriteReportUsers.xml");

        try
        {
            // The list is built, and a query string move applied, only on the first load;
            // postbacks keep the list from view state.
            if (!Page.IsPostBack)
            {
                fillCombo();
                string displayOrder = Request.QueryString["oldDispOrder"];
                string newDisOrder = Request.QueryString["newDispOrder"];
                string favId = Request.QueryString["favouriteId"];

                if (newDisOrder != null)
                {
                    // Positions are 1-based, hence the -1. Cutting at the last space drops the "
                    // (n)" suffix, so "Sales Summary (3)" gives "Sales Summary".
                    string favouriteItem = (lbFavouriteSequence.Items[int.Parse(displayOrder) - 1].Text).Remove(lbFavouriteSequence.Items[int.Parse(displayOrder) - 1].Text.LastIndexOf(' '));
                    ListItem dummy = new ListItem(favouriteItem + " (" + newDisOrder + ")", favId);
                    oldItem = (lbFavouriteSequence.Items[int.Parse(newDisOrder) - 1].Text).Remove(lbFavouriteSequence.Items[int.Parse(newDisOrder) - 1].Text.LastIndexOf(' '));

                    // Moving down inserts before removing, at newDisOrder, which is one past the
                    // target index because the old copy still sits above it. For example, old 2
                    // and new 4 on A,B,C,D,E gives A,B,C,D,B,E and then A,C,D,B,E. Moving up
                    // removes first: old 4 and new 2 gives A,B,C,E and then A,D,B,C,E. Equal
                    // orders change nothing.
                    if ((int.Parse(displayOrder) - int.Parse(newDisOrder)) < 0)
                    {
                        lbFavouriteSequence.Items.Insert(int.Parse(newDisOrder), dummy);
                        lbFavouriteSequence.Items.RemoveAt(int.Parse(displayOrder) - 1);
                    }
                    else if ((int.Parse(displayOrder) - int.Parse(newDisOrder)) > 0)
                    {
                        lbFavouriteSequence.Items.RemoveAt(int.Parse(displayOrder) - 1);
                        lbFavouriteSequence.Items.Insert(int.Parse(newDisOrder) - 1, dummy);
                    }
                    btAdd.Enabled = true;
                }
                Session["ErrorPosition"] = "After call to fillCombo()";
                // Selecting the first item gives btnUpdateDisp_Click a selection to read.
                lbFavouriteSequence.SelectedIndex = 0;
            }
            // oldItem is null unless the query string path ran, in which case the concatenation
            // adds nothing.
            valuesBeforeOperation = "Before Changes in Item Sequence with Item" + oldItem;
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("FavouriteSequence.aspx.cs:In Page_Load() Function", err.ToString());
        }
    }
    /// <summary>
    /// Moves are made only in the list box; nothing is stored until btAdd_Click runs.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbFavouriteSequence, true);
        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbFavouriteSequence, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
    }
    protected void btAdd_Click(object sender, EventArgs e)
    {

        Session["ErrorLocation"] = "Error in FavouriteSequence.aspx.cs:In btAdd_Click()";
        Session["ErrorPosition"] = "Before Updation in FavouriteReportUsers Table";

        //----------------------------------- This is for first Time Save--------------------             
        maxCount = 0;
        // Compute returns DBNull when the table has no rows, which leaves maxCount at 0 and
        // firstAdd at 1.
        object lengt = dtFavUSers.Compute("Max(DisplayOrder)", string.Empty);

        if (lengt != DBNull.Value)
        {
            maxCount = (int.Parse(lengt.ToString()));
        }

        firstAdd = (int)(maxCount + 1);

        int DisOrder = 1;

        conn = new OdbcConnection(strConn);

        try
        {
            conn.Open();

            // Item i gets order i+1, so a list of C,A,B stores C=1, A=2, B=3. Every link row that
            // matches the item's id and this user gets the same number. An item with no link row
            // changes nothing but still uses up a number.
            for (int i = 0; i < lbFavouriteSequence.Items.Count; i++)
            {
                // One audit entry is written before and one after each item, stamped as MM/dd/yyyy
                // hh:mm:ss.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                DataRow[] dr = dtFavUSers.Select("favouriteid='" + lbFavouriteSequence.Items[i].Value + "' and userid='" + UserId + "' ");

                foreach (DataRow drr in dr)
                {
                    drr["Displayorder"] = DisOrder;
                }

                dtFavUSers.AcceptChanges();

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                DisOrder++;
            }
            // The whole table is written back, with other users' rows unchanged. fillCombo then
            // rebuilds the titles so they show the new numbers.
            dtFavUSers.WriteXml(strTORVOLORMailerPath + "//FavouriteReportUsers.xml");
            fillCombo();
        }

        catch (OdbcException err)
        {
            exp.WriteToLog("FavouriteSequence.aspx.cs:In btAdd_Click() Function", err.ToString());
        }
        finally
        {

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        lbFavouriteSequence.SelectedIndex = 0;
    }
    protected void btnUpdateDisp_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in FavouriteSequence.aspx.cs:In btnUpdateDisp_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        DataRow[] dr;

        // The selected text still ends in " (n)". It matches because fillCombo stored the suffixed
        // titles in the session table.
        string Lb = lbFavouriteSequence.Items[lbFavouriteSequence.SelectedIndex].Text;

        conn = new OdbcConnection(strConn);

        try
        {
            // Taken from Session because fillCombo runs only on the first load and this request
            // never fills the field.
            dtFavSeq = (DataTable)Session["dtFavSeq"];
            // Single quotes are doubled so the title can sit inside the filter's quoted literal.
            dr = dtFavSeq.Select("ReportTitle='" + Lb.Replace("'", "''") + "' ");

            Session["ErrorPosition"] = "After cmd.ExecuteReader()";

            if (dr.Length > 0)
            {
                favouriteId = dr[0]["id"].ToString();
                DispOrder = dr[0]["ReportTitle"].ToString();
                // The text after the last "(" with ")" trimmed is the current position, so "Sales
                // Summary (3)" gives "3". With no match, both values stay null and the URL carries
                // empty values.
                DispOrder = DispOrder.Substring(DispOrder.LastIndexOf('(') + 1).TrimEnd(')');
                
            }
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("FavouriteSequence.aspx.cs:In btnUpdateDisp_Click() Function", err.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        string s1 = "FavouriteSequenceOrder.aspx?DispOrder=" + DispOrder + "&favouriteId=" + favouriteId;
        
        // Opens FavouriteSequenceOrder.aspx in a 500x400 window named AddDisplayOrder and focuses
        // it.
        string cmdText = "<Script language=javascript>mywin=window.open('','AddDisplayOrder','status=no,scrollbars=0,width=500,height=400,location=centre');mywin.location.href='" + s1 + "';mywin.focus();</script>";
        Response.Write(cmdText);

      
    }
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in FavouriteSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding lbFavouriteSequence";
        try
        {
                // Projects Id and ReportTitle from every report row. The first link row for this
                // user adds " (DisplayOrder)" to the title; reports with no link keep the plain
                // title.
                dtFavSeq = dtFav.DefaultView.ToTable(false, "Id", "ReportTitle");
                for (int i = 0; i < dtFavSeq.Rows.Count; i++)
                {
                    DataRow[] dr = dtFavUSers.Select("FavouriteId='" + dtFavSeq.Rows[i]["Id"] + "' and UserId='" + UserId + "'");
                    
                    if (dr.Length > 0)
                        dtFavSeq.Rows[i]["ReportTitle"] = dtFavSeq.Rows[i]["ReportTitle"] + " (" + dr[0]["DisplayOrder"] + ")";
                }
                dtFavSeq.AcceptChanges();
                lbFavouriteSequence.DataSource = dtFavSeq;
                lbFavouriteSequence.DataTextField = "ReportTitle";
                lbFavouriteSequence.DataValueField = "id";
                lbFavouriteSequence.DataBind();
                Session["dtFavSeq"] = dtFavSeq;
                Session["ErrorPosition"] = "After binding lbFavouriteSequence";
        }

        catch (OdbcException err)
        {
            exp.WriteToLog("FavouriteSequence.aspx.cs:In fillCombo() Function", err.ToString());
        }
    }
    /// <summary>
    /// TableName is run as the SELECT text and also names the filled table. CommandTimeout 0 waits
    /// without limit. On an OdbcException the error is logged and the DataSet is returned, possibly
    /// with no tables.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName)
    {
        Session["ErrorLocation"] = "Error in FavouriteSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet DropDownDS = new DataSet();
        OdbcConnection objcon = new OdbcConnection(connectionString);
        try
        {
            objcon.Open();
            string SelectQ = TableName;
            OdbcDataAdapter da = new OdbcDataAdapter(SelectQ, objcon);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(DropDownDS, TableName);
            Session["ErrorPosition"] = "After da.Fill()";

        }
        catch (OdbcException err)
        {
            exp.WriteToLog("FavouriteSequence.aspx.cs:In FillDropDown() Function", err.ToString());
        }
        finally
        {
            if (objcon.State == ConnectionState.Open)
            {
                objcon.Close();
            }
        }
        return DropDownDS;
    }
}
