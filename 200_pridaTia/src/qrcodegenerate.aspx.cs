/*
 * Builds a printable sheet of asset QR code labels from a comma-separated list of asset ids in the
 * query string. Page_Load first checks over ODBC whether the signed-in user may open this page,
 * sending the user to the menu on denial or to a login page on error. On the first request it
 * reads the layout settings. For each id it then looks up the asset number, fetches QR image data
 * from a web API, draws the asset number into a JPEG on disk, places the images in a two-column
 * table and writes the QR data back to AssetMaster. The Cancel handler closes the browser window.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;
using System.Net;
using System.Drawing;
using System.Web.UI.HtmlControls;
using System.Drawing.Drawing2D;
using System.IO;
using Image = System.Web.UI.WebControls.Image;

namespace pridaTia
{
    public partial class QRCodeGenerate : System.Web.UI.Page
    {
        /// <summary>
        /// One SqlConnection is shared by every asset in the loop; it is opened and closed around
        /// each command, so only one command runs on it at a time.
        /// </summary>
        private SqlCommand cmd;
        private SqlConnection con;
        private OdbcConnection conUrl;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;
        string strConnection = string.Empty;
        string strQuery = string.Empty;
        /// <summary>
        /// Holds the most recent API response, which is used both as the image payload and as the
        /// value stored in AssetMaster.QRCodeData.
        /// </summary>
        string strQRData = string.Empty;
        string strLoginId = string.Empty;
        string strApiUrl = string.Empty;
        string strTopMargin = string.Empty;
        string strColumnGap = string.Empty;
        string strRowGap = string.Empty;
        GenClass gnClass = new GenClass();
        Export exp = new Export();
        /// <summary>
        /// Read once per page instance. A missing setting converts to false, and this flag only
        /// chooses which login page an access-check failure redirects to.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        private void Page_Load(object sender, System.EventArgs e)
        {
            bool isAccessDenied = false;
            try
            {
                // This ODBC connection is used only for the access check; the same
                // ConnectionString setting also feeds the layout-settings queries later.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strArray = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                string strQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The page key is the request path with every '/' removed, so
                // "/QRCodeGenerate.aspx" is matched as "QRCodeGenerate.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strArray.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strArray.Replace("/", "");
                // Access is refused only when the page is registered in CONTROLMASTER and the user
                // has no matching rights row; pages with no CONTROLMASTER entry are open to
                // everyone.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    isAccessDenied = true;
                    // Redirect with false does not stop this method, and CompleteRequest only
                    // skips later pipeline stages, so the isAccessDenied flag is what keeps the
                    // generation code below from running.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
                conUrl.Close();
                exp.WriteToLog("QRCodeGenerate.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception during the access check, such as an unreachable database, sends
                // the user to a login page, chosen by IsOktaLogin.
                if (IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx");
                else
                    Response.Redirect("DynamicLogin.html");
                exp.WriteToLog("QRCodeGenerate.aspx.cs :Page Load ", ex.ToString());
            }
            if (isAccessDenied)
                return;
            strLoginId = (string)Session["LoginId"];
            // Generation runs only on the first request, so a postback such as Cancel does not
            // call the API again, rewrite files or update AssetMaster.
            if (!Page.IsPostBack)
            {
                try
                {
                    strConnection = ConfigurationManager.AppSettings["SqlConnectionString"];
                    string conString = ConfigurationManager.AppSettings["ConnectionString"];
                    con = new SqlConnection(strConnection);
                    strApiUrl = ConfigurationManager.AppSettings["SelsalixApiUrl"];
                    // AssetId is a comma-separated list of numeric AssetMaster ids. If it is
                    // missing or a token is not numeric, an exception goes to the catch below, is
                    // logged and told to the user. Rows already added stay on the page, but the row
                    // being built is dropped.
                    string strAssetId = Request.QueryString["AssetId"].ToString();
                    string[] strTokens = strAssetId.Split(',');
                    #region
                    //QR Code Layout Settings
                    strQuery = "select Name from Settings where id='TopMarginOf_QRCode'";
                    // Settings come back as strings. The top margin goes straight into CSS, while
                    // the column and row gaps are converted to int later, so a non-numeric gap
                    // throws into the catch.
                    strTopMargin = gnClass.ReturnScaler(conString, strQuery);
                    strQuery = "select Name from Settings where id='LeftMarginOf_QRCode'";
                    strQuery = "select Name from Settings where id='ColumnGap_QRCode'";
                    strColumnGap = gnClass.ReturnScaler(conString, strQuery);
                    strQuery = "select Name from Settings where id='RowGap_QRCode'";
                    strRowGap = gnClass.ReturnScaler(conString, strQuery);
                    tblQRCode.Style.Add("margin-left", "30");
                    tblQRCode.Style.Add("margin-top", strTopMargin);
                    #endregion
                    // qrCodeCount indexes strTokens across all rows. Within a row, count 1 and 3
                    // are asset cells and count 2 is the gap cell.
                    int column = 0, count = 1;
                    int qrCodeCount = 0;
                    // Two assets fit in each row, so the row count is rounded up: 5 ids give 5/2 =
                    // 2, plus 1 for the remainder, which is 3 rows.
                    int totalRows = (strTokens.Length / 2);
                    if (strTokens.Length % 2 != 0)
                        totalRows++;
                    for (int i = 0; i < totalRows; i++)
                    {
                        TableRow tRow = new TableRow();
                        column = 0; count = 1;
                        // Three cells per row: asset, gap, asset. With 3 ids, row one holds assets
                        // 0 and 1, and row two holds only asset 2 because the break at the end of
                        // the list leaves this loop early.
                        while (column < 3)
                        {
                            TableCell tCell = new TableCell();
                            tCell.Attributes.Add("align", "center");
                            // The gap cell has no content; its width comes from the
                            // ColumnGap_QRCode setting.
                            if (count == 2)
                            {
                                tCell.Width = Convert.ToInt32(strColumnGap);
                                tRow.Cells.Add(tCell);
                            }
                            else
                            {
                                TableCell tCell1 = new TableCell(); Image qrCode = new Image();
                                qrCode.ID = "QRCode_" + qrCodeCount; qrCode.Height = 110; qrCode.Width = 110;
                                strQuery = "select AssetNo from AssetMaster where Id = @Id";
                                con.Open();
                                cmd = new SqlCommand(); cmd.Connection = con; cmd.CommandText = strQuery;
                                // int.Parse throws on a non-numeric token. If no AssetMaster row
                                // matches, ExecuteScalar returns null and the ToString call
                                // throws. Either way the catch handles it and the finally closes
                                // the connection.
                                cmd.Parameters.AddWithValue("@Id", int.Parse(strTokens[qrCodeCount].ToString()));
                                string assetNo = cmd.ExecuteScalar().ToString();
                                con.Close();
                                // The API is called with the raw token as its Id. The response
                                // body is taken as-is to be base64 PNG data.
                                string apiURL = strApiUrl + "GenerateQRCode?Id=" + strTokens[qrCodeCount].ToString();
                                using (WebClient webClient = new WebClient())
                                {
                                    webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                                    webClient.BaseAddress = apiURL;
                                    string data = webClient.DownloadString(apiURL);
                                    strQRData = data;
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        using (Bitmap b = new Bitmap(1, 1))
                                        {
                                            b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                        }
                                    }
                                }

                                // The API text is embedded directly as a data URI, so no image
                                // file is written for the QR code itself.
                                qrCode.ImageUrl = "data:image/png;base64," + strQRData;
                                tCell1.Controls.Add(qrCode);
                                tCell.Controls.Add(tCell1);
                                tRow.Cells.Add(tCell);
                                TableCell tCell2 = new TableCell();
                                LiteralControl literalControl = new LiteralControl("<br />");
                                Image imgPropertyOf = new Image(); imgPropertyOf.ID = "imgPropertyOf_" + qrCodeCount;
                                imgPropertyOf.Attributes.CssStyle.Add("margin-left", "15");
                                // Both decorative image names are fixed, so these conditions
                                // always hold and every label gets the PropertyOf and logo images
                                // from the QRCodeImages folder.
                                string strPropertyOfImage = Path.GetFileNameWithoutExtension("PropertyOf") + ".jpg";
                                if (!String.IsNullOrEmpty(strPropertyOfImage) && strPropertyOfImage != "")
                                {
                                    imgPropertyOf.ImageUrl = "~/images/QRCodeImages/" + strPropertyOfImage;
                                    imgPropertyOf.Visible = true;
                                    tCell2.Width = 20;
                                    tCell2.Controls.Add(imgPropertyOf);
                                    tCell2.Controls.Add(literalControl);
                                }
                                string strLogoImage = Path.GetFileNameWithoutExtension("QRCODELOGO") + ".png";
                                Image imgLogo = new Image(); imgLogo.ID = "imgLogo_" + qrCodeCount;
                                if (!String.IsNullOrEmpty(strLogoImage) && strLogoImage != "")
                                {
                                    imgLogo.ImageUrl = "~/images/QRCodeImages/" + strLogoImage;
                                    imgLogo.Attributes.Add("Height", "45px");
                                    imgLogo.Attributes.Add("Width", "150px");
                                    imgLogo.Visible = true;
                                }
                                LiteralControl literalControl1 = new LiteralControl("<br />");
                                tCell2.Controls.Add(imgLogo);
                                tCell2.Controls.Add(literalControl1);

                                Image imgAssetNo = new Image(); imgAssetNo.ID = "imgAssetNo_" + qrCodeCount; imgAssetNo.Attributes.CssStyle.Add("margin-bottom", "-10");
                                Bitmap bmp = new Bitmap(1, 1);
                                // The 1x1 bitmap exists only to obtain a Graphics for measuring
                                // the text. It is then replaced by a bitmap sized to the measured
                                // width and height, so the label fits the asset number exactly.
                                Font font = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                                Graphics graphics = Graphics.FromImage(bmp);
                                int width = (int)graphics.MeasureString(assetNo, font).Width;
                                int height = (int)graphics.MeasureString(assetNo, font).Height;
                                bmp = new Bitmap(bmp, new Size(width, height));
                                graphics = Graphics.FromImage(bmp);
                                // JPEG has no transparency, so the background is cleared to white
                                // before the black text is drawn.
                                graphics.Clear(System.Drawing.Color.White);
                                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                                graphics.DrawString(assetNo, font, new SolidBrush(System.Drawing.Color.FromArgb(0, 0, 0)), 0, 0);
                                graphics.Flush();
                                graphics.Dispose();
                                // '/' and '\' cannot appear in a file name, so "A/12" is saved as
                                // "A_12.jpg". Generating the same asset again overwrites its file
                                // on disk. Asset numbers that differ only by '/' or '\' versus '_'
                                // share the same file.
                                string updatedAssetNo = assetNo.Replace('/', '_').Replace('\\', '_');
                                string imageName1 = updatedAssetNo + ".jpg";
                                bmp.Save(Server.MapPath("~/images/QRCodeImages/") + imageName1, System.Drawing.Imaging.ImageFormat.Jpeg);
                                imgAssetNo.ImageUrl = "~/images/QRCodeImages/" + imageName1;
                                imgAssetNo.Visible = true;
                                tCell2.Attributes.Add("align", "center");
                                tCell2.Controls.Add(imgAssetNo);
                                tCell.Controls.Add(tCell2);
                                // Written only after the image and file steps succeed for this
                                // asset, so an asset that fails earlier in the loop is not marked
                                // as generated.
                                strQuery = "Update AssetMaster Set QRCodeData= @QRCodeData ,QRCodeGeneratedDate= @QRCodeGeneratedDate,QRCodeGeneratedById= @QRCodeGeneratedById where Id= @Id";
                                con.Open(); cmd = new SqlCommand(); cmd.Connection = con; cmd.CommandText = strQuery;
                                cmd.Parameters.AddWithValue("@QRCodeData", strQRData);
                                // The date is stored as text in the dd-MMM-yyyy format, not as a
                                // DateTime parameter.
                                cmd.Parameters.AddWithValue("@QRCodeGeneratedDate", DateTime.Now.ToString("dd-MMM-yyyy"));
                                // The login id is left-padded with zeros to 15 characters, so "42"
                                // becomes "000000000000042". Longer ids are left unchanged.
                                cmd.Parameters.AddWithValue("@QRCodeGeneratedById", strLoginId.PadLeft(15, '0'));
                                cmd.Parameters.AddWithValue("@Id", int.Parse(strTokens[qrCodeCount].ToString()));
                                cmd.ExecuteNonQuery(); con.Close();
                                // Once every token is used, the loop stops, so a final row with an
                                // odd asset has neither a gap cell nor a second asset cell.
                                qrCodeCount++;
                                if (strTokens.Length == qrCodeCount)
                                    break;
                            }
                            column++;
                            count++;
                        }
                        tblQRCode.Rows.Add(tRow);
                        // After each asset row a spacer row is added, with its height and single
                        // cell width taken from RowGap_QRCode.
                        TableRow tRow1 = new TableRow();
                        TableCell tCell3 = new TableCell();
                        tCell3.Width = Convert.ToInt32(strRowGap);
                        tRow1.Cells.Add(tCell3);
                        tRow1.Height = Convert.ToInt32(strRowGap);
                        tblQRCode.Rows.Add(tRow1);
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("QRCodeGenerate.aspx.cs :Page Load ", ex.ToString());
                    // The same generic alert covers every failure in generation; the details go
                    // only to the log.
                    ClientScript.RegisterStartupScript(GetType(), "QRCodeError", "alert('The QR code sheet could not be generated.');", true);
                }
                finally
                {
                    // Closes the connection if an exception struck between an Open and its
                    // matching Close inside the loop.
                    if (con.State == ConnectionState.Open)
                        con.Close();
                }
            }
        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Writes a script into the postback response that closes the browser window.
            String popUpWindowClose = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(popUpWindowClose);
        }
    }
}
