/*
 * Shows and changes the evaluation closure date, which is kept as text in the Settings row whose
 * id is 'EvaluationClosureDate'. On the first load the page shows the current setting as
 * MonthName-YEAR and reads the user's type from usermaster. Type "0" users get every month and
 * year in pdate, while other users get only those with dates after the current setting. On Save,
 * the last day of the chosen month and year is built and validated against today and, for
 * non-type-0 users, against the current setting. If it passes, it is written back to the Settings
 * row. Both handlers read the setting and the user type from the database again, because page
 * fields do not persist between requests, and exceptions are passed to Export.WriteToLog.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class EvaluationClosedSetting : System.Web.UI.Page
{
    protected Label lblCurrentSetting;
    protected Label lblMonth;
    protected DropDownList ddlMonth;
    protected RequiredFieldValidator rfvMonth;
    protected Label lblYear;
    protected DropDownList ddlYear;
    protected RequiredFieldValidator rfvYear;
    protected Button btSave;
    protected Label lblMessage;
    protected Label lblErrorMessage;
    protected Label lblInfoMessage;
    protected HtmlForm form1;

    Export exp = new Export();
    GenClass genObj = new GenClass();
    /// <summary>
    /// strQuery is reused for each query in turn, so every step sets it before calling GenClass.
    /// </summary>
    string strQuery = string.Empty;
    string strEvaluationClosureMonthYear = string.Empty;
    string strEvaluationClosureDate = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                strQuery = "select Name from settings where id ='EvaluationClosureDate'";
                strEvaluationClosureDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // An empty scalar result is treated as "no setting", and the month-year lookup is
                // skipped.
                if (strEvaluationClosureDate == "")
                    lblCurrentSetting.Text = "Evaluation Closure Date is not Set.";
                else
                {
                    // Finds the pdate row whose date equals the stored setting and joins its month
                    // name and year with a hyphen.
                    strQuery = "select  MonthName + '-' + cast(YEAR as varchar) from pdate where date in(select Name from settings where id ='EvaluationClosureDate')";
                    strEvaluationClosureMonthYear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    lblCurrentSetting.Text = "Current Evaluation Closure is : " + strEvaluationClosureMonthYear;
                }

                // Convert.ToString turns a missing LoginId into an empty string instead of
                // throwing, and single quotes are doubled before the value is placed in the SQL.
                strQuery = "select type from usermaster where id = '" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "'";
                string strLoginType = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                //if admin then all dates else only dates after the current setting
                if (strLoginType == "0")
                {
                    //MONTH
                    strQuery = "select distinct month,monthName,MonthNameOrder from pdate order by MonthNameOrder";

                    // The month list posts the numeric month and shows its name, ordered by
                    // MonthNameOrder.
                    ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlMonth.DataTextField = "monthName";
                    ddlMonth.DataValueField = "month";
                    ddlMonth.DataBind();
                    // The placeholder is inserted at index 0 after binding, so btSave_Click's
                    // SelectedIndex > 0 test means a real month or year was chosen.
                    ddlMonth.Items.Insert(0, "Select Month");
                    strQuery = "";

                    //YEAR
                    strQuery = "select distinct year from pdate order by year";
                    ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlYear.DataTextField = "year";
                    ddlYear.DataValueField = "year";
                    ddlYear.DataBind();
                    ddlYear.Items.Insert(0, "Select Year");

                    lblInfoMessage.Text = "As a administrator ,you can reset setting to less than current value.";
                }
                else
                {
                    //MONTH
                    strQuery = "select distinct month,monthName,MonthNameOrder from pdate where date >'" + strEvaluationClosureDate + "' order by MonthNameOrder";
                    // Months and years are filtered separately, each to those having any pdate
                    // date after the setting. A pair of them can still fall before the setting,
                    // and btSave_Click checks for that.
                    ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlMonth.DataTextField = "monthName";
                    ddlMonth.DataValueField = "month";
                    ddlMonth.DataBind();
                    ddlMonth.Items.Insert(0, "Select Month");
                    strQuery = "";

                    //YEAR
                    strQuery = "select distinct year from pdate where date >'" + strEvaluationClosureDate + "' order by year";
                    ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlYear.DataTextField = "year";
                    ddlYear.DataValueField = "year";
                    ddlYear.DataBind();
                    ddlYear.Items.Insert(0, "Select Year");
                    // Clears the type-0 notice so that other users see no message.
                    lblInfoMessage.Text = "";
                }
            }
        }
        catch (Exception eLoad)
        { 
            exp.WriteToLog("EvaluationClosedSetting.aspx.cs:In Page_Load() Function", eLoad.ToString());
        }
    }
    protected void btSave_Click(object sender, EventArgs e)
    {
        string strInputDate = string.Empty;
        try
        {
            // Index 0 is the placeholder, so both lists must have a real selection.
            if (ddlMonth.SelectedIndex > 0 && ddlYear.SelectedIndex > 0)
            {
                //GetCurrent Setting
                strQuery = "select Name from settings where id ='EvaluationClosureDate'";
                // The setting and user type are read again here because the values loaded in
                // Page_Load do not survive the postback.
                strEvaluationClosureDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                lblMessage.Text = "";
                lblErrorMessage.Text = "";

                strQuery = "select type from usermaster where id = '" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "'";
                string strLoginType = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // The posted month and year are numeric, so DaysInMonth gives the last day of the
                // chosen month. Month 2 of a leap year gives 29.
                int intInputDays = DateTime.DaysInMonth(Convert.ToInt32(ddlYear.SelectedValue), Convert.ToInt32(ddlMonth.SelectedValue));
                bool blResult;

                // Builds day-monthName-year text such as 30-April-YYYY, which Convert.ToDateTime
                // parses under the current culture. The same text is what gets stored.
                strInputDate = intInputDays + "-" + ddlMonth.SelectedItem.Text + "-" + ddlYear.SelectedItem.Text;
              
                //Check Date   
                if (Convert.ToDateTime(strInputDate) < DateTime.Today)
                {
                    //if not admin restrict
                    if ((strLoginType != "0") && (strEvaluationClosureDate != "") && (Convert.ToDateTime(strInputDate) < Convert.ToDateTime(strEvaluationClosureDate)))
                    {
                        lblErrorMessage.Text = "Selected value is not allowed as it is less than current setting.";
                        lblMessage.Text = "";
                    }
                    else
                    {
                        //Update Date
                        strQuery = "Update Settings set Name ='" + strInputDate + "' where Id='EvaluationClosureDate'";
                        // ExecuteSQLQuery returns whether the update succeeded, and that decides
                        // which label gets the message.
                        blResult = genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                        if (blResult)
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
                    lblErrorMessage.Text = "Selected value is not allowed as it is greater than current date.";
                    lblMessage.Text = "";
                }
            }
            else
            {
                lblErrorMessage.Text = "Please select Month and Year.";
                lblMessage.Text = "";
            }
        }
        catch (Exception eSave)
        {

            // When an exception is logged, no label is set beyond the earlier clearing.
            exp.WriteToLog("EvaluationClosedSetting.aspx.cs:In btSave_Click() Function", eSave.ToString());
        }
    }
}
