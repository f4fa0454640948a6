/*
 * These tests cover organizing items locally: moving, copying, shelving, deleting, restoring, drag
 * and drop, the edit menu, and which menu entries are enabled. Each test seeds rows with App.Sql,
 * and calls Tree.Init when it adds categories so they appear as nodes. It then chooses a node,
 * selects rows, arms any dialog answer, triggers the action through a menu, a key handler or a
 * reflected event handler, and checks the store with App.Scalar. Rows get loc_id 1, 2, 3… in
 * insert order, which the assertions rely on.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GalveVan.Lib.Util;
using GalveVan.Logic.Category;
using GalveVan.Logic.Items;
using GalveVan.UI.Forms;
using Xunit;

namespace GalveVan.Tests
{
    public class OrganizeTests
    {
        /// <summary>
        /// Must be called before the click that opens CategoryTree. When the dialog shows, the
        /// named node is selected and the dialog's accept button is clicked.
        /// </summary>
        private static void AnswerTarget(string node)
        {
            App.Answer<CategoryTree>(delegate(CategoryTree dialog)
            {
                dialog.tree.SelectedNode = App.Find(dialog.tree.Nodes, node);
                dialog.AcceptButton.PerformClick();
            });
        }

        [Fact]
        public void MoveChangesTheKindAndLogsWhatCannotMove()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO category (lcid, parent, name, type) VALUES (50, 0, '夏装', 1), (60, 0, '常用', 2)");
                // item_status is 1 only for the catelogtype 5 row, the row listed under 商品模板 later
                // in this test.
                App.Sql("INSERT INTO item (catelogtype, item_name, Loc_edit, item_status) VALUES (1, '甲', 0, 0), (1, '乙', 0, 0), (5, '模', 0, 1), (2, '售', 0, 0)");
                // Item 1 is linked to the user category 50 and item 4 to 新品. Each item_cat row has
                // three values.
                App.Sql("INSERT INTO item_cat VALUES (1, 50, 1), (4, (SELECT lcid FROM category WHERE name = '新品'), 3)");
                app.Tree.Init();
                app.Choose("本地商品");
                app.SelectRows(0);
                AnswerTarget("仓库中的商品");
                app.Click("menuStrip1", "商品", "移动商品");
                // Moving 甲 to 仓库中的商品 sets catelogtype 3, marks the row edited and removes its
                // category link.
                Assert.Equal(3L, App.Scalar("SELECT catelogtype FROM item WHERE loc_id = 1"));
                Assert.Equal(1L, App.Scalar("SELECT Loc_edit FROM item WHERE loc_id = 1"));
                Assert.Equal(0L, App.Scalar("SELECT COUNT(*) FROM item_cat WHERE loc_id = 1"));
                // 甲 has left the 本地商品 list, so 乙 is now row 0.
                Assert.Equal("乙", app.List.Items[0].Text);
                app.SelectRows(0);
                AnswerTarget("本地商品");
                app.Click("menuStrip1", "商品", "移动商品");
                // Moving into the node the item is already in changes nothing and logs one line.
                // The carriage returns are removed so the comparison holds for either line ending.
                Assert.Equal("乙：商品已在目标分类中\n", App.LogText().Replace("\r", ""));
                app.Choose("商品模板");
                app.SelectRows(0);
                AnswerTarget("常用");
                app.Click("menuStrip1", "商品", "移动商品");
                Assert.Equal(60L, App.Scalar("SELECT lcid FROM item_cat WHERE loc_id = 3"));
                app.Choose("出售中的商品");
                app.SelectRows(0);
                AnswerTarget("仓库中的商品");
                app.Click("menuStrip1", "商品", "移动商品");
                // Moving the on-sale item 4 to stock keeps its 新品 link, as CatLine shows.
                Assert.Equal("新品", Item.Load(4).CatLine);
            }
        }

        [Fact]
        public void CopyMakesNewItemsInTheTarget()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name, iid, Loc_edit) VALUES (2, '在售', '77', 0)");
                app.Choose("出售中的商品");
                app.SelectRows(0);
                AnswerTarget("特价");
                app.Click("contextMenuStrip1", "复制商品");
                Assert.Equal(2L, App.Scalar("SELECT COUNT(*) FROM item"));
                // The copy is a new row, loc_id 2, with iid "0" (not on the server). It keeps the
                // source's catelogtype 2 and is counted under 特价.
                Assert.Equal("0", App.Scalar("SELECT iid FROM item WHERE loc_id = 2"));
                Assert.Equal(2L, App.Scalar("SELECT catelogtype FROM item WHERE loc_id = 2"));
                Assert.Equal("特价 1", app.NodeText("特价"));
            }
        }

        [Fact]
        public void ShelvingMovesBetweenStockAndSale()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name, Loc_edit) VALUES (3, '库存', 0)");
                app.Choose("仓库中的商品");
                app.SelectRows(0);
                app.Click("menuStrip1", "商品", "商品上架");
                Assert.Equal(2L, App.Scalar("SELECT catelogtype FROM item"));
                Assert.Equal(1L, App.Scalar("SELECT Loc_edit FROM item"));
                // After 上架 the item no longer belongs to 仓库中的商品, so the list shown for that node
                // is empty.
                Assert.Equal(0, app.List.Items.Count);
                app.Choose("出售中的商品");
                app.SelectRows(0);
                app.Click("contextMenuStrip1", "商品下架");
                Assert.Equal(3L, App.Scalar("SELECT catelogtype FROM item"));
            }
        }

        [Fact]
        public void OverFiftyItemsGoThroughTheProgressDialog()
        {
            using (App app = new App())
            {
                // 51 rows, one more than the fifty in the test's name, bound through the @p0
                // parameter.
                for (int i = 0; i < 51; i++) App.Sql("INSERT INTO item (catelogtype, item_name) VALUES (3, @p0)", "商品" + i);
                app.Choose("仓库中的商品");
                // Select-all goes through the handler directly, so all 51 rows are selected before
                // 上架 runs.
                app.Call("MenuItem_edit_select_all_Click", null, null);
                app.Click("menuStrip1", "商品", "商品上架");
                Assert.Equal(51L, App.Scalar("SELECT COUNT(*) FROM item WHERE catelogtype = 2"));
                Assert.Equal("出售中的商品 51", app.NodeText("出售中的商品"));
            }
        }

        [Fact]
        public void DeleteLeavesTheCategoryThenTheRootThenForGood()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO category (lcid, parent, name, type) VALUES (50, 0, '夏装', 1)");
                App.Sql("INSERT INTO item (catelogtype, item_name) VALUES (1, '甲')");
                App.Sql("INSERT INTO item_cat VALUES (1, 50, 1)");
                app.Tree.Init();
                app.Choose("夏装");
                app.SelectRows(0);
                App.AnswerMessage(DialogResult.OK);
                app.Click("menuStrip1", "商品", "删除商品");
                // Deleting from the user category only removes the link; the item stays
                // catelogtype 1.
                Assert.Equal(0L, App.Scalar("SELECT COUNT(*) FROM item_cat"));
                Assert.Equal(1L, App.Scalar("SELECT catelogtype FROM item"));
                app.Choose("本地商品");
                app.SelectRows(0);
                App.AnswerMessage(DialogResult.OK);
                // The list gets focus as it would in real use before the Delete key reaches the
                // window's handler.
                app.List.Focus();
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Delete));
                // Deleting from 本地商品 sets catelogtype 6, so the row now shows under 回收站.
                Assert.Equal(6L, App.Scalar("SELECT catelogtype FROM item"));
                app.Choose("回收站");
                app.SelectRows(0);
                App.AnswerMessage(DialogResult.Cancel);
                app.Click("contextMenuStrip1", "删除商品");
                // Cancel on the confirmation keeps the row. The same delete answered OK then
                // removes it from the table.
                Assert.Equal(1L, App.Scalar("SELECT COUNT(*) FROM item"));
                app.SelectRows(0);
                App.AnswerMessage(DialogResult.OK);
                app.Click("contextMenuStrip1", "删除商品");
                Assert.Equal(0L, App.Scalar("SELECT COUNT(*) FROM item"));
            }
        }

        [Fact]
        public void RestorePutsItemsBackWhereTheyCameFrom()
        {
            using (App app = new App())
            {
                // loc_prev_type holds the type to return to. 甲 goes back to 3 on 还原, and 乙 stays
                // at 6 until 全部还原 returns it to 1.
                App.Sql("INSERT INTO item (catelogtype, loc_prev_type, item_name) VALUES (6, 3, '甲'), (6, 1, '乙')");
                app.Choose("回收站");
                app.SelectRows(0);
                app.Click("menuStrip1", "商品", "还原");
                Assert.Equal(3L, App.Scalar("SELECT catelogtype FROM item WHERE loc_id = 1"));
                Assert.Equal(6L, App.Scalar("SELECT catelogtype FROM item WHERE loc_id = 2"));
                app.TreeMenu("全部还原");
                Assert.Equal(1L, App.Scalar("SELECT catelogtype FROM item WHERE loc_id = 2"));
                Assert.Equal("回收站 0", app.NodeText("回收站"));
            }
        }

        private static void Drop(App app, string node)
        {
            TreeNode target = App.Find(app.Tree.Nodes, node);
            // A point 4 pixels inside the target's bounds, in screen coordinates as DragEventArgs
            // uses them. DragOver must select the target, as asserted, before DragDrop runs with
            // the same arguments.
            Point p = app.Tree.PointToScreen(new Point(target.Bounds.X + 4, target.Bounds.Y + 4));
            // The data object is null; the dragged rows travel through the fields StartDrag sets.
            DragEventArgs e = new DragEventArgs(null, 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.Move);
            app.Call("lorbefenTree1_DragOver", null, e);
            Assert.Same(target, app.Tree.SelectedNode);
            app.Call("lorbefenTree1_DragDrop", null, e);
        }

        private static void StartDrag(App app)
        {
            List<Item> items = new List<Item>();
            foreach (ListViewItem row in app.List.SelectedItems) items.Add((Item)row.Tag);
            // Sets the private fields a real drag start would fill: the selected rows' Item tags,
            // and the tag of the node they came from.
            typeof(MainWindow).GetField("templist", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app.Window, items);
            typeof(MainWindow).GetField("sNodeTag", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app.Window, app.Tree.GetSelectedNodeTag());
        }

        [Fact]
        public void DroppingRowsDeletesMovesOrCopiesByTheTarget()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO category (lcid, parent, name, type) VALUES (50, 0, '夏装', 1)");
                App.Sql("INSERT INTO item (catelogtype, item_name) VALUES (1, '甲'), (1, '乙'), (1, '丙'), (2, '售')");
                app.Tree.Init();
                // DragLeave is called once with no drag in progress; it must not fail.
                app.Call("lorbefenTree1_DragLeave", null, System.EventArgs.Empty);
                app.Choose("出售中的商品");
                app.SelectRows(0);
                StartDrag(app);
                Drop(app, "特价");
                // Dropping the on-sale item 4 onto 特价 marks it edited.
                Assert.Equal(1L, App.Scalar("SELECT Loc_edit FROM item WHERE loc_id = 4"));
                // Loc_edit is reset, so the next assertion reflects only the following drop.
                App.Sql("UPDATE item SET Loc_edit = 0");
                app.Choose("特价");
                app.SelectRows(0);
                StartDrag(app);
                Drop(app, "回收站");
                // Dropping from 特价 onto 回收站 only unlinks: catelogtype stays 2, Loc_edit becomes 1
                // and item_cat is empty, giving "2|1|0".
                Assert.Equal("2|1|0", App.Scalar("SELECT catelogtype || '|' || Loc_edit || '|' || (SELECT COUNT(*) FROM item_cat) FROM item WHERE loc_id = 4"));
                app.Choose("本地商品");
                app.SelectRows(0);
                StartDrag(app);
                Drop(app, "回收站");
                Assert.Equal(6L, App.Scalar("SELECT catelogtype FROM item WHERE loc_id = 1"));
                app.Choose("本地商品");
                app.SelectRows(0);
                StartDrag(app);
                // Each drop removes row 0 from 本地商品, so this drag takes 乙 (loc_id 2), which
                // becomes catelogtype 3.
                Drop(app, "仓库中的商品");
                Assert.Equal(3L, App.Scalar("SELECT catelogtype FROM item WHERE loc_id = 2"));
                app.Choose("本地商品");
                app.SelectRows(0);
                StartDrag(app);
                Drop(app, "夏装");
                // Dropping 丙 onto the user category 夏装 copies it rather than moving it, so the
                // table grows from 4 to 5 rows.
                Assert.Equal(5L, App.Scalar("SELECT COUNT(*) FROM item"));
                Assert.Equal("夏装 1", app.NodeText("夏装"));
            }
        }

        [Fact]
        public void EditMenuCutsCopiesPastesSelectsAndUndoes()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name) VALUES (1, '甲'), (1, '乙'), (1, '丙')");
                app.Choose("本地商品");
                app.SelectRows(0);
                app.List.Focus();
                // With row 0 selected, Ctrl+Shift+A leaves the other two rows selected.
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.Shift | Keys.A));
                Assert.Equal(2, app.List.SelectedIndices.Count);
                // Cut, then paste into 仓库中的商品: the two rows become catelogtype 3 and one undo step
                // is recorded.
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.X));
                app.Choose("仓库中的商品");
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.V));
                Assert.Equal(2L, App.Scalar("SELECT COUNT(*) FROM item WHERE catelogtype = 3"));
                Assert.Equal(1, Item.GetRedoOrUnDo());
                app.Click("menuStrip1", "编辑", "撤销");

                Assert.Equal(0L, App.Scalar("SELECT COUNT(*) FROM item WHERE catelogtype = 3"));
                Assert.Equal(0, Item.GetRedoOrUnDo());
                // MouseEnter refreshes the edit menu. After the undo, 撤销 is off, 重做 is on, and
                // paste is off because the cut has been used up.
                app.Call("MenuItem_edit_MouseEnter", null, null);
                Assert.False(app.Get<ToolStripMenuItem>("MenuItem_edit_undo").Enabled);
                Assert.True(app.Get<ToolStripMenuItem>("MenuItem_edit_redo").Enabled);
                Assert.False(app.Get<ToolStripMenuItem>("MenuItem_edit_paste").Enabled);
                app.Click("menuStrip1", "编辑", "重做");
                Assert.Equal(2L, App.Scalar("SELECT COUNT(*) FROM item WHERE catelogtype = 3"));
                app.Choose("本地商品");
                // Only 甲 is left in 本地商品. Copy and paste into the same node duplicates it, giving
                // two catelogtype 1 rows.
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.A));
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.C));
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.V));
                Assert.Equal(2L, App.Scalar("SELECT COUNT(*) FROM item WHERE catelogtype = 1"));
                Assert.Equal("本地商品 2", app.NodeText("本地商品"));
                app.Choose("出售中的商品");
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.V));
                Assert.Equal(1L, App.Scalar("SELECT COUNT(*) FROM item WHERE catelogtype = 2"));
                // Ctrl+Z takes back only the paste into 出售中的商品.
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.Z));
                Assert.Equal(0L, App.Scalar("SELECT COUNT(*) FROM item WHERE catelogtype = 2"));
                app.Choose("回收站");
                // Pasting into 回收站 records nothing, so GetRedoOrUnDo stays 0.
                app.Call("MainWindow_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.V));
                Assert.Equal(0, Item.GetRedoOrUnDo());
            }
        }

        private static bool Enabled(App app, string strip, string text)
        {
            // MenuItem_commodity is a menu item, so its DropDownItems are searched; any other name
            // is read as a ContextMenuStrip. An unknown text throws KeyNotFoundException.
            foreach (ToolStripItem item in (strip == "MenuItem_commodity" ? app.Get<ToolStripMenuItem>(strip).DropDownItems : app.Get<ContextMenuStrip>(strip).Items))
                if (item.Text == text) return item.Enabled;
            throw new KeyNotFoundException(text);
        }

        [Fact]
        public void MenusFollowTheNodeKind()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name, item_status) VALUES (2, '售', 0), (3, '库', 0), (5, '模', 1), (6, '废', 0), (2, '售二', 0)");
                app.Choose("出售中的商品");
                app.SelectRows(0);
                app.Call("MenuItem_commodity_MouseEnter", null, null);
                Assert.False(Enabled(app, "MenuItem_commodity", "商品上架"));
                Assert.True(Enabled(app, "MenuItem_commodity", "商品下架"));
                // The first batch entry is enabled only when more than one row is selected: off
                // with one row, on with two.
                app.Call("MenuItem_batch_DropDownOpened", null, null);
                Assert.False(app.Get<ToolStripMenuItem>("MenuItem_batch").DropDownItems[0].Enabled);
                app.SelectRows(0, 1);
                app.Call("MenuItem_batch_DropDownOpened", null, null);
                Assert.True(app.Get<ToolStripMenuItem>("MenuItem_batch").DropDownItems[0].Enabled);
                app.Call("toolStripDropDownBatch_MouseEnter", null, null);
                Assert.True(app.Get<ToolStripDropDownButton>("toolStripDropDownBatch").DropDownItems[0].Enabled);
                app.Choose("仓库中的商品");
                app.SelectRows(0);
                app.Call("contextMenuStrip1_Opening", null, new System.ComponentModel.CancelEventArgs());
                Assert.True(Enabled(app, "contextMenuStrip1", "商品上架"));
                Assert.False(Enabled(app, "contextMenuStrip1", "商品下架"));
                app.Choose("商品模板");
                app.SelectRows(0);
                app.Call("contextMenuStrip1_Opening", null, new System.ComponentModel.CancelEventArgs());
                Assert.True(Enabled(app, "contextMenuStrip1", "移动模板") && Enabled(app, "contextMenuStrip1", "删除模板"));
                // 模板建商品 is checked in two places: the context menu entry must be Available and the
                // template menu entry must be Enabled.
                Assert.True(app.Get<ToolStripMenuItem>("模板建商品ToolStripMenuItem1").Available);
                app.Call("MenuItem_template_MouseEnter", null, null);
                Assert.True(app.Get<ToolStripMenuItem>("模板建商品ToolStripMenuItem").Enabled);
                app.Choose("回收站");
                app.SelectRows(0);
                app.Call("contextMenuStrip1_Opening", null, new System.ComponentModel.CancelEventArgs());
                Assert.True(Enabled(app, "contextMenuStrip1", "还原"));
                Assert.False(Enabled(app, "contextMenuStrip1", "移动商品"));
                Assert.True(Enabled(app, "contextMenuStrip1", "删除商品"));
                app.Call("MenuItem_commodity_MouseEnter", null, null);
                TreeNode local = App.Find(app.Tree.Nodes, "本地商品");
                // OnMouseDown is invoked directly with a right-button press on 本地商品, to check that
                // a right click selects the node under the cursor.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(app.Tree,
                    new object[] { new MouseEventArgs(MouseButtons.Right, 1, local.Bounds.X + 2, local.Bounds.Y + 2, 0) });
                Assert.Same(local, app.Tree.SelectedNode);
                app.Call("MenuItem_commodity_MouseEnter", null, null);
                // With 本地商品 chosen this way, 搜索商品 is enabled and 移动商品 is not.
                Assert.True(Enabled(app, "MenuItem_commodity", "搜索商品"));
                Assert.False(Enabled(app, "MenuItem_commodity", "移动商品"));
            }
        }
    }
}
