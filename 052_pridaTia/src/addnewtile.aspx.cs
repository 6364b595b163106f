/*
 * Lets a user add, edit or delete one CONTROLMASTER row shown as a menu tile, with its parent
 * picked through two cascading dropdowns, a colour from a dropdown and an optional image saved
 * under App_Themes/MetroStyle. Page_Load runs checkAccess first, and every handler returns at once
 * when it has set isAccessDenied. On the first request the dropdowns are filled; an Id query
 * string then loads that row into the controls and switches the main button to "Update". The
 * session keys "OldMenuId", "MainMenuId" and "imagename" carry the loaded row's data from that
 * request to later postbacks. Saving goes through the stored procedure pr_AddNewMenu_Update,
 * deleting runs in one ODBC transaction, and both end by writing a script that closes the browser
 * window.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Profile;
using System.Web.DynamicData;
using System.Web.ApplicationServices;
using System.IO;

namespace pridaTia
{
    public partial class AddNewTile : System.Web.UI.Page
    {
        GenClass objGen = new GenClass();
        Export objEx = new Export();
        string strQuery = string.Empty;
        string strMainMenuId = string.Empty;
        /// <summary>
        /// Filled by btnUpdate_Click with a comma-joined list of every main_menu_id that already
        /// uses the typed page name, e.g. "12,40".
        /// </summary>
        string strOldMainMenuId = string.Empty;
        #region "Declaration"

        string strOldMenuId = string.Empty;
        private OdbcConnection conn;
        OdbcCommand cmd;
        string strSubMenu = string.Empty;
        OdbcConnection con;
        OdbcCommand cm;
        private OdbcCommand cmdUrl;
        /// <summary>
        /// Set by CheckAlias to the number of rows that already use the typed alias under the
        /// selected tile.
        /// </summary>
        int intAliasCount;
        string strConn = string.Empty;
        Export exp = new Export();
        OdbcCommand cmdDelete = new OdbcCommand();

        /// <summary>
        /// Convert.ToBoolean turns a missing setting (null) into false. The value only chooses
        /// which login page checkAccess redirects to after an exception.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        protected string resultMessage = string.Empty;
        string strIsFavourite = string.Empty;

        #endregion

        /// <summary>
        /// Runs during control Init, so ucId.Redirect is called before Page_Load and before
        /// checkAccess.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// A new page instance is built for each request, so this starts false every time. Only
        /// checkAccess's denial branch sets it, and each handler checks it because ASP.NET still
        /// raises postback events after Page_Load returns.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {

            // Must come first: the connection setup and binding below are skipped when access is
            // denied.
            checkAccess();
            if (isAccessDenied)
            {
                return;
            }
            strConn = ConfigurationManager.AppSettings["connectionstring"].ToString();

            // Created on every request, postbacks included, but not opened here.
            // PageloadNewCondition and btnDelete_Click open this instance later in the same
            // request.
            conn = new OdbcConnection(strConn);

            try
            {
                if (!IsPostBack)
                {
                    lblMode.Text = this.btnUpdate.Text;
                    // Top-level tiles are rows with an empty url whose parent is the row for
                    // AdvancedOptions.aspx with MenuId '00.00' and Main_Menu_Id 0. The tile's
                    // MenuId becomes the item value.
                    strQuery = "Select MenuId,Name from ControlMaster where url='' and Main_Menu_Id =(select Id from CONTROLMASTER where Url = 'AdvancedOptions.aspx' and MenuId = '00.00' and Main_Menu_Id = 0) order by name";
                    ddlTile.DataSource = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                    ddlTile.DataTextField = "Name";
                    ddlTile.DataValueField = "MenuId";
                    ddlTile.DataBind();
                    // A placeholder at index 0 works as "nothing chosen"; the SelectedIndex == 0
                    // checks elsewhere rely on it.
                    ddlTile.Items.Insert(0, "Select Menu");

                    // The sub-menu list holds only its placeholder until a tile is picked and
                    // BindddlTile fills it.
                    ddlSubMenu.Items.Insert(0, "Select Menu");

                    BindDropDown();
                    // An Id in the query string means edit mode. Without it the page adds a new
                    // row, and there is nothing to delete.
                    if (Request.QueryString["Id"] != null && !string.IsNullOrEmpty(Request.QueryString["Id"]))
                    {
                        Pageloadconditions();

                    }
                    else
                    {
                        btnDelete.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                objEx.WriteToLog("Page_Load", ex.StackTrace.ToString());
                lblErr.Text = ex.StackTrace.ToString();
            }
        }

        /// <summary>
        /// Checks the name against the chosen parent, refuses to move a page that has master
        /// children, then calls Insert or Update depending on the button text and closes the
        /// window.
        /// </summary>
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblErr.Text = "";

            bool IsPageNameExists = false;
            string newMenuId;
            string oldMainMenuId = string.Empty;
            bool blnIsMasterPage = false;
            OdbcCommand cmd = null;
            // Reset so that the validation block below runs only when the current request's query
            // finds the name.
            strOldMainMenuId = "";

            try
            {

                // FOR XML PATH joins the distinct parent ids of rows with this exact name as
                // ",12,40", and STUFF removes the first character, giving "12,40". When no row has
                // the name, the result is empty and the validation block is skipped.
                string query = "select stuff((select distinct ','+ cast(main_menu_id as varchar(5)) from CONTROLMASTER where name='" + this.txtPageName.Text.ToString().Replace("'", "''") + "' for xml path('')),1,1,'')";

                strOldMainMenuId = Convert.ToString(objGen.ReturnScaler(strConn, query));


                //MenuId is combination of main menu id and sub menu id according to that where condition is written in the stored procedure.
                if (ddlSubMenu.SelectedIndex == 0)
                {
                    newMenuId = ddlTile.SelectedItem.Value;
                }
                else
                {
                    newMenuId = ddlSubMenu.SelectedItem.Value;
                }

                // Validation runs only when the page name already exists somewhere. A brand-new
                // name goes straight to Insert or Update.
                if (!string.IsNullOrEmpty(strOldMainMenuId))
                {
                    conn = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"].ToString());
                    conn.Open();

                    #region Validation


                    string newMainMenuId = string.Empty;
                    string oldMainMenuName = string.Empty;

                    // Turns the chosen MenuId into that row's numeric Id, the same kind of value
                    // held in strOldMainMenuId. If no row matches, newMainMenuId stays empty and
                    // cannot match any entry.
                    string mainMenuquery = "select cast(id as int) from controlmaster where menuid=?";

                    cmd = new OdbcCommand(mainMenuquery, conn);
                    cmd.Parameters.Add(new OdbcParameter("menuid", OdbcType.VarChar)).Value = newMenuId;
                    object mainMenureturnValue = cmd.ExecuteScalar();

                    if (mainMenureturnValue != null && mainMenureturnValue != DBNull.Value)
                    {
                        newMainMenuId = mainMenureturnValue.ToString();
                    }



                    // Flags a duplicate only in Add mode and only when the name already sits under
                    // the same parent. Update never reports a duplicate here.
                    IsPageNameExists = checkPageNameExists(strOldMainMenuId, newMainMenuId, btnUpdate.Text);





                    // Finds the name of the current record's parent. This lookup needs the
                    // query-string Id, so in Add mode oldMainMenuName stays empty.
                    string oldName = "select name from controlmaster where id in(select main_menu_id from controlmaster where id=?)";

                    cmd = new OdbcCommand(oldName, conn);

                    string strId = Request.QueryString["Id"];

                    if (!string.IsNullOrEmpty(strId))
                    {
                        cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strId;
                        object returnValue = cmd.ExecuteScalar();

                        if (returnValue != null && returnValue != DBNull.Value)
                        {
                            oldMainMenuName = returnValue.ToString();
                        }
                    }



                    conn.Close();





                    // Applies only when the record currently sits under a parent named "masters"
                    // (any case). Example: newMenuId "03.02.01" gives "03.02", and LIKE
                    // '03.02.__%' counts rows whose MenuId starts with "03.02." followed by at
                    // least two characters, with Main_Menu_Id 0 and Selected 0. Any such row
                    // blocks the save. An id shorter than five characters makes Substring throw
                    // into the catch.
                    if (!string.IsNullOrEmpty(oldMainMenuName) && oldMainMenuName.ToLower() == "masters")
                    {
                        oldMainMenuId = newMenuId.Substring(0, 5);
                        string query1 = "select count(*) from controlmaster  where menuid like '" + oldMainMenuId.Replace("'", "''") + ".__%' and Main_Menu_Id=0 and Selected=0 ";

                        int count = Convert.ToInt32(objGen.ReturnScaler(strConn, query1));
                        if (count > 0)
                        {
                            blnIsMasterPage = true;
                        }



                    }

                    #endregion
                }
                //If Statement for Master Page
                if (blnIsMasterPage == false)
                {
                    //Case is used when New Menu is going to ADD

                    if (!IsPageNameExists)
                    {
                        // The button text decides the mode. Pageloadconditions sets it to "Update"
                        // on the first request, and Button.Text keeps that value across postbacks
                        // through ViewState.
                        if (btnUpdate.Text == "Add")
                        {
                            Insert(newMenuId);
                        }
                        //Case is used when New Menu is going to UPDATE
                        else
                            if (btnUpdate.Text == "Update")
                        {
                            Update(newMenuId);
                        }
                        ClearControls();
                        if (btnUpdate.Text == "Update")
                        {
                            lblMsg.Text = "Menu details Update Successfuly..";
                        }
                        if (btnUpdate.Text == "Add")
                        {
                            lblMsg.Text = "Menu added successfuly..";
                        }
                        // Clears the session image name and writes the window-close script, so the
                        // message set just above is seen only if the window stays open. The null
                        // arguments are fine because btnCancel_Click does not use them.
                        btnCancel_Click(null, null);
                    }
                    else
                    {
                        lblErr.Text = "PageName already exits..";
                    }
                }
                else
                {
                    lblErr.Text = "Can not move master page..";
                }
            }
            catch (Exception ex)
            {
                objEx.WriteToLog("btnUpdate_Click", ex.StackTrace.ToString());
                lblErr.Text = ex.StackTrace.ToString();
            }
        }

        /// <summary>
        /// Splits the comma list and looks for an exact string match with the new parent Id.
        /// Example: ("12,40", "40", "Add") returns true; ("12,40", "40", "Update") returns false,
        /// because the operation is compared in upper case against "ADD".
        /// </summary>
        private static bool checkPageNameExists(string oldMainMaiuId, string newMainMenuId, string opertaionType)
        {
            bool isPageAdded = false;


            string[] splittedOldMainMenuId = oldMainMaiuId.Split(',');

            foreach (string strOldMenu in splittedOldMainMenuId)
            {
                if (strOldMenu == newMainMenuId && opertaionType.ToUpper() == "ADD")
                {
                    isPageAdded = true;
                    break;
                }
            }
            return isPageAdded;
        }


        protected void ddlTile_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            strMainMenuId = (string)Session["MainMenuId"];
            // Rebinding resets ddlSubMenu, so any earlier sub-menu choice is lost when the tile
            // changes.
            BindddlTile();
        }

        public void BindddlTile()
        {
            string strValue = ddlTile.SelectedValue.ToString();
            try
            {
                // Example: tile value "03.00" lists the rows whose Main_Menu_Id equals the Id of
                // the row with MenuId '03.00'. Quotes are doubled because the value is
                // concatenated into the SQL text.
                strQuery = "select Name,MenuId from CONTROLMASTER where Main_Menu_Id =(select CAST(Id as int) from CONTROLMASTER where MenuId='" + strValue.Replace("'", "''") + "') order by name";

                ddlSubMenu.DataSource = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                ddlSubMenu.DataTextField = "Name";
                ddlSubMenu.DataValueField = "MenuId";
                ddlSubMenu.DataBind();
                ddlSubMenu.Items.Insert(0, "Select Menu");
            }
            catch (Exception ex)
            {
                objEx.WriteToLog("BindddlTile", ex.StackTrace.ToString());
                lblErr.Text = ex.StackTrace.ToString();
            }
        }
        public void BindDropDown()
        {
            // Offers only colours already stored on some row. Each value is an "r,g,b" text that
            // both ddlColorTile_SelectedIndexChanged and HandleTileColor split on commas.
            strQuery = "select distinct TILE_COLOR from CONTROLMASTER where TILE_COLOR <>'' and TILE_COLOR is not null";
            ddlColorTile.DataSource = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
            ddlColorTile.DataTextField = "TILE_COLOR";
            ddlColorTile.DataValueField = "TILE_COLOR";
            ddlColorTile.DataBind();
            ddlColorTile.Items.Insert(0, "Select Color");
        }

        /// <summary>
        /// Resets the text inputs and the three dropdowns to their placeholders at index 0. The
        /// uploaded image and the colour preview are left as they are.
        /// </summary>
        public void ClearControls()
        {
            txtPageName.Text = "";
            txtPageAlias.Text = "";
            txtMenuDesc.Text = "";
            txtUrl.Text = "";
            ddlTile.SelectedIndex = 0;
            ddlSubMenu.SelectedIndex = 0;
            ddlColorTile.SelectedIndex = 0;
            chkIsOperationsRights.Checked = false;

        }
        /// <summary>
        /// CheckName and CheckAlias only write to lblErr here; their return values are not used, so
        /// the result depends only on whether a tile is selected.
        /// </summary>
        public bool Validation()
        {
            CheckName();
            CheckAlias();

            if (ddlTile.SelectedIndex == 0)
            {
                lblMsg.Text = "Please select Menu";
                return false;
            }
            return true;
        }

        protected void ddlColorTile_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Example: "0,120,215" splits into three parts and becomes Color.FromArgb(0, 120,
            // 215). Each part must parse as an integer from 0 to 255 for Convert.ToInt32 and
            // FromArgb to accept it. The placeholder or any other part count clears the preview.
            string color = ddlColorTile.SelectedItem.ToString();
            string[] color1 = color.Split(',');
            if (color1[0].ToString() != "Select Color")
            {

                if (color1.Length.Equals(3))
                    txtSelectedColor.BackColor = System.Drawing.Color.FromArgb(Convert.ToInt32(color1[0]), Convert.ToInt32(color1[1]), Convert.ToInt32(color1[2]));
                else
                    txtSelectedColor.BackColor = System.Drawing.Color.Empty;
            }
            else
            {
                txtSelectedColor.BackColor = System.Drawing.Color.Empty;

            }

        }

        /// <summary>
        /// Removes the stored image file, looks up the parent name, then deletes the row, any
        /// master children and its access rights in one transaction before closing the window.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcTransaction tran = null;
            string menuId = string.Empty;
            strOldMenuId = string.Empty;
            string mainMenuName = string.Empty;
            OdbcCommand cmdSelect = null;
            try
            {
                // The file is removed before the database work and outside the transaction, so a
                // rollback below does not bring it back.
                saveFolderPath = Server.MapPath("~/App_Themes/MetroStyle");
                if (Session["imagename"] != null)
                {
                    imagename = Session["imagename"].ToString();
                    DeleteImage(imagename, saveFolderPath);
                }
                // Set by PageloadNewCondition on the first request; it supplies the menu-id prefix
                // for the child delete.
                strOldMenuId = (string)Session["OldMenuId"];

                // Uses the connection Page_Load created for this request.
                conn.Open();

                #region ValidateForMasterTypePage

                // Read before BeginTransaction, so the parent name is known before the deletes
                // start.
                string checkMainMenuIdFromId = "select name from controlmaster where id in(select main_menu_id from controlmaster where id=?)";

                cmdSelect = new OdbcCommand(checkMainMenuIdFromId, conn);
                cmdSelect.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = Request.QueryString["Id"].ToString();
                object returnValue = cmdSelect.ExecuteScalar();

                if (returnValue != null && returnValue != DBNull.Value)
                {
                    mainMenuName = returnValue.ToString();
                }

                #endregion

                // Once a local transaction is pending, each OdbcCommand on this connection has to
                // be given it, so every delete below passes tran.
                tran = conn.BeginTransaction();
                cmdDelete = new OdbcCommand();

                var strDelete = "Delete from CONTROLMASTER Where Id = ?";

                cmdDelete = new OdbcCommand(strDelete, conn, tran);
                cmdDelete.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["id"];
                cmdDelete.ExecuteNonQuery();


                // Example: strOldMenuId "03.02.01" gives "03.02" and the pattern "03.02.__". With
                // no trailing %, this matches only ids of exactly that prefix plus two characters,
                // unlike the check in btnUpdate_Click. It applies only when the parent is named
                // "master" (any case).
                if (!string.IsNullOrEmpty(mainMenuName) && mainMenuName.ToLower() == "master")
                {
                    menuId = strOldMenuId.Substring(0, 5);

                    if (!string.IsNullOrEmpty(menuId))
                    {
                        string childCountqry = "DELETE FROM controlmaster WHERE menuid LIKE ? AND Main_Menu_Id = 0 AND Selected = 0";
                        OdbcCommand cmd = new OdbcCommand(childCountqry, conn);
                        // A CommandTimeout of 0 lets this delete run with no time limit.
                        cmd.CommandTimeout = 0;
                        cmd.Transaction = tran;
                        cmd.Parameters.Add(new OdbcParameter("menuid", OdbcType.VarChar)).Value = menuId + ".__";

                        cmd.ExecuteNonQuery();

                    }


                }





                // The access-rights rows are keyed by the control's Id. They go in the same
                // transaction, so Commit applies all deletes together and a failure undoes all of
                // them.
                strDelete = "Delete from CONTROLACCESSRIGHTS Where ControlId = ?";

                cmdDelete = new OdbcCommand(strDelete, conn, tran);
                cmdDelete.Parameters.Add(new OdbcParameter("ControlId", OdbcType.VarChar)).Value = Request.QueryString["id"];
                cmdDelete.ExecuteNonQuery();
                tran.Commit();

                btnCancel_Click(null, null);
            }
            catch (Exception ex)
            {
                // tran is still null if the failure came before BeginTransaction, for example in
                // the parent lookup; then there is nothing to roll back.
                if (tran != null)
                {
                    tran.Rollback();
                }

                objEx.WriteToLog("Delete Records", ex.StackTrace.ToString());
                lblMsg.Text = ex.StackTrace.ToString();
            }
            finally
            {
                // Runs on success and on failure. Closing an ADO.NET connection that is already
                // closed does not throw.
                conn.Close();
            }
        }
        /// <summary>
        /// Shared exit path for Cancel, a successful save and a successful delete: forgets the
        /// session image name and writes a script that closes the browser window.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["imagename"] = null;
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }


        /// <summary>
        /// Saves an uploaded image and records its stored name in the imagename field, which Insert
        /// and Update read. The returned status text is not used by any caller. When no file is
        /// posted, imagename keeps its previous value; a rejected or failed upload leaves it as an
        /// empty string.
        /// </summary>
        public string fileUploadControl(FileUpload fileUploadControl, string saveFolderPath)
        {
            if (fileUploadControl.HasFile)
            {
                try
                {
                    imagename = string.Empty;
                    string originalFileName = Path.GetFileName(fileUploadControl.FileName);
                    // GetMimeMapping looks only at the file extension. Example: "logo.png" maps to
                    // "image/png" and is accepted, while "notes.pdf" is rejected.
                    if (!MimeMapping.GetMimeMapping(originalFileName).StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                    {
                        exp.WriteToLog("fileUploadControl", "File type not allowed: " + originalFileName);
                        return "Error: File type not allowed.";
                    }
                    // Prefixing a "dd-MMM-yyyyHHmmss" timestamp keeps uploads with the same
                    // original name from overwriting each other, unless two arrive within the same
                    // second.
                    string uniqueFileName = DateTime.Now.ToString("dd-MMM-yyyyHHmmss") + "_" + originalFileName;
                    string saveLocation = Path.Combine(saveFolderPath, uniqueFileName);
                    fileUploadControl.SaveAs(saveLocation);
                    imagename = uniqueFileName;
                    return "File uploaded successfully: " + uniqueFileName;
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("fileUploadControl", ex.StackTrace.ToString());
                    return "Error: " + ex.Message;
                }
            }
            else
            {
                exp.WriteToLog("fileUploadControl", "No file selected!");
                return "No file selected!";
            }
        }
        /// <summary>
        /// Deletes one file from the image folder and reports the outcome as text. A null imageName
        /// makes Path.Combine throw, and the catch turns that into an "Error:" string instead of
        /// raising it.
        /// </summary>
        public string DeleteImage(string imageName, string folderPath)
        {
            try
            {
                string fullPath = Path.Combine(folderPath, imageName);

                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                    exp.WriteToLog("DeleteImage", "Image deleted successfully");
                    return "Image deleted successfully.";
                }
                else
                {
                    exp.WriteToLog("DeleteImage", "Image not found.");
                    return "Image not found.";

                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DeleteImage", ex.StackTrace.ToString());


                return "Error: " + ex.Message;
            }
        }
        /// <summary>
        /// Grants access when the logged-in user has a CONTROLACCESSRIGHTS row for this page's
        /// control, or when the page URL is not registered in CONTROLMASTER at all. Otherwise it
        /// redirects to Menu.aspx and sets isAccessDenied. Any exception sends the user to the
        /// login page selected by IsOktaLogin.
        /// </summary>
        private void checkAccess()
        {
            try
            {
                con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                // Slashes are stripped to match the stored Url. Example: "/AddNewTile.aspx"
                // becomes "AddNewTile.aspx", and "/app/AddNewTile.aspx" becomes
                // "appAddNewTile.aspx".
                string strUrl = HttpContext.Current.Request.FilePath;
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                string strcm = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(strcm, con);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

                // Either the user holds a right on this page, or cmdUrl finds no CONTROLMASTER row
                // for the URL, which leaves the page open to anyone who reaches this point.
                if ((cm.ExecuteScalar() != null) || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User have access rights");
                }
                else
                {
                    // Passes false so the request is not aborted mid-method. CompleteRequest then
                    // skips the rest of the pipeline; the log line below still runs, then the
                    // return leaves checkAccess, and Page_Load and the page's handlers return at
                    // once on isAccessDenied.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    con.Close();
                    return;
                }
                con.Close();

                exp.WriteToLog("AddNewTile.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }

                exp.WriteToLog("AddNewTile.aspx.cs :Page Load ", ex.ToString());
            }
        }

        /// <summary>
        /// Counts rows with the same name anywhere under the selected tile's branch. Example: tile
        /// "03.00" gives prefix "03" and LIKE '03.%', so sub-menus of 03 count too. Returns false
        /// and sets lblErr on any match.
        /// </summary>
        public bool CheckName()
        {
            strQuery = string.Empty;
            string strMainSubMenuId = ddlTile.SelectedValue.ToString();
            string[] strMenuId = strMainSubMenuId.Split('.');
            strQuery = "select count(name) from CONTROLMASTER where menuid like '" + strMenuId[0].ToString().Replace("'", "''") + ".%' and name='" + txtPageName.Text.ToString().Replace("'", "''") + "'";

            int Count = Convert.ToInt32(objGen.ReturnScaler(strConn, strQuery));
            if (Count != 0)
            {
                lblErr.Text = "PageName already exits";
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Works like CheckName but compares the alias, keeping the count in intAliasCount.
        /// </summary>
        public bool CheckAlias()
        {
            strQuery = string.Empty;
            string strMainSubMenuId = ddlTile.SelectedValue.ToString();
            string[] strMenuId = strMainSubMenuId.Split('.');
            strQuery = "select count(name) from CONTROLMASTER where menuid like '" + strMenuId[0].ToString().Replace("'", "''") + ".%' and alias='" + txtPageAlias.Text.ToString().Replace("'", "''") + "'";

            intAliasCount = Convert.ToInt32(objGen.ReturnScaler(strConn, strQuery));
            if (intAliasCount != 0)
            {
                lblErr.Text = "Page Alias already exits";
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Both are set per request: saveFolderPath just before any file work, and imagename by
        /// fileUploadControl or from Session["imagename"].
        /// </summary>
        protected string saveFolderPath;
        private string imagename;
        /// <summary>
        /// Uploads any chosen image first so that imagename is set, then calls the stored procedure
        /// with IsUpdate false.
        /// </summary>
        public void Insert(string strMenuId)
        {
            conn = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"].ToString());

            OdbcCommand conCmd1 = null;

            saveFolderPath = Server.MapPath("~/App_Themes/MetroStyle");
            fileUploadControl(ImgUpload, saveFolderPath);

            // ODBC binds parameters by position, not by name, so the twelve Parameters.Add calls
            // below must stay in the same order as the placeholders in this exec text.
            strQuery = "exec [pr_AddNewMenu_Update] @Pagename=?,@PageAlias=?,@ParentMenuID=?,@isfavMenu=?,@menuDesc=?,@menuImage=?,@IsUpdate=?,@Id=?,@TileColor=?,@Url=?,@IsOperationsRights=?,@OldMenuId=?";
            conCmd1 = new OdbcCommand();
            conn.Open();
            conCmd1.Connection = conn;
            conCmd1.CommandText = strQuery;
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtPageName.Text;
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtPageAlias.Text;
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strMenuId;
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.Bit)).Value = chkIsFavourite.Checked;
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtMenuDesc.Text.ToString();
            // With no successful upload in this request, imagename is still null and the procedure
            // gets DBNull. A rejected file leaves an empty string, which is sent as text.
            if (imagename != null)
            {
                conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = imagename.ToString();
            }
            else
            {
                conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = DBNull.Value;
            }
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.Bit)).Value = false;
            // Id is absent or empty in Add mode; it is then passed as empty text.
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = Request.QueryString["Id"] ?? "";
            // ListItem.ToString returns the item text, so the placeholder text "Select Color" is
            // sent when no colour is chosen.
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlColorTile.SelectedItem.ToString();
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtUrl.Text.ToString();
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.Bit)).Value = chkIsOperationsRights.Checked;
            // Insert never reads Session["OldMenuId"], so this sends the field's value for the
            // request, which is empty in Add mode.
            conCmd1.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strOldMenuId;
            conCmd1.ExecuteNonQuery();
            conn.Close();
            // Clears the session image name so that a later Cancel or Delete in this session does
            // not reuse it.
            Session["imagename"] = null;

        }


        /// <summary>
        /// Works out the image first. A new upload deletes the previously stored file and saves the
        /// new one; otherwise the name loaded into the session is kept, or null is sent when there
        /// was none. It then calls the same procedure as Insert with IsUpdate true.
        /// </summary>
        public void Update(string strMenuId)
        {
            conn = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"].ToString());

            OdbcCommand conCmd = null;
            if (ImgUpload.FileName != "")
            {
                if (Session["imagename"] != null)
                {
                    imagename = Session["imagename"].ToString();
                }
                else
                {
                    imagename = null;
                }
                saveFolderPath = Server.MapPath("~/App_Themes/MetroStyle");
                // When the session holds no name, imagename is null here, and DeleteImage catches
                // the resulting exception and returns an error string.
                DeleteImage(imagename, saveFolderPath);
                fileUploadControl(ImgUpload, saveFolderPath);
            }
            else if (Session["imagename"] != null)
            {
                imagename = Session["imagename"].ToString();
            }
            else
            {
                imagename = null;
            }

            // The row's MenuId as it was when the page first loaded, stored by
            // PageloadNewCondition.
            strOldMenuId = (string)Session["OldMenuId"];

            strQuery = "exec [pr_AddNewMenu_Update] @Pagename=?,@PageAlias=?,@ParentMenuID=?,@isfavMenu=?,@menuDesc=?,@menuImage=?,@IsUpdate=?,@Id=?,@TileColor=?,@Url=?,@IsOperationsRights=?,@OldMenuId=?";


            conn.Open();
            conCmd = new OdbcCommand();
            conCmd.Connection = conn;
            conCmd.CommandText = strQuery;
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtPageName.Text;
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtPageAlias.Text;
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strMenuId;
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.Bit)).Value = chkIsFavourite.Checked;
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtMenuDesc.Text.ToString();
            if (imagename != null)
            {
                conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = imagename.ToString();
            }
            else
            {
                conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = DBNull.Value;
            }
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.Bit)).Value = true;
            // Update is reached only through the "Update" button text, which is set only when the
            // page was opened with an Id.
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = Request.QueryString["Id"].ToString();
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = ddlColorTile.SelectedItem.ToString();
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = txtUrl.Text.ToString();
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.Bit)).Value = chkIsOperationsRights.Checked;
            conCmd.Parameters.Add(new OdbcParameter("?", OdbcType.VarChar)).Value = strOldMenuId;
            conCmd.ExecuteNonQuery();
            conn.Close();
            Session["imagename"] = null;

        }

        /// <summary>
        /// Fills the controls from the row, then selects the row's parent MenuId in ddlSubMenu,
        /// sets the favourite box from CONTROLACCESSRIGHTS and switches the button to Update. Any
        /// exception is logged and shown, and the finally block closes the connection.
        /// </summary>
        public void Pageloadconditions()
        {
            try
            {
                PageloadNewCondition();
                // Gets the MenuId of the record's parent, so that the sub-menu dropdown shows
                // where the record currently sits.
                strQuery = "SELECT menuid from CONTROLMASTER Where id in(SELECT Main_Menu_Id from CONTROLMASTER Where Id = ? ) ";

                // The connection opened by PageloadNewCondition is closed before conn is replaced.
                conn.Close();
                conn = new OdbcConnection(strConn);
                conn.Open();
                OdbcCommand commandSelect = new OdbcCommand(strQuery, conn);
                commandSelect.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["id"];
                object returnValue = commandSelect.ExecuteScalar();

                if (returnValue != null && returnValue != DBNull.Value)
                {
                    strSubMenu = returnValue.ToString();
                }



                ddlSubMenu.SelectedValue = strSubMenu;
                strQuery = "select IsFavoriteMenu from CONTROLACCESSRIGHTS where controlid= ?";
                commandSelect = new OdbcCommand(strQuery, conn);
                commandSelect.Parameters.Add(new OdbcParameter("controlid", OdbcType.VarChar)).Value = Request.QueryString["id"];
                returnValue = commandSelect.ExecuteScalar();

                if (returnValue != null && returnValue != DBNull.Value)
                {
                    strIsFavourite = returnValue.ToString();
                }


                // Accepts the bit as either "True" or "1", the two text forms a bit column can
                // come back as through the driver. Anything else, including no access-rights row,
                // leaves the box unchecked.
                if (strIsFavourite.ToUpper() == "TRUE" || strIsFavourite =="1")
                {
                    chkIsFavourite.Checked = true;
                }
                else
                {
                    chkIsFavourite.Checked = false;
                }

                // Applied only when every step above succeeded. An exception leaves the button
                // text unchanged, so the page stays in Add mode.
                btnUpdate.Text = "Update";
            }
            catch (Exception ex)
            {
                objEx.WriteToLog("Page_Load", ex.StackTrace.ToString());
                lblErr.Text = ex.StackTrace.ToString();
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Opens conn and loads the row named by the query-string Id into the controls. It leaves
        /// the connection open for Pageloadconditions to close. Operations rights cannot be changed
        /// in edit mode.
        /// </summary>
        public void PageloadNewCondition()
        {
            chkIsOperationsRights.Enabled = false;
            string strSQL = "SELECT * FROM CONTROLMASTER WHERE Id = ? ORDER BY name";

            using (cmd = new OdbcCommand(strSQL, conn))
            {
                cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = Request.QueryString["id"];
                conn.Open();
                using (OdbcDataReader dr = cmd.ExecuteReader())
                {
                    Session["ErrorPosition"] = "After ExecuteReader";
                    if (dr.Read())
                    {
                        UpdateTextBoxIfNotNull(txtPageName, dr["Name"]);
                        UpdateTextBoxIfNotNull(txtUrl, dr["Url"]);
                        UpdateTextBoxIfNotNull(txtPageAlias, dr["Alias"]);
                        UpdateTextBoxIfNotNull(txtMenuDesc, dr["MenuDescription"]);

                        if (dr["TILE_COLOR"] != DBNull.Value)
                        {
                            HandleTileColor(dr["TILE_COLOR"].ToString());
                        }

                        if (dr["MenuId"] != DBNull.Value)
                        {
                            strOldMenuId = dr["MenuId"].ToString();
                            Session["OldMenuId"] = strOldMenuId;

                            // Extract main menu and bind sub-menu
                            string strMainMenu = strOldMenuId.Substring(0, 2) + ".00";
                            ddlTile.SelectedValue = strMainMenu;
                            BindddlTile();
                            ddlSubMenu.SelectedValue = strOldMenuId;

                            if (strOldMenuId.Count(char.IsDigit) <= 6)
                            {
                                ddlSubMenu.SelectedIndex = 0;
                            }
                        }

                        if (dr["Main_Menu_Id"] != DBNull.Value)
                        {
                            strMainMenuId = dr["Main_Menu_Id"].ToString();
                            // Kept in the session for later postbacks;
                            // ddlTile_SelectedIndexChanged reads it back.
                            Session["MainMenuId"] = strMainMenuId;
                        }

                        if (dr["MenuImage"] != DBNull.Value)
                        {
                            // Remembered so that Update can keep or replace this file and
                            // btnDelete_Click can remove it.
                            Session["imagename"] = dr["MenuImage"].ToString();
                        }
                    }
                }
            }
        }





        /// <summary>
        /// Leaves the text box as it was when the column is DBNull, so an empty column does not
        /// overwrite the control with blank text.
        /// </summary>
        private static void UpdateTextBoxIfNotNull(TextBox textBox, object value)
        {
            if (value != DBNull.Value)
            {
                textBox.Text = value.ToString();
            }
        }
        /// <summary>
        /// Example: "0,120,215" sets the preview to RGB(0,120,215) and selects the same text in
        /// ddlColorTile, which holds it because that list comes from stored TILE_COLOR values. A
        /// value that is not three integers clears the preview, and each part must also lie in
        /// 0–255 for FromArgb to accept it.
        /// </summary>
        private void HandleTileColor(string tileColor)
        {
            string[] color = tileColor.Split(',');
            if (color.Length == 3 && int.TryParse(color[0], out int r) && int.TryParse(color[1], out int g) && int.TryParse(color[2], out int b))
            {
                txtSelectedColor.BackColor = System.Drawing.Color.FromArgb(r, g, b);
                ddlColorTile.SelectedValue = tileColor;
            }
            else
            {
                txtSelectedColor.BackColor = System.Drawing.Color.Empty;
            }
        }
    }

}
