/*
 * Holds one pending SMS as a plain data object: id, mobile number, message text, status flags, and
 * dates for creation, scheduling and expiry. Every property is a string with a direct getter and
 * setter, so flags and dates are stored as text and nothing is checked or converted here.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;




    /// <summary>
    /// The backing fields have no initializers, so each property reads null until it is set.
    /// </summary>
    public class PendingSMS
    {
        #region "Variable"
        private string _smsID;
        private string _mobile;
        private string _msg;
        /// <summary>
        /// Flag and PendingFlag are separate strings, and nothing here ties one to the other.
        /// </summary>
        private string _flag;
        private string _date;
        private string _schedulerDate;
        private string _pendingFlag;
        private string _expiryDate;
        #endregion

        #region "Property"
        public string SmsID
        {
            get { return _smsID; }
            set { _smsID = value; }
        }
        public string Mobile
        {
            get { return _mobile; }
            set { _mobile = value; }
        }
        public string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }
        public string Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }
        public string Date
        {
            get { return _date; }
            set { _date = value; }
        }
        public string SchedulerDate
        {
            get { return _schedulerDate; }
            set { _schedulerDate = value; }
        }
        public string PendingFlag
        {
            get { return _pendingFlag; }
            set { _pendingFlag = value; }
        }
        public string ExpiryDate
        {
            get { return _expiryDate; }
            set { _expiryDate = value; }
        }
        #endregion
    }
