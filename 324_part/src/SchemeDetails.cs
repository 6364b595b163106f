/*
 * Declares the state fields and server-control references of a partial ASP.NET page class. It
 * holds no methods, so each field starts at its default value (false, 0 or null) until other
 * members of the same partial class assign it. Implementing IRequiresSessionState gives the page
 * read and write access to session state. The control fields are protected so that the page class
 * ASP.NET builds from the markup can assign each control whose ID matches a field name. A new page
 * instance is created for every request, so none of these fields keep their values across
 * postbacks.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Net.Mail;
using Excel = Microsoft.Office.Interop.Excel;
using System.Web.UI.WebControls;
using System.Web;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Web.UI.WebControls;
using System.Web.SessionState;

public partial class SchemeDetails : System.Web.UI.Page, IRequiresSessionState
{
    #region Global Variables

    bool loginStatus;

    /// <summary>
    /// These strings start as null. String concatenation treats null as empty text, but calling a
    /// method on a null string throws.
    /// </summary>
    string strConn;
    string strQuery;
    /// <summary>
    /// An OdbcDataReader reads forward only and needs its command's connection to stay open while
    /// rows are read. The connection must not be closed until reading is finished.
    /// </summary>
    OdbcCommand cm;
    OdbcDataReader rdr;
    int Oldds;
    int PageCount;
    OdbcCommand cmdSlabRecord;

    /// <summary>
    /// Each connection must be opened before any command on it can execute.
    /// </summary>
    OdbcConnection con;
    OdbcConnection conn;

    private string strLoginId;
    private string strUserId;
    private string strAreaId;
    private string IsGeneration;

    /// <summary>
    /// This array is null until assigned, so indexing it earlier throws a NullReferenceException.
    /// </summary>
    string[] multiAreas;
    int i;

    bool isCopyScheme;
    #endregion

    #region Controls

    /// <summary>
    /// A ScriptManager is required on any page that hosts UpdatePanel controls or AJAX Control
    /// Toolkit extenders. Without it, those controls throw when the page renders.
    /// </summary>
    protected ScriptManager Scriptmanager1;
    protected Label lblMode;
    /// <summary>
    /// Unlike the instance fields above, hidden field values are posted back with the form, so they
    /// keep their values from one request to the next.
    /// </summary>
    protected HiddenField hfEdit;
    protected HiddenField hfSchemeid;
    protected Button btnEditScheme;
    protected Button btnCopyScheme;
    protected ImageButton btnDownloadTemplate;
    protected Label Label1;
    protected DropDownList ddlScheme;
    protected Label lblDisType;
    protected DropDownList ddlDisType;
    protected RequiredFieldValidator RequiredFieldValidator5;
    protected Label lblGroupScheme;
    protected CheckBox chkGroupScheme;
    protected Label lblName;
    protected TextBox txtName;
    protected Label lblFromDate;
    protected TextBox lblFromDt;
    /// <summary>
    /// Extenders add client-side behaviour to another control named in the markup rather than
    /// rendering an input of their own.
    /// </summary>
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected RequiredFieldValidator Requiredfieldvalidator3;
    protected Label lblAvgGroup;
    protected CheckBox chkAvgGrp;
    protected Label lblSchemeArea;
    protected TextBox txtAreaName;
    protected Label lblToDate;
    protected TextBox lblToDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected RequiredFieldValidator RequiredFieldValidator4;
    protected Label lblGroupApplicable;
    protected CheckBox chkGroupApplicability;
    protected Button btnAddArea;
    protected Button btnRemoveArea;
    protected Label lblRounding;
    protected DropDownList ddlSchemeRounding;
    protected Label Label2;
    protected CheckBox chkMultiLicence;
    protected ListBox lstArea;
    protected Label lblClaimType0;
    protected DropDownList ddlClaimType;
    protected Label Label3;
    protected CheckBox chkExcludeExcpt;
    protected Label lblRemark;
    protected TextBox txtRemark;
    /// <summary>
    /// This filtering happens only in the browser, so the server still receives whatever text is
    /// posted.
    /// </summary>
    protected AjaxControlToolkit.FilteredTextBoxExtender txtRemark_FilteredTextBoxExtender;
    protected Label lblLiftingUOM;
    protected DropDownList ddlLiftingUOM;
    protected Label lblProRata;
    protected CheckBox chkProRata;
    protected Label lblMaxLimit0;
    protected CheckBox chkMaxLimit;
    protected Label lblSchemeType;
    protected RadioButtonList rblSchemeType;
    protected Label lblFreeQuantittyUOM;
    protected DropDownList ddlFreeQuantityUOM;
    protected Label lblSlabAsPerDistributor0;
    protected CheckBox chkSlabAsPerDistributor;
    protected Label lblSchemeApplicable;
    protected RadioButtonList rblSchemeApplicable;
    protected Label lblSchemeBeneficiary;
    protected RadioButtonList rblSchemeBeneficiary;
    protected Label lblAdditionalRebate;
    protected CheckBox chkAdditionalRebate;
    protected Label lblSchemeOn;
    protected RadioButtonList rblSchemeOnVoucherTPDate;
    protected Label lblIncludeFreeQuantity;
    protected CheckBox chkIncludeFreeQuantity;
    protected Label Label4;
    protected CheckBox chkIsInvoiceBasedScheme;
    protected Label lblNewCustomer;
    protected CheckBox chkApplicableToNewCustomer;
    protected Panel pnlSchemeMaster;
    protected AjaxControlToolkit.AccordionPane AccordionPane3;
    protected Label lblItem;
    protected Label lblCustomer;
    protected Label lblGroupId;
    protected DropDownList ddlGroup;
    protected Label lblDistributor;
    protected Label lblItemGroupId;
    protected DropDownList ddlItemGroup;
    protected CheckBox chkAllItemGroup;
    protected TreeView tvBrand;
    protected CheckBoxList chkItemGroup;
    protected HtmlGenericControl DIV5;
    protected Button btnAddRate;
    protected Button btnAddContributition;
    protected Button btnAddItemGroupValue;
    protected Button btnRemoveItemGroupValue;
    protected ListBox lstItemValue;
    protected TextBox txtCustomerName;
    protected Button btnAddCustomer;
    protected Button btnRemove;
    protected ListBox lstCustomer;
    protected AjaxControlToolkit.AutoCompleteExtender aceCustomerName;
    protected AjaxControlToolkit.TextBoxWatermarkExtender twmName;
    protected HiddenField hdfCustomerid;
    /// <summary>
    /// Controls inside an UpdatePanel are refreshed by partial postbacks, but the full page
    /// lifecycle still runs on the server for each one.
    /// </summary>
    protected UpdatePanel uplRetailer;
    protected CheckBox chkAllGroup;
    protected CheckBoxList chkGroup;
    protected TreeView tvCustomerGroup;
    protected HtmlGenericControl divGroup;
    protected Button btnAddGroupValue;
    protected Button btnRemoveGroupValue;
    protected ListBox lstValue;
    protected CheckBox chkAllDistributor;
    protected CheckBoxList chkDistributor;
    protected HtmlGenericControl divDistributor;
    protected Panel pnlSchemeDetails;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected HtmlInputButton btnAddSlab;
    protected Button Button2;
    protected DataGrid dgSchemeSlabs;
    protected HtmlGenericControl DIV3;
    protected Panel pnlSlab;
    protected UpdatePanel uplSchemeSlan;
    protected AjaxControlToolkit.AccordionPane AccordionPane4;
    protected AjaxControlToolkit.Accordion MyAccordion;
    protected Label lblErrorMsg;
    /// <summary>
    /// A ModalPopupExtender needs a target control ID. The popup can also be opened from server
    /// code by calling its Show method.
    /// </summary>
    protected AjaxControlToolkit.ModalPopupExtender programmaticModalPopup;
    protected Button hiddenTargetControlForModalPopup;
    protected Panel programmaticPopup;
    protected ListBox lbNodes;
    protected TextBox txtAreaID;
    protected Button Button3;
    protected Button btnAdd;
    protected Button btnUpdate;
    protected Button btnDeleteWhole;
    protected Button btnCancel;
    /// <summary>
    /// When validation fails, this lists the error messages of the page's validators, such as the
    /// required-field validators declared above.
    /// </summary>
    protected ValidationSummary ValidationSummary1;
    protected HtmlForm Form1;

    #endregion
}
