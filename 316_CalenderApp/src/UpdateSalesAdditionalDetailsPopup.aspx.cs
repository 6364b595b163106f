/*
 * Popup that edits the hospital, surgeon and sales representative linked to one voucher. The
 * voucher id and the current three ids come from the query string; the dropdown lists come from
 * DataSets already stored in the session. On update, the row matching the old ids is deleted, the
 * old ids are logged and a row with the new selection is inserted, all scoped by the session's
 * DistributorId. After a successful update, the page clicks the opener's hidden button and closes
 * the popup.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Web;
using System.Configuration;

using System.Data.Odbc;
using System.Data.SqlClient;//For Connection Sql Server
using System.Data.OleDb;//For Connection with MS-Access
using System.Data.Sql;
using System.Drawing;

public partial class UpdateSalesAdditionalDetailsPopup : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    string strUserId = string.Empty;
    string query = string.Empty;
    string distributorId = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
        {
           
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string connectionStringSql = ConfigurationSettings.AppSettings["SqlConnectionString"];

            strUserId = (string)Session["UserId"];

            if (!Page.IsPostBack)
            {
                try
                {
                    

                    // The query-string lookup is case-insensitive, so "id" and "ID" read the same
                    // key; a missing key gives null, which is not "", so the dropdowns are still
                    // filled.
                    if (Request.QueryString["id"] != "")
                    {
                        // Encoded before display because the text comes straight from the URL.
                        lblVoucherName.Text = HttpUtility.HtmlEncode(Request.QueryString["ID"]);

                        getHospital();
                        getSalesRepresentative();
                        getSurgeon();

                    }

                }
                catch (Exception ex1) { }
            }
           
        }

        /// <summary>
        /// Binds the surgeon list, adds a placeholder at index 0 and preselects the current
        /// surgeon. A null SurgeonId leaves the placeholder selected; an id not in the list makes
        /// the setter throw, and that exception is swallowed.
        /// </summary>
        private void getSurgeon()
        {
            try
            {

                ddlSurgeonName.DataSource = (DataSet)Session["dsSurgeon"];
                ddlSurgeonName.DataValueField = "Id";
                ddlSurgeonName.DataTextField = "SurgeonName";
                ddlSurgeonName.DataBind();
                // The placeholder's text and value are both this string; btnUpdate_Click compares
                // against the same text.
                ddlSurgeonName.Items.Insert(0, "Select Surgeon");
                ddlSurgeonName.SelectedValue = Request.QueryString["SurgeonId"];

            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Same pattern as getSurgeon, for the sales representative list and the SalesRepId key.
        /// </summary>
        private void getSalesRepresentative()
        {
            try
            {

                ddlSalesRepName.DataSource = (DataSet)Session["dsSalesRep"];
                ddlSalesRepName.DataValueField = "Id";
                ddlSalesRepName.DataTextField = "Name";
                ddlSalesRepName.DataBind();
                ddlSalesRepName.Items.Insert(0, "Select Sales Representative");
                ddlSalesRepName.SelectedValue = Request.QueryString["SalesRepId"];

            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Same pattern as getSurgeon, for the hospital list and the HospitalId key.
        /// </summary>
        private void getHospital()
        {
            try
            {

                ddlHospitalName.DataSource = (DataSet)Session["dsHospital"];
                ddlHospitalName.DataValueField = "ID";
                ddlHospitalName.DataTextField = "party";
                ddlHospitalName.DataBind();
                ddlHospitalName.Items.Insert(0, "Select Hospital");
                ddlHospitalName.SelectedValue = Request.QueryString["HospitalId"];

            }
            catch (Exception ex) { }
        }
        protected void btnUpdate_Click(object sender, System.EventArgs e)
        {
            errLabel.Text = "";
            string PartyId = string.Empty;
            string PersonId = string.Empty;
            string SalesRepId = string.Empty;
            string partyType = string.Empty;
            // The voucher id from the URL identifies the row to replace.
            string VoucherNumber = Request.QueryString["ID"];

            try
            {
                // Selections still on the placeholder text leave their id empty.
                if (ddlHospitalName.SelectedItem.ToString() != "Select Hospital")
                {
                    PartyId = ddlHospitalName.SelectedValue.ToString();

                }

                if (ddlSalesRepName.SelectedItem.ToString() != "Select Sales Representative")
                {
                    SalesRepId = ddlSalesRepName.SelectedValue.ToString();

                }

                if (ddlSurgeonName.SelectedItem.ToString() != "Select Surgeon")
                {
                    PersonId = ddlSurgeonName.SelectedValue.ToString();

                }

                // All three selections are required; a missing one only shows a message.
                if (PartyId.ToString() !=string.Empty && PersonId.ToString() != string.Empty && SalesRepId.ToString() != string.Empty )
                {

                    // The delete uses the original ids from the query string, not the new
                    // selection, so the old row goes first. The three steps use separate
                    // connections with no transaction, so a failure after the delete leaves no row
                    // and no message.
                    DeleteData(VoucherNumber, Request.QueryString["HospitalId"], Request.QueryString["SurgeonId"], Request.QueryString["SalesRepId"]);
                    // The log keeps the values being replaced, stamped with the web server's local
                    // time.
                    InsertLogData(VoucherNumber, Request.QueryString["HospitalId"], Request.QueryString["SurgeonId"], Request.QueryString["SalesRepId"], (string)Session["UserId"], DateTime.Now);
                    InsertData(VoucherNumber, PartyId, PersonId, SalesRepId);

                        
                    errLabel.ForeColor = Color.Green;

                    errLabel.Text = "Record Updated Successfully.";
                }
                else
                {
                    errLabel.ForeColor = Color.Red;
                    errLabel.Text = "Select Record.";

                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Only a successful update writes the scripts that refresh the opener through its
                // btnHidden element and close the popup.
                if (errLabel.Text == "Record Updated Successfully.")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnHidden').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }

        /// <summary>
        /// A null parameter value counts as not supplied to SqlCommand, so null becomes an empty
        /// string. This applies to a missing session or query-string value too.
        /// </summary>
        private static object ParamValue(object value)
        {
            return value ?? string.Empty;
        }

        private void InsertData(string VoucherNumber, string HospitalId, string SurgeonId, string SalesRepId)
        {
            string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
            // No column list is given, so the five values must match the table's column order.
            query = "Insert into SALESADDITIONALDETAILS values(@DistributorId,@VoucherNumber,@HospitalId,@SurgeonId,@SalesRepId)";


            using (SqlConnection sqlConn = new SqlConnection(connectionString))
            {
                sqlConn.Open();
                using (SqlCommand sqlTrans = new SqlCommand(query, sqlConn))
                {
                    sqlTrans.Parameters.AddWithValue("@DistributorId", ParamValue((string)Session["DistributorId"]));
                    sqlTrans.Parameters.AddWithValue("@VoucherNumber", ParamValue(VoucherNumber));
                    sqlTrans.Parameters.AddWithValue("@HospitalId", ParamValue(HospitalId));
                    sqlTrans.Parameters.AddWithValue("@SurgeonId", ParamValue(SurgeonId));
                    sqlTrans.Parameters.AddWithValue("@SalesRepId", ParamValue(SalesRepId));
                    sqlTrans.ExecuteNonQuery();
                }
            }
        }

        private void InsertLogData(string VoucherNumber, string HospitalId, string SurgeonId, string SalesRepId, string UserId, DateTime DateTimeStamp)
        {
            string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

            // Seven positional values: the five link fields, then the session user and the
            // timestamp as text.
            query = "Insert into SALESADDITIONALDETAILSLOG values(@DistributorId,@VoucherNumber,@HospitalId,@SurgeonId,@SalesRepId,@UserId,@DateTimeStamp)";


            using (SqlConnection sqlConn = new SqlConnection(connectionString))
            {
                sqlConn.Open();
                using (SqlCommand sqlTrans = new SqlCommand(query, sqlConn))
                {
                    sqlTrans.Parameters.AddWithValue("@DistributorId", ParamValue((string)Session["DistributorId"]));
                    sqlTrans.Parameters.AddWithValue("@VoucherNumber", ParamValue(VoucherNumber));
                    sqlTrans.Parameters.AddWithValue("@HospitalId", ParamValue(HospitalId));
                    sqlTrans.Parameters.AddWithValue("@SurgeonId", ParamValue(SurgeonId));
                    sqlTrans.Parameters.AddWithValue("@SalesRepId", ParamValue(SalesRepId));
                    sqlTrans.Parameters.AddWithValue("@UserId", ParamValue((string)Session["UserId"]));
                    // Stored as text in the current culture's default date and time format.
                    sqlTrans.Parameters.AddWithValue("@DateTimeStamp", DateTimeStamp.ToString());
                    sqlTrans.ExecuteNonQuery();
                }
            }
        }

        private void DeleteData(string VoucherNumber, string HospitalId, string SurgeonId, string SalesRepId)
        {
            string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

            // All five values must match; if none do, nothing is deleted and the insert still adds
            // the new row.
            query = "DELETE dbo.SALESADDITIONALDETAILS where DistributorId = @DistributorId and VoucherNumber = @VoucherNumber and HospitalId = @HospitalId and SurgeonId = @SurgeonId and SalesRepId = @SalesRepId";


            using (SqlConnection sqlConn = new SqlConnection(connectionString))
            {
                sqlConn.Open();
                using (SqlCommand sqlTrans = new SqlCommand(query, sqlConn))
                {
                    sqlTrans.Parameters.AddWithValue("@DistributorId", ParamValue((string)Session["DistributorId"]));
                    sqlTrans.Parameters.AddWithValue("@VoucherNumber", ParamValue(VoucherNumber));
                    sqlTrans.Parameters.AddWithValue("@HospitalId", ParamValue(HospitalId));
                    sqlTrans.Parameters.AddWithValue("@SurgeonId", ParamValue(SurgeonId));
                    sqlTrans.Parameters.AddWithValue("@SalesRepId", ParamValue(SalesRepId));
                    sqlTrans.ExecuteNonQuery();
                }
            }

        }
    protected void btnCancel_Click(object sender, System.EventArgs e)
    {
        // Closes the popup on the client side without any database change.
        Response.Write("<script language='javascript'> {self.close();} </script>");

        Session.Remove("valuesBeforeOperation");

    }
}
