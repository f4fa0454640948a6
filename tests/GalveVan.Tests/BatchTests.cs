/*
 * Drives the batch-edit window end to end. Each test seeds two local items and opens a batch panel
 * from the menu bar, toolbar, context menu or tree entry. The window is answered by a callback
 * registered beforehand, and the item table is then read directly. Values are checked in their
 * stored form, so a price typed in yuan shows up multiplied by 100, and SUM(Loc_edit) counts how
 * many rows the batch marked as edited.
 */
using System.Windows.Forms;
using GalveVan.Lib.Util;
using GalveVan.UI.Batch;
using Xunit;

namespace GalveVan.Tests
{
    public class BatchTests
    {
        /// <summary>Fills the panel ("caption=value;…"), applies it to all rows, then confirms or cancels.</summary>
        private static void AnswerBatch(string inputs, bool confirm, string firstRowByHand = null)
        {
            // Pairs are split on ';' and then on '=', so a value can contain neither sign, and a
            // pair without '=' fails on kv[1] unless its control is a check box. A check box is
            // always ticked, whatever value is written after its caption. A combo value that
            // FindStringExact cannot find gives SelectedIndex -1, which leaves nothing chosen.
            App.Answer<BatchHostWindow>(delegate(BatchHostWindow host)
            {
                foreach (string pair in inputs.Split(';'))
                {
                    string[] kv = pair.Split('=');
                    Control input = host.inputs[kv[0]];
                    if (input is ComboBox) ((ComboBox)input).SelectedIndex = ((ComboBox)input).FindStringExact(kv[1]);
                    else if (input is CheckBox) ((CheckBox)input).Checked = true;
                    else input.Text = kv[1];
                }
                host.apply.PerformClick();
                // The hand-typed value goes into the first row's new-value cell after apply has
                // filled every row, so it overrides the applied value for that row only.
                if (firstRowByHand != null) host.itemListView.Rows[0].Cells[host.itemListView.NewValueColumIndex[0]].Value = firstRowByHand;
                (confirm ? host.ok : host.cancel).PerformClick();
            });
        }

        /// <summary>
        /// Both items start in category 201, with prices 100 and 200, and both are selected, so
        /// every batch in this class covers two rows.
        /// </summary>
        private static App Start()
        {
            App app = new App();
            App.Sql("INSERT INTO item (catelogtype, item_name, icid, item_desc, item_price) VALUES (1, '甲', '201', '旧描述', 100), (1, '乙', '201', '旧描述', 200)");
            app.Choose("本地商品");
            app.SelectRows(0, 1);
            return app;
        }

        /// <summary>
        /// Each row gives the panel's menu entry, its inputs, a SQL expression over item and the
        /// text expected for loc_id 2. For example, 12.5 yuan is stored as 1250. Finding 旧 and
        /// replacing it with 新 turns 旧描述 into 新描述, while an empty find text with replacement 全新
        /// replaces the whole description with 全新.
        /// </summary>
        [Theory]
        [InlineData("价格", "新价格(元)=12.5", "item_price", "1250")]
        [InlineData("图片", "图片文件=/tmp/a.png", "item_picture", "/tmp/a.png")]
        [InlineData("店铺内分类", "店铺分类=特价", "(SELECT name FROM category c JOIN item_cat ic ON ic.lcid = c.lcid WHERE ic.loc_id = item.loc_id)", "特价")]
        [InlineData("商品类目", "商品类目=女装", "icid", "101")]
        [InlineData("运费承担", "运费承担=买家;平邮=5;快递=10;EMS=20", "vt_item_shipping_cost", "5,10,20")]
        [InlineData("出售方式", "运费承担=买家;物流设置=江浙沪包邮", "scid", "11")]
        [InlineData("数量", "数量=9;限购=2", "item_count || '/' || item_buy_count", "9/2")]
        [InlineData("发票与保修", "发票=有;保修=有", "item_has_invoice || item_has_warranty", "11")]
        [InlineData("所在地", "省=浙江;城市=杭州", "item_province || item_city", "浙江杭州")]
        [InlineData("新旧程度", "新旧程度=二手", "item_quality", "1")]
        [InlineData("店铺推荐", "店铺推荐=是", "loc_is_recommand", "1")]
        [InlineData("HTML替换", "查找=旧;替换为=新", "item_desc", "新描述")]
        [InlineData("有效期", "有效期(天)=14", "item_period", "14")]
        [InlineData("全新详情描述", "查找=;替换为=全新", "item_desc", "全新")]
        public void EachPanelWritesItsFieldIntoEveryItem(string entry, string inputs, string column, string expected)
        {
            using (App app = Start())
            {
                AnswerBatch(inputs, true);
                app.Click("menuStrip1", "批量", entry);
                Assert.Equal(expected, Db.Scalar("SELECT " + column + " FROM item WHERE loc_id = 2").ToString());
                Assert.Equal(2L, Db.Scalar("SELECT SUM(Loc_edit) FROM item"));
            }
        }

        /// <summary>
        /// Cancelling leaves loc_id 1 at 100. With 3 applied and 7 typed into the first row, the
        /// rows end at 700 and 300, both amounts times 100, and both rows stay selected. Shipping
        /// costs with a non-numeric part (abc, x) leave vt_item_shipping_cost as an empty string,
        /// not a partial list.
        /// </summary>
        [Fact]
        public void ARowChangedByHandKeepsItsValueAndCancelChangesNothing()
        {
            using (App app = Start())
            {
                AnswerBatch("新价格(元)=3", false);
                app.Click("toolStripWithTransparentLabel1", "批量编辑", "价格");
                Assert.Equal(100L, Db.Scalar("SELECT item_price FROM item WHERE loc_id = 1"));
                app.SelectRows(0, 1);
                AnswerBatch("新价格(元)=3", true, "7");
                app.Click("contextMenuStrip1", "批量编辑", "价格");
                Assert.Equal(700L, Db.Scalar("SELECT item_price FROM item WHERE loc_id = 1"));
                Assert.Equal(300L, Db.Scalar("SELECT item_price FROM item WHERE loc_id = 2"));
                Assert.Equal(2, app.List.SelectedIndices.Count);
                AnswerBatch("运费承担=买家;平邮=abc;快递=1;EMS=x", true);
                app.Click("menuStrip1", "批量", "运费承担");
                Assert.Equal("", Db.Scalar("SELECT vt_item_shipping_cost FROM item WHERE loc_id = 2"));
            }
        }

        /// <summary>
        /// After the two boxes are ticked and confirmed, xb holds 5, and confirming again without
        /// touching the boxes keeps it at 5. The loop then sets the second item's category to 101
        /// and then to empty, so the two rows no longer share one category. Each time the entry
        /// must show a message box, not the batch window: said is set, and only the main form stays
        /// open.
        /// </summary>
        [Fact]
        public void ConsumerProtectionNeedsOneCategoryAndSetsTheBits()
        {
            using (App app = Start())
            {
                App.Answer<BatchHostWindow>(delegate(BatchHostWindow host)
                {
                    foreach (Control c in host.panel.Controls) if (c.Text == "如实描述" || c.Text == "假一赔三") ((CheckBox)c).Checked = true;
                    host.apply.PerformClick();
                    Assert.Equal("如实描述;", host.itemListView.Rows[0].Cells[4].Value);
                    Assert.Equal("如实描述;假一赔三;", host.itemListView.Rows[0].Cells[5].Value);
                    host.ok.PerformClick();
                });
                app.Click("contextMenuStrip1", "批量编辑", "消费者保障");
                Assert.Equal(5L, Db.Scalar("SELECT xb FROM item WHERE loc_id = 2"));
                App.Answer<BatchHostWindow>(delegate(BatchHostWindow host) { host.ok.PerformClick(); });
                app.Click("contextMenuStrip1", "批量编辑", "消费者保障");
                Assert.Equal(5L, Db.Scalar("SELECT xb FROM item WHERE loc_id = 2"));
                foreach (string icid in new string[] { "101", "" })
                {
                    App.Sql("UPDATE item SET icid = @p0 WHERE loc_id = 2", icid);
                    // The category-chosen handler is called directly so the list is reloaded after
                    // the SQL change; both rows are then selected again before the entry is
                    // opened.
                    app.Call("lorbefenTree1_CategoryChosen", app.Tree.GetSelectedNodeTag(), false);
                    app.SelectRows(0, 1);
                    string said = null;
                    App.Answer<Form>(delegate(Form f) { said = f.Controls.Count > 0 ? f.Text : null; f.DialogResult = DialogResult.OK; }, "MessageBoxForm");
                    app.Click("contextMenuStrip1", "批量编辑", "消费者保障");
                    Assert.NotNull(said);
                    Assert.Equal(1, Application.OpenForms.Count);
                }
            }
        }

        /// <summary>
        /// Choosing 女装 from the tree's batch entry gives both items of the category icid 101, the
        /// same value the per-row panel stores for 女装.
        /// </summary>
        [Fact]
        public void TheTreeBatchEntryEditsTheWholeCategory()
        {
            using (App app = Start())
            {
                AnswerBatch("商品类目=女装", true);
                app.Tree.MenuItem_batch_category.PerformClick();
                Assert.Equal(2L, Db.Scalar("SELECT COUNT(*) FROM item WHERE icid = '101'"));
            }
        }
    }
}
