/*
 * Runs a multi-step survey page whose questions, steps and answer options all come from database
 * tables keyed by an evaluation master ID. When the caller's credentials are valid, OnInit
 * rebuilds the wizard steps from the question rows on every request, so the dynamic controls exist
 * before view state and postback events are processed. Page_Load then resumes an unfinished
 * evaluation by filling those controls. Next, Previous and Finish read the current step's controls
 * into a table, and Save writes it as answer rows under one master answer row. Session carries
 * state between requests: the master IDs, the outlet category, the rating table behind the
 * average, and the IDs of controls that other handlers must find.
 */
using System;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using AjaxControlToolkit;
using System.Text.RegularExpressions;
using System.Collections.Generic ;
public partial class OutletSurveyDetails : System.Web.UI.Page
{
    #region "Global Variable Declaration"
    /// <summary>
    /// Set from the matching user row in IsAuthorizedUser, or read from Session["LoginId"] when the
    /// query string lacks credentials.
    /// </summary>
    string strLoginId = string.Empty;
    /// <summary>
    /// Filled by IsAuthorizedUser from the same user row; of these, only the area ID is also copied
    /// into Session, as "UserAreaId".
    /// </summary>
    string usertype = string.Empty;
    string userarea = string.Empty;
    string username = string.Empty;    
    /// <summary>
    /// Scratch buffer holding the most recent SQL text. Each method overwrites it before running a
    /// statement, and Save's catch block logs it, so the failing statement is written next to the
    /// exception.
    /// </summary>
    private string strQuery = string.Empty;
    /// <summary>
    /// Every query in the page goes through this helper, always with the ConnectionString app
    /// setting; ReturnScaler results are compared as strings, and FillCombo results are read
    /// through Tables[0].
    /// </summary>
    private GenClass genObj = new GenClass();
    /// <summary>
    /// Receives each caught exception through WriteToLog, tagged with a location string.
    /// </summary>
    private Export exp = new Export();
    /// <summary>
    /// Mirrors Session["IsEvaluationComplete"] ("1" or "0") for the current request.
    /// CreateDynamicWizardControl derives isEdit as its negation.
    /// </summary>
    private bool IsEvaluationComplete = true;
    /// <summary>
    /// Selects which question set the page shows. OnInit takes it from the URL path segment or from
    /// Session, and the click handlers re-read it from Session; a missing or empty value falls back
    /// to 1.
    /// </summary>
    private string strEvaluationMasterID = string.Empty;
    private int intEvaluationMasterID = 1;
    private string strEvaluationQuestionAnswersMasterID = string.Empty;
    private double doubleAvgValue;
    private int intSteps;
    /// <summary>
    /// Star ratings of the current evaluation, one row per question (QuestionID and Rating, both
    /// string columns). The field is new on each request, so the live copy sits in
    /// Session["dtRating"], and every handler reloads it from there before changing it.
    /// </summary>
    DataTable dtRating = new DataTable();    
    private int selectedRating;
    private bool flag;
    /// <summary>
    /// Result of IsAuthorizedUser in OnInit; it decides whether the wizard is built. Inside this
    /// class the name refers to this field rather than Page.IsValid.
    /// </summary>
    private bool IsValid;
    /// <summary>
    /// True when an unfinished or chosen evaluation is being reopened. It makes
    /// CreateDynamicWizardControl preload saved answers into the controls it builds.
    /// </summary>
    private bool isEdit;
    /// <summary>
    /// ID of the EvaluationQuestionAnswersMaster row the answers belong to. It is refreshed from
    /// Session["EvaluationQuestionAnswersMasterID"] before use, because only the Session value
    /// survives between requests.
    /// </summary>
    private int intEvaluationQuestionAnswersMasterID;
    /// <summary>
    /// Cut-off date string, two days before the database's current date. Only evaluations created
    /// after it are offered by btnEdit_Click and ddlOutlet_SelectedIndexChanged.
    /// </summary>
    private string strMinDate = string.Empty;
    /// <summary>
    /// Setting read on each load. A rating at or below it makes the question's comment required.
    /// </summary>
    private string strMinRatingValue = string.Empty;
    /// <summary>
    /// Coordinates stored with a new master answer row. Save fills them from HfLongLat first and
    /// then from the lat and lon query values, which take precedence.
    /// </summary>
    private string strLatitude = "";
    private string strLongitude = "";
    #endregion "Global Variable Declaration"
    #region "Events"

    /// <summary>
    /// Runs after OnInit has built the wizard steps, so the dynamic controls already exist for
    /// FillData to populate.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The start step's Next button is hidden on every request. Leaving that step therefore
        // relies on handlers such as btnAddNew_Click and btnEditEvaluation_Click setting
        // ActiveStepIndex directly.
        Button btnWizardNext = (Button)(Wizard1.FindControl("StartNavigationTemplateContainerID").FindControl("StepNextButton"));
        btnWizardNext.Visible = false;

        // Gives the fresh rating table its two string columns. The table is stored in Session only
        // when no unfinished evaluation is found below.
        dtRating.Columns.Add("QuestionID");
        dtRating.Columns.Add("Rating");

        // SQL style 106 yields day, month abbreviation and year separated by spaces, and REPLACE
        // turns the spaces into hyphens. The value is re-read and re-stored in Session on every
        // request, postbacks included.
        strQuery = "select REPLACE(CONVERT(VARCHAR,getdate() - 2,106), ' ','-')";
        strMinDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        Session["minDate"] = strMinDate;

        // Re-read on each request so rating1_Changed sees the current setting. That handler uses
        // its default of 2 only when this Session entry is null.
        strQuery = "select name from settings where id='EvaluationMinRatingValue'";
        strMinRatingValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        Session["MinRatingValue"] = strMinRatingValue;

        // Resuming runs only on the first GET. On postbacks the controls keep their values through
        // view state.
        if (IsPostBack == false)
        {
            // Assumes a new evaluation until an unfinished one is found.
            // CreateDynamicWizardControl has already run in OnInit with whatever flag Session held
            // before this line, so the flag set here shapes the next request's build, not this
            // one.
            IsEvaluationComplete = true;
            Session["IsEvaluationComplete"] = "1";
            try
            {
                //Check if any Incomplete aggregate evaluation
                strQuery = "select Id,UserId, EvaluationComplete from EvaluationQuestionAnswersMaster where EvaluatorId='" + Session["UserId"] + "' and EvaluationComplete = 0";
                DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first unfinished row returned is resumed, even if the evaluator has
                    // several.
                    int intIncompleteEvaluationId = Convert.ToInt32(ds.Tables[0].Rows[0]["Id"].ToString());

                    //Get Rating For Avg Calculation
                    strQuery = "select QuestionId as QuestionID, Answers as Rating from EvaluationQuestionAnswersDetails where QuestionId in( select QuestionId from EvaluationQuestionMapping where controlType='StarRating') and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0 and EvaluationQuestionAnswersMasterID=" + intIncompleteEvaluationId + " and EvaluationQuestionAnswersDetails.Answers <> 'NA'";
                    // Loads only star-rating answers. It skips comment rows (their QuestionId
                    // contains '_') and answers saved as 'NA', so the average is computed from
                    // real ratings only.
                    DataSet dsRatingData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "RatingData", strQuery);
                    if (dsRatingData != null && dsRatingData.Tables.Count > 0)
                    {
                        dtRating = dsRatingData.Tables[0];
                        Session["dtRating"] = dtRating;
                        // CalculateAverage reads the table back from Session, which is why it is
                        // stored on the previous line first.
                        CalculateAverage();
                    }
                    //Get User Name
                    strQuery = "Select Name from UserMaster where Id='" + ds.Tables[0].Rows[0]["UserId"].ToString().PadLeft(15, '0') + "'";
                    string strExecutiveName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    Session["ExecutiveName"] = strExecutiveName;
                    divExecutive.Visible = true;
                    lblExecutive.Text = strExecutiveName;
                    // Later Save calls see this ID in Session, so they update this master row's
                    // answers instead of inserting a new master row.
                    Session["EvaluationQuestionAnswersMasterID"] = intIncompleteEvaluationId;
                    // FillData picks the question set from the intEvaluationMasterID that OnInit
                    // set on this request.
                    FillData(intEvaluationMasterID, intIncompleteEvaluationId);
                    IsEvaluationComplete = false;
                    Session["IsEvaluationComplete"] = "0";

                    //Get last save Index
                    strQuery = "select isnull(ParentId,0) from EvaluationQuestionMapping where QuestionId in(select max(cast(QuestionId as int)) from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID = " + intIncompleteEvaluationId + " and CHARINDEX('_',QuestionId) = 0) and EvaluationMasterId=" + intEvaluationMasterID;
                    string strLastElement = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strLastElement != "")
                    {
                        // Resumes on the step after that question's group: a ParentId of 3 gives
                        // ActiveStepIndex 4. A non-numeric result throws in Convert.ToInt32, and
                        // the catch below logs it.
                        Wizard1.ActiveStepIndex = (Convert.ToInt32(strLastElement) + 1);
                        // Only steps strictly between index 1 and the last step are remembered for
                        // the Not Applicable checkbox. With 10 steps, index 4 is stored, while
                        // index 9 hides and clears the checkbox.
                        if (Wizard1.ActiveStepIndex > 1 && Wizard1.ActiveStepIndex < (Wizard1.WizardSteps.Count - 1))
                        {
                            Session["StepIndex"] = Wizard1.ActiveStepIndex;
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
                    // No unfinished evaluation exists, so the empty two-column table is stored for
                    // the rating handlers to add rows to.
                    Session["dtRating"] = dtRating;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OutletSurveyDetails.aspx.cs:Page_Load()", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Runs before Load on every request, postbacks included. The dynamic steps must be added here
    /// each time, or their posted values and events would have no controls to bind to.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // Credentials arrive in the query string. Without both keys, IsValid stays false and the
        // page shows the error block instead of the wizard.
        if (Request.QueryString.AllKeys.Contains("password") && Request.QueryString.AllKeys.Contains("userid"))
        {
            IsValid = IsAuthorizedUser();
        }
        else
        {
            // LoginId is read from Session here, but IsValid stays false, so the else branch
            // further down runs as well.
            strLoginId = (string)Session["LoginId"];
            divErrorMsg.Visible = true;
            lblErrorMsg.Text = "Invalid Credential";
            Wizard1.Visible = false;
            divMsg.Visible = false;
        }

        if (IsValid == true)
        {
            divMsg.Visible = true;
            string strUrl = Request.Url.ToString();
            string strNewUrl = string.Empty;
            // The master ID can arrive as an extra path segment, such as
            // ".../OutletSurveyDetails.aspx/EvaluationMasterID=2?userid=...". The literal
            // "/EvaluationMasterID=" is 20 characters long, so the Substring starts just after '='
            // and runs to '?', yielding "2" in the example. A '?' must follow, and it does here
            // because this branch requires query-string credentials.
            if (strUrl.Contains("/EvaluationMasterID="))
            {
                exp.WriteToLog("OutletSurveyDetails.aspx.cs:OnInit(): URL", strUrl.Split('?')[0]);
                strEvaluationMasterID = strUrl.Substring(strUrl.IndexOf("/EvaluationMasterID=") + 20, strUrl.IndexOf("?") - (strUrl.IndexOf("/EvaluationMasterID=") + 20));
                // Stored so that later postbacks, whose URL no longer carries the segment, still
                // know the question set.
                Session["EvaluationMasterID"] = strEvaluationMasterID;
                exp.WriteToLog("OutletSurveyDetails.aspx.cs:OnInit()", strEvaluationMasterID);
                if (String.IsNullOrEmpty(strEvaluationMasterID))
                {
                    intEvaluationMasterID = 1;
                }
                else
                {
                    intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
                }

                // Posting back to the URL without the segment sends later requests down the
                // Session branch below.
                strNewUrl = strUrl.Replace("/EvaluationMasterID=" + strEvaluationMasterID, "");
                form1.Action = strNewUrl;
                exp.WriteToLog("OutletSurveyDetails.aspx.cs:OnInit():New URL", strNewUrl.Split('?')[0]);
            }
            else
            {
                // Postbacks and URLs without the segment reuse the master ID remembered in
                // Session, defaulting to 1.
                strEvaluationMasterID = (string)Session["EvaluationMasterID"];
                if (String.IsNullOrEmpty(strEvaluationMasterID))
                {
                    intEvaluationMasterID = 1;
                }
                else
                {
                    intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
                }
            }
            // Builds every step of the chosen question set. It must run on each valid request for
            // the dynamic controls to keep their state.
            CreateDynamicWizardControl(intEvaluationMasterID);
        }
        else
        {            
            divErrorMsg.Visible = true;            
            Wizard1.Visible = false;
            divMsg.Visible = false;
        }
    }

    /// <summary>
    /// Maps a step to a CSS class by comparing its position with the active step; an argument that
    /// is not a WizardStep gets an empty class. With ActiveStepIndex 3, step 1 gets "prevStep",
    /// step 3 "currentStep" and step 5 "nextStep".
    /// </summary>
    protected string GetClassForWizardStep(object wizardStep)
    {
        WizardStep step = wizardStep as WizardStep;
        if (step == null)
        {
            return "";
        }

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

    /// <summary>
    /// Reads every question of the set in Sequence order and turns each into a labelled input row.
    /// Consecutive questions sharing a ParentId are grouped into one WizardStep appended to
    /// Wizard1.WizardSteps. Control IDs follow fixed patterns that the other handlers rely on:
    /// "txt_" + QuestionID for inputs, "rating1_" for star ratings, "RFV_" and "RFVComment_" for
    /// validators, and "txtComment_" for comments. Option lists come from the DataValue column, and
    /// heading markers ('|', '_', '%', '#', "+id+") switch on cascading lists, group headers,
    /// validators and totals.
    /// </summary>
    public void CreateDynamicWizardControl(int EvaluationMasterID)
    {
        DataSet dsOptions = new DataSet();
        DataSet dsQuestion = new DataSet();
        DataSet dsAnswers = new DataSet();
        string strDataValue = string.Empty;
        string strControlType = string.Empty;
        string strQuestionId = string.Empty;
        string strParentId = string.Empty;
        string strParentIdPrevious = string.Empty;
        string strParentIdNext = string.Empty;
        bool blnIsRequired = false;
        string strIsEvaluationComplete = string.Empty;
        string strLastQuestionHeading = string.Empty;
        string strQuestionHeading = string.Empty;
        bool blnIsChildList = false;

        try
        {
            //EVALUATION COMPLETE TRUE IF RECORD IS BEING SAVED.
            if (Session["IsEvaluationComplete"] != null)
            {
                strIsEvaluationComplete = (string)Session["IsEvaluationComplete"];
            }

            if (strIsEvaluationComplete == "1")
            {
                IsEvaluationComplete = true;
            }
            else if (strIsEvaluationComplete == "0")
            {
                IsEvaluationComplete = false;
            }
            else
            {
                IsEvaluationComplete = true;
            }

            isEdit = !IsEvaluationComplete;
                       

            // The ORDER BY Sequence matters. A new step starts whenever ParentId changes between
            // neighbouring rows, so a group's questions must be contiguous in this order, or the
            // group is split across several steps.
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required,DataType,cast(isnull(GroupQuestionId,'0') as varchar) as GroupQuestionId from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " order by sequence";
            dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);


            if (isEdit)
            {
                // When the Session entry is absent, the field keeps its value (0 by default), and
                // the answer query below returns no rows for ID 0.
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }

                strQuery = "select * from EvaluationQuestionAnswersMaster where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);


                // Answers are matched later by QuestionID, and the answer text is read from the
                // fourth column (index 3) of each row. Comment answers use the QuestionID with
                // "_1" appended.
                strQuery = "select * from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' order by QuestionId";
                dsAnswers = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            }

            WizardStep WizardContainerWizardStep = new WizardStep();
            HtmlTable WizardContainerTable = new HtmlTable();
             // Makes the category trimming below run at most once per build.
             bool g_isSafetyTrue = true;

            int RowQuestionCount = 0;
            RowQuestionCount = dsQuestion.Tables[0].Rows.Count;
            strEvaluationMasterID = (string)Session["EvaluationMasterID"];


            for (int i = 0; i < RowQuestionCount; i++)
            {
                // Category trimming applies only when an outlet category is set in Session (the
                // radio-button handlers save it), only for master "1", and only on the first row
                // whose ParentId exceeds 4.
                if (Session["CategoryOfOL"] != null)
                {
                    if (String.IsNullOrEmpty(Session["CategoryOfOL"] as string) == false)
                    {
                        if (Convert.ToInt32(dsQuestion.Tables[0].Rows[i]["ParentId"]) > 4)
                        {
                            if (g_isSafetyTrue == true)
                            {
                                if (strEvaluationMasterID == "1")
                                {

                                    // Counts the rows of groups 5, 6 and 7. For category OFF, the
                                    // loop limit drops by the group 7 count, so that many rows at
                                    // the end of the ordered list are never built. For any other
                                    // category, i jumps past the group 5 and 6 counts. With 3, 2
                                    // and 4 rows, OFF builds 4 fewer trailing rows, while ON moves
                                    // i 5 ahead, skipping the current row and the four after it.
                                    DataRow[] RowOffHoleCount =
                                                    dsQuestion.Tables[0].Select("ParentId=5");
                                    int rowOffCount = 0;
                                    rowOffCount = RowOffHoleCount.Length;
                                    DataRow[] Rowquestion49 =
                                                  dsQuestion.Tables[0].Select("ParentId=6");
                                    int rowQuestion49Count = 0;
                                    rowQuestion49Count = Rowquestion49.Length;
                                    DataRow[] RowOnHoleCount =
                                                    dsQuestion.Tables[0].Select("ParentId=7");
                                    int rowKegCount = 0;
                                    rowKegCount = RowOnHoleCount.Length;
                                    string category = (string)Session["CategoryOfOL"];
                                    if (category.ToUpper() == "OFF")
                                    {
                                        RowQuestionCount = RowQuestionCount - rowKegCount;
                                        g_isSafetyTrue = false;
                                    }
                                    else
                                    {
                                        i = i + rowQuestion49Count + rowOffCount;
                                        g_isSafetyTrue = false;
                                    }
                                }
                            }
                        }
                    }
                }
                #region "Condition to create New Page of Wizard control"
                // The first row opens the first step. For later rows, ParentId is compared with
                // the row before, which after an ON jump is a skipped row.
                if (i == 0)
                {
                    strParentIdPrevious = "";
                    strParentId = "0";
                }
                else
                {
                    strParentIdPrevious = Convert.ToString(dsQuestion.Tables[0].Rows[i - 1]["ParentId"]);
                    strParentId = Convert.ToString(dsQuestion.Tables[0].Rows[i]["ParentId"]);
                }

                strQuestionId = dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();

                dsOptions = new DataSet();

                // A change of ParentId starts a fresh step and table. The previous ones were
                // already added to Wizard1 when the last row of their group was processed.
                if ((i > 0) && (strParentIdPrevious != strParentId))
                {
                    WizardContainerWizardStep = new WizardStep();
                    WizardContainerTable = new HtmlTable();
                }
                #endregion
                #region "Is Required"

                // Required and IsComments are compared as text, so only a value whose string form
                // is "true" in any case counts as set.
                if (dsQuestion.Tables[0].Rows[i]["Required"].ToString().ToUpper() == "TRUE")
                {
                    blnIsRequired = true;
                }
                else
                {
                    blnIsRequired = false;
                }
                #endregion "Is Required"

                HtmlTableRow WizardItemRow = new HtmlTableRow();

                #region "DataValue and ControlType"
                strDataValue = Convert.ToString(dsQuestion.Tables[0].Rows[i]["DataValue"]);
                strControlType = Convert.ToString(dsQuestion.Tables[0].Rows[i]["ControlType"]);
                #endregion "DataValue and ControlType"

                string[] arrDataValue;
                string[] strArrItemDisplay;
                string[] strArrItemValue;
                DataTable dtItems;
                int intRowCount;

                DataTable dtItems1;
                int intRowCount1;

                #region "Get DataValue"

                // A DataValue containing '{' defines an options list. The code first checks
                // whether another question's heading names this one as a child, written as
                // ",<id>," after a '|'.
                if (!string.IsNullOrEmpty(strDataValue) && strDataValue.Contains('{'))
                {
                    // The pattern needs a comma on both sides of the ID, so question 12 matches
                    // "...|{,12,13,}" but not "...|{,112,}".
                    DataRow[] dtCheck = dsQuestion.Tables[0].Select("QuestionHeading like '%," + strQuestionId + ",%' and QuestionHeading like '%|%'");
                    if (dtCheck.Length > 0)
                    {
                        // If the parent heading contains "]}", the options are loaded in full now.
                        // Otherwise the list is left unbound here (blnIsChildList) and filled when
                        // the parent's selection changes.
                        if (dtCheck[0][0].ToString().Contains("]}"))
                        {
                            blnIsChildList = false;
                            // DataValue has the shape "{[a],[b],[c],...}". Dropping the outer
                            // braces and splitting on "],[" gives the parts, and the stray '[' and
                            // ']' are then stripped from the ends. Part 0 is a Table.Column used
                            // as ID, and the text before its '.' becomes the FROM table. Part 1 is
                            // the display column, and part 2 is appended after the table name. For
                            // example, "{[T.Id],[T.Name],[where Active=1]}" builds: select
                            // distinct T.Id as ID,T.Name as NAME from T where Active=1 Order by
                            // T.Name.
                            strDataValue = strDataValue.Substring(1, strDataValue.Length - 2);
                            arrDataValue = strDataValue.Split(new[] { "],[" }, StringSplitOptions.None);

                            if (arrDataValue.Length > 0)
                            {
                                arrDataValue[0] = arrDataValue[0].ToString().Replace("[", "");
                                arrDataValue[arrDataValue.Length - 1] = arrDataValue[arrDataValue.Length - 1].ToString().Replace("]", "");

                                if (arrDataValue[0].ToString().Trim() != "")
                                {
                                    // OutletSurveyClassification lists on ClassificationValue keep
                                    // their own order. Because SQL Server sorts NULL keys first,
                                    // rows with a Sequence come first in Sequence order, followed
                                    // by rows without one sorted by name.
                                    if ((arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')).ToUpper() == "OUTLETSURVEYCLASSIFICATION") && (arrDataValue[0].ToString().ToUpper().Contains("CLASSIFICATIONVALUE")))
                                    {
                                        strQuery = "select " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME,isnull(OutletSurveyClassification.Sequence,1) from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " " + arrDataValue[2].ToString() + " Order by case when OutletSurveyClassification.Sequence is null then " + arrDataValue[1].ToString() + " end, case when OutletSurveyClassification.Sequence is not null then OutletSurveyClassification.Sequence end";
                                    }
                                    else
                                    {
                                        strQuery = "select distinct " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " " + arrDataValue[2].ToString() + " Order by " + arrDataValue[1].ToString();
                                    }
                                    dsOptions = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                            }
                        }
                        else
                        {
                            blnIsChildList = true;
                        }
                    }
                    else
                    {
                        // This question is no child of any heading, so its options are loaded
                        // straight from its own DataValue.
                        blnIsChildList = false;

                        strDataValue = strDataValue.Substring(1, strDataValue.Length - 2);
                        arrDataValue = strDataValue.Split(new[] { "],[" }, StringSplitOptions.None);

                        if (arrDataValue.Length > 0)
                        {
                            arrDataValue[0] = arrDataValue[0].ToString().Replace("[", "");
                            arrDataValue[arrDataValue.Length - 1] = arrDataValue[arrDataValue.Length - 1].ToString().Replace("]", "");


                            if (arrDataValue[0].ToString().Trim() != "")
                            {
                                if (arrDataValue[0].ToString().ToUpper().Contains("|"))
                                {
                                    strQuery = "select distinct " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " " + arrDataValue[2].ToString() + " Order by " + arrDataValue[1].ToString();
                                }
                                else if ((arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')).ToUpper() == "OUTLETSURVEYCLASSIFICATION") && (arrDataValue[0].ToString().ToUpper().Contains("CLASSIFICATIONVALUE")))
                                {
                                    strQuery = "select " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME,isnull(OutletSurveyClassification.Sequence,1) as Sequence from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " " + arrDataValue[2].ToString() + " Order by case when OutletSurveyClassification.Sequence is null then " + arrDataValue[1].ToString() + " end, case when OutletSurveyClassification.Sequence is not null then OutletSurveyClassification.Sequence end";
                                }
                                else
                                {
                                    strQuery = "select distinct " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " " + arrDataValue[2].ToString() + " Order by " + arrDataValue[1].ToString();
                                }
                                dsOptions = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                            }                        
                            else if ((arrDataValue[4].ToString().Trim() != ""))
                            {
                                // ':' takes precedence: "Yes:No:Maybe" gives three rows whose ID
                                // and NAME are the same text. '|' is used only when there is no
                                // ':', so "A|B" gives two rows. A list containing both separators
                                // is split on ':' only.
                                strArrItemDisplay = arrDataValue[4].ToString().Trim().Split(':');

                                strArrItemValue = arrDataValue[4].ToString().Trim().Split('|');

                                if (strArrItemDisplay.Length > 0 && arrDataValue[4].ToString().Trim().Contains(":"))
                                {
                                    dtItems = new DataTable();
                                    dtItems.Columns.Add("ID", typeof(System.String));
                                    dtItems.Columns.Add("NAME", typeof(System.String));
                                    for (intRowCount = 0; intRowCount < strArrItemDisplay.Length; intRowCount++)
                                    {
                                        dtItems.Rows.Add(new object[] { strArrItemDisplay[intRowCount].ToString(), strArrItemDisplay[intRowCount].ToString() });
                                    }
                                    dsOptions.Tables.Add(dtItems);
                                }
                                else if (strArrItemValue.Length > 0 && arrDataValue[4].ToString().Trim().Contains("|"))
                                {
                                    dtItems1 = new DataTable();
                                    dtItems1.Columns.Add("ID", typeof(System.String));
                                    dtItems1.Columns.Add("NAME", typeof(System.String));

                                    for (intRowCount1 = 0; intRowCount1 < strArrItemValue.Length; intRowCount1++)
                                    {
                                        dtItems1.Rows.Add(new object[] { strArrItemValue[intRowCount1].ToString(), strArrItemValue[intRowCount1].ToString() });
                                    }
                                    dsOptions.Tables.Add(dtItems1);
                                }
                            }


                        }
                    }
                }

                #endregion

                #region "Condition to create Heading too the page"

                // A heading containing '_' opens a sub-heading. The text before the first '_' is
                // shown once and repeated only when it differs from the previous heading's prefix,
                // so "Stock_Beer" followed by "Stock_Wine" produces a single "Stock" header row.
                strLastQuestionHeading = dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString();
                if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains("_"))
                {
                    
                    if (strQuestionHeading != strLastQuestionHeading.Substring(0, strLastQuestionHeading.IndexOf("_")))
                    {
                        strQuestionHeading = strLastQuestionHeading.Substring(0, strLastQuestionHeading.IndexOf("_"));
                        WizardItemRow = new HtmlTableRow();
                        WizardItemRow.EnableViewState = true;
                        WizardItemRow.Attributes.Add("runat", "server");

                        HtmlTableCell Cellhd = new HtmlTableCell();
                        Cellhd.ID = "tblHeaderCell_" + i.ToString();
                        Cellhd.Align = "Left";

                        Label lblHeader = new Label();
                        lblHeader.ID = "lblHeader" + i.ToString();
                        lblHeader.Text = strQuestionHeading;
                        lblHeader.CssClass = "tblLabel1";
                        lblHeader.EnableViewState = true;
                        lblHeader.Attributes.Add("runat", "server");

                        Cellhd.Controls.Add(lblHeader);
                        WizardItemRow.Cells.Add(Cellhd);

                        WizardContainerTable.Rows.Add(WizardItemRow);
                    }
                }
                else
                {
                    // A heading without '_' resets the remembered prefix, so a later '_' heading
                    // with the same prefix gets its header again.
                    strQuestionHeading = "";
                }
                #endregion

                #region "Label Of Question"
                WizardItemRow = new HtmlTableRow();
                WizardItemRow.EnableViewState = true;
                WizardItemRow.Attributes.Add("runat", "server");

                HtmlTableCell Cell = new HtmlTableCell();
                HtmlTableCell Cell1 = new HtmlTableCell();

                Cell1.ID = "tblCell_" + i.ToString();

                Cell1.Align = "Left";

                Label lblLabel = new Label();
                lblLabel.ID = "lbl" + i.ToString();

                // Picks the label text: the part before '|' for marked headings, nothing for the
                // special ERRORLABEL heading, and otherwise the full heading. " :" is appended in
                // the first and last cases.
                if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains("|"))
                {
                    lblLabel.Text = dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Substring(0, dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().IndexOf("|")) + " :";

                }
                else if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().ToUpper() == "ERRORLABEL")
                {
                    lblLabel.Text = "";
                    // Remembers this label's ID so Wizard1_NextButtonClick can write the
                    // group/wholesaler message into it.
                    Session["ERRORLABEL"] = "lbl" + i.ToString();
                }
                else
                {
                    lblLabel.Text = dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString() + " :";
                }
                lblLabel.CssClass = "tblLabel1";
                lblLabel.EnableViewState = true;
                lblLabel.Attributes.Add("runat", "server");
                Cell1.Controls.Add(lblLabel);
                // With a description, the label cell goes onto its own row, and Cell1 becomes the
                // description cell placed on the next row.
                if (dsQuestion.Tables[0].Rows[i]["Descreption"].ToString() != "")
                {
                    WizardItemRow.Cells.Add(Cell1);
                    WizardContainerTable.Rows.Add(WizardItemRow);
                    WizardItemRow = new HtmlTableRow();
                    WizardItemRow.EnableViewState = true;
                    WizardItemRow.Attributes.Add("runat", "server");
                    Cell1 = new HtmlTableCell();

                    Cell1.Align = "Left";

                    Label lblDescription = new Label();
                    lblDescription.ID = "lblDescription" + i.ToString();
                    lblDescription.Text = dsQuestion.Tables[0].Rows[i]["Descreption"].ToString();
                    lblDescription.CssClass = "tblLabel1";
                    lblDescription.EnableViewState = true;
                    lblDescription.Attributes.Add("runat", "server");
                    
                    Cell1.Controls.Add(lblDescription);
                }
                WizardItemRow.Cells.Add(Cell1);
                
                #endregion "Label Of Question"

                #region "User control Creation"
                switch (strControlType)
                {
                    #region "DropDownList"
                    // Dropdown values come from dsOptions, which is a fresh empty DataSet when
                    // DataValue produced no list.
                    case "DropDownList":

                        Cell = new HtmlTableCell();
                        Cell.Align = "Left";
                        DropDownList DropDownListControl = new DropDownList();
                        DropDownListControl.ID = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                        DropDownListControl.CssClass = "form-control";
                        DropDownListControl.EnableViewState = true;
                        DropDownListControl.Attributes.Add("runat", "server");
                        DropDownListControl.AppendDataBoundItems = true;

                        // Child lists are left unbound here. dropdownlist_SelectedIndexChanged or
                        // radioButton_SelectedIndexChanged binds them once the parent has a value.
                        if (blnIsChildList == false)
                        {                            
                            DropDownListControl.DataSource = dsOptions;
                            DropDownListControl.DataTextField = "NAME";
                            DropDownListControl.DataValueField = "ID";
                            DropDownListControl.DataBind();
                            // The placeholder at index 0 matches the RequiredFieldValidator's
                            // InitialValue below, so leaving it selected counts as no answer.
                            DropDownListControl.Items.Insert(0, "Select Value");
                        }                       

                        Cell.Controls.Add(DropDownListControl);


                        // A '|' in the heading marks a parent list. Its selection change posts
                        // back and refills the child lists named after the '|'.
                        if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains("|"))
                        {
                            DropDownListControl.AutoPostBack = true;
                            DropDownListControl.SelectedIndexChanged += new EventHandler(dropdownlist_SelectedIndexChanged);

                        }


                        #region "Required Validator for DropdownList"

                        if (blnIsRequired)
                        {
                            RequiredFieldValidator RFV = new RequiredFieldValidator();
                            RFV.ID = "RFV_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            RFV.ControlToValidate = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            RFV.ErrorMessage = "Please select Value.";
                            RFV.InitialValue = "Select Value";
                            Cell.Controls.Add(RFV);
                        }
                        #endregion "Required Validator for DropdownList"

                        #region "isEdit"
                        if (isEdit)
                        {
                            // Preselects the saved answer from the fourth column when one exists
                            // for this question.
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (dr.Length > 0)
                            {
                                DropDownListControl.SelectedValue = Convert.ToString(dr[0][3]);
                            }
                        }
                        #endregion "isEdit"
                        break;
                    #endregion "DropDownList"
                    #region "RadioButton"
                    case "RadioButton":
                        Cell = new HtmlTableCell();
                        Cell.Align = "Left";
                        RadioButtonList rblControl = new RadioButtonList();
                        rblControl.ID = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                        rblControl.Width = 200;
                        rblControl.EnableViewState = true;
                        rblControl.Attributes.Add("runat", "server");
                        rblControl.AppendDataBoundItems = true;
                        rblControl.RepeatDirection = RepeatDirection.Horizontal;
                        rblControl.DataSource = dsOptions;
                        rblControl.DataTextField = "NAME";
                        rblControl.DataValueField = "ID";
                        rblControl.DataBind();

                        Cell.Controls.Add(rblControl);

                        // Radio parents also drive child lists. Their handler additionally records
                        // the choice as the outlet category.
                        if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains("|"))
                        {
                            rblControl.AutoPostBack = true;
                            rblControl.SelectedIndexChanged += new EventHandler(radioButton_SelectedIndexChanged);
                        }

                        #region "Required Validator for RadioButtonList"

                        if (blnIsRequired)
                        {
                            RequiredFieldValidator RFV = new RequiredFieldValidator();
                            RFV.ID = "RFV_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            RFV.ControlToValidate = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            RFV.ErrorMessage = "Please select Value.";
                            Cell.Controls.Add(RFV);
                        }
                        #endregion "Required Validator for RadioButtonList"

                        #region "isEdit"
                        if (isEdit)
                        {

                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (dr.Length > 0)
                            {
                                rblControl.SelectedValue = Convert.ToString(dr[0][3]);
                            }
                        }
                        #endregion "isEdit"

                        #region "Save CategoryOfOL"
                        // ",[" in the heading marks the category question. The chosen value goes
                        // into Session["CategoryOfOL"], and when a master answer row exists it is
                        // replaced by the stored answer of QuestionId 8 of that evaluation. The
                        // loop checks this Session value on every row, so setting it here also
                        // changes which later rows of this same build are trimmed.
                        if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains(",[") == true)
                        {
                            Session["CategoryOfOL"] = rblControl.SelectedValue.ToString();
                            if (Session["EvaluationQuestionAnswersMasterID"] != null)
                            {
                                int intOfId = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                                strQuery = "select Answers from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intOfId + "' and QuestionId = 8 ";
                                string itenCategory = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                Session["CategoryOfOL"] = itenCategory;
                            }

                        }

                        #endregion "Save Category Of OL"

                        break;
                    #endregion "RadioButton"
                    #region "Textbox"
                    case "Textbox":
                        Cell = new HtmlTableCell();
                        TextBox TextboxControl = new TextBox();
                        TextboxControl.ID = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                        TextboxControl.CssClass = "form-control";
                        TextboxControl.EnableViewState = true;
                        TextboxControl.Attributes.Add("runat", "server");

                        Cell.Controls.Add(TextboxControl);

                        #region "Required Validator for Textbox"

                        if (blnIsRequired)
                        {
                            RequiredFieldValidator RFV = new RequiredFieldValidator();
                            RFV.ID = "RFV_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            RFV.ControlToValidate = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            RFV.ErrorMessage = "Please add value.";
                            Cell.Controls.Add(RFV);
                        }
                        #endregion "Required Validator for Textbox"

                        #region "Validator for DataType"
                        // A DataType of "numeric(p,s)" limits input: MaxLength becomes p + s, and
                        // the filter allows a decimal point unless the single character right
                        // after the comma is "0". "numeric(5,2)" gives MaxLength 7 with '.'
                        // allowed, while "numeric(4,0)" gives MaxLength 4 with digits only.
                        string strDataType;
                        if (dsQuestion.Tables[0].Rows[i]["DataType"].ToString().ToLower().Contains("numeric"))
                       { 
                        strDataType = dsQuestion.Tables[0].Rows[i]["DataType"].ToString().ToLower();

                        string[] arrDataType = strDataType.Split('(');

                        string strPrecision = arrDataType[1].ToString().Replace(")", "");
                        strPrecision = strPrecision.Trim();
                        string[] arrPrecision = strPrecision.Split(',');

                        int intPrecisionLength = (Convert.ToInt32(arrPrecision[0].ToString()) + Convert.ToInt32(arrPrecision[1].ToString()));

                        TextboxControl.MaxLength = intPrecisionLength;

                          string strTypePrecision = strDataType.Substring(strDataType.IndexOf(",") + 1, 1).Trim();
                        AjaxControlToolkit.FilteredTextBoxExtender FTBETextbox = new AjaxControlToolkit.FilteredTextBoxExtender();
                        FTBETextbox.ID = "ftetxt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                        FTBETextbox.TargetControlID = TextboxControl.UniqueID;
                        if (strTypePrecision == "0")
                        {
                            FTBETextbox.ValidChars = "0123456789";
                        }
                        else
                        {
                            FTBETextbox.ValidChars = "0123456789.";
                        }
                        FTBETextbox.Enabled = true;
                        Cell.Controls.Add(FTBETextbox);
                        }
                        #endregion "Validator for DataType"
                        #region "Calculation for percentage"
                        // A '%' in the heading requires the value to equal exactly 100 as an
                        // integer. The error text uses the heading up to '|', so such headings
                        // must also contain '|'; otherwise Substring throws and the build stops.
                        if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().ToLower().Contains("%"))
                        {
                            CompareValidator compValidator = new CompareValidator();
                            compValidator.ID = "cv" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            compValidator.ControlToValidate = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            compValidator.Type = ValidationDataType.Integer;
                            compValidator.Operator = ValidationCompareOperator.Equal;
                            compValidator.ValueToCompare = "100";
                            compValidator.ErrorMessage = dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Substring(0, dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().IndexOf("|")) + " must be 100.";
                            Cell.Controls.Add(compValidator);
                        }
                        #endregion "Calculation for percentage"


                        // '#' headings register the Group Name and Wholesaler Name textboxes in
                        // Session. They are matched by the heading text before '|', compared
                        // case-insensitively, and Wizard1_NextButtonClick looks both up there.
                        if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().ToLower().Contains("#"))
                        {
                            string[] strSringSplit = dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Split('|');
                            if (strSringSplit[0].ToString().ToUpper() == "GROUP NAME")
                            {
                                Session["TXTGROUP"] = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            }
                            if (strSringSplit[0].ToString().ToUpper() == "WHOLESALER NAME")
                            {
                                Session["TXTWHOLESALER"] = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            }
                        }

                        // A textbox whose ID appears as "+id+" in another question's heading is a
                        // summand of that total. It posts back on change so textbox_TextChanged
                        // can recompute the total.
                        DataRow[] dr1 = dsQuestion.Tables[0].Select("QuestionHeading like '%+" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "+%' and QuestionHeading like '%|%'");
                        if (dr1.Length > 0)
                        {
                            TextboxControl.AutoPostBack = true;
                            TextboxControl.TextChanged += new EventHandler(textbox_TextChanged);
                        }


                        // Every '|' textbox is disabled, which covers the totals written by
                        // CalculateTotal. '#' headings are the exception and stay enabled.
                        if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains("|"))
                        {
                            TextboxControl.Enabled = false;
                        }

                        if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().ToLower().Contains("#"))
                        {
                            TextboxControl.Enabled = true;
                        }


                        #region "isEdit"
                        if (isEdit)
                        {
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (dr.Length > 0)
                            {
                                // The cast expects the answer column to be text. The saved answer
                                // is shown exactly as stored, including "NA".
                                TextboxControl.Text = (string)dr[0][3];
                            }
                        }
                        #endregion "isEdit"
                        break;
                    #endregion "Textbox"
                    #region "Multiline"
                    case "MultiLine":
                        Cell = new HtmlTableCell();
                        TextBox MultilineControl = new TextBox();
                        MultilineControl.ID = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                        MultilineControl.CssClass = "form-control";
                        // Client script checkTextAreaMaxLength runs on each key press with a limit
                        // of 100.
                        MultilineControl.Attributes.Add("onkeyDown", "checkTextAreaMaxLength(this,event,'100');");
                        MultilineControl.TextMode = TextBoxMode.MultiLine;
                        MultilineControl.EnableViewState = true;
                        MultilineControl.Attributes.Add("runat", "server");
                        MultilineControl.TextMode = TextBoxMode.MultiLine;

                        Cell.Controls.Add(MultilineControl);

                        #region "Required Validator for MultiLine"

                        if (blnIsRequired)
                        {
                            RequiredFieldValidator RFV = new RequiredFieldValidator();
                            RFV.ID = "RFV_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            RFV.ControlToValidate = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                            RFV.ErrorMessage = "Please add value.";
                            Cell.Controls.Add(RFV);
                        }
                        #endregion "Required Validator for MultiLine"

                        #region "isEdit"
                        if (isEdit)
                        {
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (dr.Length > 0)
                            {
                                MultilineControl.Text = (string)dr[0][3];
                            }
                        }
                        #endregion "isEdit"

                        break;
                    #endregion "MultiLine"
                    #region "Star Rating"
                    // Each rating posts back on change so rating1_Changed can update the running
                    // average and the comment requirement. The Reset button beside it skips
                    // validation, so it still works on a step with empty required fields.
                    case "StarRating":
                        Cell = new HtmlTableCell();
                        Cell.Attributes.Add("text-align", "center");

                        HtmlTable tblRating = new HtmlTable();
                        HtmlTableRow myTableRow = new HtmlTableRow();
                        myTableRow.EnableViewState = true;
                        myTableRow.Attributes.Add("runat", "server");

                        //Reset Button
                        HtmlTableCell secondCell = new HtmlTableCell();
                        Button btnReset = new Button();
                        btnReset.ID = "btnReset_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                        btnReset.CssClass = "invisiblBbutton";
                        btnReset.Text = "Reset";

                        btnReset.CausesValidation = false;
                        btnReset.Click += new EventHandler(btnReset_Click);
                        secondCell.Controls.Add(btnReset);
                        myTableRow.Cells.Add(secondCell);

                        HtmlTableCell cell = new HtmlTableCell();
                        Rating Ratingcontrol1 = new Rating();
                        Ratingcontrol1.ID = "rating1_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                        Ratingcontrol1.BehaviorID = "ratingBehaviorID_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                        // Ratings run from 1 to 5, with 0 meaning no rating; ResetData and
                        // btnReset_Click use 0.
                        Ratingcontrol1.MaxRating = 5;
                        Ratingcontrol1.CssClass = "ratingStar";
                        Ratingcontrol1.StarCssClass = "ratingItem";
                        Ratingcontrol1.WaitingStarCssClass = "Saved";
                        Ratingcontrol1.FilledStarCssClass = "Filled";
                        Ratingcontrol1.EmptyStarCssClass = "Empty";
                        Ratingcontrol1.AutoPostBack = true;
                        Ratingcontrol1.Visible = true;
                        Ratingcontrol1.Changed += new RatingEventHandler(rating1_Changed);

                        cell.Controls.Add(Ratingcontrol1);
                        myTableRow.Cells.Add(cell);

                        tblRating.Rows.Add(myTableRow);
                        Cell.Controls.Add(tblRating);

                        
                        #region "isEdit"
                        if (isEdit)
                        {
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");
                            if (dr.Length > 0)
                            {
                                // Blank and "NA" answers leave the rating at its default of none.
                                // Any other saved answer must parse as an integer.
                                if ((string)dr[0][3] != "" && (string)dr[0][3] != "NA")
                                {
                                    Ratingcontrol1.CurrentRating = Convert.ToInt32(dr[0][3]);
                                }
                            }
                        }
                        #endregion "isEdit"
                        break;
                    #endregion "Star Rating"
                    #region "Calender"
                    case "Calender":
                        Cell = new HtmlTableCell();
                        Cell.Align = "Left";
                        TextBox TextBoxCalender = new TextBox();
                        TextBoxCalender.ID = "txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                        TextBoxCalender.CssClass = "form-control";
                        TextBoxCalender.Width = 200;
                        TextBoxCalender.EnableViewState = true;
                        TextBoxCalender.Attributes.Add("runat", "server");

                        Cell.Controls.Add(TextBoxCalender);
                        #region "isEdit"
                        if (isEdit)
                        {
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");
                            if (dr.Length > 0)
                            {
                                // The saved date is also kept in Session["CalenderDate"].
                                Session["CalenderDate"] = Convert.ToString(dr[0][3]);
                                TextBoxCalender.Text = Convert.ToString(dr[0][3]);
                            }
                        }
                        #endregion "isEdit"

                        break;
                    #endregion "Calender"
                }
                #endregion "User control Creation"


                #region "Add Comment Box"
                // With comments enabled, the label and input are pushed here as two rows. Cell1
                // and Cell are then replaced by the comment label and comment box, so the shared
                // code below adds those as the final two rows. The comment validator is always
                // created; rating1_Changed and EnableDisableWizardControlStep switch it on and
                // off.
                if (dsQuestion.Tables[0].Rows[i]["IsComments"].ToString().ToUpper() == "TRUE")
                {
                    WizardItemRow.Cells.Add(Cell1);
                    WizardContainerTable.Rows.Add(WizardItemRow);

                    WizardItemRow = new HtmlTableRow();
                    WizardItemRow.EnableViewState = true;
                    WizardItemRow.Attributes.Add("runat", "server");

                    WizardItemRow.Cells.Add(Cell);
                    WizardContainerTable.Rows.Add(WizardItemRow);

                    WizardItemRow = new HtmlTableRow();
                    WizardItemRow.EnableViewState = true;
                    WizardItemRow.Attributes.Add("runat", "server");

                    Cell1 = new HtmlTableCell();
                    Cell1.Width = "300px";
                    Cell1.Align = "Left";

                    Label lblComment = new Label();
                    lblComment.ID = "lblComment_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                    lblComment.Text = "Comments:";
                    lblComment.CssClass = "tblLabel1";
                    lblComment.EnableViewState = true;
                    lblComment.Width = 200;
                    lblComment.Attributes.Add("runat", "server");

                    Cell1.Controls.Add(lblComment);
                    WizardItemRow.Cells.Add(Cell1);

                    Cell = new HtmlTableCell();

                    TextBox TextboxComment = new TextBox();
                    TextboxComment.ID = "txtComment_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                    TextboxComment.CssClass = "form-control";
                    TextboxComment.Width = 350;
                    TextboxComment.Height = 100;
                    TextboxComment.Attributes.Add("onkeyDown", "checkTextAreaMaxLength(this,event,'100');");
                    TextboxComment.TextMode = TextBoxMode.MultiLine;
                    TextboxComment.EnableViewState = true;
                    TextboxComment.Attributes.Add("runat", "server");
                    TextboxComment.TextMode = TextBoxMode.MultiLine;

                    Cell.Controls.Add(TextboxComment);

                    RequiredFieldValidator RFVComment = new RequiredFieldValidator();
                    RFVComment.ID = "RFVComment_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                    RFVComment.ControlToValidate = "txtComment_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString();
                    RFVComment.ErrorMessage = "Please add Comment.";
                    Cell.Controls.Add(RFVComment);
                    
                    #region "isEdit"
                    if (isEdit)
                    {
                        // Comment answers are saved under QuestionID + "_1", so question 15's
                        // comment is stored as "15_1".
                        DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "_1'", "ID ASC");
                        if (dr.Length > 0)
                        {
                            TextboxComment.Text = (string)dr[0][3];
                        }
                    }
                    #endregion "isEdit"
                }
                #endregion "Add Comment Box"


                // Adds the label row, then the input row. For comment questions these are the
                // comment label and the comment box.
                WizardItemRow.Cells.Add(Cell1);
                WizardContainerTable.Rows.Add(WizardItemRow);

                WizardItemRow = new HtmlTableRow();
                WizardItemRow.EnableViewState = true;
                WizardItemRow.Attributes.Add("runat", "server");

                WizardItemRow.Cells.Add(Cell);
                WizardContainerTable.Rows.Add(WizardItemRow);

                #region "Condition to add all Control on page"

                // A step is closed and added to Wizard1 when the next row has another ParentId or
                // this row is the last one. The check uses the full row count, not
                // RowQuestionCount, so when trailing rows are trimmed, the ParentId of the first
                // trimmed row decides whether the last built step is added.
                if (i == dsQuestion.Tables[0].Rows.Count - 1)
                {
                    strParentIdNext = "";
                }
                else
                {
                    strParentIdNext = Convert.ToString(dsQuestion.Tables[0].Rows[i + 1]["ParentId"]);
                }

                if (strParentId != strParentIdNext)
                {
                    WizardContainerWizardStep.Controls.Add(WizardContainerTable);
                    Wizard1.WizardSteps.Add(WizardContainerWizardStep);

                }
                #endregion
            }
        }
        catch (Exception ex)
        {
            // A failure leaves only the steps added before it; the page still renders.
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:CreateDynamicWizardControl()", ex.ToString());
        }

    }

    /// <summary>
    /// Refills the child lists of a parent dropdown from its selected value. The parent's heading
    /// lists its children after '|' as "{,12,13,}", and removing "{," and ",}" then splitting on
    /// ',' gives 12 and 13. Each child's own DataValue decides the query, and its list is cleared,
    /// rebound and given the "Select Value" placeholder. FillData also calls this directly with
    /// null EventArgs to rebuild children while restoring answers.
    /// </summary>
    protected void dropdownlist_SelectedIndexChanged(object sender, EventArgs e)
    {
        DataSet dsChildQuestion = new DataSet();
        string strParentId = string.Empty;
        DataSet dsGetControlId = new DataSet();
        string strChildQuestion = string.Empty;
        try
        {
            DropDownList ddlSender = (DropDownList)sender;
            string strIdNew = ddlSender.ID;
            // The question ID comes from the control ID: "txt_12" gives "12".
            strIdNew = strIdNew.Replace("txt_", "");
            

            // Get Child Question
            strQuery = "select QuestionHeading,DataValue from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.Id = " + strIdNew + " order by sequence";
            DataSet dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            string dataValue = Convert.ToString(dsQuestion.Tables[0].Rows[0]["DataValue"]);
            strChildQuestion = Convert.ToString(dsQuestion.Tables[0].Rows[0]["QuestionHeading"]);
            strChildQuestion = strChildQuestion.Substring(strChildQuestion.IndexOf("|") + 1);
            strChildQuestion = strChildQuestion.Replace("{,", "").Replace(",}", "");

            string[] arrChildQuestionId = strChildQuestion.Split(',');
            int arrChlidIdRowindex;
            string[] arrDataValue;
            string arrDataValueNew;
            for (arrChlidIdRowindex = 0; arrChlidIdRowindex < arrChildQuestionId.Length; arrChlidIdRowindex++)
            {
                dsQuestion = new DataSet();
                strQuery = "select DataValue from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.Id = " + arrChildQuestionId[arrChlidIdRowindex] + " order by sequence";
                dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
                arrDataValueNew = Convert.ToString(dsQuestion.Tables[0].Rows[0]["DataValue"]);

                // The child's DataValue is parsed as in CreateDynamicWizardControl. The parent's
                // DataValue is parsed too, because its part 0 is the column compared with the
                // selected value and its part 2 can supply the filter.
                if (!String.IsNullOrEmpty(arrDataValueNew) && arrDataValueNew.Contains("{"))
                {
                    arrDataValueNew = arrDataValueNew.Substring(1, arrDataValueNew.Length - 2);
                    string strMainDataValue = dataValue.Substring(1, dataValue.Length - 2);
                    arrDataValue = arrDataValueNew.Split(new[] { "],[" }, StringSplitOptions.None);
                    string[] arrMainDataValue = strMainDataValue.Split(new[] { "],[" }, StringSplitOptions.None);
                    if (arrDataValue.Length > 0)
                    {
                        arrDataValue[0] = arrDataValue[0].ToString().Replace("[", "");
                        arrDataValue[arrDataValue.Length - 1] = arrDataValue[arrDataValue.Length - 1].ToString().Replace("]", "");

                        arrMainDataValue[0] = arrMainDataValue[0].ToString().Replace("[", "");

                        if (arrDataValue[0].ToString().Trim() != "")
                        {
                            // Three filter shapes are used. A "<!>" placeholder in the child's
                            // part 2 is replaced by the selected value, with single quotes
                            // doubled, so child part 2 "where T.RegionId='<!>'" with selection 4
                            // gives "where T.RegionId='4'". If the child's part 2 has no
                            // placeholder but is non-empty, the parent's part 2 is extended with
                            // "and <parent column>='value'". With no part 2, "Where <parent
                            // column>='value'" is used.
                            if ((arrDataValue[2].ToString().Trim() != "") && (arrDataValue[2].ToString().Trim().Contains("<!>") == true))
                            {

                                strParentId = arrDataValue[2].ToString();
                                strParentId = strParentId.Replace("<!>", EscapeSql(ddlSender.SelectedValue));
                                strQuery = "select distinct " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " " + strParentId + "  Order by " + arrDataValue[1].ToString();
                                dsChildQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                            }
                            else if (arrDataValue[2].ToString().Trim() != "")
                            {
                                strQuery = "select distinct " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " " + arrMainDataValue[2] + " and " + arrMainDataValue[0] + "='" + EscapeSql(ddlSender.SelectedValue) + "' Order by " + arrDataValue[1].ToString();
                                dsChildQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                            }
                            else
                            {
                                strQuery = "select distinct " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " Where " + arrMainDataValue[0] + "='" + EscapeSql(ddlSender.SelectedValue) + "' Order by " + arrDataValue[1].ToString();
                                dsChildQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                            }
                        }
                    }

                }

                // Each child is found by the same "txt_" ID pattern. Clearing it first means the
                // previous list and selection never survive a parent change.
                DropDownList ddlGetDrop = (DropDownList)Wizard1.FindControl("txt_" + arrChildQuestionId[arrChlidIdRowindex]);
                if (ddlGetDrop != null)
                {
                    ddlGetDrop.Items.Clear();
                    ddlGetDrop.SelectedValue = null;
                    ddlGetDrop.DataSource = dsChildQuestion;
                    if (dsChildQuestion.Tables[0].Rows.Count > 0)
                    {
                        ddlGetDrop.DataTextField = "NAME";
                        ddlGetDrop.DataValueField = "ID";
                        ddlGetDrop.DataBind();
                    }
                    // The placeholder is inserted even when no rows came back, so a child always
                    // offers at least "Select Value".
                    ddlGetDrop.Items.Insert(0, "Select Value");
                }
            }

        }

        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:dropdownlist_SelectedIndexChanged()", ex.ToString());
        }
    }

    /// <summary>
    /// Does the same cascading refill for a radio-button parent, and also stores the choice as
    /// Session["CategoryOfOL"], which CreateDynamicWizardControl and RetriveDataOfWizardControlStep
    /// use to trim steps. Children are listed after '|' as "{[12],[13]}" or "{12,13}"; removing
    /// braces and then brackets gives 12 and 13.
    /// </summary>
    protected void radioButton_SelectedIndexChanged(object sender, EventArgs e)
    {
       DataSet dsChildQuestion = new DataSet();
        string strParentId = string.Empty;
        DataSet dsGetControlId = new DataSet();
        string strChildQuestion = string.Empty;
        try
        {
            RadioButtonList ddlSender = (RadioButtonList)sender;
            string strIdNew = ddlSender.ID;
            strIdNew = strIdNew.Replace("txt_", "");
            Session["CategoryOfOL"] = ddlSender.SelectedValue.ToString();


            // Get Child Question
            strQuery = "select QuestionHeading,DataValue from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.Id = " + strIdNew + " order by sequence";
            DataSet dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);


            string dataValue = Convert.ToString(dsQuestion.Tables[0].Rows[0]["DataValue"]);
            strChildQuestion = Convert.ToString(dsQuestion.Tables[0].Rows[0]["QuestionHeading"]);
            strChildQuestion = strChildQuestion.Substring(strChildQuestion.IndexOf("|") + 1);
            strChildQuestion = strChildQuestion.Replace("{", "").Replace("}", "");

            string[] arrChildQuestionId = strChildQuestion.Split(',');
            string strChlidId;
            string[] arrDataValue;
            string arrDataValueTemp;
            foreach (string item in arrChildQuestionId)
            {
                strChlidId = item.Replace("[", "").Replace("]", "");
                dsQuestion = new DataSet();
                strQuery = "select DataValue from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.Id = " + strChlidId + " order by sequence";
                dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
                arrDataValueTemp = Convert.ToString(dsQuestion.Tables[0].Rows[0]["DataValue"]);
                // Children with an empty DataValue are left untouched.
                if (!String.IsNullOrEmpty(arrDataValueTemp))
                {
                    if (arrDataValueTemp.Contains("{"))
                    {
                        arrDataValueTemp = arrDataValueTemp.Substring(1, arrDataValueTemp.Length - 2);
                        string strMainDataValue = dataValue.Substring(1, dataValue.Length - 2);
                        arrDataValue = arrDataValueTemp.Split(new[] { "],[" }, StringSplitOptions.None);
                        string[] arrMainDataValue = strMainDataValue.Split(new[] { "],[" }, StringSplitOptions.None);
                        if (arrDataValue.Length > 0)
                        {
                            arrDataValue[0] = arrDataValue[0].ToString().Replace("[", "");
                            arrDataValue[arrDataValue.Length - 1] = arrDataValue[arrDataValue.Length - 1].ToString().Replace("]", "");
                            arrMainDataValue[0] = arrMainDataValue[0].ToString().Replace("[", "");

                            if (arrDataValue[0].ToString().Trim() != "")
                            {
                                // When the child has a part 2, its own filter gains "and <parent
                                // column>='value'", and classification lists keep their Sequence
                                // order. Without a part 2, the filter compares the child's own
                                // part 0 column with the selected value.
                                if (arrDataValue[2].ToString().Trim() != "")
                                {
                                    if ((arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')).ToUpper() == "OUTLETSURVEYCLASSIFICATION") && (arrDataValue[0].ToString().ToUpper().Contains("CLASSIFICATIONVALUE")))
                                    {
                                        strQuery = "select " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME,isnull(OutletSurveyClassification.Sequence,1) as Sequence from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " " + arrDataValue[2].ToString() + " and " + arrMainDataValue[0] + "='" + EscapeSql(ddlSender.SelectedValue) + "' Order by case when OutletSurveyClassification.Sequence is null then " + arrDataValue[1].ToString() + " end, case when OutletSurveyClassification.Sequence is not null then OutletSurveyClassification.Sequence end";
                                    }
                                    else
                                    {
                                        strQuery = "select distinct " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " " + arrDataValue[2] + " and " + arrMainDataValue[0] + "='" + EscapeSql(ddlSender.SelectedValue) + "' Order by " + arrDataValue[1].ToString();
                                    }
                                    dsChildQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                                else
                                {
                                    strQuery = "select distinct " + arrDataValue[0].ToString() + " as ID," + arrDataValue[1].ToString() + " as NAME from " + arrDataValue[0].ToString().Substring(0, arrDataValue[0].ToString().IndexOf('.')) + " Where " + arrDataValue[0] + "='" + EscapeSql(ddlSender.SelectedValue) + "' Order by " + arrDataValue[1].ToString();
                                    dsChildQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                            }
                        }
                    }
                    DropDownList ddlGetDrop = (DropDownList)Wizard1.FindControl("txt_" + strChlidId);
                    if (ddlGetDrop != null)
                    {
                        ddlGetDrop.Items.Clear();
                        ddlGetDrop.SelectedValue = null;
                        ddlGetDrop.DataSource = dsChildQuestion;
                        if (dsChildQuestion.Tables[0].Rows.Count > 0)
                        {
                            ddlGetDrop.DataTextField = "NAME";
                            ddlGetDrop.DataValueField = "ID";
                            ddlGetDrop.DataBind();
                        }
                        ddlGetDrop.Items.Insert(0, "Select Value");
                    }
                }
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:radioButton_SelectedIndexChanged()", ex.ToString());
        }
    }

    /// <summary>
    /// Records a rating change in the Session rating table and recomputes the average. FillData and
    /// btnReset_Click also call it directly with null event args, so it must not use e. A rating at
    /// or below the minimum (default 2) makes the comment required: with minimum 2, ratings 1 and 2
    /// show the comment validator, and 3 to 5 hide it.
    /// </summary>
    protected void rating1_Changed(object sender, AjaxControlToolkit.RatingEventArgs e)
    {
        int intMinRatingValue = 2;

        try
        {
            ViewState["ratingChecked"] = 1;

            if (Session["MinRatingValue"] != null)
            {
                intMinRatingValue = Convert.ToInt32((string)Session["MinRatingValue"]);
            }


            Rating rat = (Rating)sender;
            // The question ID is the text after the first '_': "rating1_42" gives "42".
            string strRatingQuestionId = rat.ID.Substring(rat.ID.IndexOf("_") + 1);
            ViewState["SelectedRating"] = rat.CurrentRating;

            dtRating = (DataTable)Session["dtRating"];
            // Any earlier row for the question is replaced, so each question counts once in the
            // average.
            DataRow[] dr = dtRating.Select("QuestionID='" + strRatingQuestionId + "'");
            if (dr.Length > 0)
            {
                dtRating.Rows.Remove(dr[0]);
            }
            dtRating.Rows.Add(strRatingQuestionId, rat.CurrentRating);
            Session["dtRating"] = dtRating;
            CalculateAverage();

            // Visible decides whether the comment is required, because a validator that is not
            // visible is skipped when the page validates. IsValid is reset alongside it.
            if (rat.CurrentRating <= intMinRatingValue)
            {
                RequiredFieldValidator RFVComment = (RequiredFieldValidator)Wizard1.FindControl("RFVComment_" + strRatingQuestionId);
                if (RFVComment != null)
                {
                    RFVComment.Visible = true;
                    RFVComment.IsValid = true;
                }
            }
            else
            {
                RequiredFieldValidator RFVComment = (RequiredFieldValidator)Wizard1.FindControl("RFVComment_" + strRatingQuestionId);
                if (RFVComment != null)
                {
                    RFVComment.Visible = false;
                    RFVComment.IsValid = false;
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Validates, saves and advances one step. Exactly one of Group Name and Wholesaler Name must
    /// be filled, and this is checked on every step; their textbox IDs come from Session, set while
    /// building the steps. The current step is then read and saved, and navigation is cancelled if
    /// saving fails, so the user stays on the step with the same inputs. Exceptions are logged.
    /// </summary>
    protected void Wizard1_NextButtonClick(object sender, WizardNavigationEventArgs e)
    {
        DataTable dtStepData = new DataTable();

        try
        {
            lblFinalMessage.Text = "";

            trAvg.Visible = true;

            string strGroupName = (string)Session["TXTGROUP"];
            string strWholeSalerName = (string)Session["TXTWHOLESALER"];
            TextBox tb;
            tb = (TextBox)Wizard1.FindControl(strGroupName);
            string strGroupvalue = tb.Text;
            tb = (TextBox)Wizard1.FindControl(strWholeSalerName);
            string strWholesalerValue = tb.Text;

            
            string lblErrorControlName = (string)Session["ERRORLABEL"];
            Label GroupName = (Label)Wizard1.FindControl(lblErrorControlName);
            // Both empty and both filled are rejected with the same message, written in red into
            // the ERRORLABEL label; only exactly one filled value passes.
            if ((string.IsNullOrEmpty(strGroupvalue)  && string.IsNullOrEmpty(strWholesalerValue)))
            {
                GroupName.Text = "Either of the Group Name or Wholesaler Name is required.";
                GroupName.ForeColor = Color.Red;
                e.Cancel = true;
                return;
            }
            if (!string.IsNullOrEmpty(strGroupvalue )&& !string.IsNullOrEmpty(strWholesalerValue))
            {
                GroupName.Text ="Either of the Group Name or Wholesaler Name is required."; 
                GroupName.ForeColor = Color.Red;
                e.Cancel = true;
                return;
            }

            // Re-read from Session because this handler may run on a postback where only Session
            // remembers the set; empty means 1.
            strEvaluationMasterID = (string)Session["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            //Retrive Data From Control
            int intIndex = Wizard1.ActiveStepIndex;
            // Collects the current step's answers, or "NA" for every one of them when the Not
            // Applicable box is ticked.
            dtStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, intIndex, chkNApplicable.Checked);

            //Save Data
            if (!Save(dtStepData))
            {
                e.Cancel = true;
                return;
            }

            if (Session["EvaluationQuestionAnswersMasterID"] != null)
            {
                intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
            }

            ((Wizard)sender).ActiveStepIndex = ((Wizard)sender).ActiveStepIndex + 1;

            // The handler moves to the next step itself. The StepIndex rule then mirrors
            // Page_Load: indexes strictly between 1 and the last step are stored for the Not
            // Applicable checkbox, while others hide and clear it.
            if (Wizard1.ActiveStepIndex > 1 && Wizard1.ActiveStepIndex < (Wizard1.WizardSteps.Count - 1))
            {
                Session["StepIndex"] = intIndex + 1;
            }
            else
            {
                chkNApplicable.Checked = false;
                chkNApplicable.Visible = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:Wizard1_NextButtonClick()", ex.ToString());
        }
    }

    /// <summary>
    /// Saves the last step and, only when that succeeds, flags the master answer row complete. It
    /// then shows the outlet name from Session (HTML-encoded) and returns the wizard to step 0 with
    /// the new/edit choice rows visible. Setting the Session flag back to "1" makes the next build
    /// create empty controls.
    /// </summary>
    protected void Wizard1_FinishButtonClick(object sender, WizardNavigationEventArgs e)
    {
        DataTable dtStepData = new DataTable();

        try
        {
            strEvaluationMasterID = (string)Session["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            //Retrive Data From Control
            int intIndex = Wizard1.ActiveStepIndex;
            dtStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, intIndex, chkNApplicable.Checked);

            //Save Data
            bool result = Save(dtStepData);

            
            if (result)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }

                //Update Evaluation Complete 
                strQuery = "update EvaluationQuestionAnswersMaster set EvaluationComplete = '1' where Id='" + intEvaluationQuestionAnswersMasterID + "'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                lblFinalMessage.Text = "Survey of " + HttpUtility.HtmlEncode((string)Session["SurveyOutletName"]) + " </br> has been completed Succesfully.";
                Wizard1.ActiveStepIndex = 0;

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
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:Wizard1_FinishButtonClick()", ex.ToString());
        }
    }

    /// <summary>
    /// Goes back one step. The current step is saved only when the Not Applicable box is visible
    /// and ticked, so ordinary answers typed on this step are not stored on the way back.
    /// Exceptions are rethrown rather than logged, unlike the other navigation handlers.
    /// </summary>
    protected void Wizard1_PreviousButtonClick(object sender, WizardNavigationEventArgs e)
    {
        DataTable dtStepData = new DataTable();

        // Retrive & save Data On Previous Click
        try
        {
            // Leaving step 1 returns to step 0, where the average row and the executive name are
            // hidden.
            if (Wizard1.ActiveStepIndex == 1)
            {
                trAvg.Visible = false ;
                lblExecutive.Text = "";
            }
            else
            {
                trAvg.Visible = true;
            }
            strEvaluationMasterID = (string)Session["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            int intIndex = Wizard1.ActiveStepIndex;
            if ((chkNApplicable.Visible == true) && (chkNApplicable.Checked == true))
            {
                dtStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, intIndex, chkNApplicable.Checked);
                if (!Save(dtStepData))
                {
                    e.Cancel = true;
                    return;
                }
            }

            intIndex = Wizard1.ActiveStepIndex;
            // StepIndex is set to the target step, but only when that target is above 1. Going
            // back from step 4 stores 3, while going back from step 2 hides and clears the
            // checkbox instead.
            if ((intIndex - 1) > 1)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }
                Session["StepIndex"] = intIndex - 1;
            }
            else
            {
                chkNApplicable.Checked = false;
                chkNApplicable.Visible = false;
            }

       }
        catch (Exception)
        {            
            throw;
        }

        ((Wizard)sender).ActiveStepIndex = ((Wizard)sender).ActiveStepIndex - 1;
    }



    /// <summary>
    /// Reads the inputs of one wizard step into a table of QuestionID, ControlName and ColumnValue.
    /// The step's ParentId is found by numbering the set's distinct ParentIds in ascending order:
    /// RowIndex 1 is the smallest, so ActiveStepIndex 3 selects the third smallest. With
    /// isNotApplicable, every value becomes "NA". A comment adds a second row keyed QuestionID +
    /// "_1".
    /// </summary>
    public DataTable RetriveDataOfWizardControlStep(int EvaluationMasterID, int WizardActiveIndex,bool isNotApplicable)
    {
        string strCategoryOfol = string.Empty;
        string strControlType = string.Empty;
        string strQuestionId = string.Empty;
        string strColumnValue = string.Empty;
        string strParentId = string.Empty;
        DataTable dtStepData = new DataTable();
        dtStepData.Columns.Add("QuestionID");
        dtStepData.Columns.Add("ControlName");
        dtStepData.Columns.Add("ColumnValue");
        try
        {
            strQuery = "SELECT ROW_NUMBER() OVER (ORDER BY A.ParentId ) AS [RowIndex],A.ParentId from (select distinct Isnull(ParentId,0) as ParentId  from EvaluationQuestionMapping  where EvaluationMasterID = " + EvaluationMasterID + ") as A";
            DataSet dsParentIdNo = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);
            string strWorkIndex = System.Convert.ToString(WizardActiveIndex);
            DataRow[] drQ = dsParentIdNo.Tables[0].Select("RowIndex='" + strWorkIndex + "'");
            if (drQ.Length > 0)
            {
                strParentId = drQ[0]["ParentId"].ToString();
                string category = (string)Session["CategoryOfOL"];
                // For master 1, category OFF maps ParentIds above 5 to 6, and category ON maps
                // ParentIds above 4 to 7. The master test uses the intEvaluationMasterID field,
                // not the parameter. If Session["CategoryOfOL"] is unset, ToUpper throws, and the
                // empty table is returned after logging.
                if (category.ToUpper() == "OFF" && intEvaluationMasterID == 1 && Convert.ToInt32(strParentId) > 5)
                {
                    strParentId = "6";
                }
                if (category.ToUpper() == "ON" && intEvaluationMasterID == 1 && Convert.ToInt32(strParentId) > 4)
                {
                    strParentId = "7";
                }

            }


            // Only rows of that ParentId are read, and only controls that FindControl locates
            // produce rows, so a question whose control was not built is left out.
            strQuery = "select QuestionHeading,Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " and Isnull(ParentId,0) ='" + strParentId + "'";
            DataSet dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            DataRow[] dr = dsQuestion.Tables[0].Select("ParentId ='" + strParentId + "'");
            if (dr.Length > 0)
            {
                foreach (DataRow drQuestion in dr)
                {
                    #region "Get Control Type"
                    strControlType = Convert.ToString(drQuestion["ControlType"]);
                    #endregion
                    strQuestionId = Convert.ToString(drQuestion["QuestionId"]);

                    // Get Value For relative Control Type
                    switch (strControlType)
                    {
                        #region "DropDownList"
                        case "DropDownList":
                            DropDownList ddlControl = (DropDownList)Wizard1.FindControl("txt_" + strQuestionId);
                            if (ddlControl != null)
                            {
                                if (isNotApplicable)
                                {
                                    strColumnValue = "NA";
                                }
                                else
                                {
                                    strColumnValue = ddlControl.SelectedValue;
                                }
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strColumnValue);
                            }
                            break;
                        #endregion "DropDownList"
                        #region "Radio button"
                        case "RadioButton":
                            RadioButtonList rblControl = (RadioButtonList)Wizard1.FindControl("txt_" + strQuestionId);
                            if (rblControl != null)
                            {
                                if (isNotApplicable)
                                {
                                    strColumnValue = "NA";
                                }
                                else
                                {
                                    strColumnValue = rblControl.SelectedValue;
                                }
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strColumnValue);
                            }
                            break;
                        #endregion "Radio button"
                        #region "Textbox"
                        case "Textbox":
                            TextBox tbControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (tbControl != null)
                            {
                                if (isNotApplicable)
                                {
                                    strColumnValue = "NA";
                                }
                                else
                                {
                                    strColumnValue = tbControl.Text;
                                }
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strColumnValue);
                            }
                            break;
                        #endregion "Textbox"
                        #region "Multiline"
                        case "MultiLine":
                            TextBox MultilineControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (MultilineControl != null)
                            {
                                if (isNotApplicable)
                                {
                                    strColumnValue = "NA";
                                }
                                else
                                {
                                    strColumnValue = MultilineControl.Text;
                                }
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strColumnValue);
                            }
                            break;
                        #endregion "Multiline"
                        #region "StarRating"
                        case "StarRating":
                            Rating ratingControl = (Rating)Wizard1.FindControl("rating1_" + strQuestionId);
                            if (ratingControl != null)
                            {
                                if (isNotApplicable)
                                {
                                    strColumnValue = "NA";
                                }
                                else
                                {
                                    // An unset rating is saved as "0".
                                    int intAnswers = ratingControl.CurrentRating;
                                    strColumnValue = intAnswers.ToString();
                                }
                                dtStepData.Rows.Add(strQuestionId, "rating1_" + strQuestionId, strColumnValue);
                            }
                            break;
                        #endregion "StarRating"
                        #region "Calender"
                        case "Calender":
                            TextBox tbCalender = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (tbCalender != null)
                            {
                                if (isNotApplicable)
                                {
                                    strColumnValue = "NA";
                                }
                                else
                                {
                                    strColumnValue = tbCalender.Text;
                                }
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strColumnValue);
                            }
                            break;
                        #endregion "Calender"

                    }
                    #region "Comment"
                    if (drQuestion["IsComments"].ToString().ToUpper() == "TRUE")
                    {
                        TextBox tbComment = (TextBox)Wizard1.FindControl("txtComment_" + strQuestionId);
                        if (tbComment != null)
                        {
                            if (isNotApplicable)
                            {
                                strColumnValue = "NA";
                            }
                            else
                            {
                                strColumnValue = tbComment.Text;
                            }
                            dtStepData.Rows.Add(strQuestionId + "_1", "txtComment_" + strQuestionId, strColumnValue);
                        }
                        
                    }
                    #endregion "Comment"
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:SaveDataOfWizardControl()", ex.ToString());
        }

        return dtStepData;
    }

    /// <summary>
    /// Writes one step's answers. On wizard step 1 it also captures the outlet name and creates or
    /// touches the master answer row. Each row of the table is then inserted or updated in
    /// EvaluationQuestionAnswersDetails, keyed by master ID and QuestionID. Any failure is logged
    /// together with the SQL that was running and becomes a false return, which the navigation
    /// handlers use to cancel.
    /// </summary>
    private bool Save(DataTable dtStepData)
    {
        bool blnResult = true;
        string strUserId = (string)Session["UserId"];
        string strOutletName = string.Empty;
        string strEvaluationMasterAnswerID = "0";
        string strQuestionID = String.Empty;

        try
        {
            
            // The setting holds two question IDs separated by '|': the first for master 1, the
            // second for master 2. For "5|60", master 2 takes question 60's answer as the outlet
            // name.
            strQuery = "select name from settings where id='OutletSurveyQuestionID'";
            strQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            string[] strarrQuestionID;

            strarrQuestionID = strQuestionID.Split('|');
            if (Convert.ToInt32((string)Session["EvaluationMasterID"]) == 1)
            {
                strQuestionID = String.Empty;
                strQuestionID = strarrQuestionID[0].ToString();
            }
            if (Convert.ToInt32((string)Session["EvaluationMasterID"]) == 2)
            {
                strQuestionID = String.Empty;
                strQuestionID = strarrQuestionID[1].ToString();
            }

            // Master row handling happens only on step 1, so a new evaluation gets its master ID
            // only once step 1 has been saved.
            if (Wizard1.ActiveStepIndex == 1)
            {
                //Get UserName
                DataRow[] dr = dtStepData.Select("QuestionID ='" + strQuestionID + "'");
                if (dr.Length > 0)
                {
                    strOutletName = (string)dr[0][2];
                    Session["SurveyOutletName"] = strOutletName;
                }

                //Save DataOf Step1
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                    if (Session["EvaluationQuestionAnswersMasterID"] != null)
                    {
                        intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                    }

                    strQuery = "Update EvaluationQuestionAnswersMaster set ModifiedDate=getdate()  where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                    blnResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (!blnResult)
                    {
                        throw new Exception("Error while executing Query.");
                    }
                }
                else
                {
                    // New IDs are max(ID) + 1, so 41 becomes 42. isnull makes an empty table start
                    // at 1.
                    strQuery = "select isnull(max(ID),0) from EvaluationQuestionAnswersMaster";
                    strEvaluationMasterAnswerID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (strEvaluationMasterAnswerID.Length > 0)
                    {
                        intEvaluationQuestionAnswersMasterID = Convert.ToInt32(strEvaluationMasterAnswerID);
                        intEvaluationQuestionAnswersMasterID = intEvaluationQuestionAnswersMasterID + 1;
                    }
                    else
                    {
                        intEvaluationQuestionAnswersMasterID = 1;
                    }

                    // HfLongLat holds "longitude-latitude", so "77.5-12.9" gives longitude 77.5
                    // and latitude 12.9; only the first two parts of the split are used. lat and
                    // lon query values, when present, override these.
                    if (HfLongLat.Value != "" && HfLongLat.Value.Contains("-"))
                    {
                        string[] strarrLongLat = HfLongLat.Value.Split('-');
                        strLongitude = strarrLongLat[0];
                        strLatitude = strarrLongLat[1];
                    }

                    if (Request.QueryString.AllKeys.Contains("lat"))
                    {
                        strLatitude = Request.QueryString["lat"].ToString();
                    }

                    if (Request.QueryString.AllKeys.Contains("lon"))
                    {
                        strLongitude = Request.QueryString["lon"].ToString();
                    }

                    // Stored in Session before the insert runs, so detail rows in this request and
                    // later ones use this ID.
                    Session["EvaluationQuestionAnswersMasterID"] = intEvaluationQuestionAnswersMasterID;

                    strQuery = "Insert into EvaluationQuestionAnswersMaster(ID,EvaluatorID, UserId,CreatedDate,ModifiedDate,EvaluationComplete,Latitude,Longitude,EvaluationMasterID) values(" + intEvaluationQuestionAnswersMasterID + ",'" + strUserId + "','" + strUserId + "',getdate(),getdate(),0,'" + EscapeSql(strLatitude) + "','" + EscapeSql(strLongitude) + "','" + Convert.ToInt32((string)Session["EvaluationMasterID"]) + "')";
                    blnResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (!blnResult)
                    {
                        throw new Exception("Error while executing Query.");
                    }
                }
            }

            // Save Control Data Step Wise
            for (int i = 0; i < dtStepData.Rows.Count; i++)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }


                // Each question is upserted: a count of 0 inserts, anything else updates the
                // existing answer, so saving a step twice keeps one row per question. Answer text
                // has its single quotes doubled by EscapeSql.
                strQuery = "select count(*) from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + dtStepData.Rows[i]["QuestionID"].ToString() + "'";
                string count = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (count == "0")
                {
                    strQuery = "Insert into EvaluationQuestionAnswersDetails(EvaluationQuestionAnswersMasterID,QuestionID,Answers,EvaluationMasterID) values(" + intEvaluationQuestionAnswersMasterID + ",'" + dtStepData.Rows[i]["QuestionID"].ToString() + "','" + EscapeSql(dtStepData.Rows[i]["ColumnValue"].ToString()) + "','" + Convert.ToInt32((string)Session["EvaluationMasterID"]) + "')";
                }
                else
                {
                    strQuery = "Update EvaluationQuestionAnswersDetails set Answers= '" + EscapeSql(dtStepData.Rows[i]["ColumnValue"].ToString()) + "' where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + dtStepData.Rows[i]["QuestionID"].ToString() + "'";
                }
                blnResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (!blnResult)
                {
                    throw new Exception("Error while executing Query.");
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:Wizard1_NextButtonClick() -> Save()", strQuery);
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:Wizard1_NextButtonClick() -> Save()", ex.ToString());
            blnResult = false;
        }

        return blnResult;
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a SQL string literal: "O'Neil" becomes
    /// "O''Neil". Null passes through as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        if (value == null)
        {
            return null;
        }
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Looks up usermaster by the userid query value and by the password passed through
    /// PasswordPolicyCL.PasswordPolicyHelper.MD5Hash, both quote-escaped. Any returned row makes
    /// the caller valid; with several rows, the last row's values end up in the fields and in
    /// Session. A failure is logged and yields false.
    /// </summary>
    private bool IsAuthorizedUser()
    {

        bool IsValidUser = false;
        try
        {
            string strConnection = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string strAdmin = string.Empty;
            string strPassword = string.Empty;
            string strLogin = string.Empty;
            DataSet ds = new DataSet();

            if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
            {
                string strdisplay = string.Format("select id, Name, type, Areaid from usermaster where Login='{0}' and password='{1}'", EscapeSql(Request.QueryString["userid"].ToString()), EscapeSql(PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString())));
                ds = genObj.ExecuteSQL(strConnection, strdisplay);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        strLoginId = ds.Tables[0].Rows[i]["id"].ToString();
                        username = ds.Tables[0].Rows[i]["Name"].ToString();
                        usertype = ds.Tables[0].Rows[i]["type"].ToString();
                        userarea = ds.Tables[0].Rows[i]["Areaid"].ToString();
                        Session["UserId"] = strLoginId;
                        Session["UserAreaId"] = userarea;
                        IsValidUser = true;
                    }
                }

            }
            else
            {
                IsValidUser = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }
        return IsValidUser;
    }

    /// <summary>
    /// Copies a saved evaluation's answers into the controls built by CreateDynamicWizardControl,
    /// question by question in Sequence order. An "NA" answer leaves dropdowns and radio lists
    /// unselected, while text boxes show it as stored. Parent dropdowns trigger
    /// dropdownlist_SelectedIndexChanged, so the lists of children that come later in Sequence
    /// order exist before those children are restored. Star ratings go through rating1_Changed to
    /// rebuild the average. Always returns true; errors are only logged.
    /// </summary>
    private bool FillData(int EvaluationMasterID ,int EvaluationAnswerMasterID)
    {
        bool blnResult = true;
        string strControlType = string.Empty;
        string strQuestionId = string.Empty;

        DataSet dsQuestion = new DataSet();
        DataSet dsAnswers = new DataSet();

        try
        {

            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " order by sequence";
            dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            strQuery = "select * from EvaluationQuestionAnswersMaster where ID='" + EvaluationAnswerMasterID + "'";
            genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);


            strQuery = "select * from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' order by QuestionId";
            dsAnswers = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);


            for (int i = 0; i < dsQuestion.Tables[0].Rows.Count; i++)
            {
                #region "Get Control Type"
                strControlType = Convert.ToString(dsQuestion.Tables[0].Rows[i]["ControlType"]);
                #endregion

                strQuestionId = Convert.ToString(dsQuestion.Tables[0].Rows[i]["QuestionId"]);

                // Get Value For relative Control Type
                switch (strControlType)
                {
                    #region "DropDownList"
                    case "DropDownList":

                        DropDownList ddlControl = (DropDownList)Wizard1.FindControl("txt_" + strQuestionId);
                        if (ddlControl != null)
                        {
                            // Cleared first so a selection from another evaluation does not remain
                            // when this one has no answer.
                            ddlControl.SelectedValue = null;
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (dr.Length > 0 && Convert.ToString(dr[0][3]) != "NA")
                            {
                                ddlControl.SelectedValue = Convert.ToString(dr[0][3]);
                                if (dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains("|"))
                                {
                                    dropdownlist_SelectedIndexChanged(ddlControl, null);

                                }
                            }
                        }
                        break;
                    #endregion "DropDownList"
                    #region "Radio button"
                    case "RadioButton":
                        RadioButtonList rblControl = (RadioButtonList)Wizard1.FindControl("txt_" + strQuestionId);
                        if (rblControl != null)
                        {
                            rblControl.SelectedValue = null;
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (dr.Length > 0 && Convert.ToString(dr[0][3]) != "NA")
                            {
                                rblControl.SelectedValue = Convert.ToString(dr[0][3]);
                            }
                        }
                        break;
                    #endregion "Radio button"
                    #region "Textbox"
                    case "Textbox":
                        TextBox tbControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (tbControl != null)
                        {
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (dr.Length > 0)
                            {
                                tbControl.Text = (string)dr[0][3];
                            }
                        }
                        break;
                    #endregion "Textbox"
                    #region "Multiline"
                    case "MultiLine":
                        TextBox MultilineControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (MultilineControl != null)
                        {
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (dr.Length > 0)
                            {
                                MultilineControl.Text = (string)dr[0][3];
                            }
                        }
                        break;
                    #endregion "Multiline"
                    #region "StarRating"
                    case "StarRating":
                        Rating ratingControl = (Rating)Wizard1.FindControl("rating1_" + strQuestionId);
                        if (ratingControl != null)
                        {
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");
                            if (dr.Length > 0 && (string)dr[0][3] != "" && (string)dr[0][3] != "NA")
                            {
                                ratingControl.CurrentRating = Convert.ToInt32(dr[0][3]);
                                rating1_Changed(ratingControl, null);
                            }
                        }
                        break;
                    #endregion "StarRating"
                    #region "Calender"
                    case "Calender":
                        TextBox tbCalender = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (tbCalender != null)
                        {
                            DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");
                            if (dr.Length > 0)
                            {
                                Session["CalenderDate"] = Convert.ToString(dr[0][3]);
                                tbCalender.Text = Convert.ToString(dr[0][3]);
                            }
                        }
                        break;
                        #endregion "Calender"

                }

                if (dsQuestion.Tables[0].Rows[i]["IsComments"].ToString().ToUpper() == "TRUE")
                {
                    TextBox tbComment = (TextBox)Wizard1.FindControl("txtComment_" + strQuestionId);
                    if (tbComment != null)
                    {
                        DataRow[] dr = dsAnswers.Tables[0].Select("QuestionID ='" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString() + "_1'", "ID ASC");
                        if (dr.Length > 0)
                        {
                            tbComment.Text = (string)dr[0][3];
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:FillData()", ex.ToString());
        }

        return blnResult;
    }

    /// <summary>
    /// Starts a new evaluation. It empties the rating table and marks Session as complete, so the
    /// next build creates empty controls. It forgets the master answer row, so Save on step 1
    /// inserts a new one, then clears the current controls and jumps to step 1.
    /// </summary>
    protected void btnAddNew_Click(object sender, EventArgs e)
    {
        lblFinalMessage.Text = "";
        lblExecutive.Text = "";

        //Reset Rating Calculation
        dtRating = (DataTable)Session["dtRating"];
        dtRating.Rows.Clear();
        Session["dtRating"] = dtRating;
        strEvaluationMasterID = (string)Session["EvaluationMasterID"];
        if (String.IsNullOrEmpty(strEvaluationMasterID))
        {
            intEvaluationMasterID = 1;
        }
        else
        {
            intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
        }
        IsEvaluationComplete = true;
        Session["IsEvaluationComplete"] = "1";
        Session["CalenderDate"] = DateTime.Today;


        // Null makes Save take the insert path on step 1 and makes Finish's message lose the
        // previous outlet name.
        Session["EvaluationQuestionAnswersMasterID"] = null;
        Session["SurveyOutletName"] = null;
        ResetData(intEvaluationMasterID);
        Wizard1.ActiveStepIndex = 1;
    }


    /// <summary>
    /// Averages the Rating column of Session["dtRating"]: ratings 4, 2 and 5 give 11 / 3, about
    /// 3.67. With no rows, the division is 0.0 / 0, which yields NaN rather than an exception. A
    /// non-numeric rating throws; it is logged and 0 is returned.
    /// </summary>
    private double CalculateAverage()
    {
        double doubleResult = 0.0;
        double DoubleSum = 0.0;

        try
        {
           
            dtRating = (DataTable)Session["dtRating"];
            for (int i = 0; i < dtRating.Rows.Count; i++)
            {
                DoubleSum += Convert.ToDouble((string)dtRating.Rows[i]["Rating"]);
            }
            doubleResult = Convert.ToDouble(DoubleSum) / Convert.ToInt32(dtRating.Rows.Count);
            if (doubleResult > 0)
            {
                trAvg.Visible = true;
            }
            else
            {
                trAvg.Visible = true;
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:CalculateAverage()", ex.ToString());
        }

        return doubleResult;
    }

    /// <summary>
    /// Lists evaluations that this user created after Session["minDate"], so one can be reopened.
    /// Each entry is the outlet-name answer followed, in brackets, by the answer the query calls
    /// City, e.g. "Outlet A (Town B)". The second question is chosen by master ID: question 7 for
    /// master 1, question 49 for master 2. The same label serves as both value and text, so the
    /// date list filters by label.
    /// </summary>
    protected void btnEdit_Click(object sender, EventArgs e)
    {

        string strQuestionID = string.Empty;
       string strGroupId = String.Empty;
        try
        {

            strQuery = "select name from settings where id='OutletSurveyQuestionID'";
            strQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            string[] strarrQuestionID;

            strarrQuestionID = strQuestionID.Split('|');
            if (Convert.ToInt32((string)Session["EvaluationMasterID"]) == 1)
            {
                strQuestionID = String.Empty;
                strQuestionID = strarrQuestionID[0].ToString();
                strGroupId = "7";
            }
            if (Convert.ToInt32((string)Session["EvaluationMasterID"]) == 2)
            {
                strQuestionID = String.Empty;
                strQuestionID = strarrQuestionID[1].ToString();
                strGroupId = "49";
            }



            // Hides the new/edit choice rows and shows the outlet list, date list and edit button.
            lblFinalMessage.Text = "";
            trNewEvaluation.Visible = false;
            trEditEvaluation.Visible = false;

            trEdit.Visible = true;
            trEditDate.Visible = true;
            trEditButton.Visible = true;

            strQuery = "select OutletName as ID, OutletName as NAME from EvaluationQuestionAnswersMaster,";
            strQuery += "(select Outlet.EvaluationQuestionAnswersMasterId, Outlet.Answers + ' (' + City.Answers + ')' as OutletName from ";
            strQuery += "(select EvaluationQuestionAnswersMasterId, Answers from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersDetails.questionId = "+ strQuestionID +") As Outlet, ";
            strQuery += "(select EvaluationQuestionAnswersMasterId, Answers from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersDetails.questionId = "+ strGroupId +") As City ";
            strQuery += "where Outlet.EvaluationQuestionAnswersMasterId = City.EvaluationQuestionAnswersMasterId) as EvaluationQuestionAnswersDetails ";
            strQuery += "where EvaluationQuestionAnswersMaster.ID = EvaluationQuestionAnswersDetails.EvaluationQuestionAnswersMasterId and EvaluationQuestionAnswersMaster.CreatedDate > '" + Session["minDate"] + "' and EvaluatorID='" + (string)Session["UserId"] + "'";

            DataSet dsGetAllExecutives = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EditExecutive", strQuery);

            ddlOutlet.DataSource = dsGetAllExecutives;
            ddlOutlet.DataTextField = "NAME";
            ddlOutlet.DataValueField = "ID";
            ddlOutlet.DataBind();

            ddlOutlet.Items.Insert(0, "Select Value");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:btnEdit_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Fills the date list with every evaluation whose label equals the chosen outlet entry. Each
    /// item shows CreatedDate and carries the master answer ID as its value, which
    /// btnEditEvaluation_Click then loads.
    /// </summary>
    protected void ddlOutlet_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strQuestionID = string.Empty;
        string strGroupId = String.Empty;
        try
        {
            strQuery = "select name from settings where id='OutletSurveyQuestionID'";
            strQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            string[] strarrQuestionID;

            strarrQuestionID = strQuestionID.Split('|');
            if (Convert.ToInt32((string)Session["EvaluationMasterID"]) == 1)
            {
                strQuestionID = String.Empty;
                strQuestionID = strarrQuestionID[0].ToString();
                strGroupId = "7";
            }
            if (Convert.ToInt32((string)Session["EvaluationMasterID"]) == 2)
            {
                strQuestionID = String.Empty;
                strQuestionID = strarrQuestionID[1].ToString();
               strGroupId = "49";
            }


            strQuery = "select EvaluationQuestionAnswersMasterId as ID,CreatedDate, OutletName as NAME from EvaluationQuestionAnswersMaster,";
            strQuery += "(select Outlet.EvaluationQuestionAnswersMasterId, Outlet.Answers + ' (' + City.Answers + ')' as OutletName from ";
            strQuery += "(select EvaluationQuestionAnswersMasterId, Answers from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersDetails.questionId = " + strQuestionID + ") As Outlet, ";
            strQuery += "(select EvaluationQuestionAnswersMasterId, Answers from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersDetails.questionId = " + strGroupId + ") As City ";
            strQuery += "where Outlet.EvaluationQuestionAnswersMasterId = City.EvaluationQuestionAnswersMasterId) as EvaluationQuestionAnswersDetails ";
            strQuery += "where EvaluationQuestionAnswersMaster.ID = EvaluationQuestionAnswersDetails.EvaluationQuestionAnswersMasterId and EvaluationQuestionAnswersMaster.CreatedDate > '" + Session["minDate"] + "' and EvaluatorID='" + (string)Session["UserId"] + "' and Outletname='" + EscapeSql(ddlOutlet.SelectedValue) + "'";

            DataSet dsGetAllExecutives = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EditExecutive", strQuery);

            ddlOutletDate.DataSource = dsGetAllExecutives;
            ddlOutletDate.DataTextField = "CreatedDate";
            ddlOutletDate.DataValueField = "ID";
            ddlOutletDate.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:btnEdit_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Reopens the evaluation chosen in ddlOutletDate, but only if it belongs to the current
    /// evaluator. Like Page_Load's resume, it loads ratings for the average, flags Session as
    /// editing, shows the executive name, stores the master ID and fills the controls. It then
    /// starts at step 1 instead of the last saved step.
    /// </summary>
    protected void btnEditEvaluation_Click(object sender, EventArgs e)
    {
        try
        {
            Session["SurveyOutletName"] = null;

            strQuery = "select Id,UserId, EvaluationComplete from EvaluationQuestionAnswersMaster where EvaluatorId='" + Session["UserId"] + "' and ID='" + EscapeSql(ddlOutletDate.SelectedValue) + "'";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                int intIncompleteEvaluationId = Convert.ToInt32(ds.Tables[0].Rows[0]["Id"].ToString());

                //Get Rating For Avg Calculation
                strQuery = "select QuestionId as QuestionID, Answers as Rating from EvaluationQuestionAnswersDetails where QuestionId in( select QuestionId from EvaluationQuestionMapping where controlType='StarRating') and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0 and EvaluationQuestionAnswersMasterID=" + intIncompleteEvaluationId + " and EvaluationQuestionAnswersDetails.Answers <> 'NA'";
                DataSet dsRatingData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "RatingData", strQuery);
                if (dsRatingData != null && dsRatingData.Tables.Count > 0)
                {
                    dtRating = dsRatingData.Tables[0];
                    Session["dtRating"] = dtRating;
                    CalculateAverage();
                }

                // The Session flag only shapes the next build. The controls filled below are the
                // ones already built on this request.
                IsEvaluationComplete = false;
                Session["IsEvaluationComplete"] = "0";

                //Get User Name
                strQuery = "Select Name from UserMaster where Id='" + ds.Tables[0].Rows[0]["UserId"].ToString().PadLeft(15, '0') + "'";
                string strExecutiveName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                Session["ExecutiveName"] = strExecutiveName;
                divExecutive.Visible = true;
                lblExecutive.Text = strExecutiveName;
                Session["EvaluationQuestionAnswersMasterID"] = intIncompleteEvaluationId;
                FillData(intEvaluationMasterID, intIncompleteEvaluationId);
                Wizard1.ActiveStepIndex = 1;
                // The index was just set to 1, so the first condition holds and the Not Applicable
                // box is hidden.
                if (Wizard1.ActiveStepIndex <= 1 || Wizard1.ActiveStepIndex >= (Wizard1.WizardSteps.Count - 1))
                {
                    chkNApplicable.Checked = false;
                    chkNApplicable.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:btnEdit_Click()", ex.ToString());
        }
    }


    /// <summary>
    /// Toggles Not Applicable for the current step, taken from Session["StepIndex"] when set and
    /// from the active step otherwise. Ticking disables the step's inputs and validators. Unticking
    /// re-enables them and deletes that step's saved answers if they were stored as "NA". The
    /// master ID used is the field set in OnInit.
    /// </summary>
    protected void chkNApplicable_CheckedChanged(object sender, EventArgs e)
    {
        int intIndex = 0;
        if (Session["StepIndex"] != null)
        {
            intIndex = Convert.ToInt32(Session["StepIndex"]);
        }
        else
        {
            intIndex = Wizard1.ActiveStepIndex;
        }

        EnableDisableWizardControlStep(intEvaluationMasterID, intIndex, chkNApplicable.Checked);

        if (!chkNApplicable.Checked)
        {
            if (Session["EvaluationQuestionAnswersMasterID"] != null)
            {
                intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
            }
            DeleteNotApplicableStepData(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID, intIndex);
        }
    }

    /// <summary>
    /// Enables or disables the inputs, validators and comment boxes of one step. The step is
    /// located by the same RowIndex-to-ParentId numbering as RetriveDataOfWizardControlStep,
    /// without the category remapping. Validators that are not visible are skipped when the page
    /// validates, so a Not Applicable step can be left blank. Unticking clears "NA" from text boxes
    /// and comments so the user starts empty. Always returns true.
    /// </summary>
    public bool EnableDisableWizardControlStep(int EvaluationMasterID, int WizardActiveIndex, bool isNotApplicable)
    {
        string strCategoryOfol = string.Empty;
        string strControlType = string.Empty;
        string strQuestionId = string.Empty;
        string strColumnValue = string.Empty;
        string strParentId = string.Empty;
        bool blnResult = true;
        bool blnIsRequired = false;
        try
        {
            strQuery = "SELECT ROW_NUMBER() OVER (ORDER BY A.ParentId ) AS [RowIndex],A.ParentId from (select distinct Isnull(ParentId,0) as ParentId  from EvaluationQuestionMapping where EvaluationMasterID = " + EvaluationMasterID + ") as A";
            DataSet dsParentIdNo = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);
            string strWorkIndex = System.Convert.ToString(WizardActiveIndex);
            DataRow[] drQ = dsParentIdNo.Tables[0].Select("RowIndex='" + strWorkIndex + "'");
            if (drQ.Length > 0)
            {
                strParentId = drQ[0]["ParentId"].ToString();
            }

            strQuery = "select QuestionHeading,Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " and Isnull(ParentId,0) ='" + strParentId + "'";
            DataSet dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            DataRow[] dr = dsQuestion.Tables[0].Select("ParentId ='" + strParentId + "'");
            if (dr.Length > 0)
            {
                foreach (DataRow drQuestion in dr)
                {
                    #region "Get Control Type"
                    strControlType = Convert.ToString(drQuestion["ControlType"]);
                    #endregion
                    strQuestionId = Convert.ToString(drQuestion["QuestionId"]);
                    if (drQuestion["Required"].ToString().ToUpper() == "TRUE")
                    {
                        blnIsRequired = true;
                    }
                    else
                    {
                        blnIsRequired = false;
                    }
                    // Get Value For relative Control Type
                    switch (strControlType)
                    {
                        #region "DropDownList"
                        case "DropDownList":
                            DropDownList ddlControl = (DropDownList)Wizard1.FindControl("txt_" + strQuestionId);
                            if (ddlControl != null)
                            {
                                if (isNotApplicable)
                                {
                                    ddlControl.Enabled = false;
                                }
                                else
                                {
                                    ddlControl.Enabled = true;
                                }
                            }
                            break;
                        #endregion "DropDownList"
                        #region "Textbox"
                        case "Textbox":
                            TextBox tbControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (tbControl != null)
                            {
                                if (isNotApplicable)
                                {
                                    tbControl.Enabled = false;
                                }
                                else
                                {
                                    tbControl.Enabled = true;
                                    if (tbControl.Text == "NA")
                                    {
                                        tbControl.Text = "";
                                    }
                                   
                                }
                            }
                            break;
                        #endregion "Textbox"
                        #region "Multiline"
                        case "MultiLine":
                            TextBox MultilineControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (MultilineControl != null)
                            {
                                if (isNotApplicable)
                                {
                                    MultilineControl.Enabled = false;
                                }
                                else
                                {
                                    MultilineControl.Enabled = true;
                                    if (MultilineControl.Text == "NA")
                                    {
                                        MultilineControl.Text = "";
                                    }
                                  

                                }
                            }
                            break;
                        #endregion "Multiline"
                        #region "StarRating"
                        case "StarRating":
                            Rating ratingControl = (Rating)Wizard1.FindControl("rating1_" + strQuestionId);
                            if (ratingControl != null)
                            {
                                if (isNotApplicable)
                                {
                                    // A disabled rating is cleared and its row removed from the
                                    // Session table, so it no longer counts in the average.
                                    ratingControl.ReadOnly = true;
                                    if (ratingControl.CurrentRating > 0)
                                    {
                                        ratingControl.CurrentRating = 0;
                                        dtRating = (DataTable)Session["dtRating"];
                                        DataRow[] drRating = dtRating.Select("QuestionID='" + strQuestionId + "'");
                                        if (drRating.Length > 0)
                                        {
                                            dtRating.Rows.Remove(drRating[0]);
                                        }
                                        Session["dtRating"] = dtRating;
                                        CalculateAverage();
                                    }
                                }
                                else
                                {
                                    ratingControl.ReadOnly = false;
                                }
                            }
                            break;
                        #endregion "StarRating"
                        #region "Calender"
                        case "Calender":
                            TextBox tbCalender = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (tbCalender != null)
                            {
                                if (isNotApplicable)
                                {
                                    tbCalender.Enabled = false;
                                }
                                else
                                {
                                    tbCalender.Enabled = true;
                                }
                            }
                            break;
                            #endregion "Calender"
                    }

                    if (blnIsRequired)
                    {
                        RequiredFieldValidator RFV = (RequiredFieldValidator)Wizard1.FindControl("RFV_" + strQuestionId);
                        if (RFV != null)
                        {
                            if (isNotApplicable)
                            {
                                RFV.Visible = false;
                                RFV.IsValid = false;
                            }
                            else
                            {
                                RFV.Visible = true;
                                RFV.IsValid = true;
                            }
                        }
                    }

                    #region "Comment"
                    if (drQuestion["IsComments"].ToString().ToUpper() == "TRUE")
                    {
                        TextBox tbComment = (TextBox)Wizard1.FindControl("txtComment_" + strQuestionId);
                        if (tbComment != null)
                        {
                            if (isNotApplicable)
                            {
                                tbComment.Enabled = false;
                            }
                            else
                            {
                                tbComment.Enabled = true;
                                if (tbComment.Text == "NA")
                                {
                                    tbComment.Text = "";
                                }
                            }
                        }

                        RequiredFieldValidator RFVComment = (RequiredFieldValidator)Wizard1.FindControl("RFVComment_" + strQuestionId);
                        if (RFVComment != null)
                        {
                            if (isNotApplicable)
                            {
                                RFVComment.Visible = false;
                                RFVComment.IsValid = false;
                            }
                            else
                            {
                                RFVComment.Visible = true;
                                RFVComment.IsValid = true;
                            }
                        }
                    }
                    #endregion "Comment"
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:DisableWizardControlStep()", ex.ToString());
        }

        return blnResult;
    }

    /// <summary>
    /// Reports whether a step was saved as Not Applicable. RowIndex numbers the distinct (ParentId,
    /// IsNotApplicable) pairs of saved answers in ParentId order, ignoring comment rows. It
    /// therefore matches the wizard step index only while each earlier step has saved answers of a
    /// single kind. Errors are logged and give false.
    /// </summary>
    private bool IsNotApplicableStep(int EvaluationMasterID, int EvaluationAnswerMasterID, int WizardActiveIndex)
    {
        bool blnResult = false;
        try
        {

            strQuery = "select ROW_NUMBER() OVER (ORDER BY A.ParentId) AS [RowIndex],parentid,IsNotApplicable from (select distinct Isnull(ParentId,0) as parentid,case when EvaluationQuestionAnswersDetails.Answers ='NA' then 1 else 0 End as IsNotApplicable from EvaluationQuestionAnswersDetails,EvaluationQuestionMapping where EvaluationQuestionAnswersDetails.QuestionId = EvaluationQuestionMapping.QuestionId and EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' and EvaluationQuestionMapping.EvaluationMasterID = " + EvaluationMasterID + " and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0 ) as A";
            DataSet dsParentId = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);

            DataRow[] dr = dsParentId.Tables[0].Select("RowIndex ='" + WizardActiveIndex + "' and IsNotApplicable = 1");
            if (dr.Length > 0)
            {
                blnResult = true;
            }
            else
            {
                blnResult = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:IsNotApplicableStep()", ex.ToString());
        }


        return blnResult;
    }

    /// <summary>
    /// Deletes every saved answer of a step that was stored as Not Applicable, comment rows
    /// included. The step is found as in IsNotApplicableStep; if no NA pair sits at that index,
    /// nothing is deleted and false is returned.
    /// </summary>
    private bool DeleteNotApplicableStepData(int EvaluationMasterID, int EvaluationAnswerMasterID, int WizardActiveIndex)
    {
        bool blnResult = false;
        int intStrParentID = 0;
        try
        {

            strQuery = "select ROW_NUMBER() OVER (ORDER BY A.ParentId) AS [RowIndex],parentid,IsNotApplicable from (select distinct Isnull(ParentId,0) as parentid,case when EvaluationQuestionAnswersDetails.Answers ='NA' then 1 else 0 End as IsNotApplicable from EvaluationQuestionAnswersDetails,EvaluationQuestionMapping where EvaluationQuestionAnswersDetails.QuestionId = EvaluationQuestionMapping.QuestionId and EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' and EvaluationQuestionMapping.EvaluationMasterID = " + EvaluationMasterID + " and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0 ) as A";
            DataSet dsParentId = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);

            DataRow[] dr = dsParentId.Tables[0].Select("RowIndex ='" + WizardActiveIndex + "' and IsNotApplicable = 1");

            if (dr.Length > 0)
            {
                intStrParentID = Convert.ToInt32(dr[0]["parentid"]);
                blnResult = true;
                // Comment rows are matched through the part before '_'. For "15_1", CHARINDEX
                // returns 3, and SQL Server's SUBSTRING from position 0 with length 3 returns
                // "15", which joins to question 15's mapping row.
                strQuery = "delete EvaluationQuestionAnswersDetails from EvaluationQuestionAnswersDetails,EvaluationQuestionMapping where case when CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) > 0 then Substring(EvaluationQuestionAnswersDetails.QuestionId,0,CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId)) else EvaluationQuestionAnswersDetails.QuestionId end = EvaluationQuestionMapping.QuestionId and EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' and EvaluationQuestionMapping.EvaluationMasterID = " + EvaluationMasterID + " and Isnull(ParentId,0) = '" + intStrParentID + "'";
                blnResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (blnResult)
                {
                    foreach (DataRow Item in dr)
                    {
                        dsParentId.Tables[0].Rows.Remove(Item);
                    }
                }
            }
            else
            {
                blnResult = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:IsNotApplicableStep()", ex.ToString());
            blnResult = false;
        }


        return blnResult;
    }

    /// <summary>
    /// Clears every control of the question set for a new evaluation and makes all required and
    /// comment validators active again. Calendar fields keep their text; only
    /// Session["CalenderDate"] is reset to now.
    /// </summary>
    private bool ResetData(int EvaluationMasterID)
    {
        bool blnResult = true;
        string strControlType = string.Empty;
        string strQuestionId = string.Empty;
        bool blnIsRequired = false;
        try
        {
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " order by sequence";
            DataSet dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            for (int i = 0; i < dsQuestion.Tables[0].Rows.Count; i++)
            {
                #region "Get Control Type"
                strControlType = Convert.ToString(dsQuestion.Tables[0].Rows[i]["ControlType"]);
                #endregion

                strQuestionId = Convert.ToString(dsQuestion.Tables[0].Rows[i]["QuestionId"]);

                if (dsQuestion.Tables[0].Rows[i]["Required"].ToString().ToUpper() == "TRUE")
                {
                    blnIsRequired = true;
                }
                else
                {
                    blnIsRequired = false;
                }

                // Get Value For relative Control Type
                switch (strControlType)
                {
                    #region "DropDownList"
                    case "DropDownList":
                        DropDownList ddlControl = (DropDownList)Wizard1.FindControl("txt_" + strQuestionId);
                        if (ddlControl != null)
                        {
                            ddlControl.SelectedIndex = 0;
                        }
                        break;
                    #endregion "DropDownList"
                    #region "Radio button"
                    case "RadioButton":
                        RadioButtonList rblControl = (RadioButtonList)Wizard1.FindControl("txt_" + strQuestionId);
                        if (rblControl != null)
                        {
                            rblControl.ClearSelection();
                        }
                        break;
                    #endregion "Radio button"
                    #region "Textbox"
                    case "Textbox":
                        TextBox tbControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (tbControl != null)
                        {
                            tbControl.Text = "";
                        }
                        break;
                    #endregion "Textbox"
                    #region "Multiline"
                    case "MultiLine":
                        TextBox MultilineControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (MultilineControl != null)
                        {
                            MultilineControl.Text = "";
                        }
                        break;
                    #endregion "Multiline"
                    #region "StarRating"
                    case "StarRating":
                        Rating ratingControl = (Rating)Wizard1.FindControl("rating1_" + strQuestionId);
                        if (ratingControl != null)
                        {
                            ratingControl.CurrentRating = 0;
                        }
                        break;
                    #endregion "StarRating"
                    #region "Calender"
                    case "Calender":
                        TextBox tbCalender = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (tbCalender != null)
                        {
                            Session["CalenderDate"] = DateTime.Now;    
                        }
                        break;
                        #endregion "Calender"
                }

                if (blnIsRequired)
                {
                    RequiredFieldValidator RFV = (RequiredFieldValidator)Wizard1.FindControl("RFV_" + strQuestionId);
                    if (RFV != null)
                    {
                        RFV.Visible = true;
                        RFV.IsValid = true;
                    }
                }

                if (dsQuestion.Tables[0].Rows[i]["IsComments"].ToString().ToUpper() == "TRUE")
                {
                    TextBox tbComment = (TextBox)Wizard1.FindControl("txtComment_" + strQuestionId);
                    if (tbComment != null)
                    {
                        tbComment.Text = "";
                    }

                    RequiredFieldValidator RFVComment = (RequiredFieldValidator)Wizard1.FindControl("RFVComment_" + strQuestionId);
                    if (RFVComment != null)
                    {
                        RFVComment.Visible = true;
                        RFVComment.IsValid = true;
                    }
                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:ResetData()", ex.ToString());
        }

        return blnResult;
    }

    /// <summary>
    /// Handles a star rating's Reset button: "btnReset_42" selects rating1_42, sets it to 0 and
    /// runs rating1_Changed. That stores 0 for the question, which still counts in the average,
    /// and, since 0 is at or below the minimum, makes its comment required.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        Button button = sender as Button;
        string id = button.ID;
        string idno = id.Substring(id.IndexOf('_') + 1);

        Rating ratingControl = (Rating)Wizard1.FindControl("rating1_" + idno);
        if (ratingControl != null)
        {
            ratingControl.CurrentRating = 0;
            rating1_Changed(ratingControl, null);
        }
    }

    /// <summary>
    /// Recomputes totals when a summand textbox changes, then moves focus to the textbox whose
    /// QuestionID is one higher: after "txt_31" changes, focus goes to "txt_32" if it exists. A
    /// blank value triggers nothing.
    /// </summary>
    protected void textbox_TextChanged(object sender, EventArgs e)
    {
        try
        {
            TextBox txtSender = (TextBox)sender;
            if (txtSender.Text.Trim() != "")
            {
                string idno = txtSender.ID.Substring(txtSender.ID.IndexOf("_") + 1);
                CalculateTotal(idno);
                TextBox txtTo = (TextBox)Wizard1.FindControl("txt_" + (Convert.ToInt32(idno) + 1));
                if (txtTo != null)
                {
                    txtTo.Focus();
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:textbox_TextChanged()", ex.ToString());
        }
    }

    /// <summary>
    /// Sums the edited question's group into its total. The group is the edited question's
    /// GroupQuestionId; its members are the summands, except any heading listing the edited ID as
    /// "+id+", and the question whose heading lists "+id+" is the total. If 31, 32 and 33 share a
    /// group and question 34's heading lists "+31+", values 10, 20 and 5 write 35 into txt_34.
    /// CalculateGroupTotal then updates any total that lists 34 in turn. Non-numeric text throws
    /// and leaves the total unchanged.
    /// </summary>
    private void CalculateTotal(string TextboxQuestionId)
    {
        string strQuestionId = string.Empty;
        TextBox txtControl = null;
        string strGroupQuestionId = string.Empty;
        decimal decTotal = 0;

        try
        {
            strQuery = "select isnull(GroupQuestionId,'0') as GroupQuestionId from EvaluationQuestionMaster where ID='" + TextboxQuestionId + "'";
            string strQustionid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            strEvaluationMasterID = (string)Session["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required,DataType,isnull(GroupQuestionId,'0') as GroupQuestionId from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + intEvaluationMasterID + " and  GroupQuestionId = '" + strQustionid + "' and  QuestionHeading not like '%+" + TextboxQuestionId + "+%'   order by sequence";
            DataSet dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            if (dsQuestion.Tables[0].Rows.Count > 0)
            {
                strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required,DataType,isnull(GroupQuestionId,'0') as GroupQuestionId from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + intEvaluationMasterID + " and  QuestionHeading like '%+" + TextboxQuestionId + "+%'  order by sequence";
                DataSet dsTFunction = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
             
                // dsTFunction already holds only matching headings; the first one is taken as the
                // total question.
                DataRow[] questionRows = dsTFunction.Tables[0].Select("QuestionHeading like '%+" + TextboxQuestionId + "+%'");
                if (questionRows.Length > 0)
                {
                    strQuestionId = questionRows[0]["QuestionId"].ToString();
                }

                if (strQuestionId.Length > 0)
                {
                    txtControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                }

                decTotal = 0;
                for (int i = 0; i < dsQuestion.Tables[0].Rows.Count; i++)
                {
                    TextBox tb = (TextBox)Wizard1.FindControl("txt_" + dsQuestion.Tables[0].Rows[i]["QuestionID"].ToString());
                    // Blank summands are skipped rather than counted as zero, so they do not make
                    // Convert.ToDecimal throw.
                    if (tb != null && tb.Text.Trim() != "")
                    {
                        decTotal = decTotal + Convert.ToDecimal(tb.Text);
                    }
                }

                if (txtControl != null)
                {
                    txtControl.Text = Convert.ToString(decTotal);
                }

                CalculateGroupTotal(strQuestionId);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:CalculateTotal()", ex.ToString());
        }

    }



    /// <summary>
    /// Handles the second level of totals. It finds questions whose heading lists the given ID as
    /// "+id+", reads the IDs listed after '|' and sums their textboxes. "Grand|{+34+40+}" is parsed
    /// by dropping the braces, turning '+' into ',' and trimming the outer commas, giving "34,40";
    /// with 35 and 15 in those boxes, the total is 50.
    /// </summary>
    private void CalculateGroupTotal(string TextboxQuestionId)
    {
        string strQuestionId = string.Empty;
        TextBox txtControl = null;
        string strGroupQuestionId = string.Empty;
        decimal decTotal = 0;

        try
        {
            strEvaluationMasterID = (string)Session["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required,DataType,isnull(GroupQuestionId,'0') as GroupQuestionId from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + intEvaluationMasterID + "  and  QuestionHeading like '%+" + TextboxQuestionId + "+%'   order by sequence";
            DataSet dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            if (dsQuestion.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsQuestion.Tables[0].Rows.Count; i++)
                {
                    string HeadNme = dsQuestion.Tables[0].Rows[i]["QuestionHeading"].ToString();
                    // The listed IDs go straight into an IN (...) list, so only numeric IDs may
                    // sit between the '+' signs of such a heading.
                    string strRefVal = HeadNme.Substring(HeadNme.IndexOf("|") + 1).Replace("{", "");
                    strRefVal = strRefVal.Replace("}", "");
                    strRefVal = strRefVal.Replace("+", ",");
                    strRefVal = strRefVal.Substring(1, strRefVal.Length - 2);


                    strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required,DataType,isnull(GroupQuestionId,'0') as GroupQuestionId from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + intEvaluationMasterID + " and  QuestionId in(" + strRefVal + ")  order by sequence";
                    DataSet dsQuestion1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

                    DataRow[] questionRows = dsQuestion.Tables[0].Select("QuestionHeading like '%+" + TextboxQuestionId + "+%'");
                    if (questionRows.Length > 0)
                    {
                        strQuestionId = questionRows[0]["QuestionId"].ToString();
                    }

                    if (strQuestionId.Length > 0)
                    {
                        txtControl = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                    }

                    decTotal = 0;
                    for (int j = 0; j < dsQuestion1.Tables[0].Rows.Count; j++)
                    {
                        TextBox tb = (TextBox)Wizard1.FindControl("txt_" + dsQuestion1.Tables[0].Rows[j]["QuestionID"].ToString());
                        if (tb != null && tb.Text.Trim() != "")
                        {
                            decTotal = decTotal + Convert.ToDecimal(tb.Text);
                        }
                    }


                }

                // With exactly one heading referencing the ID, this writes that heading's sum into
                // its question's textbox.
                if (txtControl != null)
                {
                    txtControl.Text = Convert.ToString(decTotal);
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletSurveyDetails.aspx.cs:CalculateTotal()", ex.ToString());
        }

    }
    #endregion "Events"
}
