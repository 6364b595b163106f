namespace pridaTia
{
    public partial class CloudConverterFilesUpload
    {
        protected global::UserControl_RedirectToLogin ucId;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblddldistri;

        protected global::System.Web.UI.WebControls.DropDownList ddldistri;

        protected global::System.Web.UI.WebControls.DropDownList ddlyear;

        protected global::MultipleFileUpload.FileUpload FileUpLoad;

        protected global::System.Web.UI.WebControls.Button btnUpload;

        protected global::System.Web.UI.WebControls.Button btntrigger;

        protected global::System.Web.UI.WebControls.Button btndelete;

        protected global::System.Web.UI.WebControls.Label lblMessage;

        protected global::System.Web.UI.WebControls.GridView grdUploadFileData;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl idFilters;

        protected global::System.Web.UI.WebControls.HiddenField hdnCheckStatus;

        protected global::System.Web.UI.WebControls.HiddenField hdnmess;

        protected global::System.Web.UI.WebControls.HiddenField hdnLabelName;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
