/*
 * Records a user's outlet visit survey in steps that persist across postbacks. First a survey
 * header is created for each user, outlet and visit date. Then each brand's questions and
 * promotion section are answered in turn. Last comes a competition grid, after which the survey is
 * flagged complete. The survey id, brand list, current brand index, question set and promotion
 * slot count are kept in Session because page fields are rebuilt on every request. On each
 * postback Page_Load recreates the dynamic question controls and grid templates so the save
 * handlers can read them. IterateBrands moves from brand to brand and hands over to
 * LoadCompetitionData when no brand is left.
 */
using System;
using System.Data;
using System.Configuration;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class TSMSurveyEntry : System.Web.UI.Page
{
    /// <summary>
    /// Every query below goes through this helper with the AppSettings connection string. The code
    /// treats an empty ReturnScaler result as no row found.
    /// </summary>
    GenClass genObj = new GenClass();
    DataSet dsPramotion = new DataSet();
    DataSet dsBrands = new DataSet();
    DataSet dsTsmSurveyDetails = new DataSet();

    /// <summary>
    /// Visit count and SKU billed total for the outlet's month, filled by the SKU-billed handlers
    /// and divided to show an average per visit.
    /// </summary>
    public int strNoOfCalls;
    int sumOfSkuBilled;

    /// <summary>
    /// Like the other fields, these reset on every request; the lasting copies are the Session
    /// entries of the same names.
    /// </summary>
    public int TSMSurveyId;
    public int TSMPromotionId;
    public int TSMCompititionId;

    bool isFirstBrand;
    /// <summary>
    /// Position in the session brand list. It is read from and written back to
    /// Session["currentBrandIndex"] because this field is lost between requests.
    /// </summary>
    public int currentBrandIndex;
    public string currentServerDate;
    int totalBrandsCount ;
    public string brandId;
    public string compitionSubGroupId;
    string query;
    int noOfPromotion;
    int LicType;

    /// <summary>
    /// Doubles each single quote so text can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null is returned as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Parses numeric input with the invariant culture and writes it back out the same way, so the
    /// number placed in SQL always uses a dot decimal and no group separators. E.g. "1,250.5"
    /// becomes "1250.5". Text such as "1.2.3" or "" throws FormatException.
    /// </summary>
    private static string ToSqlNumber(string value)
    {
        return decimal.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        // First load: seed the labels and the visit date from the database server's clock rather
        // than the web server's, and cache the promotion slot count.
        if (!IsPostBack)
        {
            // The dd-MMM-yyyy text produced here is the visit date format used in every later SQL
            // comparison on VisitDate.
            DateTime dtDate = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));
            DateTime lastDay = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select DATEADD(mm, DATEDIFF(mm,0,getdate())-1, 0)"));
            currentServerDate = dtDate.ToString("dd-MMM-yyyy");
            lblTsmName.Text = (string)Session["UserName"];
            lblCurrentDate.Text = currentServerDate;

            txtVisitDate.Text = currentServerDate;

            // The PROMOTION setting gives how many promotion dropdowns each brand and each
            // competition row gets. Later code parses it from Session; an empty value makes
            // FillSkuDetails and the grid code skip promotion controls.
            query = "SELECT NAME FROM SETTINGS WHERE ID ='PROMOTION'";
            string noOfPromotion = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            Session["noOfPromotion"] = noOfPromotion;

            // Clearing these stops a fresh page from rebuilding questions or grid columns left
            // over from an earlier survey on its next postback.
            Session["dsQuestion"] = null;
            Session["CompititionData"] = null;

        }
        else
        {
            // Only btnSaveCompitition_Click shows this panel, within its own request, so every
            // later postback hides it again.
            pnlProductivity.Visible = false;
            // Dynamically added controls are not kept by the page, so they are rebuilt here from
            // the cached question set on every postback. This happens before click handlers run,
            // which lets btnSave_Click find them by ID with their posted values.
            if (Session["dsQuestion"] != null)
            {
                DataSet dsQuestion = (DataSet)Session["dsQuestion"];
                // Fill the questions
                FillSkuDetails(dsQuestion);
            }
            // LoadCompetitionData sets this flag. Once it is set, the grid's template columns are
            // re-created on every postback.
            if (Session["CompititionData"] != null)
            {
                restore_columns();

            }
        }

    }
    protected void btnSaveGetDetails_Click(object sender, EventArgs e)
    {
        pnlSkuDetails.Visible = false;
        lblBrandSize.Visible = false;
        pnlCompetition.Visible = false;
        string query;
        String visitDate;
        Session["EditTSMSurveyId"] = null;
        // Runs only when an outlet is chosen and a date is entered. lblError must also be empty,
        // so a date-range error from btnCallMethod_Click blocks this step.
        if (hdfCustomerid.Value != "" && txtVisitDate.Text != "" && lblError.Text == "")
        {
            // One survey per user, outlet and visit date. An existing one opens in a popup edit
            // page instead of a second header being created.
            query = "SELECT ID FROM TSMSurvey WHERE TSMID ='" + (string)Session["UserId"] + "' AND OutletId ='" + EscapeSql(hdfCustomerid.Value.ToString()) + "' AND VisitDate ='" + EscapeSql(txtVisitDate.Text) + "' ";
            visitDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (visitDate != "")
            {
                TSMSurveyId = int.Parse(visitDate);
                Session["TSMSurveyId"] = TSMSurveyId;
                string pop = "TsmSurveyEdit.aspx?TsmSurveyId=" + visitDate;
                // The script is written straight into the response, so the popup opens when the
                // browser renders the reply.
                string popup = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=0,width=600,height=100,left=270,top=220,location=centre');mywin.location.href='"+pop+"';mywin.focus();</script>";
                Response.Write(popup);
            }
            else
            {
                // New header with the visit date written twice and today's date. int.Parse
                // requires the SKU billed box to hold a whole number; otherwise FormatException is
                // thrown before anything is inserted.
                query = "INSERT INTO TSMSurvey VALUES('" + (string)Session["UserId"] + "','" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + EscapeSql(txtVisitDate.Text) + "','" + EscapeSql(txtVisitDate.Text) + "','" + System.DateTime.Now.ToString("dd-MMM-yyyy") + "'," + int.Parse(txtSkuBilled.Text) + ",0)";
                // ReturnNewId yields the new row's id. Every later answer, promotion and
                // competition row is keyed on it through Session["TSMSurveyId"].
                TSMSurveyId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], query);
                Session["TSMSurveyId"] = TSMSurveyId;

                isFirstBrand = true;
                pnlSkuDetails.Visible = true;
                lblBrandSize.Visible = true;

                // Brands come in TsmSurveyBrandSequence order, and the brand whose id matches this
                // setting gets a fixed display name instead of its BRAND value. Column 0 is the
                // brand id and column 1 the display name, the layout IterateBrands reads.
                string smirnoffFlavourId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");
                dsBrands = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", "select distinct PItem.BRANDID, case when PItem.BRANDID ='" + smirnoffFlavourId + "' then 'SMIRNOFF FLAVOUR' else BRAND end,SeqNo from PItem,TsmSurveyBrandSequence where PItem.brandid = TsmSurveyBrandSequence.brandid and TSMRelevance = '1' order by SeqNo");
                Session["dsBrands"] = dsBrands;
                // With no relevant brands, no question panel is shown and the competition step is
                // not reached from here.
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
    protected void btnCallMethod_Click(object sender, EventArgs e)
    {
        // These Update calls refresh the panels in the partial response so the hidden panels and
        // cleared labels reach the browser.
        uplLabel.Update() ;
        uplSkuDetails.Update() ;
        UpCompetition.Update() ;
        UpTsmSurvey.Update() ;
        pnlSkuDetails.Visible = false;
        lblBrandSize.Visible = false;
        pnlCompetition.Visible = false;
        string query;
        
       
        lblNoSkuBilled.Text="";
        string checkvisitdate;
        DateTime convvisitdate;
        // The server clock and the first day of the previous month bound the allowed visit dates.
        // On any day of a month, the lower bound is the first day of the month before it.
        DateTime dtDate = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));
        DateTime lastDay = Convert.ToDateTime(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "Select DATEADD(mm, DATEDIFF(mm,0,getdate())-1, 0)"));

        if (hdfCustomerid.Value != "" && txtVisitDate.Text != "")
        {
            lblError.Text = "";
            // A non-empty SKU billed count means a survey already exists for this date. The count
            // is shown and the average per visit is recomputed.
            this.query = "select SKUBilledCount from TSMSurvey where TSMID ='" + (string)Session["UserId"] + "' and OutletId ='" + EscapeSql(hdfCustomerid.Value.ToString()) + "' and VisitDate = '" + EscapeSql(txtVisitDate.Text) + "'";
            txtSkuBilled.Text = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], this.query);
            if (txtSkuBilled.Text != "")
            {
                // Counts this month's surveys up to and including the visit date. E.g. 3 visits
                // totalling 20 SKUs shows 6, because integer division drops the remainder.
                this.query = "select COUNT(*),ISNULL(sum(SKUBilledCount),0) from TSMSurvey where TSMID ='" + (string)Session["UserId"] + "' and OutletId ='" + EscapeSql(hdfCustomerid.Value.ToString()) + "' and MONTH(VisitDate) = MONTH('" + EscapeSql(txtVisitDate.Text) + "') and year(VisitDate) = year('" + EscapeSql(txtVisitDate.Text) + "') and VisitDate <= '" + EscapeSql(txtVisitDate.Text) + "'";
                dsTsmSurveyDetails = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], this.query);
                strNoOfCalls = int.Parse(dsTsmSurveyDetails.Tables[0].Rows[0][0].ToString());
                sumOfSkuBilled = int.Parse(dsTsmSurveyDetails.Tables[0].Rows[0][1].ToString());
                if (strNoOfCalls > 0 && sumOfSkuBilled > 0)
                {
                    lblNoSkuBilled.Text = Convert.ToString(sumOfSkuBilled / strNoOfCalls);
                }
            }
            else if (Convert.ToDateTime(txtVisitDate.Text) < lastDay || Convert.ToDateTime(txtVisitDate.Text) > dtDate)
            {
                // The range check applies only when no survey exists yet for the date. Its message
                // also blocks btnSaveGetDetails_Click, whose guard requires lblError to be empty.
                lblError.Text = "The Visit Date should be in betweeen " + lastDay.ToShortDateString() + " and " + dtDate.ToShortDateString() + ".";
                txtSkuBilled.Text = "";
                lblLastVisitDateValue.Text = "";
            }

            // Finds the most recent earlier visit to this outlet. If there is none, the visit date
            // itself is shown as the last visit.
            query = "select MAX(visitdate) from TSMSurvey where TSMID ='" + (string)Session["UserId"] + "' and OutletId ='" + EscapeSql(hdfCustomerid.Value.ToString()) + "' and VisitDate < '" + EscapeSql(txtVisitDate.Text) + "'";
            checkvisitdate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (checkvisitdate != "")
            {
                convvisitdate = (Convert.ToDateTime(checkvisitdate));
                lblLastVisitDateValue.Text = (Convert.ToDateTime(checkvisitdate)).ToString("dd-MMM-yyyy");
            }
            else
            {
                lblLastVisitDateValue.Text = txtVisitDate.Text;
            }
        }
    }
    protected void txtVisitDate_TextChanged(object sender, EventArgs e)
    {
        // Both text boxes reuse the lookup handler; it never reads sender or e, so null is passed.
        btnCallMethod_Click(null, null);
    }

    protected void txtCustomerCode_TextChanged(object sender, EventArgs e)
    {
        btnCallMethod_Click(null, null);
    }
    protected void txtSkuBilled_TextChanged(object sender, EventArgs e)
    {
        // Unlike the lookup in btnCallMethod_Click, this counts only visits strictly before the
        // visit date and then adds the typed value as one more visit. E.g. 2 earlier visits
        // totalling 10 plus 5 typed gives 15 / 3 = 5.
        query = "select COUNT(*),ISNULL(sum(SKUBilledCount),0) from TSMSurvey where TSMID ='" + (string)Session["UserId"] + "' and OutletId ='" + EscapeSql(hdfCustomerid.Value.ToString()) + "' and MONTH(VisitDate) = MONTH('" + EscapeSql(txtVisitDate.Text) + "') and year(VisitDate) = year('" + EscapeSql(txtVisitDate.Text) + "') and VisitDate < '" + EscapeSql(txtVisitDate.Text) + "'";
        dsTsmSurveyDetails = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
        strNoOfCalls = int.Parse(dsTsmSurveyDetails.Tables[0].Rows[0][0].ToString());
        sumOfSkuBilled = int.Parse(dsTsmSurveyDetails.Tables[0].Rows[0][1].ToString());

        if (txtSkuBilled.Text != "")
        {
            // int.Parse means a non-numeric entry throws here.
            sumOfSkuBilled = sumOfSkuBilled + int.Parse(txtSkuBilled.Text);
        }
        // With no earlier visit in the month, the label keeps whatever text it had.
        if (strNoOfCalls > 0 && sumOfSkuBilled > 0)
        {
            lblNoSkuBilled.Text = Convert.ToString(sumOfSkuBilled / (strNoOfCalls + 1));
        }
    }
    protected void rblBrandPromotionExists_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Index 0 means a promotion exists, and only then are the per-slot promotion dropdowns
        // shown. btnSave_Click and btnEditTsmDetails_Click use the same index meaning.
        if (rblBrandPromotionExists.SelectedIndex == 0)
        {
            tblBrandPramotionDetails.Visible = true;
        }
        else
        {
            tblBrandPramotionDetails.Visible = false;
        }
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        string answer;
        string itemId;
        string insertAnswer;
        string promoAns;
        string updateanswer;
        string selectPromo;
        int checkAnswers;
        if (Session["brandId"] != null)
        {
            // The brand id comes from Session because IterateBrands or the edit path set it on an
            // earlier request.
            brandId = (string)Session["brandId"];
        }
        // If this brand already has answers for the survey, the update branch runs; otherwise
        // fresh rows are inserted. The choice is made once for the whole brand, not per question.
        query = "select count(*) from TSMSurveyAnswers,PItem where  TSMSurveyAnswers.ItemId = PItem.ItemId and TSMSurveyId =" + int.Parse(Session["TSMSurveyId"].ToString()) + " and BRANDID = '" + brandId + "' ";
        checkAnswers = (int.Parse(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query)));

        // The question set layout is shared with FillSkuDetails. Row 0 carries the item id for
        // each column. Later rows are questions, with the question id in column 1, the answer type
        // in column 3 and per-item answers in the columns after 6.
        DataSet dsQuestion = (DataSet)Session["dsQuestion"];
        string pramID;
        string answerValue;
        string promotionAns;
        if (checkAnswers > 0)
        {
            // Row 0 is skipped because it holds item ids, not a question.
            for (int i = 1; i < dsQuestion.Tables[0].Rows.Count; i++)
            {
                promoAns = dsQuestion.Tables[0].Rows[i][1].ToString();

                for (int j = 0; j < dsQuestion.Tables[0].Columns.Count; j++)
                {
                    // Columns 0 to 6 describe the question; only the later columns are items that
                    // take answers.
                    if (j > 6)
                    {

                        itemId = dsQuestion.Tables[0].Rows[0][j].ToString();
                        // Only type 1 (radio) and type 2 (number) questions are saved. Type 4 rows
                        // are label-only and produce no answer.
                        if (dsQuestion.Tables[0].Rows[i][3].ToString() == "1")
                        {
                            // Rebuilds the radio list ID the same way FillSkuDetails made it: row
                            // index followed by column name.
                            RadioButtonList rbList = (RadioButtonList)tblQuestions.FindControl("rbList_" + i.ToString() + dsQuestion.Tables[0].Columns[j].ColumnName.ToString());
                            answerValue = rbList.SelectedValue.ToString();
                            // Unanswered items are left untouched in the database.
                            if (answerValue == "") continue;

                            updateanswer = "UPDATE TSMSurveyAnswers SET AnswerValue = " + answerValue + ",CreatedDate = '" + DateTime.Now.ToString("dd-MMM-yyyy") + "' WHERE TSMSurveyId = " + int.Parse(Session["TSMSurveyId"].ToString()) + " and QuestionId = " + promoAns + " and ItemId = '" + itemId + "'";
                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], updateanswer);
                        }
                        else if (dsQuestion.Tables[0].Rows[i][3].ToString() == "2")
                        {
                            // The text box ID is row index followed by column index, e.g. row 3,
                            // column 8 gives txt_38, matching FillSkuDetails.
                            TextBox txtBox = (TextBox)tblQuestions.FindControl("txt_" + i.ToString() + j.ToString());
                            if (txtBox.Text.Trim() == "") continue;
                            // Normalised through ToSqlNumber so the value goes into SQL with
                            // invariant formatting; bad number text throws here.
                            answerValue = ToSqlNumber(txtBox.Text);

                            updateanswer = "UPDATE TSMSurveyAnswers SET AnswerValue = " + answerValue + ",CreatedDate = '" + DateTime.Now.ToString("dd-MMM-yyyy") + "' WHERE TSMSurveyId = " + int.Parse(Session["TSMSurveyId"].ToString()) + " and QuestionId = " + promoAns + " and ItemId = '" + itemId + "'";
                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], updateanswer);
                        }
                    }
                }

            }


            // Add flag for inactive in TSMSurveyAnswers
            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], "EXEC prUpdateInactiveTSMQuestion '" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + brandId + "'");
            // End inactive in TSMSurveyAnswers
            // Update promotion
            if (txtRemark.Text != "" || rblBrandPromotionExists.SelectedIndex == 0)
            {
                // At most one promotion header per survey and brand is kept: an existing id is
                // reused and updated, otherwise a new one is inserted.
                query = "select Id from TsmSurveyPromotion where TSMSurveyID = '" + int.Parse(Session["TSMSurveyId"].ToString()) + "' and BrandID = '" + brandId + "'";
                selectPromo = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

                // Primary Promotion
                if (rblBrandPromotionExists.SelectedIndex == 0)
                {

                    // PromotionExist is written as 1 in this branch and as 0 in the remark-only
                    // branch below.
                    if (selectPromo == "")
                    {
                        promotionAns = "INSERT INTO TsmSurveyPromotion VALUES('" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + brandId + "','" + EscapeSql(txtRemark.Text) + "',1)";
                        TSMPromotionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], promotionAns);
                        Session["TSMPromotionId"] = TSMPromotionId;
                    }
                    else
                    {
                        TSMPromotionId = int.Parse(selectPromo);
                        Session["TSMPromotionId"] = TSMPromotionId;
                        updateanswer = "UPDATE TsmSurveyPromotion set Remarks ='" + EscapeSql(txtRemark.Text) + "',PromotionExist =1 where Id = '" + int.Parse(Session["TSMPromotionId"].ToString()) + "'";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], updateanswer);
                    }
                    // Old slot rows are deleted before reinsertion so the stored details match the
                    // current dropdowns exactly. There is one row per slot, including slots left
                    // at None.
                    updateanswer = "DELETE from  TsmSurveyPromotionDetails where PromotionId =" + int.Parse(Session["TSMPromotionId"].ToString());
                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], updateanswer);

                    // insert into TsmSurveyPromotionDetails
                    noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                    // Slot k reads dropdown ddlBrandPramotionk, which CreateAndFillPromotion built
                    // with the same numbering starting at 1.
                    for (int k = 1; k <= noOfPromotion; k++)
                    {
                        DropDownList ddlPrmtnValue = (DropDownList)tblBrandPramotionDetails.FindControl("ddlBrandPramotion" + k.ToString());
                        promoAns = "INSERT INTO TsmSurveyPromotionDetails VALUES(" + int.Parse(Session["TSMPromotionId"].ToString()) + "," + ddlPrmtnValue.SelectedValue.ToString() + ")";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], promoAns);
                    }
                }
                else if (txtRemark.Text != "")
                {
                    // A remark with no promotion still creates or updates a header, flagged 0.
                    if (selectPromo == "")
                    {
                        updateanswer = "INSERT INTO TsmSurveyPromotion VALUES('" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + brandId + "','" + EscapeSql(txtRemark.Text) + "',0)";
                        TSMPromotionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], updateanswer);
                        Session["TSMPromotionId"] = TSMPromotionId;
                    }
                    else
                    {
                        TSMPromotionId = int.Parse(selectPromo);
                        Session["TSMPromotionId"] = TSMPromotionId;
                        updateanswer = "UPDATE TsmSurveyPromotion set Remarks ='" + EscapeSql(txtRemark.Text) + "',PromotionExist =0 where Id = '" + int.Parse(Session["TSMPromotionId"].ToString()) + "'";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], updateanswer);
                    }
                    // Any earlier slot details are removed because the brand now has no promotion.
                    updateanswer = "DELETE from  TsmSurveyPromotionDetails where PromotionId =" + int.Parse(Session["TSMPromotionId"].ToString());
                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], updateanswer);
                }
            }


        }
        else
        {
            // The insert branch mirrors the update loop above but writes new answer rows instead.
            for (int i = 1; i < dsQuestion.Tables[0].Rows.Count; i++)
            {
                promoAns = dsQuestion.Tables[0].Rows[i][1].ToString();

                for (int j = 0; j < dsQuestion.Tables[0].Columns.Count; j++)
                {
                    if (j > 6)
                    {

                        itemId = dsQuestion.Tables[0].Rows[0][j].ToString();
                        if (dsQuestion.Tables[0].Rows[i][3].ToString() == "1")
                        {
                            RadioButtonList rbList = (RadioButtonList)tblQuestions.FindControl("rbList_" + i.ToString() + dsQuestion.Tables[0].Columns[j].ColumnName.ToString());
                            answerValue = rbList.SelectedValue.ToString();
                            if (answerValue == "") continue;

                            insertAnswer = "INSERT INTO TSMSurveyAnswers VALUES(" + int.Parse(Session["TSMSurveyId"].ToString()) + "," + promoAns + ",'" + itemId + "'," + answerValue + ",'" + DateTime.Now.ToString("dd-MMM-yyyy") + "')";
                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], insertAnswer);
                        }
                        else if (dsQuestion.Tables[0].Rows[i][3].ToString() == "2")
                        {
                            TextBox txtBox = (TextBox)tblQuestions.FindControl("txt_" + i.ToString() + j.ToString());
                            if (txtBox.Text.Trim() == "") continue;
                            answerValue = ToSqlNumber(txtBox.Text);

                            insertAnswer = "INSERT INTO TSMSurveyAnswers VALUES(" + int.Parse(Session["TSMSurveyId"].ToString()) + "," + promoAns + ",'" + itemId + "'," + answerValue + ",'" + DateTime.Now.ToString("dd-MMM-yyyy") + "')";
                            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], insertAnswer);
                        }
                    }
                }

            }
            // Add flag for inactive in TSMSurveyAnswers
            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], "EXEC prUpdateInactiveTSMQuestion '" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + brandId + "'");
            // End inactive in TSMSurveyAnswers
            // Update promotion
            if (txtRemark.Text != "" || rblBrandPromotionExists.SelectedIndex == 0)
            {
                // This branch inserts a header and one detail row per slot without first checking
                // TsmSurveyPromotion for an existing row.
                if (rblBrandPromotionExists.SelectedIndex == 0)
                {
                    promotionAns = "INSERT INTO TsmSurveyPromotion VALUES('" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + brandId + "','" + EscapeSql(txtRemark.Text) + "',1)";
                    TSMPromotionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], promotionAns);
                    Session["TSMPromotionId"] = TSMPromotionId;

                    // insert into TsmSurveyPromotionDetails
                    noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                    for (int k = 1; k <= noOfPromotion; k++)
                    {
                        DropDownList ddlPrmtnValue = (DropDownList)tblBrandPramotionDetails.FindControl("ddlBrandPramotion" + k.ToString());
                        promoAns = "INSERT INTO TsmSurveyPromotionDetails VALUES("+int.Parse(Session["TSMPromotionId"].ToString())+","+ddlPrmtnValue.SelectedValue.ToString()+")";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], promoAns);
                    }
                }
                else if (txtRemark.Text != "")
                {
                    // Remark only: the header is flagged 0 and no slot rows are written.
                    promotionAns = "INSERT INTO TsmSurveyPromotion VALUES('" + int.Parse(Session["TSMSurveyId"].ToString()) + "','" + brandId + "','" + EscapeSql(txtRemark.Text) + "',0)";
                    TSMPromotionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], promotionAns);
                    Session["TSMPromotionId"] = TSMPromotionId;
                }
            }

        }
        //End promotion
        if (Session["EditTSMSurveyId"] == null || ((string)Session["EditTSMSurveyId"] == "SkipNContinue"))
        {
            // Outside edit mode, or when continuing after a skip, the index advances and the next
            // brand is shown. After the last brand, IterateBrands moves on to the competition
            // grid.
            currentBrandIndex = int.Parse(Session["currentBrandIndex"].ToString());
            currentBrandIndex = currentBrandIndex + 1;
            Session["currentBrandIndex"] = currentBrandIndex;
            this.IterateBrands();
        }
        else
        {
            // Editing a single brand ends here: the panel closes instead of moving to another
            // brand.
            uplLabel.Update();
            lblBrandSize.Text = "";
            lblBrandSize.Visible = false;

            pnlSkuDetails.Visible = false;


        }
    }
    public void IterateBrands()
    {
        dsBrands = (DataSet)Session["dsBrands"];
        currentBrandIndex = int.Parse(Session["currentBrandIndex"].ToString());
        // An index past the last brand switches to the competition step. E.g. with 4 brands,
        // indices 0 to 3 show questions and 4 loads the grid.
        if (currentBrandIndex < dsBrands.Tables[0].Rows.Count)
        {
            uplLabel.Update() ;
            lblBrandSize.Text = dsBrands.Tables[0].Rows[currentBrandIndex][1].ToString();
            // Both tables are cleared before refilling because FillSkuDetails and
            // CreateAndFillPromotion only add rows.
            tblQuestions.Rows.Clear();
            tblBrandPramotionDetails.Rows.Clear();
            brandId = dsBrands.Tables[0].Rows[currentBrandIndex][0].ToString();
            Session["brandId"] = brandId;
            // prFetchQuestions takes the user, brand, outlet, a literal 1 and the visit date. Its
            // result must follow the column layout FillSkuDetails and btnSave_Click expect.
            query = "exec prFetchQuestions '" + (string)Session["UserId"] + "','" + brandId + "','" + EscapeSql(hdfCustomerid.Value.ToString()) + "',1,'" + EscapeSql(txtVisitDate.Text) + "' ";
            DataSet dsQuestion = new DataSet();
            dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Question", query);

            FillSkuDetails(dsQuestion);
            // Cached so Page_Load can rebuild the same controls on the next postback and
            // btnSave_Click can map them back to question and item ids.
            Session["dsQuestion"] = dsQuestion;
            // Each brand starts with the second option selected, the promotion details hidden and
            // no remark.
            rblBrandPromotionExists.SelectedIndex = 1;
            tblBrandPramotionDetails.Visible = false;
            txtRemark.Text = "";
        }
        else
        {

            pnlSkuDetails.Visible = false;
            lblBrandSize.Visible = false;
            pnlCompetition.Visible = true;
            uplLabel.Update() ;
            UpCompetition.Update() ;
            LoadCompetitionData();
        }
    }
    public void FillSkuDetails(DataSet dsQuestion)
    {
        HtmlTableRow tr = new HtmlTableRow();
        // The header shows column 2 (the question text) plus every item column after 6, each under
        // its column caption.
        for (int i = 0; i < dsQuestion.Tables[0].Columns.Count; i++)
        {
            if (i == 2 || i > 6)
            {
                    DataColumn colum = dsQuestion.Tables[0].Columns[i];
                    HtmlTableCell cell = new HtmlTableCell();
                    cell.InnerText = colum.Caption;
                    cell.Attributes.Add("class", "GridHead DataGridFixedHeader");
                    tr.Cells.Add(cell);
            }
        }
        tr.Attributes.Add("class", "GridHead DataGridFixedHeader");
        tblQuestions.Rows.Add(tr);

        string options = "";
        string values="";

        // One table row per question, starting at row 1. Cells are added only for column 2 and the
        // item columns, so data cells line up under the header.
        for (int i = 1; i < dsQuestion.Tables[0].Rows.Count; i++)
        {
            HtmlTableRow row = new HtmlTableRow();
            row.EnableViewState = true;

            for (int j = 0; j < dsQuestion.Tables[0].Columns.Count; j++)
            {
                if (j == 2 || j > 6)
                {
                    // The question text column and every cell of a type 4 row become labels. Type
                    // 4 item values are shown in blue.
                    if (j == 2 || dsQuestion.Tables[0].Rows[i][3].ToString() == "4")
                    {
                        HtmlTableCell cell = new HtmlTableCell();
                        Label label = new Label();
                        label.ID = "lbl_" + i.ToString() + j.ToString();
                        label.Text = Convert.ToString(dsQuestion.Tables[0].Rows[i][j]);
                        label.CssClass = "tblLabel";
                        if (dsQuestion.Tables[0].Rows[i][3].ToString() == "4"&& j != 2)
                        {
                            label.ForeColor = System.Drawing.Color.Blue;
                        }
                        label.EnableViewState = true;
                        label.Attributes.Add("runat", "server");
                        cell.Controls.Add(label);
                        row.Cells.Add(cell);
                    }
                    else if (dsQuestion.Tables[0].Rows[i][3].ToString() == "1")
                    {
                        HtmlTableCell cell = new HtmlTableCell();
                        RadioButtonList rbList = new RadioButtonList();
                        // The radio ID uses the column name rather than its index, and
                        // btnSave_Click must build IDs the same way.
                        rbList.ID = "rbList_" + i.ToString() + dsQuestion.Tables[0].Columns[j].ColumnName.ToString();
                        rbList.RepeatDirection = RepeatDirection.Horizontal;
                        options = dsQuestion.Tables[0].Rows[i][4].ToString();
                        options = options.Substring(0, (options.Length));
                        values = dsQuestion.Tables[0].Rows[i][5].ToString();
                        values = values.Substring(0, (values.Length));
                        // Column 4 holds comma-separated option labels and column 5 the matching
                        // values. The values must have at least as many entries as the labels, or
                        // the loop reads past the end of strValues. E.g. labels Yes,No with values
                        // 1,0 give two items.
                        string[] strOptions = options.Split(',');
                        string[] strValues = values.Split(',');
                        for (int k = 0; k < strOptions.Length; k++)
                        {
                            ListItem listItem = new ListItem(strOptions[k], strValues[k]);
                            rbList.Items.Add(listItem);
                        }
                        // Preselects the answer already stored in the item column.
                        rbList.SelectedValue = dsQuestion.Tables[0].Rows[i][j].ToString();
                        rbList.Width = 50;
                        rbList.EnableViewState = true;
                        rbList.Attributes.Add("runat", "server");
                        rbList.CssClass = "tblRadioButton";
                        cell.Controls.Add(rbList);
                        row.Cells.Add(cell);
                    }
                    else if (dsQuestion.Tables[0].Rows[i][3].ToString() == "2")
                    {
                        HtmlTableCell cell = new HtmlTableCell();
                        TextBox txtBox = new TextBox();
                        // The text box and its filter extender share the row and column suffix,
                        // e.g. row 2, column 9 gives txt_29 and ftetxt_29.
                        txtBox.ID = "txt_" + i.ToString() + j.ToString();
                        txtBox.CssClass = "tblLabel";
                        txtBox.Text = Convert.ToString(dsQuestion.Tables[0].Rows[i][j]);
                        txtBox.EnableViewState = true;
                        txtBox.Attributes.Add("runat", "server");
                        cell.Controls.Add(txtBox);
                        row.Cells.Add(cell);
                       // Numeric Filter Extender
                        AjaxControlToolkit.FilteredTextBoxExtender fteId = new AjaxControlToolkit.FilteredTextBoxExtender();
                        fteId.ID = "ftetxt_" + i.ToString() + j.ToString();
                        fteId.TargetControlID = txtBox.UniqueID;                        
                        // Typing in the browser is limited to digits and dots. The server still
                        // parses with ToSqlNumber, which rejects text such as 1.2.3.
                        fteId.ValidChars = "0123456789.";
                        fteId.Enabled = true;                        
                        cell.Controls.Add(fteId);
                        row.Cells.Add(cell);
                    }
                }
            }
           
            row.Attributes.Add("class", "content");
            tblQuestions.Rows.Add(row);
        }
        // Add promotion controls

        if (Session["noOfPromotion"] != null && Session["noOfPromotion"].ToString() != "")
        {
            // Promotion rows are rebuilt together with the questions, so both exist again on every
            // postback.
            noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
            CreateAndFillPromotion(noOfPromotion);
        }

        //End promotion controls

    }

    public void CreateAndFillPromotion(int numPromotion)
    {
        // The customer's ONOFF flag gives the licence type, ON as 1 and OFF as 2. Promotions of
        // that type and of type 3 are offered.
        LicType = int.Parse(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select case when ONOFF ='ON' then '1' when ONOFF ='OFF' then '2' end from PCustomer where CustomerId = '" + EscapeSql(hdfCustomerid.Value.ToString()) + "'"));

        query = "select id,name from Promotion where LicType in(" + LicType + ",3)";
        dsPramotion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Pramotion", query);

        // Slots are numbered from 1. btnSave_Click and btnEditTsmDetails_Click look up
        // ddlBrandPramotion1 to ddlBrandPramotionN by these IDs.
        for (int i = 1; i<= numPromotion; i++)
        {
            HtmlTableRow row = new HtmlTableRow();
            row.EnableViewState = true;
            // Create Promotion name
            HtmlTableCell cell1 = new HtmlTableCell();
            Label label = new Label();
            label.ID = "lblBrandPromotion" + i.ToString();
            label.Text = "Promotion" + i.ToString();
            label.CssClass = "tblLabel";            
            label.EnableViewState = true;
            label.Attributes.Add("runat", "server");
            cell1.Controls.Add(label);
            row.Cells.Add(cell1);
            // End Create Promotion name
            // Create Promotion drop down            
            HtmlTableCell cell2 = new HtmlTableCell();
            DropDownList ddlPramotionValue = new DropDownList();
            ddlPramotionValue.ID = "ddlBrandPramotion" + i.ToString();
            ddlPramotionValue.CssClass = "txtbox";
            ddlPramotionValue.EnableViewState = true;
            ddlPramotionValue.Attributes.Add("runat", "server");
            ddlPramotionValue.DataSource = dsPramotion.Tables[0];
            ddlPramotionValue.DataTextField = "name";
            ddlPramotionValue.DataValueField = "id";
            ddlPramotionValue.DataBind();
            // Defaults to the option named None. The promotion list must contain it, or FindByText
            // returns null and this line throws.
            ddlPramotionValue.SelectedValue = (ddlPramotionValue.Items.FindByText("None")).Value;
            cell2.Controls.Add(ddlPramotionValue);
            row.Cells.Add(cell2);
            // End Create Promotion drop down

            tblBrandPramotionDetails.Rows.Add(row);
        }
    }

    protected void btnCallCompMethod_Click(object sender, EventArgs e)
    {
        
    }
    public void LoadCompetitionData()
    {
        #region Reset GridView
        // Columns are rebuilt from scratch in a fixed order: hidden Id at cell 0, name at 1, the
        // secondary volume text box at 2, then promotion dropdowns from 3 on.
        // btnSaveCompitition_Click depends on these cell positions.
        gdCompitition.Columns.Clear();
        //insert Item Id Cloumn
        TemplateField tempIdHeader = new TemplateField();
        tempIdHeader.ShowHeader = true;

        tempIdHeader.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header,
           "Id", "",
           "", "");
        tempIdHeader.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow,
            "", "Id",
            "Label", "lblId");

        // The column is hidden but still created, so each row's lblId carries the subgroup id read
        // when saving.
        tempIdHeader.Visible = false;
        gdCompitition.Columns.Add(tempIdHeader);
        //End ItemId Column

        //Insert Item Name
        TemplateField temphrBName = new TemplateField();
        temphrBName.ShowHeader = true;

        temphrBName.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header,
           "Category Insight", "",
           "", "");
        temphrBName.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow,
            "", "Name",
            "Label", "lblItemsubgroup");

        gdCompitition.Columns.Add(temphrBName);
        //End Insert Item Name

        // Insert Secondary Volume
        TemplateField tempMrp = new TemplateField();
        tempMrp.ShowHeader = true;

        tempMrp.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header,
           "Secondary Volume", "",
           "", "");
        tempMrp.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow,
            "", "SECONDARYVOLUME",
            "TextBox", "gdTextBox");

        gdCompitition.Columns.Add(tempMrp);
        //End Insert Secondary Volume

        // Create Predefined Promotion columns
        LicType = int.Parse(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select case when ONOFF ='ON' then '1' when ONOFF ='OFF' then '2' end from PCustomer where CustomerId = '" + EscapeSql(hdfCustomerid.Value.ToString()) + "'"));

        // Uses the same licence-type filter as CreateAndFillPromotion; the promotion table is also
        // cached in Session["dsPramotion"].
        query = "select id,name from Promotion where LicType in(" + LicType + ",3)";
        dsPramotion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Pramotion", query);
        Session["dsPramotion"] = dsPramotion.Tables[0];

        if (Session["noOfPromotion"] != null && Session["noOfPromotion"].ToString() != "")
        {
            noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());
            // Promotion column i binds data column PROMOTIONi and holds dropdown ddlPromotioni.
            // E.g. with 3 slots the grid has 6 columns and promotion 3 sits at cell 5.
            for (int i = 1; i <= noOfPromotion; i++)
            {
                TemplateField tempPromotion = new TemplateField();
                tempPromotion.ShowHeader = true;

                tempPromotion.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header,
                   "Promotion" + i.ToString(), "",
                   "", "");

                tempPromotion.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow,
                    "", "PROMOTION"+i.ToString(),
                    "DropDownList", "ddlPromotion" + i.ToString());

                gdCompitition.Columns.Add(tempPromotion);
            }
        }
        //End Create Predefined Promotion columns
        // End Reset GridView

        query = "exec prFetchCompetitionData '" + int.Parse(Session["TSMSurveyId"].ToString()) + "'";
        DataSet dsPendingInvoice = new DataSet();
        // gdCompitition_RowDataBound formats each row of this result as it is bound.
        dsPendingInvoice = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "CompetitionData", query);
        gdCompitition.DataSource = dsPendingInvoice;
        gdCompitition.DataBind();
        Session["dgCompetitionDataSource"] = dsPendingInvoice;  
 


        // The column collection is kept so restore_columns can re-add the same template fields on
        // later postbacks.
        Session["cols"] = gdCompitition.Columns;

        // Page_Load tests this flag to decide whether to call restore_columns.
        Session["CompititionData"] = "1";
        #endregion
    }

    protected void restore_columns()
    {

        DataControlFieldCollection flds = (DataControlFieldCollection)Session["cols"];

        // Clearing first keeps the columns from doubling when they are re-added in stored order.
        gdCompitition.Columns.Clear();

        foreach (DataControlField fld in flds)
        {
            gdCompitition.Columns.Add(fld);

            // get the type of the column
            if (fld.GetType() == typeof(TemplateField))
            {
                // cast the column as a template field and get its index
                TemplateField tmp = (TemplateField)fld;
                // The index in the rebuilt collection equals the cell position in each row,
                // because columns are added back in their stored order.
                int idx = gdCompitition.Columns.IndexOf(tmp);

                // reset the header template
                if (tmp.HeaderTemplate != null)
                    tmp.HeaderTemplate.InstantiateIn
                        (gdCompitition.HeaderRow.Cells[idx]);

                // Templates are instantiated again into the existing header, data and footer
                // cells. This recreates the text boxes and dropdowns that the save handler finds
                // by ID.
                foreach (GridViewRow row in gdCompitition.Rows)
                {
                    // reset the items template
                    if (tmp.ItemTemplate != null)
                        tmp.ItemTemplate.InstantiateIn(row.Cells[idx]);
                }

                // reset the footer template
                if (tmp.FooterTemplate != null)
                    tmp.FooterTemplate.InstantiateIn
                        (gdCompitition.FooterRow.Cells[idx]);
            }
        }
    }

    protected void btnSaveCompitition_Click(object sender, EventArgs e)
    {
        try
        {
            int checkpromotion=0;
            string promoAns;
            string selectCompition;
            // Each data row is one subgroup, and rows with an empty volume are skipped entirely.
            foreach (GridViewRow drItems in gdCompitition.Rows)
            {

                Label txtsubGroup = (Label)drItems.Cells[0].FindControl("lblId");
                compitionSubGroupId = txtsubGroup.Text;
                TextBox txtMonthlySellVolume = (TextBox)drItems.Cells[2].FindControl("gdTextbox");
                if (txtMonthlySellVolume.Text != "")
                {
                    checkpromotion = 0;
                    // Check if promotion exists
                    if (Session["noOfPromotion"] != null && Session["noOfPromotion"].ToString() != "")
                    {
                        noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                        // Promotion i sits in cell i + 2, so with 2 slots cells 3 and 4 are
                        // checked. Any choice other than None sets the flag and ends the scan.
                        for (int i = 1; i <= noOfPromotion; i++)
                        {
                            DropDownList ddlPrmtnValue = (DropDownList)drItems.Cells[i + 2].FindControl("ddlPromotion" + i.ToString());
                            if (ddlPrmtnValue.SelectedItem.Text != "None")
                            {
                                checkpromotion = 1;
                                break;
                            }
                        }
                    }
                    // End Check if promotion exists

                    query = "select ID from Competition where TsmSurveyId =" + int.Parse(Session["TSMSurveyId"].ToString()) + " and SubGroupId ='" + compitionSubGroupId + "'";
                    // An existing Competition row for this survey and subgroup decides between
                    // insert and update.
                    selectCompition = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    Session["TSMCompititionId"] = TSMCompititionId;

                    // New row: insert the volume and flag, then one answer row for each slot not
                    // left at None.
                    if (selectCompition == "")
                    {
                        query = "INSERT INTO Competition VALUES(" + int.Parse(Session["TSMSurveyId"].ToString()) + ",'" + compitionSubGroupId + "'," + ToSqlNumber(txtMonthlySellVolume.Text) + "," + checkpromotion + ")";
                        TSMCompititionId = genObj.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        Session["TSMCompititionId"] = TSMCompititionId;
                        // Insert promotion in CompetitionPromotionsAnswers
                        if (checkpromotion == 1)
                        {
                            if (Session["noOfPromotion"] != null && Session["noOfPromotion"].ToString() != "")
                            {
                                noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                                for (int i = 1; i <= noOfPromotion; i++)
                                {
                                    DropDownList ddlPrmtnValue = (DropDownList)drItems.Cells[i + 2].FindControl("ddlPromotion" + i.ToString());
                                    if (ddlPrmtnValue.SelectedItem.Text != "None")
                                    {

                                        promoAns = "INSERT INTO CompetitionPromotionsAnswers VALUES(" + int.Parse(Session["TSMCompititionId"].ToString()) + ",'19'," + ddlPrmtnValue.SelectedValue.ToString() + ",'" + DateTime.Now.ToString("dd-MMM-yyyy") + "')";
                                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], promoAns);
                                    }
                                }
                            }
                        }
                        // End Insert promotion in CompetitionPromotionsAnswers
                    }
                    else
                    {
                        // Existing row: update the volume and flag, delete its promotion answers,
                        // then reinsert the current non-None choices so the stored set matches the
                        // grid.
                        TSMCompititionId = int.Parse(selectCompition);
                        Session["TSMCompititionId"] = TSMCompititionId;
                        // Update Competition
                        query = "UPDATE Competition set MonthlySellVolume = " + ToSqlNumber(txtMonthlySellVolume.Text) + ",PromotionsExists = " + checkpromotion + " where id ='" + int.Parse(Session["TSMCompititionId"].ToString()) + "'";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                        // Update promotion answers in CompetitionPromotionsAnswers
                        query = "DELETE FROM CompetitionPromotionsAnswers  where CompetitionId = '" + int.Parse(Session["TSMCompititionId"].ToString()) + "'";
                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);

                        if (checkpromotion == 1)
                        {
                            if (Session["noOfPromotion"] != null && Session["noOfPromotion"].ToString() != "")
                            {
                                noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                                for (int i = 1; i <= noOfPromotion; i++)
                                {
                                    DropDownList ddlPrmtnValue = (DropDownList)drItems.Cells[i + 2].FindControl("ddlPromotion" + i.ToString());
                                    if (ddlPrmtnValue.SelectedItem.Text != "None")
                                    {

                                        promoAns = "INSERT INTO CompetitionPromotionsAnswers VALUES(" + int.Parse(Session["TSMCompititionId"].ToString()) + ",'19'," + ddlPrmtnValue.SelectedValue.ToString() + ",'" + DateTime.Now.ToString("dd-MMM-yyyy") + "')";
                                        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], promoAns);
                                    }
                                }
                            }
                        }
                        // End Update promotion answers in CompetitionPromotionsAnswers
                    }
                }
            }


            // Runs after all rows are processed and marks the whole survey complete.
            query = "UPDATE TSMSurvey set CompleteSurvey = 1 where id = '" + int.Parse(Session["TSMSurveyId"].ToString()) + "'";
            genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);

            pnlCompetition.Visible = false;
            string checktsmproductivity;
            // Counts productivity entries for this user in the calendar month before today. If
            // none are found the productivity panel is shown, and Page_Load hides it again on the
            // next postback.
            query  = "select count(*) from TSMPRODUCTIVITY where tsmid= '" + (string)Session["UserId"] + "' and month(monthyear) = DATEPART(m, DATEADD(m, -1, getdate())) and YEAR(monthyear) = DATEPART(yy, DATEADD(m, -1, getdate()))";
            checktsmproductivity = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (checktsmproductivity == "0")
            {
                pnlProductivity.Visible = true;
            }
        }
        catch (Exception)
        {
            throw;
        }

    }
    protected void dgCompetition_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Rows whose column 2 is ITEMGROUP are headings, and their volume and promotion inputs are
        // hidden. Other rows take the volume from column 5 and slot i from column i + 5, e.g. slot
        // 1 from column 6.
        if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
        {
            DataRowView drItem = (DataRowView)e.Item.DataItem;
            
            if (drItem[2].ToString() == "ITEMGROUP")
            {
                Label lblItemGroup = (Label)e.Item.FindControl("lblItemsubgroup");
                 lblItemGroup.Visible = false;
                TextBox txtReducedPrice = (TextBox)e.Item.FindControl("gdTextBox");
                txtReducedPrice.Visible = false;
                // Reset promotion predefined drop downs

                if (Session["noOfPromotion"] != null && Session["noOfPromotion"].ToString() != "")
                {
                    noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                    for (int i = 1; i <= noOfPromotion; i++)
                    {
                        DropDownList ddlPrmtnValue = (DropDownList)e.Item.FindControl("ddlPromotion" + i.ToString());
                        ddlPrmtnValue.Visible = false;
                    }
                }
                // End Reset promotion predefined drop downs


            }
            else
            {                
                TextBox txtReducedPrice = (TextBox)e.Item.FindControl("gdTextBox");
                txtReducedPrice.Text = drItem[5].ToString();
                // Label1 is looked up by this fixed ID, so the item template must contain a
                // control with it.
                Label lblEmptyLicense = (Label)e.Item.FindControl("Label1");
                lblEmptyLicense.Visible = false;
                // Refill promotion predefined
                if (Session["noOfPromotion"] != null && Session["noOfPromotion"].ToString() != "")
                {
                    noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                    for (int i = 1; i <= noOfPromotion; i++)
                    {
                        DropDownList ddlPrmtnValue = (DropDownList)e.Item.FindControl("ddlPromotion" + i.ToString());
                        ddlPrmtnValue.SelectedValue = drItem[i+5].ToString();                       
                    }
                }
                // End Refill promotion predefined drop downs

            }
        }
    }
    protected void btnEditTsmDetails_Click(object sender, EventArgs e)
    {
        pnlSkuDetails.Visible = false;
        lblBrandSize.Visible = false;
        pnlCompetition.Visible = false;
        // The session value picks the edit mode: EditMaster, EditCompetition, SkipNContinue, or
        // otherwise a brand key of the form id_name.
        string editVal = (string)Session["EditTSMSurveyId"];
        if (editVal ==  "EditMaster")
        {
            // Swaps in btnSaveMaster so only the SKU billed count is saved.
            btnSaveMaster.Visible = true;
            btnSaveGetDetails.Visible = false;
        }
        else if (editVal == "EditCompetition")
        {
            pnlCompetition.Visible = true;
            LoadCompetitionData();
        }
        else
        {
            if (editVal == "SkipNContinue")
            {
                // Brands are limited to items that fnFetchReleventItem returns for this survey and
                // that have no answers yet, so continuing resumes where answering stopped. If
                // nothing is left, the competition grid opens instead.
                string smirnoffFlavourId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID ='SMIRNOFF_FLAVOUR_ID'");
                dsBrands = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", "select distinct Pitem.BRANDID, case when pitem.BRANDID ='" + smirnoffFlavourId + "' then 'SMIRNOFF FLAVOUR' else BRAND end,SeqNo from PItem,TsmSurveyBrandSequence,(SELECT ITEMID FROM fnFetchReleventItem('" + int.Parse(Session["TSMSurveyId"].ToString()) + "')) AS ITEMRELEVANCE where pitem.BRANDID = TsmSurveyBrandSequence.BRANDID AND ITEMRELEVANCE.ITEMID = PITEM.ITEMID and TSMRelevance = '1' and ITEMRELEVANCE.ItemId not in(select distinct ItemId from TSMSurveyAnswers where TSMSurveyId = '" + int.Parse(Session["TSMSurveyId"].ToString()) + "') order by SeqNo");
                Session["dsBrands"] = dsBrands;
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
                   
                    pnlCompetition.Visible = true;
                    uplLabel.Update() ;
                    LoadCompetitionData();
                }

            }
            else
            {
               
                pnlCompetition.Visible = false;
                pnlSkuDetails.Visible = true;
                lblBrandSize.Visible = true;
                rblBrandPromotionExists.SelectedIndex = 1;
                tblBrandPramotionDetails.Visible = false;
                txtRemark.Text = "";

                // Split at the first underscore, e.g. B7_Premium gives brand id B7 and label
                // Premium.
                lblBrandSize.Text = editVal.Substring(editVal.IndexOf('_') + 1);
                tblQuestions.Rows.Clear();
                tblBrandPramotionDetails.Rows.Clear();
                brandId = editVal.Substring(0, editVal.IndexOf('_'));
                Session["brandId"] = brandId;
                // Uses the same question query as IterateBrands, after which this brand's stored
                // promotion is loaded back into the controls.
                string getquery1 = "exec prFetchQuestions '" + (string)Session["UserId"] + "','" + brandId + "','" + EscapeSql(hdfCustomerid.Value.ToString()) + "',1,'" + EscapeSql(txtVisitDate.Text) + "' ";

                DataSet dsQuestion1 = new DataSet();
                dsQuestion1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Question", getquery1);

                FillSkuDetails(dsQuestion1);
                Session["dsQuestion"] = dsQuestion1;

                // Brand promotion is exist : Get stuff from DB

                DataSet dsPromotion = new DataSet();
                getquery1 = "select Id,Remarks,PromotionExist from TsmSurveyPromotion where TSMSurveyID='" + int.Parse(Session["TSMSurveyId"].ToString()) + "' and BrandID ='" + brandId + "'";
                dsPromotion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"", getquery1);
                if (dsPromotion.Tables[0].Rows.Count > 0)
                {
                    txtRemark.Text = dsPromotion.Tables[0].Rows[0][1].ToString();
                    // PromotionExist is converted from its text form; true selects the first
                    // option and shows the slots.
                    if (Convert.ToBoolean(dsPromotion.Tables[0].Rows[0][2].ToString()))
                    {
                        rblBrandPromotionExists.SelectedIndex = 0;
                    }
                    else
                    {
                        rblBrandPromotionExists.SelectedIndex = 1;
                    }
                    if (rblBrandPromotionExists.SelectedIndex == 0)
                    {
                        DataSet dsPromotionDetails = new DataSet();
                        getquery1 = "select PromotionTypeId from TsmSurveyPromotionDetails where PromotionId='" + dsPromotion.Tables[0].Rows[0][0].ToString() + "'";
                        dsPromotionDetails = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"PromotionDetails", getquery1);
                        tblBrandPramotionDetails.Visible = true;
                        noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                        for (int i = 1; i <= noOfPromotion; i++)
                        {
                            DropDownList ddlPrmtnValue = (DropDownList)tblBrandPramotionDetails.FindControl("ddlBrandPramotion" + i.ToString());
                            // Slot i takes detail row i - 1, so at least one detail row per slot
                            // is needed or this indexing throws. btnSave_Click writes one row per
                            // slot when a promotion exists.
                            ddlPrmtnValue.SelectedValue = dsPromotionDetails.Tables[0].Rows[i-1][0].ToString();
                        }
                    }
                    else
                    {
                        tblBrandPramotionDetails.Visible = false;
                    }
                }
                // End Brand promotion is exist : Get stuff from DB
            }

        }
    }
    protected void btnSaveMaster_Click(object sender, EventArgs e)
    {
        // Only the SKU billed count changes, and int.Parse requires a whole number. The buttons
        // then swap back to their normal state.
        query = "UPDATE TSMSurvey SET SKUBilledCount = " + int.Parse(txtSkuBilled.Text) + " WHERE ID ='" + int.Parse(Session["TSMSurveyId"].ToString()) + "'";
        genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
        btnSaveGetDetails.Visible = true;
        btnSaveMaster.Visible = false;
    }
    protected void gdCompitition_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            DataRowView drItem = (DataRowView)e.Row.DataItem;
            // Column 2 marks heading rows with ITEMGROUP. Their name shows bold italic, and the
            // volume box and promotion dropdowns are hidden.
            if (drItem[2].ToString() == "ITEMGROUP")
            {
                Label lblItemGroup = (Label)e.Row.FindControl("lblItemsubgroup");
                lblItemGroup.Font.Italic = true;
                lblItemGroup.Font.Bold = true;
                TextBox txtReducedPrice = (TextBox)e.Row.FindControl("gdTextBox");
                txtReducedPrice.Visible = false;
                // Reset promotion predefined drop downs

                if (Session["noOfPromotion"] != null && Session["noOfPromotion"].ToString() != "")
                {
                    noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                    for (int i = 1; i <= noOfPromotion; i++)
                    {
                        DropDownList ddlPrmtnValue = (DropDownList)e.Row.FindControl("ddlPromotion" + i.ToString());
                        ddlPrmtnValue.Visible = false;
                    }
                }
                // End Reset promotion predefined drop downs


            }
            else
            {
                TextBox txtReducedPrice = (TextBox)e.Row.FindControl("gdTextBox");
                // Other rows show the saved volume from column 5.
                txtReducedPrice.Text = drItem[5].ToString();
                // Refill promotion predefined
                if (Session["noOfPromotion"] != null && Session["noOfPromotion"].ToString() != "")
                {
                    noOfPromotion = int.Parse(Session["noOfPromotion"].ToString());

                    for (int i = 1; i <= noOfPromotion; i++)
                    {
                        DropDownList ddlPrmtnValue = (DropDownList)e.Row.FindControl("ddlPromotion" + i.ToString());
                        // Slot i takes its saved promotion id from column i + 5; with 3 slots
                        // these are columns 6 to 8.
                        ddlPrmtnValue.SelectedValue = drItem[i+5].ToString();                       
                    }
                }
                // End Refill promotion predefined drop downs
            }
        }
        
    }
}
