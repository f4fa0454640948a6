/*
 * Small dialogs: a read-only log viewer, a yes/no warning, a name input and an about box. Both
 * public ItemLogForm constructors go through the private one for layout and title, then fill the
 * text from a list or a file. TextInputForm keeps OK enabled only while the name is not blank, and
 * RenameItem only supplies its prompt.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GalveVan.UI.Comm;

namespace GalveVan.UI.Forms
{
    public enum ItemLogType { Copy_Move, DownloadProgress, Log, Upload, TaskList }

    /// <summary>显示一个日志文件，或一组“商品：原因”。</summary>
    public class ItemLogForm : Form
    {
        public TextBox textLog = new TextBox();

        public ItemLogForm(ArrayList lines, ItemLogType type)
            : this(type)
        {
            StringBuilder sb = new StringBuilder();
            foreach (object line in lines)
            {
                // Each entry becomes one line through its string form, and null entries give empty
                // lines.
                sb.AppendLine(Convert.ToString(line));
            }
            textLog.Text = sb.ToString();
        }

        public ItemLogForm(string logPath, ItemLogType type)
            : this(type)
        {
            // A missing log file shows an empty box instead of throwing.
            textLog.Text = File.Exists(logPath) ? File.ReadAllText(logPath, Encoding.UTF8) : "";
        }

        private ItemLogForm(ItemLogType type)
        {
            // Copy_Move and TaskList show a list of unfinished items; every other type is titled
            // as a log.
            Text = type == ItemLogType.Copy_Move || type == ItemLogType.TaskList ? "未能完成的商品" : "日志";
            ClientSize = new Size(520, 320);
            StartPosition = FormStartPosition.CenterParent;
            textLog.Multiline = true;
            textLog.ReadOnly = true;
            textLog.ScrollBars = ScrollBars.Both;
            textLog.Dock = DockStyle.Fill;
            Controls.Add(textLog);
        }
    }

    /// <summary>警告：显示原因和一个问题，回答“是”或“否”。</summary>
    public class Warning : Form
    {
        private Label question = new Label();

        public Warning(string text)
        {
            Text = "商铺管家";
            ClientSize = new Size(360, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            Label reason = new Label();
            reason.Text = text;
            reason.SetBounds(12, 10, 336, 44);
            reason.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            question.Text = "您确定要关闭吗？";
            question.SetBounds(12, 56, 336, 20);
            Button yes = new Button(), no = new Button();
            yes.Text = "是";
            no.Text = "否";
            // These results close the form when it is shown as a dialog, so the caller reads Yes
            // or No from ShowDialog.
            yes.DialogResult = DialogResult.Yes;
            no.DialogResult = DialogResult.No;
            yes.SetBounds(174, 84, 80, 26);
            no.SetBounds(266, 84, 80, 26);
            yes.Anchor = no.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Esc answers No.
            CancelButton = no;
            Controls.AddRange(new Control[] { reason, question, yes, no });
        }

        /// <summary>
        /// Replaces the default question.
        /// </summary>
        public string LableText
        {
            set { question.Text = value; }
        }
    }

    /// <summary>输入一个名称；名称为空时不能确定。</summary>
    public class TextInputForm : DialogForm
    {
        private TextBox input = new TextBox();

        public TextInputForm(string prompt)
            : base("商铺管家", 320, 100)
        {
            Label label = new Label();
            label.Text = prompt;
            label.SetBounds(12, 14, 90, 20);
            input.SetBounds(104, 12, 204, 22);
            Controls.Add(label);
            Controls.Add(input);
            // Setting NewName also runs this handler, so a preset name enables OK.
            input.TextChanged += delegate { ok.Enabled = input.Text.Trim().Length > 0; };
        }

        public string NewName
        {
            // The name is returned trimmed, so it never includes leading or trailing spaces.
            get { return input.Text.Trim(); }
            set { input.Text = value; }
        }
    }

    public class RenameItem : TextInputForm
    {
        public RenameItem()
            : base("新名称：")
        {
        }
    }

    public class AboutForm : DialogForm
    {
        public AboutForm()
            : base("关于", 320, 120)
        {
            Label label = new Label();
            // The version comes from the running assembly's name.
            label.Text = Application.ProductName + "\n版本 " + typeof(AboutForm).Assembly.GetName().Version;
            label.SetBounds(12, 12, 296, 50);
            Controls.Add(label);
            // Only OK is shown.
            cancel.Visible = false;
        }
    }
}
