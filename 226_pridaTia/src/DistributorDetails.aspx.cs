/*
 * Declares the server-side members of a web form: labeled text boxes, drop-down lists, check
 * boxes, validators, panels and buttons, plus private fields for connection strings, ODBC objects
 * and flag values. ASP.NET sets each protected control field to the markup control whose ID
 * matches its name, so a field renamed without its markup ID stays null. Two typed properties give
 * the current request's profile and application object. The only handler shown runs during the
 * Init of the embedded ucId control.
 */
using System;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace pridaTia
{
    public partial class DistributorDetails : System.Web.UI.Page, IRequiresSessionState
    {
        /// <summary>
        /// ucId_Init is attached to this control's Init event, which fires before the page's own
        /// Init and Load.
        /// </summary>
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.ScriptManager Scriptmanager3;
        protected System.Web.UI.WebControls.Label lblMode;
        protected System.Web.UI.WebControls.Label lblName;
        protected System.Web.UI.WebControls.TextBox txtName;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvName;
        protected System.Web.UI.WebControls.Label lblAddress;
        protected System.Web.UI.WebControls.TextBox txtAddress;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvAddress;
        protected System.Web.UI.WebControls.Label lblPin;
        protected System.Web.UI.WebControls.TextBox txtPin;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvPin;
        /// <summary>
        /// Compare, Range and RegularExpression validators treat an empty input as valid. A blank
        /// field is rejected only when a RequiredFieldValidator also covers it.
        /// </summary>
        protected System.Web.UI.WebControls.CompareValidator Comparevalidator3;
        protected System.Web.UI.WebControls.Label lblPhone;
        protected System.Web.UI.WebControls.TextBox txtPhone;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator8;
        protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
        protected System.Web.UI.WebControls.Label lblFax;
        protected System.Web.UI.WebControls.TextBox txtFax;
        protected System.Web.UI.WebControls.CompareValidator Comparevalidator2;
        protected System.Web.UI.WebControls.Label lblLogin;
        protected System.Web.UI.WebControls.TextBox txtLogin;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.WebControls.Label lblPassword;
        protected System.Web.UI.WebControls.TextBox txtPassword;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected System.Web.UI.WebControls.Label lblEmail;
        protected System.Web.UI.WebControls.TextBox txtEmail;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected System.Web.UI.WebControls.Label lblConPer;
        protected System.Web.UI.WebControls.TextBox txtContactPerson;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvCP;
        protected System.Web.UI.WebControls.Label lblBranch;
        protected System.Web.UI.WebControls.DropDownList ddlBranch;
        protected System.Web.UI.WebControls.Button btnAddBranch;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvBranch;
        protected System.Web.UI.WebControls.Label lblArea;
        protected System.Web.UI.WebControls.TextBox txtAreaName;
        protected System.Web.UI.WebControls.Button btnGetTree;
        protected System.Web.UI.WebControls.Button btnAddArea;
        protected System.Web.UI.WebControls.DropDownList ddlArea;
        /// <summary>
        /// On a DropDownList, a RequiredFieldValidator fails when the selected value equals its
        /// InitialValue. That value is empty by default, so a placeholder item with an empty value
        /// counts as no choice.
        /// </summary>
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.Label lblAlias;
        protected System.Web.UI.WebControls.TextBox txtAlias;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvAlias;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.TextBox txtERPCode;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator7;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvERPCode;
        protected System.Web.UI.WebControls.Label lblDistributorGroup;
        protected System.Web.UI.WebControls.DropDownList ddlDistributorGroup;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvDistributorGroup;
        protected System.Web.UI.WebControls.RadioButtonList rbtlUPC;
        protected System.Web.UI.WebControls.Label lblStockNorm;
        protected System.Web.UI.WebControls.TextBox txtStockNorm;
        protected System.Web.UI.WebControls.RegularExpressionValidator revStockNorm;
        /// <summary>
        /// A control checked by both revStockNorm and rvStockNorm must pass both before
        /// Page.IsValid is true. With no RequiredFieldValidator declared alongside, an empty value
        /// passes both.
        /// </summary>
        protected System.Web.UI.WebControls.RangeValidator rvStockNorm;
        protected System.Web.UI.WebControls.CheckBox chkActive;
        protected System.Web.UI.WebControls.CheckBox chkClosed;
        protected System.Web.UI.WebControls.CheckBox chkTransfer;
        protected System.Web.UI.WebControls.CheckBox chkIsValidated;
        protected System.Web.UI.WebControls.Label lblValidatedFromDate;
        /// <summary>
        /// Although it is named like a label, this is a TextBox, so its Text comes from user input
        /// on postback.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox lblFromDt;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected System.Web.UI.WebControls.Panel pnlDistAddInfo;
        protected System.Web.UI.WebControls.Label lblDistributorType;
        protected System.Web.UI.WebControls.DropDownList ddlDistributorType;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvlDistributorType;
        protected System.Web.UI.WebControls.Panel pnlDistFileTypeSettings;
        protected System.Web.UI.WebControls.Label Label4;
        protected System.Web.UI.WebControls.TextBox txtGSTNumber;
        protected System.Web.UI.WebControls.Label lblDealerReportingErpCode;
        protected System.Web.UI.WebControls.TextBox txtDealerReportingErpCode;
        protected System.Web.UI.WebControls.Label lblUpdateMessage;
        protected System.Web.UI.WebControls.Label errLabel;
        protected System.Web.UI.WebControls.Label lblErrorMsg;
        protected System.Web.UI.WebControls.Button btnUpdate;
        protected System.Web.UI.WebControls.Button btnDelete;
        protected System.Web.UI.WebControls.Button btnCancel;
        protected System.Web.UI.WebControls.Button btnAlertDetails;
        protected System.Web.UI.WebControls.ListBox lbNodes;
        protected System.Web.UI.WebControls.TextBox txtAreaID;
        /// <summary>
        /// The summary lists the ErrorMessage of every validator that fails on the page.
        /// </summary>
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        /// <summary>
        /// These are plain instance fields. ASP.NET builds a new page object for each request, so
        /// their values are lost between postbacks unless they are saved in ViewState or Session.
        /// </summary>
        String strConn, strSqlConn, strCon, strLoginId, strAreaId, strSql, strStockNorm, strValidatedFromDate;
        /// <summary>
        /// Unassigned Boolean fields start as false.
        /// </summary>
        Boolean IsActive, UPC, UFV, IsValidated, IsClosed;
        OdbcConnection con;
        Boolean IsUnitFrmVol;
        String pwdPolicyConStrName;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;

        protected System.Web.Profile.DefaultProfile Profile
        {
            // An explicit cast, so it throws InvalidCastException if the configured profile object
            // is not a DefaultProfile.
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }

        protected ASP.global_asax ApplicationInstance
        {
            // Casts the running HttpApplication to the site's application type and throws
            // InvalidCastException if it is another type.
            get { return (ASP.global_asax)Context.ApplicationInstance; }
        }

        protected void ucId_Init(object sender, EventArgs e)
        {
            // Redirect is called while the control initializes, before any page Load handling or
            // postback event runs for this request.
            ucId.Redirect();
        }
    }
}
