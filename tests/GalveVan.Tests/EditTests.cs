/*
 * Exercises single-item editing: the detail pane's save button and its validation messages, new
 * items from the toolbar and the tree, the edit command, keyword and advanced search, and category
 * upkeep in the tree. Dialogs are answered by callbacks registered with App.Answer before the
 * click that opens them. Results are read back from the item table, the list rows and the node
 * captions, whose trailing number is the count of items under the node. Prices typed in yuan are
 * stored times 100.
 */
using System.Windows.Forms;
using GalveVan.Lib.Util;
using GalveVan.Logic.Items;
using GalveVan.UI.Forms;
using GalveVan.UI.Items;
using Xunit;

namespace GalveVan.Tests
{
    public class EditTests
    {
        /// <summary>Fills the new-item dialog with a title (and the on-sale choice) and confirms.</summary>
        private static void AnswerCreate(string title, bool onSale)
        {
            App.Answer<CreateItem>(delegate(CreateItem dialog)
            {
                dialog.detail.title.Text = title;
                dialog.detail.price.Text = "12.5";
                dialog.detail.onSale.Checked = onSale;
                dialog.AcceptButton.PerformClick();
            });
        }

        /// <summary>
        /// With no row selected, typing a title does not enable save. After the on-sale item is
        /// selected, the edits enable it. On save, 3.5 is stored as 350 and Loc_edit goes from 0 to
        /// 1. The row's title, class, price and quality columns follow the pane, and save is
        /// disabled again until the next edit.
        /// </summary>
        [Fact]
        public void SavingThePaneUpdatesTheItemAndItsRow()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name, iid, Loc_edit) VALUES (2, '旧标题', '5', 0)");
                ItemDetail pane = app.Get<ItemDetail>("itemDetail1");
                pane.title.Text = "无商品";
                Assert.False(pane.button_save_basic_info.Enabled);
                app.Choose("出售中的商品");
                app.SelectRows(0);
                pane.title.Text = "新标题";
                pane.price.Text = "3.5";
                pane.itemClass.SelectedIndex = pane.itemClass.FindStringExact("女装");
                pane.shopCat.SelectedIndex = 1;
                pane.quality.SelectedIndex = 1;
                Assert.True(pane.button_save_basic_info.Enabled);
                pane.button_save_basic_info.PerformClick();
                Assert.Equal("新标题", App.Scalar("SELECT item_name FROM item"));
                Assert.Equal(350L, App.Scalar("SELECT item_price FROM item"));
                Assert.Equal(1L, App.Scalar("SELECT Loc_edit FROM item"));
                // CatLine is read from the Item kept in the row's Tag; a Tag of any other type
                // gives null and fails the check.
                Assert.Equal("新品", app.List.Items[0].Tag is Item ? ((Item)app.List.Items[0].Tag).CatLine : null);
                Assert.Equal(new string[] { "新标题", "女装", (3.5).ToString() + "元", "二手" },
                    new string[] { app.List.Items[0].SubItems[0].Text, app.List.Items[0].SubItems[1].Text, app.List.Items[0].SubItems[2].Text, app.List.Items[0].SubItems[4].Text });
                Assert.False(pane.button_save_basic_info.Enabled);
                // Kind, iid and a shop category changed behind the pane (upload, move) are kept by a later save.
                App.Sql("UPDATE item SET catelogtype = 3, iid = '9'; UPDATE item_cat SET lcid = (SELECT lcid FROM category WHERE name = '特价')");
                pane.title.Text = "再改";
                pane.button_save_basic_info.PerformClick();
                Assert.Equal("3|9|再改|特价", App.Scalar("SELECT catelogtype || '|' || iid || '|' || item_name || '|' || name FROM item JOIN item_cat USING (loc_id) JOIN category USING (lcid)"));
                // With the item and its links deleted underneath the pane, a later save must not
                // recreate a shop-category link, so item_cat stays empty.
                App.Sql("DELETE FROM item; DELETE FROM item_cat");
                pane.title.Text = "已删";
                pane.button_save_basic_info.PerformClick();
                Assert.Equal(0L, App.Scalar("SELECT COUNT(*) FROM item_cat"));
            }
        }

        /// <summary>
        /// Each save shows one message for the first bad field, checked in turn: price abc, then a
        /// title of a single space, which counts as blank, then shipping choice 1 with the message
        /// for a non-numeric cost. The stored price stays 0 throughout, so none of the three saves
        /// wrote anything.
        /// </summary>
        [Fact]
        public void ABadFieldInThePaneShowsTheErrorAndSavesNothing()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name) VALUES (1, '标题')");
                app.Choose("本地商品");
                app.SelectRows(0);
                ItemDetail pane = app.Get<ItemDetail>("itemDetail1");
                pane.price.Text = "abc";
                pane.button_save_basic_info.PerformClick();
                Assert.True(pane.labelStdError.Visible);
                Assert.Equal("价格必须是数字", pane.labelStdError.Text);
                pane.price.Text = "1";
                pane.title.Text = " ";
                pane.button_save_basic_info.PerformClick();
                Assert.Equal("请填写商品标题", pane.labelStdError.Text);
                pane.title.Text = "x";
                pane.shipping.SelectedIndex = 1;
                pane.button_save_basic_info.PerformClick();
                Assert.Equal("运费必须是数字", pane.labelStdError.Text);
                Assert.Equal(0L, App.Scalar("SELECT item_price FROM item"));
            }
        }

        /// <summary>
        /// The item is made while 本地商品 is chosen, but with onSale ticked it lands as catelogtype 2
        /// and is counted under the on-sale node.
        /// </summary>
        [Fact]
        public void NewItemFromTheToolbarTakesTheShelfDecision()
        {
            using (App app = new App())
            {
                app.Choose("本地商品");
                AnswerCreate("新手机", true);
                app.Click("toolStripWithTransparentLabel1", "新建商品");
                Assert.Equal(2L, App.Scalar("SELECT catelogtype FROM item WHERE item_name = '新手机'"));
                Assert.Equal(1250L, App.Scalar("SELECT item_price FROM item"));
                Assert.Equal("出售中的商品 1", app.NodeText("出售中的商品"));
            }
        }

        /// <summary>
        /// Tree.Init is called after the SQL insert so the two new categories appear as nodes. A
        /// new item joins whichever node is chosen. From 夏装 it becomes that category's item. From
        /// 特价 it gets catelogtype 3. A template made from 常用 gets item_status 1 and is counted both
        /// under 常用 and under 商品模板.
        /// </summary>
        [Fact]
        public void NewItemsFromTheTreeJoinTheirNode()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO category (lcid, parent, name, type) VALUES (50, 0, '夏装', 1), (60, 0, '常用', 2)");
                app.Tree.Init();
                app.Choose("夏装");
                AnswerCreate("裙子", false);
                app.TreeMenu("新建商品");
                Assert.Equal("夏装 1", app.NodeText("夏装"));
                Assert.Equal("裙子", app.List.Items[0].Text);
                app.Choose("特价");
                AnswerCreate("特价品", false);
                app.TreeMenu("新建商品");
                Assert.Equal(3L, App.Scalar("SELECT catelogtype FROM item WHERE item_name = '特价品'"));
                Assert.Equal("特价 1", app.NodeText("特价"));
                app.Choose("常用");
                AnswerCreate("模板一", false);
                app.TreeMenu("新建模板");
                Assert.Equal(1L, App.Scalar("SELECT item_status FROM item WHERE item_name = '模板一'"));
                Assert.Equal("常用 1", app.NodeText("常用"));
                Assert.Equal("商品模板 1", app.NodeText("商品模板"));
            }
        }

        /// <summary>
        /// The edit command reuses CreateItem. After accept, the new title must reach the table,
        /// the list row and the detail pane, and the dialog must be closed, leaving one open form.
        /// </summary>
        [Fact]
        public void EditCommandSavesThroughTheUpdatePath()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name) VALUES (1, '旧')");
                app.Choose("本地商品");
                app.SelectRows(0);
                App.Answer<CreateItem>(delegate(CreateItem dialog)
                {
                    dialog.detail.title.Text = "改后";
                    dialog.AcceptButton.PerformClick();
                });
                app.Click("menuStrip1", "商品", "编辑");
                Assert.Equal("改后", App.Scalar("SELECT item_name FROM item"));
                Assert.Equal("改后", app.List.Items[0].Text);
                Assert.Equal("改后", app.Get<ItemDetail>("itemDetail1").title.Text);
                Assert.Equal(1, Application.OpenForms.Count);
            }
        }

        /// <summary>
        /// Three of the four titles contain T恤, and the keyword box alone lists two of them.
        /// Searching from the picture box with an empty keyword brings up a message, answered with
        /// OK. The advanced search from 本地商品 then lists only 红色T恤 and leaves no tree node selected.
        /// </summary>
        [Fact]
        public void KeywordAndAdvancedSearchFindByTitle()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name) VALUES (1, '红色T恤'), (2, '蓝色T恤'), (1, '裙子'), (6, 'T恤旧')");
                app.Get<TextBox>("tbKeyWord").Text = "T恤";
                Assert.Equal(2, app.List.Items.Count);
                app.Get<TextBox>("tbKeyWord").Text = "";
                App.AnswerMessage(DialogResult.OK);
                app.Call("pictureBoxSearch_Click", null, null);
                app.Choose("本地商品");
                App.Answer<Search>(delegate(Search dialog)
                {
                    dialog.keyword.Text = "T恤";
                    dialog.AcceptButton.PerformClick();
                });
                app.Click("menuStrip1", "商品", "搜索商品");
                Assert.Equal(1, app.List.Items.Count);
                Assert.Equal("红色T恤", app.List.Items[0].Text);
                Assert.Null(app.Tree.SelectedNode);
            }
        }

        /// <summary>
        /// A new subcategory starts at count 0, and linking item 1 to it raises the renamed node to
        /// 1. Deleting the category after OK on the confirmation removes its row and node but keeps
        /// the item, so 本地商品 still counts 1. Emptying the recycle bin removes only the catelogtype
        /// 6 item, leaving one row.
        /// </summary>
        [Fact]
        public void CategoriesAreMadeRenamedAndDeletedFromTheTree()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name) VALUES (1, '衬衫'), (6, '废品')");
                app.Choose("本地商品");
                App.Answer<TextInputForm>(delegate(TextInputForm f) { f.NewName = "春装"; f.AcceptButton.PerformClick(); });
                app.TreeMenu("新建子分类");
                Assert.Equal("春装 0", app.NodeText("春装"));
                long lcid = (long)App.Scalar("SELECT lcid FROM category WHERE name = '春装'");
                App.Sql("INSERT INTO item_cat VALUES (1, @p0, 1)", lcid);
                app.Choose("春装");
                App.Answer<RenameItem>(delegate(RenameItem f) { f.NewName = "春夏装"; f.AcceptButton.PerformClick(); });
                app.TreeMenu("重命名分类");
                Assert.Equal("春夏装", App.Scalar("SELECT name FROM category WHERE lcid = @p0", lcid));
                Assert.Equal("春夏装 1", app.NodeText("春夏装"));
                App.AnswerMessage(DialogResult.OK);
                app.TreeMenu("删除分类");
                Assert.Null(App.Scalar("SELECT name FROM category WHERE lcid = @p0", lcid));
                Assert.Null(App.Find(app.Tree.Nodes, "春夏装"));
                Assert.Equal("本地商品 1", app.NodeText("本地商品"));
                app.Choose("回收站");
                app.TreeMenu("清空回收站");
                Assert.Equal(1L, App.Scalar("SELECT COUNT(*) FROM item"));
                Assert.Equal(0, app.List.Items.Count);
                // A name of only spaces must keep the input form's accept button from being
                // enabled.
                TextInputForm empty = new TextInputForm("名称");
                empty.NewName = "  ";
                Assert.False(empty.AcceptButton is Button && ((Button)empty.AcceptButton).Enabled);
            }
        }

        [Fact]
        public void AboutOpensTheAboutBox()
        {
            using (App app = new App())
            {
                bool shown = false;
                // The callback records whether the third control's text starts with GalveVan
                // followed by a line break, then closes the box.
                App.Answer<AboutForm>(delegate(AboutForm f) { shown = f.Controls[2].Text.StartsWith("GalveVan\n"); f.Close(); });
                app.Click("menuStrip1", "帮助", "关于");
                Assert.True(shown);
            }
        }
    }
}
