/*
 * Holds the code-behind half of an ASP.NET page. It declares a protected field for each server
 * control in the page markup: text boxes and drop-down lists, each with its validators, plus
 * action buttons and check boxes. It also declares private fields for ODBC and flag state, and
 * three members. ucId_Init calls Redirect on the ucId user control as that control initialises.
 * Two properties cast the current HttpContext's profile and application objects to stronger types.
 * IRequiresSessionState gives each request read-write access to session state.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;


namespace pridaTia
{
    public partial class CustomerDetails : System.Web.UI.Page, IRequiresSessionState
    {
        /// <summary>
        /// Its Init event is handled by ucId_Init below, so this control's Redirect runs during
        /// page initialisation.
        /// </summary>
        protected UserControl_RedirectToLogin ucId;
        protected Label lblMode;
        protected Label lblName;
        protected TextBox txtName;
        protected RequiredFieldValidator rfvName;
        protected Label lblAddress;
        protected TextBox txtAddress;
        protected RegularExpressionValidator RegularExpressionValidator3;
        protected RequiredFieldValidator rfvAddress;
        protected Label lblPin;
        /// <summary>
        /// txtPin is checked by three validators: required, regular expression and compare. All of
        /// them must pass for Page.IsValid to be true.
        /// </summary>
        protected TextBox txtPin;
        protected RegularExpressionValidator RegularExpressionValidator4;
        protected RequiredFieldValidator rfvPin;
        protected CompareValidator Comparevalidator3;
        protected Label lblPhone;
        /// <summary>
        /// txtPhone has a regular expression validator and a compare validator but no required
        /// validator, so an empty value passes.
        /// </summary>
        protected TextBox txtPhone;
        protected RegularExpressionValidator RegularExpressionValidator8;
        protected CompareValidator CompareValidator1;
        protected Label lblFax;
        protected TextBox txtFax;
        protected Label lblEmail;
        protected TextBox txtEmail;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected Label lblConPer;
        protected TextBox txtContactPerson;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected RequiredFieldValidator rfvContactPerson;
        protected Label lblBranch;
        protected DropDownList ddlBranch;
        protected Button btnAddBranch;
        protected RequiredFieldValidator rfvBranch;
        protected Label lblArea;
        protected TextBox txtAreaName;
        protected Button btnGetTree;
        protected Button btnAddArea;
        protected DropDownList ddlArea;
        protected RequiredFieldValidator rfvArea;
        protected Label lblCustClass;
        protected DropDownList ddlCustClass;
        protected Button btnAddCustomerClass;
        protected RequiredFieldValidator rfvCustClass;
        protected Label lblCustGrp;
        protected DropDownList ddlCustGrp;
        protected Button btnAddCustomerGroup;
        protected RequiredFieldValidator rfvCustGroup;
        protected Label lblCustClass2;
        protected DropDownList ddlCustClass2;
        protected Button btnAddCustClass2;
        protected RequiredFieldValidator rfvCustClass2;
        protected Label lblLicType;
        protected DropDownList ddlLicType;
        protected Button btnAddLicenseType;
        protected RequiredFieldValidator rfvLicType;
        protected Label lblLicenceNo;
        protected TextBox txtLicNo;
        protected RegularExpressionValidator RegularExpressionValidator5;
        protected RequiredFieldValidator rfvLicNo;
        protected Label lblOctroiZone;
        protected DropDownList ddlOctroiZone;
        protected Button btnAddOctroi;
        protected RequiredFieldValidator rfvOctroiZone;
        protected Label lblDefaultDist;
        protected DropDownList cmbDistributor;
        protected Label lblSegment;
        protected DropDownList ddlSegment;
        protected Button btnAddSegment;
        protected RequiredFieldValidator rfvSegment;
        protected Label lblSubSegment;
        protected DropDownList ddlSubSegment;
        protected Button btnAddSubSegment;
        protected RequiredFieldValidator rfvSubSegment;
        protected Label lblFirmGroup;
        protected DropDownList ddlFirmList;
        protected Button btnAddGroupFirm;
        protected Label Label3;
        protected TextBox txtERPCode;
        protected RegularExpressionValidator RegularExpressionValidator7;
        protected Label Label2;
        protected DropDownList ddlRoute;
        protected Label Label1;
        protected TextBox txtVisitFrequency;
        protected Label Label4;
        protected TextBox txtGSTNumber;
        protected Label lblMDM;
        protected TextBox txtMDMID;
        protected CheckBox chkActive;
        protected CheckBox chkConSale;
        protected CheckBox chkTransfer;
        protected CheckBox chkClosed;
        protected RangeValidator RV2;
        protected Label lblErrorMsg;
        protected Button btnFormName;
        protected Button btnUpdate;
        protected Button btnDelete;
        protected Button btnCancel;
        protected Button btnAlertDetails;
        /// <summary>
        /// lbNodes and txtAreaID are ordinary server controls, so their values post back along with
        /// the rest of the form.
        /// </summary>
        protected ListBox lbNodes;
        protected TextBox txtAreaID;
        /// <summary>
        /// Collects the ErrorMessage of each failed validator on the page into a single list.
        /// </summary>
        protected ValidationSummary ValidationSummary1;
        protected HtmlForm Form1;
        /// <summary>
        /// A new page instance is built for each request, so these private fields are not kept
        /// across postbacks. The strings and ODBC objects start as null and the bools as false
        /// until code sets them again.
        /// </summary>
        string strConn;
        string strSqlConn;
        OdbcCommand cm;
        string strLoginId;
        bool IsActive;
        bool IsConSale;
        bool IsClosed;
        bool isMDMAPPLICABLE;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Runs when ucId raises Init. Child controls initialise before the page's own Load, so
        /// Redirect is called before any Load handler runs.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Casts HttpContext.Profile to DefaultProfile. If the configured profile object is a
        /// different type, the cast throws InvalidCastException on the first read.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }
        /// <summary>
        /// Declares its own ApplicationInstance, which hides the base Page property of the same
        /// name. It casts the running HttpApplication to ASP.global_asax and throws
        /// InvalidCastException if the application object is of another type.
        /// </summary>
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }
    }
}
