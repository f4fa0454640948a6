/*
 * Base dialog with a fixed border, centred on its parent, whose OK and Cancel buttons close it
 * with the matching DialogResult and answer Enter and Esc.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GalveVan.UI.Comm
{
    /// <summary>带“确定”“取消”按钮的对话框的共同部分。</summary>
    public class DialogForm : Form
    {
        protected Button ok = new Button(), cancel = new Button();

        public DialogForm(string title, int width, int height)
        {
            Text = title;
            ClientSize = new Size(width, height);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ok.Text = "确定";
            cancel.Text = "取消";
            // Buttons are placed from the requested client size, e.g. width 400 puts OK at x 210
            // and Cancel at x 304; the anchor keeps them bottom-right.
            ok.SetBounds(width - 190, height - 36, 85, 26);
            cancel.SetBounds(width - 96, height - 36, 85, 26);
            ok.Anchor = cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ok.DialogResult = DialogResult.OK;
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(ok);
            Controls.Add(cancel);
        }
    }
}
