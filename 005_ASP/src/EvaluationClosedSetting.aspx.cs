/*
 * Shows and changes the evaluation closure date kept as text in the settings row with id
 * 'EvaluationClosureDate'. On first load Page_Load reads that value, shows its month-year from
 * pdate, looks up the logged-in user's type and fills the month and year lists: type "0" gets
 * every pdate month and year, and other users only those dated after the current setting. On save,
 * btSave_Click turns the chosen month and year into that month's last day and rejects it unless it
 * is before today. Non-"0" users are also refused a value earlier than the current setting;
 * otherwise the settings row is overwritten.
 */
using System;
using System.Security.Cryptography;
using System.Data.SqlClient;

public partial class EvaluationClosedSetting : System.Web.UI.Page
{
    /// <summary>
    /// Page fields are rebuilt on every request, so values set in Page_Load are gone on postback
    /// and btSave_Click has to query again.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string strQuery = string.Empty;
    string strEvaluationClosureMonthYear = string.Empty;
    string strEvaluationClosureDate = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                //*** To Check Current Evaluation Closure Date Setting
                strQuery = "select Name from settings where id ='EvaluationClosureDate'";
                // Reads the stored closure date as text; the empty-string check below is how an
                // unset value is recognised.
                strEvaluationClosureDate = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                if (strEvaluationClosureDate == "")
                    lblCurrentSetting.Text = "Evaluation Closure Date is not Set.";
                else
                {

                    //*** To show Month-Year of Current Evaluation Closure Date
                    strQuery = "select  MonthName + '-' + cast(YEAR as varchar) from pdate where date in(select Name from settings where id ='EvaluationClosureDate')";
                    strEvaluationClosureMonthYear = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    lblCurrentSetting.Text = "Current Evaluation Closure is : " + strEvaluationClosureMonthYear;
                }

                //For to Check User is administrator or not
                strQuery = "select type from usermaster where id = '" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "'";
                string strUserType = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // Type "0" is the administrator branch: it lists all months and years so the
                // setting can be moved back as well as forward.
                if (strUserType == "0")
                {
                    //*** To fill Month in DropDown 
                    strQuery = "select distinct month,monthName,MonthNameOrder from pdate order by MonthNameOrder";
                    ddlMonth.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlMonth.DataTextField = "monthName";
                    ddlMonth.DataValueField = "month";
                    ddlMonth.DataBind();
                    // The placeholder at index 0 is why btSave_Click requires SelectedIndex above
                    // 0.
                    ddlMonth.Items.Insert(0, "Select Month");

                    //*** To fill Year in DropDown   
                    strQuery = "";
                    strQuery = "select distinct year from pdate order by year";
                    ddlYear.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlYear.DataTextField = "year";
                    ddlYear.DataValueField = "year";
                    ddlYear.DataBind();
                    ddlYear.Items.Insert(0, "Select Year");

                    lblInfoMessage.Text = "As a administrator ,you can reset setting to less than current value.";
                }
                else
                {
                    //*** To fill Month in DropDown 
                    strQuery = "select distinct month,monthName,MonthNameOrder from pdate where date >'" + strEvaluationClosureDate + "' order by MonthNameOrder";
                    ddlMonth.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlMonth.DataTextField = "monthName";
                    ddlMonth.DataValueField = "month";
                    ddlMonth.DataBind();
                    ddlMonth.Items.Insert(0, "Select Month");

                    //*** To fill Year in DropDown
                    strQuery = "";
                    strQuery = "select distinct year from pdate where date >'" + strEvaluationClosureDate + "' order by year";
                    ddlYear.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlYear.DataTextField = "year";
                    ddlYear.DataValueField = "year";
                    ddlYear.DataBind();
                    ddlYear.Items.Insert(0, "Select Year");

                    lblInfoMessage.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is only logged, so the page renders with whatever labels were already
            // set.
            exp.WriteToLog("EvaluationClosedSetting.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    protected void btSave_Click(object sender, EventArgs e)
    {
        string strPostDriveDate = String.Empty;
        try
        {
            // Index 0 is the "Select Month"/"Select Year" placeholder, so both lists need a real
            // choice.
            if (ddlMonth.SelectedIndex > 0 && ddlYear.SelectedIndex > 0)
            {
                //*** To Check Current Evaluation Closure Date Setting
                strQuery = "select Name from settings where id ='EvaluationClosureDate'";
                // Re-read here because the value loaded in Page_Load did not survive the postback.
                strEvaluationClosureDate = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                //*** To hide Validation Labels
                lblMessage.Text = "";
                lblErrorMessage.Text = "";

                //*** To Check User is administrator or not
                strQuery = "select type from usermaster where id = '" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "'";
                string struserType = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // Gives the chosen month's last day, including leap years; for example year 2023
                // and month value 2 give 28.
                int intDaysInMonth = System.DateTime.DaysInMonth(Convert.ToInt32(ddlYear.SelectedValue), Convert.ToInt32(ddlMonth.SelectedValue));

                // Builds day-monthName-year text such as "28-" + the month text + "-2023". This
                // same text is parsed below and written to Settings unchanged, so it becomes the
                // stored closure date.
                strPostDriveDate = intDaysInMonth + "-" + ddlMonth.SelectedItem.Text + "-" + ddlYear.SelectedItem.Text;

                // The chosen month's last day must be strictly before today, so the current month
                // is refused until it has ended.
                if (Convert.ToDateTime(strPostDriveDate) < System.DateTime.Today)
                {
                    // Non-administrators may only keep or move the closure date forward.
                    if (struserType != "0")//***i.e, To change setting user is not administrator
                    {
                        // A date equal to the current setting is accepted and rewrites the same
                        // value.
                        if (Convert.ToDateTime(strPostDriveDate) < Convert.ToDateTime(strEvaluationClosureDate))
                        {
                            lblErrorMessage.Text = "Selected value is not allowed as it is less than current setting.";
                            lblMessage.Text = "";
                        }
                        else
                        {
                            // Stores the built date text as the new closure date.
                            strQuery = "Update Settings set Name ='" + strPostDriveDate + "' where Id='EvaluationClosureDate'";
                            bool blIsUpdate = genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            // The result of ExecuteSQLQuery alone decides which message is shown.
                            if (blIsUpdate)
                            {
                                lblMessage.Text = "Value is updated Successfully.";
                                lblErrorMessage.Text = "";
                            }
                            else
                            {
                                lblErrorMessage.Text = "Error while updating Value.";
                                lblMessage.Text = "";
                            }
                        }
                    }
                    else
                    {
                        // As a administrator you can change setting to less than current value.
                        strQuery = "Update Settings set Name ='" + strPostDriveDate + "' where Id='EvaluationClosureDate'";
                        bool blIsUpdate = genObj.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (blIsUpdate)
                        {
                            lblMessage.Text = "Value is updated Successfully.";
                            lblErrorMessage.Text = "";
                        }
                        else
                        {
                            lblErrorMessage.Text = "Error while updating Value.";
                            lblMessage.Text = "";
                        }

                    }
                }
                else
                {
                    // This message covers every date that is not before today, including the last
                    // day of the current month when that is today.
                    lblErrorMessage.Text = "Selected value is not allowed as it is greater than current date.";
                    lblMessage.Text = "";
                }
            }
            else
            {
                // Clears the success label so only the prompt remains visible.
                lblErrorMessage.Text = "Please select Month and Year.";
                lblMessage.Text = "";
            }
        }
        catch (Exception ex)
        {
            // Any error, including a date that cannot be parsed, is only logged and leaves the
            // labels as last set.
            exp.WriteToLog("EvaluationClosedSetting.aspx.cs:In btSave_Click() Function", ex.ToString());
        }
    }
}
