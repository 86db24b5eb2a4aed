/*
 * Builds a small About dialog entirely in code. It has a label with the product name and the
 * executing assembly's version, and one OK button that closes it.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BusinessCardReaderPro
{
    /// <summary>
    /// Shows the product's name and version, as the assembly gives them.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            // The version comes from the executing assembly, that is, the one that holds this
            // form.
            Label lblProduct = new Label
                                   {
                                       AutoSize = true,
                                       Location = new Point(12, 12),
                                       Text = Application.ProductName + "\nVersion " +
                                              Assembly.GetExecutingAssembly().GetName().Version
                                   };
            Button btnOk = new Button
                               {
                                   DialogResult = DialogResult.OK,
                                   Location = new Point(197, 70),
                                   Text = "OK"
                               };

            Controls.Add(lblProduct);
            Controls.Add(btnOk);
            // OK serves as both the accept and the cancel button, so Enter and Escape close the
            // dialog with DialogResult.OK.
            AcceptButton = btnOk;
            CancelButton = btnOk;
            ClientSize = new Size(284, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "About " + Application.ProductName;
        }
    }
}
