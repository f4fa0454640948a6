/*
 * These tests drive the marketplace sync. Each starts App with a running MarketServer (or one not
 * started), seeds the local store through App.Sql and the server through Server.Post, triggers
 * upload, download, store sync or the version check, and then checks the store rows, the tree
 * counts, the log window text and the items the server holds.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GalveVan.Lib.RemoteAccess;
using GalveVan.Lib.Util;
using GalveVan.Logic.Classes;
using GalveVan.Logic.Items;
using GalveVan.Logic.Version;
using GalveVan.UI.Forms;
using Xunit;

namespace GalveVan.Tests
{
    public class MarketTests
    {
        /// <summary>
        /// Posts one item with iid "0", price 500, the given state and shop category ids. The tests
        /// below expect the first item the server accepts to carry iid "1001".
        /// </summary>
        private static void Remote(string name, string state, params string[] shopCats)
        {
            Dictionary<string, object> item = new Dictionary<string, object>();
            item["iid"] = "0";
            item["item_name"] = name;
            item["item_price"] = 500;
            item["state"] = state;
            item["shop_cats"] = new ArrayList(shopCats);
            Server.Post("items", item);
        }

        [Fact]
        public void CategorySyncAtStartFillsTheStore()
        {
            using (App app = new App())
            {
                // Category sync runs while App is being built, so the shop categories and their
                // zero counts already exist when the test starts.
                Assert.Equal("新品 0", app.NodeText("新品"));
                Assert.Equal(31, XbManager.GetXbOption("201"));
                Assert.Equal(2, Logic.Model.Model.SCTEmplateList.Count);
                Assert.Equal(1, Logic.User.User.Instance.XbStatus);
            }
        }

        [Fact]
        public void UploadSendsNewAndChangedItemsAndLogsTheRefusedOne()
        {
            using (App app = new App())
            {
                // Three edited rows with loc_id 1 to 3: a titled item with catelogtype 2, an
                // untitled one with catelogtype 3, and one with catelogtype 1. Only the first
                // uploads, the second is logged as refused, and the third appears nowhere in the
                // log.
                App.Sql("INSERT INTO item (catelogtype, item_name, Loc_edit) VALUES (2, '手机', 1), (3, '', 1), (1, '本地', 1)");
                App.Sql("INSERT INTO item_cat VALUES (1, (SELECT lcid FROM category WHERE name = '新品'), 3)");
                // An entry is recorded first, so the assertion that follows shows the upload
                // leaves GetRedoOrUnDo at -1.
                Item.Record(new List<int> { 1 }, delegate { });
                app.Click("toolStripWithTransparentLabel1", "上传");
                Assert.Equal(-1, Item.GetRedoOrUnDo());
                // The uploaded row takes the iid the server assigned, and Loc_edit drops back to
                // 0.
                Assert.Equal("1001", App.Scalar("SELECT iid FROM item WHERE loc_id = 1"));
                Assert.Equal(0L, App.Scalar("SELECT Loc_edit FROM item WHERE loc_id = 1"));
                string log = App.LogText();
                Assert.Contains("已上传：手机", log);
                Assert.Contains("未上传：：商品标题不能为空", log);
                Assert.DoesNotContain("本地", log);
                List<Dictionary<string, object>> remote = ItemSync.RemoteItems("1");
                Assert.Single(remote);
                Assert.Equal("onsale", remote[0]["state"]);
            }
        }

        [Fact]
        public void DownloadAddsItemsByStateAndKeepsLocalChanges()
        {
            using (App app = new App())
            {
                // The first item posted here becomes iid 1001 on the server, the same iid as the
                // locally edited row inserted below. This is the collision the download must not
                // overwrite.
                Remote("在售", "onsale", "2");
                Remote("库存", "instock");
                Remote("违规", "illegal");
                App.Sql("INSERT INTO item (catelogtype, item_name, iid, Loc_edit) VALUES (2, '本地改过', '1001', 1)");
                app.Click("menuStrip1", "商品", "下载");
                Assert.Equal(2L, App.Scalar("SELECT catelogtype FROM item WHERE item_name = '本地改过'"));
                Assert.Equal(3L, App.Scalar("SELECT catelogtype FROM item WHERE item_name = '库存'"));
                Assert.Equal((long)(int)Logic.Category.CateLogType.违规下架, App.Scalar("SELECT catelogtype FROM item WHERE item_name = '违规'"));
                // No row named 在售 exists, because the download left the edited local row under its
                // own name.
                Assert.Null(App.Scalar("SELECT loc_id FROM item WHERE item_name = '在售'"));
                Assert.Contains("未覆盖（本地有修改）：本地改过", App.LogText());
                // 特价 stays at 0, since the only remote item in shop category 2 was the one that
                // was not written.
                Assert.Equal("特价 0", app.NodeText("特价"));
            }
        }

        [Fact]
        public void NodeDownloadFetchesOnlyThatShopCategory()
        {
            using (App app = new App())
            {
                Remote("特价一", "onsale", "2");
                Remote("其他", "instock", "1");
                app.Choose("特价");
                app.TreeMenu("下载");
                // The node download fetches only the item in the chosen shop category, so the
                // instock item in category 1 never reaches the store.
                Assert.Equal(1L, App.Scalar("SELECT COUNT(*) FROM item"));
                Assert.Equal("特价 1", app.NodeText("特价"));
                Assert.Equal("特价一", app.List.Items[0].Text);
            }
        }

        [Fact]
        public void StoreSyncReplacesLocalOnlineItems()
        {
            using (App app = new App())
            {
                Remote("网站上的", "instock");
                // Five local rows: iid 1001 edited, iid 999 not on the server, and three with iid
                // "0" or empty. After sync the 1001 row carries the server's name, the 999 row is
                // gone, and the three rows without a real iid remain.
                App.Sql("INSERT INTO item (catelogtype, item_name, iid, Loc_edit) VALUES (3, '本地改过', '1001', 1), (2, '网站上没有', '999', 0), (1, '本地商品', '0', 1), (3, '未上传', '0', 1), (3, '空编号', '', 1)");
                // Armed before the click, because the sync waits on a message box that must be
                // answered OK.
                App.AnswerMessage(DialogResult.OK);
                app.Click("toolStripWithTransparentLabel1", "同步店铺");
                Assert.Equal("网站上的", App.Scalar("SELECT item_name FROM item WHERE iid = '1001'"));
                Assert.Null(App.Scalar("SELECT loc_id FROM item WHERE item_name = '网站上没有'"));
                Assert.NotNull(App.Scalar("SELECT loc_id FROM item WHERE item_name = '本地商品'"));
                Assert.NotNull(App.Scalar("SELECT loc_id FROM item WHERE item_name = '未上传'"));
                Assert.NotNull(App.Scalar("SELECT loc_id FROM item WHERE item_name = '空编号'"));
            }
        }

        [Fact]
        public void VersionCheckReadsTheServerOrGivesNull()
        {
            using (App app = new App())
            {
                Assert.Equal(new System.Version(1, 0, 0), VersionManager.GetVersionFromServer());
                app.Server.Stop();
                Assert.Null(VersionManager.GetVersionFromServer());
                // Runs the timer handler while the server is down. The test passes as long as this
                // call does not throw.
                app.Call("timer1_Tick", null, null);
            }
        }

        [Fact]
        public void ClosingWithUnuploadedChangesAsksFirst()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO item (catelogtype, item_name, Loc_edit) VALUES (2, 'a', 1)");
                string question = null;
                // Reads the text of the Warning's second control, then answers No, which must
                // leave the window open.
                App.Answer<Warning>(delegate(Warning w) { question = w.Controls[1].Text; w.DialogResult = DialogResult.No; });
                app.Window.Close();
                Assert.Equal("你确定关闭吗？", question);
                Assert.True(app.Window.Visible);
            }
        }

        [Fact]
        public void WithTheServerDownTheDialogsFailCleanly()
        {
            using (App app = new App(false))
            {
                // With no server listening, category sync leaves 店铺分类 at zero, and a download then
                // writes 失败 to the log.
                Assert.Equal("店铺分类 0", app.NodeText("店铺分类"));
                app.Click("menuStrip1", "商品", "下载");
                Assert.Contains("失败", App.LogText());
            }
        }
    }
}
