/*
 * Moves data between the website and the local database through Server and Db. SyncClasses
 * replaces the local copies of the website's item classes, shop categories, shipping templates and
 * user status, and the other methods depend on it because shop categories are matched by
 * remote_id. For upload, PendingUploads selects local items that are new or edited, and Upload
 * posts each one, then stores the returned iid and clears Loc_edit. For download, RemoteItems
 * fetches the website's items, Apply writes each into the local item table, and RemoveMissing
 * deletes local online items whose iid the website no longer lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalveVan.Lib.RemoteAccess;
using GalveVan.Lib.Util;
using GalveVan.Logic.Category;

namespace GalveVan.Logic.Items
{
    /// <summary>
    /// 与网站交换数据：类目同步，以及商品的上传和下载。
    /// 网站上的商品状态：onsale 出售中，instock 仓库中，illegal 违规下架。
    /// </summary>
    public static class ItemSync
    {
        /// <summary>网站上与本地同名的商品字段。</summary>
        private static readonly string[] Fields = {
            "icid", "scid", "item_name", "item_price", "item_quality", "item_has_invoice", "item_has_warranty",
            "loc_is_recommand", "xb", "item_period", "item_count", "item_buy_count", "item_province", "item_city",
            "item_desc", "vt_item_shipping_cost", "item_picture" };

        /// <summary>同步商品类目、店铺分类、运费模板和用户信息到本地。</summary>
        public static void SyncClasses()
        {
            // All four requests run before any local table is changed, so a failed request leaves
            // the local data untouched.
            object[] classes = (object[])Server.Get("classes");
            object[] categories = (object[])Server.Get("categories");
            object[] templates = (object[])Server.Get("templates");
            Dictionary<string, object> user = (Dictionary<string, object>)Server.Get("user");
            Db.Exec("DELETE FROM item_class");
            foreach (Dictionary<string, object> c in classes)
            {
                Db.Exec("INSERT INTO item_class (icid, parent, name, xb_option) VALUES (@p0,@p1,@p2,@p3)",
                    Convert.ToString(c["icid"]), Convert.ToString(c["parent"]), c["name"], Convert.ToInt32(c["xb_option"]));
            }
            // Holds every remote shop category id seen in this sync; local type 3 categories whose
            // remote_id is missing from it are deleted below.
            List<string> kept = new List<string>();
            foreach (Dictionary<string, object> c in categories)
            {
                string id = Convert.ToString(c["id"]);
                kept.Add(id);
                // Updates by remote_id so a category's lcid, and with it the item_cat links,
                // survives a rename; an insert happens only when no row matched.
                if (Db.Exec("UPDATE category SET name = @p1 WHERE type = 3 AND remote_id = @p0", id, c["name"]) == 0)
                {
                    Db.Exec("INSERT INTO category (parent, name, type, remote_id) VALUES (0,@p0,3,@p1)", c["name"], id);
                }
            }
            foreach (Dictionary<string, object> row in Db.Rows("SELECT lcid, remote_id FROM category WHERE type = 3"))
            {
                // With categories "5" and "7" on the website and local remote_ids "5" and "9", the
                // row for "9" and its item links are removed.
                if (!kept.Contains((string)row["remote_id"]))
                {
                    // Links are deleted before the category so no item_cat row points at a missing
                    // lcid.
                    Db.Exec("DELETE FROM item_cat WHERE lcid = @p0", row["lcid"]);
                    Db.Exec("DELETE FROM category WHERE lcid = @p0", row["lcid"]);
                }
            }
            Db.Exec("DELETE FROM shipping_template");
            foreach (Dictionary<string, object> t in templates)
            {
                Db.Exec("INSERT INTO shipping_template (scid, name) VALUES (@p0,@p1)", Convert.ToString(t["scid"]), t["name"]);
            }
            // INSERT OR REPLACE keeps a single xb_status row, which User.Instance reads.
            Db.Exec("INSERT OR REPLACE INTO user_info (key, value) VALUES ('xb_status', @p0)", Convert.ToString(user["xb_status"]));
        }

        /// <summary>出售中和仓库中尚未上传的商品（新建或本地有修改）。</summary>
        public static List<Item> PendingUploads()
        {
            // iid '0' marks an item that has never been uploaded, and Loc_edit = 1 marks one
            // changed since its last upload or download.
            return Item.Query("WHERE catelogtype IN (@p0,@p1) AND (Loc_edit = 1 OR iid = '0')", (int)CateLogType.INSTOCK, (int)CateLogType.FORSALE);
        }

        /// <summary>上传一个商品及其上下架状态，记下网站返回的编号并清除修改标记。</summary>
        public static void Upload(Item item)
        {
            Dictionary<string, object> remote = new Dictionary<string, object>();
            foreach (string field in Fields)
            {
                // Values are read by reflection, so every name in Fields must be a public field of
                // Item or GetField returns null and the call throws.
                remote[field] = Value(item, field);
            }
            remote["iid"] = item.iid.Value;
            // INSTOCK is sent as "onsale" and every other catalog type as "instock"; Apply maps
            // these back the same way.
            remote["state"] = item.catelogtype == CateLogType.INSTOCK ? "onsale" : "instock";
            ArrayList shopCats = new ArrayList();
            // Only type 3 links, which are shop categories, are sent, using their website ids
            // rather than local lcids.
            foreach (Dictionary<string, object> row in Db.Rows(
                "SELECT c.remote_id FROM item_cat ic JOIN category c ON c.lcid = ic.lcid WHERE ic.loc_id = @p0 AND ic.type = 3", item.loc_id))
            {
                shopCats.Add(row["remote_id"]);
            }
            remote["shop_cats"] = shopCats;
            string iid = Convert.ToString(((Dictionary<string, object>)Server.Post("items", remote))["iid"]);
            // The item is marked clean only after the post returns an iid, so if the post fails
            // the item stays in PendingUploads.
            Db.Exec("UPDATE item SET iid = @p1, Loc_edit = 0, Loc_lasttime = @p2 WHERE loc_id = @p0", item.loc_id, iid, DateTime.Now.ToString("s"));
        }

        private static object Value(Item item, string field)
        {
            object value = typeof(Item).GetField(field).GetValue(item);
            // Common.ID fields are unwrapped to their Value so the request carries the plain id
            // and not the wrapper object.
            return value is Common.ID ? ((Common.ID)value).Value : value;
        }

        /// <summary>网站上的商品；cat 为店铺分类的网站编号，null 为全部。</summary>
        public static List<Dictionary<string, object>> RemoteItems(string cat)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            // The category id is URL-escaped; with cat null the request carries no filter and
            // returns every item.
            foreach (Dictionary<string, object> item in (object[])Server.Get(cat == null ? "items" : "items?cat=" + Uri.EscapeDataString(cat)))
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// 把网站上的一个商品写入本地：没有的新增；已有的在本地无修改或 overwrite 时更新。返回日志行。
        /// </summary>
        public static string Apply(Dictionary<string, object> remote, bool overwrite)
        {
            string iid = Convert.ToString(remote["iid"]);
            string state = Convert.ToString(remote["state"]);
            // "onsale" becomes INSTOCK, "illegal" becomes 违规下架, and any other state, "instock"
            // included, becomes FORSALE.
            CateLogType kind = state == "onsale" ? CateLogType.INSTOCK : state == "illegal" ? CateLogType.违规下架 : CateLogType.FORSALE;
            List<Item> found = Item.Query("WHERE iid = @p0 AND catelogtype IN (@p1,@p2,@p3)", iid,
                (int)CateLogType.INSTOCK, (int)CateLogType.FORSALE, (int)CateLogType.违规下架);
            // Items are matched by iid only among the three online catalog types; with no match a
            // new Item with loc_id 0 is filled in.
            Item item = found.Count > 0 ? found[0] : new Item();
            // An existing item with unsent local edits is left unchanged unless overwrite is set,
            // and only a log line is returned.
            if (item.loc_id != 0 && item.Loc_edit != 0 && !overwrite)
            {
                return "未覆盖（本地有修改）：" + item.item_name.Value;
            }
            foreach (string field in Fields)
            {
                // Fields missing from the remote data keep the item's current value, or the
                // default for a new item.
                if (remote.ContainsKey(field))
                {
                    typeof(Item).GetField(field).SetValue(item, Item.ToField(typeof(Item).GetField(field).FieldType, remote[field]));
                }
            }
            item.iid.Value = iid;
            item.catelogtype = kind;
            item.Loc_edit = 0;
            item.Loc_lasttime = DateTime.Now.ToString("s");
            List<Category> cats = item.loc_id == 0 ? new List<Category>() : Item.GetCategorysForItem(item.loc_id);
            // Non-shop categories stay as they are, and every shop link is rebuilt from the remote
            // shop_cats.
            cats.RemoveAll(delegate(Category c) { return c.Type == 3; });
            foreach (object id in (IEnumerable)remote["shop_cats"])
            {
                object lcid = Db.Scalar("SELECT lcid FROM category WHERE type = 3 AND remote_id = @p0", Convert.ToString(id));
                // Remote category ids with no local row are dropped, so SyncClasses must run first
                // for those links to appear.
                if (lcid != null)
                {
                    Category c = new Category();
                    c.Lcid = Convert.ToInt32(lcid);
                    c.Type = 3;
                    cats.Add(c);
                }
            }
            bool added = item.loc_id == 0;
            if (added)
            {
                item.Save(cats, kind);
                // Loc_edit is set back to 0 after Save so a newly downloaded item does not show up
                // in PendingUploads.
                Db.Exec("UPDATE item SET Loc_edit = 0 WHERE loc_id = @p0", item.loc_id);
            }
            else
            {
                item.Store();
                item.SetCategories(cats);
            }
            return (added ? "已新增：" : "已更新：") + item.item_name.Value;
        }

        /// <summary>删除网站上已没有的本地在线商品；从未上传的商品保留。</summary>
        public static int RemoveMissing(List<string> iids)
        {
            int removed = 0;
            foreach (Item item in Item.Query("WHERE catelogtype IN (@p0,@p1,@p2)", (int)CateLogType.INSTOCK, (int)CateLogType.FORSALE, (int)CateLogType.违规下架))
            {
                // Items for which Common.ID.IsValidID fails are kept; iids holds the ids of every
                // item still on the website.
                if (Common.ID.IsValidID(item.iid) && !iids.Contains(item.iid.Value))
                {
                    // Both statements run in one call, deleting the item's category links and then
                    // the item row.
                    Db.Exec("DELETE FROM item_cat WHERE loc_id = @p0; DELETE FROM item WHERE loc_id = @p0", item.loc_id);
                    removed++;
                }
            }
            return removed;
        }
    }
}
