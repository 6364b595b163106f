/*
 * Edits a distributor's supplier-code link in a popup. The code, name, area and licence details
 * arrive in the query string. The user either relinks the code to a supplier, updating the licence
 * number and type, or deletes the link. After either button the page writes a script that clicks
 * btnSelectedRecord in the opener window and closes itself, so the opener can refresh its grid.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class NewSuppLink : System.Web.UI.Page
{
    Addlink link = new Addlink();
    /// <summary>
    /// Filled from the query string on every request, because field values do not survive between
    /// postbacks.
    /// </summary>
    string distId, suppCode, suppName, liscType, liscNo, suppId, area;
    String connectionString;

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void Page_Load(object sender, System.EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        distId = Request.QueryString["DistributorId"];
        // Each ZZZZZ is turned back into &, so a code containing & has to be sent with that
        // substitution. A missing SupplierCode throws here.
        suppCode = ((string)Request.QueryString["SupplierCode"]).Replace("ZZZZZ", "&");
        suppName = Request.QueryString["SupplierName"];
        liscType = Request.QueryString["LicenceType"];
        liscNo = Request.QueryString["LicenceNo"];
        suppId = Request.QueryString["SupplierId"];
        area = Request.QueryString["Area"];
        if (!(IsPostBack))
        {
            txtCode.Text = suppCode;
            txtName.Text = suppName;
            txtArea.Text = area;
            txtLicenceNo.Text = liscNo;
            txtLicenceType.Text = liscType;
            DataSet ds;
            string qry = "Select suppliermaster.id,usermaster.name as Details " +
                "from SupplierMaster,usermaster where usermaster.id=suppliermaster.userid order by usermaster.name";
            ds = link.FillDropDown(connectionString, "SupplierMaster", qry);
            cmbSupplierName.DataSource = ds.Tables["SupplierMaster"];
            cmbSupplierName.DataTextField = "Details";
            cmbSupplierName.DataValueField = "id";
            cmbSupplierName.DataBind();
            // The placeholder goes in at index 0 after DataBind, so SelectedIndex 0 means no
            // supplier was chosen.
            cmbSupplierName.Items.Insert(0, "Select Supplier");
            // Preselects the supplier that was passed in; the value has to exist in the list.
            if (suppId != null && suppId != "")
            {
                cmbSupplierName.SelectedValue = suppId;
            }
        }
    }

    private void btCancel_Click(object sender, System.EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Writes a script that closes the popup without saving anything.
    /// </summary>
    private void Close()
    {
        string str;
        str = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(str);
    }

    /// <summary>
    /// A supplier id in the hidden field takes priority over the drop-down. With neither set
    /// nothing is saved, but the opener is still refreshed.
    /// </summary>
    private void btUpdate_Click(object sender, System.EventArgs e)
    {
        //  Update Existing licence to New supplier                        
        if (hdfSupplierid.Value != "")
        {
            string newNo, newType;
            string suppId = hdfSupplierid.Value;
            newNo = txtLicenceNo.Text;
            newType = txtLicenceType.Text;
            // An empty SupplierName falls back to the name box. A missing one stays null, because
            // null is not equal to "".
            if (suppName == "")
            {
                suppName = txtName.Text;
            }
            link.Update(distId, suppCode, suppId, suppName, newNo, newType, connectionString);
        }
        //Update End

        //Link supplier code with one among supplier list
        else if (cmbSupplierName.SelectedIndex != 0)
        {
            string newNo, newType;
            string suppId = cmbSupplierName.SelectedValue;
            newNo = txtLicenceNo.Text;
            newType = txtLicenceType.Text;
            if (suppName == "")
            {
                suppName = txtName.Text;
            }
            link.Update(distId, suppCode, suppId, suppName, newNo, newType, connectionString);
        }
        //Link End
        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
    }

    /// <summary>
    /// Deletes by the code in the text box, not the one from the query string, and only when a
    /// supplier is selected. The opener is refreshed either way.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e)
    {
        //Delete selected supplier link

        if (cmbSupplierName.SelectedIndex != 0)
        {
            link.Delete(connectionString, distId, txtCode.Text);
        }
        //Delete end

        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
    }

    protected void btUpdate_Click1(object sender, EventArgs e)
    {
    }
}
