/*
 * Represents one row of the item table and performs all reads and writes of items. Fields named
 * like columns are filled by reflection in Query and written back through ColumnValues, so
 * Columns, the field names and the table have to stay in step. Save inserts a new row, Update and
 * Store write an existing one, and SetCategories replaces its item_cat links. Multi-item changes
 * run inside Record, which snapshots rows before and after the change so UndoOrRedo can swap them
 * back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using GalveVan.Lib.Util;
using GalveVan.Logic.Category;
using GalveVan.Logic.Common;

namespace GalveVan.Logic.Items
{
    /// <summary>
    /// 商品，存于本地数据库的 item 表；字段名即列名。
    /// </summary>
    public class Item
    {
        /// <summary>item 表中除 loc_id 之外的列，与同名字段对应。</summary>
        public static readonly string[] Columns = {
            "catelogtype", "loc_prev_type", "item_status", "iid", "icid", "scid", "item_rootid", "item_name",
            "item_price", "item_quality", "item_has_invoice", "item_has_warranty", "loc_is_recommand", "Loc_edit",
            "xb", "item_period", "item_count", "item_buy_count", "item_province", "item_city", "item_desc",
            "vt_item_shipping_cost", "item_picture", "Loc_lasttime" };

        /// <summary>
        /// Row id in the item table, 0 until Save assigns one.
        /// </summary>
        public int loc_id;
        public CateLogType catelogtype;
        public CateLogType loc_prev_type;
        public ItemStatus item_status;
        /// <summary>
        /// iid starts as 0, which ID.IsValidID treats as having no online id.
        /// </summary>
        public ID iid = new ID("0");
        public ID icid = new ID();
        public ID scid = new ID();
        public ID item_rootid = new ID();
        public ID item_name = new ID();
        public ID vt_item_shipping_cost = new ID();
        public int item_price;
        public int item_quality;
        public int item_has_invoice;
        public int item_has_warranty;
        public int loc_is_recommand;
        public int Loc_edit;
        public int xb;
        public int item_period = 7;
        public int item_count = 1;
        public int item_buy_count;
        public string item_province = "";
        public string item_city = "";
        public string item_desc = "";
        public string item_picture = "";
        public string Loc_lasttime = "";
        /// <summary>
        /// Query does not fill this list, because it has no column. Only SetCategories sets it.
        /// </summary>
        public List<Category> Item_Cats = new List<Category>();

        // 批量编辑表格按名字显示的字段。
        public string quality, paidby, item_has_invoice_str, item_has_warranty_str, loc_is_recommand_str,
            item_period_string, catline, loc_xb;
        /// <summary>
        /// These fields and the display fields above are not in Columns, so they are never loaded
        /// or saved.
        /// </summary>
        public string new_price, new_paidby, new_count, new_item_buy_count, new_province, new_city, new_item_desc,
            new_has_invoice_str, new_has_warrant, new_quality, new_loc_is_recommand_str, new_catline, new_icid,
            new_loc_xb, new_item_period;

        public string Quality
        {
            // 0 reads as new; any other value reads as used.
            get { return item_quality == 0 ? "全新" : "二手"; }
        }

        /// <summary>商品所属店铺分类的名称，以逗号分隔。</summary>
        public string CatLine
        {
            get
            {
                List<string> names = new List<string>();
                // Lists only store categories (type 3), in lcid order, and runs one query each
                // time the property is read.
                foreach (Dictionary<string, object> row in Db.Rows(
                    "SELECT c.name FROM item_cat ic JOIN category c ON c.lcid = ic.lcid WHERE ic.loc_id = @p0 AND ic.type = 3 ORDER BY c.lcid", loc_id))
                {
                    names.Add((string)row["name"]);
                }
                return string.Join(",", names.ToArray());
            }
        }

        #region 读写

        internal static List<Item> Query(string where, params object[] args)
        {
            List<Item> list = new List<Item>();
            // where is inserted as text ahead of ORDER BY, so it must not hold its own ORDER BY;
            // values go in through @p arguments.
            foreach (Dictionary<string, object> row in Db.Rows("SELECT * FROM item " + where + " ORDER BY loc_id", args))
            {
                Item item = new Item();
                foreach (KeyValuePair<string, object> cell in row)
                {
                    // Columns without a public field of the same name are skipped, and names are
                    // matched case-sensitively.
                    FieldInfo field = typeof(Item).GetField(cell.Key);
                    if (field != null)
                    {
                        field.SetValue(item, ToField(field.FieldType, cell.Value));
                    }
                }
                list.Add(item);
            }
            return list;
        }

        internal static object ToField(Type type, object value)
        {
            // NULL columns load as empty text, because Rows turns DBNull into null and
            // Convert.ToString of null gives an empty string.
            if (type == typeof(ID)) return new ID(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Enums go through Int32, so a stored number outside the enum still loads as that
            // number.
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt32(value));
            // Every other field is an int, and a NULL loads as 0.
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Columns 各列的值，按数据库存储的形式。</summary>
        public object[] ColumnValues()
        {
            object[] values = new object[Columns.Length];
            for (int i = 0; i < Columns.Length; i++)
            {
                object value = typeof(Item).GetField(Columns[i]).GetValue(this);
                // IDs store their text and enums their number; other values pass through
                // unchanged.
                values[i] = value is ID ? ((ID)value).Value : value is Enum ? (object)Convert.ToInt32(value) : value;
            }
            return values;
        }

        public static Item Load(int loc_id)
        {
            List<Item> list = Query("WHERE loc_id = @p0", loc_id);
            // Returns null when no row has that id.
            return list.Count == 0 ? null : list[0];
        }

        public void Save(List<Category> cats, CateLogType type)
        {
            // Node kinds that are not item kinds map to a storable kind: UNKNOWN and SEARCH become
            // LOCAL, and SC, APP_SC and REMOTE become FORSALE.
            if (type == CateLogType.UNKNOWN || type == CateLogType.SEARCH)
            {
                type = CateLogType.LOCAL;
            }
            else if (type == CateLogType.SC || type == CateLogType.APP_SC || type == CateLogType.REMOTE)
            {
                type = CateLogType.FORSALE;
            }
            catelogtype = type;
            if (type == CateLogType.TEMPLATE)
            {
                item_status = ItemStatus.Draft;
            }
            // A new row always counts as edited and is stamped with the local time in sortable
            // format.
            Loc_edit = 1;
            Loc_lasttime = DateTime.Now.ToString("s");
            string names = string.Join(",", Columns);
            string marks = "";
            for (int i = 0; i < Columns.Length; i++)
            {
                marks += (i > 0 ? "," : "") + "@p" + i;
            }
            // Insert sets loc_id to the new rowid before the links are written, because
            // SetCategories keys on it.
            loc_id = Db.Insert("INSERT INTO item (" + names + ") VALUES (" + marks + ")", ColumnValues());
            SetCategories(cats);
        }

        public void Update(List<Category> cats, CateLogType type, bool edited)
        {
            // 面板不编辑的列以数据库为准（上传、移动、删除、批量修改可能已改过）；商品已不存在时不保存
            Item stored = Load(loc_id);
            if (stored == null) return;
            foreach (string c in new string[] { "catelogtype", "loc_prev_type", "item_status", "iid", "item_rootid", "xb", "item_picture" })
                typeof(Item).GetField(c).SetValue(this, typeof(Item).GetField(c).GetValue(stored));
            // Without edited, Loc_edit and Loc_lasttime keep whatever this object already holds.
            if (edited)
            {
                Loc_edit = 1;
                Loc_lasttime = DateTime.Now.ToString("s");
            }
            List<int> ids = new List<int>();
            ids.Add(loc_id);
            // Store and the link change form one undo step covering only this item. A null cats
            // leaves the links as they are.
            Record(ids, delegate
            {
                Store();
                if (cats != null)
                {
                    SetCategories(cats);
                }
            });
        }

        /// <summary>把字段写回数据库，不改变修改标记。</summary>
        public void Store()
        {
            // Columns bind to @p0 through @p23 in order, and loc_id is bound last: with 24 columns
            // it becomes @p24.
            object[] values = ColumnValues();
            string sets = "";
            for (int i = 0; i < Columns.Length; i++)
            {
                sets += (i > 0 ? "," : "") + Columns[i] + "=@p" + i;
            }
            object[] args = new object[values.Length + 1];
            values.CopyTo(args, 0);
            args[values.Length] = loc_id;
            Db.Exec("UPDATE item SET " + sets + " WHERE loc_id=@p" + values.Length, args);
        }

        internal void SetCategories(List<Category> cats)
        {
            // All existing links are removed first, so cats becomes the complete set. An empty
            // list leaves the item only under its kind's root.
            Db.Exec("DELETE FROM item_cat WHERE loc_id=@p0", loc_id);
            foreach (Category c in cats)
            {
                Db.Exec("INSERT OR IGNORE INTO item_cat (loc_id, lcid, type) VALUES (@p0,@p1,@p2)", loc_id, c.Lcid, c.Type);
            }
            // Item_Cats keeps a reference to the caller's list.
            Item_Cats = cats;
        }

        #endregion

        #region 查询

        public List<Item> SelectItemsByCatID(int lcid, CateLogType type)
        {
            // A category lists its linked items of any kind except those in the recycle bin.
            if (lcid != 0)
            {
                return Query("WHERE catelogtype <> @p1 AND loc_id IN (SELECT loc_id FROM item_cat WHERE lcid = @p0)", lcid, (int)CateLogType.RECYCLE);
            }
            if (type == CateLogType.REMOTE)
            {
                // The REMOTE root shows both online kinds together.
                return Query("WHERE catelogtype IN (@p0,@p1)", (int)CateLogType.INSTOCK, (int)CateLogType.FORSALE);
            }
            if (type == CateLogType.SC)
            {
                // The store-category root lists every non-recycled item linked to any store
                // category.
                return Query("WHERE catelogtype <> @p0 AND loc_id IN (SELECT loc_id FROM item_cat WHERE type = 3)", (int)CateLogType.RECYCLE);
            }
            // Every other root lists exactly one kind, including RECYCLE.
            return Query("WHERE catelogtype = @p0", (int)type);
        }

        public static List<Item> GetRecycleItems()
        {
            return Query("WHERE catelogtype = @p0", (int)CateLogType.RECYCLE);
        }

        public static List<Item> GetIllegalItems()
        {
            return Query("WHERE catelogtype = @p0", (int)CateLogType.违规下架);
        }

        public List<Item> SearchItems(StructItemSearch criteria)
        {
            // The key is matched as a substring through LIKE, so % and _ in it act as wildcards,
            // and SQLite's LIKE ignores ASCII case by default.
            return Query("WHERE catelogtype <> @p1 AND item_name LIKE '%' || @p0 || '%'", criteria.key, (int)CateLogType.RECYCLE);
        }

        public static List<Category> GetCategorysForItem(int loc_id)
        {
            List<Category> cats = new List<Category>();
            // LEFT JOIN keeps links whose category row is gone; for those, Desc is null.
            foreach (Dictionary<string, object> row in Db.Rows(
                "SELECT ic.lcid, ic.type, c.name FROM item_cat ic LEFT JOIN category c ON c.lcid = ic.lcid WHERE ic.loc_id = @p0", loc_id))
            {
                Category c = new Category();
                c.Lcid = Convert.ToInt32(row["lcid"]);
                c.Type = Convert.ToInt32(row["type"]);
                c.Desc = row["name"] as string;
                cats.Add(c);
            }
            return cats;
        }

        public static List<Category> GetCategorysForTemplate(int loc_id)
        {
            // Template links live in the same item_cat table, so the same query serves both.
            return GetCategorysForItem(loc_id);
        }

        /// <summary>商品类目的名称；类目未同步或为空时返回空串。</summary>
        public string LoadClassName()
        {
            return (Db.Scalar("SELECT name FROM item_class WHERE icid = @p0", icid.Value) as string) ?? "";
        }

        public ShippingMode GetShippingMode()
        {
            // A valid scid takes precedence over any stored cost text.
            if (ID.IsValidID(scid))
            {
                return ShippingMode.使用物流设置;
            }
            // Empty cost text means the seller pays; any other text is read as three fees.
            return vt_item_shipping_cost.Value == "" ? ShippingMode.卖家承担运费 : ShippingMode.平邮_快递_EMS;
        }

        /// <summary>平邮、快递、EMS 三项运费（元）；格式错误时返回 null。</summary>
        public double[] GetShipingCost()
        {
            // Example: "5,10,20" gives 5, 10 and 20, while "5,10" or "5,x,20" gives null. Decimals
            // use a dot whatever the culture.
            string[] parts = vt_item_shipping_cost.Value.Split(',');
            if (parts.Length != 3)
            {
                return null;
            }
            double[] fees = new double[3];
            for (int i = 0; i < 3; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out fees[i]))
                {
                    return null;
                }
            }
            return fees;
        }

        /// <summary>尚未上传的在线商品数（新建或本地有变更）。</summary>
        public void GetUploadInfo(ref int count)
        {
            // count is overwritten, not added to.
            count = ItemSync.PendingUploads().Count;
        }

        /// <summary>从数据库重新读取商品图片。</summary>
        public void ForceUpdateImageIds()
        {
            // If the row is gone or the column is NULL, the current picture stays.
            item_picture = (Db.Scalar("SELECT item_picture FROM item WHERE loc_id = @p0", loc_id) as string) ?? item_picture;
        }

        #endregion

        #region 删除与还原

        /// <summary>
        /// 从分类 lcid 中删除商品：子分类中删除后留在根目录；根目录中删除则进回收站；回收站中删除即彻底删除。
        /// </summary>
        public static void DeleteCategoryForItems(int lcid, List<Item> items, CateLogType type)
        {
            // The whole batch forms one undo step.
            Record(Ids(items), delegate { DeleteFrom(lcid, items, type); });
        }

        private static void DeleteFrom(int lcid, List<Item> items, CateLogType type)
        {
            foreach (Item item in items)
            {
                if (type == CateLogType.RECYCLE)
                {
                    Db.Exec("DELETE FROM item WHERE loc_id = @p0", item.loc_id);
                    // The links go with the row, so no item_cat entry is left pointing at a
                    // missing item.
                    Db.Exec("DELETE FROM item_cat WHERE loc_id = @p0", item.loc_id);
                }
                else if (lcid != 0)
                {
                    Db.Exec("DELETE FROM item_cat WHERE loc_id = @p0 AND lcid = @p1", item.loc_id, lcid);
                    // Leaving a store category changes what an online item uploads, so only online
                    // items are flagged.
                    if (type == CateLogType.SC)
                    {
                        Db.Exec("UPDATE item SET Loc_edit = 1 WHERE loc_id = @p0 AND catelogtype IN (@p1,@p2)", item.loc_id, (int)CateLogType.FORSALE, (int)CateLogType.INSTOCK);
                    }
                }
                else
                {
                    // loc_prev_type remembers the kind for WithdrawFromRecycle. The catelogtype
                    // condition stops a second delete from overwriting it with RECYCLE.
                    Db.Exec("UPDATE item SET loc_prev_type = catelogtype, catelogtype = @p1 WHERE loc_id = @p0 AND catelogtype <> @p1",
                        item.loc_id, (int)CateLogType.RECYCLE);
                }
            }
        }

        /// <summary>回收站中的商品回到删除前的种类。</summary>
        public static void WithdrawFromRecycle(List<Item> items)
        {
            foreach (Item item in items)
            {
                // Only items still in the bin change, and links kept while recycled reappear with
                // them. This runs outside Record, so it creates no undo step.
                Db.Exec("UPDATE item SET catelogtype = loc_prev_type WHERE loc_id = @p0 AND catelogtype = @p1", item.loc_id, (int)CateLogType.RECYCLE);
            }
        }

        #endregion

        #region 撤销与重做

        public static void DeleteActionTable()
        {
            // Clears the single undo step; Record calls this first, so only one step is ever kept.
            Db.Exec("DELETE FROM action_item; DELETE FROM action_cat; DELETE FROM action_id; DELETE FROM action_state;");
        }

        /// <summary>
        /// 记录一次对商品的改动，供撤销和重做：改动前后各保存一份 ids 中商品的行（改动可往 ids 中加入新商品）。
        /// </summary>
        public static void Record(List<int> ids, System.Action change)
        {
            // Starting a new record discards the previous one, so only the latest change can be
            // undone or redone.
            DeleteActionTable();
            // The before-image covers the items known now; rows that change creates appear only in
            // the after-image.
            Snapshot(0, ids);
            // If change throws, the tables keep only the before-image and no state row, so
            // GetRedoOrUnDo reports -1.
            change();
            Snapshot(1, ids);
            // ids is read after change, so items it added are listed as well, and undo deletes
            // them.
            foreach (int id in ids)
            {
                Db.Exec("INSERT INTO action_id (loc_id) VALUES (@p0)", id);
            }
            // State 1 means the change is in place and can be undone.
            Db.Exec("INSERT INTO action_state (state) VALUES (1)");
        }

        public static List<int> Ids(List<Item> items)
        {
            return items.ConvertAll(delegate(Item i) { return i.loc_id; });
        }

        private static void Snapshot(int step, List<int> ids)
        {
            foreach (int id in ids)
            {
                // action_item holds step followed by every item column in table order, so its
                // layout must match item exactly.
                Db.Exec("INSERT INTO action_item SELECT @p0, * FROM item WHERE loc_id = @p1", step, id);
                Db.Exec("INSERT INTO action_cat SELECT @p0, loc_id, lcid, type FROM item_cat WHERE loc_id = @p1", step, id);
            }
        }

        /// <summary>撤销（回到改动前）或重做（回到改动后）。</summary>
        public static void UndoOrRedo(bool undo)
        {
            // Undo needs state 1 and redo needs state 0; otherwise nothing happens. Example: after
            // Record, undo sets state 0, then redo sets it back to 1.
            if (GetRedoOrUnDo() != (undo ? 1 : 0))
            {
                return;
            }
            int step = undo ? 0 : 1;
            // All recorded items and their links are removed, then rebuilt from the chosen step.
            // An item with no row at that step stays deleted.
            Db.Exec("DELETE FROM item WHERE loc_id IN (SELECT loc_id FROM action_id); DELETE FROM item_cat WHERE loc_id IN (SELECT loc_id FROM action_id);");
            // loc_id is restored as well, so rebuilt rows keep their ids and the restored links
            // still match.
            Db.Exec("INSERT INTO item (loc_id," + string.Join(",", Columns) + ") SELECT loc_id," + string.Join(",", Columns) + " FROM action_item WHERE step = @p0", step);
            Db.Exec("INSERT INTO item_cat (loc_id, lcid, type) SELECT loc_id, lcid, type FROM action_cat WHERE step = @p0", step);
            Db.Exec("UPDATE action_state SET state = @p0", step);
        }

        /// <summary>1：可撤销；0：可重做；-1：都不可以。</summary>
        public static int GetRedoOrUnDo()
        {
            object state = Db.Scalar("SELECT state FROM action_state");
            // No state row means nothing has been recorded since the tables were last cleared.
            return state == null ? -1 : Convert.ToInt32(state);
        }

        #endregion
    }
}
