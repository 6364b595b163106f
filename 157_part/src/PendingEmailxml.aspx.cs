/*
 * Shows the Mail entries stored in a PendingMail.xml file in a paged grid and deletes the rows the
 * user ticks. On every request, Page_Load reads the folder that holds the file from the settings
 * table. BindGrid loads the file into a DataSet and binds it to the grid, and it runs again after
 * each delete and page change.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;

public partial class PendingEmailxml : System.Web.UI.Page
{
    OdbcConnection conn;
    string TORVOLORMailerPath = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, including postbacks, because the delete and paging handlers need
        // the path.
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand pendingMailPath = new OdbcCommand("select name from settings where id='SAPLMAILERPATH'", conn);
        conn.Open();
        // The setting is used as a prefix placed directly before PendingMail.xml, so it has to end
        // with a path separator. If no settings row is found, ExecuteScalar returns null and
        // ToString throws.
        TORVOLORMailerPath = pendingMailPath.ExecuteScalar().ToString();
        conn.Close();
        if (!IsPostBack)
        {
            BindGrid();
        }
    }

    protected void BtnDelete_Click(object sender, EventArgs e)
    {
        foreach (GridViewRow row in grdPendingEmail.Rows)
        {
            if (row.RowType == DataControlRowType.DataRow)
            {
                CheckBox chkRow = (row.Cells[0].FindControl("chkRow") as CheckBox);
                if (chkRow.Checked)
                {

                    // The file is loaded and saved again for each ticked row, so earlier deletions
                    // are already on disk before the next row is handled.
                    XmlDocument document = new XmlDocument();
                    document.Load(TORVOLORMailerPath + "PendingMail.xml");
                    XmlNode root = document.DocumentElement;
                    XmlNodeList nodeItems = root.SelectNodes("/PendingMail/Mail");
                    foreach (XmlNode n in nodeItems)
                    {
                        // A Mail element is removed only when its first child is an ID element
                        // whose text matches the grid's second cell.
                        if (n.Name == "Mail" && n.HasChildNodes == true && n.FirstChild.InnerText == row.Cells[1].Text && n.FirstChild.Name == "ID" && n.Name == "Mail")
                        {
                            n.RemoveAll();
                            n.ParentNode.RemoveChild(n);

                        }

                    }
                    document.Save(TORVOLORMailerPath + "PendingMail.xml");
                }
            }
        }


        BindGrid();
    }
    private void BindGrid()
    {

        using (DataSet SapMail = new DataSet())
        {
            // ReadXml works out the tables from the file's structure, so a file with no Mail
            // elements produces no tables.
            SapMail.ReadXml(TORVOLORMailerPath + "PendingMail.xml");

            if (SapMail.Tables.Count != 0)
            {
                grdPendingEmail.DataSource = SapMail;
                grdPendingEmail.DataBind();
            }
            else
            {
                grdPendingEmail.DataSource = null;
                grdPendingEmail.DataBind();
                lblMessage.Text = "The XML_file is empty!!!!!!!!!!";
            }
        }

    }
    protected void OnPageIndexChanging(object sender, GridViewPageEventArgs e)
    {

        grdPendingEmail.PageIndex = e.NewPageIndex;
        BindGrid();
    }
    protected void chkAllDistributor_CheckedChanged(object sender, EventArgs e)
    {
        // Only rows on the current grid page are affected, because the other pages are not
        // rendered.
        if (chkAllDistributor.Checked)
        {
            foreach (GridViewRow dr in grdPendingEmail.Rows)
            {
                CheckBox chk = (CheckBox)dr.FindControl("chkRow");
                chk.Checked = true;
            }
        }
        if (!chkAllDistributor.Checked)
        {
            foreach (GridViewRow dr in grdPendingEmail.Rows)
            {
                CheckBox chk = (CheckBox)dr.FindControl("chkRow");
                chk.Checked = false;
            }
        }
    }
}
