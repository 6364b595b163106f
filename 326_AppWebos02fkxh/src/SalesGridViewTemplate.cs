/*
 * Supplies GridView template columns that are built at run time. The constructor fixes the row
 * type, header text, bound column, control kind, control id and unit. InstantiateIn then adds
 * either a header literal or one input control per data row, wiring the control's DataBinding
 * event to ctl_OnDataBinding. That handler reaches the row through the control's naming container
 * and fills the control from the bound column, casting DataItem to DataRowView, so the grid has to
 * be bound to a DataTable or DataView.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;

public class SalesGridViewTemplate : ITemplate
{
    protected DataControlRowType templateType;
    protected string columnName;
    protected string columnNameBinding;
    protected string controlType;
    protected string controlId;
    /// <summary>
    /// Compared with "15" to decide whether the quantity text box also accepts a decimal point.
    /// </summary>
    protected string QtyUnit;

    public SalesGridViewTemplate(DataControlRowType type, string colname, string colNameBinding, string ctlType, string controlsId, string unit)
    {
        templateType = type;
        columnName = colname;
        columnNameBinding = colNameBinding;
        controlType = ctlType;
        controlId = controlsId;
        QtyUnit = unit;
    }

    // Event       : Instantiate template
    // Description : Add header text or the data control of the column
    public void InstantiateIn(Control container)
    {
        // Header cells get columnName as plain text; row types other than Header and DataRow add
        // nothing.
        switch (templateType)
        {
            case DataControlRowType.Header:
                Literal litHeader = new Literal();
                litHeader.Text = columnName;
                container.Controls.Add(litHeader);
                break;

            // A controlType matching none of the branches below leaves the cell empty.
            case DataControlRowType.DataRow:
                if (controlType == "Label")
                {
                    Label lblItem = new Label();
                    lblItem.ID = controlId;
                    lblItem.DataBinding += new EventHandler(ctl_OnDataBinding);
                    container.Controls.Add(lblItem);
                }
                else if (controlType == "TextBox")
                {
                    TextBox txtItem = new TextBox();
                    txtItem.ID = controlId;
                    txtItem.DataBinding += new EventHandler(ctl_OnDataBinding);
                    container.Controls.Add(txtItem);

                    FilteredTextBoxExtender fteItem = new FilteredTextBoxExtender();
                    fteItem.ID = "fte" + controlId;
                    fteItem.TargetControlID = txtItem.UniqueID;
                    // Unit "15" allows a decimal point; every other unit allows only digits and
                    // minus.
                    if (QtyUnit == "15")
                    {
                        fteItem.ValidChars = "0123456789.-";
                    }
                    else
                    {
                        fteItem.ValidChars = "0123456789-";
                    }
                    fteItem.Enabled = true;
                    container.Controls.Add(fteItem);
                }
                else if (controlType == "CheckBox")
                {
                    CheckBox chkItem = new CheckBox();
                    // CheckBox, HyperLink and RadioButtonList use fixed ids instead of controlId;
                    // each GridViewRow is its own naming container, so the ids repeat safely from
                    // row to row.
                    chkItem.ID = "cb1";
                    chkItem.DataBinding += new EventHandler(ctl_OnDataBinding);
                    container.Controls.Add(chkItem);
                }
                else if (controlType == "HyperLink")
                {
                    HyperLink lnkItem = new HyperLink();
                    lnkItem.ID = "hl1";
                    lnkItem.DataBinding += new EventHandler(ctl_OnDataBinding);
                    container.Controls.Add(lnkItem);
                }
                else if (controlType == "RadioButtonList")
                {
                    RadioButtonList rblItem = new RadioButtonList();
                    rblItem.ID = "rbl1";
                    rblItem.DataBinding += new EventHandler(ctl_OnDataBinding);
                    container.Controls.Add(rblItem);
                }
                else if (controlType == "DropDownList")
                {
                    DropDownList ddlItem = new DropDownList();
                    ddlItem.ID = controlId;
                    ddlItem.DataBinding += new EventHandler(ctl_OnDataBinding);
                    container.Controls.Add(ddlItem);
                }
                break;

            default:
                break;
        }
    }

    // Event       : On Data Binding
    // Description : Fill the data control from the bound row
    public void ctl_OnDataBinding(object sender, EventArgs e)
    {
        // Dispatch compares the exact runtime type name, so a subclass of one of these controls
        // matches no branch and stays unfilled.
        if (sender.GetType().Name == "Label")
        {
            Label lblItem = (Label)sender;
            GridViewRow row = (GridViewRow)lblItem.NamingContainer;
            lblItem.Text = HttpUtility.HtmlEncode(((DataRowView)row.DataItem)[columnNameBinding].ToString());
            lblItem.Width = 200;
        }
        else if (sender.GetType().Name == "TextBox")
        {
            TextBox txtItem = (TextBox)sender;
            GridViewRow row = (GridViewRow)txtItem.NamingContainer;
            // The raw column value is assigned as the text; only Label and HyperLink encode it
            // here.
            txtItem.Text = ((DataRowView)row.DataItem)[columnNameBinding].ToString();
            txtItem.EnableViewState = true;
            txtItem.Attributes.Add("runat", "server");
            txtItem.Width = 50;
        }
        else if (sender.GetType().Name == "CheckBox")
        {
            CheckBox chkItem = (CheckBox)sender;
            GridViewRow row = (GridViewRow)chkItem.NamingContainer;
            // Convert.ToBoolean on the text accepts only "True" or "False" in any case; any other
            // value throws during binding.
            chkItem.Checked = Convert.ToBoolean(((DataRowView)row.DataItem)[columnNameBinding].ToString());
        }
        else if (sender.GetType().Name == "RadioButtonList")
        {
            RadioButtonList rblItem = (RadioButtonList)sender;
            rblItem.RepeatDirection = RepeatDirection.Horizontal;
            rblItem.EnableViewState = true;
            GridViewRow row = (GridViewRow)rblItem.NamingContainer;
            // A value of "3" gives Yes, No and N/A; "2" gives Yes and No; any other value leaves
            // the list empty.
            if (((DataRowView)row.DataItem)[columnNameBinding].ToString() == "3")
            {
                rblItem.Items.Add("Yes");
                rblItem.Items.Add("No");
                rblItem.Items.Add("N/A");
            }
            else if (((DataRowView)row.DataItem)[columnNameBinding].ToString() == "2")
            {
                rblItem.Items.Add("Yes");
                rblItem.Items.Add("No");
            }
        }
        else if (sender.GetType().Name == "HyperLink")
        {
            HyperLink lnkItem = (HyperLink)sender;
            GridViewRow row = (GridViewRow)lnkItem.NamingContainer;
            lnkItem.Text = HttpUtility.HtmlEncode(((DataRowView)row.DataItem)[columnNameBinding].ToString());
            // The same column supplies both the encoded link text and the unencoded target URL.
            lnkItem.NavigateUrl = ((DataRowView)row.DataItem)[columnNameBinding].ToString();
        }
        else if (sender.GetType().Name == "DropDownList")
        {
            DropDownList ddlItem = (DropDownList)sender;
            // Options come from a DataTable kept in session under dsPramotion, with id as the
            // value and name as the text; every row's list shares that one source.
            ddlItem.DataSource = (DataTable)HttpContext.Current.Session["dsPramotion"];
            ddlItem.DataValueField = "id";
            ddlItem.DataTextField = "name";
        }
    }
}
