/*
 * Lets a user pick a state, month and year, list the scheme name prefixes (SPR) whose schemes end
 * in that month within the state's areas, and mark single schemes as validated or clear their
 * validation. Page_Load first checks the user's access to this page's URL and, on first load,
 * fills the state, year and month dropdowns. btnGetSPR_Click fills the SPR list. btnGo_Click shows
 * unvalidated schemes in grdControl and validated names in grdValidatedScheme. btnUpdate_Click
 * writes each row's checkbox to SCHEMEMASTER and then reloads both grids. Each button and checkbox
 * handler returns early when the access check failed, and they work through the connection con
 * that Page_Load builds on every request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Configuration;

namespace pridaTia
{
    public class frmValidateScheme : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.WebControls.Label lblState;
        protected System.Web.UI.WebControls.DropDownList ddlState;
        protected System.Web.UI.WebControls.Label lblFromDate;
        protected System.Web.UI.WebControls.DropDownList ddlMonth;
        protected System.Web.UI.WebControls.Label lblToDate;
        protected System.Web.UI.WebControls.DropDownList ddlYear;
        protected System.Web.UI.WebControls.Button btnGetSPR;
        protected System.Web.UI.WebControls.Label lblState0;
        protected System.Web.UI.WebControls.DropDownList ddlSPR;
        protected System.Web.UI.WebControls.Button btnGo;
        protected System.Web.UI.WebControls.Button btnUpdate;
        protected System.Web.UI.WebControls.Label lblErrorMsg;
        protected System.Web.UI.WebControls.CheckBox chkAll;
        protected System.Web.UI.WebControls.DataGrid grdControl;
        protected System.Web.UI.WebControls.TextBox TextBox1;
        protected System.Web.UI.WebControls.GridView grdValidatedScheme;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        /// <summary>
        /// Holds the unvalidated schemes loaded by fillDataGrid. It is cleared before each fill so
        /// that rows from an earlier load in the same request are not appended twice.
        /// </summary>
        DataSet oDS = new DataSet();
        Export exp = new Export();
        GenClass objGen = new GenClass();
        AreaTree areaObj = new AreaTree();

        protected string strLoginId;
        protected string strUserId;
        protected string valuesAfterOperation = "";
        protected string strQuery = "";
        protected string strFromDate = "";
        protected string strToDate = "";
        protected string strFavExists = "";
        string strConn;
        OdbcConnection con;
        protected System.Data.Odbc.OdbcConnection conUrl;
        protected System.Data.Odbc.OdbcCommand cmdUrl;

        protected System.Data.Odbc.OdbcCommand cm;
        protected System.Data.Odbc.OdbcCommand cmd;

        /// <summary>
        /// A missing setting gives null, which Convert.ToBoolean turns into false, so the non-Okta
        /// login page is then used.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }

        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        DataSet dsState;

        /// <summary>
        /// Set by Page_Load when the access check fails. Postback event handlers run after
        /// Page_Load in the same request, so each one checks this flag and returns before touching
        /// data.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // A separate connection used only for the access check, opened and closed within
                // this block.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string Url = HttpContext.Current.Request.FilePath;
                if (conUrl.State == 0)
                {
                    conUrl.Open();
                }
                // Returns a row only when the session's LoginId holds a right on the first
                // CONTROLMASTER entry whose Url matches this page.
                string strUserQry = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                 cm = new OdbcCommand(strUserQry, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is removed from the page's path (without any path info after it), so
                // "/validatescheme.aspx" is looked up as "validatescheme.aspx". The Url column must be stored in that form.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");


             
                // Tells whether this page is registered in CONTROLMASTER at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
                // Access is granted when the user has a right or the page is not registered. Only
                // a registered page with no matching right goes to the else branch: for example,
                // cm returns null while cmdUrl returns an Id.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("frmValidateScheme.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
                }
                else
                {
                    exp.WriteToLog("frmValidateScheme.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");
                    // Passing false and calling CompleteRequest ends the request without a
                    // ThreadAbortException. The return below skips the rest of Page_Load, including
                    // the postback setup.
                    Response.Redirect("Menu.aspx", false);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
            }
            catch (Exception ex)
            {
                // Any exception during the check, such as a failed connection, sends the user to
                // the login page that IsOktaLogin selects.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("frmValidateScheme.aspx.cs :Page Load ", ex.ToString());
            }

            // con is rebuilt on every request from the trimmed connection string, and the handlers
            // open and close it around each use.
            strConn = ConfigurationManager.AppSettings["ConnectionString"];
            con = new OdbcConnection(strConn.Trim());
            strLoginId = (string)Session["LoginId"];
            strUserId = (string)Session["UserId"];

            if (!this.Page.IsPostBack)
            {
                // Finds which area level counts as the state: the settings row pdistributorstate
                // holds a sequence number, and the LevelName for that number is used as the
                // AreaLevelMaster column name.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string strFieldName = objGen.ReturnScaler(strConn, strQuery);
                if (strFieldName == "")
                {
                    lblErrorMsg.Text = "Required settings are blank.";
                }
                else
                {
                    lblState.Text = strFieldName + " : ";
                    // The level name is spliced in as a column name, so a LevelName of Region
                    // would read RegionID as ID and Region as NAME. It must therefore name real
                    // columns of AreaLevelMaster.
                    strQuery = string.Format("SELECT DISTINCT {0}ID AS ID, {0} AS NAME FROM AreaLevelMaster WHERE {0}ID IS NOT NULL ORDER BY {0}", strFieldName);
                    dsState = objGen.FillCombo(strConn, "State", strQuery);
                    ddlState.DataSource = dsState;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // The placeholder sits at index 0, which is why btnGetSPR_Click requires
                    // SelectedIndex > 0.
                    ddlState.Items.Insert(0, "Select State");
                }
                strQuery = "select distinct Year from pdate order by Year";
                ddlYear.DataSource = objGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                ddlYear.DataTextField = "Year";
                ddlYear.DataValueField = "Year";
                ddlYear.DataBind();
                // The current year must be one of the pdate years, because assigning a
                // SelectedValue that is not in the list throws.
                ddlYear.SelectedValue = DateTime.Now.Year.ToString();
                strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonth.DataSource = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                ddlMonth.DataTextField = "monthname";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                // Month.ToString() has no leading zero (March gives 3), so pdate month values must
                // be stored unpadded for the current month to be preselected.
                ddlMonth.SelectedValue = DateTime.Now.Month.ToString();
            }
        }

        /// <summary>
        /// Saves every row's checkbox first and then reloads both grids to show the saved result.
        /// Rebinding first would replace the rows and lose the user's checkbox choices before they
        /// were read.
        /// </summary>
        public void btnUpdate_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            iterateGrid();
            fillDataGrid();
        }

        /// <summary>
        /// Example: 15 Feb 2024 gives 1 Feb 2024, plus one month is 1 Mar 2024, minus one day is 29
        /// Feb 2024. Leap years and 30- or 31-day months therefore come out right.
        /// </summary>
        public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
        {
            DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
            return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
        }

        protected void btnGo_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Index 0 is the Select SPR placeholder, so a real prefix must be chosen before the
            // grids load and the update controls are enabled.
            if (ddlSPR.SelectedIndex > 0)
            {
                lblErrorMsg.Text = "";
                fillDataGrid();
                btnUpdate.Enabled = true;
                chkAll.Visible = true;
            }
            else
            {
                lblErrorMsg.Text = "Please select SPR.";
            }
        }

        /// <summary>
        /// Runs two queries with the same filters that differ only in ValidatedOn. The first, bound
        /// to grdControl, lists unvalidated schemes with all columns. The second, bound to
        /// grdValidatedScheme, lists only the names of already validated ones.
        /// </summary>
        private void fillDataGrid()
        {
            Session["ErrorLocation"] = "SCHEMEMASTER ASPX.CS, FillDataGrid Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            DataSet dsValidatedScheme = new DataSet();
            try
            {
                oDS.Clear();
                con.Open();

                // The range covers the selected month and relies on the server culture parsing the
                // day-monthname-year text. With February 2024 selected, strToDate becomes
                // 2024-02-29.
                strFromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
                strToDate = LastDayOfMonthFromDateTime(Convert.ToDateTime(strFromDate.ToString())).ToString("yyyy-MM-dd");

                OdbcDataAdapter odbAdap;

                // A scheme qualifies when SchemeArea names some area whose AreaParentId contains
                // the state id, or contains the state id itself. Its ToDate must also fall in the
                // month, and its name before the first semicolon must equal the SPR, so ABC;2
                // matches ABC. Rows with groupscheme equal to 1 are left out.
                string query1 = @"SELECT SCHEMEMASTER.* 
                  FROM SCHEMEMASTER 
                  WHERE EXISTS (SELECT 1 FROM dbo.AreaParentList WHERE AreaParentId LIKE ? 
                         AND (SCHEMEMASTER.SchemeArea LIKE '%' + Areaid + '%' OR SCHEMEMASTER.SchemeArea LIKE ?)) 
                  AND ToDate >= ? 
                  AND ToDate <= ? 
                  AND (CASE 
                         WHEN CHARINDEX(';', SCHEMEMASTER.Name) > 0 
                         THEN SUBSTRING(SCHEMEMASTER.Name, 0, CHARINDEX(';', SCHEMEMASTER.Name)) 
                         ELSE SCHEMEMASTER.Name 
                       END) = ? 
                  AND ValidatedOn IS NULL 
                  AND ISNULL(groupscheme, 'false') <> 1";


                 odbAdap = new OdbcDataAdapter(query1, con);
                // ODBC binds parameters by position, so their order must follow the question
                // marks; the names are not used for binding.
                odbAdap.SelectCommand.Parameters.Add("@p1", OdbcType.VarChar).Value = "%" + ddlState.SelectedValue + "%";
                odbAdap.SelectCommand.Parameters.Add("@p2", OdbcType.VarChar).Value = "%" + ddlState.SelectedValue + "%";
                odbAdap.SelectCommand.Parameters.Add("@p3", OdbcType.DateTime).Value = strFromDate;
                odbAdap.SelectCommand.Parameters.Add("@p4", OdbcType.DateTime).Value = strToDate;
                odbAdap.SelectCommand.Parameters.Add("@p5", OdbcType.VarChar).Value = ddlSPR.SelectedValue;
                // A timeout of 0 lets the query run without limit.
                odbAdap.SelectCommand.CommandTimeout = 0;
                odbAdap.Fill(oDS, "SCHEMEMASTER");
                odbAdap.Dispose();
                oDS.AcceptChanges();

              string query2 = @"SELECT Name AS ValidatedScheme 
                  FROM SCHEMEMASTER 
                  WHERE EXISTS (SELECT 1 FROM dbo.AreaParentList WHERE AreaParentId LIKE ? 
                         AND (SCHEMEMASTER.SchemeArea LIKE '%' + Areaid + '%' OR SCHEMEMASTER.SchemeArea LIKE ?)) 
                  AND ToDate >= ? 
                  AND ToDate <= ? 
                  AND (CASE 
                         WHEN CHARINDEX(';', SCHEMEMASTER.Name) > 0 
                         THEN SUBSTRING(SCHEMEMASTER.Name, 0, CHARINDEX(';', SCHEMEMASTER.Name)) 
                         ELSE SCHEMEMASTER.Name 
                       END) = ? 
                  AND ValidatedOn IS NOT NULL 
                  AND ISNULL(groupscheme, 'false') <> 1";

                odbAdap = new OdbcDataAdapter(query2, con);
                odbAdap.SelectCommand.Parameters.Add("@p1", OdbcType.VarChar).Value = "%" + ddlState.SelectedValue + "%";
                odbAdap.SelectCommand.Parameters.Add("@p2", OdbcType.VarChar).Value = "%" + ddlState.SelectedValue + "%";
                odbAdap.SelectCommand.Parameters.Add("@p3", OdbcType.DateTime).Value = strFromDate;
                odbAdap.SelectCommand.Parameters.Add("@p4", OdbcType.DateTime).Value = strToDate;
                odbAdap.SelectCommand.Parameters.Add("@p5", OdbcType.VarChar).Value = ddlSPR.SelectedValue;
                odbAdap.SelectCommand.CommandTimeout = 0;
                odbAdap.Fill(dsValidatedScheme, "SCHEMEMASTER");
                odbAdap.Dispose();
                dsValidatedScheme.AcceptChanges();
                con.Close();
                Session["ErrorPosition"] = "After Checking CheckBox";
                grdControl.DataSource = oDS.Tables["SCHEMEMASTER"];
                grdControl.DataBind();
                grdValidatedScheme.DataSource = dsValidatedScheme;
                grdValidatedScheme.DataBind();
                // Must come after DataBind because it reads the controls of the rows just created.
                // It opens con itself, so con has to be closed beforehand.
                ShowFavCheckbox(grdControl);
            }
            catch (OdbcException odbcExp)
            {
                // Only OdbcException is caught here; other exceptions, such as a date that fails
                // to parse, propagate out of the method.
                exp.WriteToLog("ValidateScheme ASPX.CS, FillDataGrid Function", odbcExp.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open) { con.Close(); }
            }
            
         }

        /// <summary>
        /// Writes each grid row's checkbox back to SCHEMEMASTER by the id shown in lblID. It runs
        /// one update and one audit entry per row, whether or not that row changed.
        /// </summary>
        private void iterateGrid()
        {
            Session["ErrorLocation"] = "ValidateScheme ASPX.CS, IterateGrid Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            // Replaces con with a fresh connection, which fillDataGrid then reuses after this
            // method has closed it.
            con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].Trim());
            try
            {
                con.Open();
                foreach (DataGridItem dgi in grdControl.Items)
                {
                    OdbcCommand odbCmd;
                    string strInsQuery;

                    CheckBox chk = (CheckBox)dgi.FindControl("chkbox");
                    Label lbl = (Label)dgi.FindControl("lblID");

                    // Checking sets ValidatedOn and the validating login only while ValidatedOn is
                    // still null, so an already validated scheme keeps its first timestamp and
                    // user.
                    if (chk.Checked == true)
                    {
                        strInsQuery = "update schememaster set ValidatedOn=getdate(), ValidatedByUser=? where id=? and ValidatedOn is null";
                        valuesAfterOperation = "After Inserted Record From SCHEMEMASTER With ControlId=" + lbl.Text;

                        odbCmd = new OdbcCommand(strInsQuery, con);
                        odbCmd.Parameters.Add("@p1", OdbcType.VarChar).Value = strLoginId;
                        odbCmd.Parameters.Add("@p2", OdbcType.VarChar).Value = lbl.Text;

                    }
                    else
                    {
                        // Unchecking clears both columns with no condition on their current
                        // values.
                        strInsQuery = "update schememaster set ValidatedOn=NULL, ValidatedByUser=NULL where id=? ";
                        valuesAfterOperation = "After Inserted Record From SCHEMEMASTER With ControlId=" + lbl.Text;

                        odbCmd = new OdbcCommand(strInsQuery, con);
                        odbCmd.Parameters.Add("@p1", OdbcType.VarChar).Value = lbl.Text;
                    }
                    // A failure on one row is logged and the loop goes on with the next row, so
                    // part of the grid can be saved without the rest. The audit entry is written
                    // only after a successful update.
                    try
                    {
                        odbCmd.ExecuteNonQuery();
                        // The audit time is passed as month/day/year text in 24-hour form.
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                        odbCmd.Dispose();
                    }
                    catch (OdbcException odbcExp)
                    {
                        exp.WriteToLog("ValidateScheme ASPX.CS, IterateGrid Function", odbcExp.ToString());
                    }
                    Session["ErrorPosition"] = "After Insert Into SCHEMEMASTER in ValidateScheme page";
                }
            
                con.Close();
            }
            catch (OdbcException odbcExp)
            {
                exp.WriteToLog("ValidateScheme ASPX.CS, IterateGrid Function", odbcExp.ToString());
            
            }
        }

        /// <summary>
        /// Checks a row's box when its lblValidatedOn label has text. Rows with an empty or absent
        /// label keep their current state, so this method only ever sets boxes, never clears them.
        /// </summary>
        public void ShowFavCheckbox(DataGrid grdControl)
       {
            strFromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            strToDate = LastDayOfMonthFromDateTime(Convert.ToDateTime(strFromDate.ToString())).ToString("yyyy-MM-dd");

            // ExecuteScalar keeps only the first column of the first matching row. strFavExists
            // holds that value as text, or an empty string when no scheme ends in the month.
            strQuery = "SELECT * FROM SCHEMEMASTER WHERE ToDate >= ? AND ToDate <= ? AND ISNULL(groupscheme, 'false') <> 1";
            cmd = new OdbcCommand(strQuery, con);
            cmd.Parameters.Add("@p1", OdbcType.DateTime).Value = strFromDate;
            cmd.Parameters.Add("@p2", OdbcType.DateTime).Value = strToDate;

              con.Open();
            object resultVal = cmd.ExecuteScalar();
            con.Close();
            strFavExists = resultVal != null ? resultVal.ToString() : string.Empty;
            for (int Inc = 0; Inc < grdControl.Items.Count; Inc++)
            {
                Label lblValidatedOn;
                CheckBox chk;
                DataGridItem dgi;
                dgi = grdControl.Items[Inc];
                lblValidatedOn = (Label)dgi.FindControl("lblValidatedOn");
                chk = (CheckBox)dgi.FindControl("chkbox");
                if (lblValidatedOn != null && lblValidatedOn.Text != "")
                {
                    chk.Checked = true;
                }
            }
        }

        /// <summary>
        /// Clears both grids first so that results for an earlier SPR are not left beside a new
        /// list, then fills ddlSPR with distinct name prefixes.
        /// </summary>
        protected void btnGetSPR_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblErrorMsg.Text = "";
            grdControl.DataSource = null;
            grdControl.DataBind();
            grdValidatedScheme.DataSource = null;
            grdValidatedScheme.DataBind();
            try
            {
                if (ddlState.SelectedIndex > 0)
                {
                    con.Open();
                    strFromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
                    strToDate = LastDayOfMonthFromDateTime(Convert.ToDateTime(strFromDate.ToString())).ToString("yyyy-MM-dd");
                    // Only the area-id match inside SchemeArea is applied here, without the direct
                    // state-id match used by the grid queries. A name with no semicolon is listed
                    // whole.
                    strQuery = @"
                                 SELECT DISTINCT 
                                     CASE 
                                         WHEN CHARINDEX(';', Schememaster.Name) > 0 
                                         THEN SUBSTRING(Schememaster.Name, 0, CHARINDEX(';', Schememaster.Name)) 
                                         ELSE Schememaster.Name 
                                     END AS Name 
                                 FROM SCHEMEMASTER, 
                                     (SELECT Areaid FROM dbo.AreaParentList WHERE AreaParentId LIKE ?) AS Area 
                                 WHERE SchemeArea LIKE '%' + Area.Areaid + '%' 
                                     AND ToDate >= ? 
                                     AND ToDate <= ? 
                                     AND ISNULL(groupscheme, 'false') <> 1 
                                 ORDER BY Name";

                    DataSet dsSPR = new DataSet();
                    OdbcDataAdapter odbAdap = new OdbcDataAdapter(strQuery, con);
                    odbAdap.SelectCommand.Parameters.Add("@p1", OdbcType.VarChar).Value = "%" + ddlState.SelectedValue + "%";

                    odbAdap.SelectCommand.Parameters.Add("@p2", OdbcType.VarChar).Value = strFromDate;
                    odbAdap.SelectCommand.Parameters.Add("@p3", OdbcType.VarChar).Value = strToDate;

                    odbAdap.SelectCommand.CommandTimeout = 0;
                    odbAdap.Fill(dsSPR);
                    ddlSPR.DataSource = dsSPR;
                    ddlSPR.DataTextField = "Name";
                    ddlSPR.DataValueField = "Name";
                    ddlSPR.DataBind();
                    // Index 0 is the placeholder that btnGo_Click rejects.
                    ddlSPR.Items.Insert(0, "Select SPR");


                }
                else
                {
                    lblErrorMsg.Text = "Please select State.";
                }
            }
            catch (OdbcException odbcExp)
            {
                exp.WriteToLog("ValidateScheme ASPX.CS, btnGetSPR_Click Function", odbcExp.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open) { con.Close(); }
            }
        }

        /// <summary>
        /// Only changes the checkboxes on screen; nothing reaches the database until Update is
        /// clicked.
        /// </summary>
        protected void chkAll_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            foreach (DataGridItem dgi in grdControl.Items)
            {
                // Every row template must contain chkbox, otherwise the cast result is null and
                // the assignment throws.
                CheckBox chk = (CheckBox)dgi.FindControl("chkbox");
                chk.Checked = chkAll.Checked;
            }
        }
    }


}
