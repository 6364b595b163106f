/*
 * Two page events handle master templates. Choosing a master in the radio list fills a checkbox
 * list with that template's non-primary columns in sequence order. The download button empties the
 * template directory, writes one CSV header file for each checked template, and then asks the
 * browser to run DownloadFiles().
 */
using System;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

public partial class SelsalixMasterTemplateImporting : System.Web.UI.Page
{
    protected void rblUpdateMaster_SelectedIndexChanged(object sender, EventArgs e)
    {

        // Single quotes in the selected value are doubled so that it stays inside the SQL string
        // literal.
        strQuery = "select Id,ColumnName from SelsalixTemplateDetails  where TemplateMasterId='"+rblUpdateMaster.SelectedItem.Value.Replace("'", "''")+"' and IsPrimary =0  ";
        strQuery += " order by Sequence";

        DataSet dsMasterList = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", strQuery);
        chkMasterColumn.DataSource = dsMasterList;
        chkMasterColumn.DataTextField = "ColumnName";
        // Each checkbox shows a column name and carries the detail row Id as its value.
        chkMasterColumn.DataValueField = "Id";
        chkMasterColumn.DataBind();
    }
    protected void btnUpdateDownloadTemplate_Click(object sender, EventArgs e)
    {
        string fileName = string.Empty;
        string filePath = string.Empty;
        string header = string.Empty;
        lblCreateUpdateMessage.Text = "";
        errCreateUpdateLbl.Text = "";
        try
        {
            if (!Directory.Exists(Server.MapPath(DirectoryName)))
            {
                Directory.CreateDirectory(Server.MapPath(DirectoryName));
            }

          
            DirectoryInfo ObjdirectoryInfo = new DirectoryInfo(Server.MapPath(DirectoryName + "\\"));

            // Old files are removed first, so that the directory holds only the templates from
            // this click.
            foreach (var file in ObjdirectoryInfo.GetFiles("*.*"))
            {
                File.Delete(ObjdirectoryInfo + file.Name);
            }

            foreach (ListItem item in chkUpdateDownloadTemplate.Items)
            {
                if (item.Selected)
                {
                    // For example, user "admin" and item "Retailer" give
                    // admin_ImportRetailerUpdateTemplate_ followed by the timestamp and ".csv".
                    fileName = Session["UserName"] + "_Import" + item.Text + "UpdateTemplate_" +
                    Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                    filePath = Server.MapPath(DirectoryName + "\\" + fileName);
                    // The header line is built from the item's value and written as the only
                    // content of the new file.
                    header = CreateHeader(item.Value);
                    CreateCSVHeader(header, filePath);
                }
            }

            lblCreateUpdateMessage.Text = "Update template downloded succesfully.";
        }
        catch (Exception ex)
        {
            // The full exception goes to the log, while the user sees only a generic message.
            exp.WriteToLog("SelsalixMasterTemplateImporting.aspx.cs :btnUpdateDownloadTemplate_Click()", ex.ToString());
            errCreateUpdateLbl.Text = "Error while creating Master Update template";
        }

        finally
        {
            // This runs in finally, so the download script is registered whether creation
            // succeeded or failed.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "rel", "DownloadFiles();", true);
        }
    }
}
