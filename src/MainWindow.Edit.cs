/*
 * Handles the main window's Edit menu and part of its Item menu. Cut and copy save the selected
 * items and their source tree node in fields, and paste passes them to CategoryManager to move or
 * copy them to the selected node. Undo, redo, paste and template creation then reload the list
 * through lorbefenTree1_CategoryChosen and refresh the node counts with ChangeDescForNodes.
 * Editing and template creation show a CreateItem dialog centered on the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GalveVan.Logic.Category;
using GalveVan.Logic.Items;
using GalveVan.UI.Comm;
using GalveVan.UI.Forms;
using log4net;

namespace GalveVan
{
    public partial class MainWindow : Form
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MainWindow));
        /// <summary>
        /// The category currently shown, used to reload the list after undo, redo or template
        /// creation.
        /// </summary>
        private NodeTag _cachedCategory;
        private INetCtrl netctrl;
        private ActionInProgress currentActionInProgress;
        private List<Item> templist;
        private NodeTag sNodeTag;
        private TreeNode selectedNode;
        /// <summary>剪切或复制的商品，粘贴时使用。</summary>
        private List<Item> CachedListviewItems = new List<Item>();
        /// <summary>
        /// The node the cached items came from; paste needs its type and lcid as the move or copy
        /// source.
        /// </summary>
        private NodeTag cachedSource;
        private bool cachedByCut;
        private UI.Forms.CreateItem diagCreateItem;
        /// <summary>消费者保障的五项，依次对应 xb 的第 0 至 4 位。</summary>
        internal static readonly string[] XbLabels = { "如实描述", "7天退换", "假一赔三", "30天维修", "闪电发货" };
        private string[] loc_xbs = XbLabels;
        private bool forceCloseMainWindow;
        private bool CommodifyListTriggeredBySearch;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>把对话框放在窗口正中。</summary>
        private static void PositionSubWindow(Form owner, Form child)
        {
            child.StartPosition = FormStartPosition.Manual;
            // With owner Left 100 and Width 1000 and a child 400 wide, Left is 100 + 300 = 400.
            child.Location = new Point(owner.Left + (owner.Width - child.Width) / 2, owner.Top + (owner.Height - child.Height) / 2);
        }

        #region 编辑菜单

        private void MenuItem_edit_copy_Click(object sender, EventArgs e)
        {
            Cache(false);
        }

        private void MenuItem_edit_cut_Click(object sender, EventArgs e)
        {
            Cache(true);
        }

        private void Cache(bool cut)
        {
            // With nothing selected the previous cache is kept, so an empty cut or copy does not
            // clear it.
            if (lorbefenItemList1.SelectedIndices.Count == 0)
            {
                return;
            }
            CachedListviewItems = GetSelectedItems();
            cachedSource = lorbefenTree1.GetSelectedNodeTag();
            cachedByCut = cut;
        }

        /// <summary>粘贴到选中的节点：剪切的商品移动过去，复制的商品复制过去。</summary>
        private void MenuItem_edit_paste_Click(object sender, EventArgs e)
        {
            if (CachedListviewItems.Count == 0 || lorbefenTree1.SelectedNode == null)
            {
                return;
            }
            NodeTag target = lorbefenTree1.GetSelectedNodeTag();
            ArrayList ids = new ArrayList();
            bool ret = cachedByCut
                ? CategoryManager.MoveItems(cachedSource.DetailType, target.DetailType, CachedListviewItems, cachedSource.LCID, target.LCID, ids)
                : CategoryManager.CopyItems(cachedSource.DetailType, target.DetailType, CachedListviewItems, cachedSource.LCID, target.LCID, ids);
            // After a cut the cache is cleared so a second paste cannot move the same items again,
            // while copied items can be pasted many times.
            if (cachedByCut)
            {
                CachedListviewItems = new List<Item>();
            }
            // On failure the ids filled by CategoryManager are shown in a log window.
            if (!ret)
            {
                new ItemLogForm(ids, ItemLogType.Copy_Move).Show();
            }
            lorbefenTree1_CategoryChosen(target, false);
            lorbefenTree1.ChangeDescForNodes(null);
        }

        private void MenuItem_edit_select_all_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lorbefenItemList1.Items)
            {
                item.Selected = true;
            }
        }

        private void MenuItem_edit_inverse_select_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lorbefenItemList1.Items)
            {
                item.Selected = !item.Selected;
            }
        }

        private void MenuItem_edit_undo_Click(object sender, EventArgs e)
        {
            Item.UndoOrRedo(true);
            lorbefenTree1_CategoryChosen(_cachedCategory, true);
            lorbefenTree1.ChangeDescForNodes(null);
        }

        private void MenuItem_edit_redo_Click(object sender, EventArgs e)
        {
            Item.UndoOrRedo(false);
            lorbefenTree1_CategoryChosen(_cachedCategory, true);
            lorbefenTree1.ChangeDescForNodes(null);
        }

        #endregion

        #region 商品菜单

        private void MenuItem_commodity_delete_Click(object sender, EventArgs e)
        {
            // Both the delete-item and delete-category menu entries run the same handler.
            MenuItem_commodity_delete_category_Click(sender, e);
        }

        /// <summary>
        /// 确认后把选中的商品移出当前分类：子分类中的留在根目录，根目录中的进回收站，回收站中的彻底删除。
        /// </summary>
        private void DeleteItems()
        {
            List<Item> items = GetSelectedItems();
            if (items.Count == 0)
            {
                return;
            }
            NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            // The message follows the node: the recycle bin deletes permanently, lcid 0 (the root)
            // moves items to the bin, and any other category only removes them from it.
            string text = tag.DetailType == CateLogType.RECYCLE ? "彻底删除选中的 {0} 个商品？删除后不能恢复。"
                : tag.LCID == 0 ? "把选中的 {0} 个商品移到回收站？" : "把选中的 {0} 个商品移出分类“" + tag.Name + "”？";
            if (DialogResult.OK == MessageBox.Show(string.Format(text, items.Count), "商铺管家", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
            {
                Item.DeleteCategoryForItems(tag.LCID, items, tag.DetailType);
            }
        }

        private void MenuItem_commodity_search_Click(object sender, EventArgs e)
        {
            DoSearch(string.Empty, lorbefenTree1.SelectedNode == null ? null : lorbefenTree1.GetSelectedNodeTag());
        }

        /// <summary>在对话框中编辑选中的第一个商品，确定后与商品面板一样保存。</summary>
        private void MenuItem_commodity_edit_Click(object sender, EventArgs e)
        {
            if (lorbefenItemList1.SelectedIndices.Count == 0)
            {
                return;
            }
            // Only the first selected item is edited; its categories are reloaded so the dialog
            // shows the current links.
            Item item = lorbefenItemList1.Items[lorbefenItemList1.SelectedIndices[0]].Tag as Item;
            item.Item_Cats = Item.GetCategorysForItem(item.loc_id);
            diagCreateItem = new UI.Forms.CreateItem();
            diagCreateItem.SetItem(item);
            diagCreateItem.ItemUpdateHandler += itemDetail1_ItemUpdateHandler;
            PositionSubWindow(this, diagCreateItem);
            diagCreateItem.ShowDialog();
            diagCreateItem = null;
            // The detail panel is reloaded only when it shows the edited item.
            if (itemDetail1.Item.loc_id == item.loc_id) lorbefenItemList1_ItemChosen(item);
        }

        /// <summary>以选中的模板为内容新建一个商品（不是模板），模板保持不变。</summary>
        private void CreateItemFromTemplate()
        {
            if (lorbefenItemList1.SelectedIndices.Count == 0)
            {
                return;
            }
            // The template is loaded again from the database, so changing the copy below leaves
            // the list's Tag object unchanged.
            Item item = Item.Load((lorbefenItemList1.Items[lorbefenItemList1.SelectedIndices[0]].Tag as Item).loc_id);
            // Only shop categories (type 3) are carried over to the new item.
            item.Item_Cats = Item.GetCategorysForTemplate(item.loc_id).FindAll(delegate(Category c) { return c.Type == 3; });
            // Setting loc_id to 0 and iid to "0" makes Save insert a new row, and the new item
            // then appears in PendingUploads as never uploaded.
            item.loc_id = 0;
            item.iid.Value = "0";
            item.item_status = 0;
            // The catalog type is left unset so the shelf controls shown in the dialog decide it
            // before Save.
            item.catelogtype = CateLogType.UNKNOWN;
            diagCreateItem = new UI.Forms.CreateItem();
            diagCreateItem.ShowShelfDecisionControls = true;
            diagCreateItem.SetItem(item);
            PositionSubWindow(this, diagCreateItem);
            if (diagCreateItem.ShowDialog() == DialogResult.OK)
            {
                // The item is saved only when the dialog returns OK; on cancel nothing is written,
                // but the list is still reloaded.
                item.Save(item.Item_Cats, item.catelogtype);
            }
            diagCreateItem = null;
            lorbefenTree1_CategoryChosen(_cachedCategory, false);
            lorbefenTree1.ChangeDescForNodes(null);
        }

        #endregion
    }
}
