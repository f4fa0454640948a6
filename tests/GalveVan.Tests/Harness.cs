/*
 * App boots MainWindow the way the program does, with ApplicationConfig pointed at a fresh
 * temporary directory and a MarketServer on a free loopback port, and then drives the window
 * through reflection on its private fields and handlers. Tests build App in a using block. The
 * constructor must finish before Get, Call or Click is used, and Dispose tears down timers, extra
 * forms, the window and the server, in that order. A modal dialog blocks the test thread, so it is
 * answered by arming a WinForms timer with Answer before the action that opens it; the modal loop
 * still runs timer ticks. Pending is static and shared by every App, which holds only because
 * tests in this assembly never run in parallel.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GalveVan.Config;
using GalveVan.Lib.Util;
using GalveVan.UI.Controls;
using MarketStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalveVan.Tests
{
    /// <summary>
    /// The program as Program starts it: MainWindow on a temporary DataDir, the marketplace stand-in
    /// in-process on a free loopback port, shown under Xvfb.
    /// </summary>
    public class App : IDisposable
    {
        public MainWindow Window;
        public MarketServer Server;
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no dashes) makes the directory unique for each
        /// App, so no test sees another's store or market file.
        /// </summary>
        public string Dir = Path.Combine(Path.GetTempPath(), "gv-" + Guid.NewGuid().ToString("N"));

        public App(bool serverUp = true)
        {
            Directory.CreateDirectory(Dir);
            // Binding to port 0 makes the OS choose a free port. The listener is stopped right
            // after its port is read, so MarketServer can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // These statics are assigned before the window is created, so MainWindow starts
            // against this test's data directory, URL and user.
            ApplicationConfig.DataDir = Path.Combine(Dir, "data");
            ApplicationConfig.ServerUrl = "http://127.0.0.1:" + port + "/";
            ApplicationConfig.USER_NAME = "demo_shop";
            Server = new MarketServer(port, Path.Combine(Dir, "market.json"));
            // With serverUp false the server object exists but nothing listens on the port.
            // Dispose still calls Stop on it.
            if (serverUp) Server.Start();
            Window = new MainWindow();
            Window.Show();
            // Waits until exactly one form is open. A leftover form or a window that never shows
            // makes Pump fail after its 15-second default.
            Pump(delegate { return Application.OpenForms.Count == 1; });
        }

        /// <summary>
        /// Both properties look up the private field by name on every access, so they always return
        /// whatever the window holds now.
        /// </summary>
        public LorbefenTree Tree { get { return Get<LorbefenTree>("lorbefenTree1"); } }
        public LorbefenItemList List { get { return Get<LorbefenItemList>("lorbefenItemList1"); } }

        public T Get<T>(string field)
        {
            // GetField gives null for a misspelled name, which surfaces as a
            // NullReferenceException; a wrong T throws InvalidCastException.
            return (T)typeof(MainWindow).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Window);
        }

        public object Call(string method, params object[] args)
        {
            // The args must match the handler's parameter list, and an exception thrown inside the
            // handler arrives wrapped in TargetInvocationException.
            return typeof(MainWindow).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Window, args);
        }

        /// <summary>Clicks a top-level entry of the tree's context menu on the selected node.</summary>
        public void TreeMenu(string text)
        {
            // The clicked item is a new ToolStripMenuItem that is not part of any menu, so only
            // its Text ties it to the real entry.
            Call("lorbefenTree1_TreeNodeContextMenuClicked", Tree, new ToolStripItemClickedEventArgs(new ToolStripMenuItem(text)));
        }

        /// <summary>Selects the tree node whose name (text before the count) is given.</summary>
        public void Choose(string name)
        {
            // When no node matches, Find returns null and this clears the selection.
            Tree.SelectedNode = Find(Tree.Nodes, name);
        }

        /// <summary>
        /// Depth-first, parent before children, so if two branches hold the same name the earlier
        /// one wins. Utils.GetKey drops the count, so a node "特价 1" matches the name "特价".
        /// </summary>
        public static TreeNode Find(TreeNodeCollection nodes, string name)
        {
            foreach (TreeNode node in nodes)
            {
                if (Utils.GetKey(node.Text) == name) return node;
                TreeNode found = Find(node.Nodes, name);
                if (found != null) return found;
            }
            return null;
        }

        public string NodeText(string name)
        {
            // Throws NullReferenceException when no node has that name.
            return Find(Tree.Nodes, name).Text;
        }

        public void SelectRows(params int[] rows)
        {
            // Every row not listed is deselected, so SelectRows() clears the selection and
            // SelectRows(0, 1) selects exactly the first two rows.
            foreach (ListViewItem row in List.Items) row.Selected = Array.IndexOf(rows, row.Index) >= 0;
        }

        /// <summary>Clicks the menu entry reached by the texts, from the named strip field.</summary>
        public void Click(string strip, params string[] path)
        {
            ToolStripItemCollection items = Get<ToolStrip>(strip).Items;
            ToolStripItem item = null;
            // Each text is looked up in the current level. Only a drop-down item moves the search
            // one level down, so the path needs at least one text, and the last one is the entry
            // that gets clicked.
            foreach (string text in path)
            {
                item = null;
                // No break, so with duplicate texts the last match in the collection is chosen.
                foreach (ToolStripItem i in items) if (i.Text == text) item = i;
                Assert.True(item != null, "no entry " + text);
                if (item is ToolStripDropDownItem) items = ((ToolStripDropDownItem)item).DropDownItems;
            }
            item.PerformClick();
        }

        /// <summary>
        /// Answers the next dialog of type T (or, with a name, of that type name) once it is shown.
        /// </summary>
        public static void Answer<T>(Action<T> answer, string typeName = null) where T : Form
        {
            // A WinForms timer ticks on the UI thread whenever messages are pumped, including
            // inside a modal dialog's loop. It is kept in Pending so Dispose can stop it if no
            // matching form ever appears.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            Pending.Add(timer);
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    // Requiring Visible keeps a form from being answered before it is shown.
                    // typeName narrows the match when T is as broad as Form.
                    if (form is T && form.Visible && (typeName == null || form.GetType().Name == typeName))
                    {
                        // The timer stops before the callback runs, so each Answer call handles
                        // one form at most.
                        timer.Stop();
                        answer((T)form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        private static System.Collections.Generic.List<System.Windows.Forms.Timer> Pending = new System.Collections.Generic.List<System.Windows.Forms.Timer>();

        /// <summary>Answers the next message box with the given result.</summary>
        public static void AnswerMessage(DialogResult result)
        {
            // Setting DialogResult on a modal form closes it and returns that value to the code
            // that showed it.
            Answer<Form>(delegate(Form f) { f.DialogResult = result; }, "MessageBoxForm");
        }

        public static void Pump(Func<bool> done, int ms = 15000)
        {
            // Polls the condition about every 10 ms and processes pending messages between polls.
            // The final Assert checks again, so a condition that turns true right at the deadline
            // still passes.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done(), "timed out");
        }

        public static object Scalar(string sql, params object[] args)
        {
            return Db.Scalar(sql, args);
        }

        /// <summary>The text of the last log window shown.</summary>
        public static string LogText()
        {
            string text = null;
            // Gives null when no ItemLogForm is open, which makes the Assert.Contains calls in the
            // tests fail.
            foreach (Form f in Application.OpenForms) if (f is GalveVan.UI.Forms.ItemLogForm) text = ((GalveVan.UI.Forms.ItemLogForm)f).textLog.Text;
            return text;
        }

        /// <summary>Runs SQL on the window's store, with @p0… parameters.</summary>
        public static void Sql(string sql, params object[] args)
        {
            Db.Exec(sql, args);
        }

        public void Dispose()
        {
            // Timers stop first, so a pending answer cannot act on forms that are closing or on
            // the next test's window.
            foreach (System.Windows.Forms.Timer timer in Pending) timer.Stop();
            Pending.Clear();
            // OpenForms is copied into an ArrayList because closing a form changes the live
            // collection while it is being iterated.
            foreach (Form form in new System.Collections.ArrayList(Application.OpenForms)) if (form != Window) form.Close();
            // Without ForceCloseMainWindow, closing with unuploaded edits shows the confirmation
            // that ClosingWithUnuploadedChangesAsksFirst answers with No, which would keep the
            // window open.
            Window.ForceCloseMainWindow = true;
            Window.Close();
            Window.Dispose();
            // A server that is already stopped can throw ObjectDisposedException here;
            // VersionCheckReadsTheServerOrGivesNull stops it partway through the test.
            try { Server.Stop(); } catch (ObjectDisposedException) { }
        }
    }
}
