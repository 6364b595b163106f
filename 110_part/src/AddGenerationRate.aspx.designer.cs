// Control fields of the page's markup (AddGenerationRate).
public partial class AddGenerationRate {
    protected global::System.Web.UI.WebControls.Table Table1;
}
