/*
 * Backs a page that edits or deletes one saved favourite report, which is kept both in XML files
 * read through ImportXmlData and in database tables reached over ODBC. Page_Load runs on every
 * request before any handler: it reads both XML lists, finds the favourite named by the
 * query-string Id and puts its database id, control id, title and list into Session. On the first
 * request it also fills every control from the stored values. btUpdate_Click and btDelete_Click
 * read those Session values back and rewrite the favourite, its user rows, its tile entry and its
 * access rights. The check-box, grid and list handlers keep the selected-user list box in step
 * with the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using CLImport;
using System.Drawing.Imaging;

/// <summary>
/// THis class is used to update favourite report.
/// </summary>
public partial class EditFavorites : System.Web.UI.Page
{
    #region Variables Declaration

    /// <summary>
    /// Filled from the ConnectionString app setting in Page_Load; the data adapters in later
    /// handlers use it, so they depend on Page_Load having run first in the same request.
    /// </summary>
    private String connectionString;
    private GenClass genClass = new GenClass();
    private Export exp = new Export();
    private AreaTree auditTrail = new AreaTree();
    /// <summary>
    /// Id is the favourite key from the query string and is matched against the XML entries. UserId
    /// is the logged-in user from Session. Frequncy holds the stored frequency value only on the
    /// first request.
    /// </summary>
    private String Id, UserId, Frequncy;
    /// <summary>
    /// Comma-separated day values. On the first request Page_Load fills it from the stored
    /// favourite. On a postback it starts empty, so btUpdate_Click builds it only from the days
    /// ticked in chkDay.
    /// </summary>
    private string strDayFrequency = string.Empty;
    /// <summary>
    /// Holds the stored send-mail-as value for display. On update it holds the value about to be
    /// saved: the radio-list value, "1" for body, "2" for attachment, or the literal text "NULL".
    /// </summary>
    private string selectedSendMailAs = "";
    private string strTORVOLORMailerPath = "";
    private String AssignId;
    // declare String objects
    private string str = "";
    private string strreporttittle = string.Empty;    
    // declare tring objects
    private string txtCriteria = string.Empty;
    /// <summary>
    /// Database id of the favourite, taken from Session["favouriteid"]; every SQL update and delete
    /// for the favourite uses it, while the XML calls use Id.
    /// </summary>
    private string strfavouriteid = string.Empty;
    private string strid = string.Empty;    
    // declare all classes with object
    private CLImport.ImportXmlData.FavouriteReportUsers objFavouriteReportUsers = new CLImport.ImportXmlData.FavouriteReportUsers();
    CLImport.ImportXmlData objImportXML = new CLImport.ImportXmlData();
    /// <summary>
    /// All favourite reports read from the XML file on each request; Page_Load also stores the list
    /// in Session for ChkDuplicateReportTitle.
    /// </summary>
    List<ImportXmlData.FavouriteReport> objFavouriteList = new List<CLImport.ImportXmlData.FavouriteReport>();
    /// <summary>
    /// Every favourite-user entry from the XML file, read in Page_Load before any XML deletes made
    /// later in the same request, so btUpdate_Click still sees the old entries when it works out
    /// display order.
    /// </summary>
    List<CLImport.ImportXmlData.FavouriteReportUsers> objFavReportUsersList = new List<CLImport.ImportXmlData.FavouriteReportUsers>();        
    /// <summary>
    /// Count set by ChkDuplicateReportTitle; btUpdate_Click saves only when it is exactly 1.
    /// </summary>
    private int introwno;    
    private OdbcDataReader rdr;
    private OdbcConnection conn;
    private string DefaultTileColor = "";
    private DataTable dtFav;
    private DataTable dtFavUSers;
    private int minPollingLimit;
    private int maxPollingLimit;
    /// <summary>
    /// Exposes the polling limits that Page_Load reads from the settings table on every request.
    /// </summary>
    public int MinPollingLimit
    {
        get { return minPollingLimit; }
        set { minPollingLimit = value; }
    }
    public int MaxPollingLimit
    {
        get { return maxPollingLimit; }
        set { maxPollingLimit = value; }
    }
    #endregion

    #region protected

    
    /// <summary>
    /// Runs on every request, so the settings, XML lists and Session keys it sets are in place
    /// before any button or selection handler runs.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        // The list is saved to Session so that a later postback can read the same list in
        // ChkDuplicateReportTitle.
        objFavouriteList = objImportXML.ReadToFavouriteReportXml();
        Session["objFavouriteList"] = objFavouriteList;
        objFavReportUsersList = objImportXML.ReadToFavouriteReportUsersXml();
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // The connection is opened once here for the settings and id lookups and closed again
        // before any control binding.
        conn     =   new System.Data.Odbc.OdbcConnection (System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
OdbcCommand cmd=new OdbcCommand("select name from settings where id='SAPLMAILERPATH'",conn);
        conn.Open();
        strTORVOLORMailerPath=cmd.ExecuteScalar().ToString(); 
        
	
        cmd = new OdbcCommand("select name from settings where id='MinPollingLimitInMIN'", conn);
        // Each polling limit is stored as text in the settings table and converted with
        // Convert.ToInt32, so a value that is not a number throws here on every request.
        minPollingLimit=Convert.ToInt32(cmd.ExecuteScalar().ToString());
        cmd = new OdbcCommand("select name from settings where id='MaxPollingLimitInMIN'", conn);
        maxPollingLimit=Convert.ToInt32(cmd.ExecuteScalar().ToString());
        
        UserId = (string)Session["UserId"];
        // Id comes straight from the query string; a request without it makes Id.Equals below
        // throw.
        Id = Request.QueryString["Id"];
        string strCount = "";
        object ControlId = "";
        // Every favourite with a matching Id is visited, so if several entries share the Id, the
        // last one supplies the title, control id and criteria.
        for (int i = 0; i < objFavouriteList.Count; i++)
        {
            if (Id.Equals(objFavouriteList[i].Id))
            {
                strreporttittle = objFavouriteList[i].ReportTitle;
                strCount = objFavouriteList[i].Id;
                ControlId = objFavouriteList[i].ControlId;
                Session["ControlId"] = ControlId;
                txtCriteria = objFavouriteList[i].Criteria;
            }
        }

        // Looks the favourite up in the database by title. Its id becomes Session["favouriteid"],
        // the key used by the update and delete handlers.
        string str = "select id from FAVOURITEREPORT WHERE ReportTitle = '" + EscapeSql(strreporttittle) + "'";
        OdbcCommand cmd_existingTile = new OdbcCommand(str, conn);
        strCount = (string)cmd_existingTile.ExecuteScalar();
        Session["favouriteid"] = strCount;
        // If no row matches the title alone, it tries again with both the current user and the
        // title; if that also finds nothing, Session["favouriteid"] stays null or empty.
        if (string.IsNullOrEmpty(strCount))
        {
            str = "select distinct id from FavouriteReport where UserId='" + EscapeSql(UserId) + "' and ReportTitle ='" + EscapeSql(strreporttittle) + "'  ";
            OdbcCommand cmd1 = new OdbcCommand(str, conn);
            object ivalue = cmd1.ExecuteScalar();
            if ((ivalue != null) && (ivalue != System.DBNull.Value))
            {
                strCount = cmd1.ExecuteScalar().ToString();
                Session["favouriteid"] = strCount;
                str = "select distinct controlid from FavouriteReport where id='" + EscapeSql(strCount) + "' ";
                OdbcCommand cmd2 = new OdbcCommand(str, conn);
                ivalue = cmd2.ExecuteScalar();
                if ((ivalue != null) && (ivalue != System.DBNull.Value))
                {
                    ControlId = cmd2.ExecuteScalar();
                }
            }
        }
        conn.Close();

        // ControlId starts as an empty string and stays that way when no XML entry matches;
        // control id 501 in either text form reveals the sales-criteria button.
        if (ControlId != null)
        {
            if (ControlId.ToString().Equals("501") || ControlId.ToString().Equals("501.000"))
            {
                btUpdateSalesCriteria.Visible = true;
            }
        }

        // Everything below fills the form only on the first request. On a postback the controls
        // keep their posted values.
        if (!IsPostBack)
        {

            DataSet ds = new DataSet();
            string query = "select distinct Day from pdate order by Day";
            OdbcDataAdapter adp = new OdbcDataAdapter(query, connectionString);
            adp.Fill(ds);
            chkDay.DataSource = ds;
            chkDay.DataTextField = "Day";
            chkDay.DataValueField = "Day";
            chkDay.DataBind();



            // The outer loop visits every favourite. Only an entry whose Id matches fills the
            // detailed fields, but for control id 500 the else branch runs once per entry and
            // writes the same title and criteria each time.
            foreach (ImportXmlData.FavouriteReport objFavoutite in objFavouriteList)
            {
                if (!ControlId.ToString().Equals("500.000") && !ControlId.ToString().Equals("500"))
                {


                    if (Id.Equals(objFavoutite.Id))
                    {
                        // Criteria is read as a series of "name:value" pairs separated by spaces,
                        // and is padded with a space at each end so the first and last segments
                        // both contain a space. For example " Region:North Month:Jan " splits into
                        // " Region", "North Month" and "Jan ". The loop then builds the text "
                        // Region : North\n Month : Jan\n".
                        string crit = " " + objFavoutite.Criteria.ToString() + " ";
                        string sCrit = crit.ToString();

                        string[] arrCrit = sCrit.Split(':');
                        string strcriteriaval = "", strCriteriaMulti = "";

                        for (int stridx = 0; stridx < arrCrit.Length; stridx++)
                        {
                            string b = arrCrit[stridx].ToString();
                            // pre is the part of the segment before its last space, which is the
                            // value that belongs to the previous name. A segment with no space
                            // makes LastIndexOf return -1 and Substring throw.
                            string pre = b.Substring(0, b.LastIndexOf(' '));

                            if (strcriteriaval != "")
                            { strCriteriaMulti = strCriteriaMulti + strcriteriaval + " : " + pre + "\n"; }
                            strcriteriaval = arrCrit[stridx].ToString();
                            // Keeps the part of the segment from its last space onward, including
                            // that space, as the next name. For the last segment this is only the
                            // padding space, which is never appended.
                            strcriteriaval = strcriteriaval.Substring(strcriteriaval.LastIndexOf(' '), (strcriteriaval.Length - strcriteriaval.LastIndexOf(' ')));



                        }

                        txtMultiCriteria.Text = strCriteriaMulti.ToString();
                        
                        Session["ReportTitle"] = objFavoutite.ReportTitle.ToString();
                        pridaTia.Text = (objFavoutite.ReportTitle.ToString());
                        cmbFormat.SelectedValue = objFavoutite.Format.ToString();
                        cmbAction.SelectedValue = objFavoutite.Action.ToString();


                        // The stored flags may be either "0"/"1", as written to XML by
                        // btUpdate_Click, or "False"/"True", as written to SQL; any other text
                        // leaves the check box unchanged.
                        if (objFavoutite.ExecutePerUser.ToString() != null)
                        {
                            String strExecPUSR = objFavoutite.ExecutePerUser.ToString();
                            if (strExecPUSR == "0" || (strExecPUSR.ToUpper().Equals("FALSE")))
                            {
                                chkExecPerUser.Checked = false;
                            }
                            else if (strExecPUSR == "1" || (strExecPUSR.ToUpper().Equals("TRUE")))
                            {
                                chkExecPerUser.Checked = true;
                            }
                        }

                        if (objFavoutite.IsCompanyDashboard.ToString() != null)
                        {
                            String strExecPUSR = objFavoutite.IsCompanyDashboard.ToString();
                            if (strExecPUSR == "0" || (strExecPUSR.ToUpper().Equals("FALSE")))
                            {
                                chkIsCompanyDashboard.Checked = false;
                            }
                            else if (strExecPUSR == "1" || (strExecPUSR.ToUpper().Equals("TRUE")))
                            {
                                chkIsCompanyDashboard.Checked = true;
                            }
                        }



                        selectedSendMailAs = objFavoutite.SendMailAs.ToString();

                        AssignId = objFavoutite.UserId.ToString();
                        if (objFavoutite.DayFrequency != "" && objFavoutite.DayFrequency != null)
                        {
                            strDayFrequency = objFavoutite.DayFrequency.ToString();
                        }

                        Frequncy = objFavoutite.Frequency.ToString();

                        cmbSendAt.SelectedValue = objFavoutite.SendAt.ToString();
                        // SendAt decides which controls show the schedule: 0 means a single send
                        // time in txtSendAt, 1 means polling between a start and end time, and any
                        // other value hides both panels and clears the fields.
                        if (Convert.ToInt32(objFavoutite.SendAt) == 0)
                        {
                            if (!string.IsNullOrEmpty(objFavoutite.TimeFrequency))
                            {
                                txtSendAt.Text = objFavoutite.TimeFrequency.ToString();
                            }
                        }
                        else if (Convert.ToInt32(objFavoutite.SendAt) == 1)
                        {
                            Mail.Style.Add("display", "block");
                            None.Style.Add("display", "none");
                            String StartEndTime = objFavoutite.StartEndTime.ToString();

                            // StartEndTime is saved by btUpdate_Click as start + "-" + end.
                            // Dropping the last 6 characters gives the start and taking the last 5
                            // gives the end, so "09:00-18:00" becomes "09:00" and "18:00". This
                            // assumes the end time is exactly five characters long.
                            String First8Char = StartEndTime.Substring(0, StartEndTime.Length - 6);
                            String Last5Char = StartEndTime.Substring(StartEndTime.Length - 5, 5);



                            txtStartTime.Text = First8Char;
                            txtEndTime.Text = Last5Char;
                            txtPollingminutes.Text = objFavoutite.TimeFrequency.ToString();
                        }
                        else
                        {
                            Mail.Style.Add("display", "none");
                            None.Style.Add("display", "none");
                            txtSendAt.Text = string.Empty;
                            txtStartTime.Text = string.Empty;
                            txtEndTime.Text = string.Empty;
                            txtPollingminutes.Text = string.Empty;
                        }
                    }
                }
              

                else
                {
                    // For control id 500 the form only shows the title and the raw criteria text;
                    // the controls are locked further down.
                    pridaTia.Text = strreporttittle;
                    txtTitleAlias.Text = strreporttittle;
                    txtMultiCriteria.Text=txtCriteria; 
                }
                

            }

            //if graph format is selected show graph type options.
            if (cmbFormat.SelectedValue == "5")
            {
                rdoBtnBarGraph.Visible = true;
                rdoBtnLineGraph.Visible = true;
                rdoBtnPieGraph.Visible = true;
            }
            else
            {
                rdoBtnBarGraph.Visible = false;
                rdoBtnLineGraph.Visible = false;
                rdoBtnPieGraph.Visible = false;
            }

            // A company-dashboard favourite locks the delivery options and clears the action and
            // frequency selections, the same as chkIsCompanyDashboard_CheckedChanged does.
            if (chkIsCompanyDashboard.Checked == true)
            {
                cmbFormat.Enabled = false;
                cmbFrequency.Enabled = false;
                cmbAction.Enabled = false;
                ChkIsPreProcessed.Enabled = false;
                ChkIsDashboard.Enabled = false;
                rdoBtnBarGraph.Enabled = false;
                rdoBtnLineGraph.Enabled = false;
                rdoBtnPieGraph.Enabled = false;
                rbtlAttachment.Enabled = false;
                rbtlBody.Enabled = false;

                cmbAction.SelectedIndex = -1;
                cmbFrequency.SelectedIndex = -1;
                cmbAction.SelectedIndex = -1;

            }

            // Control id 500 locks almost every field, including the title, alias, schedule and
            // user selection, and clears the action and frequency selections.
            if (ControlId.ToString().Equals("500.000") || ControlId.ToString().Equals("500"))
            {

                pridaTia.Enabled = false;
                txtTitleAlias.Enabled = false;
                txtSendAt.Enabled = false;
                cmbFormat.Enabled = false;
                cmbFrequency.Enabled = false;
                cmbAction.Enabled = false;
                cmbSendAt.Enabled = false;
                ChkIsPreProcessed.Enabled = false;
                ChkIsDashboard.Enabled = false;
                chkAllRights.Enabled = false;
                chkExecPerUser.Enabled = false;
                rdoBtnBarGraph.Enabled = false;
                rdoBtnLineGraph.Enabled = false;
                rdoBtnPieGraph.Enabled = false;
                rbtlAttachment.Enabled = false;
                rbtlBody.Enabled = false;
                rblShowFavtAs.Enabled = false;

                cmbAction.SelectedIndex = -1;
                cmbFrequency.SelectedIndex = -1;
                cmbAction.SelectedIndex = -1;
                chkIsCompanyDashboard.Enabled = false;
            }

            // Skipped when one of the locks above has cleared the action. Otherwise it reuses the
            // action handler with null arguments to set up the frequency box, then shows the
            // send-as choice that fits the action.
            if (cmbAction.SelectedIndex != -1)
            {
                cmbAction_SelectedIndexChanged(null, null);
                if (cmbAction.SelectedValue == "0")
                {
                    rblShowFavtAs.Visible = true;
                    rbtlBody.Visible = false;
                    rbtlAttachment.Visible = false;
                    // With action "0" the stored send-as value selects the radio-list item; with
                    // any other action "1" ticks body and "2" ticks attachment.
                    rblShowFavtAs.SelectedValue = selectedSendMailAs;
                }
                else
                {
                    rblShowFavtAs.Visible = false;
                    rbtlBody.Visible = true;
                    rbtlAttachment.Visible = true;

                    if (selectedSendMailAs == "1")
                    {
                        rbtlBody.Checked = true;
                    }
                    else if (selectedSendMailAs == "2")
                    {
                        rbtlAttachment.Checked = true;
                    }
                }

            }

            // Action "0" has no frequency, so the box is disabled and set to "-1". Otherwise the
            // stored frequency is restored and its handler is called so that the day list is shown
            // for value "8".
            if (cmbAction.SelectedValue == "0")
            {
                cmbFrequency.Enabled = false;
                cmbFrequency.SelectedValue = "-1";
            }
            else
            {
                cmbFrequency.SelectedValue = Frequncy;
                cmbFrequency_SelectedIndexChanged(null, null);
            }
// Ticks each stored day that exists in chkDay; stored values with no matching item are ignored.
if(strDayFrequency!=null && strDayFrequency!="")
{
            string[] arrDayFrequency = strDayFrequency.Split(',');

            for (int i = 0; i < arrDayFrequency.Length; i++)
            {
                ListItem item = chkDay.Items.FindByValue(arrDayFrequency[i].ToString());
                if (item != null)
                {
                    item.Selected = true;
                }
            }
}
            
            // Fill alias text.
            string subId = "";
            // Builds the CONTROLMASTER menu id as "05.<n>.00". For a 15-character Id such as
            // "000000000000005", the number 5 is short, so the last two characters are used and
            // give "05.05.00". For "000000000000123" the else branch gives "05.123.00".
            if (System.Convert.ToString(Int32.Parse(Id)).Length <= 2)
            {
                subId = "05." + Id.Substring(13, 2) + ".00";
            }
            else
               
            {
                subId = "05." + System.Convert.ToString(Int32.Parse(Id)) + ".00";
            }


            // The lookup is narrowed by title when Session holds one; the title was put there by
            // the matching favourite above.
            if (Session["ReportTitle"] != null)
                
            {
                this.str = "SELECT Alias from CONTROLMASTER WHERE MENUID ='" + subId + "' and NAME = '" + EscapeSql(Session["ReportTitle"].ToString()) + "'";
            }
            else
            {
                this.str = "SELECT Alias from CONTROLMASTER WHERE MENUID ='" + subId + "' ";
            }

            string strAlias;
            strAlias = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], this.str);
            // A non-empty alias from CONTROLMASTER wins; otherwise the alias box falls back to the
            // report title.
            if (strAlias != "")
            {
                txtTitleAlias.Text = strAlias;
            }
            else
            {
                if (Session["ReportTitle"] != null)
                {
                    txtTitleAlias.Text = Session["ReportTitle"].ToString();
                }
                else
                {
                    txtTitleAlias.Text = strAlias;
                }
            }
            try
            {
                DataSet clsDS = new DataSet();



                // The SQL CASE turns the user type codes 0, 1, 2 and 6 into display names and
                // leaves out types 3, 4 and 5; the value of each item is the type code.
                clsDS = genClass.FillCombo(connectionString, "", " SELECT distinct(  CASE      WHEN type ='0' THEN'ADMIN'     WHEN type = '1'THEN 'LOCAL Admin'     WHEN type ='2' THEN  'USER'     WHEN type ='6' THEN   'OTHER'  END     )as Name,type as TYPE    from USERMASTER where TYPE NOT IN(3,4,5)");
                ddlUserType.DataSource = clsDS;
                ddlUserType.DataTextField = "Name";
                ddlUserType.DataValueField = "TYPE";
                ddlUserType.DataBind();
                // Index 0 is the "Select Type" placeholder, which ddlUserType_SelectedIndexChanged
                // treats as "all types".
                ddlUserType.Items.Insert(0, "Select Type");
                ddlUserType.SelectedIndex = 0;

                DataSet clsDS1 = new DataSet();

                //Fill Users
                query = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren('" + EscapeSql(UserId) + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by USERNAME";

                // Each grid row's Name has the form "USERNAME- USERCODE", which the parsing below
                // and in the check-box handlers depends on.
                OdbcDataAdapter cmd1 = new OdbcDataAdapter(query, connectionString);
                // A CommandTimeout of 0 lets the fill wait with no time limit.
                cmd1.SelectCommand.CommandTimeout = 0;
                cmd1.Fill(clsDS1, "AllUser");
                cmd1.Dispose();
                grdControl.DataSource = clsDS1.Tables["AllUser"];
                grdControl.DataBind();
             
                Session["ErrorPosition"] = "After Filling DataSet CONTROLMASTER";
                // Bind User
             //Get Favorite user sent by mails 

               foreach (ImportXmlData.FavouriteReportUsers objFavouriteReportUsers in objFavReportUsersList)
                {
                    

                    // For each stored user of this favourite, the matching grid row is ticked and
                    // the user is added to the list box. The graph type and pre-processed flag are
                    // taken from each such entry, so the last one read wins.
                    if (Id.Equals(objFavouriteReportUsers.FavouriteId))
                    {
                        
                        for (int i = 0; i < grdControl.Items.Count; i++)
                        {
                            // Expects the check box to be the second control in the first cell of
                            // each grid row, as laid out in the page markup.
                            CheckBox cb = (CheckBox)grdControl.Items[i].Cells[0].Controls[1];
                            string strId = objFavouriteReportUsers.UserId;
                            // The user code is the text after the "- " separator. The display name
                            // is the text with its last 17 characters removed, which are the
                            // separator plus a 15-character code.
                            string strcb = cb.Text.Substring((cb.Text.IndexOf('-') + 2));
                            string strname = cb.Text.Substring(0,(cb.Text.Length-17));

                            if (strId == strcb)
                            {
                                cb.Checked = true;
                                lsbxUsers.Items.Add(new ListItem(strname, strcb));
                            }
                        }

                        // "Table" marks a dashboard favourite and ticks ChkIsDashboard instead of
                        // a graph button; other values tick the matching graph button.
                        if (!string.IsNullOrEmpty(objFavouriteReportUsers.GraphType))
                        {
                            string strGraphType = objFavouriteReportUsers.GraphType.ToString();
                            if (strGraphType == "Line")
                            {
                                rdoBtnLineGraph.Checked = true;

                            }
                            else if (strGraphType == "Bar")
                            {
                                rdoBtnBarGraph.Checked = true;
                            }
                            else if (strGraphType == "Pie")
                            {
                                rdoBtnPieGraph.Checked = true;
                            }
                            else if (strGraphType == "Table")
                            {
                                ChkIsDashboard.Checked = true;
                            }

                        }

                        if (objFavouriteReportUsers.IsPreProcessed.ToString() == "1")
                        {
                            ChkIsPreProcessed.Checked = true;
                        }
                        else
                        {
                            ChkIsPreProcessed.Checked = false;
                        }
                    }
                  
             }

            }
            catch (OdbcException ex)
            {
                // Only ODBC errors from the user lists are logged; the page still renders without
                // them.
                exp.WriteToLog("EditFavorites.aspx.cs:Page_Load()", ex.ToString());
            }
        }
    }
    
    protected void btCancel_Click(object sender, EventArgs e)
    {
       // Closes the pop-up window in the browser; nothing is saved.
       Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    /// <summary>
    /// if select selectedindexchanges combofrequency disable
    /// </summary>
    protected void cmbAction_SelectedIndexChanged(object sender, EventArgs e)
    {
        // When the action is "1", frequency is editable. Any other action disables it and selects
        // the first item. With no action selected nothing changes.
        if(cmbAction.SelectedIndex!=-1)
        { 
        string strAction = cmbAction.SelectedValue.ToString();
        if (strAction == "1")
        {
            cmbFrequency.Enabled = true;
        }
        else
        {
            cmbFrequency.Enabled = false;
            cmbFrequency.SelectedIndex = 0;             
        }
        }
    }

    /// <summary>
    /// this function called in update to ckeck title
    /// </summary>
    public void ChkDuplicateReportTitle()
    {
        
        // Reloads UserId from Session because a postback gets a new page instance.
        UserId = string.Empty;
        if (Session["UserId"] != null)
        {
            UserId = Session["UserId"].ToString();
        }
        strid = (string)Session["favouriteid"];
        int cntrow = 0;
        // Uses the list that Page_Load stored in Session during this request.
        objFavouriteList = (List<ImportXmlData.FavouriteReport>)Session["objFavouriteList"];
        for (int i = 0; i < objFavouriteList.Count; i++)
        {
            // Counts the entries that have this favourite's Id or the title now typed. When the
            // title is unchanged, the current entry matches both tests but is counted only once,
            // so the count is 1. Reusing another favourite's title raises it to 2.
            if (Id.Equals(objFavouriteList[i].Id) || pridaTia.Text.Equals(objFavouriteList[i].ReportTitle))
            {
                cntrow++;
            }
        }
        introwno = cntrow;
    }

    /// <summary>
        /// for update 
        /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {

        string strIsPre = "";
        string  strGraphtype = "";
      
        string StrControlId = "";        
        string  strControlGroupId = "";
        string  StrControlIdDashboard = "";

        // A local connection used only by this update and closed in the finally block; it hides
        // the field of the same name.
        OdbcConnection conn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
              Favourite menuclass = new Favourite();
        string strDashboard = string.Empty;
        try
        {
            ChkDuplicateReportTitle();
       
            // Any count other than 1 skips the whole update and shows the "already exists"
            // message.
            if (introwno == 1)
            {
                strfavouriteid = string.Empty;
                strfavouriteid = (string)Session["favouriteid"];

                StrControlId = (string)Session["ControlId"];
                ImportXmlData.FavouriteReport objFavouriteReport = new CLImport.ImportXmlData.FavouriteReport();
                ImportXmlData.FavouriteReportUsers objFavouriteReportUsers = new CLImport.ImportXmlData.FavouriteReportUsers();
                string strFormat = "";  
                // Ticking dashboard forces format "5", whatever format is selected.
                if (ChkIsDashboard.Checked)
                {
                    strFormat = "5";
                }
                else
                {
                    strFormat = cmbFormat.SelectedValue;
                }


                auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating FAVOURITEREPORT", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                conn.Open();

                // The default tile colour is read here, before any insert into ControlMaster that
                // uses it.
                OdbcCommand cmd_defaultcol=new OdbcCommand("select name from settings where id='DefaultTileColor'",conn);
                DefaultTileColor=cmd_defaultcol.ExecuteScalar().ToString();

                if (cmbAction.SelectedValue == "0")
                {
                    selectedSendMailAs = rblShowFavtAs.SelectedValue;
                }
                else if (rbtlBody.Checked == true)
                {
                    selectedSendMailAs = "1";
                }
                else if (rbtlAttachment.Checked == true)
                {
                    selectedSendMailAs = "2";
                }
                else
                {
                    selectedSendMailAs = "NULL";
                }



                DateTime dtExecOn = new DateTime();

                // The SQL row gets yesterday's date as ExecutedOn, while the XML entry gets
                // today's date.
                dtExecOn = DateTime.Today.AddDays(-1);

                // For frequency "8" the ticked days are joined with commas, and the trailing comma
                // is cut off, so Mon and Wed give "Mon,Wed".
                if (cmbFrequency.SelectedValue == "8")
                {
                    foreach (ListItem li in chkDay.Items)
                    {
                        if (li.Selected)
                        {
                            strDayFrequency = strDayFrequency + li.Value + ",";
                        }
                    }
                    if (strDayFrequency.Length > 0)
                    {
                        strDayFrequency = strDayFrequency.Substring(0, strDayFrequency.Length - 1);
                    }
                }
                string strExecPUSR = "";
                string strCompDsb = "";


                if (chkExecPerUser.Checked == true)
                {
                    strExecPUSR = "1";

                }
                else
                {
                    strExecPUSR = "0";
                }


                if (chkIsCompanyDashboard.Checked == true)
                {
                    strCompDsb = "1";

                }
                else
                {
                    strCompDsb = "0";
                }

                // Frequency "8" with no days ticked stops the save and shows a message; nothing
                // has been written yet at this point.
                if (cmbFrequency.SelectedValue == "8" && strDayFrequency.Length == 0)
                {
                    lblErrorMsg.Text = "Please select Days for report.";
                }
                else
                {
                    string sqlStr1 = "";
                    objFavouriteList = objImportXML.ReadToFavouriteReportXml();

                    objFavouriteReport.Id = Id;
                    objFavouriteReport.UserId = UserId;
                    objFavouriteReport.ReportTitle = pridaTia.Text;
                    objFavouriteReport.Format = strFormat;
                    objFavouriteReport.Action = cmbAction.SelectedValue.ToString();
                    objFavouriteReport.Frequency = cmbFrequency.SelectedValue.ToString();
                    objFavouriteReport.ExecutedOn = System.DateTime.Now.ToString("dd/MMM/yyyy");
                    objFavouriteReport.ExecutePerUser = strExecPUSR;
                    objFavouriteReport.IsCompanyDashboard = strCompDsb;
                    objFavouriteReport.SendMailAs = selectedSendMailAs;
                    objFavouriteReport.DayFrequency = strDayFrequency;
                    // Only the schedule fields that belong to the chosen send-at mode are saved;
                    // for any mode other than 0 or 1, SendAt is stored as "-1" and the time fields
                    // are emptied.
                    if (Convert.ToInt32(cmbSendAt.SelectedValue) == 0) // send at a particular time(user specified)
                    {
                        objFavouriteReport.SendAt = cmbSendAt.SelectedValue.ToString();
                        objFavouriteReport.TimeFrequency = txtSendAt.Text;
                        objFavouriteReport.StartEndTime = "";
                    }
                    else if (Convert.ToInt32(cmbSendAt.SelectedValue) == 1)// polling
                    {
                        objFavouriteReport.SendAt = cmbSendAt.SelectedValue.ToString();
                        objFavouriteReport.TimeFrequency = txtPollingminutes.Text; ;
                        objFavouriteReport.StartEndTime = txtStartTime.Text + "-" + txtEndTime.Text;
                    }
                    else
                    {
                        objFavouriteReport.SendAt = "-1";
                        objFavouriteReport.TimeFrequency = "";
                        objFavouriteReport.StartEndTime = "";
                    }
                    objFavouriteReport.CriteriaControlValue = "";
                    // The XML entry is matched by Id, while the SQL update below is matched by the
                    // database id held in Session.
                    objImportXML.updateXmlNodeFavouriteReport("FavouriteReport.xml", objFavouriteReport);


                    // The SQL row gets the check-box booleans as "True"/"False", while the XML
                    // entry above gets "1"/"0"; Page_Load reads either form.
                    sqlStr1 = "UPDATE FAVOURITEREPORT SET REPORTTITLE='" + EscapeSql(pridaTia.Text) + "', FORMAT = '" + EscapeSql(strFormat) + "', ACTION = '" + EscapeSql(cmbAction.SelectedValue.ToString()) + "', FREQUENCY = '" + EscapeSql(cmbFrequency.SelectedValue.ToString()) + "',ExecutePerUser='" + chkExecPerUser.Checked + "', IsCompanyDashboard='" + chkIsCompanyDashboard.Checked + "', SendMailAs = '" + EscapeSql(selectedSendMailAs) + "', ExecutedOn='" + dtExecOn.ToString("dd/MMM/yyyy") + "',DayFrequency='" + EscapeSql(strDayFrequency) + "' WHERE ID ='" + EscapeSql(strfavouriteid) + "'";
                    OdbcCommand cmd11 = new OdbcCommand(sqlStr1, conn);
                    cmd11.ExecuteNonQuery();
                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated FAVOURITEREPORT", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));






                    OdbcCommand cmd_delexec = new OdbcCommand();
                    cmd_delexec.Connection = conn;

                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // All user rows of the favourite are removed, in SQL and then in XML, and are
                    // then inserted again from the list box.
                    sqlStr1 = "DELETE FROM FavouriteReportUsers WHERE FavouriteId ='" + EscapeSql(strfavouriteid) + "'";
                    cmd_delexec.CommandText = sqlStr1;
                    cmd_delexec.ExecuteNonQuery();
                    foreach (ImportXmlData.FavouriteReportUsers objFavouriteReportUser in objFavReportUsersList)
                    {
                        if (Id.Equals(objFavouriteReportUser.FavouriteId))
                        {
                            objImportXML.deleteXmlNodeFavouriteReportUsersNew("FavouriteReportUsers.xml", objFavouriteReportUser.FavouriteId);
                        }
                    }

                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    Session["ErrorPosition"] = "After DELETE Query ";

                    // Favourites with control id 500 skip all the tile and access-rights changes
                    // to CONTROLMASTER.
                    if (!(StrControlId.ToString().Equals("500.000") || StrControlId.ToString().Equals("500")))
                    {
                        // Remove existing entry from Post Favourite Rep for same report.
                        sqlStr1 = "Delete postfavouritereportmaster where outputfilename like '%" + EscapeSql(Session["ReportTitle"].ToString()) + "%' and Executed='false' ";
                        cmd_delexec.CommandText = sqlStr1;
                        cmd_delexec.ExecuteNonQuery();
                        string subId = "";
                        // Same menu-id rule as in Page_Load, so the lookup finds the tile that
                        // Page_Load used for the alias.
                        if (System.Convert.ToString(Int32.Parse(Id)).Length <= 2)
                        {
                            subId = "05." + Id.Substring(13, 2) + ".00";
                        }
                        else
                        {
                            subId = "05." + System.Convert.ToString(Int32.Parse(Id)) + ".00";
                        }
                        sqlStr1 = "SELECT ID from CONTROLMASTER WHERE MENUID ='" + subId + "' and NAME = '" + EscapeSql(Session["ReportTitle"].ToString()) + "'";
                        // A non-empty result means the favourite already has a tile row in
                        // CONTROLMASTER.
                        StrControlIdDashboard=genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], sqlStr1);

                       


                     //strControlGroupId START
 OdbcCommand conId=new OdbcCommand("select max(id) from controlmaster",conn);
           string strGetConId=conId.ExecuteScalar().ToString();
            string strSubConId = strGetConId.Substring(0, 3);                    
           // The new group id is the first three characters of the largest control id, plus one.
           // For example "512.000" gives "513.000".
           strControlGroupId= Convert.ToString(Int32.Parse(strSubConId)+1)+".000" ;
           // An existing tile keeps its own id instead of the new one.
           if (StrControlIdDashboard != "") strControlGroupId = StrControlIdDashboard;
                        
	//strControlGroupId END
                        if (cmbAction.SelectedValue.ToString() != "1" && (StrControlIdDashboard == ""))
                        {
                            // Any action other than "1" needs a tile, so a new ControlMaster row
                            // is inserted when none exists.
                            sqlStr1 = "insert into ControlMaster(id,name,selected,url,menuid,TILE_COLOR,Alias) values('" + strControlGroupId + "','" + EscapeSql(pridaTia.Text) + "','False','NewWelcomeFavourite.aspx','" + subId + "','" + EscapeSql(DefaultTileColor) + "','" + EscapeSql(txtTitleAlias.Text) + "')";

                            menuclass.AddFavourite(connectionString, sqlStr1);
                        }

                        // Action "1" with an existing tile removes that tile row.
                        if (cmbAction.SelectedValue.ToString() == "1" && StrControlIdDashboard != "")
                        {
                            sqlStr1 = "Delete ControlMaster where Id='" + EscapeSql(StrControlIdDashboard) + "' and name='" + EscapeSql(pridaTia.Text) + "'";
                            menuclass.AddFavourite(connectionString, sqlStr1);
                        }
                        // Renames the tile and sets its alias. The row is found by the title
                        // stored in Session, so this must run before that title changes anywhere
                        // else.
                        sqlStr1 = "UPDATE CONTROLMASTER SET NAME='" + EscapeSql(pridaTia.Text) + "', ALIAS='" + EscapeSql(txtTitleAlias.Text) + "' WHERE MENUID ='" + subId + "' and NAME = '" + EscapeSql(Session["ReportTitle"].ToString()) + "'";
                        OdbcCommand cmd_ctlmst = new OdbcCommand(sqlStr1, conn);
                        cmd_ctlmst.ExecuteNonQuery();
                    }


                    // Every user in the list box gets a new user row, XML entry and access right.
                    // The procedure call and window close at the end of this loop also run once
                    // per user. An empty list box saves no users and leaves the window open.
                    for (int i = 0; i < lsbxUsers.Items.Count; i++)
                    {

                    string strPreProcessed = lsbxUsers.Items[i].Value.ToString();
                    // Graph type is kept from earlier users when format "5" has no graph button
                    // ticked, and stays empty for other formats unless dashboard is ticked.
                    if (strFormat == "5")
                    {
                        if (rdoBtnLineGraph.Checked)
                        {
                            strGraphtype = "Line";
                        }
                        else if (rdoBtnBarGraph.Checked)
                        {
                            strGraphtype = "Bar";
                        }
                        else if (rdoBtnPieGraph.Checked)
                        {
                            strGraphtype = "Pie";
                        }
                    }
                    if (ChkIsPreProcessed.Checked)
                    {
                        strIsPre = "1";
                    }
                    else
                    {
                        strIsPre = "0";
                    }
                    // Dashboard sets the graph type to "Table" and clears the dashboard flag on
                    // every FavouriteReportUsers row of the logged-in user before the new row is
                    // inserted.
                    if (ChkIsDashboard.Checked)
                    {
                        strGraphtype = "Table";
                        strDashboard = "1";
                        foreach (ImportXmlData.FavouriteReportUsers objFavouriteReportUser in objFavReportUsersList)
                        {
                            if (Id.Equals(objFavouriteReportUser.FavouriteId) && UserId.Equals(objFavouriteReportUser.UserId))
                            {
                                objFavouriteReportUser.IsDashboard = ChkIsDashboard.Checked.ToString();
                            }
                        }



                        string StrQuerynew = "update FavouriteReportUsers set isDashBoard='false' where USERID='" + EscapeSql(UserId) + "' and isDashBoard='true'";
                        cmd11 = new OdbcCommand(StrQuerynew, conn);
                        cmd11.ExecuteNonQuery();
                    }
                    else
                    {
                        strDashboard = "0"; ;
                    }
                    // A non-table row is placed after the highest display order found in the whole
                    // XML user list. For example, orders 1, 3 and 2 give 4, and no orders above 0
                    // give 1. "Table" rows always get 0.
                    int intDashboardOrder = 1;
                    if (strGraphtype != "Table")
                    {
                        int maxvalue = 0;
                        object minvalue = 0;
                        // minvalue ends up holding the largest DisplayOrder seen, not the
                        // smallest.
                        foreach (ImportXmlData.FavouriteReportUsers objFavouriteReportUser in objFavReportUsersList)
                        {
                            if (Convert.ToInt32(minvalue) < Convert.ToInt32(objFavouriteReportUser.DisplayOrder))
                            {
                                minvalue = objFavouriteReportUser.DisplayOrder;
                            }
                        }

                        maxvalue = int.Parse(minvalue.ToString());

                        if (maxvalue != 0)
                        {
                            intDashboardOrder = maxvalue;
                            intDashboardOrder++;
                        }
                        else
                        {
                            intDashboardOrder = 1;
                        }
                    }
                    else
                    {
                        intDashboardOrder = 0;
                    }

                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // A positional insert, so the values must stay in the table's column order:
                    // favourite id, user, dashboard flag, graph type, pre-processed flag and
                    // display order.
                    sqlStr1 = "insert into FavouriteReportUsers values ('" + EscapeSql(strfavouriteid) + "', '" + EscapeSql(strPreProcessed) + "','" + strDashboard + "', '" + strGraphtype + "','" + strIsPre + "','" + intDashboardOrder.ToString() + "')";

                    OdbcCommand cmd12 = new OdbcCommand(sqlStr1, conn);
                    cmd12.ExecuteNonQuery();
                    cmd12.Dispose();

                    // One shared object is filled again for each user and then passed to the XML
                    // insert.
                    objFavouriteReportUsers.FavouriteId = Id;
                    objFavouriteReportUsers.UserId = strPreProcessed;
                    objFavouriteReportUsers.IsDashboard = ChkIsDashboard.Checked.ToString();
                    objFavouriteReportUsers.GraphType = strGraphtype;
                    objFavouriteReportUsers.IsPreProcessed = strIsPre;
                    objFavouriteReportUsers.DisplayOrder = intDashboardOrder.ToString();

                    objImportXML.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers", objFavouriteReportUsers);
                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    //Start CONTROLACCESSRIGHTS Entry
                    if (cmbAction.SelectedValue.ToString() != "1" && strControlGroupId != "")
                    {
                        // The user gets an access right to the tile only if no row exists yet for
                        // that control and user. StrControlIdDashboard is reused here to hold the
                        // result of that lookup.
                        sqlStr1 = "SELECT UserId from ControlAccessRights WHERE Controlid ='" + strControlGroupId + "' and UserId = '" + EscapeSql(strPreProcessed) + "'";
                        StrControlIdDashboard = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], sqlStr1);
                        if (StrControlIdDashboard == "")
                        {
                            string insertSql = "insert into ControlAccessRights(Controlid,UserId) values(" + strControlGroupId + ",'" + EscapeSql(strPreProcessed) + "')";
                            menuclass.AddFavourite(connectionString, insertSql);
                        }
                    }

                    // With action "1", the block above is skipped, so StrControlIdDashboard still
                    // holds the tile id found earlier, and the user's access right to it is
                    // removed.
                    if (cmbAction.SelectedValue.ToString() == "1" && StrControlIdDashboard != "")
                    {
                        string strsql13 = "Delete ControlAccessRights where ControlId='" + EscapeSql(StrControlIdDashboard) + "' and UserId ='" + EscapeSql(strPreProcessed) + "'";
                        menuclass.AddFavourite(connectionString, strsql13); 
                    }
                    //End CONTROLACCESSRIGHTS Entry


                    sqlStr1 = "exec prPostFavouriteReport";
                    // Runs the stored procedure prPostFavouriteReport after this user's rows are
                    // written.
                    cmd_delexec.CommandText = sqlStr1;
                    cmd_delexec.ExecuteNonQuery();
                    // Clicks the opener's search button so its list refreshes, then closes this
                    // pop-up.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSearch').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                    }

                }
            }
            else
            {
                lblErrorMsg.Text = "Favourite report with this title already exists";
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught; writes made before the error stay in place because the
            // statements are not in a transaction.
            lblErrorMsg.Text = "Error while Updating Favourite Report.";
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdate_Click", ex.StackTrace);
        }
        finally
        {
            // Closes the local connection on every path, whether the save worked or not.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// for delete
    /// </summary>
    protected void btDelete_Click(object sender, EventArgs e)
    {
        try
        {

            // The Session id is overwritten below by a fresh lookup by title, so the title in
            // Session decides which rows are deleted.
            strfavouriteid = string.Empty;
            strfavouriteid = (string)Session["favouriteid"];
            CLImport.ImportXmlData objFavourIteXML = new CLImport.ImportXmlData();
            List<ImportXmlData.FavouriteReport> objFavouriteList = new List<CLImport.ImportXmlData.FavouriteReport>();
            objFavouriteList = objFavourIteXML.ReadToFavouriteReportXml();

            OdbcConnection strConn = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            strConn.Open();

           
            string strsql13 = "select id from FAVOURITEREPORT WHERE ReportTitle = '" + EscapeSql(Session["ReportTitle"].ToString()) + "'";
            OdbcCommand cmd_delid = new OdbcCommand(strsql13, strConn);
             strfavouriteid = (string)cmd_delid.ExecuteScalar();



            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            // Deletes the user rows before the report row, in a single batch sent as one command.
            strsql13 = "DELETE FAVOURITEREPORTUSERS WHERE FAVOURITEID ='" + EscapeSql(strfavouriteid) + "'; DELETE FAVOURITEREPORT WHERE ID ='" + EscapeSql(strfavouriteid) + "'";
            OdbcCommand cmd = new OdbcCommand(strsql13, strConn);
            cmd.ExecuteNonQuery();
            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


            string subId = "";
            // Same menu-id rule as in Page_Load, but built from the database id rather than the
            // query-string Id.
            if (System.Convert.ToString(Int32.Parse(strfavouriteid)).Length <= 2)
            {
                subId = "05." + strfavouriteid.Substring(13, 2) + ".00";
            }
            else
            {
                subId = "05." + System.Convert.ToString(Int32.Parse(strfavouriteid)) + ".00";
            }
            // Access rights are deleted first because their control ids come from a subquery on
            // the CONTROLMASTER rows deleted next.
            strsql13 = "Delete CONTROLACCESSRIGHTS where controlId in (select id from CONTROLMASTER WHERE MENUID ='" + subId + "' and NAME = '" + EscapeSql(Session["ReportTitle"].ToString()) + "')";
            OdbcCommand cmd1 = new OdbcCommand(strsql13, strConn);
            cmd1.ExecuteNonQuery();

            strsql13 = "Delete CONTROLMASTER WHERE MENUID ='" + subId + "' and NAME = '" + EscapeSql(Session["ReportTitle"].ToString()) + "'";
            cmd1 = new OdbcCommand(strsql13, strConn);
            cmd1.ExecuteNonQuery();

            // Deletes the not-yet-executed post rows whose output file name contains the report
            // title.
            strsql13 = "Delete postfavouritereportmaster where outputfilename like '%" + EscapeSql(Session["ReportTitle"].ToString()) + "%' and Executed='false' ";
            cmd1.CommandText = strsql13;
            cmd1.ExecuteNonQuery();
            strConn.Close();

            objFavourIteXML = new CLImport.ImportXmlData();
            // The XML entries are removed by the query-string Id, and only after the database
            // deletes have completed without error.
            objFavourIteXML.deleteXmlNodeFavouriteReportUsersNew("FavouriteReportUsers.xml", Id);
            objFavourIteXML.deleteXmlNodeFavouriteReportNew("FavouriteReport.xml", Id);

            // The opener's button id here differs from the one used after an update.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnSearch').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (OdbcException ex)
        {
            lblErrorMsg.Text = "Error while Deleting Favourite Report.";
            exp.WriteToLog("EditFavorites.aspx.cs:btDelete_Click", ex.StackTrace);
        }
    }
  /// <summary>
    /// if select report type as graph display rbtn to select graph type
    /// </summary>
    protected void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Shows the graph options when the fifth item of the format list is selected.
        if (cmbFormat.SelectedIndex == 4)
        {
            rdoBtnBarGraph.Visible = true;
            rdoBtnLineGraph.Visible = true;
            rdoBtnPieGraph.Visible = true;
        }
        else
        {
            rdoBtnBarGraph.Visible = false;
            rdoBtnLineGraph.Visible = false;
            rdoBtnPieGraph.Visible = false;
        }
    }
    /// <summary>
    /// if company dashboard checked then disable below controls, else enable them
    /// </summary>
    protected void chkIsCompanyDashboard_CheckedChanged(object sender, EventArgs e)
    {
        // Ticking locks the same delivery options as Page_Load does and clears the action and
        // frequency selections. Unticking enables them again but does not restore the cleared
        // selections.
        if (chkIsCompanyDashboard.Checked == true)
        {
            cmbFormat.Enabled = false;
            cmbFrequency.Enabled = false;
            cmbAction.Enabled = false;
            ChkIsPreProcessed.Enabled = false;
            ChkIsDashboard.Enabled = false;
            rdoBtnBarGraph.Enabled = false;
            rdoBtnLineGraph.Enabled = false;
            rdoBtnPieGraph.Enabled = false;
            rbtlAttachment.Enabled = false;
            rbtlBody.Enabled = false;

            cmbAction.SelectedIndex = -1;
            cmbFrequency.SelectedIndex = -1;
            cmbAction.SelectedIndex = -1;
        }
        else
        {
            cmbFormat.Enabled = true;
            cmbFrequency.Enabled = true;
            cmbAction.Enabled = true;
            ChkIsPreProcessed.Enabled = true;
            ChkIsDashboard.Enabled = true;
            rdoBtnBarGraph.Enabled = true;
            rdoBtnLineGraph.Enabled = true;
            rdoBtnPieGraph.Enabled = true;
            rbtlAttachment.Enabled = true;
            rbtlBody.Enabled = true;

        }
    }

    /// <summary>
    /// Checkall checkbox for multiple user selection
    /// </summary>
    protected void chkAllRights_CheckedChanged(object sender, EventArgs e)
    {
        //Check item
        if (chkAllRights.Checked == true)
        {
            // Ticks every row on the grid and adds each user whose code is not already in the list
            // box. The code is the last 15 characters of the row text, and the name is the text
            // without its last 17 characters.
            foreach (DataGridItem rs in grdControl.Items)
            {
                CheckBox cb = (CheckBox)rs.FindControl("chkbox");
                cb.Checked = true;
                lsbxUsers.DataTextField = cb.Text;
                string strcb = cb.Text;
                strcb = strcb.Substring((strcb.Length - 15), 15);
                string strname=cb.Text.Substring(0,(cb.Text.Length-17));
                if (lsbxUsers.Items.FindByValue(strcb) == null)
                    lsbxUsers.Items.Add(new ListItem(strname, strcb));

            }
        }
        if (chkAllRights.Checked == true)
        {
            foreach (DataGridItem rs in grdControl.Items)
            {
                CheckBox cb = (CheckBox)rs.FindControl("chkbox");
                cb.Checked = true;
            }
        }
        if (chkAllRights.Checked == false)
        {
            // Unticking clears every grid row and empties the whole list box, including users that
            // are not shown under the current type filter.
            foreach (DataGridItem rs in grdControl.Items)
            {
                CheckBox cb = (CheckBox)rs.FindControl("chkbox");
                cb.Checked = false;
            }
            lsbxUsers.Items.Clear();
        }
    }

    /// <summary>
    /// show day selection only for day-wise frequency
    /// </summary>
    protected void cmbFrequency_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The day list is shown only for frequency "8"; btUpdate_Click reads the ticked days only
        // in that case.
        if (cmbFrequency.SelectedValue == "8")
        {
            chkDay.Visible = true;
        }
        else
        {
            chkDay.Visible = false;
        }
    }

    /// <summary>
    /// Onchecked chacross all grid
    /// </summary>
    protected void chkbox_CheckedChanged(object sender, EventArgs e)
    {
        // Raised by the check box in a grid row; the row text "USERNAME- USERCODE" gives the code
        // (last 15 characters) and the name (text without the last 17).
        CheckBox chkCK = (CheckBox)sender;        
        DataGridItem dgItem = (DataGridItem)chkCK.NamingContainer;        
        if ((chkCK.Checked == true))
        {
            
            lsbxUsers.DataTextField = chkCK.Text;
            string strcb = chkCK.Text;
            strcb = strcb.Substring((strcb.Length - 15), 15);
            string strname = chkCK.Text.Substring(0,(chkCK.Text.Length-17));
            // Ticking adds the user without checking whether the user is already listed, then
            // enables saving.
            lsbxUsers.Items.Add(new ListItem(strname, strcb));
            if (lsbxUsers.Items.Count > 0)
            {
                btUpdate.Enabled = true;
                lblErrorMsg.Text = "";
            }

        }
        else
        {

            // Unticking the only listed user keeps that user, disables saving and shows a message,
            // so at least one user stays in the list.
            if (lsbxUsers.Items.Count == 1)
            {
                btUpdate.Enabled = false;
                lblErrorMsg.Text = "One user should be present in above list...";
            }
            else
            {
                btUpdate.Enabled = true;
                lblErrorMsg.Text = "";
                lsbxUsers.DataTextField = chkCK.Text;
                string strcb = chkCK.Text;
                strcb = strcb.Substring((strcb.Length - 15), 15);
                string strname = chkCK.Text.Substring(0,(chkCK.Text.Length-17));
                // Removes every list-box item whose value is this user's code.
                for (int listCounter = 0; listCounter < lsbxUsers.Items.Count; listCounter++)
                {
                    if (lsbxUsers.Items[listCounter].Value == strcb)
                    {
                        lsbxUsers.Items.Remove(lsbxUsers.Items[listCounter]);
                    }
                }
            }
        }        
    }

    protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strSQl = string.Empty;
        // Changing the filter resets select-all so that it does not refer to rows that are no
        // longer shown.
        if (chkAllRights.Checked == true)
        {
            chkAllRights.Checked = false;
        }
        if (! string.IsNullOrEmpty(Session["UserId"].ToString()))
        { 
        UserId = Session["UserId"].ToString();
        }
        DataTable dtFilterUser = new DataTable();
        // A chosen type limits the grid to users of that type; the placeholder at index 0 shows
        // all types except 3, 4 and 5.
        if (ddlUserType.SelectedIndex > 0)
        {
             strSQl = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren('" + EscapeSql(UserId) + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE Type='" + EscapeSql(ddlUserType.SelectedItem.Value) + "'))  order by USERNAME";

            OdbcDataAdapter objmenudt = new OdbcDataAdapter(strSQl, connectionString);
            objmenudt.Fill(dtFilterUser);
            grdControl.DataSource = dtFilterUser;
            grdControl.DataBind();
            
        }
        else
        {           
             strSQl = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren('" + EscapeSql(UserId) +"') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE TYPE NOT IN(3,4,5)))  order by USERNAME";
            OdbcDataAdapter objmenudt = new OdbcDataAdapter(strSQl, connectionString);
            objmenudt.Fill(dtFilterUser);
            grdControl.DataSource = dtFilterUser;
            grdControl.DataBind();
        }

        // The list box survives the rebind, so every grid row whose code is already listed is
        // ticked again.
        foreach (DataGridItem itemRow in grdControl.Items)
        {
            CheckBox CkbShow = (CheckBox)itemRow.FindControl("chkbox");
            lsbxUsers.DataTextField = CkbShow.Text;
            string strcb = CkbShow.Text;
            strcb = strcb.Substring((strcb.Length - 15), 15);
            string strname = CkbShow.Text.Substring(0,(CkbShow.Text.Length-17));
            for (int listCounter = 0; listCounter < lsbxUsers.Items.Count; listCounter++)
            {
                if (lsbxUsers.Items[listCounter].Value == strcb)
                {
                    CkbShow.Checked = true;
                }
            }
        }
    }

    /// <summary>
    /// to check selected value in sendat dropdown
    /// </summary>
    protected void cmbSendAt_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// UpdateSales Query C functionality start
    /// </summary>

    protected void btUpdateSalesCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // The favourite id and the edit flag are passed to the sales analysis page through
            // Session; clicking the opener's button opens it and this pop-up then closes.
            Session["FavId"] = Id;
            Session["EditSalesFav"] = "True";

            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> Before Sales Analysis page call", "");
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnCallSalesAnalysis').click(); }</script>");
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> After Sales Analysis page call", "");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> After Edit Favourite page closed page call", "");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> Error ", ex.Message);
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> Error ", ex.StackTrace);
        }
    }

    /// <summary>
    /// doubles single quotes so a value can be placed inside a SQL string literal
    /// </summary>
    private static string EscapeSql(string value)
    {
        // Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        // "it's" becomes "it''s"; null is returned unchanged.
        return value == null ? null : value.Replace("'", "''");
    }

        #endregion

}
