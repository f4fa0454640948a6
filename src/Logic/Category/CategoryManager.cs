/*
 * Changes categories and moves items between categories and kinds in the local database. A move or
 * copy checks each item with Check, then Transfer rewrites the item's kind, its item_cat links and
 * its Loc_edit upload flag. Recorded wraps this in Item.Record so it can be undone, except when
 * every item fails the check. Shelving swaps items between the two online kinds the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalveVan.Lib.Util;
using GalveVan.Logic.Items;

namespace GalveVan.Logic.Category
{
    /// <summary>
    /// 分类的增删改，以及商品在分类之间的移动、复制和上下架。
    /// </summary>
    public static class CategoryManager
    {
        /// <summary>新建分类，返回其编号；名称为空或同级已有同名分类时返回 -1。</summary>
        public static int InsertCategory(int parentLcid, string name, string desc, int type)
        {
            // The name is trimmed before it is compared and stored, so names that differ only by
            // outer spaces count as duplicates.
            if (name == null || name.Trim().Length == 0
                || Db.Scalar("SELECT lcid FROM category WHERE parent = @p0 AND name = @p1 AND type = @p2", parentLcid, name.Trim(), type) != null)
            {
                return -1;
            }
            return Db.Insert("INSERT INTO category (parent, name, type) VALUES (@p0,@p1,@p2)", parentLcid, name.Trim(), type);
        }

        public static void ReName(int lcid, string name)
        {
            // The new name is stored as given, with no trimming or duplicate check.
            Db.Exec("UPDATE category SET name = @p1 WHERE lcid = @p0", lcid, name);
        }

        /// <summary>删除分类及其子分类；其中的商品留在根目录。kind：1 本地，2 模板。</summary>
        public static void DeleteCategory(int lcid, int kind)
        {
            // Children of the same type are deleted first, depth first, before this category's own
            // links and row.
            foreach (Dictionary<string, object> row in Db.Rows("SELECT lcid FROM category WHERE parent = @p0 AND type = @p1", lcid, kind))
            {
                DeleteCategory(Convert.ToInt32(row["lcid"]), kind);
            }
            // Only links to this category are removed; the items themselves stay and show under
            // their kind's root.
            Db.Exec("DELETE FROM item_cat WHERE lcid = @p0", lcid);
            Db.Exec("DELETE FROM category WHERE lcid = @p0 AND type = @p1", lcid, kind);
        }

        /// <summary>彻底删除回收站中的商品。</summary>
        public static void EmptyGarbage()
        {
            // Links are deleted before the items, because the subquery needs the item rows to find
            // them.
            Db.Exec("DELETE FROM item_cat WHERE loc_id IN (SELECT loc_id FROM item WHERE catelogtype = @p0)", (int)CateLogType.RECYCLE);
            Db.Exec("DELETE FROM item WHERE catelogtype = @p0", (int)CateLogType.RECYCLE);
        }

        public static bool MoveItems(CateLogType from, CateLogType to, List<Item> items, int fromLcid, int toLcid, ArrayList ids)
        {
            return Recorded(from, to, items, fromLcid, toLcid, ids, false);
        }

        public static bool CopyItems(CateLogType from, CateLogType to, List<Item> items, int fromLcid, int toLcid, ArrayList ids)
        {
            return Recorded(from, to, items, fromLcid, toLcid, ids, true);
        }

        private static bool Recorded(CateLogType from, CateLogType to, List<Item> items, int fromLcid, int toLcid, ArrayList ids, bool copy)
        {
            bool success = true;
            List<int> touched = Item.Ids(items);
            // If every item would be rejected, Transfer only collects reasons and changes nothing,
            // so it runs outside Record and the previous undo step survives.
            if (items.TrueForAll(delegate(Item i) { return Check(to, toLcid, i, copy) != null; }))
            {
                return Transfer(from, to, items, fromLcid, toLcid, ids, copy, touched);
            }
            // The delegate runs inside Record, so success is set before Record returns. touched is
            // the same list Record snapshots afterwards, so copies added to it land in the
            // after-image only, and undo deletes them.
            Item.Record(touched, delegate { success = Transfer(from, to, items, fromLcid, toLcid, ids, copy, touched); });
            return success;
        }

        /// <summary>
        /// 移动或复制商品到目标节点。跨种类时商品种类随之改变，放入在线种类或店铺分类有变的在线商品标记为待上传。
        /// 无法处理的商品以“名称：原因”记入 ids，并返回 false。
        /// </summary>
        internal static bool Transfer(CateLogType from, CateLogType to, List<Item> items, int fromLcid, int toLcid, ArrayList ids, bool copy, List<int> touched)
        {
            bool success = true;
            foreach (Item item in items)
            {
                string reason = Check(to, toLcid, item, copy);
                if (reason != null)
                {
                    ids.Add(item.item_name.Value + "：" + reason);
                    success = false;
                    continue;
                }
                // Dropping into a store category keeps an online item's kind and turns any other
                // item into FORSALE.
                CateLogType kind = to;
                if (to == CateLogType.SC)
                {
                    kind = IsOnline(item.catelogtype) ? item.catelogtype : CateLogType.FORSALE;
                }
                if (copy)
                {
                    // The copy is reread from the database so it carries stored values. Its iid is
                    // reset to 0, which ID.IsValidID treats as no online id.
                    Item clone = Item.Load(item.loc_id);
                    clone.iid.Value = "0";
                    // A root target (toLcid 0) gives the copy no category links; Save assigns a
                    // new loc_id and marks it edited.
                    clone.Save(toLcid != 0 ? Cats(toLcid) : new List<Items.Category>(), kind);
                    touched.Add(clone.loc_id);
                    continue;
                }
                // Only the link to the source category is removed; at a root there is no link to
                // drop.
                if (fromLcid != 0)
                {
                    Db.Exec("DELETE FROM item_cat WHERE loc_id = @p0 AND lcid = @p1", item.loc_id, fromLcid);
                }
                if (kind != item.catelogtype)
                {
                    // Moving between the local, template and online groups drops the old group's
                    // category links, so an item never keeps links into another group's tree.
                    if (TypeOf(kind) != TypeOf(item.catelogtype))
                    {
                        Db.Exec("DELETE FROM item_cat WHERE loc_id = @p0 AND type = @p1", item.loc_id, TypeOf(item.catelogtype));
                    }
                    // Becoming a template sets Draft, and any other kind resets status to 0.
                    // Becoming online sets Loc_edit, while other kinds keep it. Example: LOCAL to
                    // INSTOCK gives item_status 0 and Loc_edit 1, and drops links of type 1.
                    Db.Exec("UPDATE item SET catelogtype = @p1, item_status = @p2, Loc_edit = CASE WHEN @p3 THEN 1 ELSE Loc_edit END WHERE loc_id = @p0",
                        item.loc_id, (int)kind, kind == CateLogType.TEMPLATE ? (int)ItemStatus.Draft : 0, IsOnline(kind) ? 1 : 0);
                }
                else if (IsOnline(kind) && (to == CateLogType.SC || from == CateLogType.SC && fromLcid != 0))
                {
                    // For an online item whose kind stays the same, joining or leaving a store
                    // category still flags it for upload.
                    Db.Exec("UPDATE item SET Loc_edit = 1 WHERE loc_id = @p0", item.loc_id);
                }
                if (toLcid != 0)
                {
                    // The link type comes from the target category's row. INSERT OR IGNORE skips a
                    // conflicting row instead of failing the move.
                    Db.Exec("INSERT OR IGNORE INTO item_cat (loc_id, lcid, type) VALUES (@p0,@p1,@p2)", item.loc_id, toLcid, Cats(toLcid)[0].Type);
                }
            }
            return success;
        }

        private static string Check(CateLogType to, int toLcid, Item item, bool copy)
        {
            // Only the four item kinds, plus a real store category (lcid not 0), accept items. The
            // SC root and the recycle, search, remote, illegal and app nodes are refused.
            if (to != CateLogType.LOCAL && to != CateLogType.INSTOCK && to != CateLogType.FORSALE
                && to != CateLogType.TEMPLATE && !(to == CateLogType.SC && toLcid != 0))
            {
                return "不能放到该节点下";
            }
            // A move onto its own kind's root, or into a category that already links the item, is
            // refused. Copies skip this test.
            if (!copy && item.catelogtype == to && (toLcid == 0
                || Db.Scalar("SELECT lcid FROM item_cat WHERE loc_id = @p0 AND lcid = @p1", item.loc_id, toLcid) != null))
            {
                return "商品已在目标分类中";
            }
            return null;
        }

        private static List<Items.Category> Cats(int lcid)
        {
            Items.Category c = new Items.Category();
            c.Lcid = lcid;
            // An unknown lcid gives type 0.
            c.Type = Convert.ToInt32(Db.Scalar("SELECT type FROM category WHERE lcid = @p0", lcid) ?? 0);
            List<Items.Category> cats = new List<Items.Category>();
            cats.Add(c);
            return cats;
        }

        internal static bool IsOnline(CateLogType type)
        {
            // The two online kinds are the ones flagged for upload when they change.
            return type == CateLogType.INSTOCK || type == CateLogType.FORSALE;
        }

        private static int TypeOf(CateLogType type)
        {
            // Maps a kind to its NodeTag category type: LOCAL gives 1, TEMPLATE gives 2, and every
            // other kind gives 3.
            return type == CateLogType.LOCAL ? 1 : type == CateLogType.TEMPLATE ? 2 : 3;
        }

        /// <summary>上架：仓库中的商品移到出售中，标记为待上传。</summary>
        public static void MoveItemsFromStockToSell(List<Item> items, int lcid)
        {
            // All items move under one undo step.
            Item.Record(Item.Ids(items), delegate { Shelve(items, CateLogType.FORSALE, CateLogType.INSTOCK); });
        }

        /// <summary>下架：出售中的商品移到仓库中，标记为待上传。</summary>
        public static void MoveItemsFromSellToStock(List<Item> items, int lcid)
        {
            Item.Record(Item.Ids(items), delegate { Shelve(items, CateLogType.INSTOCK, CateLogType.FORSALE); });
        }

        internal static void Shelve(List<Item> items, CateLogType from, CateLogType to)
        {
            foreach (Item item in items)
            {
                // The catelogtype condition leaves items that are not in the source kind
                // untouched, so a mixed selection moves only the eligible items.
                Db.Exec("UPDATE item SET catelogtype = @p1, Loc_edit = 1 WHERE loc_id = @p0 AND catelogtype = @p2", item.loc_id, (int)to, (int)from);
            }
        }
    }
}
