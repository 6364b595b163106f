/*
 * Builds a table of rate-entry rows, one for each item id named in the session, and hands the
 * entered rates back to the session as a dictionary keyed by item code. On first load it reads the
 * items from the database. For each row it creates a label, a textbox filtered to digits and the
 * period, and a hidden item-code field. It pre-fills rates from the existing session dictionary
 * and stores the row count in view state. On postback createControls rebuilds controls with the
 * same IDs so that posted values reattach before the button handlers run. Submit reads every row
 * back by ID into a new dictionary, and Cancel puts back the dictionary saved at first load.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Configuration;
using System.Collections.Generic;
using AjaxControlToolkit;

[CLSCompliant(false)]
public partial class AddGenerationRate : System.Web.UI.Page
{
    /// <summary>
    /// Logging helper; exceptions from the first-load query are written through it instead of being
    /// shown on the page.
    /// </summary>
    Export exp = new Export();
    protected void Page_Load(object sender, EventArgs e)
    {
        String Title = Request.QueryString["ID"];
        if (!this.Page.IsPostBack)
        {
            // The counter doubles as the ID suffix for each row and as the row count that later
            // postbacks rely on.
            NumberOfControls = 0;
            // SelectedItem is placed directly inside the IN list, so it is expected to hold
            // comma-separated item ids; for example, "3,7,12" yields three rows.
            string SelectedItem = (string)Session["SelectedItem"];
            Dictionary<string, string> tempDic = new Dictionary<string, string>();
            tempDic = (Dictionary<string, string>)Session["SchemeArray"];
            // Keeps the dictionary present on entry under a second key so that Cancel can put it
            // back.
            Session["SchemeArrayOld"] = tempDic;

            OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
            try
            {
                myConnection.Open();

                OdbcCommand myCommand = new OdbcCommand("select itemid,item from pitem where itemid in(" + SelectedItem + ") ", myConnection);
                OdbcDataReader myReader = myCommand.ExecuteReader();

                while (myReader.Read())
                {
                    string itemName = myReader[1].ToString();
                    string itemCode = myReader[0].ToString();
                    TableRow tr = new TableRow();

                    TableCell tc = new TableCell();
                    Label myLabel = new Label();
                    myLabel.Text = itemName;
                    myLabel.EnableViewState = true;
                    // The row index in every ID lets createControls and btnSubmit_Click find row i
                    // as "TextBox"+i and "Hidden"+i.
                    myLabel.ID = "Label" + NumberOfControls.ToString();
                    myLabel.CssClass = "tblLabel";
                    tc.Controls.Add(myLabel);
                    tr.Cells.Add(tc);

                    TableCell tc1 = new TableCell();
                    TextBox myTextBox = new TextBox();
                    myTextBox.ID = "TextBox" + NumberOfControls.ToString();
                    myTextBox.CssClass = "txtbox";
                    myTextBox.Width = 70;
                    tc1.Controls.Add(myTextBox);

                    RequiredFieldValidator myTextBoxValidator = new RequiredFieldValidator();
                    myTextBoxValidator.ID = "innerTextBoxValidator" + NumberOfControls.ToString();
                    myTextBoxValidator.ControlToValidate = myTextBox.ClientID;
                    myTextBoxValidator.ErrorMessage = "Rate should be Zero or Numeric.";
                    myTextBoxValidator.CssClass = "errLabel";
                    myTextBoxValidator.SetFocusOnError = true;

                    tc1.Controls.Add(myTextBoxValidator);
                    // The client-side filter allows only digits and the period, so "12.5" can be
                    // typed but "-1" cannot; the server does no parsing of the value.
                    FilteredTextBoxExtender fDictionaryEntry = new FilteredTextBoxExtender();
                    fDictionaryEntry.ID = "fteDictionaryEntry_" + NumberOfControls.ToString();
                    fDictionaryEntry.TargetControlID = myTextBox.UniqueID;
                    fDictionaryEntry.ValidChars = "0123456789.";
                    fDictionaryEntry.Enabled = true;

                    tc1.Controls.Add(fDictionaryEntry);
                    tr.Cells.Add(tc1);

                    // Items that already have an entry in the session dictionary show that rate,
                    // and the others start blank.
                    if ((Session["SchemeArray"] != null) && (tempDic.ContainsKey(itemCode)))
                    {
                        myTextBox.Text = tempDic[itemCode];
                    }

                    TableCell tc2 = new TableCell();
                    // The hidden field carries the item code through the postback, because the
                    // label holds only the item name.
                    HiddenField mycodeHiddenField = new HiddenField();
                    mycodeHiddenField.ID = "Hidden" + NumberOfControls.ToString();
                    mycodeHiddenField.Value = itemCode;
                    tc2.Controls.Add(mycodeHiddenField);
                    tr.Cells.Add(tc2);

                    Table1.Rows.Add(tr);

                    // After the loop this equals the number of rows read; three items give 3, with
                    // IDs 0 to 2.
                    NumberOfControls = NumberOfControls + 1;
                }
            }
            catch (Exception myException)
            {
                // On failure the rows added before the error stay on the page, and
                // NumberOfControls counts only those rows.
                exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", myException.ToString());
            }
            finally
            {
                if (myConnection.State == System.Data.ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
        }
        else
        {
            // Dynamic rows are not in the markup, so they are recreated here, before click
            // handlers run, so that posted text can be applied to them.
            createControls();
        }
    }

    /// <summary>
    /// Backed by view state so it survives postbacks; the first load sets it, and it must be set
    /// before it is read because the cast needs a stored int.
    /// </summary>
    protected int NumberOfControls
    {
        get
        {
            return (int)this.ViewState["NumControls"];
        }
        set
        {
            this.ViewState["NumControls"] = value;
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Restores the dictionary saved on first load, and the script then closes the popup
        // window.
        Session["SchemeArray"] = Session["SchemeArrayOld"];
        Response.Write("<script language='javascript'> {self.window.close();} </script>");

    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        int noOfRows = NumberOfControls;

        Dictionary<string, string> mydictionary = new Dictionary<string, string>();
        for (int i = 0; i < noOfRows; i++)
        {
            string hiddenId = "Hidden" + i.ToString();
            string textId = "TextBox" + i.ToString();

            HiddenField myhiddenfield = (HiddenField)this.FindControl(hiddenId);
            TextBox mytextbox = (TextBox)this.FindControl(textId);
            // The text is stored as typed, including empty; Dictionary.Add throws if two rows
            // carry the same item code.
            mydictionary.Add(myhiddenfield.Value, mytextbox.Text);
        }
        // Replaces the session dictionary wholesale, so rates for items not shown on this page are
        // dropped.
        Session["SchemeArray"] = mydictionary;
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Recreates the same control tree and IDs without touching the database; textbox and
    /// hidden-field values come back from the posted form.
    /// </summary>
    private void createControls()
    {
        int noOfRows = NumberOfControls;
        for (int i = 0; i < noOfRows; i++)
        {
            TableRow tr = new TableRow();

            TableCell tc = new TableCell();
            Label myLabel = new Label();
            myLabel.ID = "Label" + i.ToString();
            myLabel.CssClass = "tblLabel";
            tc.Controls.Add(myLabel);
            tr.Cells.Add(tc);

            TableCell tc1 = new TableCell();
            TextBox myTextBox = new TextBox();
            myTextBox.ID = "TextBox" + i.ToString();
            myTextBox.CssClass = "txtbox";
            tc1.Controls.Add(myTextBox);
            tr.Cells.Add(tc1);

            TableCell tc2 = new TableCell();
            HiddenField mycodeHiddenField = new HiddenField();
            mycodeHiddenField.ID = "Hidden" + i.ToString();
            tc2.Controls.Add(mycodeHiddenField);
            tr.Cells.Add(tc2);

            Table1.Rows.Add(tr);
        }
    }
}
