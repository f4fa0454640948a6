/*
 * Base dialog for transfers: OnShown calls Prepare and, if it agrees, Start, which runs Work on a
 * BackgroundWorker. Work reports through Report, which updates the bar and label on the UI thread.
 * On success Done runs, then the form closes with OK unless Summary is set; on failure the error
 * is shown, logged, and the form closes after three seconds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GalveVan.Config;

namespace GalveVan.UI.Comm
{
    /// <summary>
    /// 传输对话框的共同部分：显示后在后台执行 Work 并显示进度，成功后自行关闭；
    /// 失败时显示原因，稍后关闭。每行日志写入 LogPath 文件。
    /// </summary>
    public class TransferForm : Form, INetCtrl
    {
        public string LogPath;
        protected internal Label label = new Label();
        protected ProgressBar bar = new ProgressBar();
        protected internal Button closeButton = new Button();
        private BackgroundWorker worker;
        /// <summary>
        /// Starts true so a dialog that never started does not count as an unfinished transfer;
        /// Start clears it and the completion handler sets it again.
        /// </summary>
        private bool complete = true;

        public TransferForm(string title)
        {
            Text = title;
            ClientSize = new Size(420, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            label.SetBounds(12, 10, 396, 36);
            bar.SetBounds(12, 48, 396, 20);
            closeButton.SetBounds(318, 76, 90, 26);
            closeButton.Text = "关闭";
            closeButton.Enabled = false;
            closeButton.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { label, bar, closeButton });
        }

        public bool IsTransferComplete()
        {
            return complete;
        }

        /// <summary>显示后的准备；返回 false 时不立即传输，由窗口稍后调用 Start（如选好文件后）。</summary>
        protected virtual bool Prepare()
        {
            return true;
        }

        /// <summary>传输结束后要告诉用户的话；不为空时窗口显示它并等用户关闭。</summary>
        protected string Summary;

        /// <summary>在后台线程执行的传输。</summary>
        protected virtual void Work()
        {
        }

        /// <summary>传输成功后在界面线程执行。</summary>
        protected virtual void Done()
        {
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (Prepare())
            {
                Start();
            }
        }

        protected void Start()
        {
            complete = false;
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += delegate { Work(); };
            worker.ProgressChanged += delegate(object s, ProgressChangedEventArgs a)
            {
                // Clamped to 0–100 so an out-of-range percent cannot throw from ProgressBar.Value;
                // a report without text keeps the previous label.
                bar.Value = Math.Max(0, Math.Min(100, a.ProgressPercentage));
                label.Text = a.UserState as string ?? label.Text;
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs a)
            {
                complete = true;
                if (a.Error == null)
                {
                    Done();
                    // Done runs first so it can set Summary before this check.
                    if (Summary == null)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                        return;
                    }
                    label.Text = Summary;
                    closeButton.Enabled = true;
                    return;
                }
                label.Text = "失败：" + a.Error.Message;
                Log(label.Text);
                closeButton.Enabled = true;
                // A WinForms timer ticks on the UI thread; it stops itself so Close runs once.
                Timer timer = new Timer();
                timer.Interval = 3000;
                timer.Tick += delegate { timer.Stop(); Close(); };
                timer.Start();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Only valid after Start, from inside Work. The percent is integer division: 1 of 3 gives
        /// 33, and a total of 0 gives 100.
        /// </summary>
        protected void Report(int done, int total, string text)
        {
            worker.ReportProgress(total == 0 ? 100 : done * 100 / total, text);
        }

        /// <summary>追加一行日志；第一次写时在数据目录的 logs 下建立日志文件。</summary>
        protected void Log(string line)
        {
            if (LogPath == null)
            {
                string dir = Path.Combine(ApplicationConfig.DataDir, "logs");
                Directory.CreateDirectory(dir);
                // The name comes from the runtime type and a millisecond timestamp, so each dialog
                // instance gets its own file unless LogPath was set beforehand.
                LogPath = Path.Combine(dir, GetType().Name + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".log");
            }
            File.AppendAllText(LogPath, line + Environment.NewLine);
        }
    }
}
