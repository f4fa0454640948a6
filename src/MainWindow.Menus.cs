/*
 * Menu, toolbar and context-menu handlers for the main window, plus a version-polling timer, a
 * minimum window size and Dispose. Most click handlers only forward to other handlers of the
 * class, usually passing null for sender and args, so those targets must not read either argument.
 * The Opening and MouseEnter handlers recompute each menu entry's Enabled state every time a menu
 * is shown, from the item list's selected count and the DetailType of the tree's selected node
 * tag. They find entries by their displayed Text, so renaming an entry in the designer silently
 * changes which entries get disabled. Handlers that change items then reload the list through
 * lorbefenTree1_CategoryChosen(_cachedCategory, false) and refresh node descriptions with
 * ChangeDescForNodes(null).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using GalveVan.Lib.RemoteAccess;
using GalveVan.Logic.Category;
using GalveVan.Logic.Items;
using GalveVan.Logic.User;
using GalveVan.UI.Comm;
using GalveVan.UI.Forms;
using GalveVan.UI;
using GalveVan.UI.ImportAndExport;
using GalveVan.Logic.Version;

using GalveVan.Config;

using System.Reflection;

using log4net;

namespace GalveVan
{
	public partial class MainWindow : Form
	{
		/// <summary>
		/// Labels what the window is busy with; the import handler below stores Import in
		/// currentActionInProgress.
		/// </summary>
		public enum ActionInProgress
		{
			ImageUploading,
			Export,
			Import,
			ShopInfoUploading,
			StockInfoUploading,
			Download,
			Upload,
			StoreSync,
			ClassSync,
			Normal
		}

        /// <summary>
        /// On each tick, asks VersionManager for the server's version. Only a null result is acted
        /// on, by logging an error with this method's name. A non-null version is not used further
        /// here.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            Version v= VersionManager.GetVersionFromServer();
            if (v == null)
            {
                log.ErrorFormat(MethodInfo.GetCurrentMethod().Name + " : Echo Server return null!");
            }
        }

		/// <summary>
		/// Enforces a minimum size of 942 by 692 on every resize by writing the width and height
		/// back. If writing them raises Resize again, the repeated call finds both sizes already at
		/// the minimum and changes nothing.
		/// </summary>
		private void MainWindow_Resize(object sender, EventArgs e)
        {
            if (this.Width < 942)
            {
                this.Width = 942;
            }
            if (this.Height < 692)
            {
                this.Height = 692;
            }
        }

        #region MenuOp:工具栏相关菜单

        #region MenuOp：删除
        /// <summary>
        /// Deletes the selection first and only then reloads the cached category, so the list no
        /// longer shows the deleted rows. The final call refreshes the tree's node descriptions
        /// after the change.
        /// </summary>
        private void MenuItem_commodity_delete_category_Click(object sender, EventArgs e)
        {
            DeleteItems();
            lorbefenTree1_CategoryChosen(_cachedCategory, false);
            this.lorbefenTree1.ChangeDescForNodes(null);
        }
        #endregion

        #region MenuOp:商品搜索
        /// <summary>
        /// Opens the same search as the menu entry; that handler is called with null sender and
        /// args.
        /// </summary>
        private void lbAdvancedSearch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MenuItem_commodity_search_Click(null, null);
        }
        #endregion

        #region MenuOp:删除商品分类

        /// <summary>
        /// Runs the same delete, reload and description-refresh sequence as
        /// MenuItem_commodity_delete_category_Click.
        /// </summary>
        private void 删除商品分类ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteItems();
            lorbefenTree1_CategoryChosen(_cachedCategory, false);
            this.lorbefenTree1.ChangeDescForNodes(null);
        }

        #endregion

        #region MenuOp:商品管理

        /// <summary>
        /// Picture-box shortcut to the search handler, again with null arguments.
        /// </summary>
        private void pictureBoxAdvancedSearch_Click(object sender, EventArgs e)
        {
            MenuItem_commodity_search_Click(null, null);
        }
        #endregion

        #endregion
        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        #region 右键菜单的代理
        #region 批量编辑

        /// <summary>
        /// The context menu's batch-edit entries each forward to the matching main-menu handler, so
        /// both menus share one implementation per batch operation.
        /// </summary>
        private void 价格ToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            价格ToolStripMenuItem_Click(null, null);
        }

        private void 商品图片ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem_batch_picture_Click(null, null);
        }

        private void 商品类目ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_category_Click(null, null);
        }

        private void 店铺内分类ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_innershop_category_Click(null, null);
        }

        private void 运费承担ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_shiper_Click(null, null);
        }

        private void hTML替换ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_HTML_replacement_Click(null, null);
        }

        private void 出售方式ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_public_mode_Click(null, null);
        }

        private void 店铺推荐ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_recommandation_Click(null, null);
        }

        private void 商品数量ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_count_Click(null, null);
        }

        private void 发票与保修ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_invoice_and_warranty_Click(null, null);
        }

        private void 商品所在地ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_address_Click(null, null);
        }

        private void 新旧程度ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_quality_Click(null, null);
        }

        /// <summary>
        /// headers and binding are parallel arrays: each column title sits at the same index as the
        /// item property it shows. The index array { 4 } points at the last column in both, the
        /// post-change validity value bound to new_item_period. ItemProperty.ItemPeriod names the
        /// property the batch window edits.
        /// </summary>
        private void MenuItem_batch_ExpiryDate_replacement_Click(object sender, EventArgs e)
        {
            string[] headers = new string[] { "商品名", "类目", "价格", "修改前有效期", "修改后有效期" };
            string[] binding = new string[] { "item_name", "icid", "item_price", "item_period_string", "new_item_period" };
            ShowBatchHostWindow(GetSelectedItems(), new int[] { 4 }, headers, binding, ItemProperty.ItemPeriod);
        }

        /// <summary>
        /// Unlike most proxies here, this one passes its own sender and args through unchanged.
        /// </summary>
        private void 批量消保toolStripMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem_batch_xb_Click(sender, e);
        }

        /// <summary>
        /// Context-menu alias for the expiry-date batch edit.
        /// </summary>
        private void 有效期ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MenuItem_batch_ExpiryDate_replacement_Click(sender, e);
        }

        #endregion
        #endregion

        #region 编辑菜单

        /// <summary>
        /// Before branching, the template entry is hidden and three entry texts are restored. The
        /// MODELCATEGORY branch renames those entries, and without this reset the template wording
        /// would remain on the next opening for any other category.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            模板建商品ToolStripMenuItem1.Visible = false;
            删除商品ToolStripMenuItem.Text = "删除商品";
            移动商品ToolStripMenuItem.Text = "移动商品";
            复制商品ToolStripMenuItem.Text = "复制商品";
            //没有节点选择
            if (lorbefenItemList1.SelectedIndices.Count == 0 )
            {
                // With nothing selected, every entry is disabled except the four whose Text is in
                // this list, which act on no particular item.
                string[] flags = { "搜索商品", "上传商品", "下载商品", "线上商品同步" };
                foreach (ToolStripItem item in contextMenuStrip1.Items)
                {
                    item.Enabled = false;
                    foreach (string flag in flags)
                    {
                        if (item.Text == flag)
                        {
                            item.Enabled = true;
                        }
                    }
                }
                return;
            }
            //判断当前节点属性
            NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            // Inside the recycle bin, "还原" is the only entry left enabled at first.
            if (tag.DetailType == CateLogType.RECYCLE)
            {
                foreach (ToolStripItem item in contextMenuStrip1.Items)
                {
                    if (item.Text == "还原")
                    {
                        item.Enabled = true;
                    }
                    else
                    {
                        item.Enabled = false;
                    }
                }
                // Delete is re-enabled only when no selected item has an item_rootid other than
                // empty or "0". Example: rootids "", "0" make the loop run to i == 2 == Count, so
                // delete is enabled. If any rootid is "57", the loop breaks early with i < Count
                // and delete stays disabled.
                List<Item> items = GetSelectedItems();
                int i = 0;
                for (; i < items.Count; i++)//如果这样还原的商品中有原商品，那么可以删除
                {
                    if (!string.IsNullOrEmpty(items[i].item_rootid.Value) && items[i].item_rootid.Value != "0")
                    {
                        break;
                    }
                }
                if (i == items.Count)
                {
                    删除商品ToolStripMenuItem.Enabled = true;
                }
                return;
            }
            // Each category branch enables every entry, then disables those whose Text appears in
            // flags.
            if (tag.DetailType == CateLogType.AREA)
            {
                string[] flags = { "删除商品分类", "商品上架", "商品下架", "还原" };
                foreach (ToolStripItem item in contextMenuStrip1.Items)
                {
                    item.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (item.Text == flag)
                        {
                            item.Enabled = false;
                        }
                    }
                }

                // Batch editing needs at least two selected items. Every category branch below
                // repeats this check.
                if (lorbefenItemList1.SelectedIndices.Count < 2)
                {
                    批量编辑ToolStripMenuItem.Enabled = false;
                }
                else
                {
                    批量编辑ToolStripMenuItem.Enabled = true;
                }
                return;
            }
            if (tag.DetailType == CateLogType.INSTOCK)
            {
                // When LCID is nonzero, the first flag is null. A null flag matches no entry whose
                // Text is set, so deleting the category stays enabled. Only the LCID 0 category of
                // this type blocks it.
                string[] flags = { (tag.LCID == 0 ? "删除商品分类" : null), "商品上架", "还原" };
                foreach (ToolStripItem item in contextMenuStrip1.Items)
                {
                    item.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (item.Text == flag)
                        {
                            item.Enabled = false;
                        }
                    }
                }
                if (lorbefenItemList1.SelectedIndices.Count < 2)
                {
                    批量编辑ToolStripMenuItem.Enabled = false;
                }
                 else
                {
                    批量编辑ToolStripMenuItem.Enabled = true;
                }
                return;
            }
            if (tag.DetailType == CateLogType.FORSALE)
            {
                // Same LCID rule as the stock branch, but here taking items off sale is the
                // blocked action instead of putting them on sale.
                string[] flags = { (tag.LCID == 0 ? "删除商品分类" : null), "商品下架", "还原" };
                foreach (ToolStripItem item in contextMenuStrip1.Items)
                {
                    item.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (item.Text == flag)
                        {
                            item.Enabled = false;
                        }
                    }
                }
                if (lorbefenItemList1.SelectedIndices.Count < 2)
                {
                    批量编辑ToolStripMenuItem.Enabled = false;
                }
                else
                {
                    批量编辑ToolStripMenuItem.Enabled = true;
                }
                return;
            }
            // Search-result categories also block moving and copying, in addition to the category,
            // shelf and restore actions.
            if(tag.DetailType == CateLogType.SEARCHCATEGORY)
            {
                string[] flags = { "删除商品分类", "商品上架", "商品下架", "还原","移动商品","复制商品"};
                foreach (ToolStripItem item in contextMenuStrip1.Items)
                {
                    item.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (item.Text == flag)
                        {
                            item.Enabled = false;
                        }
                    }
                }
                if (lorbefenItemList1.SelectedIndices.Count < 2)
                {
                    批量编辑ToolStripMenuItem.Enabled = false;
                }
                else
                {
                    批量编辑ToolStripMenuItem.Enabled = true;
                }
                return;
            }
			if (tag.DetailType == CateLogType.MODELCATEGORY)
			{
                // 模板建商品ToolStripMenuItem1 is visible only for template categories. Every other branch
                // leaves it hidden from the reset at the top.
                模板建商品ToolStripMenuItem1.Visible = true ;
                // Move and copy stay enabled for templates. The shelf, restore and delete-category
                // actions are blocked.
                string[] flags = { "删除商品分类", "商品上架", "商品下架", "还原"};
                foreach (ToolStripItem item in contextMenuStrip1.Items)
                {
                    item.Enabled = true;
                    foreach (string flag in flags)
                    {
                        // These assignments run on every inner pass and always write the same
                        // values. While the menu is open, the three entries show template wording.
                        // Since no flag uses the new texts, the renamed entries are never disabled
                        // by the match.
                        移动商品ToolStripMenuItem.Text = "移动模板";
                        复制商品ToolStripMenuItem.Text = "复制模板";
                        删除商品ToolStripMenuItem.Text = "删除模板";
                        if (item.Text == flag)
                        {
                            item.Enabled = false;
                        }
                    }
                }
                 if (lorbefenItemList1.SelectedIndices.Count < 2)
                {
                    批量编辑ToolStripMenuItem.Enabled = false;
                }
                else
                {
                    批量编辑ToolStripMenuItem.Enabled = true;
                }
			}
			else
			{
                // Any other category type gets the same restrictions as search-result categories.
                string[] flags = { "删除商品分类", "商品上架", "商品下架", "还原", "移动商品", "复制商品" };
                foreach (ToolStripItem item in contextMenuStrip1.Items)
                {
                    item.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (item.Text == flag)
                        {
                            item.Enabled = false;
                        }
                    }
                }
                if (lorbefenItemList1.SelectedIndices.Count < 2)
                {
                    批量编辑ToolStripMenuItem.Enabled = false;
                }
                else
                {
                    批量编辑ToolStripMenuItem.Enabled = true;
                }
			}
        }

        /// <summary>
        /// Item.GetRedoOrUnDo returns 1 to allow only undo and 0 to allow only redo. Any other
        /// value disables both.
        /// </summary>
        private void MenuItem_edit_MouseEnter(object sender, EventArgs e)
        {
            int imark = Item.GetRedoOrUnDo();
            if (imark == 1)
            {
                MenuItem_edit_undo.Enabled = true;
                MenuItem_edit_redo.Enabled = false;
            }
            else if (imark == 0)
            {
                MenuItem_edit_undo.Enabled = false;
                MenuItem_edit_redo.Enabled = true;
            }
            else
            {
                MenuItem_edit_undo.Enabled = false;
                MenuItem_edit_redo.Enabled = false;
            }
            // Paste depends on CachedListviewItems holding entries; cut and copy depend on a
            // nonempty list selection.
            if (CachedListviewItems.Count > 0)
            {
                MenuItem_edit_paste.Enabled = true;
            }
            else
            {
                MenuItem_edit_paste.Enabled = false;
            }
            if (lorbefenItemList1.SelectedIndices.Count > 0)
            {
                MenuItem_edit_cut.Enabled = true;
                MenuItem_edit_copy.Enabled = true;
            }
            else
            {
                MenuItem_edit_cut.Enabled = false;
                MenuItem_edit_copy.Enabled = false;
            }
        }

        /// <summary>
        /// Depth-first search over the child controls: returns true when any descendant has focus.
        /// The control passed in is not itself tested, and a control with no children returns
        /// false.
        /// </summary>
        private bool CheckFocused(Control control)
        {
            for (int i = 0; i < control.Controls.Count; i++)
            {
                if (control.Controls[i].Focused)
                {
                    return true;
                }
                if (CheckFocused(control.Controls[i]))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Another entry point to the expiry-date batch edit, with null arguments.
        /// </summary>
        private void 有效期ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem_batch_ExpiryDate_replacement_Click(null, null);
        }

        #region 商品管理菜单栏
        private void MenuItem_commodity_MouseEnter(object sender, System.EventArgs e)
        {
            // With nothing selected, only these six entries are disabled and the method returns.
            // The remaining entries are enabled again, whatever the previous hover left.
            if (lorbefenItemList1.SelectedIndices.Count == 0)
            {
                foreach (ToolStripItem ts in this.MenuItem_commodity.DropDownItems)
                {
                    ts.Enabled = true;
                }
                MenuItem_commodity_delete.Enabled = false;
                MenuItem_commodity_move.Enabled = false;
                MenuItem_commodity_copy.Enabled = false;
                MenuItem_commodity_up_shelf.Enabled = false;
                MenuItem_commodity_down_shelf.Enabled = false;
                MenuItem_commodity_delete_category.Enabled = false;
                return;
            }

            // When items are selected, each category type below decides which drop-down entries
            // stay enabled, as in the context menu. Entries are again matched by Text.
            NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            if (tag.DetailType == CateLogType.RECYCLE)
            {
                foreach (ToolStripItem ts in this.MenuItem_commodity.DropDownItems)
                {
                    if (ts.Text == "还原")
                    {
                        ts.Enabled = true;
                    }
                    else
                    {
                        ts.Enabled = false;
                    }
                    // This check runs once per drop-down entry, after that entry's if/else. The
                    // delete entry therefore ends enabled whenever no selected item has a nonempty
                    // rootid other than "0", even on the pass that just disabled it.
                    List<Item> items = GetSelectedItems();
                    int i = 0;
                    for (; i < items.Count; i++)//如果这样还原的商品中有原商品，那么可以删除
                    {
                        if (!string.IsNullOrEmpty(items[i].item_rootid.Value) && items[i].item_rootid.Value != "0")
                        {
                            break;
                        }
                    }
                    if (i == items.Count)
                    {
                        MenuItem_commodity_delete.Enabled = true;
                    }

                }
            }
            else if (tag.DetailType == CateLogType.AREA)
            {
                string[] flags = { "删除商品分类", "商品上架", "商品下架", "还原" };
                foreach (ToolStripItem ts in this.MenuItem_commodity.DropDownItems)
                {
                    ts.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (ts.Text == flag)
                        {
                            ts.Enabled = false;
                        }
                    }
                }
            }
            else if (tag.DetailType == CateLogType.INSTOCK)
            {
                // As in the context menu, the null flag for a nonzero LCID leaves delete-category
                // enabled.
                string[] flags = { (tag.LCID == 0 ? "删除商品分类" : null), "商品上架", "还原" };
                foreach (ToolStripItem ts in this.MenuItem_commodity.DropDownItems)
                {
                    ts.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (ts.Text == flag)
                        {
                            ts.Enabled = false;
                        }
                    }
                }
            }
            else if (tag.DetailType == CateLogType.FORSALE)
            {
                // Unlike the stock branch, delete-category is not listed here, so it stays enabled
                // for any LCID in a for-sale category.
                string[] flags = { "商品下架", "还原" };
                foreach (ToolStripItem ts in this.MenuItem_commodity.DropDownItems)
                {
                    ts.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (ts.Text == flag)
                        {
                            ts.Enabled = false;
                        }
                    }
                }
            }
            else if(tag.DetailType == CateLogType.SEARCHCATEGORY)
            {
                string[] flags = { "删除商品分类", "商品上架", "商品下架", "还原", "移动商品", "复制商品" };
                foreach (ToolStripItem ts in this.MenuItem_commodity.DropDownItems)
                {
                    ts.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (ts.Text == flag)
                        {
                            ts.Enabled = false;
                        }
                    }
                }
            }
			else if (tag.DetailType == CateLogType.MODELCATEGORY)
			{
                // Template categories keep move and copy enabled and, unlike the context menu,
                // their entry texts are not renamed here.
                string[] flags = { "删除商品分类", "商品上架", "商品下架", "还原" };
                foreach (ToolStripItem ts in this.MenuItem_commodity.DropDownItems)
                {
                    ts.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (ts.Text == flag)
                        {
                            ts.Enabled = false;
                        }
                    }
                }
			}
			else
			{
                string[] flags = { "删除商品分类", "商品上架", "商品下架", "还原", "移动商品", "复制商品" };
                foreach (ToolStripItem ts in this.MenuItem_commodity.DropDownItems)
                {
                    ts.Enabled = true;
                    foreach (string flag in flags)
                    {
                        if (ts.Text == flag)
                        {
                            ts.Enabled = false;
                        }
                    }
                }
			}
        }

        #endregion

        /// <summary>
        /// The recycle-bin check comes first, so the tree tag is read before the selection count.
        /// Either the recycle bin or a selection of one item or fewer disables every batch entry.
        /// </summary>
        private void toolStripDropDownBatch_MouseEnter(object sender, EventArgs e)
        {
            if (lorbefenTree1.GetSelectedNodeTag().DetailType == CateLogType.RECYCLE)//按下回收箱
            {
                foreach (ToolStripItem ts in toolStripDropDownBatch.DropDownItems)
                {
                    ts.Enabled = false;
                }
            }
            else if (lorbefenItemList1.SelectedIndices.Count <= 1)//选0个或者只选择1个
            {
                foreach (ToolStripItem ts in toolStripDropDownBatch.DropDownItems)
                {
                    ts.Enabled = false;
                }
            }
            else
            {
                foreach (ToolStripItem ts in toolStripDropDownBatch.DropDownItems)
                {
                    // This entry is matched by Name rather than Text. It is disabled while
                    // User.Instance.XbStatus is 0, and every other batch entry is enabled.
                    if (User.Instance.XbStatus == 0 && ts.Name == "批量消保toolStripMenuItem")
                    {
                        ts.Enabled = false;
                    }
                    else
                    {
                        ts.Enabled = true;
                    }
                }
            }
        }
        #region 工具右键按钮点击事件

		/// <summary>
		/// The template dialog is modal. A form shown with ShowDialog is not disposed on close,
		/// hence the explicit Dispose. Node descriptions are then refreshed for any templates the
		/// dialog added.
		/// </summary>
		private void 导入模板ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			CreateTemplate createTemplate = new CreateTemplate();
			createTemplate.ShowDialog();
			createTemplate.Dispose();
			this.lorbefenTree1.ChangeDescForNodes(null);
		}

		/// <summary>
		/// Delegates to CreateItemFromTemplate, which the template entries of both menus reach.
		/// </summary>
		private void 模板建商品ToolStripMenuItem_Click(object sender, EventArgs e)
		{
            CreateItemFromTemplate();
		}

        #endregion

		#region 修改宝贝

		private void MenuItem_template_MouseEnter(object sender, System.EventArgs e)
		{
			// The && stops evaluation early, so the tree tag is only read once at least one item
			// is selected. Creating from a template also requires the selected node to be a
			// template category.
			if (lorbefenItemList1.SelectedIndices.Count > 0 && lorbefenTree1.GetSelectedNodeTag().DetailType == CateLogType.MODELCATEGORY)
			{
				模板建商品ToolStripMenuItem.Enabled = true;
			}
			else
			{
				模板建商品ToolStripMenuItem.Enabled = false;
			}
		}

		private void toolStripMenuItemdesc_Click(object sender, System.EventArgs e)
		{
			// Same parallel-array layout as the expiry-date edit; column 4 is the new description
			// bound to new_item_desc, and ItemProperty.ItemDesc is the edited property.
			string[] headers = new string[] { "商品名", "类目", "价格", "修改前HTML", "修改后HTML" };
			string[] binding = new string[] { "item_name", "icid", "item_price", "item_desc", "new_item_desc" };
			ShowBatchHostWindow(GetSelectedItems(), new int[] { 4 }, headers, binding, ItemProperty.ItemDesc);
		}

		/// <summary>
		/// Three menu entries share this description edit through toolStripMenuItemdesc_Click.
		/// </summary>
		private void 全新详情描述ToolStripMenuItem2_Click(object sender, System.EventArgs e)
		{
			toolStripMenuItemdesc_Click(null,null);
		}

		private void 全新详情描述ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			toolStripMenuItemdesc_Click(null,null);
		}

		private void 全新详情描述ToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{	
			toolStripMenuItemdesc_Click(null, null);
		}

		private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{

		}

		private void toolStripButton5_Click_1(object sender, System.EventArgs e)
		{

		}

        #endregion

        private void MainWindow_KeyUp(object sender, KeyEventArgs e)
        {

        }
		/// <summary>
		/// The status label and currentActionInProgress are set before the modal dialog opens.
		/// netctrl is pointed at the import dialog while it runs.
		/// </summary>
		private void 导入淘宝商品ToolStripMenuItem1_Click(object sender, EventArgs e)
		{

			this.toolStripStatusLabel1.Text = " 数据导入";
            currentActionInProgress = ActionInProgress.Import;
			ImportTaoBaocsv import = new ImportTaoBaocsv();
            netctrl = import;
			import.ShowDialog();
			// The list is reloaded only when the dialog reports Yes. The status text and node
			// descriptions are refreshed whatever the result.
			if (import.ImportcsvDialogResult == System.Windows.Forms.DialogResult.Yes)
			{
				this.lorbefenTree1_CategoryChosen(this._cachedCategory, false);
			}
			this.toolStripStatusLabel1.Text = " 就绪";
			this.lorbefenTree1.ChangeDescForNodes(null);
			import.Dispose();
		}


        #region Tab键的处理
        /// <summary>
        /// tbKeyWord.Tag works as a one-shot flag: the first click after it is set to true selects
        /// all text and clears it, so later clicks place the caret normally. If Tag is null or not
        /// a bool, the unboxing cast throws, the exception is swallowed and the click does nothing.
        /// </summary>
        private void tbKeyWord_Click(object sender, EventArgs e)
        {
            try
            {
                if ((bool)tbKeyWord.Tag)
                {
                    tbKeyWord.SelectAll();
                    tbKeyWord.Tag = false;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Drops everything from the last space onward. Example: "red shirt 12" gives "red shirt",
        /// a string without a space is returned unchanged, and " abc" gives "". A null argument
        /// throws at LastIndexOf.
        /// </summary>
        private string GetKey(string keyinfo)
        {
            string itemname = keyinfo;
            int index = keyinfo.LastIndexOf(" ");
            if (index >= 0)
            {
                itemname = keyinfo.Substring(0, index);
            }
            return itemname;
        }
        #endregion

		/// <summary>
		/// Forwards to MenuItem_data_import_Click with null arguments.
		/// </summary>
		private void 导入有啊商品ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_data_import_Click(null, null);
		}

		/// <summary>
		/// Second entry point to the CSV import above.
		/// </summary>
		private void 导入淘宝商品ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			导入淘宝商品ToolStripMenuItem1_Click(null, null);
		}

       

        private void splitContainer_UpDown_SplitterMoved(object sender, SplitterEventArgs e)
        {

        }

        private void toolStripButton7_Click_1(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Opens a fixed web address with Process.Start. Any exception is swallowed, so a failure
        /// shows the user nothing.
        /// </summary>
        private void 访问有啊MenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("http://marketplace.example");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The components container is disposed only on an explicit Dispose call, not during
        /// finalization. base.Dispose always runs afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
