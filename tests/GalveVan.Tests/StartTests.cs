/*
 * Seeds items and categories with raw SQL, builds the category tree, then checks node counts, list
 * columns and the detail view as nodes and rows are chosen. The shipping and last-edit text
 * helpers are also called directly through app.Call on a bare Item, which pins their rules without
 * database rows. Each test owns its own App and disposes it.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using GalveVan.Logic.Items;
using Xunit;

namespace GalveVan.Tests
{
    public class StartTests
    {
        [Fact]
        public void ChoosingANodeListsItsItemsWithTheRowRules()
        {
            using (App app = new App())
            {
                App.Sql("INSERT INTO category (lcid, parent, name, type) VALUES (50, 0, '夏装', 1)");
                // Price 1999 must show as 19.99元 and the fee string 8,12,20 as three amounts with
                // two decimals and a trailing space; the timestamp 2 hours 3 minutes back gives
                // the 2小时3分 prefix.
                App.Sql("INSERT INTO item (catelogtype, item_name, item_price, vt_item_shipping_cost, icid, Loc_lasttime) VALUES (1, 'T恤', 1999, '8,12,20', '101', @p0)",
                    DateTime.Now.AddHours(-2).AddMinutes(-3).ToString("s"));
                // With no price, fee or icid, this row shows empty category and price text and
                // 卖家付费 for shipping, and item_quality 1 shows as 二手.
                App.Sql("INSERT INTO item (catelogtype, item_name, item_quality) VALUES (1, '裙子', 1)");
                App.Sql("INSERT INTO item_cat VALUES (2, 50, 1)");
                App.Sql("INSERT INTO item (catelogtype, item_name, item_status) VALUES (5, '模板', 1)");
                // A category named 新品 must already exist, because the test never inserts one;
                // without it the select adds no link and the 新品 count check fails.
                App.Sql("INSERT INTO item_cat SELECT 3, lcid, 3 FROM category WHERE name = '新品'");
                app.Tree.Init();
                Assert.Equal("本地商品 2", app.NodeText("本地商品"));
                Assert.Equal("夏装 1", app.NodeText("夏装"));
                Assert.Equal("新品 1", app.NodeText("新品"));
                Assert.Equal("店铺分类 1", app.NodeText("店铺分类"));
                app.Choose("本地商品");
                Assert.Equal(2, app.List.Items.Count);
                ListViewItem row = app.List.Items[0];
                Assert.Equal(new string[] { "T恤", "女装", (19.99).ToString() + "元", "平邮:8.00 快递:12.00 EMS:20.00 ", "全新", "7天" },
                    new string[] { row.SubItems[0].Text, row.SubItems[1].Text, row.SubItems[2].Text, row.SubItems[3].Text, row.SubItems[4].Text, row.SubItems[5].Text });
                Assert.StartsWith("2小时3分", row.SubItems[6].Text);
                Assert.EndsWith("之前，本地数据变更", row.SubItems[6].Text);
                Assert.Equal(new string[] { "裙子", "", "", "卖家付费", "二手" },
                    new string[] { app.List.Items[1].SubItems[0].Text, app.List.Items[1].SubItems[1].Text, app.List.Items[1].SubItems[2].Text, app.List.Items[1].SubItems[3].Text, app.List.Items[1].SubItems[4].Text });
                app.Choose("夏装");
                Assert.Equal("裙子", app.List.Items[0].Text);
                app.SelectRows(0);
                Assert.Equal("裙子", app.Get<GalveVan.UI.Items.ItemDetail>("itemDetail1").Item.item_name.Value);
            }
        }

        [Fact]
        public void ShippingTextFollowsTheModeAndAMalformedFeeGivesNothing()
        {
            using (App app = new App())
            {
                Item item = new Item();
                item.vt_item_shipping_cost.Value = "5,x,9";
                // One fee part that is not a number makes the whole text empty rather than partly
                // formatted.
                Assert.Equal("", app.Call("GetShipCost", item));
                item.scid.Value = "12";
                // scid 12 gives the flat-fee text even though the fee string is still malformed.
                Assert.Equal("全国统一运费", app.Call("GetShipCost", item));
                item.scid.Value = "99";
                Assert.Equal("", app.Call("GetShipCost", item));
            }
        }

        [Fact]
        public void LastEditTextTellsSyncedFromChanged()
        {
            using (App app = new App())
            {
                Item item = new Item();
                item.Loc_lasttime = DateTime.Now.AddDays(-1).AddSeconds(-5).ToString("s");
                item.iid.Value = "77";
                // The seconds may read 5 or 6 because time passes between building the timestamp
                // and formatting it; an item with an iid and Loc_edit unset reads as synced.
                Assert.Matches("^1天0小时0分[56]秒之前，已与线上同步$", (string)app.Call("GetEditLastTime", item));
                item.Loc_edit = 1;
                item.Loc_lasttime = DateTime.Now.AddSeconds(-40).ToString("s");
                Assert.Matches("^4[01]秒之前，本地数据变更$", (string)app.Call("GetEditLastTime", item));
                item.Loc_lasttime = "not a time";
                // A timestamp that cannot be parsed yields empty text instead of an exception.
                Assert.Equal("", app.Call("GetEditLastTime", item));
            }
        }
    }
}
