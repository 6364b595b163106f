/*
 * Builds a multi-step evaluation questionnaire at runtime from question rows and stores the
 * evaluator's answers step by step under one answers header. OnInit checks the userid and password
 * query-string values and rebuilds every WizardStep on each request; Page_Load then resumes an
 * unfinished or same-day outlet evaluation, or clears the form. Next and Finish (and Previous,
 * only for a not-applicable step) collect the active step through RetriveDataOfWizardControlStep
 * and persist it with Save, and Finish marks the header complete. Controls are found again by IDs
 * built from the question id. State between requests lives in Session, chiefly
 * EvaluationQuestionAnswersMasterID, dtRating, IsEvaluationComplete and StepIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;
using AjaxControlToolkit;

public partial class EvaluationDetails : System.Web.UI.Page
{
    /// <summary>
    /// Set to the matched user's id by IsAuthorizedUser; Save reads the evaluator id from
    /// Session["UserId"] through its own local of the same name instead.
    /// </summary>
    string strLoginId = string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;
    string username = string.Empty;
    string strQuery = string.Empty;
    /// <summary>
    /// Every query on the page runs through this helper with the ConnectionString app setting.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Used for its WriteToLog calls, which record queries and caught exceptions.
    /// </summary>
    Export exp = new Export();
    private double doubleAvgValue;
    private int intSteps;
    private int selectedRating;
    private bool flag;
    private bool IsValid;
    /// <summary>
    /// Mirrors Session["IsEvaluationComplete"] ("1" true, "0" false); CreateDynamicWizardControl
    /// reads the session copy and sets isEdit to its negation, so the field and the session entry
    /// are changed together throughout the page.
    /// </summary>
    private bool IsEvaluationComplete = true;
    string strEvaluationMasterID = string.Empty;
    /// <summary>
    /// Falls back to 1 whenever the EvaluationMasterID query-string value is missing or empty;
    /// OnInit sets it before Page_Load and the event handlers run, and all of them share this page
    /// instance for the request.
    /// </summary>
    int intEvaluationMasterID = 1;
    string strEvaluationToolExecutiveQuestionID = string.Empty;
    string strEvaluationQuestionAnswersMasterID = string.Empty;
    /// <summary>
    /// True while an existing answers header is being shown; it makes CreateDynamicWizardControl
    /// prefill each control it builds from the stored answers.
    /// </summary>
    bool isEdit = false;
    /// <summary>
    /// Id of the answers header row being edited; it stays 0 until it is read back from
    /// Session["EvaluationQuestionAnswersMasterID"], which most methods do just before using it.
    /// </summary>
    int intEvaluationQuestionAnswersMasterID = 0;
    bool button1WasClicked = false;
    /// <summary>
    /// Holds one row per rated question (QuestionID, Rating as text) for the running average; the
    /// copy under Session["dtRating"] is what carries between requests, and this field is only the
    /// working reference.
    /// </summary>
    DataTable dtRating = new DataTable();
    string strMinDate = string.Empty;
    string strMinRatingValue = string.Empty;
    string strOutletId = string.Empty;
    /// <summary>
    /// Setting that names the question ids answered from the query string instead of by the user:
    /// either one id, or two comma-separated ids where the first takes OutletId and the second
    /// takes OrderId.
    /// </summary>
    string strOutletProfileSurveyOutletOrderQuestionId = string.Empty;
    /// <summary>
    /// Outlet question id taken from that setting; a setting of "12,13" gives "12".
    /// </summary>
    string strOutletQuestionId = string.Empty;

    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted T-SQL literal, for example it's
    /// becomes it''s; null is returned unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs after OnInit has built the steps. On every request it hides the start step's Next
    /// button, gives dtRating its two columns and caches two settings in Session; on the first
    /// request it resumes an answers header for this evaluator when one qualifies, or clears the
    /// form, and on postbacks it only toggles the Previous button for outlet visits.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The start step's own Next button is hidden again on every request, postbacks included.
        Button btnFinish = (Button)Wizard1.FindControl("StartNavigationTemplateContainerID").FindControl("StepNextButton");
        btnFinish.Visible = false;
        // The field is a new empty table on each request; these columns let rating1_Changed fall
        // back to it when Session holds no table yet.
        dtRating.Columns.Add("QuestionID");
        dtRating.Columns.Add("Rating");

        //To get minimum visit date
        strQuery = "select name from settings where id='EvaluationClosureDate'";
        // Session["minDate"] is used by btnEdit_Click and ddlExecutive_SelectedIndexChanged as the
        // lower bound for CreatedDate when listing evaluations that can still be edited.
        strMinDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        Session["minDate"] = strMinDate;

        //To get Minimum Rating Value
        strQuery = "select name from settings where id='EvaluationMinRatingValue'";
        strMinRatingValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        // rating1_Changed reads this value to decide when a low rating makes a comment mandatory,
        // using 2 when the session entry is missing.
        Session["MinRatingValue"] = strMinRatingValue;
        if (!IsPostBack)
        {
            // Presume a brand-new evaluation until a resumable header is found below.
            IsEvaluationComplete = true;
            Session["IsEvaluationComplete"] = "1";
            try
            {
                strQuery = "select name from settings where id='OutletProfileSurveyOutletOrderQuestionId'";
                strOutletProfileSurveyOutletOrderQuestionId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // An empty setting skips outlet handling here, so strOutletId stays empty even
                // when OutletId is in the query string.
                if (strOutletProfileSurveyOutletOrderQuestionId != "")
                {
                    strOutletQuestionId = strOutletProfileSurveyOutletOrderQuestionId;
                    if(strOutletProfileSurveyOutletOrderQuestionId.Trim().Contains(','))
                    {
                        string[] vs = strOutletProfileSurveyOutletOrderQuestionId.Split(',');
                        // Only an exact two-part value is split; "12,13" makes the outlet question
                        // "12", and the second part is treated as the order question by Save and
                        // RetriveDataOfWizardControlStep.
                        if(vs.Length==2)
                        {
                            strOutletQuestionId = vs[0].ToString();
                        }
                    }
                    if (Request.QueryString.AllKeys.Contains("OutletId"))
                    {
                        strOutletId = Request.QueryString["OutletId"].ToString();
                    }
                   
                }
                // The queries below use intEvaluationMasterID, which OnInit already parsed from
                // this same value.
                strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];

                // Finds the header to resume for the signed-in evaluator: with OutletId, a header
                // created today whose outlet-question answer equals that outlet; without it, any
                // header still marked incomplete.
                strQuery = "select Id,UserId, EvaluationComplete from EvaluationQuestionAnswersMaster where EvaluatorId='" + Session["UserId"] + "' ";
                if (Request.QueryString.AllKeys.Contains("OutletId"))
                {
                    // The outlet question id is wrapped in quotes as a single list item, so one id
                    // is matched; the outlet id itself goes through SqlText.
                    strQuery += " and EvaluationQuestionAnswersMaster.id in"+
                        "(select distinct EvaluationQuestionAnswersMasterID from EvaluationQuestionAnswersDetails where EvaluationMasterID = " + intEvaluationMasterID + " and QuestionID in('" + strOutletQuestionId + "')" +"  and Answers = '" + SqlText(strOutletId) + "' )";
                    strQuery += " " +
                        "and cast(EvaluationQuestionAnswersMaster.CreatedDate as date) = cast(getdate() as date)";
                }
                else
                {
                    // Without an outlet, any incomplete header of this evaluator is resumed,
                    // whatever its date.
                    strQuery += " and EvaluationComplete = 0";
                }

                exp.WriteToLog("EvaluationDetails.aspx.cs:Page_Load()", strQuery);
                DataSet dsLastEvaluation = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
                // Only the first returned row is used; the query has no ORDER BY, so when several
                // headers qualify, which one is resumed depends on the database.
                if (dsLastEvaluation != null && dsLastEvaluation.Tables[0].Rows.Count > 0)
                {
                    int lastEvaluationID = Convert.ToInt32(dsLastEvaluation.Tables[0].Rows[0]["Id"].ToString());
                    string strIsEvaluationComplete = dsLastEvaluation.Tables[0].Rows[0]["EvaluationComplete"].ToString();
                    //Fill Rating Table
                    strQuery = "select QuestionId as QuestionID, Answers as Rating from EvaluationQuestionAnswersDetails where QuestionId in(" +
                    " select QuestionId from EvaluationQuestionMapping where controlType='StarRating') and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0" +
                    " and EvaluationQuestionAnswersMasterID=" + lastEvaluationID + " and EvaluationQuestionAnswersDetails.Answers <> 'NA'";

                    // Rebuilds the running-average table from this header's StarRating answers,
                    // leaving out comment rows (ids containing an underscore, such as 27_1) and
                    // answers saved as NA.
                    DataSet dsRating = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "RatingData", strQuery);
                    if (dsRating != null && dsRating.Tables.Count > 0)
                    {
                        // The database table replaces the empty field table; the average is only
                        // shown when at least one rated answer exists.
                        dtRating = dsRating.Tables[0];
                        if (dtRating.Rows.Count > 0)
                        {
                            Session["dtRating"] = dtRating;
                            CalculateAverage();
                        }
                    }

                    //Fill Last Executive Visited
                    strQuery = "Select Name from UserMaster where Id='" + dsLastEvaluation.Tables[0].Rows[0]["UserId"].ToString().PadLeft(15, '0') + "'";
                    // The header's UserId is left-padded with zeros to 15 characters before
                    // matching UserMaster.Id, so 42 is looked up as 000000000000042.
                    string strExecutiveName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    Session["ExecutiveName"] = strExecutiveName;
                    divExecutive.Visible = true;
                    lblExecutive.Text = strExecutiveName;

                    //Fill Last Non-Submited Value
                    Session["EvaluationQuestionAnswersMasterID"] = lastEvaluationID;
                    // Pushes the saved answers into the controls OnInit already created; saved
                    // ratings are replayed through rating1_Changed, which keeps the average
                    // current.
                    FillData(intEvaluationMasterID, lastEvaluationID);
                   exp.WriteToLog("Page_Load()", "after Filldata Function call line no 138");
                    // Flags the form as an edit so the next request's CreateDynamicWizardControl
                    // prefills controls while building them.
                    IsEvaluationComplete = false;
                    Session["IsEvaluationComplete"] = "0";


                    //To Set Active Step Index
                    strQuery = "select isnull(ParentId,0) from EvaluationQuestionMapping" +
                        " where QuestionId in(select max(cast(QuestionId as int)) from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID = " + lastEvaluationID + " and CHARINDEX('_',QuestionId) = 0";
                    // The step query takes the ParentId of the highest numeric question id
                    // answered in this header (cast to int, comment rows excluded); for outlet
                    // visits the outlet and order questions are also excluded so their automatic
                    // answers do not decide the step.
                    if (Request.QueryString.AllKeys.Contains("OutletId"))
                    {
                        strQuery+=" and case when CHARINDEX('_',QuestionId) = 0 then QuestionId else SUBSTRING(QuestionId, 0, CHARINDEX('_',QuestionId)) end not in(" + strOutletProfileSurveyOutletOrderQuestionId + ")";
                    }
                    strQuery +=") and EvaluationMasterId=" + intEvaluationMasterID + "";

                    string strParentId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    // An empty result leaves the wizard on its current step.
                    if (strParentId != "")
                    {
                        // The step is taken as ParentId plus one; a last answer under ParentId 3
                        // reopens step 4.
                        Wizard1.ActiveStepIndex = Convert.ToInt32(strParentId) + 1;
                        // The not-applicable checkbox is offered only on steps after index 1 and
                        // before the last one; with 6 steps only indexes 2 to 4 show it.
                        if (Wizard1.ActiveStepIndex > 1 && Wizard1.ActiveStepIndex < (Wizard1.WizardSteps.Count - 1))
                        {
                            chkNApplicable.Visible = true;
                            // chkNApplicable_CheckedChanged reads Session["StepIndex"] to know
                            // which step the checkbox applies to.
                            Session["StepIndex"] = Wizard1.ActiveStepIndex;
                            // IsNotApplicableStep reports whether this step's saved answers were
                            // stored as NA; if so the box is ticked and the step's controls
                            // disabled.
                            bool IsnotApplicable = IsNotApplicableStep(intEvaluationMasterID, lastEvaluationID, (Convert.ToInt32(strParentId) + 1));
                            if (IsnotApplicable)
                            {
                                chkNApplicable.Checked = true;
                                // Called directly with null arguments; with the box ticked it only
                                // disables the step's controls and validators and deletes nothing.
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

                    // A same-day outlet evaluation that is already complete reopens on step 1 with
                    // Previous hidden, so the start step cannot be reached.
                    if (Request.QueryString.AllKeys.Contains("OutletId") && strIsEvaluationComplete.ToLower() == "true")
                    {
                        Wizard1.ActiveStepIndex = 1;
                        if (Wizard1.ActiveStepIndex == 1)
                        {
                            Button btnStepCanceld = (Button)Wizard1.FindControl("StepNavigationTemplateContainerID").FindControl("StepPreviousButton");
                            btnStepCanceld.Visible = false;

                        }
                        else
                        {
                            Button btnStepCanceld = (Button)Wizard1.FindControl("StepNavigationTemplateContainerID").FindControl("StepPreviousButton");
                            btnStepCanceld.Visible = true;
                        }
                    }
                }
                else
                {
                    // No header qualifies: an empty rating table and a null header id make Save on
                    // step 1 insert a new header.
                    Session["dtRating"] = dtRating;
                    Session["IsEvaluationComplete"] = "1";
                    Session["CalenderDate"] = DateTime.Today;
                    Session["EvaluationQuestionAnswersMasterID"] = null;
                    // ResetData empties every built control and shows all validators again.
                    ResetData(intEvaluationMasterID);

                    // Outlet visits skip the start step and open on step 1, provided at least two
                    // steps exist.
                    if (Request.QueryString.AllKeys.Contains("OutletId") && Wizard1.WizardSteps.Count > 1)
                    {
                        Wizard1.ActiveStepIndex = 1;
                        if (Wizard1.ActiveStepIndex == 1)
                        {
                            Button btnStepCanceld = (Button)Wizard1.FindControl("StepNavigationTemplateContainerID").FindControl("StepPreviousButton");
                            btnStepCanceld.Visible = false;
                            
                        }
                        else
                        {
                            Button btnStepCanceld = (Button)Wizard1.FindControl("StepNavigationTemplateContainerID").FindControl("StepPreviousButton");
                            btnStepCanceld.Visible = true;
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the page still renders with whatever state was set
                // before it.
                exp.WriteToLog("EvaluationDetails.aspx.cs:Page_Load()", ex.ToString());
            }
                       
        }
        else
        {
            // On postbacks Page_Load runs before the Next or Previous handler, so the step index
            // checked here is still the one restored from the previous request.
            if (Request.QueryString.AllKeys.Contains("OutletId") && Wizard1.WizardSteps.Count > 1)
            {
                // ActiveStepIndex + 1 == 1 holds only when the restored index is 0; every other
                // step shows Previous.
                if (Wizard1.ActiveStepIndex + 1 == 1)
                {
                    Button btnStepCanceld = (Button)Wizard1.FindControl("StepNavigationTemplateContainerID").FindControl("StepPreviousButton");
                    btnStepCanceld.Visible = false;

                }
                else
                {
                    Button btnStepCanceld = (Button)Wizard1.FindControl("StepNavigationTemplateContainerID").FindControl("StepPreviousButton");
                    btnStepCanceld.Visible = true;
                }
            }
        }       
    }
    /// <summary>
    /// Runs before view state is loaded, which is why the steps are rebuilt here on every request:
    /// controls created later would miss their posted values and events. Access needs both userid
    /// and password in the query string; otherwise the wizard is hidden and an error shown.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        if (Request.QueryString.AllKeys.Contains("password") && Request.QueryString.AllKeys.Contains("userid"))
        {
            IsValid = IsAuthorizedUser();
        }
        else
        {
            // The session login id is read, but IsValid stays false, so the wizard is hidden below
            // as well.
            strLoginId = (string)Session["LoginId"];
            divErrorMsg.Visible = true;
            lblErrorMsg.Text = "Invalid Credential";
            Wizard1.Visible = false;
            divMsg.Visible = false;
        }

        // IsValid is true only when IsAuthorizedUser matched a user row.
        if (IsValid)
        {
            divMsg.Visible = true;
            // Parsed here because CreateDynamicWizardControl needs the evaluation id before
            // Page_Load runs.
            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {                
                intEvaluationMasterID = 1;
            }
            else
            {
                // A non-numeric EvaluationMasterID makes Convert.ToInt32 throw here, and nothing
                // in this method catches it.
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }
            if (Request.QueryString.AllKeys.Contains("OutletId"))
            {
                strOutletId = Request.QueryString["OutletId"].ToString();
            }
            // Steps have to be rebuilt with the same question order and IDs on each request for
            // posted values and the dynamically attached event handlers to match up.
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
    /// Maps a step to a CSS class by comparing its position with the active step: with step 2
    /// active, step 1 gives prevStep, 2 currentStep and 3 nextStep. Anything that is not a
    /// WizardStep gives an empty string.
    /// </summary>
    protected string GetClassForWizardStep(object wizardStep)
    {
        WizardStep step = wizardStep as WizardStep;
        if (step == null)
        {
            return "";
        }

        // A step not in the collection gets IndexOf -1 and so is classed prevStep.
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
    /// Reads this evaluation's questions in sequence order and turns them into WizardSteps:
    /// consecutive questions with the same ParentId share one step, each step holding one HtmlTable
    /// with a label row and an input row per question. Every input gets an ID derived from its
    /// question id, which is how the read, fill, reset and enable methods find it later. When a
    /// header is being edited, each control is prefilled from that header's stored answers as it is
    /// created.
    /// </summary>
    public void CreateDynamicWizardControl(int EvaluationMasterID)
    {
        DataSet ds = new DataSet();
        DataSet dsHistory = new DataSet();
        DataSet dsStepData = new DataSet();
        string questionId = string.Empty, parentId = string.Empty, parentId1 = string.Empty;


        string strControlName = string.Empty;
        bool isIsMandatory = false;
        bool IsSmallSection = false;

        string strIsEvaluationComplete = string.Empty;

        try
        {
            // Session "1" or a missing value means complete; "0" means an edit is in progress.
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

            // The evaluation name becomes the page heading.
            strQuery = "select Name from EvaluationMaster where Id =" + EvaluationMasterID + "  ";
            string strHeader = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            lblMsg.Text = strHeader;

            if (Request.QueryString.AllKeys.Contains("OutletId"))
            {
                strOutletId = Request.QueryString["OutletId"].ToString();
            }
            // The executive question is handled apart: its list is users, and its answer is stored
            // as the header's UserId rather than a detail row.
            strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";
            strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            strQuery = "select name from settings where id='OutletProfileSurveyOutletOrderQuestionId'";
            strOutletProfileSurveyOutletOrderQuestionId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // Unlike Page_Load, a single-id setting is taken whole here, while a comma list with
            // other than two parts leaves the outlet question empty.
            if (strOutletProfileSurveyOutletOrderQuestionId.Trim().Contains(','))
            {
                string[] vs = strOutletProfileSurveyOutletOrderQuestionId.Split(',');
                if (vs.Length == 2)
                {
                    strOutletQuestionId = vs[0].ToString();
                }
            }
            else
            {
                strOutletQuestionId = strOutletProfileSurveyOutletOrderQuestionId;
            }
            strQuery = "";
            // Looks for an existing answers header for this evaluation; outlet visits narrow it to
            // today's header whose outlet answer equals the OutletId. A non-empty result forces
            // edit mode and overwrites the session header id, whatever IsEvaluationComplete said.
            strQuery = strQuery + "select distinct EvaluationQuestionAnswersMasterID from EvaluationQuestionAnswersDetails,EvaluationQuestionAnswersMaster where EvaluationQuestionAnswersDetails.EvaluationQuestionAnswersMasterID = EvaluationQuestionAnswersMaster.Id and EvaluationQuestionAnswersDetails.EvaluationMasterID = " + EvaluationMasterID + "  ";
            if (Request.QueryString.AllKeys.Contains("OutletId"))
            {
                strQuery = strQuery + " and QuestionID in('" + strOutletQuestionId + "')" +
                    "  and Answers = '" + SqlText(strOutletId) + "' and cast(EvaluationQuestionAnswersMaster.CreatedDate as date) = cast(getdate() as date)";
            }
            string strExistingAnswersMasterID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (strExistingAnswersMasterID.Length > 0)
            {
                Session["EvaluationQuestionAnswersMasterID"] = strExistingAnswersMasterID;
                isEdit = true;
            }
            // The questions query leaves out the outlet and order questions: the setting is placed
            // raw in NOT IN, so "12,13" excludes both ids, and their answers come from the query
            // string instead.
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required,IsAttachment from EvaluationQuestionMaster,EvaluationQuestionMapping where" +
                " EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID;
            if (strOutletProfileSurveyOutletOrderQuestionId!="")
            {
                strQuery = strQuery + " and QuestionId not in(" + strOutletProfileSurveyOutletOrderQuestionId + ")";
            }
            strQuery = strQuery + " order by sequence";
            DataSet dsControls = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            // Loads the header row and all its detail rows once, so each control below can look up
            // its own answer; with no header id in Session the id stays 0 and both tables come
            // back empty.
            if (isEdit)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] !=  null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }
                strQuery = "select * from EvaluationQuestionAnswersMaster where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                dsHistory = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

                // Later code reads detail rows by position: index 3 as the answer, 5 as the
                // comma-separated attachment names and 0 as the row id, so the column order of
                // EvaluationQuestionAnswersDetails matters.
                strQuery = "select * from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' order by QuestionId";
                dsStepData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            }
            else
            {
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }
                strQuery = "select * from EvaluationQuestionAnswersMaster where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                dsHistory = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

                strQuery = "select * from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' order by QuestionId";
                dsStepData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            }
            
            // The first step and table exist before the loop so the first question has somewhere
            // to go.
            WizardStep varWizardStep = new WizardStep();

            HtmlTable wizstepHtmlTable = new HtmlTable();

            for (int i = 0; i < dsControls.Tables[0].Rows.Count; i++)
            {
                // parentId holds the previous row's ParentId and parentId1 the current one; a
                // change starts a new step. With ParentIds 0,0,1 the first two questions share a
                // step and the third opens the next.
                if (i == 0)
                {
                    parentId = "";
                  parentId1 = "0";
                }
                else
                {
                    parentId = Convert.ToString(dsControls.Tables[0].Rows[i - 1]["ParentId"]);
                    parentId1 = Convert.ToString(dsControls.Tables[0].Rows[i]["ParentId"]);
                }
                // A fresh DataSet per question keeps one question's list from carrying into the
                // next; questions with no DataValue bind to this empty set.
                ds = new DataSet();

                if (i > 0)
                {
                    if (parentId != parentId1)
                    {
                        varWizardStep = new WizardStep();
                        wizstepHtmlTable = new HtmlTable();
                    }
                }
                // Required is compared as upper-cased text, so "True" and "TRUE" both count.
                if (dsControls.Tables[0].Rows[i]["Required"].ToString().ToUpper() == "TRUE")
                {
                    isIsMandatory = true;
                }
                else
                {
                    isIsMandatory = false;
                }

                HtmlTableRow trCell;

                trCell = new HtmlTableRow();
                // DataValue describes where a list control gets its items and ControlType picks
                // the control; an empty DataValue skips the list-loading region.
                questionId = Convert.ToString(dsControls.Tables[0].Rows[i]["DataValue"]);
                strControlName = Convert.ToString(dsControls.Tables[0].Rows[i]["ControlType"]);

                #region Fill Values from DataBase
                if (!string.IsNullOrEmpty(questionId))
                {
                    // A braced DataValue holds bracketed parts, e.g. {[Area.Id],[Area.Name],[where
                    // Type='AREA'],[],[]}: the outer braces are cut off, the text is split on
                    // "],[", and the leading "[" and trailing "]" are removed, giving Area.Id,
                    // Area.Name, where Type='AREA' and two empty parts.
                    if (questionId.Contains('{'))
                    {
                        questionId = questionId.Substring(1, questionId.Length - 2);
                        string[] sub_controlnames = questionId.Split(new string[] { "],[" }, StringSplitOptions.None);

                        if (sub_controlnames.Length > 0)
                        {
                            sub_controlnames[0] = sub_controlnames[0].ToString().Replace("[", "");
                            sub_controlnames[sub_controlnames.Length - 1] = sub_controlnames[sub_controlnames.Length - 1].ToString().Replace("]", "");

                            // A non-empty first part means the list comes from a table; otherwise
                            // the fifth part may hold literal items. Too few parts makes the index
                            // lookups throw, which the outer catch logs and which stops the
                            // remaining questions being built.
                            if (sub_controlnames[0].ToString().Trim() != "")
                            {
                                if (dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                                {
                                    // The table name is the text before the first '.' of the first
                                    // part, and the third part is pasted straight after the FROM
                                    // list, so it has to begin with WHERE for the following "and"
                                    // to fit. The 'AREA' case keeps only areas mapped to users
                                    // returned by fnGetUserChildren for the current user, and
                                    // turns on IsSmallSection.
                                    if (sub_controlnames[2].ToString().Contains("'AREA'"))
                                    {
                                        strQuery = "select " + sub_controlnames[0].ToString() + " as ID,"
                                       + sub_controlnames[1].ToString() + " as NAME from "
                                        + sub_controlnames[0].ToString().Substring(0, sub_controlnames[0].ToString().IndexOf('.'))
                                         + ",(select distinct UserAreaId from UserAreaMapping,(select UserCode from fnGetUserChildren('" + Session["UserId"] + "')) As Users where UserAreaMapping.UserId = Users.UserCode) as UserArea " + sub_controlnames[2].ToString() +
                                        " and " + sub_controlnames[0].ToString() + " = UserArea.UserAreaId " +
                                        " Order by " + sub_controlnames[1].ToString();
                                        IsSmallSection = true;
                                    }
                                    else if (sub_controlnames[2].ToString().ToUpper().Contains("FNGETCUSTOMERSONLY"))
                                    {
                                        strQuery = "SELECT " + sub_controlnames[0].ToString() + " as ID," + sub_controlnames[1].ToString() + " as NAME" +
                                 " FROM pcustomer,(select distinct customerid as CustId from fnGetCustomersOnly('" + Session["UserId"] + "')) as Customers" +
                                 " where customerId = CustId and pcustomer.isactive='1' ORDER BY name";
                                        IsSmallSection = false;
                                    }
                                    else
                                    {
                                        // Example: parts Area.Id, Area.Name and where IsActive=1
                                        // give "select Area.Id as ID,Area.Name as NAME from Area
                                        // where IsActive=1 Order by Area.Name". A first part with
                                        // no '.' makes Substring throw, ending the build in the
                                        // catch.
                                        strQuery = "select " + sub_controlnames[0].ToString() + " as ID,"
                                        + sub_controlnames[1].ToString() + " as NAME from "
                                        + sub_controlnames[0].ToString().Substring(0, sub_controlnames[0].ToString().IndexOf('.'))
                                        + " " + sub_controlnames[2].ToString() + " Order by " + sub_controlnames[1].ToString();
                                        IsSmallSection = false;
                                    }


                                    ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                                else
                                {
                                    // The executive list shows type '2' users under the current
                                    // user, each name followed by their latest evaluation date in
                                    // parentheses as dd-Mon-yyyy;
                                    // dropdownlist_SelectedIndexChanged cuts the text at '(' to
                                    // recover the plain name.
                                    strQuery = "select distinct UserMaster.ID as ID,UserMaster.NAME + ' ' + isnull( ModifiedDate,'') as NAME" +
                                        " from (select UserMaster.ID as ID,UserMaster.NAME from UserMaster where UserMaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + Session["UserId"] + "'))) as USERMASTER " +
                                        "Left join (select UserId,'(' + REPLACE(CONVERT(CHAR(11), Max(CreatedDate), 106),' ','-')+')' as ModifiedDate from EvaluationQuestionAnswersMaster group by UserId) as eqam on UserMaster.Id = eqam.UserId " +
                                        " Order by NAME";
                                    ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                    IsSmallSection = false;
                                }
                            }
                            else if (sub_controlnames[4].ToString().Trim() != "")
                            {
                                string[] subarray = sub_controlnames[4].ToString().Trim().Split(':');
                                string[] subarray_string = sub_controlnames[4].ToString().Trim().Split('|');

                                if (subarray.Length > 0 && sub_controlnames[4].ToString().Trim().Contains(":"))
                                {
                                    DataTable dt2 = new DataTable();
                                    dt2.Columns.Add("ID", typeof(string));
                                    dt2.Columns.Add("NAME", typeof(string));
                                    for (int j = 0; j < subarray.Length; j++)
                                    {
                                        dt2.Rows.Add(subarray[j].ToString(), subarray[j].ToString());
                                    }
                                    ds.Tables.Add(dt2);
                                    IsSmallSection = false;
                                }

                                else if (subarray_string.Length > 0 && sub_controlnames[4].ToString().Trim().Contains("|"))
                                {
                                    DataTable dt2 = new DataTable();
                                    dt2.Columns.Add("ID", typeof(string));
                                    dt2.Columns.Add("NAME", typeof(string));
                                    for (int j = 0; j < subarray_string.Length; j++)
                                    {
                                        dt2.Rows.Add(subarray_string[j].ToString(), subarray_string[j].ToString());
                                    }
                                    ds.Tables.Add(dt2);
                                    IsSmallSection = false;
                                }
                            }
                        }
                    }
                }
                #endregion
                trCell = new HtmlTableRow();
                trCell.EnableViewState = true;
                trCell.Attributes.Add("runat", "server");
                HtmlTableCell tdA = new HtmlTableCell();
                HtmlTableCell tdB = new HtmlTableCell();
                // Cell IDs use the loop index, so they change when questions are added or
                // reordered.
                tdB.ID = "tblCell_" + i;
                tdB.Align = "Left";
                Label lbl = new Label();
                lbl.ID = "lbl" + i;

                #region Seeting Header and Question Text
                // Header1 and Header2 rows are centred section titles with their own CSS classes;
                // every other control type gets its heading followed by " :".
                switch (strControlName)
                {
                    case "Header1":
                        lbl.Text = dsControls.Tables[0].Rows[i]["QuestionHeading"].ToString() + " ";
                        lbl.CssClass = "tblLabel2";
                        lbl.EnableViewState = true;
                        lbl.Attributes.Add("runat", "server");
                        tdB.Align = "Center";
                        tdB.Controls.Add(lbl);
                        break;
                    case "Header2":
                        lbl.Text = dsControls.Tables[0].Rows[i]["QuestionHeading"].ToString() + " ";
                        lbl.CssClass = "tblLabel3";
                        lbl.EnableViewState = true;
                        lbl.Attributes.Add("runat", "server");
                        tdB.Align = "Center";
                        tdB.Controls.Add(lbl);
                        break;
                    default:
                        lbl.Text = dsControls.Tables[0].Rows[i]["QuestionHeading"].ToString() + " :";
                        lbl.CssClass = "tblLabel1";
                        lbl.EnableViewState = true;
                        lbl.Attributes.Add("runat", "server");
                        tdB.Controls.Add(lbl);
                        break;
                }
                #endregion
                // A description pushes the heading into its own row first, and the description
                // text then takes the label cell of the next row.
                if (dsControls.Tables[0].Rows[i]["Descreption"].ToString() != "")
                {
                    trCell.Cells.Add(tdB);
                    wizstepHtmlTable.Rows.Add(trCell);

                    trCell = new HtmlTableRow();
                    trCell.EnableViewState = true;
                    trCell.Attributes.Add("runat", "server");
                    tdB = new HtmlTableCell();
                    tdB.Align = "Left";
                    Label lblDescription = new Label();
                    lblDescription.ID = "lblDescription" + i;
                    lblDescription.Text = dsControls.Tables[0].Rows[i]["Descreption"].ToString() ?? "";
                    lblDescription.CssClass = "tblLabel1";
                    lblDescription.EnableViewState = true;
                    lblDescription.Attributes.Add("runat", "server");
                    tdB.Controls.Add(lblDescription);
                }

                #region Creating Controls of Executive,Area,Customers
                // tdA is only replaced inside the switch below, so an unknown control type leaves
                // an empty input cell.
                trCell.Cells.Add(tdB);
                switch (strControlName)
                {

                    // List, text, calendar and radio inputs all share the txt_ prefix;
                    // RetriveDataOfWizardControlStep, FillData and ResetData find them by "txt_"
                    // plus the question id and cast by ControlType, so the ControlType column has
                    // to agree with what is built here.
                    case "DropDownList":
                        tdA = new HtmlTableCell();
                        tdA.Align = "Left";
                        DropDownList ddl = new DropDownList();
                        ddl.ID = "txt_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                        ddl.CssClass = "form-control";
                        ddl.Width = 200;
                        ddl.EnableViewState = true;
                        ddl.Attributes.Add("runat", "server");
                        // AppendDataBoundItems keeps the bound rows, and the placeholder inserted
                        // below lands at index 0; the validator's InitialValue matches that exact
                        // text, so leaving the placeholder selected fails validation.
                        ddl.AppendDataBoundItems = true;
                        ddl.DataSource = ds;
                        ddl.DataTextField = "NAME";
                        ddl.DataValueField = "ID";
                        ddl.DataBind();
                        ddl.Items.Insert(0, "Select Value");
                        tdA.Controls.Add(ddl);
                        // Area lists post back so dropdownlistArea_SelectedIndexChanged can refill
                        // the executive list for the chosen area.
                        if (IsSmallSection)
                        {
                            ddl.AutoPostBack = IsSmallSection;
                            ddl.SelectedIndexChanged += new EventHandler(dropdownlistArea_SelectedIndexChanged);
                        }
                        // Choosing an executive posts back to load that executive's unfinished
                        // evaluation, if one exists.
                        if (dsControls.Tables[0].Rows[i]["QuestionID"].ToString() == strEvaluationToolExecutiveQuestionID)
                        {
                            ddl.AutoPostBack = true;
                            ddl.SelectedIndexChanged += new EventHandler(dropdownlist_SelectedIndexChanged);
                        }

                        // The validator ID, RFV_ plus the question id, is what
                        // EnableDisableWizardControlStep and ResetData look up to hide or show it.
                        if (isIsMandatory)
                        {
                            RequiredFieldValidator rfValidator = new RequiredFieldValidator();
                            rfValidator.ID = "RFV_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                            rfValidator.ControlToValidate = "txt_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                            rfValidator.ErrorMessage = "Please select Value.";
                            rfValidator.InitialValue = "Select Value";
                            tdA.Controls.Add(rfValidator);
                        }

                        // In edit mode the saved answer (position 3 of the matching detail row) is
                        // selected; the executive list instead selects the header's UserId padded
                        // with zeros to 15 characters.
                        if (isEdit)
                        {
                            if (dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                                if (drValue.Length > 0)
                                {
                                    ddl.SelectedValue = Convert.ToString(drValue[0][3]);
                                }
                            }
                            else
                            {
                                ddl.SelectedValue = Convert.ToString(dsHistory.Tables[0].Rows[0]["UserId"]).PadLeft(15, '0');
                            }
                        }
                        break;
                    case "Textbox":
                        tdA = new HtmlTableCell();
                        TextBox txt = new TextBox();
                        txt.ID = "txt_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                        txt.CssClass = "form-control";
                        txt.EnableViewState = true;
                        txt.Attributes.Add("runat", "server");
                        tdA.Controls.Add(txt);
                        if (isIsMandatory)
                        {
                            RequiredFieldValidator rfValidator = new RequiredFieldValidator();
                            rfValidator.ID = "RFV_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                            rfValidator.ControlToValidate = "txt_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                            rfValidator.ErrorMessage = "Please add value.";
                            tdA.Controls.Add(rfValidator);
                        }
                        if (isEdit)
                        {
                            if (dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                                if (drValue.Length > 0)
                                {
                                    txt.Text = (string)drValue[0][3];
                                }
                            }
                            else
                            {
                                txt.Text = Convert.ToString(dsHistory.Tables[0].Rows[0]["UserId"]);
                            }
                        }
                        break;
                    case "MultiLine":
                        tdA = new HtmlTableCell();
                        TextBox txtMultiline = new TextBox();
                        txtMultiline.ID = "txt_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                        txtMultiline.CssClass = "form-control";
                        txtMultiline.Width = 350;
                        txtMultiline.Height = 100;
                        // The onkeyDown attribute calls the page's checkTextAreaMaxLength script
                        // with 250.
                        txtMultiline.Attributes.Add("onkeyDown", "checkTextAreaMaxLength(this,event,'250');");
                        txtMultiline.TextMode = TextBoxMode.MultiLine;
                        txtMultiline.EnableViewState = true;
                        txtMultiline.Attributes.Add("runat", "server");
                        txtMultiline.TextMode = TextBoxMode.MultiLine;

                        tdA.Controls.Add(txtMultiline);
                        if (isIsMandatory)
                        {
                            RequiredFieldValidator rfValidator = new RequiredFieldValidator();
                            rfValidator.ID = "RFV_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                            rfValidator.ControlToValidate = "txt_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                            rfValidator.ErrorMessage = "Please add value.";
                            tdA.Controls.Add(rfValidator);
                        }
                        if (isEdit)
                        {
                            if (dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                                if (drValue.Length > 0)
                                {
                                    txtMultiline.Text = (string)drValue[0][3];
                                }
                            }
                            else
                            {

                                txtMultiline.Text = Convert.ToString(dsHistory.Tables[0].Rows[0]["UserId"]);
                            }
                        }
                        break;
                    // Each star rating sits beside a Reset button; both IDs end with the question
                    // id after the first underscore, which is how btnReset_Click and
                    // rating1_Changed recover it, so rating1_27 gives 27.
                    case "StarRating":
                        

                        tdA = new HtmlTableCell();
                        tdA.Attributes.Add("text-align", "center");

                        HtmlTable htmlTable = new HtmlTable();

                        // Create the first row with two columns
                        HtmlTableRow htmlRow = new HtmlTableRow();
                        htmlRow.EnableViewState = true;
                        htmlRow.Attributes.Add("runat", "server");


                        // Create the first column for the button
                        HtmlTableCell tdBtn = new HtmlTableCell();
                        Button btnRefresh = new Button();
                        btnRefresh.ID = "btnReset_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                        btnRefresh.CssClass = "invisiblBbutton";
                        btnRefresh.Text = "Reset";
                        btnRefresh.CausesValidation = false;
                        btnRefresh.Click += new EventHandler(btnReset_Click);
                        tdBtn.Controls.Add(btnRefresh);
                        htmlRow.Cells.Add(tdBtn);

                        // Create the second column for the rating
                        HtmlTableCell tdRating = new HtmlTableCell();
                        // BehaviorID gives each rating its own client-side behavior name;
                        // MaxRating 5 allows one to five stars, and AutoPostBack sends each change
                        // to rating1_Changed so the average and comment requirement update at
                        // once.
                        Rating rating1 = new Rating();
                        rating1.ID = "rating1_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                        rating1.BehaviorID = "ratingBehaviorID_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                        rating1.MaxRating = 5;
                        rating1.CssClass  = "ratingStar";
                        rating1.StarCssClass  = "ratingItem";
                        rating1.WaitingStarCssClass  = "Saved";
                        rating1.FilledStarCssClass  = "Filled";
                        rating1.EmptyStarCssClass  = "Empty";
                        rating1.AutoPostBack = true;
                        rating1.Visible = true;
                        rating1.Changed += new RatingEventHandler(rating1_Changed);
                        tdRating.Controls.Add(rating1);
                        htmlRow.Cells.Add(tdRating);

                        // Add the first row to the table
                        htmlTable.Rows.Add(htmlRow);

                        // Add the table to the cell
                        tdA.Controls.Add(htmlTable);
                        
                        // Prefill only when the saved answer is neither empty nor NA, since those
                        // cannot be converted to a star count; the rows are sorted by ID so the
                        // earliest one wins.
                        if (isEdit && dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                        {
                            DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");

                            if (drValue.Length > 0 && (string)drValue[0][3] != "" && (string)drValue[0][3] != "NA")
                            {
                                rating1.CurrentRating = Convert.ToInt32(drValue[0][3]);
                            }
                        }
                        break;
                    // The calendar input is a plain text box; its saved value is also copied to
                    // Session["CalenderDate"].
                    case "Calender":
                        tdA = new HtmlTableCell();
                        tdA.Align = "Left";
                        TextBox txtCalendar = new TextBox();
                        txtCalendar.ID = "txt_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                        txtCalendar.CssClass = "form-control";
                        txtCalendar.Width = 200;
                        txtCalendar.EnableViewState = true;
                        txtCalendar.Attributes.Add("runat", "server");


                        tdA.Controls.Add(txtCalendar);

                        if (isEdit && dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                        {
                            DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");
                            if (drValue.Length > 0)
                            {
                                Session["CalenderDate"] = Convert.ToString(drValue[0][3]);
                                txtCalendar.Text = Convert.ToString(drValue[0][3]);
                            }
                        }
                        break;
                    // Radio lists bind the same ID/NAME data as drop-downs but get no placeholder,
                    // so their validator needs no InitialValue.
                    case "RadioButton":
                        tdA = new HtmlTableCell();
                        tdA.Align = "Left";
                        RadioButtonList radio = new RadioButtonList();
                        radio.ID = "txt_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                        radio.Width = 200;
                        radio.EnableViewState = true;
                        radio.Attributes.Add("runat", "server");
                        radio.AppendDataBoundItems = true;
                        radio.RepeatDirection = RepeatDirection.Horizontal;
                        radio.DataSource = ds;
                        radio.DataTextField = "NAME";
                        radio.DataValueField = "ID";
                        radio.DataBind();
                        tdA.Controls.Add(radio);
                        // A '|' in the question heading marks a radio whose choice refills
                        // dependent drop-downs; radioButton_SelectedIndexChanged reads the
                        // question ids listed after the '|'.
                        if (dsControls.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains("|"))
                        {
                            radio.AutoPostBack = true;
                            radio.SelectedIndexChanged += new EventHandler(radioButton_SelectedIndexChanged);
                        }
                        if (isIsMandatory)
                        {
                            RequiredFieldValidator rfValidator = new RequiredFieldValidator();
                            rfValidator.ID = "RFV_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                            rfValidator.ControlToValidate = "txt_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                            rfValidator.ErrorMessage = "Please select Value.";
                            tdA.Controls.Add(rfValidator);
                        }

                        // Attachment questions get a hidden file input, imgCamera_ plus the
                        // question id, opened through a camera-icon label whose For attribute
                        // points at the input's client id; Save looks up posted files through that
                        // same control.
                        if (dsControls.Tables[0].Rows[i]["IsAttachment"].ToString().ToUpper() == "TRUE")
                        {
                            HtmlTable htmlTableOne = new HtmlTable();
                            HtmlTableRow htmlRowOne = new HtmlTableRow();
                            htmlRowOne.EnableViewState = true;
                            htmlRowOne.Attributes.Add("runat", "server");

                            //image or camera attechment
                            HtmlTableCell tdCamera = new HtmlTableCell();
                            HtmlInputFile AttachCamera = new HtmlInputFile();
                            AttachCamera.ID = "imgCamera_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                            AttachCamera.Attributes.CssStyle.Add("display", "none");
                            AttachCamera.Attributes.Add("type", "file");
                            AttachCamera.Attributes.Add("multiple accept", "image/*");
                            AttachCamera.Attributes.Add("name", AttachCamera.ID);
                            AttachCamera.Attributes.Add("onchange", "validateFiles(this)");
                            tdA.Controls.Add(AttachCamera);
                            HtmlGenericControl cameraIcon = new HtmlGenericControl("Label");
                            cameraIcon.Attributes.Add("For", "Wizard1_" + AttachCamera.ID);
                            cameraIcon.InnerHtml = "<img src='images/camera.svg'>";
                            tdCamera.Controls.Add(cameraIcon);
                            htmlRowOne.Cells.Add(tdCamera);
                            htmlTableOne.Rows.Add(htmlRowOne);
                            tdA.Controls.Add(htmlTableOne);
                        }

                        // For a saved answer with attachment names (position 5, comma-separated),
                        // each name becomes a download button and an X button with IDs
                        // Image_<question>_<k> and Delete_<question>_<k>; ResetData later finds
                        // them by this pattern.
                        if (isEdit)
                        {
                            DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (drValue.Length > 0)
                            {
                                radio.SelectedValue = Convert.ToString(drValue[0][3]);
                            }

                            if (drValue.Length > 0)
                            {
                                HtmlTable htmlTableOne = new HtmlTable();
                                HtmlTableRow htmlRowOne = new HtmlTableRow();
                                htmlRowOne.EnableViewState = true;
                                htmlRowOne.Attributes.Add("runat", "server");

                                HtmlTableCell tdImage = new HtmlTableCell();
                                if (Convert.ToString(drValue[0][5]) != "")
                                {
                                    string IMPORTPATH = null;
                                    strQuery = "select name from SETTINGS where id='IMPORTPATH'";
                                    IMPORTPATH = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    //IMPORTPATH stores path  
                                    string[] arrfilename = Convert.ToString(drValue[0][5]).Split(',');
                                    for (int k = 0; k < arrfilename.Length; k++)
                                    {
                                        // IMPORTPATH1 is declared inside the loop, so each click
                                        // lambda captures its own file path; a single variable
                                        // shared by every iteration would leave all buttons
                                        // pointing at the last file.
                                        string IMPORTPATH1 = "";
                                        // The IMPORTPATH setting is joined directly to
                                        // SurveyDocument\, so it has to end with a path separator.
                                        IMPORTPATH1 = IMPORTPATH + "SurveyDocument\\" + arrfilename[k];
                                        Button myControl = new Button();
                                        myControl.ID = "Image_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "_" + k;
                                        myControl.Attributes.Add("href", IMPORTPATH1);
                                        myControl.Attributes.Add("download", "download");
                                        myControl.Attributes.Add("runat", "server");
                                        myControl.Attributes.Add("alt", "download");
                                        myControl.Attributes.Add("onclick", "DownloadFile(" + IMPORTPATH1 + ")");
                                        myControl.Attributes.Add("style", "border:none;background: none; color: black;");
                                        myControl.Attributes.Add("Class", "btnDown");
                                        myControl.Text = arrfilename[k];
                                        myControl.Click += (s, ev) => DownloadFile(s, ev, IMPORTPATH1);
                                        tdImage.Controls.Add(myControl);
                                        htmlRowOne.Cells.Add(tdImage);
                                        htmlTableOne.Rows.Add(htmlRowOne);
                                        tdA.Controls.Add(htmlTableOne);

                                        // The X button removes the file and rewrites the detail
                                        // row's list through FileDelete, using the row id
                                        // (position 0) and the full name list captured here.
                                        Button Delete = new Button();
                                        Delete.ID = "Delete_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "_" + k;
                                        Delete.Attributes.Add("href", IMPORTPATH1);
                                        Delete.Attributes.Add("download", "download");
                                        myControl.Attributes.Add("runat", "server");
                                        Delete.Attributes.Add("alt", "download");
                                        Delete.Attributes.Add("onclick", "DownloadFile(" + IMPORTPATH1 + ")");
                                        Delete.Attributes.Add("style", "border:none;background: none; color: red;");
                                        Delete.Text = "X";
                                        Delete.Click += (s, ev) => FileDelete(s, ev, IMPORTPATH1, Convert.ToString(drValue[0][0]), arrfilename);
                                        tdImage.Controls.Add(Delete);
                                        htmlRowOne.Cells.Add(tdImage);
                                        htmlTableOne.Rows.Add(htmlRowOne);
                                        tdA.Controls.Add(htmlTableOne);
                                    }
                                }
                            }
                        }
                        else
                        {
                            DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (drValue.Length > 0)
                            {
                                radio.SelectedValue = Convert.ToString(drValue[0][3]);
                            }

                            if (drValue.Length > 0)
                            {
                                HtmlTable htmlTableOne = new HtmlTable();
                                HtmlTableRow htmlRowOne = new HtmlTableRow();
                                htmlRowOne.EnableViewState = true;
                                htmlRowOne.Attributes.Add("runat", "server");

                                HtmlTableCell tdImage = new HtmlTableCell();
                                if (Convert.ToString(drValue[0][5]) != "")
                                {
                                    string IMPORTPATH = null;
                                    strQuery = "select name from SETTINGS where id='IMPORTPATH'";
                                    IMPORTPATH = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    //IMPORTPATH stores path  
                                    string[] arrfilename = Convert.ToString(drValue[0][5]).Split(',');
                                    for (int k = 0; k < arrfilename.Length; k++)
                                    {
                                        string IMPORTPATH1 = "";
                                        IMPORTPATH1 = IMPORTPATH + "SurveyDocument\\" + arrfilename[k];
                                        Button myControl = new Button();
                                        myControl.ID = "Image_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "_" + k;
                                        myControl.Attributes.Add("href", IMPORTPATH1);
                                        myControl.Attributes.Add("download", "download");
                                        myControl.Attributes.Add("runat", "server");
                                        myControl.Attributes.Add("alt", "download");
                                        myControl.Attributes.Add("onclick", "DownloadFile(" + IMPORTPATH1 + ")");
                                        myControl.Attributes.Add("style", "border:none;background: none; color: black;");
                                        myControl.Attributes.Add("Class", "btnDown");
                                        myControl.Text = arrfilename[k];
                                        myControl.Click += (s, ev) => DownloadFile(s, ev, IMPORTPATH1);
                                        tdImage.Controls.Add(myControl);
                                        htmlRowOne.Cells.Add(tdImage);
                                        htmlTableOne.Rows.Add(htmlRowOne);
                                        tdA.Controls.Add(htmlTableOne);

                                        Button Delete = new Button();
                                        Delete.ID = "Delete_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "_" + k;
                                        Delete.Attributes.Add("href", IMPORTPATH1);
                                        Delete.Attributes.Add("download", "download");
                                        myControl.Attributes.Add("runat", "server");
                                        Delete.Attributes.Add("alt", "download");
                                        Delete.Attributes.Add("onclick", "DownloadFile(" + IMPORTPATH1 + ")");
                                        Delete.Attributes.Add("style", "border:none;background: none; color: red;");
                                        Delete.Text = "X";
                                        Delete.Click += (s, ev) => FileDelete(s, ev, IMPORTPATH1, Convert.ToString(drValue[0][0]), arrfilename);
                                        tdImage.Controls.Add(Delete);
                                        htmlRowOne.Cells.Add(tdImage);
                                        htmlTableOne.Rows.Add(htmlRowOne);
                                        tdA.Controls.Add(htmlTableOne);
                                    }
                                }
                            }
                        }
                        // A heading containing ",[" marks the category question: its current
                        // choice goes to Session["CategoryOfOL"], replaced by the stored answer of
                        // question 8 whenever a header id is in Session.
                        if (dsControls.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains(",["))
                        {
                            Session["CategoryOfOL"] = radio.SelectedValue.ToString();
                            if (Session["EvaluationQuestionAnswersMasterID"] != null)
                            {
                                int evqamid = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                                strQuery = "select Answers from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + evqamid + "' and QuestionId = 8 ";
                                string CategoryOfOL = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                Session["CategoryOfOL"] = CategoryOfOL;
                            }
                        }
                        break;
                    default:
                        break;
                }
                #endregion

                #region Comment
                // With comments enabled the question is first flushed as two rows (label, then
                // input), and the current row becomes the "Comments:" label plus a comment box;
                // the shared code after this region adds those as the question's last two rows.
                if (dsControls.Tables[0].Rows[i]["IsComments"].ToString().ToUpper() == "TRUE")
                {
                    trCell.Cells.Add(tdB);
                    wizstepHtmlTable.Rows.Add(trCell);

                    trCell = new HtmlTableRow();
                    trCell.EnableViewState = true;
                    trCell.Attributes.Add("runat", "server");
                    trCell.Cells.Add(tdA);
                    wizstepHtmlTable.Rows.Add(trCell);

                    trCell = new HtmlTableRow();
                    trCell.EnableViewState = true;
                    trCell.Attributes.Add("runat", "server");

                    tdB = new HtmlTableCell();
                    tdB.Width = "300px";
                    tdB.Align = "Left";
                    Label lblComment = new Label();
                    lblComment.ID = "lblComment_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                    lblComment.Text = "Comments:";
                    lblComment.CssClass = "tblLabel1";
                    lblComment.EnableViewState = true;
                    lblComment.Width = 200;
                    lblComment.Attributes.Add("runat", "server");
                    tdB.Controls.Add(lblComment);

                    trCell.Cells.Add(tdB);

                    tdA = new HtmlTableCell();
                    TextBox txtComment = new TextBox();
                    txtComment.ID = "txtComment_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                    txtComment.CssClass = "form-control";
                    txtComment.Width = 350;
                    txtComment.Height = 71;
                    txtComment.Attributes.Add("onkeyDown", "checkTextAreaMaxLength(this,event,'100');");
                    txtComment.TextMode = TextBoxMode.MultiLine;
                    txtComment.EnableViewState = true;
                    txtComment.Attributes.Add("runat", "server");
                    txtComment.TextMode = TextBoxMode.MultiLine;
                    tdA.Controls.Add(txtComment);

                    // The comment validator is always created; rating1_Changed and
                    // EnableDisableWizardControlStep decide at runtime whether it is shown.
                    RequiredFieldValidator rfValidatorComment = new RequiredFieldValidator();
                    rfValidatorComment.ID = "RFVComment_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                    rfValidatorComment.ControlToValidate = "txtComment_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString();
                    rfValidatorComment.ErrorMessage = "Please add Comment.";
                    tdA.Controls.Add(rfValidatorComment);

                    // Saved comments are read from the detail row whose id is the question id plus
                    // "_1", the earliest by ID.
                    if (isEdit && dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                    {
                        DataRow[] drCValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "_1'", "ID ASC");
                        if (drCValue.Length > 0)
                        {
                                txtComment.Text = (string)drCValue[0][3];
                        }
                    }
                }
                #endregion

                // Every question ends by adding its current label row and input row; for comment
                // questions these are the comment label and box.
                trCell.Cells.Add(tdB);
                wizstepHtmlTable.Rows.Add(trCell);

                trCell = new HtmlTableRow();
                trCell.EnableViewState = true;
                trCell.Attributes.Add("runat", "server");
                trCell.Cells.Add(tdA);
                wizstepHtmlTable.Rows.Add(trCell);

                #region Adding Controls to Steps
                // A step is closed when the next question has a different ParentId or this is the
                // last question; with ParentIds 0,0,1, the second and third rows each close a
                // step, giving two steps.
                if (i == dsControls.Tables[0].Rows.Count - 1)
                {
                    parentId = "";
                }
                else
                {
                    parentId = Convert.ToString(dsControls.Tables[0].Rows[i + 1]["ParentId"]);
                }

                if (parentId1 != parentId)
                {
                    varWizardStep.Controls.Add(wizstepHtmlTable);
                    Wizard1.WizardSteps.Add(varWizardStep);
                }
                #endregion
            }
        }
        catch (Exception Ex)
        {
            // A failure here stops building the remaining questions; steps added so far stay in
            // the wizard.
            exp.WriteToLog("EvaluationDetails.aspx.cs:CreateDynamicWizardControl()", Ex.ToString());
        }
    }


    /// <summary>
    /// Shows the chosen executive's name and loads this evaluator's unfinished evaluation for that
    /// executive into the form. With no such evaluation the header id is cleared, so Save on step 1
    /// creates a new header.
    /// </summary>
    protected void dropdownlist_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        string UserArea = string.Empty;
        DataSet ds = new DataSet();
        DropDownList drpExecutive = (DropDownList)sender;
        string strValue = drpExecutive.SelectedValue.ToString();
        string textSelection = drpExecutive.SelectedItem.Text;
        divExecutive.Visible = true;
        // Items read "Name (dd-Mon-yyyy)" and the text before '(' is kept as the name; a '(' at
        // position 0, or none at all, keeps the whole text.
        if (textSelection.IndexOf('(') > 0)
        {
            lblExecutive.Text = textSelection.Substring(0, textSelection.IndexOf('('));
            Session["ExecutiveName"] = textSelection.Substring(0, textSelection.IndexOf('('));
        }
        else
        {
            lblExecutive.Text = textSelection;
            Session["ExecutiveName"] = textSelection;
        }
        

        // Only incomplete headers for the selected executive are considered, and only the first
        // one returned is loaded.
        strQuery = "select Id, EvaluationComplete from EvaluationQuestionAnswersMaster where EvaluatorId='" + Session["UserId"] + "' and UserId = '" + SqlText(strValue) + "' and EvaluationComplete = 0";
        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
        if (ds != null && ds.Tables[0].Rows.Count > 0)
        {
            int evqamid = Convert.ToInt32(ds.Tables[0].Rows[0]["ID"].ToString());
            Session["EvaluationQuestionAnswersMasterID"] = evqamid;
            FillData(intEvaluationMasterID, evqamid);

        }
        else
        {
            Session["EvaluationQuestionAnswersMasterID"] = null;
        }
    }

    /// <summary>
    /// Refills the executive drop-down for the chosen area. The placeholder (index 0) lists every
    /// type '2' user under the current user; any other choice keeps only users whose AreaParentId
    /// contains the area value.
    /// </summary>
    protected void dropdownlistArea_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        string Area = string.Empty;
        DataSet ds = new DataSet();
        DropDownList drpArea = (DropDownList)sender;


        string strValue = drpArea.SelectedValue.ToString();
        if (drpArea.SelectedIndex == 0)
        {
             strQuery = "select distinct UserMaster.ID as ID,UserMaster.NAME + ' ' + isnull( ModifiedDate,'') as NAME" +
                " from (select UserMaster.ID as ID,UserMaster.NAME from UserMaster where UserMaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + Session["UserId"] + "'))) as USERMASTER " +
                "Left join (select UserId,'(' + REPLACE(CONVERT(CHAR(11), Max(CreatedDate), 106),' ','-')+')' as ModifiedDate from EvaluationQuestionAnswersMaster group by UserId) as eqam on UserMaster.Id = eqam.UserId " +
                " Order by NAME";
           
        }
        else
        {
            // The area value is matched with LIKE '%value%', a substring test, so a value of 1
            // also matches an AreaParentId containing 12.
            strQuery = "select distinct UserMaster.ID as ID,UserMaster.NAME + ' ' + isnull( ModifiedDate,'') as NAME" +
             " from (select UserMaster.ID as ID,UserMaster.NAME from UserMaster,AreaParentList" +
             " where UserMaster.Type='2' and UserMaster.AreaId =AreaParentList.areaid and usermaster.id in (select usercode from fnGetUserChildren('" + Session["UserId"] + "')) and AreaParentId like '%" + SqlText(strValue) + "%') as USERMASTER" +
             " Left join (select UserId,'(' + REPLACE(CONVERT(CHAR(11), Max(CreatedDate), 106),' ','-')+')' as ModifiedDate from EvaluationQuestionAnswersMaster group by UserId) as eqam on UserMaster.Id = eqam.UserId " +
                " Order by NAME";

        }
        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

        strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";
        strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        // The executive drop-down is found by "txt_" plus the executive question id from settings;
        // when it is not found nothing is rebound.
        DropDownList drpExe = (DropDownList)Wizard1.FindControl("txt_" + strEvaluationToolExecutiveQuestionID);

        if (drpExe != null)
        {
            // The list is emptied first and only rebound when rows came back, and the placeholder
            // goes back at index 0 so the required validator's InitialValue still matches.
            drpExe.Items.Clear();
            drpExe.SelectedValue = null;
            drpExe.DataSource = ds;
            if (ds.Tables[0].Rows.Count > 0)
            {
                drpExe.DataTextField = "NAME";
                drpExe.DataValueField = "ID";
                drpExe.DataBind();
            }
            drpExe.Items.Insert(0, "Select Value");
        }


    }

    /// <summary>
    /// Records a star rating in the session rating table, recomputes the average and toggles the
    /// comment requirement. It is also called directly from FillData and btnReset_Click with null
    /// event args; e is never read.
    /// </summary>
    protected void rating1_Changed(object sender, AjaxControlToolkit.RatingEventArgs e)
    {
        int RatingMinValue = 2;
        try
        {
            ViewState["ratingChecked"] = 1;
            if (Session["MinRatingValue"] != null)
            {
                // An empty or non-numeric MinRatingValue setting makes this conversion throw, and
                // the catch below rethrows it.
                RatingMinValue = Convert.ToInt32((string)Session["MinRatingValue"]);
            }
            AjaxControlToolkit.Rating rt = (AjaxControlToolkit.Rating)sender;
            // The question id is the text after the first underscore of the control ID: rating1_27
            // gives 27.
            string questionID = rt.ID.Substring(rt.ID.IndexOf("_") + 1);
            ViewState["SelectedRating"] = rt.CurrentRating;
            // Falls back to the empty field table, whose columns Page_Load added, when Session has
            // none.
            dtRating = (DataTable)Session["dtRating"] ?? dtRating;

            // Replacing any row for the same question keeps one rating per question, so re-rating
            // does not count twice.
            DataRow[] dr = dtRating.Select("QuestionID='" + questionID + "'");
            if (dr.Length > 0)
            {
                dtRating.Rows.Remove(dr[0]);
            }
            dtRating.Rows.Add(questionID, rt.CurrentRating);
            Session["dtRating"] = dtRating;
            // Example: ratings 4 and 2 give an average of 3.00; a reset stores 0 too, so 4 and 0
            // would give 2.00.
            CalculateAverage();
            // At or below the minimum the comment becomes mandatory: with the default 2, ratings 1
            // and 2, and 0 after a reset, require a comment, while 3 and above do not.
            if (rt.CurrentRating <= RatingMinValue)
            {
                RequiredFieldValidator rfv = (RequiredFieldValidator)Wizard1.FindControl("RFVComment_" + questionID);
                if (rfv != null)
                {
                    rfv.Visible = true;
                    rfv.IsValid = true;
                }
            }
            else
            {
                // Above the minimum the comment validator is hidden and the comment becomes
                // optional.
                RequiredFieldValidator rfv = (RequiredFieldValidator)Wizard1.FindControl("RFVComment_" + questionID);
                if (rfv != null)
                {
                    rfv.Visible = false;
                    rfv.IsValid = false;
                }
           }
        }
        catch (Exception)
        {
            throw;
        }
    }
    /// <summary>
    /// radioButton_SelectedIndexChanged
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void radioButton_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        DataSet ds = new DataSet();
        string strQuery = string.Empty;
        DataSet dsDataValue = new DataSet();
        string DataValue = string.Empty;

        try
        {
            // Refills the drop-downs that depend on a radio choice. The radio's own heading lists
            // the dependent question ids after '|', and each dependent's DataValue gives its table
            // and columns; each query is filtered by the chosen value on the column named in the
            // first part of the radio's DataValue.
            RadioButtonList rdb = (RadioButtonList)sender;
            string strId = rdb.ID;

            // The question id is the control ID without its txt_ prefix; it is placed unquoted in
            // the query, so it has to be numeric.
            strId = strId.Replace("txt_", "");

            Session["CategoryOfOL"] = rdb.SelectedValue.ToString();
            strQuery = "select QuestionHeading,DataValue from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.Id = " + strId + " order by sequence";
            DataSet dsLables = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            string strControlname = Convert.ToString(dsLables.Tables[0].Rows[0]["DataValue"]);
            DataValue = Convert.ToString(dsLables.Tables[0].Rows[0]["QuestionHeading"]);
            // Example heading "Category|{[14],[15]}": the text after '|' loses its braces, splits
            // on ',' into [14] and [15], and the brackets are stripped below, giving questions 14
            // and 15.
            DataValue = DataValue.Substring(DataValue.IndexOf("|") + 1);
            DataValue = DataValue.Replace("{", "").Replace("}", "");
            string[] to_Fill_data = DataValue.Split(',');
            foreach (var SubQuestion in to_Fill_data)
            {
                string questionId = SubQuestion.Replace("[", "").Replace("]", "");
                strQuery = "select DataValue from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.Id = " + questionId + " order by sequence";
                DataSet dsSubLables = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
                string strChilSubControlname = Convert.ToString(dsSubLables.Tables[0].Rows[0]["DataValue"]);
                if (!string.IsNullOrEmpty(strChilSubControlname))
                {
                    if (strChilSubControlname.Contains('{'))
                    {
                        strChilSubControlname = strChilSubControlname.Substring(1, strChilSubControlname.Length - 2);
                        // Only the first part of the radio's DataValue is used; its leading '[' is
                        // stripped below, so "[Cat.Id" becomes Cat.Id, the filter column.
                        string strParentControlname = strControlname.Substring(1, strControlname.Length - 2);
                        string[] Child_sub_controlnames = strChilSubControlname.Split(new string[] { "],[" }, StringSplitOptions.None);
                        string[] Parent_sub_controlnames = strParentControlname.Split(new string[] { "],[" }, StringSplitOptions.None);
                        if (Child_sub_controlnames.Length > 0)
                        {
                            Child_sub_controlnames[0] = Child_sub_controlnames[0].ToString().Replace("[", "");
                            Child_sub_controlnames[Child_sub_controlnames.Length - 1] = Child_sub_controlnames[Child_sub_controlnames.Length - 1].ToString().Replace("]", "");
                            Parent_sub_controlnames[0] = Parent_sub_controlnames[0].ToString().Replace("[", "");
                            if (Child_sub_controlnames[0].ToString().Trim() != "")
                            {
                                // A non-empty third part is a WHERE clause to which the parent
                                // filter is added with AND.
                                if (Child_sub_controlnames[2].ToString().Trim() != "")
                                {
                                    // Classification lists put rows that have a Sequence first,
                                    // ordered by it, and rows without one after them by name,
                                    // because SQL Server sorts NULL keys first in ascending order.
                                    if (Child_sub_controlnames[0].ToString().Substring(0, Child_sub_controlnames[0].ToString().IndexOf('.')).ToUpper() == "OUTLETSURVEYCLASSIFICATION"
                                        && Child_sub_controlnames[0].ToString().ToUpper().Contains("CLASSIFICATIONVALUE"))
                                    {
                                        strQuery = "select " + Child_sub_controlnames[0].ToString() + " as ID," + Child_sub_controlnames[1].ToString() + " as NAME,isnull(OutletSurveyClassification.Sequence,1) as Sequence from "
                                        + Child_sub_controlnames[0].ToString().Substring(0, Child_sub_controlnames[0].ToString().IndexOf('.')) + " " + Child_sub_controlnames[2] + " and " + Parent_sub_controlnames[0] + "='" + SqlText(rdb.SelectedValue) + "'" +
                                        " Order by case when OutletSurveyClassification.Sequence is null then " + Child_sub_controlnames[1].ToString() + " end, case when OutletSurveyClassification.Sequence is not null then OutletSurveyClassification.Sequence end";
                                    }
                                    else
                                    {
                                        // Example: child parts Sub.Id, Sub.Name and where
                                        // IsActive=1, parent column Cat.Id and choice 5 give
                                        // "select distinct Sub.Id as ID,Sub.Name as NAME from Sub
                                        // where IsActive=1 and Cat.Id='5' Order by Sub.Name".
                                        strQuery = "select distinct " + Child_sub_controlnames[0].ToString() + " as ID," + Child_sub_controlnames[1].ToString() + " as NAME from "
                                        + Child_sub_controlnames[0].ToString().Substring(0, Child_sub_controlnames[0].ToString().IndexOf('.')) + " " + Child_sub_controlnames[2] + " and "
                                        + Parent_sub_controlnames[0] + "='" + SqlText(rdb.SelectedValue) + "'" +
                                        " Order by " + Child_sub_controlnames[1].ToString();
                                    }
                                    ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                                else
                                {
                                    // With no third part the child table is filtered on its own id
                                    // column, so the list holds only the row whose id equals the
                                    // choice.
                                    strQuery = "select distinct " + Child_sub_controlnames[0].ToString() + " as ID," + Child_sub_controlnames[1].ToString() + " as NAME from "
                                    + Child_sub_controlnames[0].ToString().Substring(0, Child_sub_controlnames[0].ToString().IndexOf('.')) + " Where " + Child_sub_controlnames[0] + "='" + SqlText(rdb.SelectedValue) + "'" +
                                    " Order by " + Child_sub_controlnames[1].ToString();
                                    ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                                
                            }
                        }
                    }
                    // Dependent questions are looked up as drop-downs named txt_ plus the question
                    // id; when none is found the question is skipped. The placeholder is re-added
                    // after rebinding so required validation still works.
                    DropDownList drp = (DropDownList)Wizard1.FindControl("txt_" + questionId);
                    if (drp != null)
                    {
                        drp.Items.Clear();
                        drp.SelectedValue = null;
                        drp.DataSource = ds;
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            drp.DataTextField = "NAME";
                            drp.DataValueField = "ID";
                            drp.DataBind();
                        }
                        drp.Items.Insert(0, "Select Value");
                    }
                }
            }
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:radioButton_SelectedIndexChanged()", Exp.ToString());
        }
    }

    /// <summary>
    /// Saves the active step and then moves to the next one. If Save fails the move is cancelled
    /// and the user stays on the step; otherwise the not-applicable checkbox is prepared for the
    /// step being entered.
    /// </summary>
    protected void Wizard1_NextButtonClick(object sender, WizardNavigationEventArgs e)
    {

        DataTable dtStepData = new DataTable();
        try
        {
            lblFinalMessage.Text = "";
            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            int intActiveStepIndex = Wizard1.ActiveStepIndex;
            // When the checkbox is ticked every answer of the step is collected as NA instead of
            // the control values.
            dtStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, intActiveStepIndex, chkNApplicable.Checked);
            if (!Save(dtStepData))
            {
                e.Cancel = true;
                return;
            }

            // Save may have just inserted a header and stored its id, so the id is reread before
            // looking at the next step.
            if (Session["EvaluationQuestionAnswersMasterID"] != null)
            {
                intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
            }

            // Asks about the step being entered (index + 1), using IsNotApplicableStep's numbering
            // of answered question groups.
            bool IsnotApplicable = IsNotApplicableStep(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID, (intActiveStepIndex + 1));
            /*Step starts from 1 in Wizard Control*/
            ((Wizard)sender).ActiveStepIndex = ((Wizard)sender).ActiveStepIndex + 1;

            

            if (Wizard1.ActiveStepIndex > 1 && Wizard1.ActiveStepIndex < (Wizard1.WizardSteps.Count - 1))
            {
                chkNApplicable.Visible = true;
                // Session["StepIndex"] tells chkNApplicable_CheckedChanged which step the checkbox
                // now belongs to.
                Session["StepIndex"] = intActiveStepIndex + 1;
                if (IsnotApplicable)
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

        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:Wizard1_NextButtonClick()", Exp.ToString());
        }
    }

    /// <summary>
    /// Saves the last step and marks the header complete. Outlet visits then return to step 1
    /// showing the outlet name and reload the saved answers; other visits return to the start step
    /// showing the executive name and average score, with the new and edit options visible.
    /// </summary>
    protected void Wizard1_FinishButtonClick(object sender, WizardNavigationEventArgs e)
    {
        DataTable dtStepData = new DataTable();
        try
        {
            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            int intActiveStepIndex = Wizard1.ActiveStepIndex;
            dtStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, intActiveStepIndex, chkNApplicable.Checked);
            // If saving fails the header is not marked complete and the page stays as it was.
            bool blValue = Save(dtStepData);
            if (blValue)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] !=  null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }
                // Only a successful save reaches this update, which flips EvaluationComplete for
                // the header id held in Session.
                strQuery = "update EvaluationQuestionAnswersMaster set EvaluationComplete = '1' where Id='" + intEvaluationQuestionAnswersMasterID + "'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if(Request.QueryString.AllKeys.Contains("OutletId"))
                {
                    strOutletId = Request.QueryString["OutletId"].ToString();
                    // The outlet id is padded with zeros to 15 characters before matching
                    // Pcustomer.CustomerId, so 42 becomes 000000000000042.
                    strQuery = "Select party from Pcustomer where CustomerId ='" + SqlText(strOutletId.ToString().PadLeft(15, '0')) + "'";
                    string strOutletName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    lblFinalMessage.Text = "Evaluation of " + strOutletName + " </br> has been completed Succesfully ";

                    Wizard1.ActiveStepIndex = 1;
                    if (Wizard1.ActiveStepIndex == 1)
                    {
                        Button btnStepCanceld = (Button)Wizard1.FindControl("StepNavigationTemplateContainerID").FindControl("StepPreviousButton");
                        btnStepCanceld.Visible = false;

                    }

                    // Reloading keeps the completed answers on screen, and the same-day header is
                    // the one OnInit and Page_Load find again on the next visit.
                    FillData(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID);
                    lblAvg.Visible = false;
                    lblExecutive.Text = "";
                    chkNApplicable.Visible = false;
                    trNewEvaluation.Visible = false;
                    trEditEvaluation.Visible = false;
                    trEdit.Visible = false;
                    trEditDate.Visible = false;
                    trEditButton.Visible = false;
                    IsEvaluationComplete = true;
                    Session["IsEvaluationComplete"] = "1";

                }
                else
                {
                    // The score is the text after the first ':' of the average label, so "Average
                    // : 3.67" gives " 3.67".
                    lblFinalMessage.Text = "Evaluation of " + (string)Session["ExecutiveName"] + " </br> has been completed Succesfully </br> Average score is" + lblAvg.Text.Substring(lblAvg.Text.IndexOf(':') + 1) + " ";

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
                       
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:Wizard1_FinishButtonClick()", Exp.ToString());
        }
    }

    /// <summary>
    /// Moves back one step. A ticked not-applicable box on the step being left is saved first so
    /// its NA answers are kept; other answers are not saved when going back. The checkbox is then
    /// set up for the previous step, and the index is lowered at the end.
    /// </summary>
    protected void Wizard1_PreviousButtonClick(object sender, WizardNavigationEventArgs e)
    {
        DataTable dtStepData = new DataTable();
        try
        {
            if (Wizard1.ActiveStepIndex == 1)
            {
                lblExecutive.Text = "";
            }
            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            int intActiveStepIndex = Wizard1.ActiveStepIndex;

            if (chkNApplicable.Visible && chkNApplicable.Checked)
            {
                dtStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, intActiveStepIndex, chkNApplicable.Checked);
                Save(dtStepData);
            }

            /*Step starts from 1 in Wizard Control*/
            intActiveStepIndex = Wizard1.ActiveStepIndex;


            // intActiveStepIndex is still the step being left, so minus one is the step being
            // entered; the checkbox applies only when that step is beyond index 1.
            if ((intActiveStepIndex - 1) > 1)
            {
                chkNApplicable.Visible = true;
                if(Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }
                bool IsnotApplicable = IsNotApplicableStep(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID, (intActiveStepIndex - 1));
                Session["StepIndex"] = intActiveStepIndex - 1;
                if (IsnotApplicable)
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
            // Outlet visits hide Previous when going back onto step 1, so the start step cannot be
            // reached.
            if (Request.QueryString.AllKeys.Contains("OutletId") && Wizard1.ActiveStepIndex - 1 == 1)
            {
                Button btnStepCanceld = (Button)Wizard1.FindControl("StepNavigationTemplateContainerID").FindControl("StepPreviousButton");
                btnStepCanceld.Visible = false;
                
            }

        }
        catch (Exception)
        {

            // Any exception propagates and the index is not lowered.
            throw;
        }
        ((Wizard)sender).ActiveStepIndex = ((Wizard)sender).ActiveStepIndex - 1;
    }
    
    /// <summary>
    /// Collects the answers of one step into a three-column table (QuestionID, ControlName,
    /// ColumnValue) for Save. Every control found gets a row, NA replaces the value when
    /// isNotApplicable is set, and comment boxes add a row under the question id plus "_1".
    /// </summary>
    public DataTable RetriveDataOfWizardControlStep(int EvaluationMasterID, int WizardActiveIndex, bool isNotApplicable)
    {
        string strQuery = string.Empty;
        string strControlName = string.Empty;
        string strQuestionId = string.Empty;
        string strValue = string.Empty;
        string strParendId = string.Empty;
        DataTable dtStepData = new DataTable();
        dtStepData.Columns.Add("QuestionID");
        dtStepData.Columns.Add("ControlName");
        dtStepData.Columns.Add("ColumnValue");
        string[] subarray = null;
        string orderQuestionId = string.Empty;
        string orderid = string.Empty;
        try
        {
            // Maps the step index to a ParentId by numbering the distinct ParentIds ascending:
            // with ParentIds 0, 1 and 2, step 1 means ParentId 0 and step 3 ParentId 2. This
            // matches the build order only while sequence order follows ParentId order.
            strQuery = "SELECT ROW_NUMBER() OVER (ORDER BY A.ParentId ) AS [RowIndex],A.ParentId from (select distinct Isnull(ParentId,0) as ParentId " +
                       " from EvaluationQuestionMapping " +
                       " where EvaluationMasterID = " + EvaluationMasterID + ") as A";
            DataSet dsParent = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);
            string strRowIndex = Convert.ToString(WizardActiveIndex);
            DataRow[] dr = dsParent.Tables[0].Select("RowIndex='" + strRowIndex + "'");
            if (dr.Length > 0)
            {
                strParendId = dr[0]["ParentId"].ToString();
            }
            strQuery = "select name from settings where id='OutletProfileSurveyOutletOrderQuestionId'";
            strOutletProfileSurveyOutletOrderQuestionId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // With no outlet setting, strOutletQuestionId and orderQuestionId stay empty and no
            // question gets a query-string value.
            if (strOutletProfileSurveyOutletOrderQuestionId != "")                
            {
                if (strOutletProfileSurveyOutletOrderQuestionId.Trim().Contains(','))
                {
                    subarray = strOutletProfileSurveyOutletOrderQuestionId.Split(',');
                    if (subarray.Length == 2)
                    {
                        strOutletQuestionId = subarray[0].ToString();
                        orderQuestionId = subarray[1].ToString();
                    }
                }
                else
                {
                    strOutletQuestionId = strOutletProfileSurveyOutletOrderQuestionId;
                }

                // Missing OutletId or OrderId values are recorded as empty answers rather than
                // skipped.
                if (Request.QueryString.AllKeys.Contains("OutletId"))
                {
                    strOutletId = Request.QueryString["OutletId"].ToString();
                }
                else
                {
                    strOutletId = "";
                }
                if (Request.QueryString.AllKeys.Contains("OrderId"))
                {
                    orderid = Request.QueryString["OrderId"].ToString();
                }
                else
                {
                    orderid = "";
                }
            }


            // Only the questions under that ParentId are read, including the outlet and order
            // questions that are not on the form.
            strQuery = "select QuestionHeading,Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required,IsAttachment from EvaluationQuestionMaster,EvaluationQuestionMapping where" +
                " EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID +
                " and Isnull(ParentId,0) ='" + strParendId + "'";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            DataRow[] dr1 = ds.Tables[0].Select("ParentId ='" + strParendId + "'");
            if (dr1.Length > 0)
            {
                foreach (DataRow drControls in dr1)
                {
                    strControlName = Convert.ToString(drControls["ControlType"]);
                    strQuestionId = Convert.ToString(drControls["QuestionId"]);

                    // The outlet and order questions have no controls, so their answers come from
                    // OutletId and OrderId in the query string; "lbl_" is only a placeholder
                    // control name.
                    if(strQuestionId==strOutletQuestionId)
                    {
                     dtStepData.Rows.Add(strQuestionId, "lbl_" + strQuestionId, strOutletId);
                     continue;
                    }
                    if(strQuestionId==orderQuestionId)
                    {
                     dtStepData.Rows.Add(strQuestionId, "lbl_" + strQuestionId, orderid);
                     continue;
                    }

                    // A control that FindControl cannot find produces no row, so Save leaves its
                    // stored answer as it was.
                    switch (strControlName)
                    {
                        case "DropDownList":
                            DropDownList ddlDropDownList = (DropDownList)Wizard1.FindControl("txt_" + strQuestionId);
                            if (ddlDropDownList != null)
                            {
                                // With isNotApplicable every control of the step stores NA,
                                // whatever it shows.
                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    strValue = ddlDropDownList.SelectedValue;
                                }
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                            }
                            break;
                        case "Textbox":
                            TextBox txtTextbox = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (txtTextbox != null)
                            {
                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    strValue = txtTextbox.Text;
                                }
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                            }
                            break;
                        case "MultiLine":
                            TextBox txtMultiLine = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (txtMultiLine != null)
                            {
                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    strValue = txtMultiLine.Text;
                                }
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                            }
                            break;
                        case "StarRating":
                            Rating rating1 = (Rating)Wizard1.FindControl("rating1_" + strQuestionId);
                            if (rating1 != null)
                            {
                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    // Rating reports 0 when no star is chosen, so an unrated
                                    // question is saved as "0".
                                    int strValues = rating1.CurrentRating;
                                    strValue = strValues.ToString();
                                }
                                dtStepData.Rows.Add(strQuestionId, "rating1_" + strQuestionId, strValue);
                            }
                            break;
                        case "Calender":
                            TextBox txtCalender = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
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
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                            }
                            break;
                        case "RadioButton":
                            RadioButtonList rblRadioButton = (RadioButtonList)Wizard1.FindControl("txt_" + strQuestionId);
                            if (rblRadioButton != null)
                            {
                                if (isNotApplicable)
                                {
                                    strValue = "NA";
                                }
                                else
                                {
                                    strValue = rblRadioButton.SelectedValue;
                                }
                                dtStepData.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                            }
                            break;
                        default:
                            break;
                    }
                    if (drControls["IsComments"].ToString().ToUpper() == "TRUE")
                    {
                        TextBox txtComments = (TextBox)Wizard1.FindControl("txtComment_" + strQuestionId);
                        if (txtComments != null)
                        {
                            if (isNotApplicable)
                            {
                                strValue = "NA";
                            }
                            else
                            {
                                strValue = txtComments.Text;
                            }

                            // Comment answers are keyed by the question id plus "_1", e.g. 27_1;
                            // the rating, step and not-applicable queries skip ids containing '_',
                            // and the fill code looks comments up by that suffix.
                            dtStepData.Rows.Add(strQuestionId + "_1", "txtComment_" + strQuestionId, strValue);
                        }
                    }
                }
            }
        }
        catch (Exception Exp)
        {
            // A failure is logged and the rows gathered so far are still returned, so Save may
            // store a partial step.
            exp.WriteToLog("EvaluationDetails.aspx.cs:SaveDataOfWizardControl()", Exp.ToString());
        }
        return dtStepData;
    }

    /// <summary>
    /// Makes sure an answers header exists, then writes each row of the step table as a detail row,
    /// inserting or updating by question id and saving any uploaded photos. Any failure is logged
    /// with the last query and makes it return false, which cancels the Next move.
    /// </summary>
    private bool Save(DataTable dtStepData)
    {
        bool IsSaved = true;
        string strLoginId = (string)Session["UserId"];
        string strUserId = string.Empty;
        string strMaxId = "0";
        string[] subarray = null;
        string strOrderQuestionId = string.Empty;
        string strOrderId = string.Empty;

        try
        {

            strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";
            strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            strQuery = "select name from settings where id='OutletProfileSurveyOutletOrderQuestionId'";
            strOutletProfileSurveyOutletOrderQuestionId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (strOutletProfileSurveyOutletOrderQuestionId.Trim() != "")
            {
                strOutletQuestionId = strOutletProfileSurveyOutletOrderQuestionId;
                if (strOutletProfileSurveyOutletOrderQuestionId.Trim().Contains(','))
                {
                    subarray = strOutletProfileSurveyOutletOrderQuestionId.Split(',');
                    if (subarray.Length == 2)
                    {
                        strOutletQuestionId = subarray[0].ToString();
                        strOrderQuestionId = subarray[1].ToString();
                    }
                }
                else
                {
                    strOutletQuestionId = strOutletProfileSurveyOutletOrderQuestionId;
                }
                strOutletId = Request.QueryString["OutletId"] ?? "";
                strOrderId = Request.QueryString["OrderId"] ?? "";
            }

            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
            if (String.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            // The executive question's value is not a detail row: it becomes the header's UserId,
            // and when the step has none the evaluator's own id is used.
            DataRow[] dr = dtStepData.Select("QuestionID ='" + strEvaluationToolExecutiveQuestionID + "'");
            if (dr.Length > 0)
            {
                strUserId = (string)dr[0][2];
            }
            else
            {
                strUserId = strLoginId;
            }

            /*If Wizard Control Step is first*/
            if (Wizard1.ActiveStepIndex == 1)
            {
                // Only step 1 may create a header. With a header id in Session it just updates
                // ModifiedDate and, when OrderId is present, rewrites the stored order answer with
                // it.
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);

                    if (Session["EvaluationQuestionAnswersMasterID"] != null)
                    {
                        intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                    }
                        strQuery = "Update EvaluationQuestionAnswersMaster set ModifiedDate=getdate()  where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                        bool isUpdate = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                        if (!isUpdate)
                        {
                            throw new Exception("Error while executing Query.");
                        }
                        if (Request.QueryString.AllKeys.Contains("OrderId"))
                        {
                            strOrderId = Request.QueryString["OrderId"].ToString();
                            strQuery = "Update EvaluationQuestionAnswersDetails set Answers= '" + SqlText(strOrderId) + "' where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + strOrderQuestionId + "'";
                            isUpdate = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        }
                    }
                else
                {
                    // The new header's ID is the table's current maximum plus one, computed under
                    // a TABLOCKX hint so the read and insert run with the table locked
                    // exclusively; a maximum of 41 gives 42. It starts incomplete
                    // (EvaluationComplete 0).
                    strQuery = "Insert into EvaluationQuestionAnswersMaster(ID,EvaluatorID, UserId,CreatedDate,ModifiedDate,EvaluationComplete,EvaluationMasterID) select isnull(max(ID),0) + 1,'" +
                         strLoginId + "','" + SqlText(strUserId) + "',getdate(),getdate(),0," + intEvaluationMasterID + " from EvaluationQuestionAnswersMaster with (tablockx)";
                    bool isInsert = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (!isInsert)
                    {
                        throw new Exception("Error while executing Query."+ strQuery);
                    }

                    // The new id is read back as this evaluator's highest header id and stored in
                    // Session so every later step and request uses it.
                    strQuery = "select isnull(max(ID),0) from EvaluationQuestionAnswersMaster where EvaluatorID='" + strLoginId + "'";
                    strMaxId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    // An empty result falls back to header id 1.
                    if (strMaxId.Length > 0)
                    {
                        intEvaluationQuestionAnswersMasterID = Convert.ToInt32(strMaxId);
                    }
                    else
                    {
                        intEvaluationQuestionAnswersMasterID = 1;
                    }

                    Session["EvaluationQuestionAnswersMasterID"] = intEvaluationQuestionAnswersMasterID;
                }
            }
            else
            {
                // Later steps only touch an existing header; without a header id in Session
                // nothing is created here.
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                    if (Session["EvaluationQuestionAnswersMasterID"] != null)
                    {
                        intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                    }
                    strQuery = "Update EvaluationQuestionAnswersMaster set ModifiedDate=getdate()  where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                    bool isUpdate = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (!isUpdate)
                    {
                        throw new Exception("Error while executing Query.");
                    }
                    if (Request.QueryString.AllKeys.Contains("OrderId"))
                    {
                        strOrderId = Request.QueryString["OrderId"].ToString();
                        strQuery = "Update EvaluationQuestionAnswersDetails set Answers= '" + SqlText(strOrderId) + "' where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + strOrderQuestionId + "'";
                        isUpdate = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    }
                }
                    
            }

            for (int i = 0; i < dtStepData.Rows.Count; i++)
            {
                // The executive row is skipped because its value already went into the header.
                if (dtStepData.Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                {
                    if (Session["EvaluationQuestionAnswersMasterID"] != null)
                    {
                        intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                    }
                        // Each row is matched by header id and question id; a count of "0"
                        // inserts, anything else updates.
                        strQuery = "select count(*) from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + dtStepData.Rows[i]["QuestionID"].ToString() + "'";
                    string Counter = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    string strImageName = string.Empty;
                    if (Counter == "0") // Save Datatable
                    {
                        string IMPORTPATH = null;
                        string filenames = "";
                        strQuery = "select name from EvaluationMaster where id='" + strEvaluationMasterID + "'";
                        string strEvalName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        // strEvalID is the first header id returned for this evaluation master and
                        // is used only in photo file names.
                        strQuery = "select id from EvaluationQuestionAnswersMaster where EvaluationMasterID='" + strEvaluationMasterID + "'";
                        string strEvalID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        strQuery = "select name from SETTINGS where id='IMPORTPATH'";
                        IMPORTPATH = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        IMPORTPATH += "SurveyDocument";
                        // "yyy" prints the full year, so the stamp is day, three-letter month,
                        // year, hours, minutes and seconds with no separators.
                        String dateString = DateTime.Now.ToString("ddMMMyyyHHmmss");

                        // Only attachment questions have an imgCamera_ control; the others skip
                        // the upload part.
                        HtmlInputFile Image = (HtmlInputFile)Wizard1.FindControl("imgCamera_" + dtStepData.Rows[i]["QuestionID"].ToString());
                        if (Image != null && Image.PostedFile != null && Image.PostedFile.ContentLength > 0)
                        {
                            if (!Directory.Exists(IMPORTPATH))
                            {
                                Directory.CreateDirectory(IMPORTPATH);
                            }
                            // The posted-file keys are compared with the client id after
                            // "Wizard1_" is turned into "Wizard1$", so Wizard1_imgCamera_27
                            // becomes Wizard1$imgCamera_27.
                            string field_id = Image.ClientID.Replace("Wizard1_", "Wizard1$");

                            try
                            {
                                // Get the HttpFileCollection
                                HttpFileCollection hfc = Request.Files;
                                // Every posted file is scanned and kept only when its key belongs
                                // to this question's input, so photos from other questions are not
                                // mixed in.
                                for (int i1 = 0; i1 < hfc.Count; i1++)
                                {
                                    int i2 = i1 + 1;
                                    HttpPostedFile hpf = hfc[i1];
                                    if (field_id == hfc.AllKeys[i1])
                                    {
                                        if (hpf.ContentLength > 0)
                                        {
                                            filenames = System.IO.Path.GetFileName(hpf.FileName);

                                            // Each saved photo gets a new name regardless of its
                                            // original: the evaluation name without hyphens,
                                            // master id, header id, question id, timestamp and the
                                            // file's 1-based position in Request.Files, always
                                            // ending .png, such as Audit_1_42_27_<stamp>_2.png.
                                            filenames = filenames.Replace(filenames, strEvalName.Replace("-", "") + "_" + strEvaluationMasterID + "_" + strEvalID + "_" + dtStepData.Rows[i]["QuestionID"].ToString() + "_" + dateString + "_" + i2 + ".png");

                                            string fileToPath = System.IO.Path.Combine(IMPORTPATH, filenames);
                                            hpf.SaveAs(fileToPath);
                                            // Names are collected comma-separated and stored in
                                            // IsAttachmentDetails of the new detail row.
                                            strImageName = strImageName + filenames.ToString() + ",";
                                        }
                                    }
                                }
                                strImageName = strImageName.TrimEnd(',');
                                exp.WriteToLog("File uploaded successfully!", "line No 2178");

                            }
                            catch (Exception Exp)
                            {
                                // A failed upload is written into the response and the answer is
                                // still inserted, with the names collected so far.
                                Response.Write("File upload failed: " + Exp.Message);
                            }

                        }
                        strQuery = "Insert into EvaluationQuestionAnswersDetails(EvaluationQuestionAnswersMasterID,QuestionID,Answers,EvaluationMasterID,IsAttachmentDetails) values(" + intEvaluationQuestionAnswersMasterID + ",'" +
                        dtStepData.Rows[i]["QuestionID"].ToString() + "','" + SqlText(dtStepData.Rows[i]["ColumnValue"].ToString()) + "'," + intEvaluationMasterID + ",'"+ strImageName + "')";

                    }
                    else // Update Datatable
                    {
                        string filedsave = string.Empty;
                        string filenames = string.Empty;
                        // The stored names are counted so new photos continue the numbering: with
                        // "a.png,b.png" stored the count is 2 and the next photo gets suffix 3.
                        strQuery = "select IsAttachmentDetails from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + dtStepData.Rows[i]["QuestionID"].ToString() + "'";
                        string fName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        string[] count = Convert.ToString(fName).Split(',');
                        int filenames_count = 0;
                        // An empty value counts as 0, since splitting "" still yields one element.
                        if (fName != "")
                        {
                            filenames_count = Convert.ToInt32(count.Count());
                        }
                        strQuery = "select name from EvaluationMaster where id='" + strEvaluationMasterID + "'";
                        string strEvalName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        strQuery = "select id from EvaluationQuestionAnswersMaster where EvaluationMasterID='" + strEvaluationMasterID + "'";
                        string strEvalID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        strQuery = "select name from SETTINGS where id='IMPORTPATH'";
                        filedsave = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        filedsave += "SurveyDocument";
                        String dateString = DateTime.Now.ToString("ddMMMyyyHHmmss");

                        HtmlInputFile Image = (HtmlInputFile)Wizard1.FindControl("imgCamera_" + dtStepData.Rows[i]["QuestionID"].ToString());
                        if (Image != null && Image.PostedFile != null && Image.PostedFile.ContentLength > 0)
                        {
                            if (!Directory.Exists(filedsave))
                            {
                                Directory.CreateDirectory(filedsave);
                            }
                            string field_id = Image.ClientID.Replace("Wizard1_", "Wizard1$");
                            try
                            {
                                // Get the HttpFileCollection
                                HttpFileCollection hfc = Request.Files;
                                for (int i1 = 0; i1 < hfc.Count; i1++)
                                {
                                    HttpPostedFile hpf = hfc[i1];
                                    
                                    if (field_id == hfc.AllKeys[i1])
                                    {
                                        // The counter rises for every matching file, empty ones
                                        // included.
                                        filenames_count++;
                                        if (hpf.ContentLength > 0)
                                        {
                                            filenames = System.IO.Path.GetFileName(hpf.FileName);

                                            filenames = filenames.Replace(filenames, strEvalName.Replace("-", "") + "_" + strEvaluationMasterID + "_" + strEvalID + "_" + dtStepData.Rows[i]["QuestionID"].ToString() + "_" + dateString + "_" + filenames_count + ".png");

                                            string fileToPath = System.IO.Path.Combine(filedsave, filenames);
                                            hpf.SaveAs(fileToPath);
                                            strImageName = strImageName + filenames.ToString() + ",";
                                        }
                                    }
                                }
                                // New names are appended to the stored list; with nothing stored
                                // the leading comma is trimmed, so "" plus x.png gives x.png.
                                strImageName = fName + "," + strImageName.TrimEnd(',');
                                strImageName = strImageName.TrimStart(',');
                                exp.WriteToLog("File uploaded successfully!", "line No 2220");

                            }
                            catch (Exception Exp)
                            {
                                exp.WriteToLog("File upload failed: ", Exp.ToString());
                            }
                        }
                        // IsAttachmentDetails is rewritten only when a photo was saved in this
                        // request; otherwise only the answer changes.
                        if (filenames != string.Empty)
                        {
                            strQuery = "Update EvaluationQuestionAnswersDetails set Answers= '" + SqlText(dtStepData.Rows[i]["ColumnValue"].ToString()) + "', IsAttachmentDetails='" + strImageName + "'" +
                                " where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + dtStepData.Rows[i]["QuestionID"].ToString() + "'";
                        }
                        else
                        {
                            strQuery = "Update EvaluationQuestionAnswersDetails set Answers= '" + SqlText(dtStepData.Rows[i]["ColumnValue"].ToString()) + "'" +
                            " where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + dtStepData.Rows[i]["QuestionID"].ToString() + "'";
                        }
                    }
                    // A false result is turned into an exception so the catch below marks the
                    // whole save as failed.
                    bool isSave = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (!isSave)
                    {
                        throw new Exception("Error while executing Query.");

                    }
                }
            }
        }
        catch (Exception Exp)
        {
            // The last query text is logged before the exception to show which statement failed.
            exp.WriteToLog("EvaluationDetails.aspx.cs:Wizard1_NextButtonClick() -> Save()", strQuery);
            exp.WriteToLog("EvaluationDetails.aspx.cs:Wizard1_NextButtonClick() -> Save()", Exp.ToString());
            IsSaved = false;
        }
        return IsSaved;
    }

    /// <summary>
    /// Looks up a UserMaster row whose Login equals the userid value and whose password equals the
    /// MD5Hash result for the password value. Any match sets Session["UserId"] and
    /// Session["UserAreaId"] and returns true; no match or an error returns false.
    /// </summary>
    private bool IsAuthorizedUser()
    {
        bool isValid = false;
        try
        {
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code with userid:" + Request.QueryString["userid"].ToString());
            string conn = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string userQryStr = string.Empty;
            string logrole = string.Empty;
            string logvalue = string.Empty;
            DataSet dsLogin = new DataSet();

            if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
            {
                // Both values go through SqlText, and the password is compared only in its hashed
                // form.
                userQryStr = "select id, Name, type, Areaid from usermaster where Login='" + SqlText(Request.QueryString["userid"].ToString()) + "' and password='" + SqlText(PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString())) + "'";
                dsLogin = genObj.ExecuteSQL(conn, userQryStr);
                if (dsLogin != null)
                {
                    // If several rows match, each overwrites the session values, so the last one
                    // wins.
                    for (int i = 0; i < dsLogin.Tables[0].Rows.Count; i++)
                    {
                        strLoginId = dsLogin.Tables[0].Rows[i]["id"].ToString();
                        username = dsLogin.Tables[0].Rows[i]["Name"].ToString();
                        usertype = dsLogin.Tables[0].Rows[i]["type"].ToString();
                        userarea = dsLogin.Tables[0].Rows[i]["Areaid"].ToString();
                        Session["UserId"] = strLoginId;//UserId
                        Session["UserAreaId"] = userarea;
                        isValid = true;


                    }
                }
            }
            else
            {
                isValid = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }
        return isValid;
    }
    /// <summary>
    /// Pushes one header's stored answers into the controls already built for this evaluation,
    /// matched by the same ID prefixes used when building them. Lists and radios are cleared before
    /// selecting, while text boxes and comment boxes keep their current text when no answer is
    /// stored.
    /// </summary>
    private bool FillData(int EvaluationMasterID, int EvaluationAnswerMasterID)
    {
        bool IsFilled = true;
        string strControlName = string.Empty, strValue = string.Empty, strQuestionId = string.Empty, strMaxId = string.Empty;
        DataSet ds = new DataSet();
        DataSet dsStepData = new DataSet();


        try
        {
            strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";
            strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // Unlike the build, this query keeps the outlet and order questions; when they were
            // left out of the form their controls do not exist, FindControl returns null and they
            // are skipped.
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where" +
                " EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID +
                " order by sequence";
            DataSet dsControls = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            strQuery = "select * from EvaluationQuestionAnswersMaster where ID='" + EvaluationAnswerMasterID + "'";
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            strQuery = "select * from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' order by QuestionId";
            dsStepData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            for (int i = 0; i < dsControls.Tables[0].Rows.Count; i++)
            {
                strControlName = Convert.ToString(dsControls.Tables[0].Rows[i]["ControlType"]);
                strQuestionId = Convert.ToString(dsControls.Tables[0].Rows[i]["QuestionId"]);

                switch (strControlName)
                {
                    case "DropDownList":
                        DropDownList ddlDropDownList = (DropDownList)Wizard1.FindControl("txt_" + strQuestionId);
                        if (ddlDropDownList != null)
                        {
                            // Clearing first stops an earlier header's selection from showing when
                            // this header has no answer for the question.
                            ddlDropDownList.SelectedValue = null;
                            if (dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                                if (drValue.Length > 0)
                                {
                                    // NA is not selected in lists because it is not one of their
                                    // values; text boxes, by contrast, receive "NA" as text, which
                                    // EnableDisableWizardControlStep blanks again when the step is
                                    // marked applicable.
                                    if (Convert.ToString(drValue[0][3]) != "NA")
                                    {
                                        ddlDropDownList.SelectedValue = Convert.ToString(drValue[0][3]);
                                    }
                                }
                            }
                            else
                            {
                                // The executive list selects the header's UserId padded with zeros
                                // to 15 characters, as in the build.
                                ddlDropDownList.SelectedValue = Convert.ToString(ds.Tables[0].Rows[0]["UserId"]).PadLeft(15, '0');
                            }
                        }
                        break;
                    case "Textbox":
                        TextBox txtTextbox = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (txtTextbox != null)
                        {
                            if (dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                                if (drValue.Length > 0)
                                {
                                    txtTextbox.Text = (string)drValue[0][3];
                                }
                            }
                            else
                            {
                                txtTextbox.Text = Convert.ToString(ds.Tables[0].Rows[0]["UserId"]);
                            }
                        }
                        break;
                    case "MultiLine":
                        TextBox txtMultiLine = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (txtMultiLine != null)
                        {
                            if (dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                            {
                                DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                                if (drValue.Length > 0)
                                {
                                    txtMultiLine.Text = (string)drValue[0][3];
                                }
                            }
                            else
                            {
                                txtMultiLine.Text = Convert.ToString(ds.Tables[0].Rows[0]["UserId"]);
                            }
                        }
                        break;
                    case "StarRating":
                        Rating rating1 = (Rating)Wizard1.FindControl("rating1_" + strQuestionId);
                        if (rating1 != null && dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                        {
                            DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");
                            if (drValue.Length > 0 && (string)drValue[0][3] != "" && (string)drValue[0][3] != "NA")
                            {
                                rating1.CurrentRating = Convert.ToInt32(drValue[0][3]);
                                // Replaying the change adds the rating to the session table and
                                // updates the average and the comment requirement, as if the user
                                // had clicked it.
                                rating1_Changed(rating1, null);
                            }
                        }

                        break;
                    case "Calender":
                        TextBox txtCalender = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (txtCalender != null && dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                        {
                            DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");
                            if (drValue.Length > 0)
                            {
                                // Session["CalenderDate"] ends up holding the last calendar answer
                                // filled.
                                Session["CalenderDate"] = Convert.ToString(drValue[0][3]);
                                txtCalender.Text = Convert.ToString(drValue[0][3]);
                            }
                        }
                        break;
                    case "RadioButton":
                        HtmlTableCell tdA = new HtmlTableCell();
                        RadioButtonList radio = (RadioButtonList)Wizard1.FindControl("txt_" + strQuestionId);
                        if (radio != null)
                        {
                            // Radios are cleared first and NA is never selected, as with drop-down
                            // lists.
                            radio.SelectedValue = null;

                            DataRow[] drValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (drValue.Length > 0)
                            {
                                if (Convert.ToString(drValue[0][3]) != "NA")
                                {
                                    radio.SelectedValue = Convert.ToString(drValue[0][3]);
                                }
                            }

                            if (drValue.Length > 0)
                            {
                                HtmlTable htmlTableOne = new HtmlTable();
                                HtmlTableRow htmlRowOne = new HtmlTableRow();
                                htmlRowOne.EnableViewState = true;
                                htmlRowOne.Attributes.Add("runat", "server");

                                HtmlTableCell tdImage = new HtmlTableCell();
                                if (Convert.ToString(drValue[0][5]) != "")
                                {
                                    string IMPORTPATH = null;
                                    strQuery = "select name from SETTINGS where id='IMPORTPATH'";
                                    IMPORTPATH = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                                    //IMPORTPATH stores path  
                                    string[] arrfilename = Convert.ToString(drValue[0][5]).Split(',');
                                    for (int k = 0; k < arrfilename.Length; k++)
                                    {
                                        string IMPORTPATH1 = "";
                                        IMPORTPATH1 = IMPORTPATH + "SurveyDocument\\" + arrfilename[k];
                                        Button myControl = new Button();
                                        myControl.ID = "Image_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "_" + k;
                                        myControl.Attributes.Add("href", IMPORTPATH1);
                                        myControl.Attributes.Add("download", "download");
                                        myControl.Attributes.Add("runat", "server");
                                        myControl.Attributes.Add("alt", "download");
                                        myControl.Attributes.Add("onclick", "DownloadFile(" + IMPORTPATH1 + ")");
                                        myControl.Attributes.Add("style", "border:none;background: none; color: black;");
                                        myControl.Attributes.Add("Class", "btnDown");
                                        myControl.Text = arrfilename[k];
                                        myControl.Click += (s, ev) => DownloadFile(s, ev, IMPORTPATH1);
                                        tdImage.Controls.Add(myControl);
                                        htmlRowOne.Cells.Add(tdImage);
                                        htmlTableOne.Rows.Add(htmlRowOne);
                                        tdA.Controls.Add(htmlTableOne);

                                        Button Delete = new Button();
                                        Delete.ID = "Delete_" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "_" + k;
                                        Delete.Attributes.Add("href", IMPORTPATH1);
                                        Delete.Attributes.Add("download", "download");
                                        myControl.Attributes.Add("runat", "server");
                                        Delete.Attributes.Add("alt", "download");
                                        Delete.Attributes.Add("onclick", "DownloadFile(" + IMPORTPATH1 + ")");
                                        Delete.Attributes.Add("style", "border:none;background: none; color: red;");
                                        Delete.Text = "X";
                                        Delete.Click += (s, ev) => FileDelete(s, ev, IMPORTPATH1, Convert.ToString(drValue[0][0]), arrfilename);
                                        tdImage.Controls.Add(Delete);
                                        htmlRowOne.Cells.Add(tdImage);
                                        htmlTableOne.Rows.Add(htmlRowOne);
                                        tdA.Controls.Add(htmlTableOne);
                                    }


                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                if (dsControls.Tables[0].Rows[i]["IsComments"].ToString().ToUpper() == "TRUE")
                {
                    TextBox txtComments = (TextBox)Wizard1.FindControl("txtComment_" + strQuestionId);
                    if (txtComments != null)
                    {
                        if (dsControls.Tables[0].Rows[i]["QuestionID"].ToString() != strEvaluationToolExecutiveQuestionID)
                        {
                            // Comment answers are looked up under the question id plus "_1".
                            DataRow[] drCValue = dsStepData.Tables[0].Select("QuestionID ='" + dsControls.Tables[0].Rows[i]["QuestionID"].ToString() + "_1'", "ID ASC");
                            if (drCValue.Length > 0)
                            {
                                txtComments.Text = (string)drCValue[0][3];
                            }
                        }
                    }
                }
            }
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:FillData()", Exp.ToString());
        }
        return IsFilled;
    }

    /// <summary>
    /// Starts a new evaluation: empties the rating table, clears the header id so Save on step 1
    /// inserts a new header, resets every control and opens step 1.
    /// </summary>
    protected void btnAddNew_Click(object sender, EventArgs e)
    {
        try
        {
            lblFinalMessage.Text = "";
            lblExecutive.Text = "";
            // The session table is cleared in place, so the same object stays in Session, now
            // empty.
            dtRating = (DataTable)Session["dtRating"];
            if (dtRating != null)
            {
                dtRating.Rows.Clear();
                Session["dtRating"] = dtRating;
            }

            strEvaluationMasterID = Request.QueryString["EvaluationMasterID"];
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
            Session["EvaluationQuestionAnswersMasterID"] = null;
            ResetData(intEvaluationMasterID);
            Wizard1.ActiveStepIndex = 1;
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:CalculateAverage()", Exp.ToString());
        }
    }
    /// <summary>
    /// Averages the Rating column of the session table and shows it with two decimals: "4","2","5"
    /// give 11 / 3 = 3.67. An empty table divides 0.0 by 0, which yields NaN rather than an
    /// exception, so the else branch shows 0.00.
    /// </summary>
    private double CalculateAverage()
    {
        double AveValue = 0;
        double doubleTotal = 0;
        try
        {
            dtRating = (DataTable)Session["dtRating"];
            // A null session table throws here; the exception is logged and 0 is returned.
            for(int i=0;i<dtRating.Rows.Count;i++)
            {
                doubleTotal += Convert.ToDouble((string)dtRating.Rows[i]["Rating"]);
            }

            // Dividing a double by the int count is floating-point division, so 7 / 2 gives 3.5,
            // not 3.
            AveValue = Convert.ToDouble(doubleTotal) / Convert.ToInt32(dtRating.Rows.Count);
            if (AveValue > 0)
            {
                lblAvg.Text = "Average : " + string.Format("{0:0.00}", AveValue);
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
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:CalculateAverage()", Exp.ToString());
        }
        return AveValue;
    }

    /// <summary>
    /// Switches the footer to edit mode and lists the executives this evaluator has evaluated after
    /// the closure date cached in Session["minDate"].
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
            // DISTINCT on id and name lists each executive once, however many evaluations exist.
            strQuery = "select distinct EvaluationQuestionAnswersMaster.UserId as ID,UserMaster.Name from EvaluationQuestionAnswersMaster,UserMaster where EvaluatorID='" + (string)Session["UserId"] + "' and EvaluationQuestionAnswersMaster.UserId = UserMaster.ID" +
                " and EvaluationQuestionAnswersMaster.CreatedDate > '" + Session["minDate"] + "'";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EditExecutive", strQuery);
            ddlExecutive.DataSource = ds;
            ddlExecutive.DataTextField = "NAME";
            ddlExecutive.DataValueField = "ID";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select Value");
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:btnEdit_Click()", Exp.ToString());
        }
    }

    protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The chosen executive's headers are listed newest first, showing CreatedDate as text
            // and carrying the header id as value.
            strQuery = "select distinct ID,CreatedDate from EvaluationQuestionAnswersMaster where EvaluatorID='" + (string)Session["UserId"] + "' and UserId='" + SqlText(ddlExecutive.SelectedValue) + "'" +
                " and CreatedDate > '" + Session["minDate"] + "' order by CreatedDate desc";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EditExecutive", strQuery);
            ddlEvaluationDate.DataSource = ds;
            ddlEvaluationDate.DataTextField = "CreatedDate";
            ddlEvaluationDate.DataValueField = "ID";
            ddlEvaluationDate.DataBind();
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:btnEdit_Click()", Exp.ToString());
        }
    }
    /// <summary>
    /// Opens the chosen past evaluation for editing: rebuilds the rating table and average, shows
    /// the executive, stores the header id, fills the controls and moves to step 1.
    /// </summary>
    protected void btnEditEvaluation_Click(object sender, EventArgs e)
    {
        try
        {


            // The evaluator id filter keeps the lookup to this evaluator's own headers.
            strQuery = "select Id,UserId, EvaluationComplete from EvaluationQuestionAnswersMaster where EvaluatorId='" + Session["UserId"] + "' and ID='" + SqlText(ddlEvaluationDate.SelectedValue) + "'";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                int evqamid = Convert.ToInt32(ds.Tables[0].Rows[0]["Id"].ToString());

                //Fill Rating Table
                strQuery = "select QuestionId as QuestionID, Answers as Rating from EvaluationQuestionAnswersDetails where QuestionId in(" +
                        " select QuestionId from EvaluationQuestionMapping where controlType='StarRating') and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0" +
                        " and EvaluationQuestionAnswersMasterID=" + evqamid + " and EvaluationQuestionAnswersDetails.Answers <> 'NA'";

                DataSet dsRating = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "RatingData", strQuery);
                // The average is refreshed even when the evaluation has no ratings, in which case
                // it shows 0.00.
                if (dsRating != null && dsRating.Tables.Count > 0)
                {
                    dtRating = dsRating.Tables[0];
                    Session["dtRating"] = dtRating;
                    CalculateAverage();
                }

                IsEvaluationComplete = false;
                Session["IsEvaluationComplete"] = "0";

                //Fill Last Executive Visited
                strQuery = "Select Name from UserMaster where Id='" + ds.Tables[0].Rows[0]["UserId"].ToString().PadLeft(15, '0') + "'";
                string strExecutiveName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                Session["ExecutiveName"] = strExecutiveName;
                divExecutive.Visible = true;
                lblExecutive.Text = strExecutiveName;
                // The stored id makes later saves update this header instead of inserting one.
                Session["EvaluationQuestionAnswersMasterID"] = evqamid;
                // intEvaluationMasterID comes from OnInit's parse of the query string.
                FillData(intEvaluationMasterID, evqamid);
                // Step 1 is below the checkbox range, so the branch below hides the not-applicable
                // checkbox here.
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
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:btnEdit_Click()", Exp.ToString());
        }
    }

    /// <summary>
    /// Applies the not-applicable checkbox to its step. Ticking disables the step's inputs and
    /// validators; unticking enables them and deletes that step's saved NA answers.
    /// </summary>
    protected void chkNApplicable_CheckedChanged(object sender, EventArgs e)
    {
        int intStepIndex = 0;
        // Session["StepIndex"] holds the step last prepared by navigation or Page_Load; the active
        // index is only a fallback.
        if (Session["StepIndex"] != null)
        {
            intStepIndex = Convert.ToInt32(Session["StepIndex"]);
        }
        else
        {
            intStepIndex = Wizard1.ActiveStepIndex;
        }
        // intEvaluationMasterID was parsed in OnInit of this same request.
        EnableDisableWizardControlStep(intEvaluationMasterID, intStepIndex, chkNApplicable.Checked);

        if (!chkNApplicable.Checked)
        {
            if (Session["EvaluationQuestionAnswersMasterID"] != null)
            {
                intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
            }
            // Deletion only happens when the step's saved answers are NA, so unticking the box on
            // a step answered normally deletes nothing.
            DeleteNotApplicableStepData(intEvaluationMasterID, intEvaluationQuestionAnswersMasterID, intStepIndex);
        }
    }

    /// <summary>
    /// Enables or disables every input and validator of one step, found through the same
    /// step-to-ParentId mapping as RetriveDataOfWizardControlStep. Disabling also resets star
    /// ratings and removes them from the average; enabling blanks inputs that show "NA".
    /// </summary>
    public bool EnableDisableWizardControlStep(int EvaluationMasterID, int WizardActiveIndex, bool isNotApplicable)
    {
        string strQuery = string.Empty;
        string strControlName = string.Empty;
        string strQuestionId = string.Empty;
        string strValue = string.Empty;
        string strParendId = string.Empty;
        bool HasStepCompleted = true;
        bool IsMandatory = false;

        try
        {
            strQuery = "SELECT ROW_NUMBER() OVER (ORDER BY A.ParentId ) AS [RowIndex],A.ParentId from (select distinct Isnull(ParentId,0) as ParentId " +
                       " from EvaluationQuestionMapping" +
                       " where EvaluationMasterID = " + EvaluationMasterID + ") as A";
            DataSet dsParent = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);
            string strRowIndex = Convert.ToString(WizardActiveIndex);
            DataRow[] dr = dsParent.Tables[0].Select("RowIndex='" + strRowIndex + "'");
            if (dr.Length > 0)
            {
                strParendId = dr[0]["ParentId"].ToString();
            }

            strQuery = "select QuestionHeading,Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where" +
                " EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID +
                " and Isnull(ParentId,0) ='" + strParendId + "'";
            DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            DataRow[] dr1 = ds.Tables[0].Select("ParentId ='" + strParendId + "'");
            if (dr1.Length > 0)
            {
                foreach (DataRow drControls in dr1)
                {
                    strControlName = Convert.ToString(drControls["ControlType"]);
                    strQuestionId = Convert.ToString(drControls["QuestionId"]);
                    if (drControls["Required"].ToString().ToUpper() == "TRUE")
                    {
                        IsMandatory = true;
                    }
                    else
                    {
                        IsMandatory = false;
                    }

                    switch (strControlName)
                    {
                        case "DropDownList":
                            DropDownList ddlDropDownList = (DropDownList)Wizard1.FindControl("txt_" + strQuestionId);
                            if (ddlDropDownList != null)
                            {
                                // Lists are only enabled or disabled; their selection is kept.
                                if (isNotApplicable)
                                {
                                    ddlDropDownList.Enabled = false;
                                }
                                else
                                {
                                    ddlDropDownList.Enabled = true;
                                }
                            }
                            break;
                        case "Textbox":
                            TextBox txtTextbox = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (txtTextbox != null)
                            {
                                if (isNotApplicable)
                                {
                                    txtTextbox.Enabled = false;
                                }
                                else
                                {
                                    txtTextbox.Enabled = true;
                                    // "NA" text comes from a saved not-applicable answer; it is
                                    // blanked so a real value can be typed.
                                    if (txtTextbox.Text == "NA")
                                    {
                                        txtTextbox.Text = "";
                                    }
                                }
                            }
                            break;
                        case "MultiLine":
                            TextBox txtMultiLine = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                            if (txtMultiLine != null)
                            {
                                if (isNotApplicable)
                                {
                                    txtMultiLine.Enabled = false;
                                }
                                else
                                {
                                    txtMultiLine.Enabled = true;
                                    if (txtMultiLine.Text == "NA")
                                    {
                                        txtMultiLine.Text = "";
                                    }
                                }
                            }
                            break;
                        case "StarRating":
                            Rating rating1 = (Rating)Wizard1.FindControl("rating1_" + strQuestionId);
                            if (rating1 != null)
                            {
                                if (isNotApplicable)
                                {
                                    rating1.ReadOnly = true;
                                    // A rating set back to 0 is removed from the session table so
                                    // a not-applicable step no longer counts in the average.
                                    if (rating1.CurrentRating > 0)
                                    {
                                        rating1.CurrentRating = 0;
                                        dtRating = (DataTable)Session["dtRating"];
                                        DataRow[] dr2 = dtRating.Select("QuestionID='" + strQuestionId + "'");
                                        if (dr2.Length > 0)
                                        {
                                            dtRating.Rows.Remove(dr2[0]);
                                        }
                                        Session["dtRating"] = dtRating;
                                        CalculateAverage();
                                    }
                                }
                                else
                                {
                                    rating1.ReadOnly = false;
                                }
                            }
                            break;
                        case "Calender":
                            TextBox txtCalender = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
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
                        default:
                            break;
                    }
                    // Hiding the validators of a disabled step lets its empty inputs pass when
                    // moving on.
                    if (IsMandatory)
                    {
                        /* Validating only the question not comments */
                        RequiredFieldValidator rfv = (RequiredFieldValidator)Wizard1.FindControl("RFV_" + strQuestionId);
                        if (rfv != null)
                        {
                            if (isNotApplicable)
                            {
                                rfv.Visible = false;
                                rfv.IsValid = false;
                            }
                            else
                            {
                                rfv.Visible = true;
                                rfv.IsValid = true;
                            }
                        }
                    }
                    /* Validating only the comments*/
                    if (drControls["IsComments"].ToString().ToUpper() == "TRUE")
                    {
                        TextBox txtComments = (TextBox)Wizard1.FindControl("txtComment_" + strQuestionId);
                        if (txtComments != null)
                        {
                            if (isNotApplicable)
                            {
                                txtComments.Enabled = false;
                            }
                            else
                            {
                                txtComments.Enabled = true;
                                if (txtComments.Text == "NA")
                                {
                                    txtComments.Text = "";
                                }
                            }
                        }
                        // Comment validators follow the not-applicable state whether or not the
                        // question itself is required.
                        RequiredFieldValidator rfv = (RequiredFieldValidator)Wizard1.FindControl("RFVComment_" + strQuestionId);
                        if (rfv != null)
                        {
                            if (isNotApplicable)
                            {
                                rfv.Visible = false;
                                rfv.IsValid = false;
                            }
                            else
                            {
                                rfv.Visible = true;
                                rfv.IsValid = true;
                            }
                        }
                    }

                }
            }
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:DisableWizardControlStep()", Exp.ToString());
        }
        return HasStepCompleted;
    }

    /// <summary>
    /// Tells whether the given step's saved answers were stored as NA. It numbers the distinct
    /// (ParentId, IsNotApplicable) pairs of answered, non-comment questions by ParentId and checks
    /// the pair numbered as the step. The numbering lines up with steps only while every earlier
    /// group has answers, and a group holding both NA and other answers takes two numbers.
    /// </summary>
    private bool IsNotApplicableStep(int EvaluationMasterID, int EvaluationAnswerMasterID, int WizardActiveIndex)
    {
        bool IsNotApplicableStep = false;
        try
        {
            //To get all data from EvaluationQuestionAnswersDetails for IsNotApplicable and parentId
            strQuery = "select ROW_NUMBER() OVER (ORDER BY A.ParentId) AS [RowIndex],parentid,IsNotApplicable from (select distinct Isnull(ParentId,0) as parentid," +
                        "case when EvaluationQuestionAnswersDetails.Answers ='NA' then 1 else 0 End as IsNotApplicable from EvaluationQuestionAnswersDetails,EvaluationQuestionMapping" +
                        " where EvaluationQuestionAnswersDetails.QuestionId = EvaluationQuestionMapping.QuestionId" +
                        " and EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' and EvaluationQuestionMapping.EvaluationMasterID = " + EvaluationMasterID +
                        " and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0" +
                        " ) as A";
            DataSet dsNotApplicableCheck = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);
            // Example: group 0 answered normally and group 1 all NA give rows 1 (0, not NA) and 2
            // (1, NA), so step 2 is reported not applicable.
            DataRow[] dr = dsNotApplicableCheck.Tables[0].Select("RowIndex ='" + WizardActiveIndex + "' and IsNotApplicable = 1");
            if (dr.Length > 0)
            {
                IsNotApplicableStep = true;
            }
            else
            {
                IsNotApplicableStep = false;
            }
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:IsNotApplicableStep()", Exp.ToString());

        }
        return IsNotApplicableStep;
    }
    /// <summary>
    /// Deletes all saved answers of one step, comments included, but only when that step is
    /// currently stored as NA; it finds the step with the same numbering as IsNotApplicableStep.
    /// </summary>
    private bool DeleteNotApplicableStepData(int EvaluationMasterID, int EvaluationAnswerMasterID, int WizardActiveIndex)
    {
        bool isDeleted = false;
        int intParentId = 0;

        try
        {
            //To get all data from EvaluationQuestionAnswersDetails for IsNotApplicable and parentId
            strQuery = "select ROW_NUMBER() OVER (ORDER BY A.ParentId) AS [RowIndex],parentid,IsNotApplicable from (select distinct Isnull(ParentId,0) as parentid," +
                        "case when EvaluationQuestionAnswersDetails.Answers ='NA' then 1 else 0 End as IsNotApplicable from EvaluationQuestionAnswersDetails,EvaluationQuestionMapping" +
                        " where EvaluationQuestionAnswersDetails.QuestionId = EvaluationQuestionMapping.QuestionId" +
                        " and EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' and EvaluationQuestionMapping.EvaluationMasterID = " + EvaluationMasterID +
                        " and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0" +
                        " ) as A";

            DataSet dsNotApplicableCheck = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);
            // The row has to carry both the step's number and the NA flag.
            DataRow[] dr = dsNotApplicableCheck.Tables[0].Select("RowIndex ='" + WizardActiveIndex + "' and IsNotApplicable = 1");
            if (dr.Length > 0)
            {
                intParentId = Convert.ToInt32(dr[0]["parentid"]);
                isDeleted = true;

                // Detail rows are matched to questions by the id before any underscore, so comment
                // row 27_1 is deleted with question 27; SUBSTRING from position 0 returns one
                // character fewer than the length given, which yields exactly the part before '_'.
                strQuery = "delete EvaluationQuestionAnswersDetails from EvaluationQuestionAnswersDetails,EvaluationQuestionMapping where case when CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) > 0 then Substring(EvaluationQuestionAnswersDetails.QuestionId,0,CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId)) else EvaluationQuestionAnswersDetails.QuestionId end = EvaluationQuestionMapping.QuestionId" +
                    " and EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' and EvaluationQuestionMapping.EvaluationMasterID = " + EvaluationMasterID +
                    " and Isnull(ParentId,0) = '" + intParentId + "'";
                isDeleted = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (isDeleted)
                {
                    foreach (DataRow row in dr)
                    {
                        dsNotApplicableCheck.Tables[0].Rows.Remove(row);
                    }
                }
            }
            else
            {
                isDeleted = false;
            }
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:IsNotApplicableStep()", Exp.ToString());
            isDeleted = false;
        }
        return isDeleted;
    }

    /// <summary>
    /// Empties every built input for a fresh evaluation and shows all validators again.
    /// </summary>
    private bool ResetData(int EvaluationMasterID)
    {
        bool IsReset = true;
        string strControlName = string.Empty, strValue = string.Empty, strQuestionId = string.Empty;
        bool IsMandatory = false;
        try
        {
            strQuery = "select name from settings where id='EvaluationToolExecutiveQuestionID'";
            strEvaluationToolExecutiveQuestionID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);


            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where" +
                " EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID +
                " order by sequence";
            DataSet dsControls = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            for (int i = 0; i < dsControls.Tables[0].Rows.Count; i++)
            {
                strControlName = Convert.ToString(dsControls.Tables[0].Rows[i]["ControlType"]);
                strQuestionId = Convert.ToString(dsControls.Tables[0].Rows[i]["QuestionId"]);
                if (dsControls.Tables[0].Rows[i]["Required"].ToString().ToUpper() == "TRUE")
                {
                    IsMandatory = true;
                }
                else
                {
                    IsMandatory = false;
                }

                switch (strControlName)
                {
                    case "DropDownList":
                        DropDownList ddlDropDownList = (DropDownList)Wizard1.FindControl("txt_" + strQuestionId);
                        if (ddlDropDownList != null)
                        {
                            // Index 0 is the "Select Value" placeholder inserted when the list was
                            // built.
                            ddlDropDownList.SelectedIndex = 0;
                        }
                        break;
                    case "Textbox":
                        TextBox txtTextbox = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (txtTextbox != null)
                        {
                            txtTextbox.Text = "";
                        }
                        break;
                    case "MultiLine":
                        TextBox txtMultiLine = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (txtMultiLine != null)
                        {
                            txtMultiLine.Text = "";
                        }
                        break;
                    case "StarRating":
                        Rating rating1 = (Rating)Wizard1.FindControl("rating1_" + strQuestionId);
                        if (rating1 != null)
                        {
                            rating1.CurrentRating = 0;
                        }
                        break;
                    case "Calender":
                        TextBox txtCalender = (TextBox)Wizard1.FindControl("txt_" + strQuestionId);
                        if (txtCalender != null)
                        {
                            // The calendar text itself is not cleared; only the session date is
                            // set to now.
                            Session["CalenderDate"] = DateTime.Now;

                        }
                        break;
                    case "RadioButton":
                        RadioButtonList rbl = (RadioButtonList)Wizard1.FindControl("txt_" + strQuestionId);

                        // Attachment buttons are blanked for as many names as are stored for the
                        // current header id, found by the Image_ and Delete_ ID pattern with k
                        // counting from 0.
                        strQuery = "select IsAttachmentDetails from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + strQuestionId + "'";
                        string fName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        string[] count = Convert.ToString(fName).Split(',');
                        int filenamecount = 0;
                        if (fName != "")
                        {
                            filenamecount = Convert.ToInt32(count.Count());
                        }
                        for (int z = 0; z < filenamecount; z++)
                        {
                            Button Image = (Button)Wizard1.FindControl("Image_" + strQuestionId + "_" + z);
                            Button Delete = (Button)Wizard1.FindControl("Delete_" + strQuestionId + "_" + z);

                            if (Image != null && Delete != null)
                            {
                                Image.Text = string.Empty;
                                Delete.Text = string.Empty;
                            }
                        }
                        if (rbl != null)
                        {
                            // ClearSelection keeps the list items and only removes the chosen one.
                            rbl.ClearSelection();
                        }
                        break;
                    default:
                        break;
                }
                if (IsMandatory)
                {
                    /* Validating only the question not comments */
                    RequiredFieldValidator rfv = (RequiredFieldValidator)Wizard1.FindControl("RFV_" + strQuestionId);
                    if (rfv != null)
                    {
                        // Validators are shown again, undoing any not-applicable step.
                        rfv.Visible = true;
                        rfv.IsValid = true;
                    }
                }
                /* Validating only the comments*/

                if (dsControls.Tables[0].Rows[i]["IsComments"].ToString().ToUpper() == "TRUE")
                {
                    TextBox txtComments = (TextBox)Wizard1.FindControl("txtComment_" + strQuestionId);
                    if (txtComments != null)
                    {
                        txtComments.Text = "";

                    }
                    RequiredFieldValidator rfv = (RequiredFieldValidator)Wizard1.FindControl("RFVComment_" + strQuestionId);
                    if (rfv != null)
                    {
                        rfv.Visible = true;
                        rfv.IsValid = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("EvaluationDetails.aspx.cs:ResetData()", ex.ToString());
        }
        return IsReset;
    }

    /// <summary>
    /// Clears a star rating: the button ID ends with the question id after its first underscore, so
    /// btnReset_27 gives 27.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        Button btnReset = sender as Button;
        string ctlID = btnReset.ID;
        string rateQuestionId = ctlID.Substring(ctlID.IndexOf('_') + 1);
        Rating rating1 = (Rating)Wizard1.FindControl("rating1_" + rateQuestionId);
        if (rating1 != null)
        {
            rating1.CurrentRating = 0;
            // Replaying the change stores 0 in the rating table and, since 0 is at or below the
            // minimum, makes the comment mandatory.
            rating1_Changed(rating1, null);
        }
    }
    /// <summary>
    /// Streams an existing file to the browser as an attachment named after the file.
    /// </summary>
    protected void DownloadFile(object sender, EventArgs e, string filePath)
    {
        if (File.Exists(filePath))
        {
            System.IO.FileInfo Ofile = new System.IO.FileInfo(filePath);
            string strFileName = Ofile.Name;
            // Response.Clear discards page output already buffered, so only the file is sent.
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AddHeader("Content-Disposition", "attachment; filename=" + strFileName);
            Response.AddHeader("Content-Length", Ofile.Length.ToString());
            Response.TransmitFile(Ofile.FullName);
            Response.Flush();
            // Response.End stops the rest of the page from running after the file is sent.
            Response.End();
        }
        else
        {
            // A missing file produces a script alert in the response and a log entry.
            Response.Write("<script>alert('File not found.')</script>");
            exp.WriteToLog("File not found.)", "Line No 3114");
        }
    }
    /// <summary>
    /// Deletes one attachment file, removes its name from the list captured when the buttons were
    /// built, writes the remaining names back to the detail row whose id is EVQAD, and redirects to
    /// the same URL so the page is rebuilt with the shorter list.
    /// </summary>
    protected void FileDelete(object sender, EventArgs e, string filePath, string EVQAD, string[] imageval)
    {
        if (File.Exists(filePath))
        {
            System.IO.FileInfo Ofile = new System.IO.FileInfo(filePath);
            if (Ofile.Exists)//Check if file exists
            {
                //If yes delete it
                Ofile.Delete();
                string strImages = string.Empty;
                var result = Path.GetFileName(filePath);
                List<string> Val = imageval.ToList();
                // List.Remove takes out only the first match; deleting b.png from a.png,b.png
                // leaves "a.png".
                Val.Remove(result);
                for (int z = 0; z < Val.Count; z++)
                {
                    strImages = strImages + Val[z].ToString() + ",";
                }
                strImages = strImages.TrimEnd(',');

                strQuery = "Update EvaluationQuestionAnswersDetails set IsAttachmentDetails= '" + strImages + "'" +
                             " where ID ='" + EVQAD + "'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // Response.Redirect ends the request here.
                Response.Redirect(Request.RawUrl);
            }
        }
        else
        {
            Response.Write("<script>alert('File not found.')</script>");
            exp.WriteToLog("File not found.)", "Line No 3137");
        }
    }

    /// <summary>
    /// Recursively collects Buttons whose ID contains partialId. A matching Button's own children
    /// are not searched, and the match is a substring test, so "Delete_27" also finds Delete_270_0.
    /// </summary>
    public static List<Button> FindControlsByPartialId(Control parent, string partialId)
    {
        List<Button> foundControls = new List<Button>();

        foreach (Control control in parent.Controls)
        {
            if (control is Button && ((Button)control).ID != null && ((Button)control).ID.Contains(partialId))
            {
                foundControls.Add((Button)control);
            }
            else if (control.HasControls())
            {
                foundControls.AddRange(FindControlsByPartialId(control, partialId));
            }
        }

        return foundControls;
    }
}
