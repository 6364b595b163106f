/*
 * Drives entry of one field survey for an outlet and visit date, one brand at a time and then a
 * competition grid, with all state across postbacks kept in the session. Picking an outlet or date
 * runs btnCallMethod_Click, which shows the month's average SKU-billed count and the last visit,
 * and checks the date range. btnSaveGetDetails_Click then creates the TSMSurvey row, or opens the
 * edit popup if one exists, and starts IterateBrands. IterateBrands builds a question grid per
 * brand from prFetchQuestions; btnSave_Click saves it and advances Session["currentBrandIndex"].
 * After the last brand it loads the competition grid, and btnSaveCompitition_Click marks the
 * survey complete. Questions and grid columns are created in code, so Page_Load must rebuild them
 * from the session on every postback before any click handler reads them.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;
using AjaxControlToolkit;

public partial class TSMSurveyEntry : System.Web.UI.Page
{
    /// <summary>
    /// Database helper used for every query in the page; each call passes the ConnectionString app
    /// setting and a full SQL string.
    /// </summary>
    private GenClass genObj = new GenClass();
    /// <summary>
    /// Count of this TSM's surveys for the outlet in the visit date's month. The average shown in
    /// lblNoSkuBilled is divided by this count.
    /// </summary>
    public int strNoOfCalls = 0;
    private DataSet dsPramotion = new DataSet();
    private DataSet dsBrands = new DataSet();
    private DataSet dsTsmSurveyDetails = new DataSet();
    /// <summary>
    /// Sum of SKUBilledCount over the same surveys that are counted in strNoOfCalls.
    /// </summary>
    private int sumOfSkuBilled = 0;
    /// <summary>
    /// Set only for the current request; the copy that lasts between postbacks is
    /// Session["TSMSurveyId"], which the save handlers read.
    /// </summary>
    public int TSMSurveyId = 0;
    public int TSMPromotionId = 0;
    public int TSMCompititionId = 0;
    private bool isFirstBrand = false;
    /// <summary>
    /// Position in the brand list for the current request. Fields reset on every request, so the
    /// value is always reloaded from Session["currentBrandIndex"] before use.
    /// </summary>
    public int currentBrandIndex = 0;
    /// <summary>
    /// Server date as dd-MMM-yyyy, the same format the visit date box is filled with and sent back
    /// to SQL.
    /// </summary>
    public string currentServerDate;
    private int totalBrandsCount = 0;
    /// <summary>
    /// Brand whose questions are on screen. It is copied to Session["brandId"] so that
    /// btnSave_Click, in a later request, saves answers against the same brand.
    /// </summary>
    public string brandId = "";
    public string compitionSubGroupId = "";
    /// <summary>
    /// Scratch SQL string shared by several methods; btnSave_Click and btnSaveCompitition_Click
    /// declare their own local query instead.
    /// </summary>
    private string query = "";
    /// <summary>
    /// Number of promotion dropdowns per brand and per competition row, parsed each time from
    /// Session["noOfPromotion"].
    /// </summary>
    private int noOfPromotion = 0;
    /// <summary>
    /// 1 when the customer's ONOFF is ON and 2 when it is OFF; promotions with this LicType or
    /// LicType 3 are offered.
    /// </summary>
    private int LicType = 0;

    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Hara
    /// becomes O''Hara. Null is returned unchanged, and string concatenation then adds it as empty
    /// text.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Accepts plain numbers with an optional sign and a decimal point, such as "-12.5". Thousands
    /// separators, exponents and other text become the literal NULL. Null or empty input also
    /// becomes the literal NULL.
    /// </summary>
    private static string SqlNumber(string value)
    {
        // The parsed decimal only serves as a check. The caller gets the text exactly as typed, so
        // it is added to the SQL as a bare numeric literal.
        decimal number;
        if (!string.IsNullOrEmpty(value) && decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
        {
            return value;
        }
        return "NULL";
    }

    /// <summary>
    /// Runs before every click and change handler. On postbacks it rebuilds the dynamic controls
    /// first, so those handlers can find them by ID with their posted values.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Dates come from the database's getdate(), not the web server clock, so the page's
        // "today" matches the dates the queries compare against.
        if (!IsPostBack)
        {
            DateTime cserverDate = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));
            currentServerDate = cserverDate.ToString("dd-MMM-yyyy");
            // DATEDIFF in months from day 0, minus one, added back to day 0 gives the first day of
            // the previous month; a date in mid-month gives the 1st of the month before.
            DateTime pStartDate = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select DATEADD(mm, DATEDIFF(mm,0,getdate())-1, 0)"));

            lblTsmName.Text = (string)Session["UserName"];
            lblCurrentDate.Text = currentServerDate;
            txtVisitDate.Text = currentServerDate;
            // The PROMOTION setting's NAME column holds the number of promotion dropdowns. It is
            // kept in the session as text, and every use checks it for null or empty before
            // int.Parse.
            query = "SELECT NAME FROM SETTINGS WHERE ID ='PROMOTION'";
            string noOfPromotions = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            Session["noOfPromotion"] = noOfPromotions;

            // A first visit clears the question grid and competition flags from any earlier
            // survey, so the postback branch below does not rebuild stale controls.
            Session["dsQuestion"] = null;
            Session["CompititionData"] = null;
        }
        else
        {
            // The productivity panel is shown only by the response to a completed competition
            // save; any later postback hides it again.
            pnlProductivity.Visible = false;
            if (Session["dsQuestion"] != null)
            {
                // Controls added during Load still get their posted values before click handlers
                // run. This only works if the rebuilt IDs match the ones created when the grid was
                // first rendered.
                DataSet dsQuestion = (DataSet)Session["dsQuestion"];
                FillSkuDetails(dsQuestion);
            }
            if (Session["CompititionData"] != null)
            {
                // The competition grid's template columns are not restored by view state, so they
                // are re-added from Session["cols"] whenever a competition grid has been loaded.
                restore_columns();
            }
        }
    }

    protected void btnSaveGetDetails_Click(object sender, EventArgs e)
    {
        // All detail panels start hidden; only the branch that creates a new survey shows the
        // brand questions again.
        pnlSkuDetails.Visible = false;
        lblBrandSize.Visible = false;
        pnlCompetition.Visible = false;

        string selectQuery = "";
        string surveyId = "";
        // Clearing the edit mode makes btnSave_Click treat later saves as the new-survey flow and
        // move on to the next brand.
        Session["EditTSMSurveyId"] = null;
        // lblError is filled by btnCallMethod_Click when the visit date is out of range, so a date
        // that failed that check blocks creation here.
        if ((hdfCustomerid.Value != "") && (txtVisitDate.Text!=""  ) && (lblError.Text == ""))
        {
            selectQuery = "SELECT ID FROM TSMSurvey WHERE TSMID ='" + Session["UserId"] + "' AND OutletId ='" + SqlText(hdfCustomerid.Value.ToString()) + "' AND VisitDate ='" + SqlText(txtVisitDate.Text) + "' ";
            surveyId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], selectQuery);

            // A survey already exists for this TSM, outlet and date. The page writes a script into
            // the response that opens TsmSurveyEdit.aspx in a small popup window instead of
            // inserting a second row.
            if (surveyId != "")
            {
                TSMSurveyId = int.Parse(surveyId);
                Session["TSMSurveyId"] = TSMSurveyId;
                
                string res = "TsmSurveyEdit.aspx?TsmSurveyId=" + surveyId;
                string script = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=0,width=600,height=100,left=270,top=220,location=centre');mywin.location.href='" + res + "';mywin.focus();</script>";
                Response.Write(script);

            }
            else
            {
                // Positional VALUES list, so it depends on the column order of TSMSurvey. The
                // visit date is written twice, the creation date comes from the web server clock,
                // and a SKU-billed text that is not a plain number is stored as NULL.
                string query = "INSERT INTO TSMSurvey VALUES('" + Session["UserId"] + "','" + SqlText(hdfCustomerid.Value.ToString()) + "','" + SqlText(txtVisitDate.Text) + "','" + SqlText(txtVisitDate.Text) + "','" + DateTime.Now.ToString("dd-MMM-yyyy") + "'," + SqlNumber(txtSkuBilled.Text) + ",0)";
                TSMSurveyId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], query);
                Session["TSMSurveyId"] = TSMSurveyId;
                isFirstBrand = true;
                pnlSkuDetails.Visible = true;
                lblBrandSize.Visible = true;
                // Brand id from the SETTINGS table whose brand name the next query replaces with a
                // fixed label.
                string skuFlavourId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");
                // Table "Brand" has the brand id in column 0, the display name in column 1 and
                // SeqNo in column 2. IterateBrands reads columns 0 and 1 and relies on the SeqNo
                // order.
                dsBrands = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", "select distinct PItem.BRANDID, case when PItem.BRANDID ='" + skuFlavourId + "' then 'SMIRNOFF FLAVOUR' else BRAND end,SeqNo from PItem,TsmSurveyBrandSequence where PItem.brandid = TsmSurveyBrandSequence.brandid and TSMRelevance = '1' order by SeqNo");
                Session["dsBrands"] = dsBrands;
                // With no relevant brands the panels stay hidden and the flow stops here; no
                // competition grid is loaded.
                if (dsBrands.Tables["Brand"].Rows.Count > 0)
                {
                    currentBrandIndex = 0;
                    Session["currentBrandIndex"] = currentBrandIndex;
                    totalBrandsCount = dsBrands.Tables["Brand"].Rows.Count - 1;
                    IterateBrands();
                }
            }
        }
    }

    #region "CallMethodEvents"
    protected void btnCallMethod_Click(object sender, EventArgs e)
    {
        // The handler is also called directly from the text-change handlers, so the update panels
        // are refreshed explicitly.
        uplLabel.Update();
        uplSkuDetails.Update();
        UpCompetition.Update();
        UpTsmSurvey.Update();
        pnlSkuDetails.Visible = false;
        lblBrandSize.Visible = false;
        pnlCompetition.Visible = false;

        string selectQuery = "";

        lblNoSkuBilled.Text = "";
        // The two dates are the allowed range for a new visit: from the first day of the previous
        // month up to the database's current time.
        DateTime lastModifiedDate = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));
        DateTime modifyStartDate = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select DATEADD(mm, DATEDIFF(mm,0,getdate())-1, 0)"));
        if ((hdfCustomerid.Value != "") && (txtVisitDate.Text != ""))
        {
            lblError.Text = "";
            // Reading the stored SKU-billed count also tells whether a survey exists for this
            // outlet and date: an empty result means none does.
            query = "select SKUBilledCount from TSMSurvey where TSMID ='" + Session["UserId"] + "' and OutletId ='" + SqlText(hdfCustomerid.Value.ToString()) + "' and VisitDate = '" + SqlText(txtVisitDate.Text) + "'";
            txtSkuBilled.Text = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (txtSkuBilled.Text != "")
            {
                // Counts this TSM's surveys for the outlet in the visit date's month, up to and
                // including that date. Example: 3 surveys summing 10 give an integer average of 10
                // / 3 = 3.
                query = "select COUNT(*),ISNULL(sum(SKUBilledCount),0) from TSMSurvey where TSMID ='" + Session["UserId"] + "' and OutletId ='" + SqlText(hdfCustomerid.Value.ToString()) + "' and MONTH(VisitDate) = MONTH('" + SqlText(txtVisitDate.Text) + "') and year(VisitDate) = year('" + SqlText(txtVisitDate.Text) + "') and VisitDate <= '" + SqlText(txtVisitDate.Text) + "'";
                dsTsmSurveyDetails = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
                strNoOfCalls = int.Parse((dsTsmSurveyDetails.Tables[0].Rows[0][0].ToString()));
                sumOfSkuBilled = int.Parse(dsTsmSurveyDetails.Tables[0].Rows[0][1].ToString());

                // The guard avoids dividing by zero and leaves the label empty when all counts are
                // zero.
                if ((strNoOfCalls > 0) && (sumOfSkuBilled > 0))
                {
                    lblNoSkuBilled.Text = Convert.ToString(sumOfSkuBilled / strNoOfCalls);
                }
            }
            else
            {
                // Only a date with no survey yet is range-checked. Convert.ToDateTime uses the
                // server culture and throws if the text cannot be read as a date.
                if ((Convert.ToDateTime(txtVisitDate.Text) < modifyStartDate) || (Convert.ToDateTime(txtVisitDate.Text) > lastModifiedDate))
                {
                    lblError.Text = "The Visit Date should be in betweeen " + modifyStartDate.ToShortDateString() + " and " + lastModifiedDate.ToShortDateString() + ".";
                    txtSkuBilled.Text = "";
                    lblLastVisitDateValue.Text = "";
                }
                
              }

            // Most recent visit strictly before the chosen date. With no earlier visit, the label
            // shows the chosen date itself.
            selectQuery = "select MAX(visitdate) from TSMSurvey where TSMID ='" + Session["UserId"] + "' and OutletId ='" + SqlText(hdfCustomerid.Value.ToString()) + "' and VisitDate < '" + SqlText(txtVisitDate.Text) + "'";
            string lastVisitDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], selectQuery);
            if (lastVisitDate != "")
            {
                DateTime ldate = Convert.ToDateTime(lastVisitDate);
                lblLastVisitDateValue.Text = ldate.ToString("dd-MMM-yyyy");
            }
            else
            {
                lblLastVisitDateValue.Text = txtVisitDate.Text;
            }
        }
    }


    #endregion

    #region "populateVisitDate"
    /// <summary>
    /// The visit date and the customer code both trigger the same refresh. btnCallMethod_Click does
    /// not read sender or e, so nulls are passed.
    /// </summary>
    protected void txtVisitDate_TextChanged(object sender, EventArgs e)
    {
        btnCallMethod_Click(null, null);
    }

    protected void txtCustomerCode_TextChanged(object sender, EventArgs e)
    {
        btnCallMethod_Click(null, null);
    }


    #endregion

    /// <summary>
    /// Previews the monthly average as if this visit were already saved. It counts only earlier
    /// surveys, adds the typed value and divides by count plus one. Example: 2 earlier visits
    /// summing 8 plus a typed 4 give 12 / 3 = 4.
    /// </summary>
    protected void txtSkuBilled_TextChanged(object sender, EventArgs e)
    {
        query = "select COUNT(*),ISNULL(sum(SKUBilledCount),0) from TSMSurvey where TSMID ='" + Session["UserId"] + "' and OutletId ='" + SqlText(hdfCustomerid.Value.ToString()) + "' and MONTH(VisitDate) = MONTH('" + SqlText(txtVisitDate.Text) + "') and year(VisitDate) = year('" + SqlText(txtVisitDate.Text) + "') and VisitDate < '" + SqlText(txtVisitDate.Text) + "'";
        dsTsmSurveyDetails = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
        // COUNT and ISNULL(SUM,0) always return one row, so Rows[0] exists even for an outlet with
        // no earlier visits.
        strNoOfCalls = int.Parse((dsTsmSurveyDetails.Tables[0].Rows[0][0].ToString()));
        sumOfSkuBilled = int.Parse(dsTsmSurveyDetails.Tables[0].Rows[0][1].ToString());
        if (txtSkuBilled.Text != "")
        {
            // int.Parse throws on anything but a whole number, so a decimal or text entry makes
            // this postback fail.
            sumOfSkuBilled = sumOfSkuBilled + int.Parse(txtSkuBilled.Text);
        }
        // With no earlier visit in the month, strNoOfCalls is 0 and the label keeps its previous
        // text.
        if ((strNoOfCalls > 0) && (sumOfSkuBilled > 0))
        {
            lblNoSkuBilled.Text = Convert.ToString(sumOfSkuBilled / (strNoOfCalls + 1));
        }

    }

    /// <summary>
    /// Index 0 of the promotion list means a promotion exists; only then is the table of promotion
    /// dropdowns shown. The save and edit handlers use the same index meaning.
    /// </summary>
    protected void rblBrandPromotionExists_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rblBrandPromotionExists.SelectedIndex == 0)
        {
            tblBrandPramotionDetails.Visible = true;
        }
        else
        {
            tblBrandPramotionDetails.Visible = false;
        }
    }

    /// <summary>
    /// Saves the on-screen brand's answers and promotion, then either moves to the next brand or
    /// closes the single-brand edit. Whether any answers already exist for this survey and brand
    /// decides between UPDATE and INSERT.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        string query = "";
        string selectQuery = "";
        string strItemId = "";
        string strQuestionId = "";
        string strAnswerValue = "";
        string updateQuery = "";
        string PromotionId = "";
        int PromotionCount = 0;

        // Session["brandId"] is set by IterateBrands or by the single-brand edit path, whichever
        // built the grid now on screen.
        if (Session["brandId"] != null)
            brandId = (string)Session["brandId"];

        // Counts stored answers for this survey whose item belongs to the current brand. A nonzero
        // count means the brand was saved before and its answers are updated in place.
        selectQuery = "select count(*) from TSMSurveyAnswers,PItem where  TSMSurveyAnswers.ItemId = PItem.ItemId and TSMSurveyId =" + int.Parse(Session["TSMSurveyId"].ToString()) + " and BRANDID = '" + SqlText(brandId) + "' ";
        PromotionCount = int.Parse(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], selectQuery));
        // The question table rebuilt in Page_Load from this same session value, so its rows and
        // columns line up with the controls in tblQuestions.
        DataSet dsQuestion = (DataSet)Session["dsQuestion"];
        if (PromotionCount > 0)
        {
            // Row 0 of the question table carries item ids, so question rows start at 1. In each
            // row, column 1 is the question id and column 3 the answer type: 1 is a radio list, 2
            // is a text box, and 4 is a read-only row that is skipped.
            for (int iRowCount = 1; iRowCount < dsQuestion.Tables[0].Rows.Count; iRowCount++)
            {
                strQuestionId = dsQuestion.Tables[0].Rows[iRowCount][1].ToString();
                for (int iColumnCount = 0; iColumnCount < dsQuestion.Tables[0].Columns.Count; iColumnCount++)
                {
                    // Columns 0 to 6 hold question data; each column after 6 is one item, and its
                    // id sits in row 0 of that column.
                    if (iColumnCount > 6)
                    {
                        strItemId = dsQuestion.Tables[0].Rows[0][iColumnCount].ToString();
                        if (dsQuestion.Tables[0].Rows[iRowCount][3].ToString() == "1")  //Radiobutton List
                        {
                            // The ID must match FillSkuDetails: radio lists are named from the row
                            // number and the column name.
                            RadioButtonList rblist = (RadioButtonList)tblQuestions.FindControl("rbList_" + iRowCount.ToString() + dsQuestion.Tables[0].Columns[iColumnCount].ColumnName.ToString());
                            // A list with nothing selected gives an empty SelectedValue, which
                            // SqlNumber turns into NULL.
                            strAnswerValue = SqlNumber(rblist.SelectedValue.ToString());
                            updateQuery = "UPDATE TSMSurveyAnswers SET AnswerValue = " + strAnswerValue + ",CreatedDate = '" + DateTime.Now.ToString("dd-MMM-yyyy") + @"' WHERE TSMSurveyId = " + int.Parse(Session["TSMSurveyId"].ToString()) + @" and QuestionId = " + SqlNumber(strQuestionId) + @" and ItemId = '" + SqlText(strItemId) + @"'";

                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], updateQuery);
                        }
                        else if (dsQuestion.Tables[0].Rows[iRowCount][3].ToString() == "2")  //TextBox
                        {
                            // Text boxes are named from the row number and the column index,
                            // unlike radio lists, which use the column name.
                            TextBox tbtextbox = (TextBox)tblQuestions.FindControl("txt_" + iRowCount.ToString() + iColumnCount.ToString());
                            strAnswerValue = SqlNumber(tbtextbox.Text);
                            updateQuery = "UPDATE TSMSurveyAnswers SET AnswerValue = " + strAnswerValue + ",CreatedDate = '" + DateTime.Now.ToString("dd-MMM-yyyy") + @"' WHERE TSMSurveyId = " + int.Parse(Session["TSMSurveyId"].ToString()) + @" and QuestionId = " + SqlNumber(strQuestionId) + @" and ItemId = '" + SqlText(strItemId) + @"'";

                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], updateQuery);

                        }
                    }
                }
            }
            // Runs after every answer for the brand is written. It is given the survey id and the
            // brand id.
            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], "EXEC prUpdateInactiveTSMQuestion '" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + SqlText(brandId) + "'");
            // A promotion row is kept only when promotion is set to yes or a remark was typed;
            // otherwise the else branch below deletes any earlier one.
            if ((txtRemark.Text != "") || (rblBrandPromotionExists.SelectedIndex == 0))
            {
                query = "select Id from TsmSurveyPromotion where TSMSurveyID = '" + int.Parse(Session["TSMSurveyId"].ToString()) + "' and BrandID = '" + SqlText(brandId) + "'";
                PromotionId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (rblBrandPromotionExists.SelectedIndex == 0)
                {
                    // Reuse the brand's existing promotion row if there is one, so each survey and
                    // brand keeps at most one promotion row from this path.
                    if (PromotionId == "") 
                    { 
                    query = "INSERT INTO TsmSurveyPromotion VALUES('" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + SqlText(brandId) + "','" + SqlText(txtRemark.Text) + "',1)";
                    TSMPromotionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    Session["TSMPromotionId"] = TSMPromotionId;
                    }
                    else { TSMPromotionId = int.Parse(PromotionId); Session["TSMPromotionId"] = TSMPromotionId;
                    query = "UPDATE TsmSurveyPromotion set Remarks ='" + SqlText(txtRemark.Text) + "',PromotionExist =1 where Id = '" + int.Parse(Session["TSMPromotionId"].ToString()) + "'";
                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    }
                    // The details are deleted and written again, one row per dropdown, including
                    // dropdowns left at None. The edit path relies on this count when it
                    // preselects the dropdowns.
                    query = "DELETE from  TsmSurveyPromotionDetails where PromotionId =" + int.Parse(Session["TSMPromotionId"].ToString());
                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                    for (int idx = 1; idx <= noOfPromotion; idx++)
                    {
                        DropDownList ddlPromotion = (DropDownList)tblBrandPramotionDetails.FindControl("ddlBrandPramotion" + idx.ToString());
                        query = "INSERT INTO TsmSurveyPromotionDetails VALUES(" + int.Parse(Session["TSMPromotionId"].ToString()) + "," + SqlNumber(ddlPromotion.SelectedValue.ToString()) + ")";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    }
                }
                else if (txtRemark.Text != "")
                {
                    // Promotion set to no but a remark given: the row is kept with PromotionExist
                    // 0, and any details from an earlier yes are deleted.
                    if (PromotionId == "") { 
                    query = "INSERT INTO TsmSurveyPromotion VALUES('" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + SqlText(brandId) + "','" + SqlText(txtRemark.Text) + "',0)";
                    TSMPromotionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    Session["TSMPromotionId"] = TSMPromotionId;
                    }
                    else {TSMPromotionId = int.Parse(PromotionId); Session["TSMPromotionId"] = TSMPromotionId;
                    query = "UPDATE TsmSurveyPromotion set Remarks ='" + SqlText(txtRemark.Text) + "',PromotionExist =0 where Id = '" + int.Parse(Session["TSMPromotionId"].ToString()) + "'";
                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    }
                    query = "DELETE from  TsmSurveyPromotionDetails where PromotionId =" + int.Parse(Session["TSMPromotionId"].ToString());
                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                }
            }
            else
            {
                // Promotion set to no and no remark: an earlier promotion of the brand and its
                // details are removed.
                using (System.Data.Odbc.OdbcConnection con = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
                {
                    // ODBC binds the ? markers by position, so the parameter names are only labels
                    // and the order of the two AddWithValue calls must match the markers.
                    System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand("DELETE from TsmSurveyPromotionDetails where PromotionId in (select Id from TsmSurveyPromotion where TSMSurveyID = ? and BrandID = ?)", con);
                    cmd.Parameters.AddWithValue("@TSMSurveyID", int.Parse(Session["TSMSurveyId"].ToString()));
                    cmd.Parameters.AddWithValue("@BrandID", brandId);
                    con.Open();
                    cmd.ExecuteNonQuery();
                    // The details are deleted first, while the subquery can still find the
                    // promotion rows, and then the promotion rows go. The same two parameters are
                    // reused.
                    cmd.CommandText = "DELETE from TsmSurveyPromotion where TSMSurveyID = ? and BrandID = ?";
                    cmd.ExecuteNonQuery();
                }
            }
            
        }
        else
        {
            // No stored answers for this brand, so one row per question and item is inserted. The
            // VALUES list is positional: survey, question, item, answer, date.
            for (int iRowCount = 1; iRowCount < dsQuestion.Tables[0].Rows.Count; iRowCount++)
            {
                strQuestionId = dsQuestion.Tables[0].Rows[iRowCount][1].ToString();
                for (int iColumnCount = 0; iColumnCount < dsQuestion.Tables[0].Columns.Count; iColumnCount++)
                {
                    if (iColumnCount > 6)
                    {
                        strItemId = dsQuestion.Tables[0].Rows[0][iColumnCount].ToString();
                        if (dsQuestion.Tables[0].Rows[iRowCount][3].ToString() == "1")  //Radiobutton List
                        {
                            RadioButtonList rblist = (RadioButtonList)tblQuestions.FindControl("rbList_" + iRowCount.ToString() + dsQuestion.Tables[0].Columns[iColumnCount].ColumnName.ToString());
                            strAnswerValue = SqlNumber(rblist.SelectedValue.ToString());
                            query = "INSERT INTO TSMSurveyAnswers VALUES(" + int.Parse(Session["TSMSurveyId"].ToString()) + "," + SqlNumber(strQuestionId) + ",'" + SqlText(strItemId) + "'," + strAnswerValue + ",'" + DateTime.Now.ToString("dd-MMM-yyyy") + "')";
                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        }
                        else if (dsQuestion.Tables[0].Rows[iRowCount][3].ToString() == "2")  //TextBox
                        {
                            TextBox tbtextbox = (TextBox)tblQuestions.FindControl("txt_" + iRowCount.ToString() + iColumnCount.ToString());
                            strAnswerValue = SqlNumber(tbtextbox.Text);
                            query = "INSERT INTO TSMSurveyAnswers VALUES(" + int.Parse(Session["TSMSurveyId"].ToString()) + "," + SqlNumber(strQuestionId) + ",'" + SqlText(strItemId) + "'," + strAnswerValue + ",'" + DateTime.Now.ToString("dd-MMM-yyyy") + "')";
                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        }
                    }
                }
            }
            // Same procedure call as in the update branch, made after the inserts.
            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], "EXEC prUpdateInactiveTSMQuestion '" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + SqlText(brandId) + "'");
            if ((txtRemark.Text != "") || (rblBrandPromotionExists.SelectedIndex == 0))
            {
                if (rblBrandPromotionExists.SelectedIndex == 0)
                {
                    // This branch inserts a new promotion row without first looking for an
                    // existing one for the brand.
                    query = "INSERT INTO TsmSurveyPromotion VALUES('" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + SqlText(brandId) + "','" + SqlText(txtRemark.Text) + "',1)";
                    TSMPromotionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    Session["TSMPromotionId"] = TSMPromotionId;
                    // One detail row per dropdown, which keeps the count that the edit path
                    // expects.
                    noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                    for (int idx = 1; idx <= noOfPromotion; idx++)
                    {
                        DropDownList ddlPromotion = (DropDownList)tblBrandPramotionDetails.FindControl("ddlBrandPramotion" + idx.ToString());
                        query = "INSERT INTO TsmSurveyPromotionDetails VALUES(" + int.Parse(Session["TSMPromotionId"].ToString()) + "," + SqlNumber(ddlPromotion.SelectedValue.ToString()) + ")";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    }
                }
                else if (txtRemark.Text != "")
                {
                    // Remark without promotion: the promotion row is stored with PromotionExist 0
                    // and no detail rows.
                    query = "INSERT INTO TsmSurveyPromotion VALUES('" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + SqlText(brandId) + "','" + SqlText(txtRemark.Text) + "',0)";
                    TSMPromotionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    Session["TSMPromotionId"] = TSMPromotionId;
                    
                }
            }
        }

        //if user has clicked on next then so increment index position by one and save next brand details.
        if ((Session["EditTSMSurveyId"] == null) || ((string)Session["EditTSMSurveyId"] == "SkipNContinue"))
        {
            // The index is reloaded from the session because fields reset each request. After the
            // last brand, IterateBrands switches to the competition grid instead of showing
            // questions.
            currentBrandIndex = int.Parse(Session["currentBrandIndex"].ToString());

            currentBrandIndex++;
            Session["currentBrandIndex"] = currentBrandIndex;
            IterateBrands();
        }
        else //means user has to edit single screen details. so heshe will come back to master screen.
        {
            // Single-brand edit: the question panel closes and no further brand is loaded.
            uplLabel.Update();
            lblBrandSize.Text = "";
            lblBrandSize.Visible = false;
            pnlSkuDetails.Visible = false;

        }
    }

    /// <summary>
    /// Shows either the brand at Session["currentBrandIndex"] or, once the index has passed the
    /// last brand, the competition grid. Callers must first set Session["dsBrands"] and
    /// Session["currentBrandIndex"].
    /// </summary>
    public void IterateBrands()
    {
        dsBrands = (DataSet)Session["dsBrands"];
        currentBrandIndex = int.Parse(Session["currentBrandIndex"].ToString());
        if (currentBrandIndex < dsBrands.Tables[0].Rows.Count)
        {
            uplLabel.Update();
            lblBrandSize.Text = dsBrands.Tables[0].Rows[currentBrandIndex][1].ToString();
            // On a postback Page_Load has already added the previous brand's grid and dropdowns,
            // so both tables are cleared before the new brand's controls are built.
            tblQuestions.Rows.Clear();
            tblBrandPramotionDetails.Rows.Clear();
            brandId = dsBrands.Tables[0].Rows[currentBrandIndex][0].ToString();
            Session["brandId"] = brandId;
            // prFetchQuestions arguments: user id, brand id, outlet id, the constant 1, and the
            // visit date.
            string selectQuery = "exec prFetchQuestions '" + Session["UserId"] + "','" + SqlText(brandId) + "','" + SqlText(hdfCustomerid.Value.ToString()) + "',1,'" + SqlText(txtVisitDate.Text) + "' ";
            DataSet dsQuestion = new DataSet();
            dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Question", selectQuery);

            FillSkuDetails(dsQuestion);
            // Stored so that the next postback can rebuild the same controls in Page_Load and
            // btnSave_Click can walk the same rows and columns.
            Session["dsQuestion"] = dsQuestion;
            // Each new brand starts with promotion set to no, the dropdown table hidden and an
            // empty remark.
            rblBrandPromotionExists.SelectedIndex = 1;
            tblBrandPramotionDetails.Visible = false;
            txtRemark.Text = "";
        }
        else
        {
            // Past the last brand: the question panel is hidden and the competition grid is built
            // for the survey.
            pnlSkuDetails.Visible = false;
            lblBrandSize.Visible = false;
            pnlCompetition.Visible = true;
            uplLabel.Update();
            UpCompetition.Update();
            LoadCompetitionData();
        }
    }

    /// <summary>
    /// Builds tblQuestions from a prFetchQuestions result and then adds the promotion dropdowns. It
    /// is called both when a brand is first shown and on every later postback, so the control IDs
    /// it builds must be stable.
    /// </summary>
    public void FillSkuDetails(DataSet dsQuestion)
    {
        HtmlTableRow TableRow = new HtmlTableRow();
        for (int count = 0; count < dsQuestion.Tables[0].Columns.Count; count++)
        {
            // Only the question text (column 2) and item columns (after 6) are shown; each column
            // caption becomes a header cell.
            if ((count == 2) || (count > 6))
            {
                DataColumn dc = dsQuestion.Tables[0].Columns[count];
                HtmlTableCell th = new HtmlTableCell();
                th.InnerText = dc.Caption;

                th.Attributes.Add("class", "GridHead DataGridFixedHeader");
                TableRow.Cells.Add(th);
            }
        }
        TableRow.Attributes.Add("class", "GridHead DataGridFixedHeader");
        tblQuestions.Rows.Add(TableRow);
        string iteval = "";
        string commadelimvalue = "";
        // Row 0 holds item ids, not a question, so it gets no screen row.
        for (int row = 1; row < dsQuestion.Tables[0].Rows.Count; row++)
        {
            HtmlTableRow r1 = new HtmlTableRow();
            r1.EnableViewState = true;
            for (int col = 0; col < dsQuestion.Tables[0].Columns.Count; col++)
            {
                if ((col == 2) || (col > 6))
                {
                    // The question text cell and every cell of a type 4 row are plain labels; item
                    // cells of type 4 rows are coloured blue to set them apart.
                    if ((col == 2) || (dsQuestion.Tables[0].Rows[row][3].ToString() == "4"))
                    {
                        HtmlTableCell CellRow = new HtmlTableCell();
                        Label lblHeading = new Label();
                        lblHeading.ID = "lbl_" + row.ToString() + col.ToString();
                        lblHeading.Text = dsQuestion.Tables[0].Rows[row][col].ToString();
                        lblHeading.CssClass = "tblLabel";
                        if ((dsQuestion.Tables[0].Rows[row][3].ToString() == "4") && (col != 2))
                        {
                            lblHeading.ForeColor = System.Drawing.Color.Blue;
                        }
                        lblHeading.EnableViewState = true;
                        lblHeading.Attributes.Add("runat", "server");
                        CellRow.Controls.Add(lblHeading);
                        r1.Cells.Add(CellRow);
                    }
                    else
                    {
                        if (dsQuestion.Tables[0].Rows[row][3].ToString() == "1")
                        {
                            HtmlTableCell radioOption = new HtmlTableCell();
                            RadioButtonList rblist = new RadioButtonList();
                            // The radio list is named from the row number and the column name,
                            // which btnSave_Click rebuilds to find it.
                            rblist.ID = "rbList_" + row.ToString() + dsQuestion.Tables[0].Columns[col].ColumnName.ToString();
                            rblist.RepeatDirection = RepeatDirection.Horizontal;
                            iteval = dsQuestion.Tables[0].Rows[row][4].ToString();
                            iteval = iteval.Substring(0, iteval.Length );
                            // Column 4 has the option texts and column 5 the option values, both
                            // comma-separated and paired by position. The value list needs at
                            // least as many entries as the text list, or the indexing below
                            // throws.
                            commadelimvalue = dsQuestion.Tables[0].Rows[row][5].ToString();
                            commadelimvalue = commadelimvalue.Substring(0, commadelimvalue.Length );
                            String[] arr = iteval.Split(',');
                            String[] arrCommaDelim = commadelimvalue.Split(',');
                            for (int cnt = 0; cnt < arr.Length; cnt++)
                            {
                                ListItem li = new ListItem(arr[cnt], arrCommaDelim[cnt]);
                                rblist.Items.Add(li);
                            }
                            // The stored answer is preselected and needs to match one of the
                            // option values.
                            rblist.SelectedValue = dsQuestion.Tables[0].Rows[row][col].ToString();
                            rblist.Width = 50;
                            rblist.EnableViewState = true;
                            rblist.Attributes.Add("runat", "server");
                            rblist.CssClass = "tblRadioButton";
                            radioOption.Controls.Add(rblist);
                            r1.Cells.Add(radioOption);
                        }
                        else if (dsQuestion.Tables[0].Rows[row][3].ToString() == "2")
                        {
                            HtmlTableCell txtColumn = new HtmlTableCell();
                            TextBox tbtextbox = new TextBox();
                            tbtextbox.ID = "txt_" + row.ToString() + col.ToString();
                            tbtextbox.CssClass = "tblLabel";
                            tbtextbox.Text = dsQuestion.Tables[0].Rows[row][col].ToString();
                            tbtextbox.EnableViewState = true;
                            tbtextbox.Attributes.Add("runat", "server");
                            txtColumn.Controls.Add(tbtextbox);
                            r1.Cells.Add(txtColumn);

                            // The extender filters typing in the browser to digits and the decimal
                            // point; on the server the text still goes through SqlNumber before it
                            // is used in SQL.
                            AjaxControlToolkit.FilteredTextBoxExtender fte = new AjaxControlToolkit.FilteredTextBoxExtender();
                            fte.ID = "ftetxt_" + row.ToString() + col.ToString();
                            fte.TargetControlID = tbtextbox.UniqueID;
                            fte.ValidChars = "0123456789.";
                            fte.Enabled = true;
                            txtColumn.Controls.Add(fte);
                            r1.Cells.Add(txtColumn);
                        }
                    }
                }
            }
            r1.Attributes.Add("class", "content");
            tblQuestions.Rows.Add(r1);
        }
        // The promotion dropdowns are rebuilt whenever the question grid is, so
        // tblBrandPramotionDetails also holds controls with posted values on each postback.
        if (Session["noOfPromotion"] != null)
        {
            if (Session["noOfPromotion"].ToString() != "")
            {
                noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                CreateAndFillPromotion(noOfPromotion);
            }
        }
    }

    /// <summary>
    /// Adds numPromotion rows, each a label and a dropdown of the promotions that apply to the
    /// outlet, numbered from 1.
    /// </summary>
    public void CreateAndFillPromotion(int numPromotion)
    {
        // ONOFF ON maps to 1 and OFF to 2. Promotions with that LicType or LicType 3 are listed.
        LicType = int.Parse(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select case when ONOFF ='ON' then '1' when ONOFF ='OFF' then '2' end from PCustomer where CustomerId = '" + SqlText(hdfCustomerid.Value.ToString()) + "'"));
        query = "select id,name from Promotion where LicType in(" + LicType + ",3)";
        dsPramotion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Pramotion", query);
        for (int Iteration = 1; Iteration <= numPromotion; Iteration++)
        {
            HtmlTableRow r1 = new HtmlTableRow();
            r1.EnableViewState = true;

            HtmlTableCell Cell1 = new HtmlTableCell();
            Label lblHeading = new Label();
            lblHeading.ID = "lblBrandPromotion" + Iteration.ToString();
            lblHeading.Text = "Promotion" + Iteration.ToString();
            lblHeading.CssClass = "tblLabel";
            lblHeading.EnableViewState = true;
            lblHeading.Attributes.Add("runat", "server");
            Cell1.Controls.Add(lblHeading);
            r1.Cells.Add(Cell1);

            HtmlTableCell txtColumn = new HtmlTableCell();
            DropDownList ddlPromotion = new DropDownList();
            // IDs ddlBrandPramotion1, ddlBrandPramotion2 and so on are what the save and edit
            // handlers look up.
            ddlPromotion.ID = "ddlBrandPramotion" + Iteration.ToString();
            ddlPromotion.CssClass = "txtbox";
            ddlPromotion.EnableViewState = true;
            ddlPromotion.Attributes.Add("runat", "server");
            ddlPromotion.DataSource = dsPramotion.Tables[0];
            ddlPromotion.DataTextField = "name";
            ddlPromotion.DataValueField = "id";
            ddlPromotion.DataBind();
            // Each dropdown defaults to the promotion named None. FindByText returns null if no
            // such item exists, so the list needs a None entry.
            ddlPromotion.SelectedValue = ddlPromotion.Items.FindByText("None").Value;
            txtColumn.Controls.Add(ddlPromotion);
            r1.Cells.Add(txtColumn);
            tblBrandPramotionDetails.Rows.Add(r1);
        }
    }


    #region  "CompetitionGridEvents"

    protected void btnCallCompMethod_Click(object sender, EventArgs e)
    {
    }

    #endregion

    /// <summary>
    /// Rebuilds the competition grid's columns and binds it to prFetchCompetitionData for the
    /// current survey. Columns go in a fixed order: hidden Id, name, volume text box, then one
    /// dropdown per promotion. btnSaveCompitition_Click reads cells by these positions.
    /// </summary>
    public void LoadCompetitionData()
    {
        gdCompitition.Columns.Clear();
        TemplateField TemplateCompitition = new TemplateField();
        TemplateCompitition.ShowHeader = true;
        // GridViewTemplate is given the row type, header text, bound field, control type and
        // control id; the lblId control later supplies the competition subgroup id when saving.
        TemplateCompitition.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header, "Id", "", "", "");
        TemplateCompitition.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "", "Id", "Label", "lblId");
        TemplateCompitition.Visible = false;
        gdCompitition.Columns.Add(TemplateCompitition);

        TemplateCompitition = new TemplateField();
        TemplateCompitition.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header, "Category Insight", "", "", "");
        TemplateCompitition.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "", "Name", "Label", "lblItemsubgroup");
        gdCompitition.Columns.Add(TemplateCompitition);

        TemplateCompitition = new TemplateField();
        TemplateCompitition.ShowHeader = true;
        TemplateCompitition.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header, "Secondary Volume", "", "", "");
        // The volume text box has the ID gdTextBox, which both row-bound handlers look up.
        TemplateCompitition.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "", "SECONDARYVOLUME", "TextBox", "gdTextBox");
        gdCompitition.Columns.Add(TemplateCompitition);


        LicType = int.Parse(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select case when ONOFF ='ON' then '1' when ONOFF ='OFF' then '2' end from PCustomer where CustomerId = '" + SqlText(hdfCustomerid.Value.ToString()) + "'"));
        query = "select id,name from Promotion where LicType in(" + LicType + ",3)";
        dsPramotion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Pramotion", query);
        // The promotion table for this outlet is kept in the session along with the grid.
        Session["dsPramotion"] = dsPramotion.Tables[0];
        if (Session["noOfPromotion"] != null)
        {
            if (Session["noOfPromotion"].ToString() != "")
            {
                noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                // Promotion columns are numbered from 1, bound to fields PROMOTION1, PROMOTION2
                // and so on, and hold dropdowns ddlPromotion1, ddlPromotion2 and so on, at cell
                // index 2 + I.
                for (int I = 1; I <= noOfPromotion; I++)
                {
                    TemplateCompitition = new TemplateField();
                    TemplateCompitition.ShowHeader = true;
                    TemplateCompitition.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header, "Promotion" + I.ToString(), "", "", "");
                    TemplateCompitition.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "", "PROMOTION" + I.ToString(), "DropDownList", "ddlPromotion" + I.ToString());
                    gdCompitition.Columns.Add(TemplateCompitition);
                }
            }
        }

        query = "exec prFetchCompetitionData '" + int.Parse(Session["TSMSurveyId"].ToString()) + "'";
        DataSet dsCompetion = new DataSet();
        dsCompetion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "CompetitionData", query);
        gdCompitition.DataSource = dsCompetion;
        gdCompitition.DataBind();
        // The column collection and the flag below let Page_Load call restore_columns on every
        // later postback, so saved values can be read from the rows.
        Session["dgCompetitionDataSource"] = dsCompetion;
        Session["cols"] = gdCompitition.Columns;
        Session["CompititionData"] = "1";
    }

    protected void restore_columns()
    {
        // The column collection was put in the session by LoadCompetitionData, so this
        // only works after that method has run at least once.
        DataControlFieldCollection dcoll = (DataControlFieldCollection)Session["cols"];
        gdCompitition.Columns.Clear();
        //bind your columns here    
        foreach (DataControlField col in dcoll)
        {

            // Each stored column is added back in the same order, so a column's index in the grid
            // matches its cell index in every row.
            this.gdCompitition.Columns.Add(col);
            //templates are not deep cloned so it is mandatory to repeat the instantiation in each refresh, except for the last cell.        
            if (col.GetType() == typeof(TemplateField))
            {
                TemplateField templateField = (TemplateField)col;
                // The column's index is also its cell index in the header, data and footer rows.
                int ind = gdCompitition.Columns.IndexOf(templateField);
                // for header row
                if (templateField.HeaderTemplate != null)
                {
                    templateField.HeaderTemplate.InstantiateIn(gdCompitition.HeaderRow.Cells[ind]);
                }
                //for data rows 
                foreach (GridViewRow row in gdCompitition.Rows)
                {
                    if (templateField.ItemTemplate != null)
                    {
                        // The item template is created again in each existing row's cell, giving
                        // the save handler controls to read posted values from.
                        templateField.ItemTemplate.InstantiateIn(row.Cells[ind]);
                    }
                }
                //for footer row
                if (templateField.FooterTemplate != null)
                {
                    templateField.FooterTemplate.InstantiateIn(gdCompitition.FooterRow.Cells[ind]);
                }
            }
        }

    }

    /// <summary>
    /// Saves one Competition row per grid row with a volume, plus promotion answers, and then marks
    /// the survey complete. Any exception stops the loop; rows saved before it stay saved and an
    /// error message is shown.
    /// </summary>
    protected void btnSaveCompitition_Click(object sender, EventArgs e)
    {
        try
        {

            int isPromotion = 0;

            string query = "";
            string compitionId = "";
            Label lblItemSubGroup;
            TextBox textBox;
            String selectQuery = "";
            foreach (GridViewRow row in gdCompitition.Rows)
            {
                // Cell 0 is the hidden Id column, and its label text is the subgroup id used to
                // find or insert the Competition row.
                lblItemSubGroup = (Label)row.Cells[0].FindControl("lblId");
                compitionSubGroupId = lblItemSubGroup.Text;
                textBox = (TextBox)row.Cells[2].FindControl("gdTextbox");
                // Rows with an empty volume are skipped entirely, which includes the item-group
                // heading rows whose text box is hidden.
                if (textBox.Text != "")
                {
                    isPromotion = 0;
                    if (Session["noOfPromotion"] != null)
                    {
                        if (Session["noOfPromotion"].ToString() != "")
                        {
                            
                            noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                            // isPromotion becomes 1 as soon as any dropdown in the row has a
                            // choice other than None.
                            for (int I = 1; I <= noOfPromotion; I++)
                            {

                                DropDownList ddlPromotion = (DropDownList)row.Cells[I + 2].FindControl("ddlPromotion" + I.ToString());
                                if (ddlPromotion.SelectedItem.Text != "None")
                                {
                                    isPromotion = 1;
                                    break;
                                }
                            }
                        }
                    }
                    // Lookup of an existing Competition row for this survey and subgroup; an empty
                    // result means none exists and the row is inserted.
                    query = "select ID from Competition where TsmSurveyId =" + int.Parse(Session["TSMSurveyId"].ToString()) + " and SubGroupId ='" + SqlText(compitionSubGroupId) + "'";
                    compitionId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    Session["TSMCompititionId"] = TSMCompititionId;
                    if (compitionId == "")
                    {
                        // Positional insert of survey id, subgroup id, volume and the promotion
                        // flag; the new id is then used for the answer rows.
                        query = "INSERT INTO Competition VALUES(" + int.Parse(Session["TSMSurveyId"].ToString()) + ",'" + SqlText(compitionSubGroupId) + "'," + SqlNumber(textBox.Text) + "," + isPromotion + ")";
                        TSMCompititionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        Session["TSMCompititionId"] = TSMCompititionId;
                        if ((isPromotion == 1) && (Session["noOfPromotion"] != null))
                        {
                            if (Session["noOfPromotion"].ToString() != "")
                            {
                                noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                                for (int Iteration = 1; Iteration <= noOfPromotion; Iteration++)
                                {
                                    DropDownList ddlPromotion = (DropDownList)row.Cells[Iteration + 2].FindControl("ddlPromotion" + Iteration.ToString());
                                    if (ddlPromotion.SelectedItem.Text != "None")
                                    {
                                        // An answer row is written only for dropdowns set to
                                        // something other than None.
                                        query = "INSERT INTO CompetitionPromotionsAnswers VALUES(" + int.Parse(Session["TSMCompititionId"].ToString()) + ",'19'," + SqlNumber(ddlPromotion.SelectedValue.ToString()) + ",'" + DateTime.Now.ToString("dd-MMM-yyyy") + "')";
                                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        TSMCompititionId = int.Parse(compitionId);
                        Session["TSMCompititionId"] = TSMCompititionId;

                        // An existing row gets its volume and flag updated, and its promotion
                        // answers are deleted and written again from the current dropdowns.
                        query = "UPDATE Competition set MonthlySellVolume = " + SqlNumber(textBox.Text) + ",PromotionsExists = " + isPromotion + " where id ='" + int.Parse(Session["TSMCompititionId"].ToString()) + "'";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        query = "DELETE FROM CompetitionPromotionsAnswers  where CompetitionId = '" + int.Parse(Session["TSMCompititionId"].ToString()) + "'";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        if ((isPromotion == 1) && (Session["noOfPromotion"] != null))
                        {
                            if (Session["noOfPromotion"].ToString() != "")
                            {
                                noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                                for (int Iteration = 1; Iteration <= noOfPromotion; Iteration++)
                                {
                                    DropDownList ddlPromotion = (DropDownList)row.Cells[Iteration + 2].FindControl("ddlPromotion" + Iteration.ToString());
                                    if (ddlPromotion.SelectedItem.Text != "None")
                                    {
                                        query = "INSERT INTO CompetitionPromotionsAnswers VALUES(" + int.Parse(Session["TSMCompititionId"].ToString()) + ",'19'," + SqlNumber(ddlPromotion.SelectedValue.ToString()) + ",'" + DateTime.Now.ToString("dd-MMM-yyyy") + "')";
                                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            // The survey is marked complete after the loop, even if no row had a volume.
            query = "UPDATE TSMSurvey set CompleteSurvey = 1 where id = '" + int.Parse(Session["TSMSurveyId"].ToString()) + "'";
            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
            pnlCompetition.Visible = false;
            // Looks for a TSMPRODUCTIVITY row for this user dated in the previous calendar month;
            // with none, the productivity panel is shown.
            selectQuery = "select count(*) from TSMPRODUCTIVITY where tsmid= '" + Session["UserId"] + "' and month(monthyear) = DATEPART(m, DATEADD(m, -1, getdate())) and YEAR(monthyear) = DATEPART(yy, DATEADD(m, -1, getdate()))";
            string MonthsEntered = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], selectQuery);
            if (MonthsEntered == "0")
            {
                pnlProductivity.Visible = true;
            }


        }
        catch (Exception)
        {
            // All errors are replaced by one fixed message, and UpTsmSurvey is refreshed so the
            // message is displayed.
            lblError.Text = "Unable to save the competition details";
            UpTsmSurvey.Update();
        }

    }

    protected void dgCompetition_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (((e.Item.ItemType == ListItemType.Item)) || ((e.Item.ItemType == ListItemType.AlternatingItem)))
        {
            DataRowView rowView = (DataRowView)e.Item.DataItem;
            // ITEMGROUP rows are headings, so their inputs are hidden.
            if (rowView[2].ToString() == "ITEMGROUP")
            {
                Label lblItemsubgroup = (Label)e.Item.FindControl("lblItemsubgroup");
                lblItemsubgroup.Visible = false;
                TextBox gdTextBox = (TextBox)e.Item.FindControl("gdTextBox");
                gdTextBox.Visible = false;
                if (Session["noOfPromotion"] != null)
                {
                    if (Session["noOfPromotion"].ToString() != "")
                    {
                        noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                        for (int I = 1; I <= noOfPromotion; I++)
                        {
                            DropDownList ddlPromotion = (DropDownList)e.Item.FindControl("ddlPromotion" + I.ToString());
                            ddlPromotion.Visible = false;
                        }
                    }
                }
            }
            else
            {
                TextBox gdTextBox = (TextBox)e.Item.FindControl("gdTextBox");
                gdTextBox.Text = rowView[5].ToString();
                Label lblItemsubgroup = (Label)e.Item.FindControl("Label1");
                lblItemsubgroup.Visible = false;
                if (Session["noOfPromotion"] != null)
                {
                    if (Session["noOfPromotion"].ToString() != "")
                    {
                        noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                        for (int I = 1; I <= noOfPromotion; I++)
                        {
                            DropDownList ddlPromotion = (DropDownList)e.Item.FindControl("ddlPromotion" + I.ToString());
                            ddlPromotion.SelectedValue = rowView[I + 5].ToString();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens an edit view chosen by Session["EditTSMSurveyId"]: EditMaster, EditCompetition or
    /// SkipNContinue. Any other value is read as a brand id and a brand name joined by an
    /// underscore.
    /// </summary>
    protected void btnEditTsmDetails_Click(object sender, EventArgs e)
    {

        pnlSkuDetails.Visible = false;
        lblBrandSize.Visible = false;
        pnlCompetition.Visible = false;

        string tsmDetails = (string)Session["EditTSMSurveyId"];

        // EditMaster swaps the buttons so that btnSaveMaster_Click saves only the SKU-billed
        // count.
        if (tsmDetails == "EditMaster")
        {
            btnSaveMaster.Visible = true;
            btnSaveGetDetails.Visible = false;
        }
        else if (tsmDetails == "EditCompetition")
        {
            pnlCompetition.Visible = true;
            LoadCompetitionData();
        }

        else if (tsmDetails == "SkipNContinue")
        {
            string skuFlavourId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");
            // Relevant items come from fnFetchReleventItem for this survey, and items that already
            // have answers are left out. The result lists only brands that still need answers, in
            // SeqNo order.
            dsBrands = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", "select distinct Pitem.BRANDID, case when pitem.BRANDID ='" + skuFlavourId + "' then 'SMIRNOFF FLAVOUR' else BRAND end,SeqNo from PItem,TsmSurveyBrandSequence,(SELECT ITEMID FROM fnFetchReleventItem('" + int.Parse(Session["TSMSurveyId"].ToString()) + "')) AS ITEMRELEVANCE where pitem.BRANDID = TsmSurveyBrandSequence.BRANDID AND ITEMRELEVANCE.ITEMID = PITEM.ITEMID and TSMRelevance = '1' and ITEMRELEVANCE.ItemId not in(select distinct ItemId from TSMSurveyAnswers where TSMSurveyId = '" + int.Parse(Session["TSMSurveyId"].ToString()) + "') order by SeqNo");
            Session["dsBrands"] = dsBrands;
            // From here the normal brand loop runs, and btnSave_Click keeps advancing because the
            // mode is SkipNContinue.
            if (dsBrands.Tables["Brand"].Rows.Count > 0)
            {
                pnlSkuDetails.Visible = true;
                lblBrandSize.Visible = true;
                currentBrandIndex = 0;
                Session["currentBrandIndex"] = currentBrandIndex;
                totalBrandsCount = dsBrands.Tables["Brand"].Rows.Count - 1;
                IterateBrands();
            }
            else
            {
                // Every relevant brand already has answers, so the flow goes straight to the
                // competition grid.
                pnlCompetition.Visible = true;
                uplLabel.Update();
                LoadCompetitionData();

            }
        }
        else    //ediitng only one brand details from competition grid.
        {
            pnlCompetition.Visible = false;
            pnlSkuDetails.Visible = true;
            lblBrandSize.Visible = true;
            rblBrandPromotionExists.SelectedIndex = 1;
            tblBrandPramotionDetails.Visible = false;
            txtRemark.Text = "";
            // The text after the first underscore is the brand's display name, e.g. "X1_Name"
            // shows "Name" and uses brand id "X1". The value needs an underscore, or the brand id
            // Substring below throws.
            lblBrandSize.Text = tsmDetails.Substring(tsmDetails.IndexOf('_') + 1);

            tblQuestions.Rows.Clear();
            tblBrandPramotionDetails.Rows.Clear();
            brandId = tsmDetails.Substring(0, tsmDetails.IndexOf('_'));
            Session["brandId"] = brandId;
            // The question grid is built exactly as IterateBrands builds it, so btnSave_Click can
            // save it; because Session["EditTSMSurveyId"] holds a brand value, saving ends the
            // edit instead of moving to the next brand.
            string selectQuery = "exec prFetchQuestions '" + Session["UserId"] + "','" + SqlText(brandId) + "','" + SqlText(hdfCustomerid.Value.ToString()) + "',1,'" + SqlText(txtVisitDate.Text) + "' ";
            DataSet dsQuestion = new DataSet();
            dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Question", selectQuery);

            FillSkuDetails(dsQuestion);
            Session["dsQuestion"] = dsQuestion;
            DataSet dsPromotion = new DataSet();
            selectQuery = "select Id,Remarks,PromotionExist from TsmSurveyPromotion where TSMSurveyID='" + int.Parse(Session["TSMSurveyId"].ToString()) + "' and BrandID ='" + SqlText(brandId) + "'";
            // The stored promotion row for this survey and brand, if any, fills the remark and the
            // yes/no choice.
            dsPromotion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", selectQuery);
            if (dsPromotion.Tables[0].Rows.Count > 0)
            {
                txtRemark.Text = dsPromotion.Tables[0].Rows[0][1].ToString();
                // bool.Parse accepts only the text True or False, which is how the bit column's
                // value converts to a string.
                if (bool.Parse(dsPromotion.Tables[0].Rows[0][2].ToString()))
                {
                    rblBrandPromotionExists.SelectedIndex = 0;
                }
                else
                {
                    rblBrandPromotionExists.SelectedIndex = 1;
                }
                if (rblBrandPromotionExists.SelectedIndex == 0)
                {
                    DataSet dsBrandPramotion = new DataSet();
                    selectQuery = "select PromotionTypeId from TsmSurveyPromotionDetails where PromotionId='" + dsPromotion.Tables[0].Rows[0][0].ToString() + "'";
                    dsBrandPramotion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "PromotionDetails", selectQuery);
                    tblBrandPramotionDetails.Visible = true;
                    noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                    for (int idx = 1; idx <= noOfPromotion; idx++)
                    {
                        DropDownList ddlPromotion = (DropDownList)tblBrandPramotionDetails.FindControl("ddlBrandPramotion" + idx.ToString());
                        // Detail rows are matched to dropdowns by position. This needs at least
                        // noOfPromotion detail rows, which btnSave_Click writes, one per dropdown,
                        // whenever promotion is yes.
                        ddlPromotion.SelectedValue = dsBrandPramotion.Tables[0].Rows[idx - 1][0].ToString();
                    }
                }
                else
                {
                    tblBrandPramotionDetails.Visible = false;
                }
            }


        }
    }

    /// <summary>
    /// Saves only the SKU-billed count of the current survey, then restores the normal button
    /// layout.
    /// </summary>
    protected void btnSaveMaster_Click(object sender, EventArgs e)
    {
        string query = "UPDATE TSMSurvey SET SKUBilledCount = " + SqlNumber(txtSkuBilled.Text) + " WHERE ID ='" + int.Parse(Session["TSMSurveyId"].ToString()) + "'";

        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
        btnSaveGetDetails.Visible = true;
        btnSaveMaster.Visible = false;
    }

    protected void gdCompitition_RowDataBound(object sender, GridViewRowEventArgs e)
    {

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            DataRowView rowView = (DataRowView)e.Row.DataItem;
            // Item-group rows act as headings: the name is italic and bold, and the volume box and
            // dropdowns are hidden so the save loop skips these rows.
            if (rowView[2].ToString() == "ITEMGROUP")
            {
                Label lblItemsubgroup = (Label)e.Row.FindControl("lblItemsubgroup");
                lblItemsubgroup.Font.Italic = true;
                lblItemsubgroup.Font.Bold = true;

                TextBox gdTextBox = (TextBox)e.Row.FindControl("gdTextBox");
                gdTextBox.Visible = false;
                if (Session["noOfPromotion"] != null)
                {
                    if (Session["noOfPromotion"].ToString() != "")
                    {
                        noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                        for (int I = 1; I <= noOfPromotion; I++)
                        {
                            DropDownList ddlPromotion = (DropDownList)e.Row.FindControl("ddlPromotion" + I.ToString());
                            ddlPromotion.Visible = false;
                        }
                    }
                }
            }
            else
            {
                TextBox gdTextBox = (TextBox)e.Row.FindControl("gdTextBox");
                // Data rows get the stored volume and promotion choices. Setting SelectedValue
                // needs the stored id to be in the dropdown's list.
                gdTextBox.Text = rowView[5].ToString();
                if (Session["noOfPromotion"] != null)
                {
                    if (Session["noOfPromotion"].ToString() != "")
                    {
                        noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
                        for (int I = 1; I <= noOfPromotion; I++)
                        {
                            DropDownList ddlPromotion = (DropDownList)e.Row.FindControl("ddlPromotion" + I.ToString());
                            ddlPromotion.SelectedValue = rowView[I + 5].ToString();
                        }
                    }
                }
            }
        }
    }



}
