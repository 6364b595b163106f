/*
 * Edits or deletes one saved favourite report, chosen by the Id query-string value, whose settings
 * are kept both in XML files read through CLImport.ImportXmlData and in ODBC database tables.
 * Page_Load runs on every request, reloads the XML lists, finds the favourite's database id,
 * control id and title, and stores them in Session for the button handlers that run after it. Only
 * the first request fills the controls and the user grid. btUpdate_Click writes edits to XML and
 * to FAVOURITEREPORT, FavouriteReportUsers, CONTROLMASTER and ControlAccessRights, taking
 * recipients from lsbxUsers, which the checkbox handlers keep in step with the grid.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;

public partial class EditFavorites : System.Web.UI.Page
{
    /// <summary>
    /// Helper objects used throughout the page: genClass runs single-value queries (ReturnScaler)
    /// and fills data sets (FillCombo), exp writes log entries, and auditTrail adds audit rows
    /// through AddToAuditLog.
    /// </summary>
    GenClass genClass = new GenClass();
    Export exp = new Export();
    AreaTree auditTrail = new AreaTree();
    /// <summary>
    /// Comma-separated weekday names. The first request copies it from the favourite to tick
    /// chkDay. On an update postback it starts empty, because each request gets a new page
    /// instance, and it is rebuilt from the ticked days.
    /// </summary>
    private string strDayFrequency = string.Empty;
    private string connectionString;
    /// <summary>
    /// Holds the SAPLMAILERPATH settings value that Page_Load reads on each request.
    /// </summary>
    private string strTORVOLORMailerPath = "";
    private string str = "";
    /// <summary>
    /// Id comes from the query string and UserId from the session on every load. The other strings
    /// are filled from the matched favourite or from the database during one request, and they do
    /// not carry over to the next postback.
    /// </summary>
    string selectedSendMailAs = "", Id, UserId, Frequncy, txtCriteria = string.Empty, AssignId, strreporttittle = string.Empty, strfavouriteid = string.Empty, DefaultTileColor = "";
    /// <summary>
    /// Match count written by ChkDuplicateReportTitle. btUpdate_Click saves only when it is exactly
    /// 1.
    /// </summary>
    private int introwno;
    private string strid = string.Empty;
    OdbcDataReader rdr;
    OdbcConnection conn;
    DataTable dtFav, dtFavUSers;
    CLImport.ImportXmlData.FavouriteReportUsers objFavouriteReportUsers = new CLImport.ImportXmlData.FavouriteReportUsers();
    /// <summary>
    /// Reader and writer for the FavouriteReport and FavouriteReportUsers XML files. Page_Load
    /// refills both lists below from it on every request.
    /// </summary>
    CLImport.ImportXmlData objImportXML = new CLImport.ImportXmlData();

    List<CLImport.ImportXmlData.FavouriteReport> objFavouriteList = new List<CLImport.ImportXmlData.FavouriteReport>();
    List<CLImport.ImportXmlData.FavouriteReportUsers> objFavReportUsersList = new List<CLImport.ImportXmlData.FavouriteReportUsers>();

    #region Min and Max Polling Minutes
    /// <summary>
    /// Set from the MinPollingLimitInMIN and MaxPollingLimitInMIN settings rows on every load and
    /// exposed through the public properties. Convert.ToInt32 throws if the stored text is not a
    /// whole number.
    /// </summary>
    private int minPollingLimit;
    public int MinPollingLimit
    {
        get { return minPollingLimit; }
        set { minPollingLimit = value; }
    }
    private int maxPollingLimit;
    public int MaxPollingLimit
    {
        get { return maxPollingLimit; }
        set { maxPollingLimit = value; }
    }
    #endregion

    /// <summary>
    /// Doubles each single quote so the value can sit inside the quoted SQL literals this page
    /// builds; for example a'b becomes a''b. A null value stays null, which string concatenation
    /// then adds as nothing.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs before any button or change handler on every request, including postbacks. As a result,
    /// the XML lists, Id, UserId and the Session values objFavouriteList, favouriteid and ControlId
    /// are current when those handlers read them. An Id query-string value and the three settings
    /// rows are required; if one is missing, Equals or ToString throws.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Cleared first so that a message from an earlier postback does not stay on screen;
        // handlers later in the same request may set it again.
        lblErrorMsg.Text = "";
        objFavouriteList = objImportXML.ReadToFavouriteReportXml();
        // Cached so that ChkDuplicateReportTitle can count title matches without reading the XML
        // file again.
        Session["objFavouriteList"] = objFavouriteList;
        objFavReportUsersList = objImportXML.ReadToFavouriteReportUsersXml();

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        OdbcCommand cmdTORVOLORMailerPath = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", conn);
        conn.Open();
        // Each settings query expects its row to exist. When there is no row, ExecuteScalar
        // returns null and the following ToString throws before the page renders.
        strTORVOLORMailerPath = cmdTORVOLORMailerPath.ExecuteScalar().ToString();
        cmdTORVOLORMailerPath = new OdbcCommand("select name from settings where id='MinPollingLimitInMIN'", conn);
        minPollingLimit = Convert.ToInt32(cmdTORVOLORMailerPath.ExecuteScalar().ToString());

        cmdTORVOLORMailerPath = new OdbcCommand("select name from settings where id='MaxPollingLimitInMIN'", conn);
        maxPollingLimit = Convert.ToInt32(cmdTORVOLORMailerPath.ExecuteScalar().ToString());
        UserId = (string)Session["UserId"];
        Id = Request.QueryString["Id"];
        string favId = "";
        object cntrlId = "";
        // There is no break, so if several XML entries share the Id, the last one's title, id,
        // control id and criteria are kept. Session ControlId is set only when a match is found.
        for (int i = 0; i < objFavouriteList.Count; i++)
        {
            if (Id.Equals(objFavouriteList[i].Id))
            {
                strreporttittle = objFavouriteList[i].ReportTitle;
                favId = objFavouriteList[i].Id;
                cntrlId = objFavouriteList[i].ControlId;
                Session["ControlId"] = cntrlId;
                txtCriteria = objFavouriteList[i].Criteria;
            }
        }
        //Favourite report table query
        String strsqlfavid = "select id from FAVOURITEREPORT WHERE ReportTitle = '" + SqlText(strreporttittle) + "'";
        OdbcCommand cmdfavrepid = new OdbcCommand(strsqlfavid, conn);
        // The favourite's database id is looked up by its title and replaces the XML id. This
        // value in Session favouriteid, not the query-string Id, keys the FAVOURITEREPORT and
        // FavouriteReportUsers statements in the update handler. When several rows share the
        // title, ExecuteScalar takes the first row returned.
        favId = (String)cmdfavrepid.ExecuteScalar();
        Session["favouriteid"] = favId;

        // A second lookup narrowed to the current user. When it finds a row, its id and stored
        // controlid replace the values taken from XML for the rest of this request.
        if (string.IsNullOrEmpty(favId))
        {
            String strqry = "select distinct id from FavouriteReport where UserId='" + SqlText(UserId) + "' and ReportTitle ='" + SqlText(strreporttittle) + "'  ";
            OdbcCommand favrepfaviduserid = new OdbcCommand(strqry, conn);
            object objId = favrepfaviduserid.ExecuteScalar();
            if (objId != null && objId != DBNull.Value)
            {
                favId = favrepfaviduserid.ExecuteScalar().ToString();
                Session["favouriteid"] = favId;
                String qry = "select distinct controlid from FavouriteReport where id='" + SqlText(favId) + "' ";
                OdbcCommand cmd3 = new OdbcCommand(qry, conn);
                objId = cmd3.ExecuteScalar();
                if (objId != null && objId != DBNull.Value)
                {
                    cntrlId = cmd3.ExecuteScalar();
                }
            }
        }
        // The shared connection is closed here. Later queries in this method use data adapters or
        // genClass with the connection string instead.
        conn.Close();

        if (cntrlId != null)
        {
            // The control id may arrive as plain text or with a three-decimal suffix, so both
            // spellings are compared here and in the checks below.
            if (cntrlId.ToString().Equals("501") || cntrlId.ToString().Equals("501.000"))
            {
                btUpdateSalesCriteria.Visible = true;
            }
        }

        // Controls are filled only on the first request. On postbacks their view state keeps the
        // user's edits, which the update handler then reads.
        if (!IsPostBack)
        {

            //Filling the Weekdays(Monday, Tuesday...) to CheckBoxList
            DataSet weekdays = new DataSet();
            // Day values from pdate become both the text and the value of the chkDay items. They
            // must match the names stored in DayFrequency for the ticking step below to find them.
            string strSelect = "select distinct Day from pdate order by Day";
            OdbcDataAdapter dAdapter = new OdbcDataAdapter(strSelect, connectionString);
            dAdapter.Fill(weekdays);
            chkDay.DataSource = weekdays;
            chkDay.DataTextField = "Day";
            chkDay.DataValueField = "Day";
            chkDay.DataBind();

            // For control ids other than 500, only the entry whose Id matches fills the form. For
            // 500, every iteration writes the same title and criteria taken from the earlier
            // lookup.
            foreach (CLImport.ImportXmlData.FavouriteReport objFav in objFavouriteList)
            {
                if (!cntrlId.ToString().Equals("500.000") && !cntrlId.ToString().Equals("500"))
                {
                    if (Id.Equals(objFav.Id))
                    {

                        // The loop expects key:value pairs separated by spaces. For "Region:North
                        // Year:2020", padding and splitting on ':' gives " Region", "North Year"
                        // and "2020 ". The text before each segment's last space is the previous
                        // key's value, and the text from that space on is the next key, so the
                        // result is " Region : North\n Year : 2020\n". Every inner segment must
                        // contain a space; otherwise LastIndexOf returns -1 and Substring throws.
                        string strVAlues = " " + objFav.Criteria.ToString() + " ";
                        string[] strValues = strVAlues.ToString().Split(':');
                        string criteriaKey = "";
                        string str2 = "";
                        for (int j = 0; j < strValues.Length; j++)
                        {
                            strValues[j].ToString();

                            string tempStr = strValues[j].ToString();
                            // This value belongs to the key found in the previous segment. For the
                            // first segment it is empty and is dropped, because criteriaKey is
                            // still empty.
                            string str1 = tempStr.Substring(0, tempStr.LastIndexOf(' '));

                            if (criteriaKey != "")
                            {
                                str2 = str2 + (criteriaKey) + " : " + (str1) + '\n';
                            }

                            criteriaKey = strValues[j].ToString();
                            // Keeps the text from the last space to the end, leading space
                            // included, as the key for the next segment.
                            criteriaKey = criteriaKey.Substring(criteriaKey.LastIndexOf(' '), (criteriaKey.Length) - (criteriaKey.LastIndexOf(' ')));

                        }
                        txtMultiCriteria.Text = str2.ToString();
                        Session["ReportTitle"] = objFav.ReportTitle.ToString();
                        pridaTia.Text = objFav.ReportTitle.ToString();
                        // SelectedValue must name an existing list item; a stored value missing
                        // from the list throws ArgumentOutOfRangeException.
                        cmbFormat.SelectedValue = objFav.Format.ToString();
                        cmbAction.SelectedValue = objFav.Action.ToString();
                        if (objFav.ExecutePerUser.ToString() != null)
                        {
                            String IsExec = objFav.ExecutePerUser.ToString();
                            // Accepts "0" or "1", or "false" or "true" in any case. Any other text
                            // leaves the checkbox as it was.
                            if (IsExec == "0" || IsExec.ToUpper() == "FALSE")
                            {
                                chkExecPerUser.Checked = false;
                            }
                            else if (IsExec == "1" || IsExec.ToUpper() == "TRUE")
                            {
                                chkExecPerUser.Checked = true;
                            }
                        }

                        if (objFav.IsCompanyDashboard.ToString() != null)
                        {
                            String IsCmpDash = objFav.IsCompanyDashboard.ToString();
                            if (IsCmpDash == "0" || IsCmpDash.ToUpper() == "FALSE")
                            {
                                chkIsCompanyDashboard.Checked = false;
                            }
                            else if (IsCmpDash == "1" || IsCmpDash.ToUpper() == "TRUE")
                            {
                                chkIsCompanyDashboard.Checked = true;
                            }
                        }

                        // Kept for the send-mail-as step below, which uses it to pick
                        // rblShowFavtAs or the body and attachment radio buttons.
                        selectedSendMailAs = objFav.SendMailAs.ToString();
                        AssignId = objFav.UserId.ToString();
                        if (objFav.DayFrequency != "" && objFav.DayFrequency != null)
                        {
                            strDayFrequency = objFav.DayFrequency.ToString();
                        }
                        Frequncy = objFav.Frequency.ToString();
                        cmbSendAt.SelectedValue = objFav.SendAt.ToString();

                        // SendAt 0 shows a single send time in txtSendAt. SendAt 1 shows a
                        // start-end window plus polling minutes. Any other value hides both the
                        // Mail and None elements and clears their boxes.
                        if (Convert.ToInt32(objFav.SendAt) == 0)
                        {
                            if (!string.IsNullOrEmpty(objFav.TimeFrequency))
                            {
                                txtSendAt.Text = objFav.TimeFrequency.ToString();
                            }
                        }

                        else if (Convert.ToInt32(objFav.SendAt) == 1)
                        {
                            this.Mail.Style.Add("display", "block");
                            this.None.Style.Add("display", "none");
                            string StartEndTime = objFav.StartEndTime.ToString();
                            // StartEndTime is read as a start, one separator, then a
                            // five-character end, which is the shape the update handler writes as
                            // start + "-" + end. For "09:00-18:30" (length 11), the start is
                            // Substring(0, 5), "09:00", and the end is Substring(6, 5), "18:30".
                            // Text shorter than six characters throws.
                            string text1 = StartEndTime.Substring(0, StartEndTime.Length - 6);
                            string text2 = StartEndTime.Substring(StartEndTime.Length - 5, 5);
                            txtStartTime.Text = text1;
                            txtEndTime.Text = text2;
                            txtPollingminutes.Text = objFav.TimeFrequency.ToString();
                        }
                        else
                        {
                            this.Mail.Style.Add("display", "none");
                            this.None.Style.Add("display", "none");
                            txtSendAt.Text = string.Empty;
                            txtStartTime.Text = string.Empty;
                            txtEndTime.Text = string.Empty;
                            txtPollingminutes.Text = string.Empty;
                        }
                    }
                }
                else
                {
                    pridaTia.Text = strreporttittle;
                    txtTitleAlias.Text = strreporttittle;
                    txtMultiCriteria.Text = txtCriteria;
                }
            }
            // The graph radio buttons appear only for format value "5".
            // cmbFormat_SelectedIndexChanged makes the same choice on later changes by list
            // position 4 instead of by value.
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

            // Same locking as chkIsCompanyDashboard_CheckedChanged. Setting cmbAction to index -1
            // makes the send-mail-as block below skip and leaves cmbAction's SelectedValue empty,
            // so the stored frequency is still put back further down.
            if (chkIsCompanyDashboard.Checked)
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

            // Control id 500 disables the title, scheduling, format, option and graph controls and
            // clears the action and frequency selections.
            if (cntrlId.ToString().Equals("500.000") || cntrlId.ToString().Equals("500"))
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

            // Calls the action handler directly, with null arguments it does not use, so that
            // cmbFrequency's enabled state matches the stored action. Action "0" shows
            // rblShowFavtAs with the stored choice. Other actions show the body and attachment
            // radio buttons, ticking body for "1" and attachment for "2".
            if (cmbAction.SelectedIndex != -1)
            {
                cmbAction_SelectedIndexChanged(null, null);
                if (cmbAction.SelectedValue == "0")
                {
                    rblShowFavtAs.Visible = true;
                    rbtlBody.Visible = false;
                    rbtlAttachment.Visible = false;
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

            // Action "0" fixes the frequency at "-1". Otherwise the stored frequency is selected
            // and the frequency handler is called, so chkDay is shown only for value "8".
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

            if (strDayFrequency != null && strDayFrequency != "")
            {
                // For "Monday,Friday", the Monday and Friday items are ticked. Names without a
                // matching chkDay value are skipped.
                string[] strWeeklyDays = strDayFrequency.Split(',');
                for (int i = 0; i < strWeeklyDays.Length; i++)
                {
                    ListItem item = chkDay.Items.FindByValue(strWeeklyDays[i].ToString());
                    if (item != null)
                    {
                        item.Selected = true;
                    }
                }
            }

            String strQrry = "";

            // Builds the CONTROLMASTER menu id from the numeric value of Id, with leading zeros
            // dropped: "0123" gives "05.123.00". When the value has at most two digits, characters
            // 13 and 14 of Id are used instead, so Id must then be at least 15 characters long:
            // "000000000000007" gives "05.07.00". Id must be all digits, or int.Parse throws. The
            // update and delete handlers build the menu id the same way.
            if (Convert.ToString(int.Parse(Id)).Length <= 2)
            {
                strQrry = "05." + Id.Substring(13, 2) + ".00";
            }
            else
            {
                strQrry = "05." + Convert.ToString(int.Parse(Id)) + ".00";
            }

            if (Session["ReportTitle"] != null)
            {
                // The alias is looked up by menu id and the current title when the title is known,
                // and by menu id alone otherwise.
                str = "SELECT Alias from CONTROLMASTER WHERE MENUID ='" + strQrry + "' and NAME = '" + SqlText(Session["ReportTitle"].ToString()) + "'";
            }
            else
            {
                str = "SELECT Alias from CONTROLMASTER WHERE MENUID ='" + strQrry + "' ";
            }

            string tmpStr = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], str);
            // A found alias takes priority. Otherwise the title is used, and when there is
            // neither, the box gets the empty result.
            if (tmpStr != "")
            {
                txtTitleAlias.Text = tmpStr;

            }
            else if (Session["ReportTitle"] != null)
            {
                txtTitleAlias.Text = Session["ReportTitle"].ToString();
            }
            else
            {
                txtTitleAlias.Text = tmpStr;
            }

            #region Filling CheckBoxList with Users
            // Only ODBC errors are caught and logged. Anything else, such as a cast failure in the
            // grid loop, propagates.
            try
            {

                DataSet DS_Users = new DataSet();
                // Lists the user types other than 3, 4 and 5, each with a label. ddlUserType's
                // value is the type code.
                DS_Users = genClass.FillCombo(connectionString, "", " SELECT distinct(  CASE      WHEN type ='0' THEN'ADMIN'     WHEN type = '1'THEN 'LOCAL Admin'     WHEN type ='2' THEN  'USER'     WHEN type ='6' THEN   'OTHER'  END     )as Name,type as TYPE    from USERMASTER where TYPE NOT IN(3,4,5)"
    );
                ddlUserType.DataSource = DS_Users;
                ddlUserType.DataTextField = "Name";
                ddlUserType.DataValueField = "TYPE";
                ddlUserType.DataBind();
                // The placeholder at index 0 is what ddlUserType_SelectedIndexChanged treats as
                // all types.
                ddlUserType.Items.Insert(0, "Select Type");
                ddlUserType.SelectedIndex = 0;

                DataSet dsControl = new DataSet();
                // Users under the current user, taken from fnGetUserChildren, with each row shaped
                // "USERNAME- USERCODE". The checkbox handlers split that text back into name and
                // code.
                strSelect = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren('" + SqlText(UserId) + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by USERNAME";
                OdbcDataAdapter odbcDBAdapter = new OdbcDataAdapter(strSelect, connectionString);
                // A CommandTimeout of 0 lets the fill wait without a time limit.
                odbcDBAdapter.SelectCommand.CommandTimeout = 0;
                odbcDBAdapter.Fill(dsControl, "AllUser");
                odbcDBAdapter.Dispose();

                grdControl.DataSource = dsControl.Tables["AllUser"];
                grdControl.DataBind();

                // Progress marker kept in Session ErrorPosition.
                Session["ErrorPosition"] = "After Filling DataSet CONTROLMASTER";
                    
                // Restores the recipients of this favourite. Each stored user whose code matches a
                // grid row ticks that row and is added to lsbxUsers. Each entry's graph type and
                // pre-processed flag also set the matching controls, so the last entry is the one
                // that counts.
                foreach (CLImport.ImportXmlData.FavouriteReportUsers objReportUsers in objFavReportUsersList)
                {
                    if (Id.Equals(objReportUsers.FavouriteId))
                    {
                            for (int i = 0; i < grdControl.Items.Count; i++)
                            {
                                // Relies on the row's checkbox being the second control in the
                                // first cell.
                                CheckBox chkbox = (CheckBox)grdControl.Items[i].Cells[0].Controls[1];
                                String strVal = objReportUsers.UserId;
                                // The code is the text after the first "- ", and the name is
                                // everything except the last 17 characters, that is, the "- " plus
                                // a 15-character code. For "Name- C00000000000001", the value is
                                // "C00000000000001" and the text is "Name".
                                string selectedValue = chkbox.Text.Substring((chkbox.Text.IndexOf('-')) + 2);
                                string selectedText = chkbox.Text.Substring(0, chkbox.Text.Length - 17);
                                if (strVal == selectedValue)
                                {
                                    chkbox.Checked = true;
                                    lsbxUsers.Items.Add(new ListItem(selectedText, selectedValue));
                                }
                            }

                            if (!string.IsNullOrEmpty(objReportUsers.GraphType))
                            {
                                String graph = objReportUsers.GraphType.ToString();
                                if (graph == "Line")
                                {
                                    rdoBtnLineGraph.Checked = true;
                                }
                                else if (graph == "Bar")
                                {
                                    rdoBtnBarGraph.Checked = true;
                                }
                                else if (graph == "Pie")
                                {
                                    rdoBtnPieGraph.Checked = true;
                                }
                                else if (graph == "Table")
                                {
                                    ChkIsDashboard.Checked = true;
                                }
                            }

                            // Any value other than "1" leaves ChkIsPreProcessed unticked.
                            if (objReportUsers.IsPreProcessed.ToString() == "1")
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
            catch (OdbcException odbcExp)
            {
                // After logging, the page still renders with whatever controls were filled before
                // the error.
                exp.WriteToLog("EditFavorites.aspx.cs:Page_Load()", odbcExp.ToString());
            }
            #endregion

        }
    }

    /// <summary>
    /// Closes the browser window through script written into the response; nothing is saved.
    /// </summary>
    protected void btCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Only action "1" allows a frequency choice. Any other action disables cmbFrequency and resets
    /// it to its first item. Page_Load also calls this directly with null arguments.
    /// </summary>
    protected void cmbAction_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (cmbAction.SelectedIndex != -1)
        {
            string Action = cmbAction.SelectedValue.ToString();

            if (Action == "1")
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
    /// Counts the entries in the Session list cached by Page_Load that either share the page's Id
    /// or carry the title now in pridaTia. Editing an entry without renaming it matches that one
    /// entry, so the count is 1. Renaming it to another entry's title gives 2, and when neither the
    /// Id nor the title is present the count is 0. The update handler accepts only 1. UserId is
    /// also reloaded from the session, and it is empty when the session has none.
    /// </summary>
    public void ChkDuplicateReportTitle()
    {
        UserId = string.Empty;
        if (Session["UserId"] != null)
        {
            UserId = Session["UserId"].ToString();
        }
        int rowcount = 0;
        strid = (string)Session["favouriteid"];
        objFavouriteList = (List<CLImport.ImportXmlData.FavouriteReport>)Session["objFavouriteList"];
        for (int i = 0; i < objFavouriteList.Count; i++)
        {
            if (Id.Equals(objFavouriteList[i].Id) || pridaTia.Text.Equals(objFavouriteList[i].ReportTitle))
            {
                rowcount = rowcount + 1;
            }
        }
        introwno = rowcount;
    }

    /// <summary>
    /// Saves the edited favourite when ChkDuplicateReportTitle finds exactly one match. First the
    /// XML entry and the FAVOURITEREPORT row are updated, and all FavouriteReportUsers rows and XML
    /// entries for the favourite are deleted. Then, unless the control id is 500, the CONTROLMASTER
    /// tile is added, removed or renamed. Finally one FavouriteReportUsers row and one access right
    /// are written per user in lsbxUsers. Only ODBC errors are caught.
    /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        string str2 = "";
        string strIsDashBoard = "";
        string strSQL = "";
        string strGraphType = "", strIsPreProcessed = "";
        // A local connection hides the field of the same name. It is opened just before the
        // settings query and closed in finally.
        OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        Favourite fav = new Favourite();
        String strExecuteByUsr = string.Empty, IsCompanyDashboard = string.Empty;

        String strControlId = "", strIdNo = "";
        
        try
        {
            ChkDuplicateReportTitle();
            if (introwno == 1)
            {
                strfavouriteid = string.Empty;
                // favouriteid and ControlId were stored by Page_Load earlier in this same request.
                strfavouriteid = (string)Session["favouriteid"];
                strControlId = (string)Session["ControlId"];
                CLImport.ImportXmlData.FavouriteReport objFavourite = new CLImport.ImportXmlData.FavouriteReport();
                CLImport.ImportXmlData.FavouriteReportUsers objFavReportUsers = new CLImport.ImportXmlData.FavouriteReportUsers();
                string str1;
                // A ticked ChkIsDashboard forces format "5", and further down it forces graph type
                // "Table" and display order 0.
                if (ChkIsDashboard.Checked)
                {
                    str1 = "5";
                }
                else
                {
                    str1 = cmbFormat.SelectedValue;
                }

                auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating FAVOURITEREPORT", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                conn.Open();
                // The tile colour setting is used only when a new CONTROLMASTER row is inserted
                // below.
                OdbcCommand cmd = new OdbcCommand("select name from settings where id='DefaultTileColor'", conn);
                DefaultTileColor = cmd.ExecuteScalar().ToString();
                #region send email as condition
                // Action "0" takes the option from rblShowFavtAs. Other actions use "1" for body
                // and "2" for attachment, and the text "NULL" when neither is ticked; the UPDATE
                // then writes that text as a quoted string.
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
                #endregion

                DateTime yesterDate;
                // ExecutedOn is set to the day before today, formatted as dd/MMM/yyyy in the
                // UPDATE.
                yesterDate = (DateTime.Today).AddDays(-1);

                #region Multiselect Days
                // Only frequency "8" uses days. Ticking Monday and Friday builds "Monday,Friday,",
                // and the trailing comma is cut to give "Monday,Friday". For other frequencies
                // strDayFrequency stays empty.
                if (cmbFrequency.SelectedValue == "8")
                {
                    foreach (ListItem li in chkDay.Items)
                    {
                        if (li.Selected)
                            strDayFrequency = strDayFrequency + li.Value + ",";
                    }
                    if (strDayFrequency.Length > 0)
                        strDayFrequency = strDayFrequency.Substring(0, strDayFrequency.Length - 1);
                }
                #endregion

                if (chkExecPerUser.Checked)
                {
                    strExecuteByUsr = "1";
                }
                else
                {
                    strExecuteByUsr = "0";
                }

                if (chkIsCompanyDashboard.Checked)
                {
                    IsCompanyDashboard = "1";
                }
                else
                {
                    IsCompanyDashboard = "0";
                }

                // Frequency "8" with no day ticked stops here with a message. The connection is
                // already open and is closed by finally, and only the first audit entry has been
                // written.
                if (cmbFrequency.SelectedValue == "8" && strDayFrequency.Length == 0)
                {
                    lblErrorMsg.Text = "Please select Days for report.";
                }
                else
                {
                    string s1 = "";

                    objFavouriteList = objImportXML.ReadToFavouriteReportXml();

                    #region Updating FAVOURITEREPORT Table
                    // The XML entry is keyed by the query-string Id, while the database rows below
                    // are keyed by Session favouriteid.
                    objFavourite.Id = Id;
                    objFavourite.UserId = UserId;
                    objFavourite.ReportTitle = pridaTia.Text;
                    objFavourite.Format = str1;
                    objFavourite.Action = cmbAction.SelectedValue.ToString();
                    objFavourite.Frequency = cmbFrequency.SelectedValue.ToString();
                    objFavourite.ExecutePerUser = strExecuteByUsr;
                    objFavourite.IsCompanyDashboard = IsCompanyDashboard;
                    objFavourite.SendMailAs = selectedSendMailAs;
                    objFavourite.DayFrequency = strDayFrequency;

                    // Mirrors the loading step. SendAt 0 keeps the single time, 1 joins start and
                    // end with "-", the shape Page_Load splits, and any other choice stores "-1"
                    // with empty times. Convert.ToInt32 throws if cmbSendAt's value is not a
                    // number.
                    if (Convert.ToInt32(cmbSendAt.SelectedValue) == 0)
                    {
                        objFavourite.SendAt = cmbSendAt.SelectedValue.ToString();
                        objFavourite.TimeFrequency = txtSendAt.Text;
                        objFavourite.StartEndTime = "";
                    }
                    else if (Convert.ToInt32(cmbSendAt.SelectedValue) == 1)
                    {
                        objFavourite.SendAt = cmbSendAt.SelectedValue.ToString();
                        objFavourite.TimeFrequency = txtPollingminutes.Text;
                        objFavourite.StartEndTime = txtStartTime.Text + "-" + txtEndTime.Text;
                    }
                    else
                    {
                        objFavourite.SendAt = "-1";
                        objFavourite.TimeFrequency = "";
                        objFavourite.StartEndTime = "";
                    }


                    objFavourite.CriteriaControlValue = "";
                    // The XML file is written before any database statement, so an ODBC error
                    // after this point leaves the XML change in place.
                    objImportXML.updateXmlNodeFavouriteReport("FavouriteReport.xml", objFavourite);

                    // The two check boxes are written here as "True" or "False" text, whereas the
                    // XML entry received "1" or "0".
                    s1 = "UPDATE FAVOURITEREPORT SET REPORTTITLE='" + SqlText(pridaTia.Text) + "', FORMAT = '" + SqlText(str1) +
                              "', ACTION = '" + SqlText(cmbAction.SelectedValue.ToString()) +
                              "', FREQUENCY = '" + SqlText(cmbFrequency.SelectedValue.ToString()) +
                              "',ExecutePerUser='" + chkExecPerUser.Checked +
                              "', IsCompanyDashboard='" + chkIsCompanyDashboard.Checked + "', SendMailAs = '" + SqlText(selectedSendMailAs) + "'" +
                              ", ExecutedOn='" + yesterDate.ToString("dd/MMM/yyyy") + "',DayFrequency='" + SqlText(strDayFrequency) + "' "
                              + "WHERE ID ='" + SqlText(strfavouriteid) + "'";

                    OdbcCommand cmdUpdateReport = new OdbcCommand(s1, conn);
                    cmdUpdateReport.ExecuteNonQuery();
                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated FAVOURITEREPORT", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    #endregion

                    //Delete Records from Favourite Report Users
                    OdbcCommand delRecordusers = new OdbcCommand();

                    #region Delete Query for Favourite Report Users
                    delRecordusers.Connection = conn;
                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // Every user row for the favourite is deleted and then inserted again from
                    // lsbxUsers below, so a user taken off the list loses the row. Each matching
                    // XML entry triggers a delete call with the same favourite id.
                    s1 = "DELETE FROM FavouriteReportUsers WHERE FavouriteId ='" + SqlText(strfavouriteid) + "'";
                    delRecordusers.CommandText = s1;
                    delRecordusers.ExecuteNonQuery();

                    foreach (CLImport.ImportXmlData.FavouriteReportUsers objReportUsers in objFavReportUsersList)
                    {
                        if (Id.Equals(objReportUsers.FavouriteId))
                        {
                            objImportXML.deleteXmlNodeFavouriteReportUsersNew("FavouriteReportUsers.xml", objReportUsers.FavouriteId);
                        }
                    }
                    auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    Session["ErrorPosition"] = "After DELETE Query ";
                    #endregion

                    // Control id 500 skips the tile work and leaves str2 empty, so no access
                    // rights are added later. Otherwise, pending rows not yet executed whose
                    // output file name contains the old title from Session ReportTitle are
                    // removed.
                    if (!strControlId.ToString().Equals("500.000") && !strControlId.ToString().Equals("500"))
                    {
                        s1 = "Delete postfavouritereportmaster where outputfilename like '%" + SqlText(Session["ReportTitle"].ToString()) + "%' and Executed='false' ";
                        delRecordusers.CommandText = s1;
                        delRecordusers.ExecuteNonQuery();

                        #region Updating To Control Master Table
                        string strQrry = "";

                        if (Convert.ToString(int.Parse(Id)).Length <= 2)
                        {
                            strQrry = "05." + Id.Substring(13, 2) + ".00";
                        }
                        else
                        {
                            strQrry = "05." + Convert.ToString(int.Parse(Id)) + ".00";
                        }

                        s1 = "SELECT ID from CONTROLMASTER WHERE MENUID ='" + strQrry + "' and NAME = '" + SqlText(Session["ReportTitle"].ToString()) + "'";
                        // strIdNo holds the existing tile id for the old title, or is empty when
                        // there is none.
                        strIdNo = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], s1);

                        // A new tile id takes the first three characters of the highest id and
                        // adds one, so "517.000" becomes "518.000". This assumes the highest id
                        // has a three-digit whole part. An existing tile keeps its own id instead.
                        OdbcCommand maxId = new OdbcCommand("select max(id) from controlmaster", conn);
                        string genContrlId = maxId.ExecuteScalar().ToString();
                        string controlID = genContrlId.Substring(0, 3);
                        str2 = System.Convert.ToString(int.Parse(controlID) + 1) + ".000";
                        if (strIdNo != "") str2 = strIdNo;

                        // Actions other than "1" need a tile, so one is inserted under the new
                        // title when none exists. Action "1" deletes an existing tile whose name
                        // equals the new title.
                        if (cmbAction.SelectedValue.ToString() != "1" && strIdNo == "")
                        {
                            string strUpdateControlMaster = "insert into ControlMaster(id,name,selected,url,menuid,TILE_COLOR,Alias) values('" + str2 + "','" + SqlText(pridaTia.Text) + "','False','NewWelcomeFavourite.aspx','" + strQrry + "','" + SqlText(DefaultTileColor) + "','" + SqlText(txtTitleAlias.Text) + "')";
                            fav.AddFavourite(connectionString, strUpdateControlMaster);
                        }

                        if (cmbAction.SelectedValue.ToString() == "1" && strIdNo != "")
                        {
                            string strUpdateControlMaster = "Delete ControlMaster where Id='" + SqlText(strIdNo) + "' and name='" + SqlText(pridaTia.Text) + "'";
                            fav.AddFavourite(connectionString, strUpdateControlMaster);
                        }

                        // Renames the tile matched by the old title. A tile inserted just above
                        // already carries the new title, so it is matched here only when the title
                        // is unchanged.
                        s1 = "UPDATE CONTROLMASTER SET NAME='" + SqlText(pridaTia.Text) + "', ALIAS='" + SqlText(txtTitleAlias.Text) + "' WHERE MENUID ='" + strQrry + "' and NAME = '" + SqlText(Session["ReportTitle"].ToString()) + "'";
                        OdbcCommand cmdUpdateControlMaster = new OdbcCommand(s1, conn);
                        cmdUpdateControlMaster.ExecuteNonQuery();
                        #endregion
                    }

                    #region Inserting into FavouriteReportUsers Table
                    // Everything in this loop, including the stored procedure call and the closing
                    // script, runs once per user in lsbxUsers. With an empty list nothing is
                    // inserted and the window stays open.
                    for (int i = 0; i < lsbxUsers.Items.Count; i++)
                    {
                        string str3 = lsbxUsers.Items[i].Value.ToString();
                        // The graph type is set only for format "5". When no graph button is
                        // ticked, it keeps the value from the previous user, which is empty for
                        // the first user.
                        if (str1 == "5")  //TO CHECK IF FORMAT IS GRAPH
                        {
                            if (rdoBtnLineGraph.Checked)
                            {
                                strGraphType = "Line";
                            }
                            else if (rdoBtnBarGraph.Checked)
                            {
                                strGraphType = "Bar";
                            }
                            else if (rdoBtnPieGraph.Checked)
                            {
                                strGraphType = "Pie";
                            }
                        }
                        if (ChkIsPreProcessed.Checked)
                        {
                            strIsPreProcessed = "1";
                        }
                        else
                        {
                            strIsPreProcessed = "0";
                        }

                        // Making this favourite a dashboard first sets isDashBoard to 'false'
                        // wherever it is 'true' on the signed-in user's FavouriteReportUsers rows.
                        // This applies to the signed-in user, not to str3.
                        if (ChkIsDashboard.Checked)
                        {
                            strGraphType = "Table";
                            strIsDashBoard = "1";

                            foreach (CLImport.ImportXmlData.FavouriteReportUsers objReportUsers in objFavReportUsersList)
                            {
                                if (Id.Equals(objReportUsers.FavouriteId) && UserId.Equals(objReportUsers.UserId))
                                {
                                    objReportUsers.IsDashboard = ChkIsDashboard.Checked.ToString();
                                }
                            }

                            strSQL = "update FavouriteReportUsers set isDashBoard='false' where USERID='" + SqlText(UserId) + "' and isDashBoard='true'";
                            cmdUpdateReport = new OdbcCommand(strSQL, conn);
                            cmdUpdateReport.ExecuteNonQuery();
                        }
                        else
                        {
                            strIsDashBoard = "0";
                        }

                        // The display order is one more than the highest DisplayOrder in the XML
                        // list loaded by Page_Load: a highest value of 4 gives 5, and no value
                        // above 0 gives 1. "Table" rows get 0. The list is not refreshed inside
                        // the loop, so every user in one save gets the same order.
                        int order = 1;
                        if (strGraphType != "Table")
                        {
                            int dispOrder = 0;
                            object objIdNo = 0;
                            foreach (CLImport.ImportXmlData.FavouriteReportUsers objRepUsers in objFavReportUsersList)
                            {
                                if (Convert.ToInt32(objIdNo) < Convert.ToInt32(objRepUsers.DisplayOrder))
                                {
                                    objIdNo = objRepUsers.DisplayOrder;
                                }
                            }
                            dispOrder = int.Parse(objIdNo.ToString());

                            if (dispOrder != 0)
                            {
                                order = dispOrder;
                                order++;
                            }
                            else
                            {
                                order = 1;
                            }


                        }
                        else
                        {
                            order = 0;
                        }

                        auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // The positional insert relies on the table's column order: favourite id,
                        // user code, dashboard flag, graph type, pre-processed flag, display
                        // order.
                        strSQL = "insert into FavouriteReportUsers values ('" + SqlText(strfavouriteid) + "', '" + SqlText(str3) + "','" + strIsDashBoard + "', '" + strGraphType + "','" + strIsPreProcessed + "','" + order + "')";
                        OdbcCommand cmdInsert = new OdbcCommand(strSQL, conn);
                        cmdInsert.ExecuteNonQuery();
                        cmdInsert.Dispose();
                        // One object is reused for every user. Each pass overwrites its fields and
                        // hands it to insertXmlNodeFavouriteReportUsers.
                        objFavReportUsers.FavouriteId = Id;
                        objFavReportUsers.UserId = str3;
                        objFavReportUsers.IsDashboard = ChkIsDashboard.Checked.ToString();
                        objFavReportUsers.GraphType = strGraphType;
                        objFavReportUsers.IsPreProcessed = strIsPreProcessed;
                        objFavReportUsers.DisplayOrder = order.ToString();

                        objImportXML.insertXmlNodeFavouriteReportUsers("FavouriteReportUsers", objFavReportUsers);
                        auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        // For actions other than "1" with a tile id in str2, the user gets an
                        // access right to that tile unless one already exists. strIdNo is reused
                        // for that lookup. For action "1" it therefore still holds the tile id
                        // found earlier, and the delete below removes the user's right to that
                        // tile.
                        if (cmbAction.SelectedValue.ToString() != "1" && str2 != "")
                        {
                            string strGetControlRights = "SELECT UserId from ControlAccessRights WHERE Controlid ='" + str2 + "' and UserId = '" + SqlText(str3) + "'";
                            strIdNo = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strGetControlRights);

                            if (strIdNo == "")
                            {
                                // The control id is inserted unquoted, as the numeric text built
                                // above.
                                string strUpdateControlAcessRights = "insert into ControlAccessRights(Controlid,UserId) values(" + str2 + ",'" + SqlText(str3) + "')";
                                fav.AddFavourite(connectionString, strUpdateControlAcessRights);
                            }
                        }

                        if (cmbAction.SelectedValue.ToString() == "1" && strIdNo != "")
                        {
                            string strUpdateControlAcessRights = "Delete ControlAccessRights where ControlId='" + SqlText(strIdNo) + "' and UserId ='" + SqlText(str3) + "'";
                            fav.AddFavourite(connectionString, strUpdateControlAcessRights);
                        }

                        // Runs prPostFavouriteReport on the same connection after each user's rows
                        // are written.
                        s1 = "exec prPostFavouriteReport";
                        delRecordusers.CommandText = s1;
                        delRecordusers.ExecuteNonQuery();

                        // The first script clicks btnSearch on the page that opened this window,
                        // and the second closes this window.
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSearch').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");

                    }
                    #endregion
                }
            }
            else
            {
                // Shown when the match count is 0 or more than 1.
                lblErrorMsg.Text = "Favourite report with this title already exists";
            }

        }
        catch (OdbcException excepODB)
        {
            // Database errors show a message and log the stack trace; statements that already ran
            // are not undone.
            lblErrorMsg.Text = "Error while Updating Favourite Report.";
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdate_Click", excepODB.StackTrace);
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Deletes the favourite found by its title, in this order: FAVOURITEREPORT and its users, the
    /// tile's access rights and the tile, pending post rows whose file name contains the title, and
    /// finally the XML entries for the query-string Id. The local objImportXML, objFavouriteList
    /// and connection hide the fields of the same names. Only ODBC errors are caught; when one
    /// occurs, the window stays open and shows a message.
    /// </summary>
    protected void btDelete_Click(object sender, EventArgs e)
    {
        CLImport.ImportXmlData objImportXML = new CLImport.ImportXmlData();
        List<CLImport.ImportXmlData.FavouriteReport> objFavouriteList = new List<CLImport.ImportXmlData.FavouriteReport>();
        try
        {
            strfavouriteid = string.Empty;
            strfavouriteid = (string)Session["favouriteid"];
            String strMenuId = "";

            objImportXML = new CLImport.ImportXmlData();

            objFavouriteList = objImportXML.ReadToFavouriteReportXml();
            OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();

            //Favourite report table query
            String strsqlfavid = "select id from FAVOURITEREPORT WHERE ReportTitle = '" + SqlText(Session["ReportTitle"].ToString()) + "'";
            OdbcCommand cmdfavrepid = new OdbcCommand(strsqlfavid, conn);
            // The id is looked up again by the title stored in Session, replacing the Session
            // favouriteid read above; the first matching row is used.
            strfavouriteid = (String)cmdfavrepid.ExecuteScalar();

            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // Users are deleted before the favourite, in one batch of two statements.
            strsqlfavid = "DELETE FAVOURITEREPORTUSERS WHERE FAVOURITEID ='" + SqlText(strfavouriteid) + "'; DELETE FAVOURITEREPORT WHERE ID ='" + SqlText(strfavouriteid) + "'";
            cmdfavrepid = new OdbcCommand(strsqlfavid, conn);
            cmdfavrepid.ExecuteNonQuery();
            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted FavouriteReportUsers", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            //Control Master
            strMenuId = "";

            // Builds the menu id as Page_Load does, but from the database id rather than from the
            // query-string Id.
            if (Convert.ToString(int.Parse(strfavouriteid)).Length <= 2)
            {
                strMenuId = "05." + strfavouriteid.Substring(13, 2) + ".00";
            }
            else
            {
                strMenuId = "05." + Convert.ToString(int.Parse(strfavouriteid)) + ".00";
            }

            // Access rights are deleted first, because their subquery finds the tiles through the
            // CONTROLMASTER rows that are deleted next.
            strsqlfavid = "Delete CONTROLACCESSRIGHTS where controlId in (select id from CONTROLMASTER WHERE MENUID ='" + strMenuId + "' and NAME = '" + SqlText(Session["ReportTitle"].ToString()) + "')";
            cmdfavrepid = new OdbcCommand(strsqlfavid, conn);
            cmdfavrepid.ExecuteNonQuery();

            strsqlfavid = "Delete CONTROLMASTER WHERE MENUID ='" + strMenuId + "' and NAME = '" + SqlText(Session["ReportTitle"].ToString()) + "'";
            cmdfavrepid = new OdbcCommand(strsqlfavid, conn);
            cmdfavrepid.ExecuteNonQuery();

            // Reuses the same command object by changing its text.
            strsqlfavid = "Delete postfavouritereportmaster where outputfilename like '%" + SqlText(Session["ReportTitle"].ToString()) + "%' and Executed='false' ";
            cmdfavrepid.CommandText = strsqlfavid;
            cmdfavrepid.ExecuteNonQuery();

            conn.Close();


            CLImport.ImportXmlData objDeleteFave = new CLImport.ImportXmlData();
            // The XML entries are removed only after every database statement has succeeded, and
            // they are keyed by the query-string Id.
            objDeleteFave.deleteXmlNodeFavouriteReportUsersNew("FavouriteReportUsers.xml", Id);
            objDeleteFave.deleteXmlNodeFavouriteReportNew("FavouriteReport.xml", Id);

            // Clicks the opener's search button by its full client id and then closes this window.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnSearch').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (OdbcException excepODB)
        {
            lblErrorMsg.Text = "Error while Deleting Favourite Report.";
            exp.WriteToLog("EditFavorites.aspx.cs:btDelete_Click", excepODB.StackTrace);
        }
    }

    /// <summary>
    /// The graph buttons appear only when the fifth item, index 4, is selected.
    /// </summary>
    protected void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
    {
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
    /// Ticking company dashboard locks the format, frequency, action, dashboard and pre-processed
    /// options, and the graph and mail-as buttons. It also clears action and frequency. Unticking
    /// enables them again but does not restore the cleared selections.
    /// </summary>
    protected void chkIsCompanyDashboard_CheckedChanged(object sender, EventArgs e)
    {
        if (chkIsCompanyDashboard.Checked)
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
    /// Ticking adds every grid user currently shown to lsbxUsers and skips codes already present.
    /// The last 15 characters are the code and all but the last 17 are the name, so "Name-
    /// C00000000000001" gives "C00000000000001" and "Name". Unticking unticks the rows shown and
    /// empties lsbxUsers entirely, including users added under another type filter.
    /// </summary>
    protected void chkAllRights_CheckedChanged(object sender, EventArgs e)
    {
        if (chkAllRights.Checked)
        {
            foreach (DataGridItem DataRow in grdControl.Items)
            {
                CheckBox chkbox = (CheckBox)DataRow.FindControl("chkbox");
                chkbox.Checked = true;
                lsbxUsers.DataTextField = chkbox.Text;

                string g = chkbox.Text;

                g = g.Substring((g.Length) - 15, 15);

                string k = chkbox.Text.Substring(0, chkbox.Text.Length - 17);

                if (lsbxUsers.Items.FindByValue(g) == null)
                    lsbxUsers.Items.Add(new ListItem(k, g));
            }
        }


        if (chkAllRights.Checked == true)
        {
            foreach (DataGridItem DataRow in grdControl.Items)
            {
                CheckBox chkbox = (CheckBox)DataRow.FindControl("chkbox");
                chkbox.Checked = true;

            }
        }

        if (chkAllRights.Checked == false)
        {
            foreach (DataGridItem DataRow in grdControl.Items)
            {
                CheckBox chkbox = (CheckBox)DataRow.FindControl("chkbox");
                chkbox.Checked = false;

            }
            lsbxUsers.Items.Clear();
        }
    }

    /// <summary>
    /// Only frequency "8" shows the weekday list that the update handler reads.
    /// </summary>
    protected void cmbFrequency_SelectedIndexChanged(object sender, EventArgs e)
    {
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
    /// Passes editing to the window that opened this one. It stores the query-string Id as FavId
    /// and "True" as EditSalesFav in Session, clicks btnCallSalesAnalysis on the opener, closes
    /// this window and logs each step. Nothing on this page is saved.
    /// </summary>
    protected void btUpdateSalesCriteria_Click(object sender, EventArgs e)
    {
        //Sales Analysis Call
        try
        {
            Session["FavId"] = Id;
            Session["EditSalesFav"] = "True";
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> Before Sales Analysis page call", "");
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnCallSalesAnalysis').click(); }</script>");
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> After Sales Analysis page call", "");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> After Edit Favourite page closed page call", "");
        }
        catch (Exception e3)
        {
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> Error ", e3.Message);
            exp.WriteToLog("EditFavorites.aspx.cs:btUpdateSalesCriteria_Click -> Error ", e3.StackTrace);
        }
    }

    /// <summary>
    /// Keeps lsbxUsers in step with one grid checkbox. Ticking adds the row's user, split as in
    /// chkAllRights_CheckedChanged, without a duplicate check. Unticking removes the user unless it
    /// is the only one left. In that case btUpdate is disabled and a message is shown, while the
    /// checkbox stays unticked and the user stays in the list.
    /// </summary>
    protected void chkbox_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chk = (CheckBox)sender;
        DataGridItem gridRow = (DataGridItem)chk.NamingContainer;

        if (chk.Checked == true)
        {
            lsbxUsers.DataTextField = chk.Text;

            string g = chk.Text;

            g = g.Substring((g.Length) - 15, 15);

            string k = chk.Text.Substring(0, chk.Text.Length - 17);

            lsbxUsers.Items.Add(new ListItem(k, g));
            

            if (lsbxUsers.Items.Count > 0)
            {
                btUpdate.Enabled = true;
                lblErrorMsg.Text = "";
            }
        }
        else
        {
                if (lsbxUsers.Items.Count == 1)
                {
                    btUpdate.Enabled = false;
                    lblErrorMsg.Text = "One user should be present in above list...";
                }
                else
                {
                    btUpdate.Enabled = true;
                    lblErrorMsg.Text = "";

                    lsbxUsers.DataTextField = chk.Text;

                    string g = chk.Text;

                    g = g.Substring((g.Length) - 15, 15);

                    string k = chk.Text.Substring(0, chk.Text.Length - 17);

                    // Items are matched by code, which is the item value.
                    for (int i = 0; i < lsbxUsers.Items.Count ; i++)
                    {
                        if (lsbxUsers.Items[i].Value == g)
                        {
                            lsbxUsers.Items.Remove(lsbxUsers.Items[i]);
                        }
                    }
                }
        }
    }

    /// <summary>
    /// Rebinds the grid to users under the signed-in user of the chosen type, or of every type
    /// except 3, 4 and 5 when the placeholder is chosen. It then ticks again the rows whose code is
    /// already in lsbxUsers, so selections survive a filter change. chkAllRights is unticked first.
    /// Session UserId must be present, or ToString throws.
    /// </summary>
    protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strData = string.Empty;
        if (chkAllRights.Checked)
            chkAllRights.Checked = false;

        if (!(string.IsNullOrEmpty(Session["UserId"].ToString())))
        {
            UserId = Session["UserId"].ToString();
        }

        DataTable dataTable = new DataTable();
        if (ddlUserType.SelectedIndex > 0)
        {
            strData = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren('" + SqlText(UserId) + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE Type='" + SqlText(ddlUserType.SelectedItem.Value) + "'))  order by USERNAME";
            
            OdbcDataAdapter odbcDBAdapter = new OdbcDataAdapter(strData, connectionString);
            odbcDBAdapter.Fill(dataTable);
            grdControl.DataSource = dataTable;
            grdControl.DataBind();
        }
        else
        {
            strData = "SELECT USERNAME + '- ' + USERCODE AS Name FROM dbo.fnGetUserChildren('" + SqlText(UserId) + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE TYPE NOT IN(3,4,5)))  order by USERNAME";
            
            OdbcDataAdapter odbcDBAdapter1 = new OdbcDataAdapter(strData, connectionString);
            odbcDBAdapter1.Fill(dataTable);
            grdControl.DataSource = dataTable;
            grdControl.DataBind();
        }

        foreach (DataGridItem gridRow in grdControl.Items)
        {
            CheckBox chkbox = (CheckBox)gridRow.FindControl("chkbox");
            lsbxUsers.DataTextField = chkbox.Text;

            string g = chkbox.Text;

            // Uses the same split as chkAllRights_CheckedChanged: the last 15 characters are the
            // code.
            g = g.Substring((g.Length) - 15, 15);

            string k = chkbox.Text.Substring(0, chkbox.Text.Length - 17);

            for (int i = 0; i < lsbxUsers.Items.Count; i++)
            {
                if (lsbxUsers.Items[i].Value == g)
                {
                    chkbox.Checked = true;
                }
            }
        }
    }

    protected void cmbSendAt_SelectedIndexChanged(object sender, EventArgs e)
    {
        
    }
}
