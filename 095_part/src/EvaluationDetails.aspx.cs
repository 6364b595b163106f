/*
 * Runs a multi-step evaluation in which a logged-in evaluator rates an executive. Wizard1 steps
 * are built at init time from question rows grouped by ParentId. OnInit authenticates from the
 * query string and builds the controls, and Page_Load resumes an unfinished evaluation. The Next,
 * Previous and Finish handlers read the current step through RetriveDataOfWizardControlStep and
 * store it with Save in EvaluationQuestionAnswersMaster and EvaluationQuestionAnswersDetails.
 * Session carries the user, the answers-master ID, the completion flag, the step index and a
 * rating table that CalculateAverage turns into the average label, and every method finds controls
 * again by ID prefixes built from QuestionID.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Xml.Serialization;
using CLImport;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using AjaxControlToolkit;
using System.Linq.Expressions;

public partial class EvaluationDetails : System.Web.UI.Page
{

    /// <summary>
    /// Set by IsAuthorizedUser to the id of the matched usermaster row, or read from
    /// Session["LoginId"] in OnInit when the query string lacks credentials; the queries themselves
    /// use Session["UserId"] instead.
    /// </summary>
    string strLoginId = string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;

    /// <summary>
    /// Shared buffer for every SQL statement the page builds; because Save logs its current value
    /// when an exception is caught, the log shows the last statement that was being run.
    /// </summary>
    string username = string.Empty;
    string strQuery = String.Empty;

    /// <summary>
    /// Database helper behind every query here: ReturnScaler yields a single value as a string,
    /// FillCombo and ExecuteSQL return DataSets, and ExecuteSQLQuery runs a command and reports
    /// success as a bool.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Logger used by the catch blocks; most handlers write the method tag and exception text
    /// through WriteToLog and carry on instead of rethrowing.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Page-instance copy of Session["IsEvaluationComplete"] ("1" or "0"); a new page object serves
    /// each request, so the Session string is what carries the state and CreateDynamicWizardControl
    /// reads it back.
    /// </summary>
    bool IsEvaluationComplete = true;
    /// <summary>
    /// Raw EvaluationMasterID query value, reparsed by several handlers.
    /// </summary>
    string strEvaluationMasterID = string.Empty;
    /// <summary>
    /// Selects the question set to show; OnInit overwrites it from the EvaluationMasterID query
    /// value and keeps 1 when that value is missing or empty.
    /// </summary>
    int intEvaluationMasterID = 1;
    #region "Variable declaration"
    /// <summary>
    /// Settings value naming the question whose dropdown picks the executive being evaluated; that
    /// question is kept only on the master row and its dropdown drives
    /// dropdownlist_SelectedIndexChanged.
    /// </summary>
    string strEvaluationToolExecutiveQuestionID = string.Empty;

    string strEvaluationQuestionAnswersMasterID = string.Empty;
    /// <summary>
    /// Working copy of the star ratings, one row per QuestionID; the columns are added without a
    /// type, so they hold strings, and Session["dtRating"] keeps the table between requests for
    /// CalculateAverage.
    /// </summary>
    DataTable dtRating = new DataTable();
    /// <summary>
    /// Closure date from settings; edit lists only include evaluations created after it.
    /// </summary>
    string strMinDate = string.Empty;
    /// <summary>
    /// Settings value for the highest rating that still requires a comment.
    /// </summary>
    string strMinRatingValue = string.Empty;

    double doubleAvgValue;
    int intSteps;
    int selectedRating;
    bool flag;
    /// <summary>
    /// Hides Page.IsValid and holds only the authorization result; it stays false unless
    /// IsAuthorizedUser succeeds in OnInit.
    /// </summary>
    new bool IsValid;
    /// <summary>
    /// True while building controls for a stored evaluation, so they are filled from saved answers
    /// as they are created.
    /// </summary>
    bool isEdit;
    /// <summary>
    /// Key of the EvaluationQuestionAnswersMaster row being worked on; it starts at 0 on each
    /// request, so handlers reload it from Session["EvaluationQuestionAnswersMasterID"] before use.
    /// </summary>
    int intEvaluationQuestionAnswersMasterID;
    #endregion

    #region "Page_Load"
    /// <summary>
    /// This event is used to do some processing while page loads 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The start step's own Next button is hidden; btnAddNew_Click and btnEditEvaluation_Click
        // move the wizard to step 1 instead.
        Button btnContinue = (Button)Wizard1.FindControl("StartNavigationTemplateContainerID").FindControl("StepNextButton");
        btnContinue.Visible = false;

        // Column names match the QuestionID and Rating aliases of the rating queries, so a table
        // loaded by those queries can replace this one without changing CalculateAverage.
        dtRating.Columns.Add("QuestionID");
        dtRating.Columns.Add("Rating");

        // Both settings are read on every request, postbacks included, and cached in Session for
        // the edit handlers and rating1_Changed.
        strQuery = "select name from settings where id='EvaluationClosureDate'";
        strMinDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        // btnEdit_Click and ddlExecutive_SelectedIndexChanged compare CreatedDate against this
        // value to limit which evaluations can be reopened.
        Session["minDate"] = strMinDate;

        strQuery = "select name from settings where id='EvaluationMinRatingValue'";
        strMinRatingValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        // rating1_Changed converts this string to the comment threshold; ratings at or below it
        // require a comment.
        Session["MinRatingValue"] = strMinRatingValue;

        #region "Page is not Post Back"
        // First load only. OnInit has already built the steps using the flag left in Session by
        // the previous request, so the resume below pushes stored answers into those existing
        // controls through FillData rather than rebuilding them.
        if (!IsPostBack)
        {
            //Here we are setting IsEvaluationComplete default as true, since there is no evaluation 
            IsEvaluationComplete = true;
            // Assume there is nothing pending until an unfinished evaluation is found below.
            Session["IsEvaluationComplete"] = "1";

            #region "Find if in-complete evaluation of executive"
            try
            {
                // Finds an evaluation this evaluator started but did not finish
                // (EvaluationComplete = 0); when there are several, only the first returned row is
                // resumed.
                strQuery = "select Id,UserId, EvaluationComplete from EvaluationQuestionAnswersMaster where EvaluatorId='" + Session["UserId"] + "' and EvaluationComplete = 0";
                DataSet dsInCompleteEvaluation = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
                if (dsInCompleteEvaluation != null && dsInCompleteEvaluation.Tables[0].Rows.Count > 0)
                {
                    // Local ID of the evaluation being resumed; it is also stored in Session below
                    // so later requests and Save use the same master row.
                    int intEvaluationQuestionAnswersMasterID = Convert.ToInt32(dsInCompleteEvaluation.Tables[0].Rows[0]["Id"].ToString());

                    // Loads saved star answers for the average: StarRating questions only, comment
                    // rows excluded (their IDs contain '_', such as 12_1), and "NA" rows excluded,
                    // so every Rating value can be parsed as a number.
                    strQuery = "select QuestionId as QuestionID, Answers as Rating from EvaluationQuestionAnswersDetails where QuestionId in( select QuestionId from EvaluationQuestionMapping where controlType='StarRating') and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0 and EvaluationQuestionAnswersMasterID=" + intEvaluationQuestionAnswersMasterID + " and EvaluationQuestionAnswersDetails.Answers <> 'NA'";

                    DataSet dsRating = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "RatingData", strQuery);
                    if (dsRating != null && dsRating.Tables.Count > 0)
                    {
                        // The query result replaces the empty two-column table and is put into
                        // Session before CalculateAverage, which reads Session rather than the
                        // field.
                        dtRating = dsRating.Tables[0];
                        Session["dtRating"] = dtRating;
                        CalculateAverage();
                    }

                    // UserMaster ids are compared as 15-character zero-padded strings, so a stored
                    // UserId of 123 is looked up as 000000000000123.
                    strQuery = "Select Name from UserMaster where Id='" + dsInCompleteEvaluation.Tables[0].Rows[0]["UserId"].ToString().PadLeft(15, '0') + "'";
                    string strExecutiveName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    Session["ExecutiveName"] = strExecutiveName;
                    divExecutive.Visible = true;
                    lblExecutive.Text = strExecutiveName;
                    Session["EvaluationQuestionAnswersMasterID"] = intEvaluationQuestionAnswersMasterID;
                    // Copies the saved answers into the controls built in OnInit, which at this
                    // point may hold nothing or another evaluation's values.
                    FillData(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID);
                    // The "0" flag makes the next request's CreateDynamicWizardControl build the
                    // controls in edit mode with this evaluation's answers.
                    IsEvaluationComplete = false;
                    Session["IsEvaluationComplete"] = "0";
                    // Takes the ParentId of the highest numeric non-comment QuestionId already
                    // answered, which identifies the question group the evaluator had reached.
                    strQuery = "select isnull(ParentId,0) from EvaluationQuestionMapping where QuestionId in(select max(cast(QuestionId as int)) from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID = " + intEvaluationQuestionAnswersMasterID + " and CHARINDEX('_',QuestionId) = 0) and EvaluationMasterId=" + intEvaluationMasterID;

                    string strParentID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    // An empty result leaves the wizard on its current step.
                    if (strParentID != "")
                    {
                        // ParentId + 1 turns the group into a step index: ParentId 2 resumes on
                        // step 3. This matches the RowIndex ranking used by the other step methods
                        // when ParentId values run 0, 1, 2 without gaps.
                        Wizard1.ActiveStepIndex = Convert.ToInt32(strParentID) + 1;

                        // To Bring Checkbox as per Database
                        if (Wizard1.ActiveStepIndex > 1 && Wizard1.ActiveStepIndex < (Wizard1.WizardSteps.Count - 1))
                        {
                            // The not-applicable checkbox is offered only strictly between step 1
                            // and the last step: with 6 steps it appears on indexes 2, 3 and 4.
                            chkNApplicable.Visible = true;
                            // Session["StepIndex"] tells chkNApplicable_CheckedChanged which step
                            // the checkbox refers to when it fires on a later postback.
                            Session["StepIndex"] = Wizard1.ActiveStepIndex;
                            // Asks whether the step being resumed was saved with "NA" answers.
                            bool bIsNotApplicableStep = IsNotApplicableStep(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID, Convert.ToInt32(strParentID) + 1);

                            if (bIsNotApplicableStep)
                            {
                                chkNApplicable.Checked = true;
                                // Called directly with null arguments, which the handler does not
                                // read, to lock the step's controls as if the user had ticked the
                                // box.
                                chkNApplicable_CheckedChanged(null, null);
                            }
                            else
                            {
                                chkNApplicable.Checked = false;
                            }
                        }
                        else
                        {
                            chkNApplicable.Checked = false;
                            chkNApplicable.Visible = false;
                        }
                    }
                }
                else
                {
                    // The empty table is still stored so later handlers that cast
                    // Session["dtRating"] find a table rather than null.
                    Session["dtRating"] = dtRating;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the resume is only logged; the page shows whatever state had been
                // reached.
                exp.WriteToLog("EvaluationDetails.aspx.cs:Page_Load()", ex.ToString());
            }
            #endregion
        }
        #endregion
    }
    #endregion

    #region "OnInit"
    /// <summary>
    /// This event is used to do some processing at the page_init 
    /// </summary>
    /// <param name="e"></param>
    protected override void OnInit(EventArgs e)
    {
        #region "Checking Authorization"
        // Credentials come from the query string on every request, postbacks included; the check
        // runs only when both the password and userid keys are present.
        if ((Request.QueryString.AllKeys.Contains("password")) && (Request.QueryString.AllKeys.Contains("userid")))
        {
            IsValid = IsAuthorizedUser();
        }
        else
        {
            // Without credentials the wizard and message area are hidden and an error is shown;
            // IsValid keeps its default false, so the branch below hides them again.
            strLoginId = (string)Session["LoginId"];
            divErrorMsg.Visible = true;
            lblErrorMsg.Text = "Invalid Credential";
            Wizard1.Visible = false;
            divMsg.Visible = false;
        }
        #endregion

        // Steps are built here, during init, on every request so the dynamic controls exist with
        // the same IDs before view state and posted values are applied and before their event
        // handlers fire.
        if (IsValid)
        {
            divMsg.Visible = true;
            // The question set can be chosen through the EvaluationMasterID query value; a
            // non-numeric value makes Convert.ToInt32 throw out of OnInit.
            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
            if (string.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            CreateDynamicWizardControl(intEvaluationMasterID);
        }
        else
        {
            divErrorMsg.Visible = true;
            Wizard1.Visible = false;
            divMsg.Visible = false;
        }
    }
    #endregion

    #region "GetClassForWizardStep"
    /// <summary>
    /// This method is used in order to load classes for wizard control steps.
    /// </summary>
    /// <param name="wizardStep"></param>
    /// <returns></returns>
    protected string GetClassForWizardStep(object wizardStep)
    {
        // Returns a CSS class that places a step relative to the active one: with active index 2,
        // steps 0 and 1 get prevStep, step 2 gets currentStep and later steps get nextStep.
        // Anything that is not a WizardStep gets an empty string.
        WizardStep step = wizardStep as WizardStep;

        if (step == null)
        {
            return "";
        }

        // IndexOf returns -1 for a step not in Wizard1, which is below any active index and so
        // yields prevStep.
        int stepIndex = Wizard1.WizardSteps.IndexOf(step);

        if (stepIndex < Wizard1.ActiveStepIndex)
        {
            return "prevStep";
        }
        else if (stepIndex > Wizard1.ActiveStepIndex)
        {
            return "nextStep";
        }
        else
        {
            return "currentStep";
        }
    }
    #endregion

    #region "CreateDynamicWizardControl"
    /// <summary>
    /// Builds one WizardStep for each run of consecutive question rows with the same ParentId, in
    /// Sequence order, and appends them to Wizard1. Each question gets a label row, an input chosen
    /// by ControlType, an optional RequiredFieldValidator and an optional comment box; in edit mode
    /// stored answers are written in as controls are made. IDs are built from QuestionID with the
    /// prefixes txt_, rating1_, RFV_, txtComment_, RFVComment_ and btnReset_, and the other methods
    /// look controls up by exactly these names.
    /// </summary>
    public void CreateDynamicWizardControl(int EvaluationMasterID)
    {
        #region "Declared variable"
        DataSet dsResult = new DataSet();

        DataSet dsUser = new DataSet();

        DataSet dsEvaluationAnswers = new DataSet();
        string strQuesValue = string.Empty;
        string strControlType = string.Empty;
        string strPreviousParentID = string.Empty;
        string strCurrentParentID = string.Empty;
        string strNextParentID = string.Empty;
        Boolean IsRequired = false;
        // Carries over between questions: the latest DataValue lookup sets it, and it decides
        // whether the next DropDownList built posts back to filter executives by area.
        Boolean IsPageHasArea = false; // For Area Dependent DropDown
        string strCookies = string.Empty;

        #endregion

        try
        {
            #region "Get whether Last evaluation incomplete or complete"
            // Reads the completion flag left by the previous request; a missing or unrecognised
            // value is treated as complete, meaning an empty form is built.
            if (Session["IsEvaluationComplete"] != null)
            {
                strCookies = (string)Session["IsEvaluationComplete"];
            }

            if (strCookies == "1")
            {
                IsEvaluationComplete = true;
            }
            else if (strCookies == "0")
            {
                IsEvaluationComplete = false;
            }
            else
            {
                IsEvaluationComplete = true;
            }



            // Edit mode means the controls are filled from the stored answers as they are created.
            isEdit = (!IsEvaluationComplete);
            #endregion

            #region "get EvaluationToolExecutiveQuestionID"

            strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";

            // Reread on each build because page fields do not survive between requests.
            strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            #endregion

            #region "First Evaluation data then second execution order"
            // All questions of the set ordered by Sequence; the step grouping below relies on the
            // rows of one ParentId being adjacent in this order.
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " order by sequence";

            DataSet dsEvaluation = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            if (isEdit == true)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    // Without a Session ID the field keeps its default 0 and the two queries below
                    // look up master ID 0.
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }

                strQuery = "select * from EvaluationQuestionAnswersMaster where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                dsUser = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

                // The answer rows include comment rows whose QuestionId ends in _1; the lookups
                // below match each control's QuestionID exactly against these rows.
                strQuery = "select * from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' order by QuestionId";
                dsEvaluationAnswers = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            }

            #endregion

            #region "Declaring wizard control"
            // The first step and table are created before the loop and replaced only when ParentId
            // changes, so consecutive questions of one group are added to the same table.
            WizardStep wzdStep = new WizardStep();
            HtmlTable tblQues = new HtmlTable();
            #endregion

            #region "wizard control with dynamically creating step"

            // Example with ParentIds 0, 0, 1, 1, 2 in sequence order, rows counted from 0: a new
            // step and table begin at rows 2 and 4, and a step is appended at rows 1, 3 and 4,
            // where the next ParentId differs, giving three steps.
            for (int count = 0; count < dsEvaluation.Tables[0].Rows.Count; count++)
            {
                if (count == 0)
                {
                    // The first row has no predecessor, so the previous value is empty and the
                    // current one is taken as "0", the ISNULL default used by the query.
                    strPreviousParentID = "";
                    strCurrentParentID = "0";
                }
                else
                {
                    strPreviousParentID = Convert.ToString(dsEvaluation.Tables[0].Rows[count - 1]["ParentId"]);
                    strCurrentParentID = Convert.ToString(dsEvaluation.Tables[0].Rows[count]["ParentId"]);
                }
                // Reset for each question so a list loaded for one dropdown is not bound to the
                // next.
                dsResult = new DataSet();

                if (count > 0)
                {
                    if (strPreviousParentID != strCurrentParentID)
                    {
                        wzdStep = new WizardStep();
                        tblQues = new HtmlTable();
                    }
                }

                #region "Setting IsRequired value"
                // Decides whether a RequiredFieldValidator is added next to the input.
                if (dsEvaluation.Tables[0].Rows[count]["Required"].ToString().ToUpper() == "TRUE")
                {
                    IsRequired = true;
                }
                else
                {
                    IsRequired = false;
                }

                #endregion

                #region "1st cell of wizard step containing quation label"

                HtmlTableRow tblRowQues = new HtmlTableRow();
                // For dropdowns, DataValue describes the option source as five bracketed parts
                // inside braces.
                strQuesValue = Convert.ToString(dsEvaluation.Tables[0].Rows[count]["DataValue"]);
                strControlType = Convert.ToString(dsEvaluation.Tables[0].Rows[count]["ControlType"]);
                string[] strOption;

                // Parsing example: "{[T.Id],[T.Name],[where x = 1],[],[]}" loses its braces,
                // splits on "],[" into five parts, and the leftover "[" and "]" are stripped from
                // the first and last part. Parts 0 to 2 give the key column, the text column and a
                // WHERE clause; part 4 is a literal option list used when part 0 is empty.
                if (!string.IsNullOrEmpty(strQuesValue) && strQuesValue.Contains('{'))
                {
                    strQuesValue = strQuesValue.Substring(1, strQuesValue.Length - 2);
                    strOption = strQuesValue.Split(new string[] { "],[" }, StringSplitOptions.None);

                    if (strOption.Length > 0)
                    {
                        strOption[0] = strOption[0].ToString().Replace("[", "");
                        strOption[strOption.Length - 1] = strOption[strOption.Length - 1].ToString().Replace("]", "");
                        if (strOption[0].ToString().Trim() != "")
                        {
                            // The executive question ignores its DataValue source and always loads
                            // the executive list below.
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                // A clause containing the literal 'AREA' joins the table to the
                                // areas mapped to users returned by fnGetUserChildren for the
                                // logged-in user, limiting the choices to those areas, and marks
                                // the dropdown as an area filter.
                                if (strOption[2].ToString().Contains("'AREA'"))
                                {
                                    // The table name is the text of part 0 before its first dot,
                                    // so T.Id queries table T; part 2 must start with WHERE
                                    // because further conditions are appended with AND before the
                                    // ORDER BY.
                                    strQuery = "select " + strOption[0].ToString() + " as ID," + strOption[1].ToString() + " as NAME from " + strOption[0].ToString().Substring(0, strOption[0].ToString().IndexOf('.')) + ",(select distinct UserAreaId from UserAreaMapping,(select UserCode from fnGetUserChildren('" + (string)Session["UserId"] + "')) As Users where UserAreaMapping.UserId = Users.UserCode) as UserArea " + strOption[2].ToString() + " and " + strOption[0].ToString() + " = UserArea.UserAreaId  Order by " + strOption[1].ToString();
                                    IsPageHasArea = true;
                                }
                                else
                                {
                                    // Same shape without the area join: key as ID, text as NAME,
                                    // sorted by the text column.
                                    strQuery = "select " + strOption[0].ToString() + " as ID," + strOption[1].ToString() + " as NAME from " + strOption[0].ToString().Substring(0, strOption[0].ToString().IndexOf('.')) + " " + strOption[2].ToString() + " Order by " + strOption[1].ToString();
                                    IsPageHasArea = false;
                                }


                                dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                            }
                            else
                            {
                                // Lists type '2' users among the fnGetUserChildren results for the
                                // evaluator. Each name is followed by the date of that user's
                                // latest evaluation in parentheses (style 106 with spaces turned
                                // into hyphens); never-evaluated users get the name plus a
                                // trailing space.
                                strQuery = "select distinct UserMaster.ID as ID,UserMaster.NAME + ' ' + isnull( ModifiedDate,'') as NAME from (select UserMaster.ID as ID,UserMaster.NAME from UserMaster where UserMaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + Session["UserId"] + "'))) as USERMASTER Left join (select UserId,'(' + REPLACE(CONVERT(CHAR(11), Max(CreatedDate), 106),' ','-')+')' as ModifiedDate from EvaluationQuestionAnswersMaster group by UserId) as eqam on UserMaster.Id = eqam.UserId  Order by NAME";
                                dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                IsPageHasArea = false;
                            }
                        }
                        else if (strOption[4].ToString().Trim() != "")
                        {
                            // With no table source, part 4 holds literal options: "Yes:No" or
                            // "Yes|No" becomes rows whose ID and NAME are both the item text.
                            string[] strOption1 = strOption[4].ToString().Trim().Split(':');
                            string[] strOption2 = strOption[4].ToString().Trim().Split('|');

                            // The ':' form wins. "A|B" splits to a single element on ':' but fails
                            // the Contains(':') test, so it falls through to the '|' branch.
                            if (strOption1.Length > 0 && strOption[4].ToString().Trim().Contains(':'))
                            {
                                DataTable dt1 = new DataTable();
                                dt1.Columns.Add("ID", typeof(System.String));
                                dt1.Columns.Add("NAME", typeof(System.String));

                                for (int i = 0; i < strOption1.Length; i++)
                                {
                                    dt1.Rows.Add(strOption1[i].ToString(), strOption1[i].ToString());
                                }
                                dsResult.Tables.Add(dt1);
                            }
                            else if (strOption2.Length > 0 && strOption[4].ToString().Trim().Contains('|'))
                            {
                                DataTable dt1 = new DataTable();
                                dt1.Columns.Add("ID", typeof(System.String));
                                dt1.Columns.Add("NAME", typeof(System.String));

                                for (int i = 0; i < strOption2.Length; i++)
                                {
                                    dt1.Rows.Add(strOption2[i].ToString(), strOption2[i].ToString());
                                }
                                dsResult.Tables.Add(dt1);
                            }
                        }
                    }
                }

                #region "1st cell"

                // Row layout per question: a heading row, an optional description row, the input
                // row and, when comments are on, a comment label row and a comment box row.
                tblRowQues = new HtmlTableRow();
                tblRowQues.EnableViewState = true;
                tblRowQues.Attributes.Add("runat", "server");

                HtmlTableCell tblCellQues = new HtmlTableCell();
                HtmlTableCell tblCellQues1 = new HtmlTableCell();


                // Only the heading cell gets an ID; it is numbered by loop position, not by
                // QuestionID.
                tblCellQues1.ID = "tblCell_" + count.ToString();
                tblCellQues1.Align = "Left";

                Label lblQues = new Label();
                lblQues.ID = "lbl" + count.ToString();
                lblQues.Text = dsEvaluation.Tables[0].Rows[count]["QuestionHeading"].ToString() + " :";
                lblQues.CssClass = "tblLabel1";
                lblQues.EnableViewState = true;
                lblQues.Attributes.Add("runat", "server");
                tblCellQues1.Controls.Add(lblQues);

                // A non-empty description puts the heading in its own row and starts a new row for
                // the description; the query's ISNULL turns a missing description into an empty
                // string, which skips this branch.
                if (dsEvaluation.Tables[0].Rows[count]["Descreption"].ToString() != "")
                {
                    tblRowQues.Cells.Add(tblCellQues1);
                    tblQues.Rows.Add(tblRowQues);

                    tblRowQues = new HtmlTableRow();
                    tblRowQues.EnableViewState = true;
                    tblRowQues.Attributes.Add("runat", "server");

                    tblCellQues1 = new HtmlTableCell();

                    tblCellQues1.Align = "Left";

                    Label lblQuesDescription = new Label();
                    lblQuesDescription.ID = "lblDescription" + count.ToString();
                    lblQuesDescription.Text = dsEvaluation.Tables[0].Rows[count]["Descreption"].ToString() == null ? "" : dsEvaluation.Tables[0].Rows[count]["Descreption"].ToString(); ;
                    lblQuesDescription.CssClass = "tblLabel1";
                    lblQuesDescription.EnableViewState = true;
                    lblQuesDescription.Attributes.Add("runat", "server");
                    tblCellQues1.Controls.Add(lblQuesDescription);
                }

                tblRowQues.Cells.Add(tblCellQues1);
                #endregion


                #region "2nd cell"

                // Control types other than the five handled cases leave an empty input cell for
                // the question.
                switch (strControlType)
                {
                    case "DropDownList":
                        tblCellQues = new HtmlTableCell();

                        tblCellQues.Align = "Left";

                        DropDownList ddlEvaluation = new DropDownList();
                        ddlEvaluation.ID = "txt_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                        ddlEvaluation.CssClass = "form-control";
                        ddlEvaluation.Width = 200;
                        ddlEvaluation.EnableViewState = true;
                        ddlEvaluation.Attributes.Add("runat", "server");

                        // "Select Value" is inserted at index 0 after binding, and the validator's
                        // InitialValue of the same text treats that entry as no choice.
                        ddlEvaluation.AppendDataBoundItems = true;

                        ddlEvaluation.DataSource = dsResult;
                        ddlEvaluation.DataTextField = "NAME";
                        ddlEvaluation.DataValueField = "ID";
                        ddlEvaluation.DataBind();
                        ddlEvaluation.Items.Insert(0, "Select Value");
                        tblCellQues.Controls.Add(ddlEvaluation);

                        // An area-filter dropdown posts back on change so
                        // dropdownlistArea_SelectedIndexChanged can rebind the executive list.
                        if (IsPageHasArea)
                        {
                            ddlEvaluation.AutoPostBack = IsPageHasArea;
                            ddlEvaluation.SelectedIndexChanged += new EventHandler(dropdownlistArea_SelectedIndexChanged);
                        }

                        //if question is present in cascading then, it should will be changed by evaluation tool executive dropdownlist.
                        if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() == strEvaluationToolExecutiveQuestionID)
                        {
                            // Choosing an executive posts back so
                            // dropdownlist_SelectedIndexChanged can show the name and resume any
                            // unfinished evaluation of that executive.
                            ddlEvaluation.AutoPostBack = true;
                            ddlEvaluation.SelectedIndexChanged += new EventHandler(dropdownlist_SelectedIndexChanged);
                        }

                        if (IsRequired)
                        {
                            RequiredFieldValidator rfvddl = new RequiredFieldValidator();
                            // Validator IDs reuse the QuestionID so EnableDisableWizardControlStep
                            // and ResetData can find them as RFV_ plus the ID.
                            rfvddl.ID = "RFV_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                            rfvddl.ControlToValidate = "txt_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                            rfvddl.ErrorMessage = "Please select Value.";
                            rfvddl.InitialValue = "Select Value";
                            tblCellQues.Controls.Add(rfvddl);
                        }

                        if (isEdit == true)
                        {
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                // Answers are matched on the QuestionID column, and the fourth
                                // column of the details row is taken as the stored value.
                                DataRow[] foundAnswers = dsEvaluationAnswers.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'");
                                if (foundAnswers.Length > 0)
                                {
                                    ddlEvaluation.SelectedValue = Convert.ToString(foundAnswers[0][3]);
                                }
                            }
                            else
                            {
                                // The executive dropdown is set to the evaluated user from the
                                // master row, padded to the 15-character UserMaster id.
                                ddlEvaluation.SelectedValue = Convert.ToString(dsUser.Tables[0].Rows[0]["UserId"]).PadLeft(15, '0');
                            }
                        }
                        break;
                    case "Textbox":
                        tblCellQues = new HtmlTableCell();

                        TextBox txtQuestion = new TextBox();
                        txtQuestion.ID = "txt_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                        txtQuestion.CssClass = "form-control";
                        txtQuestion.EnableViewState = true;
                        txtQuestion.Attributes.Add("runat", "server");
                        tblCellQues.Controls.Add(txtQuestion);

                        if (IsRequired)
                        {
                            RequiredFieldValidator rfvTxt = new RequiredFieldValidator();
                            rfvTxt.ID = "RFV_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                            rfvTxt.ControlToValidate = "txt_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                            rfvTxt.ErrorMessage = "Please add value.";
                            tblCellQues.Controls.Add(rfvTxt);
                        }

                        if (isEdit == true)
                        {
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] foundAnswers = dsEvaluationAnswers.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'");
                                if (foundAnswers.Length > 0)
                                {
                                    // The cast expects the stored answer cell to be a string.
                                    txtQuestion.Text = (string)foundAnswers[0][3];
                                }
                            }
                            else
                            {
                                txtQuestion.Text = Convert.ToString(dsUser.Tables[0].Rows[0]["UserId"]);
                            }
                        }
                        break;
                    case "MultiLine":
                        tblCellQues = new HtmlTableCell();

                        TextBox txtMultiLineQuestion = new TextBox();
                        txtMultiLineQuestion.ID = "txt_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                        txtMultiLineQuestion.CssClass = "form-control";
                        txtMultiLineQuestion.Width = 350;
                        txtMultiLineQuestion.Height = 100;
                        // checkTextAreaMaxLength is a client script called on each key press with
                        // a limit of 100 characters.
                        txtMultiLineQuestion.Attributes.Add("onkeyDown", "checkTextAreaMaxLength(this,event,'100');");
                        txtMultiLineQuestion.TextMode = TextBoxMode.MultiLine;
                        txtMultiLineQuestion.EnableViewState = true;
                        txtMultiLineQuestion.Attributes.Add("runat", "server");
                        txtMultiLineQuestion.TextMode = TextBoxMode.MultiLine;
                        tblCellQues.Controls.Add(txtMultiLineQuestion);

                        if (IsRequired)
                        {
                            RequiredFieldValidator rfvMultiLine = new RequiredFieldValidator();
                            rfvMultiLine.ID = "RFV_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                            rfvMultiLine.ControlToValidate = "txt_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                            rfvMultiLine.ErrorMessage = "Please add value.";
                            tblCellQues.Controls.Add(rfvMultiLine);
                        }

                        if (isEdit == true)
                        {
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] foundAnswers = dsEvaluationAnswers.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'");
                                if (foundAnswers.Length > 0)
                                {
                                    txtMultiLineQuestion.Text = (string)foundAnswers[0][3];
                                }
                            }
                            else
                            {
                                txtMultiLineQuestion.Text = Convert.ToString(dsUser.Tables[0].Rows[0]["UserId"]);
                            }
                        }
                        break;
                    case "StarRating":
                        tblCellQues = new HtmlTableCell();
                        tblCellQues.Attributes.Add("text-align", "center");
                        HtmlTable tblStarRating = new HtmlTable();
                        HtmlTableRow tblRow = new HtmlTableRow();
                        tblRow.EnableViewState = true;
                        tblRow.Attributes.Add("runat", "server");
                        HtmlTableCell tblCell = new HtmlTableCell();
                        // A Reset button for each rating; CausesValidation is off so it posts back
                        // even when required fields on the step are empty. The part of its ID
                        // after the first '_' is the QuestionID that btnReset_Click recovers.
                        System.Web.UI.WebControls.Button btnReset = new System.Web.UI.WebControls.Button();
                        btnReset.ID = "btnReset_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                        btnReset.CssClass = "invisiblBbutton";
                        btnReset.Text = "Reset";
                        btnReset.CausesValidation = false;
                        btnReset.Click += new EventHandler(btnReset_Click);
                        tblCell.Controls.Add(btnReset);
                        tblRow.Cells.Add(tblCell);

                        HtmlTableCell tblCellStarRating = new HtmlTableCell();
                        // Five-star AjaxControlToolkit Rating that posts back on every change so
                        // rating1_Changed can update the average and the comment requirement; the
                        // part of its ID after the first '_' is the QuestionID.
                        Rating rating1 = new Rating();
                        rating1.ID = "rating1_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                        rating1.BehaviorID = "ratingBehaviorID_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                        rating1.MaxRating = 5;
                        rating1.CssClass = "ratingStar";
                        rating1.StarCssClass = "ratingItem";
                        rating1.WaitingStarCssClass = "Saved";
                        rating1.FilledStarCssClass = "Filled";
                        rating1.EmptyStarCssClass = "Empty";
                        rating1.AutoPostBack = true;
                        rating1.Visible = true;
                        rating1.Changed += new RatingEventHandler(rating1_Changed);
                        tblCellStarRating.Controls.Add(rating1);
                        tblRow.Cells.Add(tblCellStarRating);
                        tblStarRating.Rows.Add(tblRow);
                        tblCellQues.Controls.Add(tblStarRating);

                        if (isEdit == true)
                        {
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                // Empty and "NA" answers leave the rating at 0; any other stored
                                // value must parse as an integer.
                                DataRow[] foundRating = dsEvaluationAnswers.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'", "ID ASC");
                                if (foundRating.Length > 0)
                                {
                                    if ((string)foundRating[0][3] != "")
                                    {
                                        if ((string)foundRating[0][3] != "NA")
                                        {
                                            rating1.CurrentRating = Convert.ToInt32(foundRating[0][3]);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "Calender":
                        tblCellQues = new HtmlTableCell();

                        tblCellQues.Align = "Left";

                        TextBox txtCalender = new TextBox();
                        txtCalender.ID = "txt_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                        txtCalender.CssClass = "form-control";
                        txtCalender.Width = 200;
                        txtCalender.EnableViewState = true;
                        txtCalender.Attributes.Add("runat", "server");
                        tblCellQues.Controls.Add(txtCalender);

                        if (isEdit == true)
                        {
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] foundDate = dsEvaluationAnswers.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'", "ID ASC");
                                if (foundDate.Length > 0)
                                {
                                    // The stored date is also kept in Session["CalenderDate"];
                                    // ResetData and btnAddNew_Click overwrite that key.
                                    Session["CalenderDate"] = Convert.ToString(foundDate[0][3]);
                                    txtCalender.Text = Convert.ToString(foundDate[0][3]);
                                }
                            }
                        }
                        break;
                }

                #endregion

                #region "3rd cell"

                // Comment-enabled questions get extra rows: the pending heading row is closed
                // first, then the input gets its own row, followed by a "Comments:" label row and
                // a multiline comment box.
                if (dsEvaluation.Tables[0].Rows[count]["IsComments"].ToString().ToUpper() == "TRUE")
                {
                    tblRowQues.Cells.Add(tblCellQues1);
                    tblQues.Rows.Add(tblRowQues);

                    tblRowQues = new HtmlTableRow();
                    tblRowQues.EnableViewState = true;
                    tblRowQues.Attributes.Add("runat", "server");

                    tblRowQues.Cells.Add(tblCellQues);
                    tblQues.Rows.Add(tblRowQues);


                    tblRowQues = new HtmlTableRow();
                    tblRowQues.EnableViewState = true;
                    tblRowQues.Attributes.Add("runat", "server");

                    tblCellQues1 = new HtmlTableCell();
                    tblCellQues1.Width = "300px";
                    tblCellQues1.Align = "Left";
                    Label lblQuesComment = new Label();
                    lblQuesComment.ID = "lblComment_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                    lblQuesComment.Text = "Comments:";
                    lblQuesComment.CssClass = "tblLabel1";
                    lblQuesComment.EnableViewState = true;
                    lblQuesComment.Width = 200;
                    lblQuesComment.Attributes.Add("runat", "server");
                    tblCellQues1.Controls.Add(lblQuesComment);

                    tblRowQues.Cells.Add(tblCellQues1);

                    tblCellQues = new HtmlTableCell();

                    TextBox txtQuestionComment = new TextBox();
                    txtQuestionComment.ID = "txtComment_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                    txtQuestionComment.CssClass = "form-control";
                    txtQuestionComment.Width = 350;
                    txtQuestionComment.Height = 100;
                    txtQuestionComment.Attributes.Add("onkeyDown", "checkTextAreaMaxLength(this,event,'100');");
                    txtQuestionComment.TextMode = TextBoxMode.MultiLine;
                    txtQuestionComment.EnableViewState = true;
                    txtQuestionComment.Attributes.Add("runat", "server");
                    txtQuestionComment.TextMode = TextBoxMode.MultiLine;
                    tblCellQues.Controls.Add(txtQuestionComment);

                    // The comment validator is created visible; rating1_Changed hides it when the
                    // rating is above the threshold and shows it at or below.
                    RequiredFieldValidator rfvComment = new RequiredFieldValidator();
                    rfvComment.ID = "RFVComment_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                    rfvComment.ControlToValidate = "txtComment_" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString();
                    rfvComment.ErrorMessage = "Please add Comment.";
                    tblCellQues.Controls.Add(rfvComment);

                    if (isEdit == true)
                    {
                        if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                        {
                            // Comments are stored as separate answer rows under QuestionID plus
                            // "_1", so question 12 keeps its comment in row 12_1.
                            DataRow[] foundComments = dsEvaluationAnswers.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "_1'", "ID ASC");
                            if (foundComments.Length > 0)
                            {
                                txtQuestionComment.Text = (string)foundComments[0][3];
                            }
                        }
                    }
                }

                tblRowQues.Cells.Add(tblCellQues1);
                tblQues.Rows.Add(tblRowQues);
                #endregion

                #region "ending cell row"

                // Closing row for the question, holding the input cell or, when comments were
                // added, the comment box.
                tblRowQues = new HtmlTableRow();
                tblRowQues.EnableViewState = true;
                tblRowQues.Attributes.Add("runat", "server");

                tblRowQues.Cells.Add(tblCellQues);
                tblQues.Rows.Add(tblRowQues);

                #endregion

                #region "getting next row's parentid"
                // After the last row the next ParentId is empty, which never equals the current
                // value, so the final group's step is always appended.
                if (count == (dsEvaluation.Tables[0].Rows.Count) - 1)
                {
                    strNextParentID = "";
                }
                else
                {
                    strNextParentID = Convert.ToString(dsEvaluation.Tables[0].Rows[count + 1]["ParentId"]);
                }
                #endregion

                #region "if parentid changes next row"
                // The step is appended to Wizard1 only when its group ends, after any steps
                // Wizard1 already holds; the step methods map a wizard index to a group by rank,
                // so the number of steps before these matters.
                if (strCurrentParentID != strNextParentID)
                {
                    wzdStep.Controls.Add(tblQues);
                    Wizard1.WizardSteps.Add(wzdStep);
                }
                #endregion
            }

                #endregion
            #endregion
        }
        catch (Exception ex)
        {
            // A failure is logged and the remaining questions are not built; the steps already
            // appended stay in the wizard.
            exp.WriteToLog("EvaluationDetails.aspx.cs:CreateDynamicWizardControl()", ex.ToString());
        }
    }
    #endregion

    #region "dropdownlist_SelectedIndexChanged"
    /// <summary>
    /// if question is present in cascading then, it should will be changed by evaluation tool executive dropdownlist.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void dropdownlist_SelectedIndexChanged(object sender, EventArgs e)
    {
        DataSet dsResult = new DataSet();

        // Handles the executive dropdown: the selected value is the UserMaster id and the text may
        // end with the latest evaluation date.
        DropDownList ddlname = ((DropDownList)sender);

        string strUserID = ddlname.SelectedValue.ToString();
        string strExecutiveName = ddlname.SelectedItem.Text;
        divExecutive.Visible = true;
        // The name is cut at '(': "Name (dd-Mon-yyyy)" becomes "Name " with its trailing space,
        // and text without '(' is used as is. The > 0 test also keeps text that starts with '('.
        if (strExecutiveName.IndexOf('(') > 0)
        {
            lblExecutive.Text = strExecutiveName.Substring(0, strExecutiveName.IndexOf('('));
            Session["ExecutiveName"] = strExecutiveName.Substring(0, strExecutiveName.IndexOf('('));
        }
        else
        {
            lblExecutive.Text = strExecutiveName;
            Session["ExecutiveName"] = strExecutiveName;
        }


        // Looks for an unfinished evaluation of this executive by this evaluator; if found its
        // answers are loaded, otherwise the Session ID is cleared so Save inserts a new master row
        // when step 1 is left.
        strQuery = "select Id, EvaluationComplete from EvaluationQuestionAnswersMaster where EvaluatorId='" + Session["UserId"] + "' and UserId = '" + EscapeSql(strUserID) + "' and EvaluationComplete = 0";
        dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
        if (dsResult != null && dsResult.Tables[0].Rows.Count > 0)
        {
            // Local ID; the Session copy is what Save and the navigation handlers use later.
            int intEvaluationQuestionAnswersMasterID = Convert.ToInt32(dsResult.Tables[0].Rows[0]["ID"].ToString());
            Session["EvaluationQuestionAnswersMasterID"] = intEvaluationQuestionAnswersMasterID;
            FillData(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID);
        }
        else
        {
            Session["EvaluationQuestionAnswersMasterID"] = null;
        }



    }
    #endregion

    #region "dropdownlistArea_SelectedIndexChanged"
    /// <summary>
    /// Reloads the executive dropdownlist with the executives of the selected area.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void dropdownlistArea_SelectedIndexChanged(object sender, EventArgs e)
    {
        DataSet dsResult = new DataSet();

        DropDownList ddlname = ((DropDownList)sender);

        string strAreaID = ddlname.SelectedValue.ToString();


        // Index 0 is the "Select Value" entry and restores the unfiltered executive list; any
        // other area keeps users whose AreaParentId contains the area id as a substring.
        if (ddlname.SelectedIndex == 0)
        {
            strQuery = "select distinct UserMaster.ID as ID,UserMaster.NAME + ' ' + isnull( ModifiedDate,'') as NAME from (select UserMaster.ID as ID,UserMaster.NAME from UserMaster where UserMaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + Session["UserId"] + "'))) as USERMASTER Left join (select UserId,'(' + REPLACE(CONVERT(CHAR(11), Max(CreatedDate), 106),' ','-')+')' as ModifiedDate from EvaluationQuestionAnswersMaster group by UserId) as eqam on UserMaster.Id = eqam.UserId  Order by NAME";
        }
        else
        {
            strQuery = "select distinct UserMaster.ID as ID,UserMaster.NAME + ' ' + isnull( ModifiedDate,'') as NAME from (select UserMaster.ID as ID,UserMaster.NAME from UserMaster,AreaParentList where UserMaster.Type='2' and UserMaster.AreaId =AreaParentList.areaid and usermaster.id in (select usercode from fnGetUserChildren('" + Session["UserId"] + "')) and AreaParentId like '%" + EscapeSql(strAreaID) + "%') as USERMASTER Left join (select UserId,'(' + REPLACE(CONVERT(CHAR(11), Max(CreatedDate), 106),' ','-')+')' as ModifiedDate from EvaluationQuestionAnswersMaster group by UserId) as eqam on UserMaster.Id = eqam.UserId  Order by NAME";
        }

        dsResult = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);


        // Reread because page fields do not carry over between requests.
        strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";
        strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        // The executive dropdown is found by the txt_ ID given to it during the build.
        DropDownList ddlUser = (DropDownList)(Wizard1.FindControl("txt_" + strEvaluationToolExecutiveQuestionID));




                if (ddlUser != null)
                {
                    ddlUser.Items.Clear();
                    // The list is cleared and rebound; when the query returns no rows only "Select
                    // Value" remains.
                    ddlUser.SelectedValue = null;
                    ddlUser.DataSource = dsResult;
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        ddlUser.DataTextField = "NAME";
                        ddlUser.DataValueField = "ID";
                        ddlUser.DataBind();
                    }

                    ddlUser.Items.Insert(0, "Select Value");
                }


    }
    #endregion

    #region "rating1_Changed"

    /// <summary>
    /// Records the new rating of one question in the session rating table, recalculates the average
    /// and toggles that question's comment validator. FillData and btnReset_Click call it directly
    /// with a null event argument, which is never read.
    /// </summary>
    protected void rating1_Changed(object sender, RatingEventArgs e)
    {
        // Default threshold used when the setting was never cached in Session.
        int thresholdValue = 2; 

        try
        {
            // A marker in view state that a rating has been changed on this page.
            ViewState["ratingChecked"] = 1;
            if (Session["MinRatingValue"] != null)
            {

                // Session holds the settings string; a non-numeric value makes this conversion
                // throw, and the catch below rethrows it.
                thresholdValue = Convert.ToInt32((string)Session["MinRatingValue"]);
            }

            Rating rating1 = (Rating)sender;

            // The QuestionID is the text after the first '_' of the control ID: rating1_45 gives
            // 45.
            string strQuestionID = rating1.ID.Substring(rating1.ID.IndexOf("_") + 1);
            ViewState["SelectedRating"] = rating1.CurrentRating;

            dtRating = (DataTable)Session["dtRating"];
            // Remove then add keeps one row per question: changing question 45 from 4 to 2 leaves
            // a single row 45 / "2", the integer being stored as text in the untyped column.
            DataRow[] foundRows = dtRating.Select("QuestionID='" + strQuestionID + "'");
            if (foundRows.Length > 0)
            {
                dtRating.Rows.Remove(foundRows[0]);
            }
            dtRating.Rows.Add(strQuestionID, rating1.CurrentRating);

            Session["dtRating"] = dtRating;

            CalculateAverage();

            // With a threshold of 2, ratings 1 and 2 show the comment validator and ratings 3 to 5
            // hide it, so only low scores demand a comment.
            if (rating1.CurrentRating <= thresholdValue)
            {
                RequiredFieldValidator rfvComment =  (RequiredFieldValidator)this.Wizard1.FindControl("RFVComment_" + strQuestionID);
                if (rfvComment != null)
                {
                    rfvComment.Visible = true;
                    // Resetting IsValid clears any error state left from an earlier validation.
                    rfvComment.IsValid = true;
                }
            }
            else
            {
                RequiredFieldValidator rfvComment = (RequiredFieldValidator)this.Wizard1.FindControl("RFVComment_" + strQuestionID);
                if (rfvComment != null)
                {
                    rfvComment.Visible = false;
                    rfvComment.IsValid = false;
                }
            }
        }
        catch (Exception)
        {
            // Unlike most handlers here, errors are rethrown rather than logged.
            throw;
        }
    }
    #endregion

    #region "Wizard1_NextButtonClick"
    /// <summary>
    /// Saves the step being left, moves one step forward and decides whether the not-applicable
    /// checkbox applies to the new step.
    /// </summary>
    protected void Wizard1_NextButtonClick(Object sender, WizardNavigationEventArgs e)
    {
        #region "Declared Variable"

        DataTable dtStepData = new DataTable();
        #endregion

        try
        {
            lblFinalMessage.Text = "";
            // The average row is shown again once the evaluation moves past the start.
            lblAvg.Visible = true;
            trAvg.Visible = true;
            // The question set is reparsed from the query string, with 1 as the default, exactly
            // as in OnInit.
            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
            if (string.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            int intWzdActiveIndex = Wizard1.ActiveStepIndex;

            // Reads the values of the step being left; with the checkbox ticked, every value on it
            // becomes "NA".
            dtStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, intWzdActiveIndex, chkNApplicable.Checked);

            // On step 1, Save also creates or touches the master row; its result is not inspected
            // here, and failures are logged inside Save.
            Save(dtStepData);

            // Save may just have created the master row, so the ID is read from Session after it.
            if (Session["EvaluationQuestionAnswersMasterID"] != null)
            {
                intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
            }
            // The lookup uses the index the wizard is about to show, computed before
            // ActiveStepIndex changes.
            bool bIsNotApplicableStep = IsNotApplicableStep(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID, (intWzdActiveIndex + 1));

            ((Wizard)sender).ActiveStepIndex = ((Wizard)sender).ActiveStepIndex + 1;

            #region "To Bring Checkbox as per Database"
            // Same range as in Page_Load: the checkbox is offered only between step 1 and the last
            // step.
            if (Wizard1.ActiveStepIndex > 1 && Wizard1.ActiveStepIndex < (Wizard1.WizardSteps.Count - 1))
            {
                chkNApplicable.Visible = true;
                // Stored so a later CheckedChanged postback knows which step to lock or unlock.
                Session["StepIndex"] = intWzdActiveIndex + 1;
                if (bIsNotApplicableStep)
                {
                    chkNApplicable.Checked = true;
                    // Runs the checkbox handler directly so a step saved as not applicable opens
                    // with its controls locked.
                    chkNApplicable_CheckedChanged(null, null);
                }
                else
                {
                    chkNApplicable.Checked = false;
                }
            }
            else
            {
                chkNApplicable.Checked = false;
                chkNApplicable.Visible = false;
            }
            #endregion

        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:Wizard1_NextButtonClick()", ex.ToString());
        }
    }
    #endregion

    #region "Wizard1_FinishButtonClick"
    /// <summary>
    /// Saves the last step and, only when that succeeds, marks the evaluation complete and returns
    /// to the start with a summary message.
    /// </summary>
    protected void Wizard1_FinishButtonClick(Object sender, WizardNavigationEventArgs e)
    {
        #region "Declared Variable"

        DataTable dtStepData = new DataTable();
        #endregion

        try
        {
            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
            if (string.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            int intWzdActiveIndex = Wizard1.ActiveStepIndex;

            dtStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, intWzdActiveIndex, chkNApplicable.Checked);

            // Completion is recorded only when saving the current step succeeded.
            bool bSave = Save(dtStepData);

            if (bSave)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }

                // Marks the evaluation finished, so Page_Load no longer offers to resume it.
                strQuery = "update EvaluationQuestionAnswersMaster set EvaluationComplete = '1' where Id='" + intEvaluationQuestionAnswersMasterID + "'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // The average is taken from the text after the colon in lblAvg: "Average : 3.50"
                // contributes " 3.50".
                lblFinalMessage.Text = "Evaluation of " + (string)Session["ExecutiveName"] + " </br> has been completed Succesfully </br> Average score is" + lblAvg.Text.Substring(lblAvg.Text.IndexOf(':') + 1) + " ";
                // Returns to the start step and shows the new and edit options; the "1" flag makes
                // the next build create empty controls.
                Wizard1.ActiveStepIndex = 0;
                lblAvg.Visible = false;
                lblExecutive.Text = "";
                chkNApplicable.Visible = false;
                trNewEvaluation.Visible = true;
                trEditEvaluation.Visible = true;
                trEdit.Visible = false;
                trEditDate.Visible = false;
                trEditButton.Visible = false;
                IsEvaluationComplete = true;
                Session["IsEvaluationComplete"] = "1";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:Wizard1_FinishButtonClick()", ex.ToString());
        }
    }
    #endregion

    #region "Wizard1_PreviousButtonClick "
    /// <summary>
    /// Moves one step back. A step marked not applicable is saved first, and the checkbox state of
    /// the step being entered is then reloaded from the database.
    /// </summary>
    protected void Wizard1_PreviousButtonClick(Object sender, WizardNavigationEventArgs e)
    {

        #region "Declared Variable"

        DataTable dtStepData = new DataTable();
        #endregion
        try
        {
            #region "Hide average label when wizard index became one for the condition when executive is nonselected on wizard step 1"
            // Leaving step 1 goes back to the start step, so the average and executive labels are
            // cleared.
            if (Wizard1.ActiveStepIndex == 1)
            {
                lblAvg.Visible = false;
                trAvg.Visible = false;
                lblExecutive.Text = "";
            }
            else
            {
                lblAvg.Visible = true;
                trAvg.Visible = true;
            }
            #endregion
            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
            if (string.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }


            int intWzdActiveIndex = Wizard1.ActiveStepIndex;

            // Going back saves only a not-applicable step, storing "NA" for its questions;
            // ordinary answers on the step are not saved by this handler.
            if (chkNApplicable.Visible && chkNApplicable.Checked)
            {
                dtStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, intWzdActiveIndex, chkNApplicable.Checked);

                Save(dtStepData);
            }
            intWzdActiveIndex = Wizard1.ActiveStepIndex;
            #region "To Bring Checkbox as per Database"
            // The step being entered is intWzdActiveIndex - 1, and the checkbox is offered when
            // that is above 1: going back from step 4 checks step 3 for saved "NA" answers.
            if (intWzdActiveIndex - 1 > 1)
            {
                chkNApplicable.Visible = true;
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }
                bool bIsNotApplicableStep = IsNotApplicableStep(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID, (intWzdActiveIndex - 1));
                // Records the step being entered for chkNApplicable_CheckedChanged.
                Session["StepIndex"] = intWzdActiveIndex - 1;
                if (bIsNotApplicableStep)
                {
                    chkNApplicable.Checked = true;
                    chkNApplicable_CheckedChanged(null, null);
                }
                else
                {
                    chkNApplicable.Checked = false;
                }
            }
            else
            {
                chkNApplicable.Checked = false;
                chkNApplicable.Visible = false;
            }
            #endregion
        }
        catch (Exception)
        {
            // Errors are rethrown, so the index change below does not run when something fails.
            throw;
        }

        ((Wizard)sender).ActiveStepIndex = ((Wizard)sender).ActiveStepIndex - 1;
    }
    #endregion


    #region "RetriveDataOfWizardControlStep"
    /// <summary>
    /// Collects the values of one wizard step into a QuestionID/ControlName/ColumnValue table for
    /// Save. The step index is mapped to a ParentId by ranking the set's distinct ParentId values:
    /// with ParentIds 0, 3 and 7, step 1 maps to 0, step 2 to 3 and step 3 to 7. When
    /// isNotApplicable is true every value, comments included, is stored as "NA".
    /// </summary>
    public DataTable RetriveDataOfWizardControlStep(int EvaluationMasterID, int WizardActiveIndex, bool isNotApplicable)
    {
        #region "Declared Variable"
        string strControlType = string.Empty;
        string strQuestionID = string.Empty;
        string strValue = string.Empty;
        string strParentID = string.Empty;

        DataTable dtStepData = new DataTable();
        dtStepData.Columns.Add("QuestionID");
        dtStepData.Columns.Add("ControlName");
        dtStepData.Columns.Add("ColumnValue");
        #endregion

        try
        {
            #region "get distinct parentid"
            // ROW_NUMBER starts at 1, so RowIndex 1 is the lowest ParentId and wizard index 0 has
            // no matching group.
            strQuery = "SELECT ROW_NUMBER() OVER (ORDER BY A.ParentId ) AS [RowIndex],A.ParentId from (select distinct Isnull(ParentId,0) as ParentId  from EvaluationQuestionMapping  where EvaluationMasterID = " + EvaluationMasterID + ") as A";
            DataSet dsParentID = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);
            #endregion

            #region "get parentid"

            string strWizardActiveIndex = Convert.ToString(WizardActiveIndex);

            DataRow[] foundResult = dsParentID.Tables[0].Select("RowIndex='" + strWizardActiveIndex + "'");
            if (foundResult.Length > 0)
            {
                // Without a match strParentID stays empty.
                strParentID = foundResult[0]["ParentId"].ToString();
            }

            #endregion


            #region "Get control value"
            // Loads only the questions of the chosen group; the Select below repeats the same
            // ParentId condition on the result.
            strQuery = "select QuestionHeading,Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " and Isnull(ParentId,0) ='" + strParentID + "'";
            DataSet dsEvaluation = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            DataRow[] foundRows;

            foundRows = dsEvaluation.Tables[0].Select("ParentId ='" + strParentID + "'");

            #region "Get control type"

            if (foundRows.Length > 0)
            {
                foreach (DataRow dr in foundRows)
                {
                    strControlType = Convert.ToString(dr["ControlType"]);
                    strQuestionID = Convert.ToString(dr["QuestionId"]);
                    // Each control is found with the ID prefix the build gave it; a question whose
                    // control is not found contributes no row.
                    switch (strControlType)
                    {
                        #region "DropDownList"
                        case "DropDownList":
                            DropDownList ddl = (DropDownList)(Wizard1.FindControl("txt_" + strQuestionID));
                            if (ddl != null)
                            {
                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    strValue = ddl.SelectedValue;
                                }
                                dtStepData.Rows.Add(strQuestionID, "txt_" + strQuestionID, strValue);
                            }
                            break;
                        #endregion
                        #region "Textbox"
                        case "Textbox":
                            TextBox txtQues = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                            if (txtQues != null)
                            {
                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    strValue = txtQues.Text;
                                }
                                dtStepData.Rows.Add(strQuestionID, "txt_" + strQuestionID, strValue);
                            }
                            break;
                        #endregion
                        #region "MultiLine"
                        case "MultiLine":
                            TextBox txtMultiLineQues = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                            if (txtMultiLineQues != null)
                            {
                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    strValue = txtMultiLineQues.Text;
                                }
                                dtStepData.Rows.Add(strQuestionID, "txt_" + strQuestionID, strValue);
                            }
                            break;
                        #endregion
                        #region "StarRating"
                        case "StarRating":
                            Rating starRating = (Rating)(Wizard1.FindControl("rating1_" + strQuestionID));
                            if (starRating != null)
                            {

                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    // An untouched rating is stored as "0".
                                    strValue = starRating.CurrentRating.ToString();
                                }
                                dtStepData.Rows.Add(strQuestionID, "rating1_" + strQuestionID, strValue);

                            }
                            break;
                        #endregion
                        #region "Calender"
                        case "Calender":
                            TextBox txtCalender = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                            if (txtCalender != null)
                            {
                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    strValue = txtCalender.Text;
                                }
                                dtStepData.Rows.Add(strQuestionID, "txt_" + strQuestionID, strValue);
                            }
                            break;
                        #endregion

                        default:
                            break;
                    }
                    #region "Get Comments"

                    if (dr["IsComments"].ToString().ToUpper() == "TRUE")
                    {
                        TextBox txtComment = (TextBox)(this.Wizard1.FindControl("txtComment_" + strQuestionID));

                        if (txtComment != null)
                        {
                            if (isNotApplicable)
                            {
                                strValue = "NA";
                            }
                            else
                            {
                                strValue = txtComment.Text;
                            }
                            // Comment rows use QuestionID plus "_1" as their key; the rating,
                            // resume and not-applicable queries leave them out through
                            // CHARINDEX('_', ...) = 0.
                            dtStepData.Rows.Add(strQuestionID + "_1", "txtComment_" + strQuestionID, strValue);
                        }
                    }
                    #endregion
                }
            }
            #endregion

            #endregion
        }
        catch (Exception ex)
        {
            // On failure the rows gathered so far are still returned.
            exp.WriteToLog("EvaluationDetails.aspx.cs:SaveDataOfWizardControl()", ex.ToString());
        }

        return dtStepData;
    }
    #endregion

    #region "Save"
    /// <summary>
    /// This is a generic method to save the evaluation
    /// </summary>
    /// <param name="dtStepData"></param>
    /// <returns></returns>
    private bool Save(DataTable dtStepData)
    {
        // Returns false after logging both the failing statement and the exception; the first
        // exception stops the remaining rows.
        bool bresult = true;

        // The evaluator is the user id set by IsAuthorizedUser.
        string strLogin = (string)Session["UserId"];
        string strExecutiveUserID = string.Empty;
        string strMaxEvaluationID = "0";

        try
        {

            // Reread because the field does not survive between requests.
            strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";

            strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            #region "if evaluation is start first time then enter in EvaluationQuestionAnswersMaster"
            // Only the first question step creates or touches the master row; later steps rely on
            // Session already holding its ID.
            if (Wizard1.ActiveStepIndex == 1)
            {
                // The executive comes from the step's own data: the ColumnValue of the executive
                // question row, which is the selected UserMaster id.
                DataRow[] foundRows = dtStepData.Select("QuestionID ='" + strEvaluationToolExecutiveQuestionID + "'");

                if (foundRows.Length > 0)
                {
                    strExecutiveUserID = (string)foundRows[0][2];
                }

                #region "edit"
                // An ID in Session means an existing evaluation is being resumed or edited, so
                // only ModifiedDate is refreshed.
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);

                    if (Session["EvaluationQuestionAnswersMasterID"] != null)
                    {
                        intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                    }

                    strQuery = "Update EvaluationQuestionAnswersMaster set ModifiedDate=getdate()  where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                    bool bQuery = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (!bQuery)
                    {
                        throw new Exception("Error while executing Query.");
                    }
                }
                #endregion
                #region "creat new"
                else
                {

                    // The new ID is max(ID) + 1, computed inside the INSERT while the statement
                    // holds an exclusive table lock, so concurrent inserts do not read the same
                    // maximum; an empty table starts at 1.
                    strQuery = "Insert into EvaluationQuestionAnswersMaster(ID,EvaluatorID, UserId,CreatedDate,ModifiedDate,EvaluationComplete) select isnull(max(ID),0) + 1,'" + EscapeSql(strLogin) + "','" + EscapeSql(strExecutiveUserID) + "',getdate(),getdate(),0 from EvaluationQuestionAnswersMaster with (tablockx)";
                    bool bQuery = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (!bQuery)
                    {
                        throw new Exception("Error while executing Query.");
                    }

                    // The ID is read back as this evaluator's highest ID; an empty result falls
                    // back to 1.
                    strQuery = "select isnull(max(ID),0) from EvaluationQuestionAnswersMaster where EvaluatorID='" + EscapeSql(strLogin) + "'";
                    strMaxEvaluationID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strMaxEvaluationID.Length > 0)
                    {
                        intEvaluationQuestionAnswersMasterID = Convert.ToInt32(strMaxEvaluationID);
                    }
                    else
                    {
                        intEvaluationQuestionAnswersMasterID = 1;
                    }
                    // Later steps and Finish find the master row through this Session value.
                    Session["EvaluationQuestionAnswersMasterID"] = intEvaluationQuestionAnswersMasterID;
                }
                #endregion
            }

            #endregion

            #region "insert/update EvaluationQuestionAnswersDetails"
            for (int count = 0; count < dtStepData.Rows.Count; count++)
            {
                // The executive question is stored only on the master row, never as a detail
                // answer.
                if (dtStepData.Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                {

                    if (Session["EvaluationQuestionAnswersMasterID"] != null)
                    {
                        intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                    }
                    // Count first, then INSERT or UPDATE: the first save of question 12 inserts a
                    // row, and a later save of 12 overwrites its Answers.
                    strQuery = "select count(*) from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + EscapeSql(dtStepData.Rows[count]["QuestionID"]) + "'";

                    string strCount = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    #region "if new then insert else update value"

                    // A count of "0" from ReturnScaler means the question has no row yet.
                    if (strCount == "0")
                    {
                        strQuery = "Insert into EvaluationQuestionAnswersDetails(EvaluationQuestionAnswersMasterID,QuestionID,Answers) values(" + intEvaluationQuestionAnswersMasterID + ",'" + EscapeSql(dtStepData.Rows[count]["QuestionID"]) + "','" + EscapeSql(dtStepData.Rows[count]["ColumnValue"]) + "')";
                    }
                    else
                    {
                        strQuery = "Update EvaluationQuestionAnswersDetails set Answers= '" + EscapeSql(dtStepData.Rows[count]["ColumnValue"]) + "' where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + EscapeSql(dtStepData.Rows[count]["QuestionID"]) + "'";
                    }
                    #endregion

                    bool bQuery = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (!bQuery)
                    {
                        throw new Exception("Error while executing Query.");
                    }
                }
            }

            #endregion
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:Wizard1_NextButtonClick() -> Save()", strQuery);
            exp.WriteToLog("EvaluationDetails.aspx.cs:Wizard1_NextButtonClick() -> Save()", ex.ToString());
            bresult = false;
        }
        return bresult;
    }
    #endregion

    #region "EscapeSql"
    /// <summary>
    /// This method is used to escape a value placed inside a quoted SQL literal.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string EscapeSql(object value)
    {
        // Doubles single quotes so the value stays inside its quoted literal: it's becomes it''s.
        // A null argument becomes an empty string through Convert.ToString.
        return Convert.ToString(value).Replace("'", "''");
    }
    #endregion

    #region "IsAuthorizedUser"
    /// <summary>
    /// This method is used in order to autheticate the user.
    /// </summary>
    /// <returns></returns>
    private bool IsAuthorizedUser()
    {
        // Looks up usermaster by login and by the hashed query-string password. Any matching row
        // authorises the request, and its id becomes Session["UserId"], which every evaluator
        // query uses; when several rows match, the last one's values are kept.
        bool bAuthorised = false;
        try
        {
            // Reading the userid value here assumes the key is present, which OnInit checks before
            // calling.
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code with userid:" + Request.QueryString["userid"].ToString());
            string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string strValidateUserQuery = string.Empty;
            DataSet dsUser = new DataSet();
            if ((Request.QueryString.AllKeys.Contains("userid")) && (Request.QueryString.AllKeys.Contains("password")))
            {
                // Both values are quote-escaped, and the password is compared after
                // PasswordPolicyHelper.MD5Hash, so the column holds that hash rather than the
                // plain text.
                strValidateUserQuery = string.Format("select id, Name, type, Areaid from usermaster where Login='{0}' and password='{1}'", EscapeSql(Request.QueryString["userid"].ToString()), EscapeSql(PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString())));
                dsUser = genObj.ExecuteSQL(strConnectionString, strValidateUserQuery);
                if (dsUser != null)
                {
                    for (int i = 0; i < dsUser.Tables[0].Rows.Count; i++)
                    {
                        strLoginId = dsUser.Tables[0].Rows[i]["id"].ToString();
                        username = dsUser.Tables[0].Rows[i]["Name"].ToString();
                        usertype = dsUser.Tables[0].Rows[i]["type"].ToString();
                        userarea = dsUser.Tables[0].Rows[i]["Areaid"].ToString();

                        Session["UserId"] = strLoginId;
                        Session["UserAreaId"] = userarea;
                        bAuthorised = true;
                    }
                }
            }
            else
            {
                bAuthorised = false;
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and false is returned, so OnInit treats the request as
            // unauthorised.
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }
        return bAuthorised;
    }
    #endregion

    #region "FillData"
    /// <summary>
    /// This method is used in order to fill the evaluation data in wizard steps.
    /// </summary>
    /// <param name="EvaluationMasterID"></param>
    /// <param name="EvaluationAnswerMasterID"></param>
    /// <returns></returns>
    private bool FillData(int EvaluationMasterID, int EvaluationAnswerMasterID)
    {
        // Writes one stored evaluation into the controls already built: each question's control is
        // found by ID and set from the matching details row, and the executive dropdown gets the
        // master row's UserId. It returns true even when an error was caught and logged.
        bool bresult = true;
        #region "Declared variable"
        string strControlType = string.Empty;
        string strQuestionID = string.Empty;

        DataSet dsUser = new DataSet();
        DataSet dsQues = new DataSet();
        #endregion
        try
        {
            #region "get EvaluationToolExecutiveQuestionID"

            strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";

            strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            #endregion

            #region "get Quaestion details"
            // Same question query and order as the build, so each row maps to a control created
            // from it.
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " order by sequence";
            DataSet dsEvaluation = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);


            strQuery = "select * from EvaluationQuestionAnswersMaster where ID='" + EvaluationAnswerMasterID + "'";
            dsUser = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            strQuery = "select * from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' order by QuestionId";
            dsQues = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            #endregion
            #region "setting values to the controls"
            for (int count = 0; count < dsEvaluation.Tables[0].Rows.Count; count++)
            {
                strControlType = Convert.ToString(dsEvaluation.Tables[0].Rows[count]["ControlType"]);
                strQuestionID = Convert.ToString(dsEvaluation.Tables[0].Rows[count]["QuestionId"]);
                switch (strControlType)
                {
                    #region "DropDownList"
                    case "DropDownList":
                        DropDownList ddlEvaluation = (DropDownList)(Wizard1.FindControl("txt_" + strQuestionID));
                        if (ddlEvaluation != null)
                        {
                            // The selection is cleared first so a question with no stored answer,
                            // or with "NA", ends up on "Select Value".
                            ddlEvaluation.SelectedValue = null;
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] foundAnswers = dsQues.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'");
                                if (foundAnswers.Length > 0)
                                {
                                    if (Convert.ToString(foundAnswers[0][3]) != "NA")
                                        ddlEvaluation.SelectedValue = Convert.ToString(foundAnswers[0][3]);
                                }
                            }
                            else
                            {
                                // The master row's UserId is padded to the 15-character UserMaster
                                // id before selecting it.
                                ddlEvaluation.SelectedValue = Convert.ToString(dsUser.Tables[0].Rows[0]["UserId"]).PadLeft(15, '0');
                            }
                        }
                        break;
                    #endregion
                    #region "Textbox"
                    case "Textbox":
                        TextBox txtQues = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                        if (txtQues != null)
                        {
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] foundAnswers = dsQues.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'");
                                if (foundAnswers.Length > 0)
                                {
                                    txtQues.Text =(string) foundAnswers[0][3];
                                }
                            }
                            else
                            {
                                txtQues.Text = Convert.ToString(dsUser.Tables[0].Rows[0]["UserId"]);
                            }
                        }
                        break;
                    #endregion
                    #region "MultiLine"
                    case "MultiLine":
                        TextBox txtMultiLineQues = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                        if (txtMultiLineQues != null)
                        {
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] foundAnswers = dsQues.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'");
                                if (foundAnswers.Length > 0)
                                {
                                    txtMultiLineQues.Text = (string)foundAnswers[0][3];
                                }
                            }
                            else
                            {
                                txtMultiLineQues.Text = Convert.ToString(dsUser.Tables[0].Rows[0]["UserId"]);
                            }
                        }
                        break;
                    #endregion
                    #region "StarRating"
                    case "StarRating":
                        Rating starRating = (Rating)(Wizard1.FindControl("rating1_" + strQuestionID));
                        if (starRating != null)
                        {
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] foundRating = dsQues.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'", "ID ASC");
                                if (foundRating.Length > 0)
                                {

                                    if ((string)foundRating[0][3] != "")
                                    {
                                        if ((string)foundRating[0][3] != "NA")
                                        {
                                            starRating.CurrentRating = Convert.ToInt32(foundRating[0][3]);
                                            // Calling rating1_Changed refreshes the session rating
                                            // row, the average and the comment validator for the
                                            // restored value.
                                            rating1_Changed(starRating, null);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                        #endregion
                    #region "Calender"
                    case "Calender":
                        TextBox txtCalender = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                        if (txtCalender != null)
                        {
                            if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] foundDate = dsQues.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "'", "ID ASC");
                                if (foundDate.Length > 0)
                                {
                                    Session["CalenderDate"] = Convert.ToString(foundDate[0][3]);
                                    txtCalender.Text = Convert.ToString(foundDate[0][3]);
                                }
                            }
                        }
                        break;
                        #endregion
                }

                #region "fill comments value"

                if (dsEvaluation.Tables[0].Rows[count]["IsComments"].ToString().ToUpper() == "TRUE")
                {

                    // Comments are looked up under QuestionID plus "_1".
                    TextBox txtComment = (TextBox)(Wizard1.FindControl("txtComment_" + strQuestionID));

                    if (txtComment != null)
                    {
                        if (dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                        {
                            DataRow[] foundComments = dsQues.Tables[0].Select("QuestionID ='" + dsEvaluation.Tables[0].Rows[count]["QuestionID"].ToString() + "_1'", "ID ASC");
                            if (foundComments.Length > 0)
                            {
                                txtComment.Text = (string)foundComments[0][3];
                            }
                        }
                    }

                }
                #endregion
            }
            #endregion
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:FillData()", ex.ToString());
        }

        return bresult;

    }
    #endregion

    #region "btnAddNew_Click"
    /// <summary>
    /// Starts a fresh evaluation: clears the session ratings, sets the state to complete so the
    /// next build is empty, drops the master ID so Save on step 1 inserts a new master row, clears
    /// the controls and jumps to step 1.
    /// </summary>
    protected void btnAddNew_Click(object sender, EventArgs e)
    {
        lblFinalMessage.Text = "";
        lblExecutive.Text = "";
        // Depends on Page_Load having stored a table in Session["dtRating"] on the first load.
        dtRating = (DataTable)Session["dtRating"];
        dtRating.Rows.Clear();
        Session["dtRating"] = dtRating;

        strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
        if (string.IsNullOrEmpty(strEvaluationMasterID))
        {
            intEvaluationMasterID = 1;
        }
        else
        {
            intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
        }
        IsEvaluationComplete = true;
        Session["IsEvaluationComplete"] = "1";
        // Today's date is stored as a DateTime here, while FillData and the build store a string
        // under the same key.
        Session["CalenderDate"] = DateTime.Today;
        Session["EvaluationQuestionAnswersMasterID"] = null;
        ResetData(intEvaluationMasterID);
        Wizard1.ActiveStepIndex = 1;
    }
    #endregion

    #region "CalculateAverage"
    /// <summary>
    /// This method is used to calculate the average.
    /// </summary>
    /// <returns></returns>
    private double CalculateAverage()
    {
        // Averages every row of Session["dtRating"], zeros included, and writes the result to
        // lblAvg with two decimals: "4", "5" and "3" give 12 / 3 = 4.00. With no rows, 0.0 / 0 is
        // NaN, which fails the > 0 test, so the label reads 0.00.
        double dblAvg = 0;
        double dblCount = 0;
        try
        {
            dtRating = (DataTable)Session["dtRating"];
            for (int count = 0; count < dtRating.Rows.Count; count++)
            {
                // The cast needs string cells, which the untyped columns and the answers query
                // supply; a non-numeric value throws and is logged, leaving the label as it was.
                dblCount = dblCount + Convert.ToDouble((string)dtRating.Rows[count]["Rating"]);
            }
            dblAvg = Convert.ToDouble(dblCount) / Convert.ToInt32(dtRating.Rows.Count);
            
            if (dblAvg > 0)
            {
                lblAvg.Text = "Average : " + String.Format("{0:0.00}", dblAvg);
                lblAvg.Visible = true;
                trAvg.Visible = true;
            }
            else
            {
                lblAvg.Text = "Average : 0.00";
                lblAvg.Visible = true;
                trAvg.Visible = true;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:CalculateAverage()", ex.ToString());
        }
        return dblAvg;
    }
    #endregion

    #region "btnEdit_Click"
    /// <summary>
    /// Switches the panel from the new and edit choices to the edit pickers and lists the
    /// executives this evaluator has evaluated since the closure date in Session["minDate"],
    /// finished or not.
    /// </summary>
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        try
        {
            lblFinalMessage.Text = "";
            trNewEvaluation.Visible = false;
            trEditEvaluation.Visible = false;
            trEdit.Visible = true;
            trEditDate.Visible = true;
            trEditButton.Visible = true;

            strQuery = "select distinct EvaluationQuestionAnswersMaster.UserId as ID,UserMaster.Name from EvaluationQuestionAnswersMaster,UserMaster where EvaluatorID='" + (string)Session["UserId"] + "' and EvaluationQuestionAnswersMaster.UserId = UserMaster.ID and EvaluationQuestionAnswersMaster.CreatedDate > '" + Session["minDate"] + "'";
            DataSet dsUserEdit = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EditExecutive", strQuery);
            
            ddlExecutive.DataSource = dsUserEdit;
            ddlExecutive.DataTextField = "NAME";
            ddlExecutive.DataValueField = "ID";
            ddlExecutive.DataBind();
            // "Select Value" at index 0 is the no-choice entry.
            ddlExecutive.Items.Insert(0, "Select Value");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:btnEdit_Click()", ex.ToString());
        }


    }
    #endregion


    #region "ddlExecutive_SelectedIndexChanged"
    /// <summary>
    /// Fills the date picker with the chosen executive's evaluations after the closure date, newest
    /// first; each entry shows CreatedDate and carries the master ID for btnEditEvaluation_Click.
    /// </summary>
    protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            strQuery = "select distinct ID,CreatedDate from EvaluationQuestionAnswersMaster where EvaluatorID='" + (string)Session["UserId"] + "' and UserId='" + EscapeSql(ddlExecutive.SelectedValue) + "' and CreatedDate > '"+Session["minDate"]+"' order by CreatedDate desc";
            DataSet dsUserEditEvaluations = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EditExecutive", strQuery);

            ddlEvaluationDate.DataSource = dsUserEditEvaluations;
            ddlEvaluationDate.DataTextField = "CreatedDate";
            ddlEvaluationDate.DataValueField = "ID";
            ddlEvaluationDate.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:btnEdit_Click()", ex.ToString());
        }


    }
    #endregion

    #region "btnEditEvaluation"
    /// <summary>
    /// Opens the evaluation chosen in the date picker for editing, whether finished or not, by
    /// loading its ratings and answers and returning to step 1.
    /// </summary>
    protected void btnEditEvaluation_Click(object sender, EventArgs e)
    {
        try
        {
            // The ID comes from the date dropdown and is also matched against EvaluatorId, so only
            // the current evaluator's evaluations load.
            strQuery = "select Id,UserId, EvaluationComplete from EvaluationQuestionAnswersMaster where EvaluatorId='" + Session["UserId"] + "' and ID='" + EscapeSql(ddlEvaluationDate.SelectedValue) + "'";
            DataSet dsInCompleteEvaluation = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            if (dsInCompleteEvaluation != null && dsInCompleteEvaluation.Tables[0].Rows.Count > 0)
            {
                int intEvaluationQuestionAnswersMasterID = Convert.ToInt32(dsInCompleteEvaluation.Tables[0].Rows[0]["Id"].ToString());

                // Same rating query as in Page_Load: StarRating answers only, with comment and
                // "NA" rows left out.
                strQuery = "select QuestionId as QuestionID, Answers as Rating from EvaluationQuestionAnswersDetails where QuestionId in( select QuestionId from EvaluationQuestionMapping where controlType='StarRating') and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0 and EvaluationQuestionAnswersMasterID=" + intEvaluationQuestionAnswersMasterID + " and EvaluationQuestionAnswersDetails.Answers <> 'NA'";

                DataSet dsRating = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "RatingData", strQuery);
                if (dsRating != null && dsRating.Tables.Count > 0)
                {
                    dtRating = dsRating.Tables[0];
                    Session["dtRating"] = dtRating;
                    CalculateAverage();
                }

                // Marked incomplete so later requests build the controls in edit mode and Finish
                // marks the evaluation complete again.
                IsEvaluationComplete = false;
                Session["IsEvaluationComplete"] = "0";
                strQuery = "Select Name from UserMaster where Id='" + dsInCompleteEvaluation.Tables[0].Rows[0]["UserId"].ToString().PadLeft(15, '0') + "'";
                string strExecutiveName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                Session["ExecutiveName"] = strExecutiveName;
                divExecutive.Visible = true;
                lblExecutive.Text = strExecutiveName;
                Session["EvaluationQuestionAnswersMasterID"] = intEvaluationQuestionAnswersMasterID;
                FillData(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID);
                // Editing always restarts at step 1; since the index was just set to 1, the range
                // test fails and the checkbox is hidden.
                Wizard1.ActiveStepIndex = 1;
                if (Wizard1.ActiveStepIndex > 1 && Wizard1.ActiveStepIndex < (Wizard1.WizardSteps.Count - 1))
                {
                    chkNApplicable.Visible = true;
                }
                else
                {
                    chkNApplicable.Checked = false;
                    chkNApplicable.Visible = false;
                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:btnEdit_Click()", ex.ToString());
        }
    }
    #endregion

    #region "chkNApplicable_CheckedChanged"

    /// <summary>
    /// Locks or unlocks the questions of the step recorded in Session["StepIndex"], falling back to
    /// the active step when none is recorded. Unticking also deletes the step's saved "NA" rows;
    /// ticking writes nothing until the step is left.
    /// </summary>
    protected void chkNApplicable_CheckedChanged(Object sender, EventArgs e)
    {
        int intWzdActiveIndex = 0;
        if (Session["StepIndex"] != null)
        {
            intWzdActiveIndex = Convert.ToInt32(Session["StepIndex"]);
        }
        else
        {
            intWzdActiveIndex = Wizard1.ActiveStepIndex;
        }
        // Uses the field set in OnInit, which holds the question set for this request.
        EnableDisableWizardControlStep(intEvaluationMasterID, intWzdActiveIndex, chkNApplicable.Checked);
        if (!chkNApplicable.Checked)
        {
            if (Session["EvaluationQuestionAnswersMasterID"] != null)
            {
                intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
            }
            // Only unticking deletes, so the step no longer counts as not applicable once it is
            // left again with real answers.
            DeleteNotApplicableStepData(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID, intWzdActiveIndex);
        }
    }
    #endregion
    #region "EnableDisableWizardControlStep"
    /// <summary>
    /// This method is used to enable and disable controls
    /// </summary>
    /// <param name="EvaluationMasterID"></param>
    /// <param name="WizardActiveIndex"></param>
    /// <param name="isNotApplicable"></param>
    /// <returns></returns>
    public bool EnableDisableWizardControlStep(int EvaluationMasterID, int WizardActiveIndex, Boolean isNotApplicable)
    {
        #region "Decalred variable"
        string strControlType = string.Empty;
        string strQuestionID = string.Empty;
        bool bvalue = true;
        string strParentID = string.Empty;
        Boolean IsRequired = false;
        #endregion
        try
        {
            #region "get distinct parentid"
            // Same ParentId ranking as RetriveDataOfWizardControlStep, so a given step index
            // selects the same question group in both methods.
            strQuery = "SELECT ROW_NUMBER() OVER (ORDER BY A.ParentId ) AS [RowIndex],A.ParentId from (select distinct Isnull(ParentId,0) as ParentId  from EvaluationQuestionMapping where EvaluationMasterID = " + EvaluationMasterID + ") as A";
            DataSet dsParentID = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);
            #endregion

            #region "get parentid"

            string strWizardActiveIndex = Convert.ToString(WizardActiveIndex);

            DataRow[] foundResult = dsParentID.Tables[0].Select("RowIndex='" + strWizardActiveIndex + "'");
            if (foundResult.Length > 0)
            {
                strParentID = foundResult[0]["ParentId"].ToString();
            }

            #endregion
            #region "get Quaestion details"
            strQuery = "select QuestionHeading,Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " and Isnull(ParentId,0) ='" + strParentID + "'";
            DataSet dsQues = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            #endregion
            #region "fill evaluation data in wizard control if any"
            DataRow[] foundRows;
            foundRows = dsQues.Tables[0].Select("ParentId ='" + strParentID + "'");
            if (foundRows.Length > 0)
            {
                foreach (DataRow dr in foundRows)
                {
                    strControlType = Convert.ToString(dr["ControlType"]);
                    strQuestionID = Convert.ToString(dr["QuestionId"]);

                    if (dr["Required"].ToString().ToUpper() == "TRUE")
                    {
                        IsRequired = true;
                    }
                    else
                    {
                        IsRequired = false;
                    }
                    switch (strControlType)
                    {
                        #region "DropDownList"
                        case "DropDownList":
                            DropDownList ddl = (DropDownList)(Wizard1.FindControl("txt_" + strQuestionID));
                            if (ddl != null)
                            {
                                if (isNotApplicable)
                                {
                                    ddl.Enabled = false;
                                }
                                else
                                {
                                    ddl.Enabled = true;
                                }

                            }
                            break;
                        #endregion
                        #region "Textbox"
                        case "Textbox":
                            TextBox txtQues = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                            if (txtQues != null)
                            {
                                if (isNotApplicable)
                                {
                                    txtQues.Enabled = false;
                                }
                                else
                                {
                                    txtQues.Enabled = true;
                                    if(txtQues.Text == "NA")
                                    txtQues.Text = "";
                                }

                            }
                            break;
                        #endregion
                        #region "MultiLine"
                        case "MultiLine":
                            TextBox txtMultiLineQues = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                            if (txtMultiLineQues != null)
                            {
                                if (isNotApplicable)
                                {
                                    txtMultiLineQues.Enabled = false;
                                }
                                else
                                {
                                    txtMultiLineQues.Enabled = true;
                                    if (txtMultiLineQues.Text == "NA")
                                        txtMultiLineQues.Text = "";
                                }

                            }
                            break;
                        #endregion
                        #region "StarRating"
                        case "StarRating":
                            Rating starRating = (Rating)(Wizard1.FindControl("rating1_" + strQuestionID));
                            if (starRating != null)
                            {
                                // A locked rating is cleared and its row removed from the session
                                // ratings, so a not-applicable step stops affecting the average;
                                // unlocking does not bring back the old value.
                                if (isNotApplicable)
                                {
                                    starRating.ReadOnly = true;
                                    if (starRating.CurrentRating > 0)
                                    {
                                        starRating.CurrentRating = 0;
                                        dtRating = (DataTable)Session["dtRating"];
                                        DataRow[] foundRows1 = dtRating.Select("QuestionID='" + strQuestionID + "'");
                                        if (foundRows1.Length > 0)
                                        {
                                            dtRating.Rows.Remove(foundRows1[0]);
                                        }
                                        Session["dtRating"] = dtRating;
                                        CalculateAverage();

                                    }
                                }
                                else
                                {
                                    starRating.ReadOnly = false;
                                }

                            }
                            break;
                        #endregion
                        #region "Calender"
                        case "Calender":
                            TextBox txtCalender = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                            if (txtCalender != null)
                            {
                                if (isNotApplicable)
                                {
                                    txtCalender.Enabled = false;
                                }
                                else
                                {
                                    txtCalender.Enabled = true;
                                }

                            }
                            break;
                            #endregion
                    }

                    #region "To enable/disable RequiredFieldValidator"
                    if (IsRequired)
                    {
                        RequiredFieldValidator rfvTxt = (RequiredFieldValidator)(Wizard1.FindControl("RFV_" + strQuestionID));

                        if (rfvTxt != null)
                        {
                            // A hidden validator is skipped during validation, so the step can be
                            // left with its required fields empty; showing it again sets IsValid
                            // to true so no stale error appears.
                            if (isNotApplicable)
                            {
                                rfvTxt.Visible = false;
                                rfvTxt.IsValid = false;
                            }
                            else
                            {
                                rfvTxt.Visible = true;
                                rfvTxt.IsValid = true;
                            }
                        }
                    }
                    #endregion

                    #region "Get Comments"
                    if (dr["IsComments"].ToString().ToUpper() == "TRUE")
                    {
                        TextBox txtComment = (TextBox)(this.Wizard1.FindControl("txtComment_" + strQuestionID));
                        if (txtComment != null)
                        {
                            if (isNotApplicable)
                            {
                                txtComment.Enabled = false;
                            }
                            else
                            {
                                txtComment.Enabled = true;
                                // Re-enabled text fields drop the "NA" placeholder written by a
                                // not-applicable save, so the user starts with an empty box.
                                if(txtComment.Text == "NA")
                                    txtComment.Text = "";
                            }

                        }

                        RequiredFieldValidator rfvTxt = (RequiredFieldValidator)(Wizard1.FindControl("RFVComment_" + strQuestionID));

                        if (rfvTxt != null)
                        {
                            if (isNotApplicable)
                            {
                                rfvTxt.Visible = false;
                                rfvTxt.IsValid = false;
                            }
                            else
                            {
                                rfvTxt.Visible = true;
                                rfvTxt.IsValid = true;
                            }
                        }
                    }
                    #endregion
                }
            }
            #endregion
        }
        catch (Exception ex)
        {
            // Errors are logged and true is still returned.
            exp.WriteToLog("EvaluationDetails.aspx.cs:DisableWizardControlStep()", ex.ToString());
        }
        return bvalue;
    }
    #endregion

    #region "IsNotApplicableStep"
    /// <summary>
    /// This method is used to check whether step is not applicable or not.
    /// </summary>
    /// <param name="EvaluationMasterID"></param>
    /// <param name="EvaluationAnswerMasterID"></param>
    /// <param name="WizardActiveIndex"></param>
    /// <returns></returns>
    private bool IsNotApplicableStep(int EvaluationMasterID, int EvaluationAnswerMasterID, int WizardActiveIndex)
    {
        // True when the ranked step's saved answers are "NA". The query ranks distinct (ParentId,
        // IsNotApplicable) pairs of this evaluation's non-comment answers by ParentId, so only
        // groups with saved answers are counted: with answers for ParentId 0 and "NA" answers for
        // ParentId 4, step 2 maps to 4 and gives true. Errors are logged and give false.
        bool bresult = false;

        try
        {
            strQuery = "select ROW_NUMBER() OVER (ORDER BY A.ParentId) AS [RowIndex],parentid,IsNotApplicable from (select distinct Isnull(ParentId,0) as parentid,case when EvaluationQuestionAnswersDetails.Answers ='NA' then 1 else 0 End as IsNotApplicable from EvaluationQuestionAnswersDetails,EvaluationQuestionMapping where EvaluationQuestionAnswersDetails.QuestionId = EvaluationQuestionMapping.QuestionId and EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' and EvaluationQuestionMapping.EvaluationMasterID = " + EvaluationMasterID + " and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0 ) as A";

            DataSet dsParentID = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);

            DataRow[] foundResult = dsParentID.Tables[0].Select("RowIndex ='" + WizardActiveIndex + "' and IsNotApplicable = 1");

            if (foundResult.Length > 0)
            {
                bresult = true;
            }
            else
            {
                bresult = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:IsNotApplicableStep()", ex.ToString());
        }
        return bresult;
    }
    #endregion

    #region "DeleteNotApplicableStepData"
    /// <summary>
    /// This method is used to remove the data of steps marked when not applicable.
    /// </summary>
    /// <param name="EvaluationMasterID"></param>
    /// <param name="EvaluationAnswerMasterID"></param>
    /// <param name="WizardActiveIndex"></param>
    /// <returns></returns>
    private bool DeleteNotApplicableStepData(int EvaluationMasterID, int EvaluationAnswerMasterID, int WizardActiveIndex)
    {
        // When the ranked step holds "NA" answers, deletes every details row of that ParentId for
        // this evaluation, comment rows included, and returns whether the delete ran; otherwise
        // returns false.
        bool bresult = false;
        int parentid = 0;
        try
        {
            strQuery = "select ROW_NUMBER() OVER (ORDER BY A.ParentId) AS [RowIndex],parentid,IsNotApplicable from (select distinct Isnull(ParentId,0) as parentid,case when EvaluationQuestionAnswersDetails.Answers ='NA' then 1 else 0 End as IsNotApplicable from EvaluationQuestionAnswersDetails,EvaluationQuestionMapping where EvaluationQuestionAnswersDetails.QuestionId = EvaluationQuestionMapping.QuestionId and EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' and EvaluationQuestionMapping.EvaluationMasterID = " + EvaluationMasterID + " and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0 ) as A";

            DataSet dsParentID = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);

            DataRow[] foundResult = dsParentID.Tables[0].Select("RowIndex ='" + WizardActiveIndex + "' and IsNotApplicable = 1");

            if (foundResult.Length > 0)
            {
                parentid = Convert.ToInt32(foundResult[0]["parentid"]);
                bresult = true;
                // Comment keys are cut back to their question ID before the join: for 45_1,
                // CHARINDEX is 3 and SUBSTRING from 0 for 3 characters yields 45.
                strQuery = "delete EvaluationQuestionAnswersDetails from EvaluationQuestionAnswersDetails,EvaluationQuestionMapping where case when CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) > 0 then Substring(EvaluationQuestionAnswersDetails.QuestionId,0,CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId)) else EvaluationQuestionAnswersDetails.QuestionId end = EvaluationQuestionMapping.QuestionId and EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' and EvaluationQuestionMapping.EvaluationMasterID = " + EvaluationMasterID + " and Isnull(ParentId,0) = '" + parentid + "'";
                bresult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (bresult)
                {
                    // Drops the handled rows from the local result table once the delete has
                    // succeeded.
                    foreach (DataRow dr in foundResult)
                    {
                        dsParentID.Tables[0].Rows.Remove(dr);
                    }
                }
            }
            else
            {
                bresult = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:IsNotApplicableStep()", ex.ToString());
            bresult = false;
        }
        return bresult;
    }
    #endregion

    #region "ResetData"
    /// <summary>
    /// This method is used to reset the steps
    /// </summary>
    /// <param name="EvaluationMasterID"></param>
    private bool ResetData(int EvaluationMasterID)
    {
        // Clears every question of the set after btnAddNew_Click: first dropdown entry, empty
        // text, rating 0, and validators shown again. Calendar boxes keep their text; only
        // Session["CalenderDate"] is set to the current time. It returns true even when an error
        // was logged.
        bool bresult = true;
        #region "Declared variable"
        string strControlType = string.Empty;
        string strQuestionID = string.Empty;
        Boolean IsRequired = false;
        #endregion
        try
        {
            #region "get EvaluationToolExecutiveQuestionID"

            strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";

            strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            #endregion
            #region "get Question details"
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " order by sequence";
            DataSet dsQues = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            #endregion
            #region "Reset control values"
            for (int count = 0; count < dsQues.Tables[0].Rows.Count; count++)
            {
                strControlType = Convert.ToString(dsQues.Tables[0].Rows[count]["ControlType"]);
                strQuestionID = Convert.ToString(dsQues.Tables[0].Rows[count]["QuestionId"]);

                #region "Is control required"
                if (dsQues.Tables[0].Rows[count]["Required"].ToString().ToUpper() == "TRUE")
                {
                    IsRequired = true;
                }
                else
                {
                    IsRequired = false;
                }
                #endregion
                #region "Set control"
                switch (strControlType)
                {
                    #region "DropDownList"
                    case "DropDownList":
                        DropDownList ddlEvaluation = (DropDownList)(Wizard1.FindControl("txt_" + strQuestionID));
                        if (ddlEvaluation != null)
                        {
                            // Index 0 is the "Select Value" entry inserted during the build.
                            ddlEvaluation.SelectedIndex = 0;
                        }

                        break;
                    #endregion
                    #region "Textbox"
                    case "Textbox":
                        TextBox txtQues = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                        if (txtQues != null)
                        {
                            txtQues.Text = "";
                        }
                        break;
                    #endregion
                    #region "MultiLine"
                    case "MultiLine":
                        TextBox txtMultiLineQues = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                        if (txtMultiLineQues != null)
                        {
                            txtMultiLineQues.Text = "";
                        }

                        break;
                    #endregion
                    #region "StarRating"
                    case "StarRating":
                        Rating starRating = (Rating)(Wizard1.FindControl("rating1_" + strQuestionID));
                        if (starRating != null)
                        {
                            // The caller has already emptied the session rating table, so the
                            // average is not recalculated here.
                            starRating.CurrentRating = 0;
                        }
                        break;
                    #endregion
                    #region "Calender"
                    case "Calender":
                        TextBox txtCalender = (TextBox)(Wizard1.FindControl("txt_" + strQuestionID));
                        if (txtCalender != null)
                        {
                            Session["CalenderDate"] = DateTime.Now;

                        }
                        break;
                    #endregion
                }
                #endregion
                #region "Check required validator"

                if (IsRequired)
                {
                    RequiredFieldValidator rfvTxt = (RequiredFieldValidator)(Wizard1.FindControl("RFV_" + strQuestionID));
                    if (rfvTxt != null)
                    {
                        rfvTxt.Visible = true;
                        // Showing the validator again with IsValid true undoes the hiding done for
                        // not-applicable steps or high ratings.
                        rfvTxt.IsValid = true;
                    }
                }
                #endregion

                #region "reset comments"
                if (dsQues.Tables[0].Rows[count]["IsComments"].ToString().ToUpper() == "TRUE")
                {
                    TextBox txtMultiLineQues = (TextBox)(Wizard1.FindControl("txtComment_" + strQuestionID));
                    if (txtMultiLineQues != null)
                    {
                        txtMultiLineQues.Text = "";
                    }
                    RequiredFieldValidator rfvTxt = (RequiredFieldValidator)(Wizard1.FindControl("RFVComment_" + strQuestionID));
                    if (rfvTxt != null)
                    {
                        rfvTxt.Visible = true;
                        rfvTxt.IsValid = true;
                    }

                }

                #endregion
            }

            #endregion
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:ResetData()", ex.ToString());
        }
        return bresult;
    }
    #endregion

    /// <summary>
    /// Handles a rating's Reset button: btnReset_45 gives QuestionID 45, that Rating is set to 0,
    /// and rating1_Changed records the 0. The zero stays in the average, so ratings 4 and 0 give
    /// 2.00, and because 0 is at or below any threshold of 0 or more the comment becomes required.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {

        Button btnReset = sender as System.Web.UI.WebControls.Button;

        string TempSampleCode = btnReset.ID;
        // The QuestionID is the text after the first '_' of the button ID.
        string strQuestionID = TempSampleCode.Substring(TempSampleCode.IndexOf('_') + 1);

        Rating rating1 = (Rating)(Wizard1.FindControl("rating1_" + strQuestionID));
        if (rating1 != null)
        {
            rating1.CurrentRating = 0;
            rating1_Changed(rating1, null);
        }

    }

}
