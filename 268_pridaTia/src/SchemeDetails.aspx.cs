/*
 * Holds the code-behind state of a Web Forms page. ODBC connection, command, adapter and DataSet
 * fields sit beside strings for login, user and area identifiers, old and new master and detail
 * values, query text and tree-node data. The one method forwards the ucId control's Init event to
 * its Redirect call.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using pridaTia.BLL;

namespace pridaTia
{
    public partial class SchemeDetails : System.Web.UI.Page
    {
        private bool loginStatus;

        /// <summary>
        /// Runs when ucId initializes, which in the page lifecycle comes before the page's Load
        /// event, so Redirect is called before any Load-stage code.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        #region Variable Declaration

        /// <summary>
        /// A new page instance is created for each request, so these ODBC objects and the DataSet
        /// last only for one request.
        /// </summary>
        private string strConn;
        private OdbcCommand cm;

        private int Oldds;
        private int PageCount;
        private OdbcConnection con;
        private DataSet ds;
        private OdbcDataAdapter oda;

        protected string strLoginId;
        protected string strUserId;
        protected string strAreaId;
        protected string IsGeneration;

        protected string strOldValueMaster;
        protected string strNewValueMaster;
        protected string strOldValueDetails;
        protected string strNewValueDetails;

        protected string strNewValue;
        protected string strOldValue;
        protected string strMasterName;
        protected string schemeName;
        protected string areaAlias;
        protected string monthYear;
        protected string brandAlias;
        protected string sizeList;

        protected string strSqlQuery;

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        protected string strMonthYearFrom = string.Empty;
        protected string strMonthYearFormat;

        protected string parentNode = "";
        protected string strClassification;

        protected string strItemControlId = string.Empty;
        protected string StrId = string.Empty;
        protected string value;

        protected string strIsGroupScheme;

        protected string nodeParent;
        protected string mID;

        protected int i;
        protected int nodeLvl;
        protected int cnt;

        protected DataRow[] drValue;

        private string[] strArray;

        /// <summary>
        /// Starts false for every request.
        /// </summary>
        private bool isCopyScheme = false;

        /// <summary>
        /// This connection and command pair is declared apart from con and cm.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;

        #endregion
    }
}
