/*
 * Lets the user choose invoice or claim mode and a date range. It then opens PODDetails.aspx in a
 * new window, with these choices packed into one encrypted key query value. btnGo_Click joins the
 * choices as mode|from|to, Encrypt turns them into TripleDES ciphertext in Base64, and UrlEncode
 * percent-escapes that Base64 so it survives as a URL value. btnClear_Click resets the form.
 */
using System;
using System.Web;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Profile;
using System.Web.SessionState;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// This class generates the page for POD (PROOF OF DELIVERY)
/// </summary>
public class PODMaster : System.Web.UI.Page
{
    protected ScriptManager ScriptManager1;
    protected HiddenField SelsalixPODMasterId;
    protected RadioButton rbtnInvoice;
    protected RadioButton rbtnClaim;
    protected TextBox txtFromDate;
    protected AjaxControlToolkit.CalendarExtender txtFromDate_CalendarExtender;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender txttoDate_CalendarExtender;
    protected Button btnGo;
    protected Button btnClear;
    protected Label lblErrorMsg;
    protected HtmlGenericControl idSelsalixPODMaster;
    protected TextBox txtAreaID;
    protected HtmlForm frmPODMaster;

    GenClass genClass = new GenClass();
    Export export = new Export();

    string strLoginId = string.Empty;
    string strUserAreaId = string.Empty;
    string strQuery = string.Empty;
    /// <summary>
    /// UrlEncode writes every character listed here as %XX; all other characters pass through
    /// unchanged.
    /// </summary>
    static readonly string reservedCharacters = "!*'();:@&=+$,/?%#[]";
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        string invoice = string.Empty;
        string estartDate = string.Empty;
        string eendDate = string.Empty;
        string encryptText = string.Empty;

        try
        {
            lblErrorMsg.Text = string.Empty;
            // Invoice maps to "1" and any other choice to "2".
            invoice = (rbtnInvoice.Checked == true) ? "1" : "2";
            estartDate = txtFromDate.Text;
            eendDate = txtToDate.Text;

            // Both dates are required; their text is passed on as typed, without parsing.
            if (string.IsNullOrEmpty(estartDate) || string.IsNullOrEmpty(eendDate))
            {
                lblErrorMsg.Text = "Please select date period";
                lblErrorMsg.Visible = true;
                return;
            }

            // The '|' character separates the three fields inside the encrypted key.
            encryptText = PODMaster.Encrypt(invoice + "|" + estartDate + "|" + eendDate, true);
            string strScript = "PODDetails.aspx?key=" + encryptText;
            string scrRptView = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=40,left=70,width=1200,height=600,resizable=no');mywin.location.href='" + strScript + "';mywin.focus()</script>";
            Response.Write(scrRptView);
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODMaster.aspx.cs :btnGo_Click()",ex.ToString());
        }
    }

    //To encypt the value/string/text

    public static string Encrypt(string toEncrypt, bool useHashing)
    {
        string result = string.Empty;
        // With useHashing the key is the MD5 hash of a fixed text, 16 bytes, which TripleDES
        // accepts as a two-part key. Without it the raw UTF-8 bytes of that text are used, and
        // setting Key throws unless they are 16 or 24 bytes long.
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
        new AppSettingsReader();
        string text = "ENCRYPTION_KEY_PLACEHOLDER";
        byte[] key;
        if (useHashing)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            key = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            md5.Clear();
        }
        else
        {
            key = Encoding.UTF8.GetBytes(text);
        }
        //encrypt using tripleDES
        TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
        tripleDESCryptoServiceProvider.Key = key;
        // ECB with PKCS7 padding rounds the input up to the next multiple of 8 bytes and adds a
        // full 8-byte block when it is already aligned. For example, 20 input bytes give 24 bytes,
        // which Base64 writes as 32 characters with no '='.
        tripleDESCryptoServiceProvider.Mode = CipherMode.ECB;
        tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
        //get transform using cryptography class
        ICryptoTransform cryptoTransform = tripleDESCryptoServiceProvider.CreateEncryptor();
        byte[] array = cryptoTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        tripleDESCryptoServiceProvider.Clear();
        //apply  base 64 incoding 

        string text2 = Convert.ToBase64String(array, 0, array.Length);
        // Base64 can contain '+', '/' and '=', which UrlEncode turns into %2B, %2F and %3D.
        result = PODMaster.UrlEncode(text2);
        return result; //Replace Base64 '=' '&' '+' cannot include in URLs.
    }

    public static string UrlEncode(string value)
    {
        // Null or empty input gives an empty string.
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        StringBuilder stringBuilder = new StringBuilder();
        string text = value;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (reservedCharacters.IndexOf(c) == -1)
            {
                stringBuilder.Append(c);
            }
            else
            {
                // X2 prints the character code as two uppercase hex digits, so '?' (63) becomes
                // %3F; every reserved character is ASCII, so two digits always suffice.
                stringBuilder.AppendFormat("%{0:X2}", (int)c);
            }

        }
        return stringBuilder.ToString();
    }

    protected void btnClear_Click(object sender, EventArgs e)
    {
        try
        {
            // Restores the starting state: invoice mode and no dates.
            rbtnInvoice.Checked = true;
            rbtnClaim.Checked = false;
            txtFromDate.Text = string.Empty;
            txtToDate.Text = string.Empty;
        }
        catch (Exception ex)
        {
            export.WriteToLog("PODMaster.aspx.cs :btnClear_Click()",ex.ToString());
        }
    }
}
