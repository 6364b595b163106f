/*
 * Shows every SUBGROUPMASTER row whose GROUPID is LICENCETYPE as a checkbox in grdControl and
 * keeps the ticked ones as a single SETTINGS row with id OFFLICENCE. On the first load the stored
 * comma-separated list of quoted ids is split, and each id is looked up back to its alias to tick
 * the matching checkbox. On save the reverse runs: each ticked checkbox text is looked up to its
 * id, and the ids are joined in the same quoted form so the next load can parse them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;


public partial class PremisesSelection : System.Web.UI.Page
{
    Export exp = new Export();
    private String connectionString;
    GenClass objGen = new GenClass();
    DataSet oDS = new DataSet();
    private OdbcConnection conn;
    string strCmd;
    string strLicenceType;
    string strLicType;
 
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        if (!Page.IsPostBack)
        {
            strLicType = objGen.getLabelName("LICENCETYPE");
            // Drops the last two characters of the label before prefixing Select. A label shorter
            // than two characters makes Substring throw, and because this line is outside the try
            // block that error is not logged here.
            grdControl.Columns[0].HeaderText = "Select "+ strLicType.Substring(0,strLicType.Length-2) ;
            try
            {
                strCmd = "SELECT ID, ALIAS as NAME FROM SUBGROUPMASTER WHERE GROUPID='LICENCETYPE'";
                OdbcDataAdapter adapter = new OdbcDataAdapter(strCmd, connectionString);
                adapter.SelectCommand.CommandTimeout = 0;
                adapter.Fill(oDS);
                grdControl.DataSource = oDS.Tables[0];
                grdControl.DataBind();
                conn.Open();
                OdbcCommand cmd;
                
                cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID = 'OFFLICENCE'", conn);
                object objExec = cmd.ExecuteScalar();
                if (objExec != null && objExec!=System.DBNull.Value )
                {
                    strLicenceType = objExec.ToString();

                    // The stored value has the form 'A','B', as written by btSave_Click. Removing
                    // the quotes and splitting on commas gives the ids A and B.
                    strLicenceType = strLicenceType.Replace("'","");
                    string[] ss = strLicenceType.Split(new char[]{','});
                                          
                    for (int i = 0; i < grdControl.Items.Count; i++)
                    {
                        foreach (DataRow dr in oDS.Tables[0].Rows)
                        {
                            CheckBox bx;
                            // The checkbox is the second control in the row's first cell, and its
                            // text is compared with the aliases looked up below.
                            bx = (CheckBox)grdControl.Items[i].Cells[0].Controls[1];
                            for (int j = 0; j < ss.Length; j++)
                            {
                                cmd = new OdbcCommand("SELECT ALIAS as NAME FROM SUBGROUPMASTER WHERE ID=?", conn);
                                cmd.Parameters.AddWithValue("?", ss[j]);
                                // Maps a stored id back to its alias. An id with no SUBGROUPMASTER
                                // row makes ExecuteScalar return null; the exception this raises
                                // ends the loops and is logged by the catch below.
                                strLicenceType = cmd.ExecuteScalar().ToString();
                                if (bx.Text == strLicenceType)
                                {
                                    bx.Checked = true;
                                }
                            }
                        }
                    }                    
                }
                conn.Close();
            }
            catch (Exception exc)
            {
                exp.WriteToLog("PremisesSelection: Page_Load", exc.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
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
            strCmd = "INSERT INTO SETTINGS VALUES('OFFLICENCE',?)";
            string strValue="";
            string strIds = "";
            
            conn.Open();
            // Removes any earlier OFFLICENCE row first so the insert below replaces it. With no
            // wildcard in the pattern, LIKE matches that id exactly.
            OdbcCommand cmd = new OdbcCommand("delete from settings where id like 'OFFLICENCE'", conn);
            cmd.ExecuteNonQuery();
            foreach (DataGridItem dgItem in grdControl.Items)
            {
                CheckBox bx = (CheckBox)dgItem.FindControl("chkbox");
                if (bx.Checked)
                {
                    cmd = new OdbcCommand("SELECT ID FROM SUBGROUPMASTER WHERE ALIAS=?", conn);
                    cmd.Parameters.AddWithValue("?", bx.Text);
                    strValue = cmd.ExecuteScalar().ToString();
                    // Builds the quoted list with a trailing comma: ids 3 and 7 give '3','7', and
                    // the comma after the last id is removed before the insert.
                    strIds = strIds + "'" + strValue + "',";
                }
          
            }
            // strValue stays empty when no box is ticked, so nothing is inserted and the setting
            // stays deleted.
            if (strValue != "")
            {
                cmd = new OdbcCommand(strCmd, conn);
                cmd.Parameters.AddWithValue("?", strIds.Remove(strIds.Length - 1, 1));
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
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }   
}
