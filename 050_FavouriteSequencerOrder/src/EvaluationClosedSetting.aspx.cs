/*
 * Shows and changes the evaluation closure date, stored as text in the Settings row whose id is
 * EvaluationClosureDate. Page_Load shows the current value as month-year through the pdate table
 * and fills the month and year lists. Users whose usermaster type is "0" are offered every month
 * and year in pdate, and everyone else only those after the current closure date. btSave_Click
 * turns the chosen month and year into the last day of that month and requires it to be before
 * today. For non-administrators it must also not fall before the stored date, and if it passes it
 * overwrites the setting.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class EvaluationClosedSetting : System.Web.UI.Page
{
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
                //Retrive Eqaulation Closed Setting Date
                strQuery = "select Name from settings where id ='EvaluationClosureDate'";
                // The raw setting text is compared with the empty string next; an empty result is
                // taken to mean no closure date has been set.
                strEvaluationClosureDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                //End

                if (strEvaluationClosureDate == "")
                {
                    lblCurrentSetting.Text = "Evaluation Closure Date is not Set.";
                }
                else
                {
                    // The stored text is matched against pdate.date to build a label such as month
                    // name plus year; if no pdate row matches, the label ends after the colon.
                    strQuery = "select  MonthName + '-' + cast(YEAR as varchar) from pdate where date in(select Name from settings where id ='EvaluationClosureDate')";
                    strEvaluationClosureMonthYear = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    lblCurrentSetting.Text = "Current Evaluation Closure is : " + strEvaluationClosureMonthYear;
                }

                //Check If User is Administrator
                strQuery = "select type from usermaster where id = '" + ((string)Session["LoginId"] ?? "").Replace("'", "''") + "'";
                // A missing LoginId becomes an empty id, which matches no user, so result is not
                // "0" and the non-administrator lists are built.
                string result = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                //End

                if (result == "0")      //Administrator
                {
                    //Retrive Month Set
                    strQuery = "select distinct month,monthName,MonthNameOrder from pdate order by MonthNameOrder";
                    // Administrators see every month in pdate, ordered by MonthNameOrder; the
                    // value is the month number that btSave_Click passes to DateTime.DaysInMonth.
                    ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlMonth.DataTextField = "monthName";
                    ddlMonth.DataValueField = "month";
                    ddlMonth.DataBind();
                    // The placeholder takes index 0, which is why btSave_Click treats a selection
                    // as real only when SelectedIndex is above zero.
                    ddlMonth.Items.Insert(0, "Select Month");
                    //End To

                    //Retrive Year Set
                    strQuery = "";
                    strQuery = "select distinct year from pdate order by year";
                    ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlYear.DataTextField = "year";
                    ddlYear.DataValueField = "year";
                    ddlYear.DataBind();
                    ddlYear.Items.Insert(0, "Select Year");
                    //End To

                    lblInfoMessage.Text = "As a administrator ,you can reset setting to less than current value.";
                }
                else
                {
                    //Retrive Month Set
                    strQuery = "select distinct month,monthName,MonthNameOrder from pdate where date >'" + strEvaluationClosureDate + "' order by MonthNameOrder";
                    // Months and years are filtered separately against the stored date text, so a
                    // combination of the two can still fall on or before the current setting;
                    // btSave_Click checks the combined date again.
                    ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlMonth.DataTextField = "monthName";
                    ddlMonth.DataValueField = "month";
                    ddlMonth.DataBind();
                    ddlMonth.Items.Insert(0, "Select Month");
                    //End To

                    //Retrive Year Set
                    strQuery = "";
                    strQuery = "select distinct year from pdate where date >'" + strEvaluationClosureDate + "' order by year";
                    ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                    ddlYear.DataTextField = "year";
                    ddlYear.DataValueField = "year";
                    ddlYear.DataBind();
                    ddlYear.Items.Insert(0, "Select Year");
                    //End To
                    lblInfoMessage.Text = "";
                }
            }
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("EvaluationClosedSetting.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    protected void btSave_Click(object sender, EventArgs e)
    {
        string strSelectedDate = string.Empty;
        try
        {
            // Both lists must be past their placeholder items before anything is computed.
            if (ddlMonth.SelectedIndex > 0 && ddlYear.SelectedIndex > 0)
            {
                //Retrive Eqaulation Closed Setting Date
                strQuery = "select Name from settings where id ='EvaluationClosureDate'";
                // The setting is read again because the value from Page_Load is not kept across
                // the postback.
                strEvaluationClosureDate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                //End

                lblMessage.Text = "";
                lblErrorMessage.Text = "";

                //Check If User is Administrator
                strQuery = "select type from usermaster where id = '" + ((string)Session["LoginId"] ?? "").Replace("'", "''") + "'";
                string result = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                //End

                int days = DateTime.DaysInMonth(Convert.ToInt32(ddlYear.SelectedValue), Convert.ToInt32(ddlMonth.SelectedValue));
                // The saved date is always the last day of the chosen month: month 2 and year 2023
                // give 28 days, so the string is "28-" plus the month text plus "-2023".
                strSelectedDate = days + "-" + ddlMonth.SelectedItem.Text + "-" + ddlYear.SelectedItem.Text;
                // The text is parsed with the current culture, so the month text must be a name
                // that culture recognises. Choosing the current month gives a last day on or after
                // today, which fails this test and falls to the "greater than current date"
                // message.
                if (Convert.ToDateTime(strSelectedDate) < DateTime.Today)
                {

                    // Administrators skip the lower bound. Because of short-circuiting, the stored
                    // date is parsed only for other users; if it is empty the parse throws, the
                    // catch logs it, and both labels stay blank.
                    if (result != "0" && Convert.ToDateTime(strSelectedDate) < Convert.ToDateTime(strEvaluationClosureDate))
                    {
                        lblErrorMessage.Text = "Selected value is not allowed as it is less than current setting.";
                        lblMessage.Text = "";
                    }
                    else
                    {
                        //Updating Evaluation CLosed Date
                        strQuery = "Update Settings set Name ='" + strSelectedDate + "' where Id='EvaluationClosureDate'";
                        // The setting is overwritten with the built text as-is, and the success
                        // message depends only on ExecuteSQLQuery returning true.
                        if (genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery))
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
                    // Reached when the last day of the chosen month is today or later.
                    lblErrorMessage.Text = "Selected value is not allowed as it is greater than current date.";
                    lblMessage.Text = "";
                }
            }
            else
            {
                // Reached when either list is still on its placeholder.
                lblErrorMessage.Text = "Please select Month and Year.";
                lblMessage.Text = "";
            }

        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("EvaluationClosedSetting.aspx.cs:In btSave_Click() Function", ex.ToString());
        }
    }
}
