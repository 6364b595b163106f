/*
 * Builds the cell content for one dynamically added GridView template column. The constructor
 * fixes the row part it serves, the header text, the data column to bind and the kind of input
 * control. The grid calls InstantiateIn for each cell. For a data row it adds one control whose
 * DataBinding event is wired to ctl_OnDataBinding. That handler runs when the row binds, finds the
 * row's DataRowView through the control's NamingContainer and copies the bound column into the
 * control. Footer cells get no content.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

// Helps dynamically creates columns for a Gridview control at run time
public class GridViewTemplate : ITemplate
{
    /// <summary>
    /// Chooses the branch in InstantiateIn, so one instance fills only one row part; a header and
    /// an item template for the same column need separate instances.
    /// </summary>
    protected DataControlRowType templateType;
    protected string columnName;
    /// <summary>
    /// Name of the column read from the row's DataRowView in ctl_OnDataBinding; every data control
    /// made by this template binds to this one column.
    /// </summary>
    protected string columnNameBinding;
    /// <summary>
    /// Compared case-sensitively with the control kind names in InstantiateIn; any other value
    /// leaves data cells empty.
    /// </summary>
    protected string controlType;
    /// <summary>
    /// Used as the ID only for Label, TextBox and DropDownList cells; the other control kinds get
    /// fixed IDs.
    /// </summary>
    protected string controlId;

    public GridViewTemplate(DataControlRowType type, string colname, string colNameBinding, string ctlType, string controlsId)
    {
        // set values
        this.templateType = type;
        this.columnName = colname;
        this.columnNameBinding = colNameBinding;
        this.controlType = ctlType;
        this.controlId = controlsId;
    }

    public void InstantiateIn(Control container)
    {
        Literal lc;
        switch (templateType)
        {
            case DataControlRowType.Header:
                // Create the content for the header. This is static text
                lc = new Literal();
                // Header cells show columnName as plain literal text, with no binding.
                lc.Text = columnName;
                container.Controls.Add(lc);
                break;

            case DataControlRowType.DataRow:
                // Create the content for the data rows
                if (controlType == "Label")
                {
                    // <%#Eval(BindingColumnName)%>
                    Label lbl = new Label();
                    lbl.ID = controlId;
                    // The text is filled later, when the grid binds the row and raises DataBinding
                    // on this control.
                    lbl.DataBinding += new EventHandler(this.ctl_OnDataBinding);
                    container.Controls.Add(lbl);
                }
                else if (controlType == "TextBox")
                {
                    TextBox tb = new TextBox();
                    tb.ID = controlId;
                    tb.DataBinding += new EventHandler(this.ctl_OnDataBinding);
                    container.Controls.Add(tb);
                }
                else if (controlType == "CheckBox")
                {
                    CheckBox chkbox = new CheckBox();
                    chkbox.ID = "cb1";
                    chkbox.DataBinding += new EventHandler(this.ctl_OnDataBinding);
                    container.Controls.Add(chkbox);
                }
                else if (controlType == "HyperLink")
                {
                    HyperLink hlk = new HyperLink();
                    hlk.ID = "hl1";
                    hlk.DataBinding += new EventHandler(this.ctl_OnDataBinding);
                    container.Controls.Add(hlk);
                }
                else if (controlType == "RadioButtonList")
                {
                    RadioButtonList rbl = new RadioButtonList();
                    rbl.ID = "rbl1";
                    rbl.DataBinding += new EventHandler(this.ctl_OnDataBinding);
                    container.Controls.Add(rbl);
                }
                else if (controlType == "DropDownList")
                {
                    DropDownList DDL = new DropDownList();
                    DDL.ID = controlId;
                    DDL.DataBinding += new EventHandler(this.ctl_OnDataBinding);
                    container.Controls.Add(DDL);
                }
                break;

            case DataControlRowType.Footer:
                break;
        }
    }

    /// <summary>
    /// Dispatches on the sender's exact runtime type name, so a subclass of these controls matches
    /// no branch. Every branch assumes the control sits directly in a GridViewRow and that the grid
    /// was bound to DataView or DataTable rows; any other container or data item makes the casts
    /// throw.
    /// </summary>
    public void ctl_OnDataBinding(Object sender, EventArgs e)
    {
        if (sender.GetType().Name == "Label")
        {
            Label lbl = (Label)sender;
            GridViewRow row = (GridViewRow)lbl.NamingContainer;
            // A DBNull value gives an empty string here.
            lbl.Text = ((DataRowView)row.DataItem)[columnNameBinding].ToString();
        }
        else if (sender.GetType().Name == "TextBox")
        {
            TextBox tb = (TextBox)sender;
            GridViewRow row = (GridViewRow)tb.NamingContainer;
            tb.Text = ((DataRowView)row.DataItem)[columnNameBinding].ToString();
            tb.EnableViewState = true;
            tb.Attributes.Add("runat", "server");
        }
        else if (sender.GetType().Name == "CheckBox")
        {
            CheckBox chkbox = (CheckBox)sender;
            GridViewRow row = (GridViewRow)chkbox.NamingContainer;
            // Convert.ToBoolean accepts only the text True or False, in any case. A value such as
            // 1, or the empty text of DBNull, throws FormatException.
            chkbox.Checked = Convert.ToBoolean(((DataRowView)row.DataItem)[columnNameBinding].ToString());
        }

        else if (sender.GetType().Name == "RadioButtonList")
        {
            RadioButtonList rbl = (RadioButtonList)sender;
            rbl.RepeatDirection = System.Web.UI.WebControls.RepeatDirection.Horizontal;
            rbl.EnableViewState = true;
            GridViewRow row = (GridViewRow)rbl.NamingContainer;
            // The column value picks the options: 3 adds Yes, No and N/A, 2 adds Yes and No, and
            // any other value leaves the list with no items.
            if (((DataRowView)row.DataItem)[columnNameBinding].ToString() == "3")
            {
                rbl.Items.Add("Yes");
                rbl.Items.Add("No");
                rbl.Items.Add("N/A");
            }
            else if (((DataRowView)row.DataItem)[columnNameBinding].ToString() == "2")
            {
                rbl.Items.Add("Yes");
                rbl.Items.Add("No");
            }
        }

        else if (sender.GetType().Name == "HyperLink")
        {
            HyperLink hlk = (HyperLink)sender;
            GridViewRow row = (GridViewRow)hlk.NamingContainer;
            hlk.Text = ((DataRowView)row.DataItem)[columnNameBinding].ToString();
            // The same column value serves as both the visible text and the link target.
            hlk.NavigateUrl = ((DataRowView)row.DataItem)[columnNameBinding].ToString();
        }
        else if (sender.GetType().Name == "DropDownList")
        {
            DropDownList DDL = (DropDownList)sender;
            GridViewRow row = (GridViewRow)DDL.NamingContainer;
            // Options come from the DataTable stored under the session key dsPramotion, with id as
            // the value and name as the text; the row's own data item is not read.
            DDL.DataSource = (System.Data.DataTable)System.Web.HttpContext.Current.Session["dsPramotion"];
            DDL.DataValueField = "id";
            DDL.DataTextField = "name";
        }

    }
}
