/*
 * Shows the licence-type subgroups as a checkbox grid and keeps the selection in the SETTINGS row
 * OFFLICENCE. On the first load the grid is bound, and a checkbox is checked when its text matches
 * the alias of a stored id. On save the row is deleted and rewritten from the checked boxes. Both
 * handlers share the conn field that Page_Load creates again on every request. Each handler closes
 * it in finally if an exception left it open.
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

public partial class PremisesSelection : System.Web.UI.Page
{
    private OdbcConnection conn;
    private string connectionString;
    private string strCmd;
    private string strLicenceType;
    private string strLicType;
    Export exp = new Export ();
    DataSet oDS = new DataSet();
    GenClass objGen = new GenClass();
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        
        if(!this.Page.IsPostBack)
        {
            strLicType = objGen.getLabelName("LICENCETYPE");
            // The heading drops the last two characters of the label text; a label shorter than
            // two characters throws here, before the try.
            grdControl.Columns[0].HeaderText = "Select " + strLicType.Substring(0, strLicType.Length - 2);
            try
            {
                strCmd = "SELECT ID, ALIAS as NAME FROM SUBGROUPMASTER WHERE GROUPID='LICENCETYPE'";
                OdbcDataAdapter oda = new OdbcDataAdapter(strCmd, connectionString);
                // A timeout of 0 lets the fill wait without limit.
                oda.SelectCommand.CommandTimeout = 0;
                oda.Fill(oDS);
                grdControl.DataSource = oDS.Tables[0];
                grdControl.DataBind();
                conn.Open();
                OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'OFFLICENCE'", conn);
                object result = cmd.ExecuteScalar();

                if (result != null && result != DBNull.Value)
                {
                    strLicenceType = result.ToString();
                    // A stored value of the form 'A','B' loses its quotes and splits on the commas
                    // into the ids A and B.
                    strLicenceType = strLicenceType.Replace("'", "");
                    string[] splitLicenceType = strLicenceType.Split(',');
                    for (int i = 0; i < grdControl.Items.Count; i++)
                    {
                        foreach (DataRow dr in oDS.Tables[0].Rows)
                        {
                            // The checkbox is taken by position as the second control of each
                            // row's first cell, so the column template has to keep that layout.
                            CheckBox chk = (CheckBox)grdControl.Items[i].Cells[0].Controls[1];

                            for (int j = 0; j < splitLicenceType.Length; j++)
                            {
                                cmd = new OdbcCommand("SELECT ALIAS as NAME FROM SUBGROUPMASTER WHERE ID=?", conn);
                                cmd.Parameters.AddWithValue("@ID", splitLicenceType[j]);
                                // Each stored id is turned into its alias and compared with the
                                // checkbox text; an id with no matching row returns null, and
                                // ToString then throws into the catch.
                                strLicenceType = cmd.ExecuteScalar().ToString();
                                if (chk.Text == strLicenceType)
                                {
                                    chk.Checked = true;
                                }

                            }
                        }
                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("PremisesSelection: Page_Load", ex.ToString());
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
    }

    protected void btSave_Click(object sender, EventArgs e)
    {
        
        try
        {
            string strQueryValue = "INSERT INTO SETTINGS VALUES('OFFLICENCE','";
            string strOId = "";
            conn.Open();
            // The existing row is deleted before the new one is built, so when nothing is checked
            // no OFFLICENCE row remains.
            OdbcCommand cmd = new OdbcCommand("delete from settings where id like 'OFFLICENCE'", conn);
            cmd.ExecuteNonQuery();
            foreach (DataGridItem DGI in grdControl.Items)
            {
                CheckBox strLicType = (CheckBox)DGI.FindControl("chkbox");
                
                if (strLicType.Checked)
                {
                    cmd = new OdbcCommand("SELECT ID FROM SUBGROUPMASTER WHERE ALIAS=?", conn);
                    cmd.Parameters.AddWithValue("@ALIAS", strLicType.Text);
                    strOId = cmd.ExecuteScalar().ToString();
                    // Each checked id is wrapped in doubled quotes inside the SQL literal and
                    // followed by a comma.
                    strQueryValue = strQueryValue + "''" + strOId + "'',";
                }
            }
            // For ids A and B the text ends in ''B'',; removing the final two characters and
            // appending '') gives VALUES('OFFLICENCE','''A'',''B'''), whose second value is
            // 'A','B', the form Page_Load splits.
            strQueryValue = strQueryValue.Remove(strQueryValue.Length - 2, 2) + "'')";
            // strOId stays empty only when no box was checked, and the insert is then skipped.
            if (strOId != "")
            {
                cmd = new OdbcCommand(strQueryValue, conn);
                cmd.ExecuteNonQuery();
            }
            conn.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PremisesSelection: btnSave", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    
}
