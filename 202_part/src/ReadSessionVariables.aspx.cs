/*
 * Lists each non-null, serializable session value in ListBox1 with its serialized byte size, and
 * shows the summed size in TextBox1. Page_Load walks the session keys, serializes each qualifying
 * value into a fresh in-memory stream with BinaryFormatter, takes the stream length as that
 * value's size, and adds it to a running total.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Web.UI.HtmlControls;
using System.Net.Mail;

using System.Runtime.Serialization.Formatters.Binary;

public class ReadSessionVariables : System.Web.UI.Page
{
    #region class level member variables

    protected ListBox ListBox1;
    protected TextBox TextBox1;

    #endregion

    #region class level properties

    protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
    protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }

    #endregion


    #region class level consts

   

    #endregion

    #region Page Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // Running total in bytes; stays 0 when the session is empty or no value qualifies, so
        // TextBox1 then shows 0.
        long lSize = 0;

        foreach (string s in Session.Contents)
        {
            // Null values, and values whose type is not marked serializable (which BinaryFormatter
            // can't size), are left out of both the list and the total.
            if (Session[s] != null && Session[s].GetType().IsSerializable)
            {
                long lTmpSize=0;
                BinaryFormatter bf = new BinaryFormatter();
                // A new stream per value keeps each length separate from earlier values, e.g. a
                // value serializing to 120 bytes adds exactly 120.
                MemoryStream ms = new MemoryStream();
                bf.Serialize(ms, Session[s]);
                lTmpSize = ms.Length;
                lSize += ms.Length;
                this.ListBox1.Items.Add("[" + s + "]=" + Session[s].ToString() +Session[s].ToString() + ",Size=" + lTmpSize);
            }
        }
        this.TextBox1.Text = lSize.ToString();
    }

    #endregion

    #region Helper Methods

   
    #endregion

    #region class level methods

   
    #endregion

    #region Validation Routines

   

    #endregion
}
