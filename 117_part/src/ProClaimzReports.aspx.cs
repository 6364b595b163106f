/*
 * On first load, posts the session login as JSON to the API's CheckLoginExistsInProclaimz
 * endpoint. If the reply is not empty, it uses Selenium to open the configured ProClaimzUri and
 * submit its login form. The requesting browser is identified from Request.Browser and the user
 * agent. That result picks which processes to scan and which WebDriver to start. Before a driver
 * starts, any window of that browser that has a tab named "Proclaim" is closed through UI
 * Automation. These processes and drivers belong to the machine running this page. Only
 * OdbcException is caught, and only to log it.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Diagnostics;
using System.Net.Sockets;
using Smile.net;
using System.Net.NetworkInformation;
using AjaxControlToolkit;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System.Windows.Automation;
using Newtonsoft.Json;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Edge;
using OpenQA.Selenium.Chrome;

public partial class ProClaimzReports : System.Web.UI.Page
{
    // Variables
    private readonly string _returnURL = System.Configuration.ConfigurationSettings.AppSettings["ProClaimzUri"];
    string strUserId = string.Empty;
    string strPassword = string.Empty;
    string strBrowser = string.Empty;
    string userAgent = string.Empty;
    string strCheckBrowser = string.Empty;
    string strLoginId = string.Empty;
    string strCompleteAPIUrl = string.Empty;
    string strJSON = string.Empty;
    string strResponse = string.Empty;
    /// <summary>
    /// Base API address; the endpoint path is appended to it in Page_Load.
    /// </summary>
    string strAPIUrl = System.Configuration.ConfigurationSettings.AppSettings["ProClaimzApiUrl"];
    ProClaimzAPI proClaimzAPI = new ProClaimzAPI();
    Export exp = new Export();
    /// <summary>
    /// driver holds a Firefox, Internet Explorer or Chrome driver, and edge holds the Edge driver
    /// separately. That is why the login step branches on the browser again.
    /// </summary>
    IWebDriver driver;
    EdgeDriver edge;
    ChromeDriverService driverService;
    ChromeOptions chromeOptions;

    /// <summary>
    /// Json.NET serializes the properties by name, so the JSON body has the keys UserId, Password
    /// and ClientLoginId.
    /// </summary>
    public class LoginDetails
    {
        public string UserId
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string ClientLoginId
        {
            get;
            set;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            LoginDetails loginDetails = new LoginDetails();
            // Each value is cast from session, so a missing key gives null rather than an
            // exception.
            loginDetails.ClientLoginId = (string)Session["LoginId"];
            loginDetails.UserId = (string)Session["LoginEmailId"];
            loginDetails.Password = (string)Session["Password"];

            // Without an email id, only the message is set, and no API call or browser step runs.
            if (string.IsNullOrEmpty(loginDetails.UserId))
            {
                lblMessage.Text = "Please enter Email Id.";
            }
            else
            {
                // When several addresses are stored comma-separated, only the first is used;
                // "first,second" becomes "first".
                if (loginDetails.UserId.Contains(','))
                {
                    loginDetails.UserId = loginDetails.UserId.Split(',')[0];
                }

                // The JSON is built on every request, including postbacks, but it is only sent on
                // the first load.
                strJSON = JsonConvert.SerializeObject(loginDetails);

                if (!Page.IsPostBack)
                {
                    try
                    {
                        strCompleteAPIUrl = strAPIUrl + "menu/CheckLoginExistsInProclaimz";
                        strResponse = proClaimzAPI.PostJSON(strCompleteAPIUrl, strJSON);
                        exp.WriteToLog("ProclaimReports Aspx.cs, strResponse", strResponse);
                        // Any non-empty reply counts as an existing login. An empty or null reply
                        // shows "Unauthorized Access" instead.
                        if (!string.IsNullOrEmpty(strResponse))
                        {
                            strBrowser = HttpContext.Current.Request.Browser.Browser;
                            userAgent = Request.UserAgent;
                            // A Chromium-based Edge user agent contains "Edg" along with the
                            // Chrome token, so this check overrides what Request.Browser reported.
                            if (userAgent.IndexOf("Edg") >= 0)
                            {
                                strBrowser = "Edge";
                            }
                            // Maps the browser to its process name. An unlisted browser leaves
                            // strCheckBrowser empty.
                            if (strBrowser.ToUpper() == "INTERNETEXPLORER")
                            {
                                strCheckBrowser = "iexplorer";
                            }
                            else if (strBrowser.ToUpper() == "EDGE")
                            {
                                strCheckBrowser = "msedge";
                            }
                            else if (strBrowser.ToUpper() == "FIREFOX")
                            {
                                strCheckBrowser = "firefox";
                            }
                            else if (strBrowser.ToUpper() == "CHROME")
                            {
                                strCheckBrowser = "chrome";
                            }
                            Process[] localByName = System.Diagnostics.Process.GetProcessesByName(strCheckBrowser);
                            foreach (Process p in localByName)
                            {
                                // Processes with no main window, such as background helpers, are
                                // skipped.
                                if (p.MainWindowHandle != IntPtr.Zero)
                                {
                                    AutomationElement element = AutomationElement.FromHandle(p.MainWindowHandle);

                                    // Searches the whole UI Automation tree of the window for tab
                                    // items. An exact "Proclaim" name closes the entire window,
                                    // and the break stops checking its other tabs.
                                    Condition condition = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.TabItem);
                                    AutomationElementCollection tabItems = element.FindAll(TreeScope.Descendants, condition);
                                    foreach (AutomationElement tabItem in tabItems)
                                    {
                                        var name = tabItem.Current.Name;
                                        if (name == "Proclaim")
                                        {
                                            //Close the window holding the tab
                                            ((WindowPattern)element.GetCurrentPattern(WindowPattern.Pattern)).Close();
                                            break;
                                        }
                                    }
                                }
                            }

                            // folderList 2 makes Firefox save to its configured download folder,
                            // and neverAsk.saveToDisk saves application/xls files without a
                            // prompt.
                            if (strBrowser.ToUpper() == "FIREFOX")
                            {
                                FirefoxOptions options = new FirefoxOptions();
                                options.SetPreference("browser.download.folderList", 2);
                                options.SetPreference("browser.download.useDownloadDir", true);
                                options.SetPreference("browser.altSaveClick ", true);
                                options.SetPreference("browser.helperApps.neverAsk.saveToDisk", "application/xls");
                                driver = new FirefoxDriver(options);
                            }
                            else if (strBrowser.ToUpper() == "INTERNETEXPLORER")
                            {
                                driver = new OpenQA.Selenium.IE.InternetExplorerDriver();
                            }
                            else if (strBrowser.ToUpper() == "EDGE")
                            {
                                // The Edge driver executable is loaded from a fixed folder and
                                // file name through a custom driver service.
                                EdgeOptions options = new EdgeOptions();
                                string strDriverPath = "D:\\SAPLTEST\\CALNORAUpgradePBI\\SelsalixMIS\\Bin";
                                string strFileName = "msedgedriver.exe";

                                var service = OpenQA.Selenium.Edge.EdgeDriverService.CreateDefaultService(strDriverPath, strFileName);

                                edge = new EdgeDriver(service, options);
                            }
                            else if (strBrowser.ToUpper() == "CHROME")
                            {
                                // Chrome starts with Dutch as the accept language, popup blocking
                                // turned off, a direct connection that bypasses any proxy, and the
                                // sandbox disabled.
                                chromeOptions = new ChromeOptions();
                                chromeOptions.AddUserProfilePreference("intl.accept_languages", "nl");
                                chromeOptions.AddUserProfilePreference("disable-popup-blocking", "true");
                                chromeOptions.AddArgument("proxy-server='direct://'");
                                chromeOptions.AddArgument("proxy-bypass-list=*");
                                chromeOptions.AddArgument("no-sandbox");
                                driver = new ChromeDriver(chromeOptions);
                                exp.WriteToLog("ProclaimReports Aspx.cs, ChromeDriver", driver.ToString());
                            }
                            // Both branches do the same thing. Each waits up to 60 seconds for the
                            // username and password fields to become visible, types the session
                            // credentials, and clicks the first element with class "block".
                            if (strBrowser.ToUpper() == "EDGE")
                            {
                                edge.Manage().Window.Maximize();
                                edge.Navigate().GoToUrl(_returnURL);
                                WebDriverWait wait = new WebDriverWait(edge, TimeSpan.FromSeconds(60));
                                wait.Until(ExpectedConditions.VisibilityOfAllElementsLocatedBy(By.Id("username")));
                                wait.Until(ExpectedConditions.VisibilityOfAllElementsLocatedBy(By.Id("password")));
                                IWebElement userName = edge.FindElement(By.Id("username"));
                                IWebElement password = edge.FindElement(By.Id("password"));
                                userName.SendKeys(loginDetails.UserId);
                                password.SendKeys(loginDetails.Password);
                                edge.FindElement(By.ClassName("block")).Click();
                            }
                            else
                            {
                                exp.WriteToLog("ProclaimReports Aspx.cs, Check Driver", driver.ToString());
                                exp.WriteToLog("ProclaimReports Aspx.cs, Check Driver", _returnURL);
                                driver.Manage().Window.Maximize();
                                driver.Navigate().GoToUrl(_returnURL);
                                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                                wait.Until(ExpectedConditions.VisibilityOfAllElementsLocatedBy(By.Id("username")));
                                wait.Until(ExpectedConditions.VisibilityOfAllElementsLocatedBy(By.Id("password")));
                                IWebElement userName = driver.FindElement(By.Id("username"));
                                IWebElement password = driver.FindElement(By.Id("password"));
                                userName.SendKeys(loginDetails.UserId);
                                password.SendKeys(loginDetails.Password);
                                driver.FindElement(By.ClassName("block")).Click();
                            }
                        }
                        else
                        {
                            lblErrorMsg.Text = "Unauthorized Access";
                        }
                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("Page_Load Proclaimz_Reports Function", ex.ToString());
                    }
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Page_Load_Proclaimz_Reports Function", ex.ToString());
        }
    }
}
