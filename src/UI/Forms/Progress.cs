/*
 * Progress dialogs that move or copy items, shelve or unshelve them, and restore them from the
 * recycle bin, one item at a time. Each Work loop passes a single-item range per call so Report
 * can advance after every item. The move/copy and shelve loops run inside Item.Record with the ids
 * of all items. The move/copy ids are also passed to every Transfer call.
 */
using System.Collections;
using System.Collections.Generic;
using GalveVan.Logic.Category;
using GalveVan.Logic.Items;
using GalveVan.UI.Comm;
using GalveVan.UI.Forms;

namespace GalveVan.UI.Forms
{
    /// <summary>逐个移动或复制较多的商品并显示进度。</summary>
    public class CopyMoveProgress : TransferForm
    {
        public ArrayList result = new ArrayList();
        public bool success = true;
        private CateLogType from, to;
        private List<Item> items;
        private int fromLcid, toLcid;
        private CopyMoveType type;

        public CopyMoveProgress(CateLogType from, CateLogType to, List<Item> items, int fromLcid, int toLcid, CopyMoveType type)
            : base(type == CopyMoveType.Move ? "移动商品" : "复制商品")
        {
            this.from = from; this.to = to; this.items = items; this.fromLcid = fromLcid; this.toLcid = toLcid; this.type = type;
        }

        protected override void Work()
        {
            List<int> touched = Item.Ids(items);
            Item.Record(touched, delegate
            {
                for (int i = 0; i < items.Count; i++)
                {
                    Report(i, items.Count, items[i].item_name.Value);
                    // &= turns success false as soon as any single transfer fails, but the loop
                    // still goes through the rest. result collects whatever Transfer adds to it.
                    success &= CategoryManager.Transfer(from, to, items.GetRange(i, 1), fromLcid, toLcid, result, type == CopyMoveType.Copy, touched);
                }
            });
        }
    }
}

namespace GalveVan.UI.Actions
{
    public enum UpOrOffShelf { UpShelf, DownShelf }

    /// <summary>逐个上架或下架较多的商品并显示进度。</summary>
    public class UpOrOffShelfProgress : TransferForm
    {
        private List<Item> items;
        private int lcid;
        private UpOrOffShelf way;

        public UpOrOffShelfProgress(List<Item> items, int lcid, UpOrOffShelf way)
            : base(way == UpOrOffShelf.UpShelf ? "商品上架" : "商品下架")
        {
            this.items = items; this.lcid = lcid; this.way = way;
        }

        protected override void Work()
        {
            Item.Record(Item.Ids(items), delegate
            {
                for (int i = 0; i < items.Count; i++)
                {
                    Report(i, items.Count, items[i].item_name.Value);
                    // UpShelf passes FORSALE then INSTOCK, and DownShelf passes the same two in
                    // the other order.
                    if (way == UpOrOffShelf.UpShelf) CategoryManager.Shelve(items.GetRange(i, 1), CateLogType.FORSALE, CateLogType.INSTOCK);
                    else CategoryManager.Shelve(items.GetRange(i, 1), CateLogType.INSTOCK, CateLogType.FORSALE);
                }
            });
        }
    }
}

namespace GalveVan.UI
{
    /// <summary>逐个还原较多的回收站商品并显示进度。</summary>
    public class RevertItemProgress : TransferForm
    {
        private List<Item> items;

        public RevertItemProgress(List<Item> items)
            : base("还原商品")
        {
            this.items = items;
        }

        protected override void Work()
        {
            for (int i = 0; i < items.Count; i++)
            {
                Report(i, items.Count, items[i].item_name.Value);
                // Unlike the other two loops, this one is not wrapped in Item.Record.
                Item.WithdrawFromRecycle(items.GetRange(i, 1));
            }
        }
    }
}
