/*
 * Renders an outlet survey as table rows of input controls built at run time from question rows in
 * the database. It stores the answers as one master record plus one detail row per question. On
 * each request that passes the credential and outlet/order checks, OnInit resolves the question
 * set from the URL or Session and calls CreateDynamicWizardControl. This happens before view state
 * and posted values are applied, and Page_Load may then reload an unfinished evaluation's answers
 * on the first request. Handlers find the generated controls again by ID prefixes (txt_, rating1_,
 * txtComment_, RFV_, RFVComment_) plus the question ID, collect values through
 * RetriveDataOfWizardControlStep and write them with Save. State that must survive postbacks, such
 * as the master IDs, the rating table and the group/wholesaler box IDs, lives in Session rather
 * than in fields.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;

public partial class OutletProfileSurvey : System.Web.UI.Page
{
    #region Variable

    /// <summary>
    /// A new page object is created for each request, so these fields start from their initial
    /// values every time; anything needed across postbacks is copied to or from Session in the
    /// methods below.
    /// </summary>
    string strLoginId = string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;
    string username = string.Empty;
    string strQuery = string.Empty;
    /// <summary>
    /// Every database read and write goes through this object: ReturnScaler for single values,
    /// FillCombo and ExecuteSQL for data sets, and ExecuteSQLQuery for statements whose boolean
    /// result Save checks.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Used only to write error and trace messages through WriteToLog; handlers log exceptions here
    /// instead of letting them reach the user, except rating1_Changed and
    /// RetriveDataOfWizardControlStep, which rethrow.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Defaults to true; CreateDynamicWizardControl overwrites it from
    /// Session["IsEvaluationComplete"], treating any value other than "0" as complete, and edit
    /// mode starts as its negation.
    /// </summary>
    bool IsEvaluationComplete = true;
    string strEvaluationMasterID = string.Empty;
    /// <summary>
    /// Question set used when neither the URL nor Session supplies one; every place in the page
    /// that parses the ID falls back to 1 on an empty value.
    /// </summary>
    int intEvaluationMasterID = 1;

    string strEvaluationQuestionAnswersMasterID = string.Empty;
    /// <summary>
    /// Holds one row per star-rating question (QuestionID, Rating). Page_Load seeds it and puts it
    /// in Session["dtRating"]; rating1_Changed and EnableDisableWizardControlStep replace it with
    /// the session copy, edit it and store it back.
    /// </summary>
    DataTable dtRating = new DataTable();
    string strMinDate = string.Empty;
    double doubleAvgValue;
    /// <summary>
    /// Text of the settings row EvaluationMinRatingValue; kept in Session so rating1_Changed can
    /// decide whether a rating is low enough to require remarks.
    /// </summary>
    string strMinRatingValue = string.Empty;
    int intSteps;
    int selectedRating;
    bool flag;
    string strLatitude = "";
    string strLongitude = "";
    string strOutletId = string.Empty;
    string strOrderId = string.Empty;
    /// <summary>
    /// Set only when both userid and password are in the query string and IsAuthorizedUser finds a
    /// matching user; otherwise it stays false, which makes OnInit show the error panel and skip
    /// building the survey.
    /// </summary>
    bool IsValid;
    /// <summary>
    /// True when saved answers should be preset into the generated controls: either the evaluation
    /// is not marked complete, or a master record already exists for this outlet and order.
    /// </summary>
    bool isEdit;
    /// <summary>
    /// Primary key of the EvaluationQuestionAnswersMaster row being worked on; refreshed from
    /// Session["EvaluationQuestionAnswersMasterID"] before use, and set by Save to max(ID)+1 when a
    /// new master is inserted.
    /// </summary>
    int intEvaluationQuestionAnswersMasterID;

    #endregion Variable

    /// <summary>
    /// Runs after OnInit has built the controls. On every request it rebuilds the empty rating
    /// table (QuestionID, Rating), the display date and the minimum rating setting. Only on the
    /// first request does it look for an unfinished evaluation by the signed-in evaluator and put
    /// that evaluation's answers into the controls.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //Added DataColumn in DataTable for Rating
        dtRating.Columns.Add("QuestionID");
        dtRating.Columns.Add("Rating");

        //Getting Min Date for Choosing Convenient Time
        strQuery = "select REPLACE(CONVERT(VARCHAR,getdate() - 2,106), ' ','-')";
        // The query returns the date two days before the database server's current date, formatted
        // with SQL Server style 106 (day, abbreviated month, four-digit year) and with the spaces
        // replaced by hyphens; it is shown in lblDate and stored in Session["minDate"].
        strMinDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        Session["minDate"] = strMinDate;
        lblDate.Text = "Dated : " + strMinDate;

        //Getting MinRating which is Need Comments
        strQuery = "select name from settings where id='EvaluationMinRatingValue'";
        // rating1_Changed converts this text with Convert.ToInt32, so the setting must hold a
        // whole number or that conversion throws there.
        strMinRatingValue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        Session["MinRatingValue"] = strMinRatingValue;

        // Saved answers are loaded only on the first request, so postbacks do not overwrite what
        // the user has just entered with the stored values.
        if (!IsPostBack)
        {
            tblProfileSurvey.Visible = true;
            btnSave.Visible = true;

            try
            {
                // Session["UserId"] is set by IsAuthorizedUser during OnInit, so this query finds
                // masters started by the current evaluator that are still open (EvaluationComplete
                // = 0).
                strQuery = "select Id,UserId, EvaluationComplete from EvaluationQuestionAnswersMaster where EvaluatorId='" + Session["UserId"] + "' and EvaluationComplete = 0";
                DataSet dsData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

                // When the evaluator has several open masters only the first returned row is used;
                // with none, the else branch just publishes the empty rating table.
                if (dsData != null && dsData.Tables[0].Rows.Count > 0)
                {
                    int intAnswerMasterId = Convert.ToInt32(dsData.Tables[0].Rows[0]["Id"].ToString());

                    // Reads the star ratings already given for that master. CHARINDEX('_',
                    // QuestionId) = 0 leaves out remark rows, which Save stores under the question
                    // ID plus "_1", and rows answered "NA" are skipped, so the table holds only
                    // rating answers.
                    strQuery = "select QuestionId as QuestionID, Answers as Rating from EvaluationQuestionAnswersDetails where QuestionId in( select QuestionId from EvaluationQuestionMapping where controlType='StarRating') and CHARINDEX('_',EvaluationQuestionAnswersDetails.QuestionId) = 0 and EvaluationQuestionAnswersMasterID=" + intAnswerMasterId + " and EvaluationQuestionAnswersDetails.Answers <> 'NA'";
                    DataSet dsRating = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "RatingData", strQuery);

                    if (dsRating != null && dsRating.Tables.Count > 0)
                    {
                        // The loaded table replaces the empty one built above; its columns come
                        // from the aliases QuestionID and Rating, which rating1_Changed relies on
                        // when it selects and adds rows.
                        dtRating = dsRating.Tables[0];
                        Session["dtRating"] = dtRating;
                    }

                    //To Retrive UserName
                    strQuery = "Select Name from UserMaster where Id='" + dsData.Tables[0].Rows[0]["UserId"].ToString().PadLeft(15, '0') + "'";
                    // The query above pads the user ID on the left with zeros to 15 characters
                    // before comparing it with UserMaster.Id, so a stored value of "123" is looked
                    // up as "000000000000123".
                    string strExecutiveName = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    Session["ExecutiveName"] = strExecutiveName;

                    // Kept in Session so that the next Save updates this master instead of
                    // inserting a new one.
                    Session["EvaluationQuestionAnswersMasterID"] = intAnswerMasterId;

                    // intEvaluationMasterID was already resolved by OnInit, and the controls that
                    // FillData looks up by ID exist because CreateDynamicWizardControl ran there.
                    FillData(intEvaluationMasterID, intAnswerMasterId);

                    strQuery = "select isnull(ParentId,0) from EvaluationQuestionMapping where QuestionId in(select max(cast(QuestionId as int)) from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID = " + intAnswerMasterId + " and CHARINDEX('_',QuestionId) = 0) and EvaluationMasterId=" + intEvaluationMasterID;

                    string strUnAnsweredParentId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                }
                else
                {
                    // Even with no open evaluation the session must hold a table, because
                    // rating1_Changed casts and edits Session["dtRating"] without a null check.
                    Session["dtRating"] = dtRating;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the page still renders with whatever controls OnInit
                // built.
                exp.WriteToLog("OutletProfileSurvey.aspx.cs:Page_Load()", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Dynamic controls are created here, on every request, because ASP.NET applies view state and
    /// posted values and raises change events only for controls that exist by then. The order
    /// matters. The user is authorised first, which sets Session["UserId"]. Next the evaluation
    /// master ID is resolved, then the outlet and order IDs are checked. Only when all of these
    /// succeed is the survey table built.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        // Check For Authorized User
        if (Request.QueryString.AllKeys.Contains("password") && Request.QueryString.AllKeys.Contains("userid"))
        {
            // Both keys must be present; IsAuthorizedUser checks them again and also fills
            // Session["UserId"] and Session["UserAreaId"].
            IsValid = IsAuthorizedUser();
        }
        else
        {
            // Without credentials in the query string IsValid stays false, so the else branch at
            // the end also runs and the error panel stays visible.
            strLoginId = (string)Session["LoginId"];
            divErrorMsg.Visible = true;
            lblErrorMsg.Text = "Invalid Credential";
            divMsg.Visible = false;
        }

        if (IsValid)
        {
            //Unhide Msg panel
            divMsg.Visible = true;
            // The evaluation master ID can arrive as a path segment such as
            // "/EvaluationMasterID=3" placed between the page name and the '?' of the query
            // string.
            string url = Request.Url.ToString();
            string strNewURL = string.Empty;
            if (url.Contains("/EvaluationMasterID="))
            {
                exp.WriteToLog("OutletProfileSurvey.aspx.cs:OnInit(): URL", url.Split('?')[0]);
                // The start offset adds 20, the length of "/EvaluationMasterID=", and the length
                // runs up to the first '?'. For a URL ending in "/EvaluationMasterID=3?userid=…"
                // the result is "3". A '?' must follow the segment, which holds whenever the
                // credential check passed, since that check needs a query string.
                strEvaluationMasterID = (url.Substring(url.IndexOf("/EvaluationMasterID=") + 20, url.IndexOf("?") - (url.IndexOf("/EvaluationMasterID=") + 20)));

                Session["EvaluationMasterID"] = strEvaluationMasterID;
                exp.WriteToLog("OutletProfileSurvey.aspx.cs:OnInit()", strEvaluationMasterID);

                // An empty segment falls back to question set 1; a non-numeric one makes
                // Convert.ToInt32 throw, and OnInit has no catch around it.
                if (string.IsNullOrEmpty(strEvaluationMasterID))
                {
                    intEvaluationMasterID = 1;
                }
                else
                {
                    intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
                }

                // Removing the segment from the form's action makes postbacks go to the plain page
                // URL, so on later requests the else branch below reads the ID back from
                // Session["EvaluationMasterID"].
                strNewURL = url.Replace("/EvaluationMasterID=" + strEvaluationMasterID, "");
                form1.Action = strNewURL;

                exp.WriteToLog("OutletProfileSurvey.aspx.cs:OnInit():New URL", strNewURL.Split('?')[0]);
            }
            else
            {
                // Session holds the string saved by the branch above; if it was never set or the
                // session has expired, the page falls back to question set 1.
                strEvaluationMasterID = (string)Session["EvaluationMasterID"];
                if (string.IsNullOrEmpty(strEvaluationMasterID))
                {
                    intEvaluationMasterID = 1;
                }
                else
                {
                    intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
                }
            }

            // Both IDs come only from the query string; RetriveDataOfWizardControlStep reads them
            // again on each save, because fields start empty on every request.
            if (Request.QueryString.AllKeys.Contains("OutletId"))
            {
                strOutletId = Request.QueryString["OutletId"].ToString();
            }
            if (Request.QueryString.AllKeys.Contains("OrderId"))
            {
                strOrderId = Request.QueryString["OrderId"].ToString();
            }


            // The survey is built only when both an outlet ID and an order ID are given; if either
            // is missing, control falls through to the "Invalid Outelet or Order Id." message.
            if (strOutletId != "" && strOrderId != "")
            {
                HfOutletId.Value = strOutletId;
                // PCustomer.Party supplies the outlet name for the heading and for
                // Session["SurveyOutletName"], which the completion message reads.
                strQuery = "select Party from PCustomer where Customerid ='" + EscapeSql(strOutletId) + "'";

                string strOutletName = genObj.ReturnScaler(strConnectionString, strQuery);

                lblOutleName.Text = "Survey for the Outlet : " + strOutletName;
                Session["SurveyOutletName"] = strOutletName;
                CreateDynamicWizardControl(intEvaluationMasterID, strOutletId, strOrderId);

                // Returning here is what keeps the error panel hidden on success; every other path
                // through the IsValid branch ends at the message below.
                return;
            }
            divErrorMsg.Visible = true;
            lblErrorMsg.Text = "Invalid Outelet or Order Id.";
            divMsg.Visible = false;
        }
        else
        {
            // Reached when authorisation failed; lblErrorMsg keeps whatever text it had, which is
            // "Invalid Credential" when the credentials were missing from the query string.
            divErrorMsg.Visible = true;
            divMsg.Visible = false;
        }
    }

    #region Create Dynamic Control

    /// <summary>
    /// Builds table rows for each question of the given question set, in Sequence order, and wires
    /// the change handlers that later requests rely on. The mode is decided first. If a master
    /// already has this outlet and order as its answers, the page is in edit mode, and each control
    /// is preset from the saved detail row whose QuestionID matches. Any exception stops building
    /// at the current question and is only logged, so the questions after it are missing from the
    /// page.
    /// </summary>
    public void CreateDynamicWizardControl(int EvaluationMasterID, string OutletId, string OrderId)
    {
        DataSet dsOutletsData = new DataSet();
        DataSet dsCreateData = new DataSet();

        DataSet dsEdit = new DataSet();
        string strQuestionId = string.Empty;
        string strControlType = string.Empty;
        bool isRequired = false;
        string strIsEvaluationComplete = string.Empty;

        string strValue = string.Empty;
        string strDataValue = string.Empty;
        string strQuestionHeadingText = string.Empty;
        bool issplit = false;

        string strQuestions = string.Empty;
        string strQuestion1 = string.Empty;
        string strQuestion2 = string.Empty;
        string strDataType = string.Empty;
        string strPriAndSecQuestion = string.Empty;
        string[] strSplitQuestions = null;

        string strEvaluationQuestionAnsMasterId = string.Empty;

        try
        {
            // Session["IsEvaluationComplete"] is written as "1" by the finish and save handlers;
            // with no value, or any value other than "0", the evaluation counts as complete and
            // edit mode starts off.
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

            // The setting is read as two question IDs separated by a comma, for example "3,4": the
            // first question's stored answer is the outlet ID and the second's is the order ID.
            strQuery = "select name from settings where id='OutletProfileSurveyOutletOrderQuestionId'";
            strPriAndSecQuestion = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // If the split gives more or fewer than two parts, both question IDs stay empty.
            if (strPriAndSecQuestion.Trim().Contains(','))
            {
                strSplitQuestions = strPriAndSecQuestion.Split(',');
                if (strSplitQuestions.Length == 2)
                {
                    strQuestion1 = strSplitQuestions[0].ToString();
                    strQuestion2 = strSplitQuestions[1].ToString();
                }
            }

            // Finds the answer master whose detail rows answer the first question with this outlet
            // ID and the second question with this order ID. The two derived tables are joined on
            // the master ID, so both answers must belong to the same master. With IDs "3,4",
            // outlet "A1" and order "B7", a master with the rows (3, A1) and (4, B7) is returned.
            strQuery = "select Outlet.EvaluationQuestionAnswersMasterID from  ";
            strQuery += " (select distinct EvaluationQuestionAnswersMasterID from EvaluationQuestionAnswersDetails ";
            strQuery += " where EvaluationMasterID = " + EvaluationMasterID + " and QuestionID in('" + strQuestion1 + "')  and Answers = '" + EscapeSql(OutletId) + "') as Outlet, ";
            strQuery += " (select distinct EvaluationQuestionAnswersMasterID from EvaluationQuestionAnswersDetails ";
            strQuery += " where EvaluationMasterID = " + EvaluationMasterID + " and QuestionID in('" + strQuestion2 + "') and Answers = '" + EscapeSql(OrderId) + "' ) as OrderId ";
            strQuery += " where OrderId.EvaluationQuestionAnswersMasterID = Outlet.EvaluationQuestionAnswersMasterID";

            strEvaluationQuestionAnsMasterId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            // A found master becomes the one Save updates, and edit mode is switched on even if
            // the evaluation was marked complete.
            if (strEvaluationQuestionAnsMasterId.Length > 0)
            {
                Session["EvaluationQuestionAnswersMasterID"] = strEvaluationQuestionAnsMasterId;
                isEdit = true;
            }
            else if (!IsPostBack)
            {
                // On a first request with no matching master, any master ID left in Session from
                // an earlier survey is dropped, so Save inserts a new master. On postbacks it is
                // kept, because after the first Save it identifies the master just inserted.
                Session.Remove("EvaluationQuestionAnswersMasterID");
            }

            //Getting Name of the Question and Description
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required,DataType,cast(isnull(GroupQuestionId,'0') as varchar) as GroupQuestionId from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + "  and QuestionId not in(" + strPriAndSecQuestion + ") order by sequence";
            // The question query above excludes the outlet and order questions by putting the
            // setting text directly into NOT IN, so that setting must be a valid comma-separated
            // list. Those two answers are never shown as controls; RetriveDataOfWizardControlStep
            // fills them from the query string.
            dsCreateData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            //Edit Mode
            if (isEdit)
            {
                // Without a session value the field keeps its per-request default of 0.
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }

                //Checking Edit or Save Mode
                strQuery = "select * from EvaluationQuestionAnswersMaster where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

                //Retreiving Saved Question and Answers
                strQuery = "select * from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' order by QuestionId";
                // Detail rows of the master, ordered by QuestionId. Each control below takes the
                // value at index 3 of the first row whose QuestionID matches, and remark boxes
                // match the question ID plus "_1".
                dsEdit = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);
            }

            int intIndexCount = 0;
            intIndexCount = dsCreateData.Tables[0].Rows.Count;

            strEvaluationMasterID = (string)Session["EvaluationMasterID"];
            for (int i = 0; i < intIndexCount; i++)
            {
                // Each generated control's ID ends with this question ID; that is how the
                // handlers, RetriveDataOfWizardControlStep, FillData, ResetData and
                // EnableDisableWizardControlStep find the controls again with form1.FindControl.
                strQuestionId = dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                // A fresh, empty data set for each question, so a list whose DataValue yields no
                // query has no rows to bind instead of the previous question's items.
                dsOutletsData = new DataSet();

                // Required is compared as text, so only a value whose string form is "TRUE" in any
                // letter case counts; null or any other value means optional.
                if (dsCreateData.Tables[0].Rows[i]["Required"].ToString().ToUpper() == "TRUE")
                {
                    isRequired = true;
                }
                else
                {
                    isRequired = false;
                }

                HtmlTableRow htmlRow = new HtmlTableRow();
                // DataValue describes where a list control's options come from, in the form
                // {[Table.IdColumn],[NameColumn],[rest of the FROM clause],[default value],[fixed
                // list]}; an empty value loads no options.
                strDataValue = Convert.ToString(dsCreateData.Tables[0].Rows[i]["DataValue"]);

                strControlType = Convert.ToString(dsCreateData.Tables[0].Rows[i]["ControlType"]);

                if (!string.IsNullOrEmpty(strDataValue))
                {
                    if (strDataValue.Contains('{'))
                    {
                        // Looks for another question in this set whose heading contains '|' and
                        // lists this question's ID between commas, as "Region|{,12,13,}" does for
                        // question 12. Such a question is a parent whose dropdown changes refill
                        // this one.
                        DataRow[] drQuestionHeading = dsCreateData.Tables[0].Select("QuestionHeading like '%," + strQuestionId + ",%' and QuestionHeading like '%|%'");
                        if (drQuestionHeading.Length > 0)
                        {
                            // If the parent's heading contains "]}", this question loads its
                            // options now anyway; otherwise issplit marks the list to stay unbound
                            // until the parent's selection fills it.
                            if (drQuestionHeading[0][0].ToString().Contains("]}"))
                            {
                                issplit = false;
                                // Same parsing as the branch below: strip the outer braces, split
                                // on "],[", then remove the brackets left on the first and last
                                // parts.
                                strDataValue = strDataValue.Substring(1, strDataValue.Length - 2);
                                string[] strDataArr = strDataValue.Split(new string[] { "],[" }, StringSplitOptions.None);
                                if (strDataArr.Length > 0)
                                {
                                    strDataArr[0] = strDataArr[0].ToString().Replace("[", "");
                                    strDataArr[strDataArr.Length - 1] = strDataArr[strDataArr.Length - 1].ToString().Replace("]", "");
                                    // An empty first part means there is no table source, and this
                                    // branch then loads nothing.
                                    if (strDataArr[0].ToString().Trim() != "")
                                    {
                                        // The text before the first '.' of the ID column is used
                                        // as the table name, so the first part must contain a dot.
                                        // OutletSurveyClassification rows are ordered by their
                                        // Sequence column. Because SQL Server sorts NULL first,
                                        // rows with a Sequence come first in Sequence order, then
                                        // rows without one, ordered by name.
                                        if (strDataArr[0].ToString().Substring(0, strDataArr[0].ToString().IndexOf('.')).ToUpper() == "OUTLETSURVEYCLASSIFICATION" && strDataArr[0].ToString().ToUpper().Contains("CLASSIFICATIONVALUE"))
                                        {
                                            strQuery = "select " + strDataArr[0].ToString() + " as ID," + strDataArr[1].ToString() + " as NAME,isnull(OutletSurveyClassification.Sequence,1) from " + strDataArr[0].ToString().Substring(0, strDataArr[0].ToString().IndexOf('.')) + " " + strDataArr[2].ToString() + " Order by case when OutletSurveyClassification.Sequence is null then " + strDataArr[1].ToString() + " end, case when OutletSurveyClassification.Sequence is not null then OutletSurveyClassification.Sequence end";
                                        }
                                        else
                                        {
                                            strQuery = "select distinct " + strDataArr[0].ToString() + " as ID," + strDataArr[1].ToString() + " as NAME from " + strDataArr[0].ToString().Substring(0, strDataArr[0].ToString().IndexOf('.')) + " " + strDataArr[2].ToString() + " Order by " + strDataArr[1].ToString();
                                        }

                                        // The result is bound below through the ID and NAME
                                        // aliases.
                                        dsOutletsData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                    }
                                }
                            }
                            else
                            {
                                issplit = true;
                            }
                        }
                        else
                        {
                            issplit = false;
                            // Worked example: "{[T.A],[T.B],[where T.C=1],[],[]}" loses its outer
                            // braces and splits on "],[" into "[T.A", "T.B", "where T.C=1", "" and
                            // "]". The two lines below strip the leftover brackets, leaving T.A,
                            // T.B, where T.C=1, an empty default and an empty fixed list.
                            strDataValue = strDataValue.Substring(1, strDataValue.Length - 2);
                            string[] strDataArr = strDataValue.Split(new string[] { "],[" }, StringSplitOptions.None);
                            if (strDataArr.Length > 0)
                            {
                                strDataArr[0] = strDataArr[0].ToString().Replace("[", "");
                                strDataArr[strDataArr.Length - 1] = strDataArr[strDataArr.Length - 1].ToString().Replace("]", "");

                                if (strDataArr[0].ToString().Trim() != "")
                                {
                                    // A '|' inside the first part leads to the plain DISTINCT
                                    // query, the same one the final else builds.
                                    if (strDataArr[0].ToString().ToUpper().Contains("|"))
                                    {
                                        strQuery = "select distinct " + strDataArr[0].ToString() + " as ID," + strDataArr[1].ToString() + " as NAME from " + strDataArr[0].ToString().Substring(0, strDataArr[0].ToString().IndexOf('.')) + " " + strDataArr[2].ToString() + " Order by " + strDataArr[1].ToString();
                                    }
                                    else if (strDataArr[0].ToString().Substring(0, strDataArr[0].ToString().IndexOf('.')).ToUpper() == "OUTLETSURVEYCLASSIFICATION" && strDataArr[0].ToString().ToUpper().Contains("CLASSIFICATIONVALUE"))
                                    {
                                        // Same ordering as the branch above:
                                        // OutletSurveyClassification rows with a Sequence come
                                        // first in Sequence order, then the rest by name.
                                        strQuery = "select " + strDataArr[0].ToString() + " as ID," + strDataArr[1].ToString() + " as NAME,isnull(OutletSurveyClassification.Sequence,1) as Sequence from " + strDataArr[0].ToString().Substring(0, strDataArr[0].ToString().IndexOf('.')) + " " + strDataArr[2].ToString() + " Order by case when OutletSurveyClassification.Sequence is null then " + strDataArr[1].ToString() + " end, case when OutletSurveyClassification.Sequence is not null then OutletSurveyClassification.Sequence end";
                                    }
                                    else
                                    {
                                        strQuery = "select distinct " + strDataArr[0].ToString() + " as ID," + strDataArr[1].ToString() + " as NAME from " + strDataArr[0].ToString().Substring(0, strDataArr[0].ToString().IndexOf('.')) + " " + strDataArr[2].ToString() + " Order by " + strDataArr[1].ToString();
                                    }

                                    dsOutletsData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                                else if (strDataArr[4].ToString().Trim() != "")
                                {
                                    // When there is no table, the fifth part can give a fixed list
                                    // of options. Both splits are computed, but ':' is checked
                                    // first. "Good:Fair:Poor" gives three rows whose ID and NAME
                                    // are the same text, and only a list without ':' is split on
                                    // '|', so "Yes|No" gives two. This part is indexed directly,
                                    // so a DataValue with an empty first part needs all five
                                    // bracketed parts.
                                    string[] strSplitClean = strDataArr[4].ToString().Trim().Split(':');
                                    string[] strYesNoClean = strDataArr[4].ToString().Trim().Split('|');

                                    if (strSplitClean.Length > 0 && strDataArr[4].ToString().Trim().Contains(":"))
                                    {
                                        DataTable dt = new DataTable();
                                        dt.Columns.Add("ID", typeof(string));
                                        dt.Columns.Add("NAME", typeof(string));
                                        for (int j = 0; j < strSplitClean.Length; j++)
                                        {
                                            dt.Rows.Add(strSplitClean[j].ToString(), strSplitClean[j].ToString());
                                        }
                                        // The fixed list becomes the data set's only table, bound
                                        // exactly like a query result.
                                        dsOutletsData.Tables.Add(dt);
                                    }
                                    else if (strYesNoClean.Length > 0 && strDataArr[4].ToString().Trim().Contains("|"))
                                    {
                                        DataTable dt = new DataTable();
                                        dt.Columns.Add("ID", typeof(string));
                                        dt.Columns.Add("NAME", typeof(string));
                                        for (int j = 0; j < strYesNoClean.Length; j++)
                                        {
                                            dt.Rows.Add(strYesNoClean[j].ToString(), strYesNoClean[j].ToString());
                                        }
                                        dsOutletsData.Tables.Add(dt);
                                    }
                                }

                                // The fourth part is the default value; the RadioButton case
                                // selects it when it is not empty.
                                strValue = strDataArr[3].ToString().Trim();
                            }
                        }
                    }
                }

                strQuestionHeadingText = Convert.ToString(dsCreateData.Tables[0].Rows[i]["QuestionHeading"]);

                //Group Heading
                if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["QuestionHeading"]).Contains("_"))
                {
                    // A heading such as "Stock_Brand A" belongs to the group "Stock", the text
                    // before the first '_'. A header row is added only when the group differs from
                    // the previous question's, so "Stock_Brand A" followed by "Stock_Brand B"
                    // gives one "Stock" header. A heading without '_' resets the group, so a later
                    // "Stock_..." heading starts a new header.
                    if (strQuestions != strQuestionHeadingText.Substring(0, strQuestionHeadingText.IndexOf("_")))
                    {
                        strQuestions = strQuestionHeadingText.Substring(0, strQuestionHeadingText.IndexOf("_"));

                        htmlRow = new HtmlTableRow();
                        htmlRow.EnableViewState = true;
                        htmlRow.Attributes.Add("runat", "server");

                        HtmlTableCell tblCell1_2 = new HtmlTableCell();
                        tblCell1_2.ID = "tblHeaderCell_" + i.ToString();
                        tblCell1_2.Align = "Left";

                        Label lbl1_2 = new Label();
                        lbl1_2.ID = "lblHeader" + i.ToString();
                        lbl1_2.Text = strQuestions;
                        lbl1_2.CssClass = "tblLabel1";
                        lbl1_2.EnableViewState = true;
                        lbl1_2.Attributes.Add("runat", "server");
                        tblCell1_2.Controls.Add(lbl1_2);
                        htmlRow.Cells.Add(tblCell1_2);
                        tblProfileSurvey.Rows.Add(htmlRow);
                    }
                }
                else
                {
                    strQuestions = "";
                }

                htmlRow = new HtmlTableRow();
                htmlRow.EnableViewState = true;
                htmlRow.Attributes.Add("runat", "server");

                HtmlTableCell tblCell1 = new HtmlTableCell();
                HtmlTableCell htmlCellQuestion = new HtmlTableCell();
                htmlCellQuestion.ID = "tblCell_" + i.ToString();
                htmlCellQuestion.Align = "Left";
                Label lbl = new Label();
                lbl.ID = "lbl" + i.ToString();
                // A heading with '|' shows only the text before it, since the rest holds dependent
                // IDs or markers used below. A heading of exactly "ERRORLABEL" shows nothing; its
                // label ID is saved so Wizard1_NextButtonClick can write the group/wholesaler
                // message into it.
                if (dsCreateData.Tables[0].Rows[i]["QuestionHeading"].ToString().Contains("|"))
                {
                    lbl.Text = dsCreateData.Tables[0].Rows[i]["QuestionHeading"].ToString().Substring(0, dsCreateData.Tables[0].Rows[i]["QuestionHeading"].ToString().IndexOf("|")) + " :";
                }
                else if (dsCreateData.Tables[0].Rows[i]["QuestionHeading"].ToString().ToUpper() == "ERRORLABEL")
                {
                    lbl.Text = "";
                    Session["ERRORLABEL"] = "lbl" + i.ToString();
                }
                else
                {
                    lbl.Text = dsCreateData.Tables[0].Rows[i]["QuestionHeading"].ToString() + " :";
                }
                lbl.CssClass = "tblLabel1";
                lbl.EnableViewState = true;
                lbl.Attributes.Add("runat", "server");
                htmlCellQuestion.Controls.Add(lbl);

                //For Description
                if (dsCreateData.Tables[0].Rows[i]["Descreption"].ToString() != "")
                {
                    // A description gets its own row under the question label; htmlCellQuestion is
                    // then replaced, so the description cell, not the label cell, is the one added
                    // to the current row below.
                    htmlRow.Cells.Add(htmlCellQuestion);
                    tblProfileSurvey.Rows.Add(htmlRow);

                    htmlRow = new HtmlTableRow();
                    htmlRow.EnableViewState = true;
                    htmlRow.Attributes.Add("runat", "server");

                    htmlCellQuestion = new HtmlTableCell();
                    htmlCellQuestion.Align = "Left";

                    Label lblDescription = new Label();
                    lblDescription.ID = "lblDescription" + i.ToString();
                    lblDescription.Text = dsCreateData.Tables[0].Rows[i]["Descreption"].ToString() == "" ? "" : dsCreateData.Tables[0].Rows[i]["Descreption"].ToString();
                    lblDescription.CssClass = "tblLabel1";
                    lblDescription.EnableViewState = true;
                    lblDescription.Attributes.Add("runat", "server");
                    htmlCellQuestion.Controls.Add(lblDescription);
                }

                htmlRow.Cells.Add(htmlCellQuestion);

                // Each case puts the answer control and its validators into tblCell1. The ID
                // prefix chosen here is what RetriveDataOfWizardControlStep, FillData, ResetData
                // and EnableDisableWizardControlStep search for. "Label", and any type not listed,
                // leaves tblCell1 as the empty cell created above.
                switch (strControlType)
                {
                    case "DropDownList":
                        tblCell1 = new HtmlTableCell();
                        tblCell1.Align = "Left";

                        DropDownList W = new DropDownList();
                        W.ID = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                        W.CssClass = "form-control";
                        W.EnableViewState = true;
                        W.Attributes.Add("runat", "server");
                        // With AppendDataBoundItems a DataBind adds items to those already in the
                        // list rather than replacing them.
                        W.AppendDataBoundItems = true;
                        // A dependent list (issplit) is left empty here, without even the
                        // placeholder, and receives its items from
                        // dropdownlist_SelectedIndexChanged when its parent changes.
                        if (!issplit)
                        {
                            W.DataSource = dsOutletsData;
                            W.DataTextField = "NAME";
                            W.DataValueField = "ID";
                            W.DataBind();
                            // The placeholder is item 0; the required validator treats it as empty
                            // through InitialValue, and ResetData selects it again with
                            // SelectedIndex = 0.
                            W.Items.Insert(0, "Select Value");
                        }
                        tblCell1.Controls.Add(W);

                        //To Make Parallel Relation
                        if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["QuestionHeading"]).Contains("|"))
                        {
                            // A '|' heading makes this list a parent: each change posts back and
                            // refills the dependent lists named after the '|'.
                            W.AutoPostBack = true;
                            W.SelectedIndexChanged += new EventHandler(this.dropdownlist_SelectedIndexChanged);
                        }

                        if (isRequired == true)
                        {
                            RequiredFieldValidator DropDownListValidator = new RequiredFieldValidator();
                            DropDownListValidator.ID = "RFV_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            DropDownListValidator.ControlToValidate = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            DropDownListValidator.ErrorMessage = "Please select Value.";
                            // The validator fails while the selected item is the "Select Value"
                            // placeholder.
                            DropDownListValidator.InitialValue = "Select Value";
                            tblCell1.Controls.Add(DropDownListValidator);
                        }

                        if (isEdit)
                        {
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (drAnsDetails.Length > 0)
                            {
                                W.SelectedValue = Convert.ToString(drAnsDetails[0][3]);
                            }
                        }
                        break;

                    case "RadioButton":
                        tblCell1 = new HtmlTableCell();
                        tblCell1.Align = "Left";

                        RadioButtonList RadioButtonList1 = new RadioButtonList();
                        RadioButtonList1.ID = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                        RadioButtonList1.Width = 200;
                        RadioButtonList1.EnableViewState = true;
                        RadioButtonList1.Attributes.Add("runat", "server");
                        RadioButtonList1.AppendDataBoundItems = true;
                        RadioButtonList1.RepeatDirection = RepeatDirection.Horizontal;
                        // Radio options use the same parsed DataValue as dropdowns, including a
                        // fixed ':' or '|' list, with ID as value and NAME as text.
                        RadioButtonList1.DataSource = dsOutletsData;
                        RadioButtonList1.DataTextField = "NAME";
                        RadioButtonList1.DataValueField = "ID";
                        RadioButtonList1.DataBind();
                        tblCell1.Controls.Add(RadioButtonList1);

                        // The DataValue default is applied first; in edit mode the saved answer
                        // below replaces it.
                        if (strValue.Length > 0)
                        {
                            RadioButtonList1.SelectedValue = strValue;
                        }

                        if (isRequired == true)
                        {
                            RequiredFieldValidator RadioButtonListValidator = new RequiredFieldValidator();
                            RadioButtonListValidator.ID = "RFV_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            RadioButtonListValidator.ControlToValidate = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            RadioButtonListValidator.ErrorMessage = "Please select Value.";
                            tblCell1.Controls.Add(RadioButtonListValidator);
                        }

                        if (isEdit)
                        {
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (drAnsDetails.Length > 0)
                            {
                                RadioButtonList1.SelectedValue = Convert.ToString(drAnsDetails[0][3]);
                            }
                        }

                        //To Make Parallel Relation
                        if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["QuestionHeading"]).Contains("|"))
                        {
                            // A '|' heading on a radio list makes it post back on change, so
                            // radioButton_SelectedIndexChanged can show or hide its remarks.
                            RadioButtonList1.AutoPostBack = true;
                            RadioButtonList1.SelectedIndexChanged += new EventHandler(this.radioButton_SelectedIndexChanged);
                        }
                        break;

                    case "Textbox":
                        tblCell1 = new HtmlTableCell();

                        TextBox TextBox1 = new TextBox();
                        TextBox1.ID = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                        TextBox1.CssClass = "form-control";
                        TextBox1.EnableViewState = true;
                        TextBox1.Attributes.Add("runat", "server");
                        tblCell1.Controls.Add(TextBox1);

                        if (isRequired == true)
                        {
                            RequiredFieldValidator TextBoxValidator = new RequiredFieldValidator();
                            TextBoxValidator.ID = "RFV_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            TextBoxValidator.ControlToValidate = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            TextBoxValidator.ErrorMessage = "Please add value.";
                            tblCell1.Controls.Add(TextBoxValidator);
                        }

                        // For a DataType such as "numeric(10,2)", splitting on '(' and dropping
                        // ')' leaves "10,2", so MaxLength becomes 10 + 2 = 12. The single
                        // character after the first comma, "2", then allows a decimal point. With
                        // "numeric(5,0)" the limit is 5 and only digits are accepted. The type
                        // must carry both numbers in parentheses, or the indexing below throws.
                        if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["DataType"]).ToLower().Contains("numeric"))
                        {
                            strDataType = Convert.ToString(dsCreateData.Tables[0].Rows[i]["DataType"]).ToLower();
                            string[] DataType = strDataType.Split('(');

                            string MaxLength = DataType[1].ToString().Replace(")", "");
                            MaxLength = MaxLength.Trim();
                            string[] Length = MaxLength.Split(',');

                            int MaxValue = Convert.ToInt32(Length[0].ToString()) + Convert.ToInt32(Length[1].ToString());

                            TextBox1.MaxLength = MaxValue;

                            // Only the one character after the first comma is read; "0" means
                            // digits only, and anything else also permits '.'.
                            string NoOfDecimal = strDataType.Substring(strDataType.IndexOf(",") + 1, 1).Trim();

                            FilteredTextBoxExtender FilterText1 = new FilteredTextBoxExtender();
                            FilterText1.ID = "ftetxt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();

                            // The extender is pointed at the text box by its UniqueID and limits
                            // typing in the browser to the characters in ValidChars.
                            FilterText1.TargetControlID = TextBox1.UniqueID;
                            if (NoOfDecimal == "0")
                            {
                                FilterText1.ValidChars = "0123456789";
                            }
                            else
                            {
                                FilterText1.ValidChars = "0123456789.";
                            }
                            FilterText1.Enabled = true;

                            tblCell1.Controls.Add(FilterText1);
                        }

                        if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["QuestionHeading"]).ToLower().Contains("%"))
                        {
                            // A '%' in the heading adds a check that the entry equals 100 as an
                            // integer; an empty box passes, since compare validators skip empty
                            // input. The error text takes the heading up to its '|', so such
                            // headings must also contain '|'.
                            CompareValidator Cv1 = new CompareValidator();
                            Cv1.ID = "cv" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            Cv1.ControlToValidate = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            Cv1.Type = ValidationDataType.Integer;
                            Cv1.Operator = ValidationCompareOperator.Equal;
                            Cv1.ValueToCompare = "100";
                            Cv1.ErrorMessage = dsCreateData.Tables[0].Rows[i]["QuestionHeading"].ToString().Substring(0, dsCreateData.Tables[0].Rows[i]["QuestionHeading"].ToString().IndexOf("|")) + " must be 100.";

                            tblCell1.Controls.Add(Cv1);
                        }

                        if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["QuestionHeading"]).ToLower().Contains("#"))
                        {
                            // A '#' heading marks a box that stays enabled and may be one of the
                            // two fields Wizard1_NextButtonClick checks. If the text before '|',
                            // in upper case, is "GROUP NAME" or "WHOLESALER NAME", the box ID is
                            // registered in Session.
                            string[] strQuestionHeadingArr = dsCreateData.Tables[0].Rows[i]["QuestionHeading"].ToString().Split('|');
                            if (strQuestionHeadingArr[0].ToString().ToUpper() == "GROUP NAME")
                            {
                                Session["TXTGROUP"] = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            }

                            if (strQuestionHeadingArr[0].ToString().ToUpper() == "WHOLESALER NAME")
                            {
                                Session["TXTWHOLESALER"] = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            }
                        }

                        // Looks for any heading in the set that contains this question's ID
                        // between '+' signs and also a '|'; if one exists, this box posts back on
                        // change so textbox_TextChanged can move focus to the next question's box.
                        DataRow[] drParallel = dsCreateData.Tables[0].Select("QuestionHeading like '%+" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString() + "+%' and QuestionHeading like '%|%'");
                        if (drParallel.Length > 0)
                        {
                            TextBox1.AutoPostBack = true;
                            TextBox1.TextChanged += new EventHandler(this.textbox_TextChanged);
                        }

                        // A '|' heading disables the box, but a '#' heading enables it again, so
                        // the order of these two checks matters: a heading with both ends up
                        // enabled.
                        if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["QuestionHeading"]).Contains("|"))
                        {
                            TextBox1.Enabled = false;
                        }

                        if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["QuestionHeading"]).ToLower().Contains("#"))
                        {
                            TextBox1.Enabled = true;
                        }

                        if (isEdit)
                        {
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (drAnsDetails.Length > 0)
                            {
                                TextBox1.Text = (string)drAnsDetails[0][3];
                            }
                        }
                        break;

                    case "MultiLine":
                        tblCell1 = new HtmlTableCell();

                        TextBox TextBox2 = new TextBox();
                        TextBox2.ID = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                        TextBox2.CssClass = "form-control";
                        // On each key press the browser calls checkTextAreaMaxLength with a limit
                        // of 100 characters; MaxLength is not used here, as it does not apply to a
                        // multi-line text box.
                        TextBox2.Attributes.Add("onkeyDown", "checkTextAreaMaxLength(this,event,'100');");
                        TextBox2.TextMode = TextBoxMode.MultiLine;
                        TextBox2.EnableViewState = true;
                        TextBox2.Attributes.Add("runat", "server");
                        TextBox2.TextMode = TextBoxMode.MultiLine;
                        tblCell1.Controls.Add(TextBox2);

                        if (isRequired == true)
                        {
                            RequiredFieldValidator MultiLineValidator = new RequiredFieldValidator();
                            MultiLineValidator.ID = "RFV_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            MultiLineValidator.ControlToValidate = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            MultiLineValidator.ErrorMessage = "Please add value.";
                            tblCell1.Controls.Add(MultiLineValidator);
                        }

                        if (isEdit)
                        {
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString() + "'");
                            if (drAnsDetails.Length > 0)
                            {
                                TextBox2.Text = (string)drAnsDetails[0][3];
                            }
                        }
                        break;

                    // A star rating is rendered as an inner one-row table holding a Reset button
                    // and a five-star Rating control. It gets no required validator;
                    // rating1_Changed decides from the chosen value whether remarks are required.
                    case "StarRating":
                        tblCell1 = new HtmlTableCell();
                        tblCell1.Attributes.Add("text-align", "center");

                        HtmlTable htmlTable = new HtmlTable();

                        HtmlTableRow htmlTableRow = new HtmlTableRow();
                        htmlTableRow.EnableViewState = true;
                        htmlTableRow.Attributes.Add("runat", "server");

                        HtmlTableCell htmlTableCell = new HtmlTableCell();

                        // Adding Reset Button
                        Button btnReset = new Button();
                        // btnReset_Click takes the text after the first '_' of this ID and looks
                        // up rating1_ plus that same question ID.
                        btnReset.ID = "btnReset_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();

                        btnReset.CssClass = "invisiblBbutton";
                        btnReset.Text = "Reset";
                        // The reset must post back even when required fields are still empty, so
                        // it does not trigger validation.
                        btnReset.CausesValidation = false;

                        btnReset.Click += new EventHandler(this.btnReset_Click);

                        htmlTableCell.Controls.Add(btnReset);
                        htmlTableRow.Cells.Add(htmlTableCell);

                        HtmlTableCell htmlTableCell1 = new HtmlTableCell();

                        Rating Rating1 = new Rating();
                        Rating1.ID = "rating1_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                        Rating1.BehaviorID = "ratingBehaviorID_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                        Rating1.MaxRating = 5;
                        Rating1.CssClass = "ratingStar";
                        Rating1.StarCssClass = "ratingItem";
                        Rating1.WaitingStarCssClass = "Saved";
                        Rating1.FilledStarCssClass = "Filled";
                        Rating1.EmptyStarCssClass = "Empty";
                        // Each click posts back and raises rating1_Changed, which records the
                        // value in Session["dtRating"] and shows or hides the remarks validator.
                        Rating1.AutoPostBack = true;
                        Rating1.Visible = true;

                        Rating1.Changed += new AjaxControlToolkit.RatingEventHandler(this.rating1_Changed);

                        htmlTableCell1.Controls.Add(Rating1);
                        htmlTableRow.Cells.Add(htmlTableCell1);

                        htmlTable.Rows.Add(htmlTableRow);

                        tblCell1.Controls.Add(htmlTable);

                        if (isEdit)
                        {
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");
                            if (drAnsDetails.Length > 0)
                            {
                                // Empty and "NA" answers leave the rating unset; any other saved
                                // value must convert to an integer.
                                if ((string)drAnsDetails[0][3] != "" && (string)drAnsDetails[0][3] != "NA")
                                {
                                    Rating1.CurrentRating = Convert.ToInt32(drAnsDetails[0][3]);
                                }
                            }
                        }

                        break;

                    // A date question gets only a plain text box; in edit mode the saved text is
                    // also copied to Session["CalenderDate"].
                    case "Calender":
                        {
                            tblCell1 = new HtmlTableCell();
                            tblCell1.Align = "Left";

                            TextBox Edt1 = new TextBox();
                            Edt1.ID = "txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                            Edt1.CssClass = "form-control";
                            Edt1.Width = 200;
                            Edt1.EnableViewState = true;
                            Edt1.Attributes.Add("runat", "server");
                            tblCell1.Controls.Add(Edt1);

                            if (isEdit)
                            {
                                DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString() + "'", "ID ASC");
                                if (drAnsDetails.Length > 0)
                                {
                                    Session["CalenderDate"] = Convert.ToString(drAnsDetails[0][3]);
                                    Edt1.Text = Convert.ToString(drAnsDetails[0][3]);
                                }
                            }

                            break;
                        }

                    case "Label":
                        break;
                }

                // A question with remarks (IsComments text "TRUE") produces four rows in order:
                // the question, its answer control, a "Remarks:" label and a multi-line box with a
                // required validator. The last two rows are added by the common code after this
                // block, because htmlCellQuestion and tblCell1 are replaced by the remarks cells
                // here.
                if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["IsComments"]).ToUpper() == "TRUE")
                {
                    htmlRow.Cells.Add(htmlCellQuestion);
                    tblProfileSurvey.Rows.Add(htmlRow);

                    htmlRow = new HtmlTableRow();
                    htmlRow.EnableViewState = true;
                    htmlRow.Attributes.Add("runat", "server");

                    htmlRow.Cells.Add(tblCell1);
                    tblProfileSurvey.Rows.Add(htmlRow);

                    //To Add Remarks
                    htmlRow = new HtmlTableRow();
                    htmlRow.EnableViewState = true;
                    htmlRow.Attributes.Add("runat", "server");

                    htmlCellQuestion = new HtmlTableCell();

                    htmlCellQuestion.Width = "300px";
                    htmlCellQuestion.Align = "Left";

                    Label lblUserName = new Label();
                    lblUserName.ID = "lblComment_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                    lblUserName.Text = "Remarks:";
                    lblUserName.CssClass = "tblLabel1";
                    lblUserName.EnableViewState = true;
                    lblUserName.Width = 200;
                    lblUserName.Attributes.Add("runat", "server");

                    htmlCellQuestion.Controls.Add(lblUserName);
                    htmlRow.Cells.Add(htmlCellQuestion);

                    tblCell1 = new HtmlTableCell();

                    TextBox txtRemarks = new TextBox();
                    // The txtComment_ and RFVComment_ prefixes are what
                    // radioButton_SelectedIndexChanged, rating1_Changed,
                    // EnableDisableWizardControlStep and ResetData look up.
                    txtRemarks.ID = "txtComment_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                    txtRemarks.CssClass = "form-control";
                    txtRemarks.Attributes.Add("onkeyDown", "checkTextAreaMaxLength(this,event,'100');");
                    txtRemarks.TextMode = TextBoxMode.MultiLine;
                    txtRemarks.EnableViewState = true;
                    txtRemarks.Attributes.Add("runat", "server");
                    txtRemarks.TextMode = TextBoxMode.MultiLine;
                    tblCell1.Controls.Add(txtRemarks);

                    // Remarks start out required; rating1_Changed and
                    // radioButton_SelectedIndexChanged hide this validator when the answer does
                    // not call for remarks.
                    RequiredFieldValidator tQVallidatorComment = new RequiredFieldValidator();
                    tQVallidatorComment.ID = "RFVComment_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                    tQVallidatorComment.ControlToValidate = "txtComment_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString();
                    tQVallidatorComment.ErrorMessage = "Please add Remarks.";
                    tblCell1.Controls.Add(tQVallidatorComment);

                    if (isEdit)
                    {
                        // Remark rows are stored under the question ID plus "_1", so question "15"
                        // reads its remarks from the row with QuestionID "15_1".
                        DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString() + "_1'", "ID ASC");
                        if (drAnsDetails.Length > 0)
                        {
                            txtRemarks.Text = (string)drAnsDetails[0][3];
                        }
                    }

                    // For a '|' question with remarks, the answer control is expected to be the
                    // RadioButtonList with the same ID. If "no" is already selected here, from the
                    // default or the saved answer, the remarks label, box and validator start
                    // hidden, as radioButton_SelectedIndexChanged would do on change.
                    if (Convert.ToString(dsCreateData.Tables[0].Rows[i]["QuestionHeading"]).Contains("|"))
                    {
                        RadioButtonList rbtn = (RadioButtonList)form1.FindControl("txt_" + dsCreateData.Tables[0].Rows[i]["QuestionID"].ToString());
                        if (rbtn.SelectedValue.ToLower() == "no")
                        {
                            tQVallidatorComment.Visible = false;
                            tQVallidatorComment.IsValid = false;
                            txtRemarks.Visible = false;
                            lblUserName.Visible = false;
                        }
                    }
                }

                // Completes the current label row and then adds the answer cell as its own row, so
                // each label sits on the row above its control.
                htmlRow.Cells.Add(htmlCellQuestion);
                tblProfileSurvey.Rows.Add(htmlRow);

                htmlRow = new HtmlTableRow();
                htmlRow.EnableViewState = true;
                htmlRow.Attributes.Add("runat", "server");

                htmlRow.Cells.Add(tblCell1);
                tblProfileSurvey.Rows.Add(htmlRow);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:CreateDynamicWizardControl()", ex.ToString());
        }
    }

    /// <summary>
    /// Refills every list that depends on the changed parent list. The parent's heading names the
    /// dependents after '|'; for each one, the dependent's DataValue is parsed and a query is built
    /// that limits its rows to the parent's selected value. FillData also calls this directly, with
    /// null event data, after setting a saved value, so dependents get their items before their own
    /// saved answers are applied.
    /// </summary>
    protected void dropdownlist_SelectedIndexChanged(object sender, EventArgs e)
    {
        DataSet dsOutlets = new DataSet();
        string StrDataValue = string.Empty;

        try
        {
            DropDownList DropdownlistSender = (DropDownList)sender;
            string strTextboxID = DropdownlistSender.ID;
            strTextboxID = strTextboxID.Replace("txt_", "");

            // The parent's question ID is the sender's ID with "txt_" removed.
            strQuery = "select QuestionHeading,DataValue from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.Id = " + strTextboxID + " order by sequence";
            DataSet dsQuestion = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            string strData = Convert.ToString(dsQuestion.Tables[0].Rows[0]["DataValue"]);
            StrDataValue = Convert.ToString(dsQuestion.Tables[0].Rows[0]["QuestionHeading"]);

            // Worked example: the heading "Region|{,12,13,}" becomes "{,12,13,}" after the '|',
            // then "12,13" once "{," and ",}" are removed, giving dependents 12 and 13.
            StrDataValue = StrDataValue.Substring(StrDataValue.IndexOf("|") + 1);
            StrDataValue = StrDataValue.Replace("{,", "").Replace(",}", "");
            string[] strDependedColumns = StrDataValue.Split(',');

            for (int j = 0; j < strDependedColumns.Length; j++)
            {
                strQuery = "select DataValue from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.Id = " + strDependedColumns[j] + " order by sequence";
                DataSet dsDependOn = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

                string strData1 = Convert.ToString(dsDependOn.Tables[0].Rows[0]["DataValue"]);
                if (!string.IsNullOrEmpty(strData1))
                {
                    if (strData1.Contains('{'))
                    {
                        // Both the dependent's and the parent's DataValue are parsed as in
                        // CreateDynamicWizardControl; the parent's first part (its ID column) and
                        // third part (its clause) are used to filter the dependent.
                        strData1 = strData1.Substring(1, strData1.Length - 2);
                        strData = strData.Substring(1, strData.Length - 2);
                        string[] DataArrDepended = strData1.Split(new string[] { "],[" }, StringSplitOptions.None);
                        string[] DataArrParent = strData.Split(new string[] { "],[" }, StringSplitOptions.None);

                        if (DataArrDepended.Length > 0)
                        {
                            DataArrDepended[0] = DataArrDepended[0].ToString().Replace("[", "");
                            DataArrDepended[DataArrDepended.Length - 1] = DataArrDepended[DataArrDepended.Length - 1].ToString().Replace("]", "");
                            DataArrParent[0] = DataArrParent[0].ToString().Replace("[", "");
                            if (DataArrDepended[0].ToString().Trim() != "")
                            {
                                // The filter depends on the dependent's third part. If it contains
                                // "<!>", that marker is replaced by the parent's selected value,
                                // so "where T.P='<!>'" with selection "7" becomes "where T.P='7'".
                                // Any other non-empty part is set aside: the parent's clause is
                                // reused with "and ParentIdColumn = value" appended. An empty part
                                // yields "Where ParentIdColumn = value".
                                if (DataArrDepended[2].ToString().Trim() != "" && DataArrDepended[2].ToString().Trim().Contains("<!>"))
                                {
                                    string strExtraWhereCondition = DataArrDepended[2].ToString();
                                    // EscapeSql doubles any quotes in the selected value before it
                                    // is placed into the clause.
                                    strExtraWhereCondition = strExtraWhereCondition.Replace("<!>", EscapeSql(DropdownlistSender.SelectedValue));

                                    strQuery = "select distinct " + DataArrDepended[0].ToString() + " as ID," + DataArrDepended[1].ToString() + " as NAME from " + DataArrDepended[0].ToString().Substring(0, DataArrDepended[0].ToString().IndexOf('.')) + " " + strExtraWhereCondition + "  Order by " + DataArrDepended[1].ToString();
                                    dsOutlets = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                                else if (DataArrDepended[2].ToString().Trim() != "")
                                {
                                    // In this branch the parent's third part must already begin a
                                    // WHERE clause, because the filter is joined to it with "and".
                                    strQuery = "select distinct " + DataArrDepended[0].ToString() + " as ID," + DataArrDepended[1].ToString() + " as NAME from " + DataArrDepended[0].ToString().Substring(0, DataArrDepended[0].ToString().IndexOf('.')) + " " + DataArrParent[2] + " and " + DataArrParent[0] + "='" + EscapeSql(DropdownlistSender.SelectedValue) + "' Order by " + DataArrDepended[1].ToString();
                                    dsOutlets = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                                else
                                {
                                    strQuery = "select distinct " + DataArrDepended[0].ToString() + " as ID," + DataArrDepended[1].ToString() + " as NAME from " + DataArrDepended[0].ToString().Substring(0, DataArrDepended[0].ToString().IndexOf('.')) + " Where " + DataArrParent[0] + "='" + EscapeSql(DropdownlistSender.SelectedValue) + "' Order by " + DataArrDepended[1].ToString();
                                    dsOutlets = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                                }
                            }
                        }
                    }
                }

                // A dependent ID with no control on the page is skipped.
                DropDownList W1 = (DropDownList)form1.FindControl("txt_" + strDependedColumns[j]);
                if (W1 != null)
                {
                    // The list is cleared and rebound, and the "Select Value" placeholder is put
                    // back at index 0, so the dependent starts with nothing chosen.
                    W1.Items.Clear();
                    W1.SelectedValue = null;
                    W1.DataSource = dsOutlets;
                    if (dsOutlets.Tables[0].Rows.Count > 0)
                    {
                        W1.DataTextField = "NAME";
                        W1.DataValueField = "ID";
                        W1.DataBind();
                    }
                    W1.Items.Insert(0, "Select Value");
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:dropdownlist_SelectedIndexChanged()", ex.ToString());
        }
    }

    /// <summary>
    /// Shows the remarks of a '|' radio question unless the chosen value is "no" in any letter
    /// case. The remarks label, box and validator are found through the question ID taken from the
    /// sender's ID, and all three must exist, since they are used without null checks.
    /// </summary>
    protected void radioButton_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            RadioButtonList radioButtonListSender = (RadioButtonList)sender;
            string strTextboxID = radioButtonListSender.ID;
            strTextboxID = strTextboxID.Replace("txt_", "");
            string col1 = string.Empty;
            col1 = radioButtonListSender.SelectedValue;

            Label lblComment1 = (Label)form1.FindControl("lblComment_" + strTextboxID);
            TextBox txtComment1 = (TextBox)form1.FindControl("txtComment_" + strTextboxID);
            RequiredFieldValidator rfvCmnt1 = (RequiredFieldValidator)(form1.FindControl("RFVComment_" + strTextboxID));

            // For "no" the validator is hidden and its IsValid set to false; for any other answer
            // it is shown again with IsValid true, so remarks are required once more.
            if (col1.ToLower() == "no")
            {
                lblComment1.Visible = false;
                txtComment1.Visible = false;
                rfvCmnt1.Visible = false;
                rfvCmnt1.IsValid = false;
            }
            else
            {
                lblComment1.Visible = true;
                txtComment1.Visible = true;
                rfvCmnt1.Visible = true;
                rfvCmnt1.IsValid = true;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:radioButton_SelectedIndexChanged()", ex.ToString());
        }
    }

    /// <summary>
    /// Records the chosen star value for its question in Session["dtRating"] and decides whether
    /// remarks are required. It is raised by the Rating control's postback. FillData also calls it
    /// directly with null event data after restoring a saved rating, and btnReset_Click does so
    /// after clearing one. The value is always read from the control, never from the event data.
    /// </summary>
    protected void rating1_Changed(object sender, AjaxControlToolkit.RatingEventArgs e)
    {
        // Used only when Session["MinRatingValue"] is missing; Page_Load stores the setting on
        // every request, so the setting normally applies.
        int intMinRatingValue = 2;

        try
        {
            ViewState["ratingChecked"] = 1;

            if (Session["MinRatingValue"] != null)
            {
                intMinRatingValue = Convert.ToInt32((string)Session["MinRatingValue"]);
            }

            Rating RatingSender = (Rating)sender;

            // "rating1_15" gives the question ID "15", the text after the first '_'.
            string strTextboxID = RatingSender.ID.Substring(RatingSender.ID.IndexOf("_") + 1);

            ViewState["SelectedRating"] = RatingSender.CurrentRating;

            // The session table must exist; Page_Load stores one on every first request, whether
            // or not saved ratings were found.
            dtRating = (DataTable)Session["dtRating"];

            DataRow[] drtblRating = dtRating.Select("QuestionID='" + strTextboxID + "'");

            if (drtblRating.Length > 0)
            {
                // Any earlier row for the question is removed before the new one is added, keeping
                // one row per question: question "15" rated 2 and then 4 leaves the single row
                // (15, 4).
                dtRating.Rows.Remove(drtblRating[0]);
            }

            dtRating.Rows.Add(strTextboxID, RatingSender.CurrentRating);

            Session["dtRating"] = dtRating;

            // Ratings at or below the minimum need remarks: with a minimum of 2, ratings 0, 1 and
            // 2 show the remarks validator and 3 to 5 hide it, so a reset to 0 requires remarks
            // again. An RFVComment_ validator must exist for every star question, since it is used
            // without a null check.
            if (RatingSender.CurrentRating <= intMinRatingValue)
            {
                RequiredFieldValidator rfvCmnt1 = (RequiredFieldValidator)(form1.FindControl("RFVComment_" + strTextboxID));
                rfvCmnt1.Visible = true;
                rfvCmnt1.IsValid = true;
            }
            else
            {
                RequiredFieldValidator rfvCmnt1 = (RequiredFieldValidator)(form1.FindControl("RFVComment_" + strTextboxID));
                rfvCmnt1.Visible = false;
                rfvCmnt1.IsValid = false;
            }
        }
        catch (Exception)
        {
            // Unlike the other handlers, the exception is rethrown here, so a failure reaches
            // ASP.NET's error handling.
            throw;
        }
    }

    /// <summary>
    /// Before saving, exactly one of the group name and wholesaler name boxes must be filled. If
    /// both are empty or both are filled, the move to the next step is cancelled and the message is
    /// written into the ERRORLABEL label. The boxes and label are found through the IDs
    /// CreateDynamicWizardControl put in Session, so those questions must exist in the question
    /// set.
    /// </summary>
    protected void Wizard1_NextButtonClick(object sender, WizardNavigationEventArgs e)
    {
        DataTable dtWizardStepData = new DataTable();

        try
        {
            //Validation of Group Name or Wholesaler Name
            lblFinalMessage.Text = "";
            string strTxtGroup = (string)Session["TXTGROUP"];
            string strTxtWholesaler = (string)Session["TXTWHOLESALER"];
            TextBox txtWholesaler = ((TextBox)form1.FindControl(strTxtGroup));
            string strtxtWholesalerValue = txtWholesaler.Text;
            txtWholesaler = ((TextBox)form1.FindControl(strTxtWholesaler));
            string strtxtGroupValue = txtWholesaler.Text;

            string strErrorLabel = (string)Session["ERRORLABEL"];
            Label lblError = (Label)form1.FindControl(strErrorLabel);

            if (string.IsNullOrEmpty(strtxtWholesalerValue) && string.IsNullOrEmpty(strtxtGroupValue))
            {
                lblError.Text = "Either of the Group Name or Wholesaler Name is required.";
                lblError.ForeColor = System.Drawing.Color.Red;
                // Setting e.Cancel keeps the wizard on the current step.
                e.Cancel = true;
                return;
            }
            else if (!string.IsNullOrEmpty(strtxtWholesalerValue) && !string.IsNullOrEmpty(strtxtGroupValue))
            {
                lblError.Text = "Either of the Group Name or Wholesaler Name is required.";
                lblError.ForeColor = System.Drawing.Color.Red;
                e.Cancel = true;
                return;
            }

            strEvaluationMasterID = (string)Session["EvaluationMasterID"];
            if (string.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            // Index 0 is resolved by RetriveDataOfWizardControlStep's fallback, described there.
            // Save's result is not checked, so a failed save does not cancel navigation.
            dtWizardStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, 0);
            Save(dtWizardStepData);

            if (Session["EvaluationQuestionAnswersMasterID"] != null)
            {
                intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:Wizard1_NextButtonClick()", ex.ToString());
        }
    }

    /// <summary>
    /// Saves the collected answers. Only if Save succeeds does it mark the master complete, show
    /// the completion message and set Session["IsEvaluationComplete"] to "1".
    /// </summary>
    protected void Wizard1_FinishButtonClick(object sender, WizardNavigationEventArgs e)
    {
        DataTable dtWizardStepData = new DataTable();

        try
        {
            strEvaluationMasterID = (string)Session["EvaluationMasterID"];
            if (string.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }
            
            bool blnSave = false;
            
            // Uses the same index 0 fallback as Wizard1_NextButtonClick.
            dtWizardStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, 0);
            blnSave = Save(dtWizardStepData);

            if (blnSave)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }

                //Update the Evaluation Complete to True
                strQuery = "update EvaluationQuestionAnswersMaster set EvaluationComplete = '1' where Id='" + intEvaluationQuestionAnswersMasterID + "'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                lblFinalMessage.Text = "Survey of " + (string)Session["SurveyOutletName"] + " </br> has been completed Succesfully.";

                IsEvaluationComplete = true;
                // CreateDynamicWizardControl reads this flag on the next request; edit mode is
                // still switched on there whenever the outlet/order lookup finds this master.
                Session["IsEvaluationComplete"] = "1";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:Wizard1_FinishButtonClick()", ex.ToString());
        }
    }

    /// <summary>
    /// Collects the current answers of one question group into a table of QuestionID, ControlName
    /// and ColumnValue for Save. The group is the ParentId at position WizardActiveIndex among the
    /// question set's distinct ParentIds, numbered from 1 in ascending order. Answers are read from
    /// the generated controls by their ID prefixes; the outlet and order questions take their
    /// values from the query string, and each question with remarks adds a second row under its ID
    /// plus "_1".
    /// </summary>
    public DataTable RetriveDataOfWizardControlStep(int EvaluationMasterID, int WizardActiveIndex)
    {
        DataSet dsWizardStep = new DataSet();
        string strQuestionId = string.Empty;
        string strControlType = string.Empty;
        string strValue = string.Empty;
        string strParentID = string.Empty;

        DataTable dt = new DataTable();
        dt.Columns.Add("QuestionID");
        dt.Columns.Add("ControlName");
        dt.Columns.Add("ColumnValue");

        string strPriAndSecQuestion = string.Empty;
        string strQuestion1 = string.Empty;
        string strQuestion2 = string.Empty;

        string[] strSplitQuestions = null;

        try
        {
            strQuery = "select name from settings where id='OutletProfileSurveyOutletOrderQuestionId'";
            strPriAndSecQuestion = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            if (strPriAndSecQuestion.Trim().Contains(','))
            {
                strSplitQuestions = strPriAndSecQuestion.Split(',');
                if (strSplitQuestions.Length == 2)
                {
                    strQuestion1 = strSplitQuestions[0].ToString();
                    strQuestion2 = strSplitQuestions[1].ToString();
                }
            }

            if (Request.QueryString.AllKeys.Contains("OutletId"))
            {
                strOutletId = Request.QueryString["OutletId"].ToString();
            }
            if (Request.QueryString.AllKeys.Contains("OrderId"))
            {
                strOrderId = Request.QueryString["OrderId"].ToString();
            }

            strQuery = "SELECT ROW_NUMBER() OVER (ORDER BY A.ParentId ) AS [RowIndex],A.ParentId from (select distinct Isnull(ParentId,0) as ParentId  from EvaluationQuestionMapping ";
            strQuery += " where EvaluationMasterID = " + EvaluationMasterID + ") as A";
            dsWizardStep = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);

            string strTRowIndex = Convert.ToString(WizardActiveIndex);
            // ROW_NUMBER starts at 1, so with ParentIds 0, 5 and 9 the RowIndex values 1, 2 and 3
            // map to 0, 5 and 9, and index 1 (from btnSave_Click) picks ParentId 0. Index 0 (from
            // the wizard handlers) matches no row and leaves strParentID empty.
            DataRow[] drWizardData = dsWizardStep.Tables[0].Select("RowIndex='" + strTRowIndex + "'");
            if (drWizardData.Length > 0)
            {
                strParentID = drWizardData[0]["ParentId"].ToString();
            }

            strQuery = "select QuestionHeading,Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " ";
            DataSet dsWizard = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            // With no match, the ParentId of the first question row is used; that query has no
            // ORDER BY, so which row comes first is up to the database.
            if (string.IsNullOrEmpty(strParentID))
            {
                strParentID = Convert.ToString(dsWizard.Tables[0].Rows[WizardActiveIndex]["ParentId"]);
            }
            // Only questions of the chosen group are collected, and Save writes only these rows,
            // so answers of other groups keep their stored values.
            DataRow[] drWizardSave = dsWizard.Tables[0].Select("ParentId ='" + strParentID + "'");

            if (drWizardSave.Length > 0)
            {
                for (int r = 0; r < drWizardSave.Length; r++)
                {
                    strControlType = Convert.ToString(drWizardSave[r]["ControlType"]);

                    strQuestionId = Convert.ToString(drWizardSave[r]["QuestionId"]);
                    // The outlet and order questions have no control on the page, because
                    // CreateDynamicWizardControl leaves them out. Their answers come from the
                    // query string under the control name lbl_ plus the ID.
                    if (strQuestionId == strQuestion1)
                    {
                        dt.Rows.Add(strQuestionId, "lbl_" + strQuestionId, strOutletId);
                    }
                    else if (strQuestionId == strQuestion2)
                    {
                        dt.Rows.Add(strQuestionId, "lbl_" + strQuestionId, strOrderId);
                    }
                    else
                    {
                        // A control not found on the page adds no row, so the answer already
                        // stored for that question is left as it is.
                        switch (strControlType)
                        {
                            case "DropDownList":
                                DropDownList DDl = (DropDownList)form1.FindControl("txt_" + strQuestionId);
                                if (DDl != null)
                                {
                                    strValue = DDl.SelectedValue;
                                    dt.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                                }
                                break;

                            case "RadioButton":
                                RadioButtonList Rbtn = (RadioButtonList)form1.FindControl("txt_" + strQuestionId);
                                if (Rbtn != null)
                                {
                                    strValue = Rbtn.SelectedValue;
                                    dt.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                                }
                                break;

                            case "Textbox":
                                TextBox TBox = (TextBox)form1.FindControl("txt_" + strQuestionId);
                                if (TBox != null)
                                {
                                    strValue = TBox.Text;
                                    dt.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                                }
                                break;

                            case "MultiLine":
                                TextBox TextBox2 = (TextBox)form1.FindControl("txt_" + strQuestionId);
                                if (TextBox2 != null)
                                {
                                    strValue = TextBox2.Text;
                                    dt.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                                }
                                break;

                            case "StarRating":
                                Rating Rating = (Rating)form1.FindControl("rating1_" + strQuestionId);
                                if (Rating != null)
                                {
                                    int i = Rating.CurrentRating;
                                    strValue = i.ToString();
                                    dt.Rows.Add(strQuestionId, "rating1_" + strQuestionId, strValue);
                                }
                                break;

                            case "Calender":
                                TextBox TextBox = (TextBox)form1.FindControl("txt_" + strQuestionId);
                                if (TextBox != null)
                                {
                                    strValue = TextBox.Text;
                                    dt.Rows.Add(strQuestionId, "txt_" + strQuestionId, strValue);
                                }
                                break;
                        }

                        // Remarks are saved as a separate row keyed by the question ID plus "_1",
                        // for example "15_1". FillData and the edit code read that row back, and
                        // Page_Load excludes it from ratings with CHARINDEX.
                        if (Convert.ToString(drWizardSave[r]["IsComments"]).ToUpper() == "TRUE")
                        {
                            TextBox TBoxRemarks = (TextBox)form1.FindControl("txtComment_" + strQuestionId);
                            if (TBoxRemarks != null)
                            {
                                strValue = TBoxRemarks.Text;
                                dt.Rows.Add(strQuestionId + "_1", "txtComment_" + strQuestionId, strValue);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:SaveDataOfWizardControl()", ex.ToString());
            // The error is logged and rethrown, so the callers' catch blocks also see it and Save
            // is not reached.
            throw;
        }

        return dt;
    }

    /// <summary>
    /// Saves using group index 1, the first distinct ParentId in ascending order. On success it
    /// marks the master complete, shows the message and hides the survey table and the save button.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        DataTable dtWizardStepData = new DataTable();

        try
        {
            strEvaluationMasterID = (string)Session["EvaluationMasterID"];
            if (string.IsNullOrEmpty(strEvaluationMasterID))
            {
                intEvaluationMasterID = 1;
            }
            else
            {
                intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
            }

            bool blnSave = false;
            
            dtWizardStepData = RetriveDataOfWizardControlStep(intEvaluationMasterID, 1);
            blnSave = Save(dtWizardStepData);

            if (blnSave)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }

                //Update the Evaluation Complete to True
                strQuery = "update EvaluationQuestionAnswersMaster set EvaluationComplete = '1' where Id='" + intEvaluationQuestionAnswersMasterID + "'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                lblFinalMessage.Text = "Survey of " + (string)Session["SurveyOutletName"] + " </br> has been completed Succesfully.";

                // Hiding the table and button ends the survey on the page, though OnInit still
                // rebuilds the controls on the next request.
                tblProfileSurvey.Visible = false;
                btnSave.Visible = false;

                IsEvaluationComplete = true;
                Session["IsEvaluationComplete"] = "1";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:Wizard1_FinishButtonClick()", ex.ToString());
        }
    }

    /// <summary>
    /// Clears every generated control of the current question set through ResetData, with the same
    /// session fallback to question set 1.
    /// </summary>
    protected void btnResetData_Click(object sender, EventArgs e)
    {
        strEvaluationMasterID = (string)Session["EvaluationMasterID"];

        if (string.IsNullOrEmpty(strEvaluationMasterID))
        {
            intEvaluationMasterID = 1;
        }
        else
        {
            intEvaluationMasterID = Convert.ToInt32(strEvaluationMasterID);
        }

        ResetData(intEvaluationMasterID);
    }

    #endregion Create Dynamic Control

    #region Methods

    /// <summary>
    /// Writes one survey step: first the master row, then each answer row. With a master ID in
    /// Session only ModifiedDate is updated. Otherwise a new master gets ID max(ID)+1, the
    /// evaluator's ID, GPS coordinates and EvaluationComplete 0, and its ID goes into Session so
    /// later saves update it. Each answer row is inserted, or updated when a detail row exists.
    /// Returns false on any failure, after logging; statements already executed are not undone
    /// here.
    /// </summary>
    private bool Save(DataTable dtStepData)
    {
        bool blnSave = true;
        // Session["UserId"], set by IsAuthorizedUser, becomes both EvaluatorID and UserId of a new
        // master.
        string strLoginID = (string)Session["UserId"];

        string strQueryID = "0";

        string strPriAndSecQuestion = string.Empty;
        string[] strSplitQuestions = null;
        string strQuestion1 = string.Empty;
        string strQuestion2 = string.Empty;

        //To Get Primary and Secondary Question From Setting Table
        try
        {
            strQuery = "select name from settings where id='OutletProfileSurveyOutletOrderQuestionId'";
            strPriAndSecQuestion = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

            if (strPriAndSecQuestion.Trim().Contains(','))
            {
                strSplitQuestions = strPriAndSecQuestion.Split(',');
                if (strSplitQuestions.Length == 2)
                {
                    strQuestion1 = strSplitQuestions[0].ToString();
                    strQuestion2 = strSplitQuestions[1].ToString();
                }
            }

            //Update Survey Master
            if (Session["EvaluationQuestionAnswersMasterID"] != null)
            {
                intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);

                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }

                strQuery = "Update EvaluationQuestionAnswersMaster set ModifiedDate=getdate()  where ID='" + intEvaluationQuestionAnswersMasterID + "'";
                bool blnUpdate = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (!blnUpdate)
                {
                    throw new Exception("Error while executing Query.");
                }
            }
            // Insert Survey Master
            else
            {
                // The next ID is the current maximum plus one: with IDs up to 41 the new master
                // gets 42, and an empty table, where isnull gives 0, yields 1.
                strQuery = "select isnull(max(ID),0) from EvaluationQuestionAnswersMaster";
                strQueryID = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (strQueryID.Length > 0)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(strQueryID);
                    intEvaluationQuestionAnswersMasterID++;
                }
                else
                {
                    intEvaluationQuestionAnswersMasterID = 1;
                }

                //Get GPS Co-ordinates
                if (HfLongLat.Value != "" && HfLongLat.Value.Contains("-"))
                {
                    // HfLongLat holds longitude and latitude joined by '-': "77.5-12.9" gives
                    // longitude 77.5 and latitude 12.9. Query-string lat and lon, when present,
                    // override these values.
                    string[] strLongLat = HfLongLat.Value.Split('-');
                    strLongitude = strLongLat[0];
                    strLatitude = strLongLat[1];
                }
                if (Request.QueryString.AllKeys.Contains("lat"))
                {
                    strLatitude = Request.QueryString["lat"].ToString();
                }
                if (Request.QueryString.AllKeys.Contains("lon"))
                {
                    strLongitude = Request.QueryString["lon"].ToString();
                }

                // Stored before the insert so that the detail loop below, which reads the master
                // ID from Session, uses the new master.
                Session["EvaluationQuestionAnswersMasterID"] = intEvaluationQuestionAnswersMasterID;

                strQuery = "Insert into EvaluationQuestionAnswersMaster(ID,EvaluatorID, UserId,CreatedDate,ModifiedDate,EvaluationComplete,Latitude,Longitude,EvaluationMasterID) " +
                           "values(" + intEvaluationQuestionAnswersMasterID + ",'" + strLoginID + "','" + strLoginID + "',getdate(),getdate(),0,'" + EscapeSql(strLatitude) + "','" + EscapeSql(strLongitude) + "','" + intEvaluationMasterID + "')";

                bool blnUpdate = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (!blnUpdate)
                {
                    throw new Exception("Error while executing Query.");
                }
            }

            for (int j = 0; j < dtStepData.Rows.Count; j++)
            {
                if (Session["EvaluationQuestionAnswersMasterID"] != null)
                {
                    intEvaluationQuestionAnswersMasterID = Convert.ToInt32(Session["EvaluationQuestionAnswersMasterID"]);
                }
                
                // The count is compared as text, so only "0" leads to an insert; any other result
                // updates the existing detail row for that master and question.
                strQuery = "select count(*) from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + dtStepData.Rows[j]["QuestionID"].ToString() + "'";
                string strQueryID1 = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (strQueryID1 == "0")
                {
                    strQuery = "Insert into EvaluationQuestionAnswersDetails(EvaluationQuestionAnswersMasterID,QuestionID,Answers,EvaluationMasterID) values(" + intEvaluationQuestionAnswersMasterID + ",'" + dtStepData.Rows[j]["QuestionID"].ToString() + "','" + EscapeSql(dtStepData.Rows[j]["ColumnValue"].ToString()) + "','" + intEvaluationMasterID + "')";
                }
                else
                {
                    strQuery = "Update EvaluationQuestionAnswersDetails set Answers= '" + EscapeSql(dtStepData.Rows[j]["ColumnValue"].ToString()) + "' where EvaluationQuestionAnswersMasterID ='" + intEvaluationQuestionAnswersMasterID + "' and QuestionID = '" + dtStepData.Rows[j]["QuestionID"].ToString() + "'";
                }

                bool blnUpdate = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (!blnUpdate)
                {
                    throw new Exception("Error while executing Query.");
                }
            }
        }
        catch (Exception ex)
        {
            // strQuery still holds the last statement built, so the failing query is logged along
            // with the exception.
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:Wizard1_NextButtonClick() -> Save()", strQuery);
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:Wizard1_NextButtonClick() -> Save()", ex.ToString());
            blnSave = false;
        }

        return blnSave;
    }
    
    /// <summary>
    /// Authorises the caller from the userid and password query-string values: the password is
    /// hashed with getMd5Hash and both are matched against usermaster. Every returned row sets the
    /// login fields, Session["UserId"] and Session["UserAreaId"], so with several matches the last
    /// row wins. No rows, or an exception before any row is read, leaves the result false.
    /// </summary>
    private bool IsAuthorizedUser()
    {
        bool IsUserAuthorized = false;
        string strPassword = string.Empty;

        try
        {
            string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            DataSet dsUserData = new DataSet();

            if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
            {
                // The stored password is compared with the 32-character lowercase hex MD5 of the
                // query-string value.
                strPassword = getMd5Hash(Request.QueryString["password"].ToString());

                string strUserQuery = string.Format("select id, Name, type, Areaid from usermaster where Login='{0}' and password='{1}'", EscapeSql(Request.QueryString["userid"].ToString()), strPassword);
                dsUserData = genObj.ExecuteSQL(strConnectionString, strUserQuery);

                if (dsUserData != null)
                {
                    for (int i = 0; i < dsUserData.Tables[0].Rows.Count; i++)
                    {
                        strLoginId = dsUserData.Tables[0].Rows[i]["id"].ToString();
                        username = dsUserData.Tables[0].Rows[i]["Name"].ToString();
                        usertype = dsUserData.Tables[0].Rows[i]["type"].ToString();
                        userarea = dsUserData.Tables[0].Rows[i]["Areaid"].ToString();

                        Session["UserId"] = strLoginId;
                        Session["UserAreaId"] = userarea;

                        IsUserAuthorized = true;
                    }
                }
            }
            else
            {
                IsUserAuthorized = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }

        return IsUserAuthorized;
    }

    /// <summary>
    /// Puts the saved answers of one master into the controls CreateDynamicWizardControl built,
    /// question by question in Sequence order. Dropdowns and radio lists are cleared first, and
    /// "NA" answers are skipped for them and for ratings. Parent dropdowns refill their dependents
    /// as they are restored, and each restored rating goes through rating1_Changed so the rating
    /// table and remarks validator match. The result is always true; errors are only logged.
    /// </summary>
    private bool FillData(int EvaluationMasterID, int EvaluationAnswerMasterID)
    {
        bool blnSave = true;

        string strControlType = string.Empty;
        string strQuestionId = string.Empty;
        DataSet dsEdit = new DataSet();

        try
        {
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " order by sequence";
            DataSet dsCreateData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            //Checking Edit or Save Mode
            strQuery = "select * from EvaluationQuestionAnswersMaster where ID='" + EvaluationAnswerMasterID + "'";
            genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            //Retreiving Saved Question and Answers
            strQuery = "select * from EvaluationQuestionAnswersDetails where EvaluationQuestionAnswersMasterID ='" + EvaluationAnswerMasterID + "' order by QuestionId";
            dsEdit = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            for (int j = 0; j < dsCreateData.Tables[0].Rows.Count; j++)
            {
                strControlType = Convert.ToString(dsCreateData.Tables[0].Rows[j]["ControlType"]);
                strQuestionId = Convert.ToString(dsCreateData.Tables[0].Rows[j]["QuestionId"]);

                switch (strControlType)
                {
                    case "DropDownList":
                        DropDownList DDl = (DropDownList)form1.FindControl("txt_" + strQuestionId);
                        if (DDl != null)
                        {
                            //To clear Previously Stored Value or Default Value
                            DDl.SelectedValue = null;
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[j]["QuestionID"].ToString() + "'");

                            if (drAnsDetails.Length > 0)
                            {
                                // The answer is read from index 3 of the first detail row whose
                                // QuestionID matches.
                                if (Convert.ToString(drAnsDetails[0][3]) != "NA")
                                {
                                    DDl.SelectedValue = Convert.ToString(drAnsDetails[0][3]);
                                    //To Make Parallel Relation
                                    if (dsCreateData.Tables[0].Rows[j]["QuestionHeading"].ToString().Contains("|"))
                                    {
                                        // Questions are processed in Sequence order, so a parent
                                        // placed before its dependents refills their items here
                                        // before their own saved values are selected.
                                        dropdownlist_SelectedIndexChanged(DDl, null);
                                    }
                                }
                            }
                        }
                        break;

                    case "RadioButton":
                        RadioButtonList Rbtn = (RadioButtonList)form1.FindControl("txt_" + strQuestionId);
                        if (Rbtn != null)
                        {
                            //To clear Previously Stored Value or Default Value
                            Rbtn.SelectedValue = null;
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[j]["QuestionID"].ToString() + "'");

                            if (drAnsDetails.Length > 0)
                            {
                                if (Convert.ToString(drAnsDetails[0][3]) != "NA")
                                {
                                    Rbtn.SelectedValue = Convert.ToString(drAnsDetails[0][3]);
                                }
                            }
                        }
                        break;

                    case "Textbox":
                        TextBox TBox = (TextBox)form1.FindControl("txt_" + strQuestionId);
                        if (TBox != null)
                        {
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[j]["QuestionID"].ToString() + "'");
                            if (drAnsDetails.Length > 0)
                            {
                                TBox.Text = (string)drAnsDetails[0][3];
                            }
                        }
                        break;

                    case "MultiLine":
                        TextBox TextBox2 = (TextBox)form1.FindControl("txt_" + strQuestionId);
                        if (TextBox2 != null)
                        {
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[j]["QuestionID"].ToString() + "'");
                            if (drAnsDetails.Length > 0)
                            {
                                TextBox2.Text = (string)drAnsDetails[0][3];
                            }
                        }
                        break;

                    case "StarRating":
                        Rating Rating = (Rating)form1.FindControl("rating1_" + strQuestionId);
                        if (Rating != null)
                        {
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[j]["QuestionID"].ToString() + "'", "ID ASC");
                            if (drAnsDetails.Length > 0)
                            {
                                if ((string)drAnsDetails[0][3] != "" && (string)drAnsDetails[0][3] != "NA")
                                {
                                    Rating.CurrentRating = Convert.ToInt32(drAnsDetails[0][3]);
                                    // Passing the control with null event data reuses the handler,
                                    // which takes the value from the control itself.
                                    rating1_Changed(Rating, null);
                                }
                            }
                        }
                        break;

                    case "Calender":
                        TextBox TextBox = (TextBox)form1.FindControl("txt_" + strQuestionId);
                        if (TextBox != null)
                        {
                            DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[j]["QuestionID"].ToString() + "'", "ID ASC");
                            if (drAnsDetails.Length > 0)
                            {
                                Session["CalenderDate"] = Convert.ToString(drAnsDetails[0][3]);
                                TextBox.Text = Convert.ToString(drAnsDetails[0][3]);
                            }
                        }
                        break;
                }

                if (Convert.ToString(dsCreateData.Tables[0].Rows[j]["IsComments"]).ToUpper() == "TRUE")
                {
                    TextBox TBoxRemarks = (TextBox)form1.FindControl("txtComment_" + strQuestionId);
                    if (TBoxRemarks != null)
                    {
                        DataRow[] drAnsDetails = dsEdit.Tables[0].Select("QuestionID ='" + dsCreateData.Tables[0].Rows[j]["QuestionID"].ToString() + "_1'", "ID ASC");
                        if (drAnsDetails.Length > 0)
                        {
                            TBoxRemarks.Text = (string)drAnsDetails[0][3];
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:FillData()", ex.ToString());
        }

        return blnSave;
    }

    /// <summary>
    /// Switches one question group on or off for a not-applicable answer. The group is the ParentId
    /// at position WizardActiveIndex among the distinct ParentIds, as in
    /// RetriveDataOfWizardControlStep but without the fallback. When isNotApplicable is true,
    /// inputs are disabled, star ratings made read-only and cleared, and required and remarks
    /// validators hidden. When false, they are enabled again and any "NA" text is cleared. Always
    /// returns true.
    /// </summary>
    public bool EnableDisableWizardControlStep(int EvaluationMasterID, int WizardActiveIndex, bool isNotApplicable)
    {
        string strQuestionId = string.Empty;
        string strControlType = string.Empty;
        string strParentID = string.Empty;

        bool blnEnableDisable = true;
        bool isRequired = false;

        try
        {
            strQuery = "SELECT ROW_NUMBER() OVER (ORDER BY A.ParentId ) AS [RowIndex],A.ParentId from (select distinct Isnull(ParentId,0) as ParentId  from EvaluationQuestionMapping ";
            strQuery += "where EvaluationMasterID = " + EvaluationMasterID + ") as A";
            DataSet dsParentId = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ParentId", strQuery);

            string strTRowIndex = Convert.ToString(WizardActiveIndex);
            DataRow[] drWizardData = dsParentId.Tables[0].Select("RowIndex='" + strTRowIndex + "'");
            if (drWizardData.Length > 0)
            {
                strParentID = drWizardData[0]["ParentId"].ToString();
            }

            strQuery = "select QuestionHeading,Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " and Isnull(ParentId,0) ='" + strParentID + "'";
            DataSet dsWizard = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            DataRow[] drWizardSave = dsWizard.Tables[0].Select("ParentId ='" + strParentID + "'");
            
            if (drWizardSave.Length > 0)
            {
                for (int r = 0; r < drWizardSave.Length; r++)
                {
                    strControlType = Convert.ToString(drWizardSave[r]["ControlType"]);
                    strQuestionId = Convert.ToString(drWizardSave[r]["QuestionId"]);

                    if (drWizardSave[r]["Required"].ToString().ToUpper() == "TRUE")
                    {
                        isRequired = true;
                    }
                    else
                    {
                        isRequired = false;
                    }

                    switch (strControlType)
                    {
                        case "DropDownList":
                            DropDownList DDl = (DropDownList)form1.FindControl("txt_" + strQuestionId);
                            if (DDl != null)
                            {
                                if (isNotApplicable)
                                {
                                    DDl.Enabled = false;
                                }
                                else
                                {
                                    DDl.Enabled = true;
                                }
                            }
                            break;

                        case "Textbox":
                            TextBox Tbox = (TextBox)form1.FindControl("txt_" + strQuestionId);
                            if (Tbox != null)
                            {
                                if (isNotApplicable)
                                {
                                    Tbox.Enabled = false;
                                }
                                else
                                {
                                    Tbox.Enabled = true;
                                    if (Tbox.Text == "NA")
                                    {
                                        Tbox.Text = "";
                                    }
                                }
                            }
                            break;

                        case "MultiLine":
                            TextBox Tbox1 = (TextBox)form1.FindControl("txt_" + strQuestionId);
                            if (Tbox1 != null)
                            {
                                if (isNotApplicable)
                                {
                                    Tbox1.Enabled = false;
                                }
                                else
                                {
                                    Tbox1.Enabled = true;
                                    if (Tbox1.Text == "NA")
                                    {
                                        Tbox1.Text = "";
                                    }
                                }
                            }
                            break;

                        case "StarRating":
                            Rating Rating = (Rating)form1.FindControl("rating1_" + strQuestionId);
                            if (Rating != null)
                            {
                                if (isNotApplicable)
                                {
                                    Rating.ReadOnly = true;
                                    if (Rating.CurrentRating > 0)
                                    {
                                        // A rating that had a value is set back to 0 and its row
                                        // removed from Session["dtRating"], so the rating table no
                                        // longer holds a value for that question.
                                        Rating.CurrentRating = 0;
                                        dtRating = (System.Data.DataTable)Session["dtRating"];
                                        DataRow[] drtblRating = dtRating.Select("QuestionID='" + strQuestionId + "'");
                                        if (drtblRating.Length > 0)
                                        {
                                            dtRating.Rows.Remove(drtblRating[0]);
                                        }
                                        Session["dtRating"] = dtRating;
                                    }
                                }
                                else
                                {
                                    Rating.ReadOnly = false;
                                }
                            }
                            break;

                        case "Calender":
                            TextBox TxtBox = (TextBox)form1.FindControl("txt_" + strQuestionId);
                            if (TxtBox != null)
                            {
                                if (isNotApplicable)
                                {
                                    TxtBox.Enabled = false;
                                }
                                else
                                {
                                    TxtBox.Enabled = true;
                                }
                            }
                            break;
                    }

                    if (isRequired)
                    {
                        // Only questions marked Required have an RFV_ validator, so only they are
                        // looked up.
                        RequiredFieldValidator RFV = (RequiredFieldValidator)form1.FindControl("RFV_" + strQuestionId);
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

                    if (Convert.ToString(drWizardSave[r]["IsComments"]).ToUpper() == "TRUE")
                    {
                        TextBox TBoxRemarks = (TextBox)form1.FindControl("txtComment_" + strQuestionId);

                        if (TBoxRemarks != null)
                        {
                            if (isNotApplicable)
                            {
                                TBoxRemarks.Enabled = false;
                            }
                            else
                            {
                                TBoxRemarks.Enabled = true;

                                if (TBoxRemarks.Text == "NA")
                                {
                                    TBoxRemarks.Text = "";
                                }
                            }
                        }

                        RequiredFieldValidator RFVComment = (RequiredFieldValidator)form1.FindControl("RFVComment_" + strQuestionId);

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
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:DisableWizardControlStep()", ex.ToString());
        }

        return blnEnableDisable;
    }

    /// <summary>
    /// Clears every generated control of the question set: dropdowns to the placeholder, radio
    /// lists unselected, text and remarks boxes emptied, ratings to 0, and required and remarks
    /// validators shown again. Stored answers and Session["dtRating"] are not touched. Always
    /// returns true; errors are only logged.
    /// </summary>
    private bool ResetData(int EvaluationMasterID)
    {
        bool blnSave = true;
        string strControlType = string.Empty;
        string strQuestionId = string.Empty;

        bool isRequired = false;

        try
        {
            strQuery = "select QuestionHeading,Isnull(Descreption,'') as Descreption,QuestionId,Isnull(ParentId,0) as ParentId,Sequence,ControlType,DataValue,IsComments,Required from EvaluationQuestionMaster,EvaluationQuestionMapping where EvaluationQuestionMaster.Id = EvaluationQuestionMapping.QuestionId and EvaluationQuestionMaster.EvaluationMasterID = " + EvaluationMasterID + " order by sequence";
            DataSet dsCreateData = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "EvaluationData", strQuery);

            for (int j = 0; j < dsCreateData.Tables[0].Rows.Count; j++)
            {
                strControlType = Convert.ToString(dsCreateData.Tables[0].Rows[j]["ControlType"]);
                strQuestionId = Convert.ToString(dsCreateData.Tables[0].Rows[j]["QuestionId"]);

                if (dsCreateData.Tables[0].Rows[j]["Required"].ToString().ToUpper() == "TRUE")
                {
                    isRequired = true;
                }
                else
                {
                    isRequired = false;
                }

                switch (strControlType)
                {
                    case "DropDownList":
                        DropDownList DDl = (DropDownList)form1.FindControl("txt_" + strQuestionId);
                        //To clear Previously Stored Value or Default Value
                        if (DDl != null)
                        {
                            DDl.SelectedIndex = 0;
                        }
                        break;

                    case "RadioButton":
                        RadioButtonList Rbtn = (RadioButtonList)form1.FindControl("txt_" + strQuestionId);
                        //To clear Previously Stored Value or Default Value
                        if (Rbtn != null)
                        {
                            Rbtn.ClearSelection();
                        }
                        break;

                    case "Textbox":
                        TextBox TBox = (TextBox)form1.FindControl("txt_" + strQuestionId);
                        //To clear Previously Stored Value or Default Value
                        if (TBox != null)
                        {
                            TBox.Text = "";
                        }
                        break;

                    case "MultiLine":
                        TextBox Tbox1 = (TextBox)form1.FindControl("txt_" + strQuestionId);
                        //To clear Previously Stored Value or Default Value
                        if (Tbox1 != null)
                        {
                            Tbox1.Text = "";
                        }
                        break;

                    case "StarRating":
                        Rating Rating = (Rating)form1.FindControl("rating1_" + strQuestionId);
                        //To clear Previously Stored Value or Default Value
                        if (Rating != null)
                        {
                            // rating1_Changed is not called here, unlike in btnReset_Click, so
                            // Session["dtRating"] keeps the previous rating.
                            Rating.CurrentRating = 0;
                        }
                        break;

                    case "Calender":
                        TextBox TxtBox = (TextBox)form1.FindControl("txt_" + strQuestionId);
                        //To clear Previously Stored Value or Default Value
                        if (TxtBox != null)
                        {
                            // For a date question only Session["CalenderDate"] changes, to the
                            // current DateTime object rather than a string; the text box keeps its
                            // text.
                            Session["CalenderDate"] = DateTime.Now;
                        }
                        break;
                }

                if (isRequired)
                {
                    RequiredFieldValidator RFV = (RequiredFieldValidator)form1.FindControl("RFV_" + strQuestionId);

                    //To clear Previously Stored Value or Default Value
                    if (RFV != null)
                    {
                        RFV.Visible = true;
                        RFV.IsValid = true;
                    }
                }

                if (Convert.ToString(dsCreateData.Tables[0].Rows[j]["IsComments"]).ToUpper() == "TRUE")
                {
                    TextBox TBoxRemarks = (TextBox)form1.FindControl("txtComment_" + strQuestionId);
                    //To clear Previously Stored Value or Default Value
                    if (TBoxRemarks != null)
                    {
                        TBoxRemarks.Text = "";
                    }

                    RequiredFieldValidator RFVComment = (RequiredFieldValidator)form1.FindControl("RFVComment_" + strQuestionId);
                    //To clear Previously Stored Value or Default Value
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
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:ResetData()", ex.ToString());
        }

        return blnSave;
    }

    /// <summary>
    /// Handles the Reset button next to a star rating. "btnReset_15" gives "15", and the matching
    /// rating1_15 is set to 0. rating1_Changed then records 0 and, since 0 is at or below the
    /// minimum, shows the remarks validator.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        Button btnSender = sender as Button;
        string strButtonID = btnSender.ID;
        string strTextboxID = strButtonID.Substring(strButtonID.IndexOf('_') + 1);

        Rating Rating1 = (Rating)form1.FindControl("rating1_" + strTextboxID);

        if (Rating1 != null)
        {
            Rating1.CurrentRating = 0;
            rating1_Changed(Rating1, null);
        }
    }

    /// <summary>
    /// After a non-empty entry, moves focus to the text box of the next question ID: txt_40 focuses
    /// txt_41 if it exists. The text after the first '_' must be an integer; otherwise the
    /// conversion throws and the error is logged. Blank input does nothing.
    /// </summary>
    protected void textbox_TextChanged(object sender, EventArgs e)
    {
        try
        {
            TextBox TxtBoxSender = (TextBox)sender;

            if (TxtBoxSender.Text.Trim() != "")
            {
                string strTextboxID = TxtBoxSender.ID.Substring(TxtBoxSender.ID.IndexOf("_") + 1);

                TextBox txt1 = (TextBox)form1.FindControl("txt_" + (Convert.ToInt32(strTextboxID) + 1));
                if (txt1 != null)
                {
                    txt1.Focus();
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OutletProfileSurvey.aspx.cs:textbox_TextChanged()", ex.ToString());
        }
    }

    /// <summary>
    /// Returns the MD5 hash of the input as lowercase hex, two characters per byte and 32 in all.
    /// Encoding.ASCII turns each non-ASCII character into '?', so inputs that differ only in such
    /// characters hash the same.
    /// </summary>
    private static string getMd5Hash(string input)
    {
        // Create a new instance of the MD5 object.
        MD5 md5Hasher = MD5.Create();

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hasher.ComputeHash(Encoding.ASCII.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    // Doubles single quotes so a value can be placed inside a quoted SQL literal
    private static string EscapeSql(string value)
    {
        // A null value is returned as null; "it's" becomes "it''s", which SQL reads back as it's
        // inside a quoted literal.
        return value == null ? value : value.Replace("'", "''");
    }

    #endregion Methods
}
