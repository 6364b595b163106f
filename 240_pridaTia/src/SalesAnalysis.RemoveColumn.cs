/*
 * Moves the item selected in lstColumns into lstGroup when the remove button is clicked, then
 * rebuilds lstGroup sorted by item text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace pridaTia
{
    public partial class SalesAnalysis : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected void btnRemoveCol_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // SelectedIndex is -1 when nothing is selected, and the click then changes nothing.
            if (lstColumns.SelectedIndex != -1)
            {
                ListItem li = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
                lstGroup.Items.Add(li);
                // Removing the new copy works because ListItem equality compares text and value.
                lstColumns.Items.Remove(li);

                // Sort the available options
                DataTable dt = new DataTable();
                dt.Columns.Add("ControlName", typeof(string));
                dt.Columns.Add("Parameter", typeof(string));
                foreach (ListItem item in lstGroup.Items)
                    dt.Rows.Add(item.Text.ToString(), item.Value.ToString());

                // A bound DataTable is read through its DefaultView, so this sort orders the
                // rebuilt lstGroup by text.
                dt.DefaultView.Sort = "ControlName";
                lstGroup.DataSource = dt;
                lstGroup.DataBind();
            }
        }
    }
}
