/*
 * Handles sign-in, sign-out and the password tasks that surround them: changing a password,
 * setting or editing a security answer, and recovering a forgotten password. When the password
 * policy is on, each POST action hands the form to PasswordPolicyRepository, which returns a
 * message and a target keyword. The action turns that pair into a redirect or a view, and sends
 * mail when the repository supplies an address and body. A user who must change a password or set
 * a security answer before being signed in is tracked through Session["TempUserID"], which the GET
 * actions for those pages read. Messages cross redirects in TempData["ErrorMsg"] and
 * TempData["InfoMsg"]. An "ERROR:" message is thrown so that each action's catch block logs it and
 * shows it.
 */
using System;
using System.Data;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using WebMatrix.WebData;
using PasswordPolicyCL;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// Each action catches its own exceptions, logs them through GenClass.WriteToLog and falls back
    /// to a view or to the login page, so no exception escapes to the framework.
    /// </summary>
    public class AccountController : Controller
    {
        UserRepository userRepository = new UserRepository();
        DMLRepository dmlRepo = new DMLRepository();
        /// <summary>
        /// Runs the single-value user lookups (type and area id) after a successful policy login.
        /// </summary>
        CheckboxRepository chekRepo = new CheckboxRepository();

        // GET: /Account/Login
        public ActionResult LogIn()
        {
            // Ends any earlier session and cookies before showing the form, so the login page
            // always starts from a signed-out state; a failure here is only logged and the form is
            // still shown.
            try
            {
                logout();
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("AccountController(): LogIn() - Get :  " + ex.Message);
            }

            return View();
        }

        // POST: /Account/Login
        [HttpPost]
        public ActionResult LogIn(LoginViewModel model)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    LoginRepository loginRepository = new LoginRepository();
                    DMLRepository dmlRepository = new DMLRepository();
                    // Two login paths: with the policy on, the repository decides where the user
                    // goes next; with it off, only the credential and authorization checks apply.
                    if (dmlRepository.isPasswordPolicyOn())
                    {
                        PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyRepository();
                        string strRedirectToPage = string.Empty;
                        string strResult = string.Empty;
                        // The repository fills strResult with a message and strRedirectToPage with
                        // one of "HOMEPAGE", "CHANGEPASSWORD" or "SECURITYQUESTION"; the final
                        // true argument is passed through as given. The current client IP is
                        // resolved first and also stored in SessionManager.IpAddress.
                        passwordPolicyRepository.LoginWithPasswordPolicy(model, getIpAddress(), out strResult, out strRedirectToPage, true);
                        // Both outputs must be non-empty; if either is missing the login is
                        // treated as failed with a generic retry message.
                        if (!string.IsNullOrEmpty(strRedirectToPage) && !string.IsNullOrEmpty(strResult))
                        {
                            // A message carrying "ERROR:" is turned into an exception so the catch
                            // below logs it and shows a blank login form with that text.
                            if (strResult.Contains("ERROR:"))
                            {
                                throw new Exception(strResult);
                            }
                            else
                            {
                                TempData["ErrorMsg"] = strResult;
                            }
                            if (strRedirectToPage.Equals("HOMEPAGE"))
                            {
                                // Any message set just above is dropped on success, because the
                                // user leaves the login page.
                                TempData["ErrorMsg"] = null;
                                // Session values are filled before the lookups below, which read
                                // SessionManager.ID.
                                loginRepository.SetValuesAfterSuccessfullLogin(model.UserName, model.Password);
                                string str = chekRepo.getValue("select type from usermaster where id = '"+ EscapeSql(SessionManager.ID) + "'");
                                // UserType and UserAreaId are stored only on this policy path; the
                                // non-policy path below does not set them.
                                Session["UserType"] = str;
                                string userareaid = chekRepo.getValue("select areaid from usermaster where id = '" + EscapeSql(SessionManager.ID) + "'");
                                Session["UserAreaId"] = userareaid;

                                // The cookie is not persistent, so the sign-in ends when the
                                // browser session closes.
                                FormsAuthentication.SetAuthCookie(model.UserName, createPersistentCookie: false);
                                UserRepository userRepository = new UserRepository();
                                userRepository.setAuditLog("Login", "Logged in");


                                return RedirectToAction("Index", "Home");
                            }
                            else if (strRedirectToPage.Equals("CHANGEPASSWORD"))
                            {
                                // The user is not signed in yet; the change-password page
                                // identifies them by this session key instead of an auth cookie.
                                Session["TempUserID"] = model.UserName;
                                return RedirectToAction("ChangePassword", "Account");
                            }
                            else if (strRedirectToPage.Equals("SECURITYQUESTION"))
                            {
                                Session["TempUserID"] = model.UserName;
                                return RedirectToAction("SecurityAnswer", "Account");
                            }
                            else
                            {
                                return View(model);
                            }
                        }
                        else
                        {
                            TempData["ErrorMsg"] = "Please try again.";
                            return View(model);
                        }
                    }
                    else
                    {
                        if (loginRepository.IsValid(model.UserName, model.Password))
                        {
                            // This check runs after IsValid and reads SessionManager.ID at that
                            // point.
                            if (loginRepository.isAuthorizedUser(SessionManager.ID))
                            {
                                FormsAuthentication.SetAuthCookie(model.UserName, createPersistentCookie: false);
                                UserRepository userRepository = new UserRepository();
                                userRepository.setAuditLog("Login", "Logged in");


                                return RedirectToAction("Index", "Home");
                            }
                            else
                            {
                                TempData["ErrorMsg"] = "Please check your credentials.";
                                // Clears the identity values held in the session, so a user who
                                // passed the password check but failed authorization keeps no
                                // session identity.
                                SessionManager.User = null;
                                SessionManager.ID = null;
                                SessionManager.FullName = null;
                                SessionManager.IpAddress = null;
                                return View(new LoginViewModel());
                            }
                        }
                        else
                        {
                            TempData["ErrorMsg"] = "Please check your credentials.";
                            return View(new LoginViewModel());
                        }
                    }                    
                }
                else
                {
                    TempData["ErrorMsg"] = "Please enter required fields.";
                    return View(new LoginViewModel());
                }
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = ex.Message;
                GenClass.WriteToLog("AccountController(): LogIn() - Post :  " + ex.Message);
            }

            return View(new LoginViewModel());
        }

        /// <summary>
        /// Records the logout in the audit log before the session is cleared, while the user's
        /// session values are still present. It always ends on the login page, even if logging or
        /// clearing fails.
        /// </summary>
        public ActionResult LogOff()
        {
            try
            {
                UserRepository userRepository = new UserRepository();
                userRepository.setAuditLog("Logout", "Log Out");

                logout();

                return RedirectToAction("Login", "Account");

            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("Account-LogOff" + ex.Message);

            }
            return RedirectToAction("Login", "Account");
        }

        public void logout()
        {
            try
            {
                // SignOut is called only for a signed-in request; the session and cookie clearing
                // below runs in every case.
                if (User.Identity.IsAuthenticated)
                {
                    FormsAuthentication.SignOut();
                }
                // Removes every session value and then abandons the session, so the next request
                // gets a new session.
                Session.RemoveAll();
                Session.Clear();
                Session.Abandon();
                Response.ClearHeaders();
                // A browser deletes a cookie whose expiry is in the past, so each cookie sent with
                // this request is re-sent dated one day back. Empty or null names are skipped.
                foreach (string cookietype in Request.Cookies.AllKeys)
                {
                    if (!string.IsNullOrEmpty(cookietype))
                    {
                        Response.Cookies[cookietype].Expires = DateTime.Now.AddDays(-1);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the client address for audit and policy checks. The settings row 'IPADDRESS'
        /// holds the name of a server variable, and the address is read from that variable. If the
        /// setting is empty, the result is an empty string and the session is not touched.
        /// </summary>
        public string getIpAddress()
        {
            string result = string.Empty;
            try
            {
                DMLRepository dmlRepository = new DMLRepository();

                string ipV4OrIpv6 = dmlRepository.executeScalar(@"select name from settings where id = 'IPADDRESS'");
                if (!string.IsNullOrEmpty(ipV4OrIpv6))
                {
                    result = ipV4OrIpv6;
                    string ipAddres = System.Web.HttpContext.Current.Request.ServerVariables[ipV4OrIpv6];

                    if (ipAddres == "127.0.0.1" || ipAddres == null || ipAddres == "" || ipAddres == "::1")
                    {
                        foreach (var address in Dns.GetHostByName(Dns.GetHostName()).AddressList)
                        {
                            ipAddres = address.ToString();
                        }
                    }
                    // The value stored in the session and returned is always the looked-up
                    // address, never the variable name set in the line above.
                    result = ipAddres;
                    SessionManager.IpAddress = ipAddres;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Shows the change-password form in one of three cases: a signed-in user with a live
        /// session (name from SessionManager.UserID), a user sent here from login by the policy
        /// (name from Session["TempUserID"]), or nobody, which goes to login.
        /// </summary>
        [HttpGet]
        public ActionResult ChangePassword()
        {
            ChangePasswordModel model = new ChangePasswordModel();
            try
            {
                string xmlFileName = "PasswordPolicy.xml";
                // The policy rules are read from PasswordPolicy.xml in the application root. If
                // the file cannot be read, the catch logs the error and returns the empty form.
                string fileSavePath = System.IO.Path.Combine(Server.MapPath("~/"), xmlFileName);
                DataSet ds = new DataSet();
                ds.ReadXml(fileSavePath);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // The first table is cached in the session only when it has rows; otherwise
                    // any earlier cached table is left as it was.
                    SessionManager.PasswordPolicyDataTable = ds.Tables[0];
                }

                if (User.Identity.IsAuthenticated)
                {
                    if (GenClass.isSessionExpire())
                    {
                        return RedirectToAction("Login", "Account");
                    }
                    else
                    {
                        model.UserName = SessionManager.UserID;
                    }
                }
                else if (Session["TempUserID"] != null)
                {
                    if (TempData["ErrorMsg"] != null)
                    {
                        // Reading a TempData entry marks it for removal; writing it back marks it
                        // as unread again, so the login message is kept and can still be shown.
                        TempData["ErrorMsg"] = TempData["ErrorMsg"];
                    }
                    model.UserName = Convert.ToString(Session["TempUserID"]);
                    // The fl flag marks that the form was opened from the login flow rather than
                    // by a signed-in user.
                    model.fl = true;
                }
                else
                {
                    return RedirectToAction("Login");
                }

                // An empty name, for example a signed-in user whose SessionManager.UserID is
                // blank, sends the user back to login.
                if (!string.IsNullOrEmpty(model.UserName))
                {
                    return View(model);
                }
                else
                {
                    return RedirectToAction("Login", "Account");
                }
            }
            catch (Exception ex)
            {
                GenClass.WriteToLog("AccountController(): ChangePassword() - Get :  " + ex.Message);
                return View(model);
            }
        }

        [HttpPost]
        public ActionResult ChangePassword(ChangePasswordModel model)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    DMLRepository dmlRepository = new DMLRepository();
                    PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyRepository();
                    if (dmlRepository.isPasswordPolicyOn())
                    {
                        // The new password is checked against the policy here, before the
                        // repository is called, so a password that breaks the policy never reaches
                        // the repository.
                        if (!PasswordPolicyHelper.CheckPasswordPolicy(model.NewPassword))
                        {
                            TempData["ErrorMsg"] = "New password does not follows password policy.";
                            return View(model);
                        }

                        string strResult = string.Empty;
                        string strRedirectToPage = string.Empty;
                        string to = string.Empty;
                        string body = string.Empty;

                        // Besides the message and target, the repository may return a recipient
                        // address and mail body for a notification.
                        passwordPolicyRepository.ChangePassword(model, out strResult, out strRedirectToPage, out to, out body);


                        if (!string.IsNullOrEmpty(strRedirectToPage) && !string.IsNullOrEmpty(strResult))
                        {
                            if (strResult.Contains("ERROR:"))
                            {
                                throw new Exception(strResult);
                            }
                            else
                            {
                                TempData["ErrorMsg"] = strResult;
                                // Mail is sent only when the message says "successfully" and both
                                // the address and the body are present.
                                if (strResult.Contains("successfully") && !string.IsNullOrEmpty(to) && !string.IsNullOrEmpty(body))
                                {
                                    SelsalixDetails z = new SelsalixDetails();
                                    z.SendMail(new MailDetails { ToEmailID = to, Subject = "Change Password", MessageBody = body });
                                }

                                // After a forced change, the user may still need to set a security
                                // answer; the username is kept in the session so that page knows
                                // who is answering.
                                if (strRedirectToPage.Equals("SECURITYQUESTION"))
                                {
                                    TempData["InfoMsg"] = strResult;
                                    Session["TempUserID"] = model.UserName;
                                    return RedirectToAction("SecurityAnswer", "Account");
                                }
                                else if (strRedirectToPage.Equals("CHANGEPASSWORD"))
                                {
                                    if (strResult.Contains("successfully"))
                                    {
                                        // After a successful change, a signed-in user stays on the
                                        // form, while a user who came from the login flow must
                                        // sign in again with the new password.
                                        if (User.Identity.IsAuthenticated)
                                        {
                                            return View(model);
                                        }
                                        else
                                        {
                                            return RedirectToAction("Login", "Account");
                                        }
                                    }
                                    else
                                    {
                                        return View(model);
                                    }
                                }
                                else
                                {
                                    return RedirectToAction("Login", "Account");
                                }
                            }
                        }
                        else
                        {
                            ViewBag.ErrorMsg = "Please try again.";
                            return View(model);
                        }

                    }
                    else
                    {
                        // Without the policy, the change needs a signed-in session; the stored
                        // password is compared with the MD5Hash of the entered current password.
                        if (!string.IsNullOrEmpty(SessionManager.ID))
                        {
                            string cmd = string.Format("SELECT PASSWORD FROM DBO.USERMASTER WHERE ID='{0}'", EscapeSql(SessionManager.ID));
                            if (dmlRepository.executeScalar(cmd).Equals(PasswordPolicyHelper.MD5Hash(model.CurrentPassword)))
                            {
                                // The new password is stored in the same hashed form, so the
                                // comparison above works on the next change.
                                dmlRepository.executeNonQuery(string.Format("UPDATE DBO.USERMASTER SET PASSWORD='{0}' WHERE ID='{1}'", EscapeSql(PasswordPolicyHelper.MD5Hash(model.NewPassword)), EscapeSql(SessionManager.ID)));

                                string desciption = "Password Changed";
                                UserRepository userRepository = new UserRepository();
                                userRepository.setAuditLog("Change-Password", desciption);


                                // There is no return here, so control falls through to the final
                                // return, which shows an empty form with this success message.
                                ViewBag.SucessMsg = "Password changed successfully.!";
                            }
                            else
                            {
                                ModelState.AddModelError("CurrentPassword", "Incorrect Current Password");
                                return View(model);
                            }
                        }
                        else
                        {
                            return RedirectToAction("Login", "Account");
                        }
                    }
                }
                else
                {
                    return View(model);
                }
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = ex.Message;
                GenClass.WriteToLog("AccountController(): ChangePassword() - Post :  " + ex.Message);
            }

            // Reached after the non-policy success and after any exception; in both cases the form
            // is returned empty.
            return View(new ChangePasswordModel());
        }

        /// <summary>
        /// Shows the security-answer form for the user held in Session["TempUserID"]. Without that
        /// key, the form is shown with no username.
        /// </summary>
        [HttpGet]
        public ActionResult SecurityAnswer()
        {
            AddSecurityQuestionAnswerModel model = new AddSecurityQuestionAnswerModel();
            try
            {
                PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyRepository();
                if (Session["TempUserID"] != null)
                {
                    if (TempData["InfoMsg"] != null)
                    {
                        // Keeps the change-password result message for this page to show; see the
                        // matching step in the change-password form.
                        TempData["InfoMsg"] = TempData["InfoMsg"];
                    }

                    model.UserName = Convert.ToString(Session["TempUserID"]);
                }
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = ex.Message;
                GenClass.WriteToLog("AccountController(): SecurityAnswer() - Get :  " + ex.Message);
                return RedirectToAction("Login", "Account");
            }

            return View(model);
        }

        [HttpPost]
        public ActionResult SecurityAnswer(AddSecurityQuestionAnswerModel model)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Only a user sent here by the login or change-password flow can post an
                    // answer; the posted username is replaced by the session value.
                    if (Session["TempUserID"] != null)
                    {
                        model.UserName = Convert.ToString(Session["TempUserID"]);
                        PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyRepository();
                        string strRedirectToPage = string.Empty;
                        string strResult = string.Empty;
                        passwordPolicyRepository.SetSecurityQuestionAnswer(model, out strResult, out strRedirectToPage);
                        if (!string.IsNullOrEmpty(strRedirectToPage) && !string.IsNullOrEmpty(strResult))
                        {
                            // The message is stored before the "ERROR:" check, and the catch then
                            // overwrites it with the same text and redirects to login.
                            TempData["ErrorMsg"] = strResult;
                            if (strResult.Contains("ERROR:"))
                            {
                                throw new Exception(strResult);
                            }

                            // "SECURITYQUESTION" keeps the user on the form to try again; any
                            // other target ends at the login page.
                            if (strRedirectToPage.Equals("SECURITYQUESTION"))
                            {
                                return View(model);
                            }
                            else
                            {
                                return RedirectToAction("Login", "Account");
                            }
                        }
                        else
                        {
                            ViewBag.ErrorMsg = "Please try again.";
                            return View(model);
                        }
                    }
                    else
                    {
                        return RedirectToAction("Login", "Account");
                    }
                }
                else
                {
                    return View(model);
                }
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = ex.Message;
                GenClass.WriteToLog("AccountController(): SecurityAnswer() - Post :  " + ex.Message);
                return RedirectToAction("Login", "Account");
            }
        }

        [Authorize]
        [HttpGet]
        public ActionResult EditSecurityAnswer()
        {
            EditSecurityQuestionAnswerModel model = new EditSecurityQuestionAnswerModel();
            try
            {
                // A signed-in user whose session values have expired is sent to login before
                // anything else runs.
                if (GenClass.isSessionExpire())
                {
                    return RedirectToAction("Login", "Account");
                }
                PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyRepository();

                model.UserName = SessionManager.UserID;

                // The question is looked up by the signed-in name, not by SessionManager.UserID. A
                // result of 0 or less means no question is on record, so the user is sent to
                // login.
                model.QuestionId = PasswordPolicyRepositoryFunction.getSecurityQuestionForUser(User.Identity.Name);
                if (model.QuestionId > 0)
                {
                    return View(model);
                }
                else
                {
                    return RedirectToAction("Login", "Account");
                }
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = ex.Message;
                GenClass.WriteToLog("AccountController(): EditSecurityAnswer() - Get :  " + ex.Message);
                return RedirectToAction("Login", "Account");
            }
        }

        [Authorize]
        [HttpPost]
        public ActionResult EditSecurityAnswer(EditSecurityQuestionAnswerModel model)
        {
            try
            {
                if (ModelState.IsValid && !string.IsNullOrEmpty(User.Identity.Name))
                {
                    // Any posted UserName is replaced by the signed-in name, so the edit always
                    // applies to the current user.
                    model.UserName = User.Identity.Name;
                    PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyRepository();
                    string strRedirectToPage = string.Empty;
                    string strResult = string.Empty;
                    passwordPolicyRepository.EditSecurityQuestionAnswer(model, out strResult, out strRedirectToPage);
                    if (!string.IsNullOrEmpty(strRedirectToPage) && !string.IsNullOrEmpty(strResult))
                    {
                        if (strResult.Contains("ERROR:"))
                        {
                            throw new Exception(strResult);
                        }
                        else
                        {
                            TempData["ErrorMsg"] = strResult;
                        }

                        // The user stays on the page only when the target is "EDITSECURITYANSWER"
                        // and the message contains "successfully."; every other outcome, including
                        // a failed edit, goes to login with the message.
                        if (strRedirectToPage.Equals("EDITSECURITYANSWER") && strResult.Contains("successfully."))
                        {
                            return View(model);
                        }
                        else
                        {
                            return RedirectToAction("Login", "Account");
                        }
                    }
                    else
                    {
                        TempData["ErrorMsg"] = "Please try again.";
                        return View(model);
                    }
                }
                else
                {
                    return View(model);
                }
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = ex.Message;
                GenClass.WriteToLog("AccountController(): EditSecurityAnswer() - Post :  " + ex.Message);
                return RedirectToAction("Login", "Account");
            }
        }

        /// <summary>
        /// The username comes from the query string. The repository reports either "LOGIN" with a
        /// message, or "FORGOTPASSWORD" with the user's question id, in which case the recovery
        /// form shows that question.
        /// </summary>
        [HttpGet]
        public ActionResult ForgotPassword(string userName)
        {
            try
            {
                if (string.IsNullOrEmpty(userName))
                {
                    TempData["ErrorMsg"] = "User Name is required";
                    return RedirectToAction("Login");
                }

                ForgotPasswordModel model = new ForgotPasswordModel();
                model.UserName = userName;
                PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyRepository();
                string strResult = string.Empty;
                string strRedirect = string.Empty;
                int securityQuestionID = 0;
                passwordPolicyRepository.getUsersSecurityQuestion(userName, out strResult, out strRedirect, out securityQuestionID);
                if (!string.IsNullOrEmpty(strRedirect) && !string.IsNullOrEmpty(strResult))
                {
                    if (strResult.Contains("ERROR:"))
                    {
                        throw new Exception(strResult);
                    }
                    else
                    {
                        TempData["ErrorMsg"] = strResult;
                    }

                    if (strRedirect.Equals("LOGIN"))
                    {
                        return RedirectToAction("Login", "Account");
                    }
                    else if (strRedirect.Equals("FORGOTPASSWORD") && Convert.ToInt16(securityQuestionID) > 0)
                    {
                        // The repository's message is cleared when the form is shown, because it
                        // is meant only for the login page.
                        TempData["ErrorMsg"] = null;
                        model.QuestionId = Convert.ToInt16(securityQuestionID);
                        return View(model);
                    }
                    else
                    {
                        return RedirectToAction("Login");
                    }
                }
                else
                {
                    TempData["ErrorMsg"] = "Please try again.";
                    return RedirectToAction("Login");
                }
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = ex.Message;
                GenClass.WriteToLog("AccountController(): ForgotPassword() - Get :  " + ex.Message);
                return RedirectToAction("Login");
            }
        }

        [HttpPost]
        public ActionResult ForgotPassword(ForgotPasswordModel model)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The client address is resolved and put on the model, so the repository can
                    // record where the recovery request came from.
                    string ipAddress = getIpAddress();
                    PasswordPolicyRepository passwordPolicyRepository = new PasswordPolicyRepository();
                    model.IpAddress = ipAddress;
                    string result = string.Empty;
                    string strResult = string.Empty;
                    string emailID = string.Empty;
                    string messageBody = string.Empty;

                    // The second output here is the redirect keyword, read into result; only its
                    // presence is checked, and every successful outcome goes to login.
                    passwordPolicyRepository.ForgotPassword(model, out strResult, out result, out emailID, out messageBody);
                    if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(strResult))
                    {
                        if (strResult.Contains("ERROR:"))
                        {
                            throw new Exception(strResult);
                        }
                        else
                        {
                            TempData["ErrorMsg"] = strResult;
                        }

                        // A recovery mail is sent only when the repository gives both an address
                        // and a body; otherwise the user still returns to login with the message.
                        if (!string.IsNullOrEmpty(emailID) && !string.IsNullOrEmpty(messageBody))
                        {
                            SelsalixDetails z = new SelsalixDetails();
                            z.SendMail(new MailDetails { ToEmailID = emailID, Subject = "Forgot Password", MessageBody = messageBody, mailType = "Forgot Password" });
                            TempData["ErrorMsg"] = strResult;
                        }
                        return RedirectToAction("Login", "Account");
                    }
                    else
                    {
                        TempData["ErrorMsg"] = "Please try again.";
                        return RedirectToAction("Login");
                    }
                }
                else
                {
                    return View(model);
                }
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = ex.Message;
                GenClass.WriteToLog("AccountController(): ForgotPassword() - Post :  " + ex.Message);
                return RedirectToAction("Login");
            }
        }

        /// <summary>
        /// Doubles each single quote, the way SQL writes a quote inside a quoted string literal,
        /// for values placed between quotes in the SQL text above. A null value is returned as
        /// null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
