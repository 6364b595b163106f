/*
 * Builds a printable sheet of QR code labels for the comma-separated asset ids in the AssetId
 * query string, on first load only. Layout values come from the Settings table, and each asset's
 * number is read from AssetMaster. The QR image for each asset is fetched from the GenerateQRCode
 * endpoint of the configured API, and the asset number is drawn into a JPEG saved under
 * images/QRCodeImages. Labels are placed two to a row with a gap cell between them, and each
 * generated code is written back to AssetMaster with the date and the user's id.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Net;
using System.Web.Configuration;
using System.Net.NetworkInformation;
using System.Data.SqlClient;
using System.Web.Script.Serialization;

public partial class QRCodeGenerate : System.Web.UI.Page
{
    string strConnection = String.Empty;
    string strQuery = String.Empty;
    string strCode = String.Empty;
    string strPropertyOf = "Property Of";
    /// <summary>
    /// Holds the latest API response, which feeds both the image URL and the AssetMaster update for
    /// the same asset.
    /// </summary>
    string strQRData = String.Empty;
    string strLoginId = String.Empty;

    /// <summary>
    /// Shared by every per-asset query and update. Each command opens it just before use and closes
    /// it right after.
    /// </summary>
    SqlConnection con;
    SqlCommand cmd;

    string strApiUrl = String.Empty;

    string strTopMargin = String.Empty;
    string strLeftMargin = String.Empty;
    string strColumnGap = String.Empty;
    string strRowGap = String.Empty;

    DataTable dtQrcodeData = new DataTable();
    DataSet ds = new DataSet();

    GenClass gnClass = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        // LoginId is needed later as the generator id. Without it, PadLeft on null throws inside
        // the try.
        strLoginId = (String)(Session["LoginId"]);
        if (!Page.IsPostBack)
        {
            try
            {
                strConnection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
                String strConnectionOdbc = System.Configuration.
                    ConfigurationSettings.AppSettings["ConnectionString"];
                con = new SqlConnection(strConnection);

                strApiUrl = System.Configuration.ConfigurationSettings.AppSettings["SelsalixApiUrl"];
                // The query string must hold AssetId. Ids are split on commas without trimming, so
                // '3, 4' passes ' 4' as the second id.
                String[] items = Request.QueryString["AssetId"].ToString().Split(',');

                strQuery = "select Name from Settings where id='TopMarginOf_QRCode'";
                // Each layout value is read as text. The gap values must parse as integers later,
                // or Convert.ToInt32 throws and the sheet ends in the error alert.
                strTopMargin = gnClass.ReturnScaler(strConnectionOdbc, strQuery);

                strQuery = "select Name from Settings where id='LeftMarginOf_QRCode'";
                strLeftMargin = gnClass.ReturnScaler(strConnectionOdbc, strQuery);

                strQuery = "select Name from Settings where id='ColumnGap_QRCode'";
                strColumnGap = gnClass.ReturnScaler(strConnectionOdbc, strQuery);

                strQuery = "select Name from Settings where id='RowGap_QRCode'";
                strRowGap = gnClass.ReturnScaler(strConnectionOdbc, strQuery);

                // The left margin is fixed here, while the top margin is taken from the setting
                // text as given.
                tblQRCode.Style.Add("margin-left", "30");
                tblQRCode.Style.Add("margin-top", strTopMargin);

                int column = 0;
                int cellCount = 1;
                int j = 0;
                int count = 0;

                // The row count is the number of ids divided by two, rounded up, so 5 ids give 2 +
                // 1 = 3 rows.
                int rowCount = items.Length / 2;
                if ((items.Length % 2) != 0)
                {
                    rowCount = rowCount + 1;
                }

                for (int i = 0; i < rowCount; i++)
                {
                    TableRow row = new TableRow();
                    column = 0;
                    cellCount = 1;

                    // Columns 0 and 2 (cellCount 1 and 3) hold labels, and column 1 (cellCount 2)
                    // is the gap cell sized by ColumnGap.
                    while (column < 3)
                    {
                        TableCell valCell = new TableCell();
                        valCell.Attributes.Add("align", "center");

                        if (cellCount == 2)
                        {
                            valCell.Width = Convert.ToInt32(strColumnGap);
                            row.Cells.Add(valCell);
                        }
                        else
                        {
                            TableCell imgCell = new TableCell();

                            System.Web.UI.WebControls.Image chkImg = new System.Web.UI.WebControls.Image();
                            // The index j runs across all rows, so control ids such as QRCode_0
                            // and QRCode_1 stay unique on the page.
                            chkImg.ID = "QRCode_" + j;
                            chkImg.Height = 110;
                            chkImg.Width = 110;

                            strQuery = "select AssetNo from AssetMaster where Id=@Id";
                            con.Open();
                            cmd = new SqlCommand();
                            cmd.Connection = con;
                            cmd.CommandText = strQuery;
                            cmd.Parameters.AddWithValue("@Id", items[j].ToString());
                            // An id with no AssetMaster row makes ExecuteScalar return null. This
                            // ToString call then throws, and the sheet ends through the catch.
                            String strAssetNo = cmd.ExecuteScalar().ToString();
                            con.Close();

                            string directUrl = strApiUrl + "GenerateQRCode?Id="+ items[j].ToString();
                            using (WebClient client = new WebClient())
                            {
                                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                                client.BaseAddress = directUrl;

                                // The response body is placed verbatim after
                                // 'data:image/png;base64,' in the image URL below.
                                string str1 = client.DownloadString(directUrl);

                                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                                strQRData = str1;

                                using (MemoryStream stream = new MemoryStream())
                                {
                                    using (Bitmap newBitmap = new Bitmap(1, 1))
                                    {
                                        newBitmap.Save(stream, ImageFormat.Png);
                                    }
                                }
                            }

                            chkImg.ImageUrl = "data:image/png;base64," + strQRData;
                            imgCell.Controls.Add(chkImg);
                            valCell.Controls.Add(imgCell);

                            row.Cells.Add(valCell);
                            TableCell imgCell2 = new TableCell();

                            LiteralControl br = new LiteralControl("<br />");

                            System.Web.UI.WebControls.Image imgPropertyOf = new System.Web.UI.WebControls.Image();
                            imgPropertyOf.ID = "imgPropertyOf_" + j;
                            imgPropertyOf.Attributes.CssStyle.Add("margin-left", "15");
                            // Resolves to PropertyOf.jpg. The logo below likewise resolves to
                            // QRCODELOGO.png, and both are in images/QRCodeImages.
                            String imageExtPropertyOf = System.IO.Path.GetFileNameWithoutExtension("PropertyOf") + ".jpg";

                            if (!String.IsNullOrEmpty(imageExtPropertyOf) && imageExtPropertyOf != "")
                            {
                                imgPropertyOf.ImageUrl = "~/images/QRCodeImages/" + imageExtPropertyOf;
                                imgPropertyOf.Visible = true;
                                imgCell2.Width = 20;
                                imgCell2.Controls.Add(imgPropertyOf);
                                imgCell2.Controls.Add(br);
                            }

                            String imageExtLogo = System.IO.Path.GetFileNameWithoutExtension("QRCODELOGO") + ".png";
                            System.Web.UI.WebControls.Image imgLogo = new System.Web.UI.WebControls.Image();
                            imgLogo.ID = "imgLogo_" + j;

                            if (!String.IsNullOrEmpty(imageExtLogo) && imageExtLogo != "")
                            {
                                imgLogo.ImageUrl = "~/images/QRCodeImages/" + imageExtLogo;
                                imgLogo.Attributes.Add("Height", "45px");
                                imgLogo.Attributes.Add("Width", "150px");
                                imgLogo.Visible = true;
                            }
                            LiteralControl br1 = new LiteralControl("<br />");
                            imgCell2.Controls.Add(imgLogo);
                            imgCell2.Controls.Add(br1);

                            System.Web.UI.WebControls.Image chkImgAssetNo = new System.Web.UI.WebControls.Image();
                            chkImgAssetNo.ID = "imgAssetNo_" + j;
                            chkImgAssetNo.Attributes.CssStyle.Add("margin-bottom", "-10");

                            // The 1x1 bitmap only supplies a Graphics object for measuring. The
                            // bitmap is then rebuilt at the measured size, with fractions
                            // truncated, before the text is drawn.
                            Bitmap cBitmap = new Bitmap(1, 1);
                            Font drawFont = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                            Graphics cGraphics = Graphics.FromImage(cBitmap);

                            int widthText = (int)cGraphics.MeasureString(strAssetNo, drawFont).Width;
                            int heightText = (int)cGraphics.MeasureString(strAssetNo, drawFont).Height;

                            cBitmap = new Bitmap(cBitmap, new Size(widthText, heightText));

                            cGraphics = Graphics.FromImage(cBitmap);
                            // Draws black anti-aliased text on a white background, starting at the
                            // top-left corner.
                            cGraphics.Clear(Color.White);
                            cGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                            cGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                            cGraphics.DrawString(strAssetNo, drawFont, new SolidBrush(Color.FromArgb(0, 0, 0)), 0, 0);
                            cGraphics.Flush();
                            cGraphics.Dispose();

                            // A '/' or '\' in an asset number would be treated as a directory separator
                            // in the file path, so it is replaced with '_'.
                            string strSaveAssetNo = strAssetNo.Replace('/', '_').Replace('\\', '_');
                            String imageExt = strSaveAssetNo + ".jpg";

                            // The image is saved as a file so the Image control can reference it
                            // by URL. A later run for the same asset number writes to the same
                            // path.
                            cBitmap.Save(Server.MapPath("~/images/QRCodeImages/") + imageExt, System.Drawing.Imaging.ImageFormat.Jpeg);

                            chkImgAssetNo.ImageUrl = "~/images/QRCodeImages/" + imageExt;
                            chkImgAssetNo.Visible = true;

                            imgCell2.Attributes.Add("align", "center");

                            imgCell2.Controls.Add(chkImgAssetNo);
                            valCell.Controls.Add(imgCell2);

                            strQuery = "Update AssetMaster Set QRCodeData=@QRCodeData,QRCodeGeneratedDate=@QRCodeGeneratedDate,"
                            + "QRCodeGeneratedById=@QRCodeGeneratedById where Id=@Id";
                            con.Open();
                            cmd = new SqlCommand();
                            cmd.Connection = con;
                            cmd.CommandText = strQuery;
                            cmd.Parameters.AddWithValue("@QRCodeData", strQRData);
                            // The date is stored as text: day, abbreviated month and four-digit
                            // year. The login id is left-padded with zeros to 15 characters, so
                            // '42' becomes '000000000000042'.
                            cmd.Parameters.AddWithValue("@QRCodeGeneratedDate", DateTime.Now.ToString("dd-MMM-yyyy"));
                            cmd.Parameters.AddWithValue("@QRCodeGeneratedById", strLoginId.PadLeft(15, '0'));
                            cmd.Parameters.AddWithValue("@Id", items[j].ToString());
                            cmd.ExecuteNonQuery();
                            con.Close();

                            j = j + 1;
                            count = count + 1;

                            // Ends the row once every id has been placed. With an odd count, the
                            // last row gets a single label and no gap cell, and the for loop then
                            // stops because rowCount was rounded up.
                            if (items.Length == j)
                            {
                                break;
                            }
                        }
                        column = column + 1;
                        cellCount = cellCount + 1;
                    }
                    tblQRCode.Rows.Add(row);

                    // After each label row, a spacer row is added whose height and cell width both
                    // come from RowGap.
                    TableRow rowHeight = new TableRow();
                    TableCell rowSpacing = new TableCell();
                    rowSpacing.Width = Convert.ToInt32(strRowGap);
                    rowHeight.Cells.Add(rowSpacing);
                    rowHeight.Height = Convert.ToInt32(strRowGap);
                    tblQRCode.Rows.Add(rowHeight);
                }

                string value = Request.Form["confirm_value"];
            }
            catch (Exception ex)
            {
                // Rows already added stay in the table, so the page shows any labels built before
                // the failure along with the alert.
                new Export().WriteToLog("QRCodeGenerate.aspx.cs :Page Load ", ex.ToString());
                ClientScript.RegisterStartupScript(GetType(), "QRCodeError", "alert('The QR code sheet could not be generated.');", true);
            }
            finally
            {
                // Every exception is caught above, so this close is the only cleanup for a connection
                // left open when a query fails.
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Writes the script straight into the response ahead of the page markup, which closes the
        // popup window in the browser.
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }
}
