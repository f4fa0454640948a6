/*
 * Round-trips items through the CSV transfers: backup and import of the program's own format,
 * import of another marketplace's export, and template import followed by making an item from a
 * template. Every transfer goes through a FileTransferForm answered by AnswerFile, which is
 * registered before the menu click. The tests then compare database rows, tree node counts and the
 * report text the dialog leaves on screen.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using GalveVan.Lib.Util;
using GalveVan.UI.Forms;
using Xunit;

namespace GalveVan.Tests
{
    public class CsvTests
    {
        /// <summary>Names the file, starts, and when the dialog stays open to report, reads and closes it.</summary>
        private static string[] AnswerFile(string file)
        {
            // A one-element array carries the report out, because the callback runs later, during
            // the click that shows the dialog, after AnswerFile has returned. said[0] stays null
            // if the dialog never remains visible once the transfer is complete.
            string[] said = new string[1];
            App.Answer<FileTransferForm>(delegate(FileTransferForm f)
            {
                f.path.Text = file;
                f.start.PerformClick();
                // A WinForms timer ticks on the UI thread, so it can read the label. It polls
                // every 50 ms and reads the report only when the transfer is complete and the
                // dialog is still shown, then closes the dialog.
                Timer wait = new Timer();
                wait.Interval = 50;
                wait.Tick += delegate
                {
                    if (f.IsTransferComplete() && f.Visible) { wait.Stop(); said[0] = f.label.Text; f.Close(); }
                };
                wait.Start();
            });
            return said;
        }

        /// <summary>
        /// The data stresses the format: a title with a comma and quotes, a description with a line
        /// break, a kept iid 42 with Loc_edit 0, and three item_cat links, one of them to lcid 0.
        /// Only type 1 categories are deleted, so the import itself must recreate 夏装.
        /// </summary>
        [Fact]
        public void BackupThenImportGivesTheSameItems()
        {
            using (App app = new App())
            {
                string file = Path.Combine(app.Dir, "backup.csv");
                App.Sql("INSERT INTO category (lcid, parent, name, type) VALUES (50, 0, '夏装', 1)");
                App.Sql("INSERT INTO item (catelogtype, item_name, item_desc, iid, Loc_edit) VALUES (1, '甲, \"引号\"', '一行\n二行', '0', 1), (3, '乙', '', '42', 0)");
                App.Sql("INSERT INTO item_cat VALUES (1, 50, 1), (1, 0, 1), (2, (SELECT lcid FROM category WHERE name = '特价'), 3)");
                AnswerFile(file);
                app.Click("menuStrip1", "数据", "备份");
                Assert.Equal(3, Csv.Read(File.ReadAllText(file)).Count);
                App.Sql("DELETE FROM item; DELETE FROM item_cat; DELETE FROM category WHERE type = 1");
                app.Choose("本地商品");
                AnswerFile(file);
                app.Click("menuStrip1", "数据", "导入");
                Assert.Equal("甲, \"引号\"", app.List.Items[0].Text);
                Assert.Equal("一行\n二行", App.Scalar("SELECT item_desc FROM item WHERE catelogtype = 1"));
                Assert.Equal("42", App.Scalar("SELECT iid FROM item WHERE catelogtype = 3"));
                Assert.Equal(0L, App.Scalar("SELECT Loc_edit FROM item WHERE catelogtype = 3"));
                Assert.Equal("夏装 1", app.NodeText("夏装"));
                Assert.Equal("特价 1", app.NodeText("特价"));
                // Three links were backed up but two come back. 夏装 and 特价 each count 1 again, so
                // the link to lcid 0 is the one not restored.
                Assert.Equal(2L, App.Scalar("SELECT COUNT(*) FROM item_cat"));
            }
        }

        [Fact]
        public void OtherMarketplaceFileIsMappedAndBadRowsAreReported()
        {
            using (App app = new App())
            {
                string file = Path.Combine(app.Dir, "other.csv");
                File.WriteAllText(file, "宝贝名称,宝贝价格,宝贝数量,新旧程度,省,城市,有效期,运费承担,平邮,快递,EMS,发票,保修,橱窗推荐,宝贝描述\n"
                    + "外套,99.5,3,二手,浙江,杭州,14,买家,5,10,20,1,0,1,<p>好</p>\n"
                    + ",1,1,全新,,,7,卖家,,,,0,0,0,\n"
                    + "帽子,abc,1,全新,,,7,卖家,,,,0,0,0,\n", new UTF8Encoding(true));
                app.Choose("本地商品");
                string[] said = AnswerFile(file);
                app.Click("toolStripWithTransparentLabel1", "导入", "导入淘宝商品");
                Assert.Equal("导入 1 个商品，略过 2 行：第 3 行：没有宝贝名称；第 4 行：宝贝价格不是数字：abc", said[0]);
                Assert.Equal("外套|9950|3|1|浙江杭州|14|5,10,20|1|0|1|<p>好</p>", App.Scalar(
                    "SELECT item_name || '|' || item_price || '|' || item_count || '|' || item_quality || '|' || item_province || item_city || '|' || item_period || '|' || vt_item_shipping_cost || '|' || item_has_invoice || '|' || item_has_warranty || '|' || loc_is_recommand || '|' || item_desc FROM item WHERE catelogtype = 1"));
                Assert.Equal(1, app.List.Items.Count);
            }
        }

        [Fact]
        public void TemplatesAreImportedAndItemsMadeFromThem()
        {
            using (App app = new App())
            {
                string file = Path.Combine(app.Dir, "templates.csv");
                File.WriteAllText(file, "item_name,item_price,categories\n模板甲,500,2:常用|3:特价\n太贵,99999999999,\n");
                string[] said = AnswerFile(file);
                app.Click("menuStrip1", "模板", "导入模板");
                Assert.StartsWith("导入 1 个商品，略过 1 行：第 3 行", said[0]);
                Assert.Equal("常用 1", app.NodeText("常用"));
                Assert.Equal(1L, App.Scalar("SELECT item_status FROM item"));
                app.Choose("商品模板");
                app.SelectRows(0);
                App.Answer<CreateItem>(delegate(CreateItem dialog)
                {
                    Assert.Equal("模板甲", dialog.detail.title.Text);
                    Assert.Equal("特价", dialog.detail.shopCat.Text);
                    dialog.detail.onSale.Checked = true;
                    dialog.AcceptButton.PerformClick();
                });
                app.Click("menuStrip1", "模板", "模板建商品");
                Assert.Equal("20500特价", App.Scalar("SELECT catelogtype || item_status || item_price || name FROM item JOIN item_cat USING (loc_id) JOIN category USING (lcid) WHERE loc_id = 2"));
                Assert.Equal("商品模板 1", app.NodeText("商品模板"));
            }
        }
    }
}
