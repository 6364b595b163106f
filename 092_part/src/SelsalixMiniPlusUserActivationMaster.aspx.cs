/*
 * Lets a logged-in user switch the activation state of users below them and push the result to two
 * web services. The first load fills a status dropdown and a list box of active type '2' users
 * under the login. Go calls prFetchZMPUserActivation with 0 as its fourth argument, passing the
 * status and chosen users, and binds the rows to grdControl. Ticking or unticking a row's box
 * marks that row through ChckedChanged; Update gathers only marked rows into four id lists and
 * runs the procedure with 1. If it reports TRUE, the returned users are posted with an MD5 token
 * to one endpoint and then the other, and success needs both services to echo the token back. The
 * dataset dsZMP, connection con and adapter oDa are fields shared by the fill and update paths.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Configuration;
using System.Drawing;
using System.IO;


using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Text;
using Ionic.Zip;
using System.Net;
using System.Linq;
using System.Net.Mail;
using System.Web.Mail;
using Newtonsoft.Json;


public partial class SelsalixMiniPlusUserActivationMaster : System.Web.UI.Page
{
    Export exp = new Export();
    /// <summary>
    /// Read when the page object is built; UpdateZMPControlAcess trims it before opening con, while
    /// fillDataGrid reads the same setting again itself.
    /// </summary>
    string strConnetionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
    GenClass genClass = new GenClass();
    UserClass umUser = new UserClass();

    /// <summary>
    /// Shared by fillDataGrid and UpdateZMPControlAcess, which each clear it first. The page object
    /// is new for each request, so rows filled during Go are not held here on the Update postback.
    /// </summary>
    DataSet dsZMP = new DataSet();

    string Criteria = "";
    string type = string.Empty;
    string strSqlQuery = string.Empty;
    string strType = string.Empty;
    string strBranch = string.Empty;
    string strParent = string.Empty;
    OdbcConnection con;
    OdbcCommand cm = new OdbcCommand();
    OdbcDataAdapter oDa;
    string mv_Id;

    int Oldds;
    int PageCount;

    string strLoginId;
    string strAreaId;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Read on every request, including postbacks, because both procedure calls pass it as
            // @LoginId; a missing session value is sent as DBNull.
            strLoginId = (string)Session["LoginId"];
            DataTable dt = new DataTable();

            if (!this.Page.IsPostBack)
            {
                // Update stays off until Go has filled the grid.
                btnUpdate.Enabled = false;
                getUserSelectionType();
                // The whole batch goes out as one command: the temp table is dropped if present,
                // created, filled from prGetUserChildrenOnly for the login, joined to usermaster
                // for active type '2' users, and dropped again, so only the select's rows reach
                // the list box.
                string strQuery = "IF OBJECT_ID('tempdb..#UserActivationIds') IS NOT NULL \r\n                             Drop TABLE #UserActivationIds\r\n                          \r\n                            CREATE TABLE #UserActivationIds\r\n                            (\r\n                               UserCode varchar(15)\r\n                            ) ";
                strQuery = strQuery + " Insert into #UserActivationIds exec prGetUserChildrenOnly '" + EscapeSql(strLoginId) + "' ";
                strQuery += "select name,id from usermaster,#UserActivationIds where type='2' and Usermaster.IsActive=1 And usermaster.id = #UserActivationIds.UserCode ";
                strQuery += "IF OBJECT_ID('tempdb..#UserActivationIds') IS NOT NULL \r\n                             Drop TABLE #UserActivationIds ";
                getUser(strQuery);
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is logged; the page renders with whatever was bound.
            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster.aspx.cs page, Page_Load() ", ex.Message);
        }
    }


    /// <summary>
    /// Builds the four status choices in memory with values 1 to 4. Inserting the prompt at index 0
    /// shifts them down by one, so index 1, selected here and by btnClear_Click, is All Users with
    /// value 1; the prompt's value is its own text.
    /// </summary>
    private void getUserSelectionType()
    {
        try
        {
            DataTable dtUserSelectionType = new DataTable();
            dtUserSelectionType.Columns.Add("Id", typeof(Int32));
            dtUserSelectionType.Columns.Add("Name", typeof(string));

            dtUserSelectionType.Rows.Add(1, "All Users");
            dtUserSelectionType.Rows.Add(2, "Active Users");
            dtUserSelectionType.Rows.Add(3, "InActive Users");
            dtUserSelectionType.Rows.Add(4, "Blank Users");

            dtUserSelectionType.AcceptChanges();

            DataSet ds = new DataSet();
            ds.Tables.Add(dtUserSelectionType);

            ddlUserSelectionType.DataSource = ds;
            ddlUserSelectionType.DataTextField = "Name";
            ddlUserSelectionType.DataValueField = "id";
            ddlUserSelectionType.DataBind();
            ddlUserSelectionType.Items.Insert(0, "Select Status");
            ddlUserSelectionType.SelectedIndex = 1;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster.aspx.cs page, getUserSelectionType() ", ex.Message);
        }
    }



    /// <summary>
    /// Binds the first table of the result, showing Name and submitting Id for each user.
    /// </summary>
    protected void getUser(string strQuery)
    {
        try
        {
            DataSet ds = genClass.ExecuteSQL(strConnetionString, strQuery);
            lstUser.DataSource = ds;
            lstUser.DataValueField = "Id";
            lstUser.DataTextField = "Name";
            lstUser.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster.aspx.cs page, getUser() function", ex.Message);
        }
    }





    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            // Index 0 is the prompt, so Go does nothing until a real status is chosen.
            if (ddlUserSelectionType.SelectedIndex > 0)
            {
                fillDataGrid();
                btnUpdate.Enabled = true;
                lblErrorMsg.Text = string.Empty;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniPlusUserActivation.aspx.cs page, btnGo_Click() function", ex.Message);
        }

    }



    /// <summary>
    /// Sends the chosen status and users to prFetchZMPUserActivation and binds the returned table
    /// to grdControl.
    /// </summary>
    private void fillDataGrid()
    {
        string strSelectedUser = string.Empty;
        string strSqlQuery = string.Empty;

        string StrConnect = ConfigurationSettings.AppSettings["ConnectionString"];

        con = new OdbcConnection(StrConnect.Trim());
        try
        {

            // Prepare Selected User String in comma seprated only for Selected User.                
            foreach (ListItem oL in lstUser.Items)
            {
                if (oL.Selected == true)
                {
                    strSelectedUser = strSelectedUser + oL.Value + ",";
                }
            }
            // Each selected value is followed by a comma and the last one is cut, so selections U1
            // and U3 give U1,U3; with none selected an empty string is sent.
            if (strSelectedUser.Length > 0)
            {
                strSelectedUser = strSelectedUser.Substring(0, strSelectedUser.Length - 1);
            }
            dsZMP.Clear();
            con.Open();
            Session["ErrorPosition"] = "After OdbcConnection";

            // ODBC binds the ? markers by position, not by the names given below, so the
            // AddWithValue calls must stay in this order; the fourth argument is a literal 0 here
            // and 1 in UpdateZMPControlAcess.
            strSqlQuery = "Exec prFetchZMPUserActivation ?, ?, ?, 0 ";

            oDa = new OdbcDataAdapter(strSqlQuery, con);
            // Zero lets the procedure run with no timeout.
            oDa.SelectCommand.CommandTimeout = 0;
            oDa.SelectCommand.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? DBNull.Value);
            oDa.SelectCommand.Parameters.AddWithValue("@SelectionType", ddlUserSelectionType.SelectedValue.ToString());
            oDa.SelectCommand.Parameters.AddWithValue("@SelectedUser", strSelectedUser);
          
            // The table name given here is the one read back when binding the grid.
            oDa.Fill(dsZMP, "ZMPUSerActivation");
            oDa.Dispose();

            Session["ErrorPosition"] = "After Filling DataSet ZMPUSerActivation";
            dsZMP.AcceptChanges();
            con.Close();

            Session["ErrorPosition"] = "After Checking CheckBox";
            grdControl.DataSource = dsZMP.Tables["ZMPUSerActivation"];
            grdControl.DataBind();
         
        }
        catch (OdbcException odbcex)
        {

            // Only ODBC errors are caught here, after which btnGo_Click still enables Update;
            // other exceptions reach btnGo_Click's own catch, which skips that step.
            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS, FillDataGrid Function", odbcex.ToString());

        }
        finally
        {
            // Closes con only if the failure came after it was opened.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }


    /// <summary>
    /// Resets the grid, user selections and status to the first-load state and hides the message
    /// label.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        grdControl.DataSource = null;
        grdControl.DataBind();
        lstUser.ClearSelection();
        ddlUserSelectionType.SelectedIndex = 1;
        btnUpdate.Enabled = false;
        lblErrorMsg.Text = string.Empty;
        lblErrorMsg.Visible = false;


    }


    /// <summary>
    /// Only rows whose lblUpsertId holds text, which ChckedChanged sets, are sent. Each row's id
    /// goes into one of four lists by its box state and whether lblUserParentId is 1, keeping a
    /// trailing comma: row 5 ticked with flag 1 and row 9 unticked with flag 0 give "5," for
    /// strActiveParent and "9," for strInActiveSalesman.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        string strActiveParent = string.Empty;
        string strInActiveParent = string.Empty;
        string strActiveSalesman = string.Empty;
        string strInActiveSalesman = string.Empty;
        try
        {
            foreach (DataGridItem Item in grdControl.Items)
            {
                CheckBox chkbox = (CheckBox)Item.FindControl("chkbox");
                Label lblID = (Label)Item.FindControl("lblID");
                Label lblUserParentId = (Label)Item.FindControl("lblUserParentId");
                Label lblUpsertId = (Label)Item.FindControl("lblUpsertId");

                if (!string.IsNullOrEmpty(lblUpsertId.Text.ToString()))
                {
                    if (chkbox.Checked)
                    {
                        if (lblUserParentId.Text.Trim() == "1")
                            strActiveParent = strActiveParent + lblID.Text.Trim() + ",";
                        else
                            strActiveSalesman = strActiveSalesman + lblID.Text.Trim() + ",";
                    }
                    else
                    {
                        if (lblUserParentId.Text.Trim() == "1")
                            strInActiveParent = strInActiveParent + lblID.Text.Trim() + ",";
                        else
                            strInActiveSalesman = strInActiveSalesman + lblID.Text.Trim() + ",";
                    }
                }
            }

            //Call fucntion to update Active as well as InActive user
            bool b = UpdateZMPControlAcess(strActiveParent, strInActiveParent, strActiveSalesman, strInActiveSalesman);

            // The label is shown for both outcomes of the update call.
            lblErrorMsg.Visible = true;

            if (b)
            {
                lblErrorMsg.Text = "Data updated successfully";
                lblErrorMsg.ForeColor = Color.Green;
            }
            else
            {
                lblErrorMsg.Text = "Error occurred while updating data";
                lblErrorMsg.ForeColor = Color.Red;
            }

        }
        catch (OdbcException odbcex)
        {
            // ODBC errors are logged without updating the message label.
            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS, btnUpdate_Click event", odbcex.ToString());

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS, btnUpdate_Click event", ex.ToString());
            lblErrorMsg.Visible = true;
            lblErrorMsg.Text = "Error occurred while updating data";
            lblErrorMsg.ForeColor = Color.Red;
        }
    }

    /// <summary>
    /// Returns true only when the procedure reports TRUE with at least one user row, a company
    /// alias is set and both web services echo the token. Every other path logs and returns false,
    /// except non-ODBC exceptions, which propagate to btnUpdate_Click.
    /// </summary>
    private bool UpdateZMPControlAcess(string strActiveParent, string strInActiveParent, string strActiveSalesman, string strInActiveSalesman)
    {
        string strSqlQuery = string.Empty;

        string CompanyAlias = string.Empty;
        string SelrarenPlusApiUrl = string.Empty;
        string SelrarenPlusOnGoApiUrl = string.Empty;
        string parentId = string.Empty;
        string responseMessage = string.Empty;
        string strHashValue = string.Empty;

      
        // Each list arrives from btnUpdate_Click with a trailing comma, which the checks below
        // cut, turning "5,7," into "5,7"; an empty list stays empty.
        con = new OdbcConnection(strConnetionString.Trim());
        try
        {
            //replace , with blank space at end in all.
            if (!string.IsNullOrEmpty(strActiveParent) && strActiveParent.Contains(','))
                strActiveParent = strActiveParent.Remove(strActiveParent.Length - 1);
            if (!string.IsNullOrEmpty(strInActiveParent) && strInActiveParent.Contains(','))
                strInActiveParent = strInActiveParent.Remove(strInActiveParent.Length - 1);
            if (!string.IsNullOrEmpty(strActiveSalesman) && strActiveSalesman.Contains(','))
                strActiveSalesman = strActiveSalesman.Remove(strActiveSalesman.Length - 1);
            if (!string.IsNullOrEmpty(strInActiveSalesman) && strInActiveSalesman.Contains(','))
                strInActiveSalesman = strInActiveSalesman.Remove(strInActiveSalesman.Length - 1);

            dsZMP.Clear();
            con.Open();
            Session["ErrorPosition"] = "After OdbcConnection";


            //Call Procedure to get Parent Id and active user details
            strSqlQuery = "Exec prFetchZMPUserActivation ?, ?, '', 1, ?, ?, ?, ? ";

            // Positional markers again: login, status, a literal empty user list and 1, then the
            // four id lists in the order they are added below.
            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS, UpdateZMPControlAcess - Info Procedure call ->", strSqlQuery);
            oDa = new OdbcDataAdapter(strSqlQuery, con);
            oDa.SelectCommand.CommandTimeout = 0;
            oDa.SelectCommand.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? DBNull.Value);
            oDa.SelectCommand.Parameters.AddWithValue("@SelectionType", ddlUserSelectionType.SelectedValue.ToString());
            oDa.SelectCommand.Parameters.AddWithValue("@ActiveParent", (object)strActiveParent ?? string.Empty);
            oDa.SelectCommand.Parameters.AddWithValue("@InActiveParent", (object)strInActiveParent ?? string.Empty);
            oDa.SelectCommand.Parameters.AddWithValue("@ActiveSalesman", (object)strActiveSalesman ?? string.Empty);
            oDa.SelectCommand.Parameters.AddWithValue("@InActiveSalesman", (object)strInActiveSalesman ?? string.Empty);
            // Filled without a table name, so the result sets land at Tables[0] and Tables[1]: the
            // first holds the user rows to send, and the first cell of the second is the go-ahead
            // flag. Fewer than two result sets, or an empty second one, throws a non-ODBC
            // exception that reaches btnUpdate_Click.
            oDa.Fill(dsZMP);
            oDa.Dispose();

            Session["ErrorPosition"] = "After Filling DataSet ZMPUSerActivation";
            dsZMP.AcceptChanges();
            con.Close();

            // An empty alias skips both web calls and yields false.
            CompanyAlias = genClass.ReturnScaler(strConnetionString, "select Name from SETTINGS where id = 'COMPANYALIAS'");

            // The flag is compared after upper-casing, so True and TRUE both pass.
            if (dsZMP.Tables[1].Rows[0][0].ToString().ToUpper() == "TRUE" 
                && dsZMP.Tables[0].Rows.Count > 0 
                && !string.IsNullOrEmpty(CompanyAlias))
            {
                DataTable dt = new DataTable();
                dt = dsZMP.Tables[0];
                exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS, UpdateZMPControlAcess - If condition true for update record count ", dsZMP.Tables[0].Rows.Count.ToString());

                    //To genrate hash value.
                    strHashValue = dt.Rows[0][0].ToString() + dt.Rows[0][1].ToString() + dt.Rows[0][3].ToString() + DateTime.Now.ToString();

                    // The token source is columns 0, 1 and 3 of the first user row plus the
                    // current local time as text, so each call yields a new token. ASCII encoding
                    // turns any non-ASCII character into '?', and the 16-byte MD5 digest becomes
                    // 32 lowercase hex digits through the x2 format.
                    var md5 = new MD5CryptoServiceProvider();
                    md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(strHashValue));
                    byte[] result = md5.Hash;

                    StringBuilder str = new StringBuilder();
                    for (int i = 0; i < result.Length; i++)
                    {
                        str.Append(result[i].ToString("x2"));
                    }

                    // ParentId in the request comes from SETTINGS, not from the procedure's rows.
                    parentId = genClass.ReturnScaler(strConnetionString, "select Name from SETTINGS where id = 'SelsalixMiniParentID'");
                    SelrarenPlusApiUrl = ConfigurationSettings.AppSettings["SelrarenPlusApiUrl"];
                    SelrarenPlusOnGoApiUrl = ConfigurationSettings.AppSettings["SelrarenPlusOnGoApiUrl"];

                    // The paths are appended directly, so each configured base address must end
                    // with a slash.
                    SelrarenPlusApiUrl = SelrarenPlusApiUrl + "api/Data/ZMPUserData";
                    SelrarenPlusOnGoApiUrl = SelrarenPlusOnGoApiUrl + "api/Data/ZMPUserDataOnGo";

                    // From here strHashValue holds the hex digest; it is sent as TokenData and
                    // compared with both responses.
                    strHashValue = str.ToString(); // Store in class for serealization.
                    exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS,UpdateZMPControlAcess() strSelrarenPlusApiUrl - ", SelrarenPlusApiUrl);
                    exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS,UpdateZMPControlAcess() strSelrarenPlusOnGoApiUrl - ", SelrarenPlusOnGoApiUrl);

                    UpsertsUserDetails oUpsertsUserDetails = new UpsertsUserDetails();
                    oUpsertsUserDetails.TokenData = strHashValue;
                    oUpsertsUserDetails.CompanyAlias = CompanyAlias;
                    oUpsertsUserDetails.ParentId = parentId;
                    // Json.NET writes the DataTable as an array with one object per row, keyed by
                    // column name.
                    oUpsertsUserDetails.UserDetails = dt;

                    exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS,UpdateZMPControlAcess() Assign value to UpsertsUserDetails class  - TokenData->", "[hidden]");

                    string json = JsonConvert.SerializeObject(oUpsertsUserDetails).ToString();

                    exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS, UpdateZMPControlAcess() ", "Active or Inactive user data converted in JSON");

                    exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS UpdateZMPControlAcess()", "Start strSelrarenPlusApiUrl Called ->" + SelrarenPlusApiUrl);
                    // create POST request and write POST data  
                    var httpRequest = (HttpWebRequest)WebRequest.Create(SelrarenPlusApiUrl);
                    // The first POST goes to the ZMPUserData endpoint; the OnGo endpoint is called
                    // only if this one echoes the token.
                    httpRequest.Referer = SelrarenPlusApiUrl;
                    httpRequest.ContentType = "application/json";
                    httpRequest.Method = "POST";
                    httpRequest.KeepAlive = true;
                    // The length is counted in bytes of the UTF-8 text that the writer below
                    // sends, without a byte order mark.
                    httpRequest.ContentLength = Encoding.UTF8.GetByteCount(json);

                    // Disposing the writer flushes the body and closes the request stream before
                    // GetResponse asks for the reply.
                    using (var streamWriter = httpRequest.GetRequestStream())
                    using (var textWriter = new StreamWriter(streamWriter, new UTF8Encoding(false)))
                    {
                        textWriter.Write(json);
                    }

                    // GetResponse throws WebException for an error status or a failed connection;
                    // that is not an OdbcException, so it propagates to btnUpdate_Click, which
                    // shows the error message.
                    var httpResponse = httpRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream() ?? Stream.Null))
                    {
                        var result1 = streamReader.ReadToEnd();
                        // Everything after the first colon is kept and any '}' at either end is
                        // trimmed, so {key:value} leaves value; with no colon, IndexOf gives -1
                        // and the whole body is kept.
                        string afterTokenValue = result1.Substring(result1.IndexOf(':') + 1);

                        responseMessage = afterTokenValue.Trim(new Char[] { '}' });
                        exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS, UpdateZMPControlAcess() - ResponseMessage against API Call - " + SelrarenPlusApiUrl, responseMessage);
                    }
                    exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS UpdateZMPControlAcess()", "End strSelrarenPlusApiUrl Called ->" + SelrarenPlusApiUrl);

                    // string.Equals compares ordinally, so letter case and any extra characters
                    // make the reply differ.
                    if (!string.IsNullOrEmpty(strHashValue) && strHashValue.Equals(responseMessage))
                    {
                        exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS UpdateZMPControlAcess()", "In if Condition UserACtivation page Token and Response from SelrarenPlusAPiUrl are same.");
                        responseMessage = string.Empty;
                        exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS UpdateZMPControlAcess()", "Start strSelrarenPlusOnGoApiUrl Called ->" + SelrarenPlusOnGoApiUrl);

                        // The same JSON body and token go to the OnGo endpoint, with the length
                        // recomputed the same way.
                        httpRequest = (HttpWebRequest)WebRequest.Create(SelrarenPlusOnGoApiUrl);
                        httpRequest.Referer = SelrarenPlusOnGoApiUrl;
                        httpRequest.ContentType = "application/json";
                        httpRequest.Method = "POST";
                        httpRequest.KeepAlive = true;
                        httpRequest.ContentLength = Encoding.UTF8.GetByteCount(json);

                        using (var streamWriter = httpRequest.GetRequestStream())
                        using (var textWriter = new StreamWriter(streamWriter, new UTF8Encoding(false)))
                        {
                            textWriter.Write(json);
                        }
                        httpResponse = httpRequest.GetResponse();
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream() ?? Stream.Null))
                        {
                            var result1 = streamReader.ReadToEnd();
                            string afterTokenValue = result1.Substring(result1.IndexOf(':') + 1);

                            responseMessage = afterTokenValue.Trim(new Char[] { '}' });
                            exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS, UpdateZMPControlAcess - ResponseMessage against API Call - " + SelrarenPlusOnGoApiUrl, responseMessage);
                        }
                        exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS UpdateZMPControlAcess()", "End strSelrarenPlusOnGoApiUrl Called ->" + SelrarenPlusOnGoApiUrl);

                        if (!string.IsNullOrEmpty(strHashValue) && strHashValue.Equals(responseMessage))
                        {
                            exp.WriteToLog("Info - SelsalixMiniPlusUserActivationMaster ASPX.CS UpdateZMPControlAcess()", "In if Condition UserACtivation page Token and Response from SelrarenPlusOnGoApiUrl are same.");
                         
                            // Reached only when both endpoints have returned the token.
                            return true;
                        }
                        else
                        {
                            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS, UpdateZMPControlAcess()  Error - Do check Log file against API Call - " + SelrarenPlusOnGoApiUrl, responseMessage);
                        }
                    }
                    else
                    {
                        exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS, UpdateZMPControlAcess()  Error - Do check Log file against API Call - " + SelrarenPlusApiUrl, responseMessage);
                    }

            }
            

            // Reached when the gate condition fails or either reply differs from the token.
            return false;
        }
        catch (OdbcException odbcex)
        {
            // Only ODBC errors are turned into false here.
            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS, UpdateZMPControlAcess() ", odbcex.ToString());
            return false;           
        }




    }


    /// <summary>
    /// Finds the row whose checkbox Text equals the sender's Text and writes its id into
    /// lblUpsertId with _1 for ticked or _0 for unticked, e.g. id 12 ticked gives 12_1. Only the
    /// first matching row is marked, and btnUpdate_Click only tests that this text is present.
    /// </summary>
    protected void ChckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox chk = (CheckBox)sender;

            foreach (DataGridItem Item in grdControl.Items)
            {
                CheckBox chkbox = (CheckBox)Item.FindControl("chkbox");
                Label lblID = (Label)Item.FindControl("lblID");
                Label lblUpsertId = (Label)Item.FindControl("lblUpsertId");

                if (chk.Text.ToString() == chkbox.Text.ToString()) //IT's clicked checkbox
                {
                    if (chk.Checked)
                    {
                        lblUpsertId.Text = lblID.Text.Trim() + "_1";
                        break;
                    }
                    else
                    {
                        lblUpsertId.Text = lblID.Text.Trim() + "_0";
                        break;
                    }
                }
            }
        }
        catch (OdbcException odbcex)
        {
            exp.WriteToLog("SelsalixMiniPlusUserActivationMaster ASPX.CS, ChckedChanged event", odbcex.ToString());

        }
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal; null stays null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }


   
	/// <summary>
	/// Shape of the JSON body: Json.NET uses the property names as keys, so renaming one changes
	/// what the services receive.
	/// </summary>
	public class UpsertsUserDetails
        {

            //Class to hold and serealize value
            public string TokenData { get; set; }
            public string CompanyAlias { get; set; }
            public string ParentId { get; set; }
            public DataTable UserDetails { get; set; }

        }
}
