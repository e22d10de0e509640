using System.Windows.Forms;

namespace TELVAREN.Tools
{
    /// <summary>
    /// Shows an error to the user, who may add a message and choose whether to send the report.
    /// </summary>
    public class ExceptionSenderForm : Form
    {
        private readonly Label ErrorLabel = new Label();
        private readonly TextBox MessageBox = new TextBox();

        public DialogResult Result { get; private set; }

        public string UserMessage
        {
            get { return MessageBox.Text; }
        }

        public string Error
        {
            set { ErrorLabel.Text = "An error occurred: " + value; }
        }

        public ExceptionSenderForm()
        {
            Text = "Send error report";
            Width = 400;
            Height = 260;
            Result = DialogResult.Cancel;
            ErrorLabel.SetBounds(10, 10, 370, 40);
            MessageBox.Multiline = true;
            MessageBox.SetBounds(10, 55, 370, 110);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(200, 180, 85, 28);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(295, 180, 85, 28);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { ErrorLabel, MessageBox, ok, cancel });
            FormClosed += (s, e) => Result = DialogResult;
        }
    }
}
