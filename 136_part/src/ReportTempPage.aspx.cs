/*
 * Shows five DataTables read from Session under the keys table, UserMst, ItemMst, CustAreaMst and
 * DistAreaMst, each in its own grid sorted by its Name column. For any table missing from Session,
 * a message is written to the response and that grid is not bound.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class ReportTempPage : System.Web.UI.Page
{
    DataSet dtset;
    DataTable dataTable;
    DataTable dt = new DataTable();
    DataTable dtItem, dtCustArea, dtDistArea, dtUsermst;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each cast gives null when its key is absent and throws if the stored object is not a
        // DataTable.
        dt = (DataTable)Session["table"];
         dtUsermst = (DataTable)Session["UserMst"];
        dtItem = (DataTable)Session["ItemMst"];
         dtCustArea = (DataTable)Session["CustAreaMst"];
         dtDistArea = (DataTable)Session["DistAreaMst"];
        DataView dataView = new DataView(dt);
        DataView dataViewUsermst = new DataView(dtUsermst);
        DataView dataViewItemMst = new DataView(dtItem);
        DataView dataViewCustAreamst = new DataView(dtCustArea);
        DataView dataViewDistAreamst = new DataView(dtDistArea);
        
            if (dt != null)
            {
                // Sorting by Name needs the table to have a Name column; otherwise setting Sort
                // throws.
                dataView.Sort = "Name";
                dgtable.DataSource = dataView;
                dgtable.DataBind();
            }
            else
            {
                // Written straight to the response during Page_Load, so the text appears ahead of
                // the page's rendered markup.
                Response.Write("No Data In Session For table");
            }
            if (dtUsermst != null)
            {
                dataViewUsermst.Sort = "Name";
                dgUserMst.DataSource = dataViewUsermst;
                dgUserMst.DataBind();
            }
            else
            {
                Response.Write("No Data In Session For UserMst");
            }
            if (dtItem != null)
            {
                dataViewItemMst.Sort = "Name";
                dgItemMst.DataSource = dataViewItemMst;
                dgItemMst.DataBind();
            }
            else
            {
                Response.Write("No Data In Session For ItemMst");
            }
            if (dtCustArea != null)
            {
                dataViewCustAreamst.Sort = "Name";
                dgCustAreaMst.DataSource = dataViewCustAreamst;
                dgCustAreaMst.DataBind();
            }
            else
            {
                Response.Write("No Data In Session For CustAreaMast");
            }
            if (dtDistArea != null)
            {
                dataViewDistAreamst.Sort = "Name";
                dgDistAreaMst.DataSource = dataViewDistAreamst;
                dgDistAreaMst.DataBind();
            }
            else
            {
                Response.Write("No Data In Session For DistAreaMast");
            }

        
    } 
}
