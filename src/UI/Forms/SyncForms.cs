/*
 * Progress dialogs that talk to the website through ItemSync: they upload pending items, download
 * items and sync categories. DownloadForm reads cat, state and overwrite, which its subclasses set
 * in their constructors before Work runs.
 */
using System;
using System.Collections.Generic;
using GalveVan.Lib.Util;
using GalveVan.Logic.Items;
using GalveVan.UI.Comm;

namespace GalveVan.UI.Forms
{
    /// <summary>上传出售中和仓库中新建或有修改的商品，每个商品一行日志。</summary>
    public class UploadForm : TransferForm
    {
        public UploadForm()
            : base("上传商品")
        {
        }

        protected override void Work()
        {
            List<Item> items = ItemSync.PendingUploads();
            Log("上传 " + items.Count + " 个商品");
            for (int i = 0; i < items.Count; i++)
            {
                Report(i, items.Count, "上传：" + items[i].item_name.Value);
                // Each upload has its own try, so one failure is logged and the remaining uploads
                // still run.
                try
                {
                    ItemSync.Upload(items[i]);
                    Log("已上传：" + items[i].item_name.Value);
                }
                catch (Exception ex)
                {
                    Log("未上传：" + items[i].item_name.Value + "：" + ex.Message);
                }
            }
            Item.DeleteActionTable();
        }
    }

    /// <summary>下载网站上的商品（cat 为店铺分类的网站编号，state 为商品状态，null 为不限）。</summary>
    public class DownloadForm : TransferForm
    {
        protected string cat, state;
        protected bool overwrite;

        public DownloadForm()
            : base("下载商品")
        {
        }

        protected override void Work()
        {
            Report(0, 1, "正在读取网站上的商品……");
            List<Dictionary<string, object>> items = ItemSync.RemoteItems(cat);
            List<string> iids = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                // Every remote id is collected, even for items skipped by the state filter. As a
                // result, RemoveMissing deletes only items that are absent from the site
                // altogether.
                iids.Add(Convert.ToString(items[i]["iid"]));
                // A null state applies every item; otherwise only items whose state matches are
                // applied.
                if (state == null || state == Convert.ToString(items[i]["state"]))
                {
                    Report(i, items.Count, Convert.ToString(items[i]["item_name"]));
                    Log(ItemSync.Apply(items[i], overwrite));
                }
            }
            if (overwrite)
            {
                Log("已删除网站上没有的商品 " + ItemSync.RemoveMissing(iids) + " 个");
            }
            // The count covers all remote items, not only the ones applied.
            Log("完成，共 " + items.Count + " 个商品");
            Item.DeleteActionTable();
        }
    }

    /// <summary>只下载一个节点的商品：一个线上根节点（按名称）或一个店铺分类。</summary>
    public class CommoditySyncProgress : DownloadForm
    {
        public CommoditySyncProgress(int catId, int rootId, string key)
        {
            if (catId != 0)
            {
                // as string gives null when there is no matching row or the remote id is not text.
                cat = Db.Scalar("SELECT remote_id FROM category WHERE lcid = @p0", catId) as string;
            }
            else
            {
                // An unrecognised root name leaves state null, so the whole list is applied.
                state = key == "出售中的商品" ? "onsale" : key == "仓库中的商品" ? "instock" : key == "违规下架的商品" ? "illegal" : null;
            }
        }
    }

    /// <summary>同步店铺：以网站上的商品替换本地在线商品（本地修改被覆盖，网站上没有的删除）。</summary>
    public class StoreSyncProgress : DownloadForm
    {
        public StoreSyncProgress()
        {
            Text = "同步店铺";
            overwrite = true;
        }
    }
}

namespace GalveVan.UI.Classes
{
    /// <summary>同步商品类目、店铺分类、运费模板和用户信息。</summary>
    public class ClassesSyncProgress : TransferForm
    {
        public ClassesSyncProgress()
            : base("同步类目")
        {
        }

        protected override void Work()
        {
            Report(0, 1, "正在同步类目……");
            ItemSync.SyncClasses();
            Log("类目同步完成");
        }

        /// <summary>
        /// The tree is refreshed after the sync finishes.
        /// </summary>
        protected override void Done()
        {
            UI.Controls.LorbefenTree.OnCategoriesChanged();
        }
    }
}
