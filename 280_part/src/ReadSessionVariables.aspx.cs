/*
 * Lists each non-null session value with its key, its text and its binary-serialized size in
 * bytes, and shows the sum of those sizes in TextBox1.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class ReadSessionVariables : System.Web.UI.Page
{
   

    protected void Page_Load(object sender, EventArgs e)
    {
        Int64 total_view_state_size = 0;

        foreach (String Key in Session.Contents)
        {
            if (Session[Key] != null)
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter writer = 
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                // The size is the length of a BinaryFormatter serialization; a value whose type is
                // not serializable makes Serialize throw, and the page fails.
                writer.Serialize(memoryStream, Session[Key]);

                long currentAccessedValueSize = memoryStream.Length;
                total_view_state_size += memoryStream.Length;
                // Each entry repeats the value's ToString text twice before the size.
                ListBox1.Items.Add("[" + Key + "]=" + Session[Key].ToString() + Session[Key].ToString() + ",Size=" + currentAccessedValueSize);

            }
        }

        TextBox1.Text = total_view_state_size.ToString();
    }
}
