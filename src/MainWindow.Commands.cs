/*
 * Runs the main window's command actions: creating and deleting categories and items from context
 * menus, moving or copying items by dragging them onto category tree nodes, keyword search, the
 * upload, download, store-sync and class-sync dialogs, batch-menu enabling, keyboard shortcuts and
 * close confirmation. Many actions end by reloading a category through
 * lorbefenTree1_CategoryChosen and calling ChangeDescForNodes(null), so the item list and the node
 * descriptions match the new data. Drag state is shared between handlers.
 * lorbefenItemList1_ItemDrag fills templist and sNodeTag, and lorbefenTree1_DragDrop uses them and
 * then clears them. The network dialogs store themselves in netctrl and set
 * currentActionInProgress, which MainWindow_FormClosing reads to warn about unfinished work.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Collections;

using GalveVan.Logic.Items;

using GalveVan.Lib.Util;

using GalveVan.Logic.Category;
using GalveVan.UI.Forms;
using GalveVan.UI;
using GalveVan.UI.Classes;
using GalveVan.UI.Comm;
using GalveVan.UI.Controls;
using System.Drawing;

using GalveVan.UI.Items;

namespace GalveVan
{
	public partial class MainWindow : System.Windows.Forms.Form
	{
		#region 右键菜单功能
		// 删除分类
		private void DoDelCategory(string text, NodeTag nt)
		{
			// Only LOCAL and TEMPLATE categories are deleted; any other detail type falls through
			// both blocks. The category id and name come from the tree's selected node, not from
			// nt. The two blocks cannot both run, because DetailType holds a single value, so the
			// shared StringBuilder gets one message at most.
			StringBuilder sb = new StringBuilder();
			if (nt.DetailType == CateLogType.LOCAL)
			{
				sb.AppendFormat( "您将要删除“{0}”下的“{1}”。分类下的所有商品，将移动到“{2}”根目录下。删除操作将不可撤销。您确认么？", "本地商品", Utils.GetKey(this.lorbefenTree1.SelectedNode.Text), "本地商品");
				if (DialogResult.OK == MessageBox.Show(sb.ToString(), "商铺管家", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
				{
					// The second argument is 1 for local categories and 2 for template categories
					// (see the TEMPLATE branch). The tree node is removed right after the call,
					// without checking any result.
					CategoryManager.DeleteCategory(this.lorbefenTree1.GetSelectedNodeTag().LCID, 1);
					this.lorbefenTree1.SelectedNode.Remove();
				}
			}
			if (nt.DetailType == CateLogType.TEMPLATE)
			{
				sb.AppendFormat("您将要删除“{0}”下的“{1}”。分类下的所有商品，将移动到“{2}”根目录下。删除操作将不可撤销。您确认么？", "模板", Utils.GetKey(this.lorbefenTree1.SelectedNode.Text), "模板");
				if (DialogResult.OK == MessageBox.Show(sb.ToString(), "商铺管家", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
				{
					CategoryManager.DeleteCategory(this.lorbefenTree1.GetSelectedNodeTag().LCID, 2);
					this.lorbefenTree1.SelectedNode.Remove();
				}
			}
			// Runs in every case, including a cancelled dialog or an unhandled detail type.
			this.lorbefenTree1.ChangeDescForNodes(null);
		}

		//新建分类
		private void DoNewCategory(string text, NodeTag nt)
		{
			string info = "新建分类名：";
            // The dialog opens with a default name that the user can edit. Nothing changes unless
            // the dialog returns OK.
            TextInputForm input = new TextInputForm(info);
			input.NewName = "新建分类";
			PositionSubWindow(this, input);
			if (DialogResult.OK == input.ShowDialog())
			{
				TreeNode newnode = new TreeNode();
				newnode.Text = input.NewName;

				NodeTag ntag = lorbefenTree1.GetSelectedNodeTag();
				// The parent id and type come from the selected node's tag. nt only supplies the
				// DetailType of the new node. A return value of -1 means the insert failed.
				int subcatid = CategoryManager.InsertCategory(ntag.LCID, input.NewName, string.Empty, ntag.Type);
				if (subcatid != -1)
				{
					// The new node's tag gets the inserted id, an empty description, the parent's
					// type and nt's detail type, then the node is added to the tree under that
					// type.
					newnode.Tag = new NodeTag(subcatid, string.Empty, ntag.Type, nt.DetailType);
					this.lorbefenTree1.AddCategoryTreeNode(newnode, ntag.Type);
					this.lorbefenTree1.ChangeDescForNodes(null);
				}
				else 
				{
					// On failure the error is logged and shown, and the tree is left unchanged.
					log.ErrorFormat(System.Reflection.MethodBase.GetCurrentMethod().Name + " : 新建子目录失败!");
					MessageBox.Show("新建子目录失败!", "信息", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		//商品从回收站中还原
		private void DoRestore(string text, NodeTag nt)
		{
			
		}

		private void DoNewItem(string text, NodeTag nt, bool showshelf)
		{
			// DoNewItem and DoNewItemplate differ only in the isTemplate flag passed to
			// CreateItem. Afterwards the list gets focus and the selected category is reloaded, so
			// a saved item appears in the list.
			CreateItem(showshelf, false, nt, text);
			this.lorbefenItemList1.Focus();
			lorbefenTree1_CategoryChosen(this.lorbefenTree1.GetSelectedNodeTag(), false);
			this.lorbefenTree1.ChangeDescForNodes(null);
		}
		private void DoNewItemplate(string text, NodeTag nt, bool showshelf)
		{
			CreateItem(showshelf, true, nt, text);
			this.lorbefenItemList1.Focus();
			lorbefenTree1_CategoryChosen(this.lorbefenTree1.GetSelectedNodeTag(), false);
			this.lorbefenTree1.ChangeDescForNodes(null);
		}

		void UploadSubCat()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		void DownloadShopItems(object p)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		void RenameSubCat()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		void DeleteSubCat()
		{
		}
		
		void CreateSubCat()
		{
		}

		private void CreateItem(bool showshelf, bool isTemplate, NodeTag nt, string text)
		{
			// The dialog is kept in the diagCreateItem field. showshelf is true when called from
			// the toolbar button (nt is null) and shows the shelf-decision controls. When it is
			// false, Logtype is read from the selected node, so a node must be selected.
			diagCreateItem = new UI.Forms.CreateItem();
			diagCreateItem.IsTemplate = isTemplate;
			diagCreateItem.ShowShelfDecisionControls = showshelf;
			if (!showshelf)
			{
				diagCreateItem.Logtype = this.lorbefenTree1.GetSelectedNodeTag().DetailType;
			}

			// The dialog is pre-filled with a category only for a non-null tag whose LCID is not
			// 0, -2, -3 or -4, and whose detail type is SC or APP_SC. The text argument becomes
			// the category's Desc.
			if (nt != null && (nt.LCID != 0 && nt.LCID != -2 && nt.LCID != -3 && nt.LCID!=-4))
			{
				if (nt.DetailType == CateLogType.SC || nt.DetailType == CateLogType.APP_SC)
				{
					Category c = new Category();
					c.Lcid = nt.LCID;
					c.Type = nt.Type;
					c.Desc = text;
					diagCreateItem.Cat = c;
				}
			}

			if (diagCreateItem.ShowDialog() == DialogResult.OK)
			{
				Item newitem = diagCreateItem.Item;
				CateLogType DetailType;
				// The save type is the item's own catelogtype, unless that is UNKNOWN and a node
				// is selected. Example: an UNKNOWN item created while a LOCAL node is selected is
				// saved as LOCAL.
				if(newitem.catelogtype==CateLogType.UNKNOWN && lorbefenTree1.SelectedNode!=null)
				{
					DetailType = lorbefenTree1.GetSelectedNodeTag().DetailType;
				}
				else
				{
					DetailType = newitem.catelogtype;
				}

				if (!showshelf && nt!=null)
				{
					// When created from a LOCAL or TEMPLATE node's menu, the selected category is
					// added to the item's category list. It is added only if no entry already has
					// that LCID, so the list never holds it twice.
					if (nt.DetailType == CateLogType.LOCAL || nt.DetailType == CateLogType.TEMPLATE)
					{
						// add newitem to youatree
						if (this.lorbefenTree1.GetSelectedNodeTag() != null)
						{
							List<Category> temcatlist = newitem.Item_Cats;
							if (null == temcatlist.Find(delegate(Category c) { return c.Lcid == this.lorbefenTree1.GetSelectedNodeTag().LCID; }))
							{
								Category tags = new Category();
								tags.Lcid = this.lorbefenTree1.GetSelectedNodeTag().LCID;
								tags.Type = this.lorbefenTree1.GetSelectedNodeTag().Type;
								
								newitem.Item_Cats.Add(tags);
							}

						}

					}
				}
				
				// Saves with the possibly extended category list and the save type chosen above.
				newitem.Save(newitem.Item_Cats,DetailType);

				ListViewItem li = new ListViewItem();

				diagCreateItem.Close();
			}
		}


		#endregion


		#region DragDrop事件
		private void lorbefenItemList1_MouseUp(object sender, MouseEventArgs e)
		{
		}
		private void lorbefenItemList1_Enter(object sender, EventArgs e)
		{
		}
		private void lorbefenItemList1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Any selection change disables the basic-info save button, unless the quick-edit tab
			// at index 1 is showing. The detail view is marked as possibly changed in both cases.
			if (this.itemDetail1.tabControl_QuickEdit.SelectedIndex != 1)
			{
			    this.itemDetail1.button_save_basic_info.Enabled = false;
			}
			this.itemDetail1.thisItemIsSaved = UI.Items.SaveButtonState.dataMaybeChanged;
		}

		private void pictureBoxSearch_Click(object sender, EventArgs e)
		{
			// A blank or whitespace-only keyword stops here with a warning. Otherwise the trimmed
			// keyword drives the search, the list is replaced with the results, the count is
			// shown, the tree selection is cleared and CommodifyListTriggeredBySearch records that
			// the list came from a search.
			if (this.tbKeyWord.Text.Trim().Length == 0)
			{
				MessageBox.Show("请输入搜索关键词！","信息", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			Item item = new Item();
			StructItemSearch Criteria = new StructItemSearch();
			
			Criteria.key = this.tbKeyWord.Text.Trim();
			List<Item> alResults = item.SearchItems(Criteria);

			RefreshListWithSearchNewList(alResults, false);
			this.toolStripWithTransparentLabel1.SetCountText("已找到 "+alResults.Count.ToString()+"条");
			this.lorbefenTree1.SelectedNode = null;
			CommodifyListTriggeredBySearch = true;
		}

		private void 查看ToolStripButton_Click(object sender, EventArgs e)
		{
			if (lorbefenItemList1.SelectedIndices.Count > 0)
			{
				// Only the first selected row is loaded into the detail view, even when several
				// are selected.
				int index = lorbefenItemList1.SelectedIndices[0];
				itemDetail1.SetItem(lorbefenItemList1.Items[index].Tag as Item);
			}
		}

		private void toolStripButton7_Click(object sender, EventArgs e)
		{
		}

		#endregion

		#region DrapDrop事件
		private void lorbefenTree1_DragDrop(object sender, DragEventArgs e)
		{
            //获取当前拖拽到的节点
            Point clientPos = new Point(0, 0);
            // DragEventArgs gives screen coordinates, so they are converted to tree client
            // coordinates to find the node under the cursor. A drop on empty space or on a node
            // without a tag is ignored.
            clientPos.X = e.X;
            clientPos.Y = e.Y;
            clientPos = this.lorbefenTree1.PointToClient(clientPos);
            TreeNode destinationNode = this.lorbefenTree1.GetNodeAt(clientPos);

            if (destinationNode == null || destinationNode.Tag == null)
            {
                return;
            }

            ArrayList list = new ArrayList();
            bool success = true;

            if (templist != null && sNodeTag != null)
            {
                // The target decides the action. A drop on the recycle-bin node, matched by the
                // key of its text, removes the source category from the items. A different detail
                // type means a move, and the same detail type (in the else branch) means a copy.
                if (Utils.GetKey(destinationNode.Text) == "回收站" || sNodeTag.DetailType != (destinationNode.Tag as NodeTag).DetailType)
                {
                    if (Utils.GetKey(destinationNode.Text) == "回收站")
                    {
                        // Uses the source category id and detail type, so the items lose only the
                        // category they were dragged from.
                        Item.DeleteCategoryForItems(sNodeTag.LCID,templist, sNodeTag.DetailType);
                    }
                    else if (templist.Count > 50)
                    {
                        // Lists of more than 50 items go through a progress dialog, and its result
                        // and success flag are taken only when it returns OK. Example: 51 items
                        // use the dialog, while 50 go straight to CategoryManager.MoveItems below.
                        CopyMoveProgress dlg = new CopyMoveProgress(sNodeTag.DetailType, (destinationNode.Tag as NodeTag).DetailType, templist, sNodeTag.LCID, (destinationNode.Tag as NodeTag).LCID, CopyMoveType.Move);
                        if (DialogResult.OK == dlg.ShowDialog())
                        {
                            list = dlg.result;
                            success = dlg.success;
                        }
                    }
                    else
                    {
                        success = CategoryManager.MoveItems(sNodeTag.DetailType, (destinationNode.Tag as NodeTag).DetailType, templist, sNodeTag.LCID, (destinationNode.Tag as NodeTag).LCID, list);
                    }

                    // After a move or a recycle, the source node is selected again and its list is
                    // reloaded, so the moved items leave the view.
                    lorbefenTree1.SetSelectedNode(sNodeTag);
                    lorbefenTree1_CategoryChosen(sNodeTag, false);
                    this.lorbefenTree1.ChangeDescForNodes(null);
                }
                else
				{
					if (templist.Count > 50)
					{
						CopyMoveProgress dlg = new CopyMoveProgress(sNodeTag.DetailType, (destinationNode.Tag as NodeTag).DetailType, templist, sNodeTag.LCID, (destinationNode.Tag as NodeTag).LCID, CopyMoveType.Copy);
						if (DialogResult.OK == dlg.ShowDialog())
						{
							list = dlg.result;
							success = dlg.success;
						}
					}
					else
					{
						success = CategoryManager.CopyItems(sNodeTag.DetailType, (destinationNode.Tag as NodeTag).DetailType, templist, sNodeTag.LCID, (destinationNode.Tag as NodeTag).LCID, list);
					}

					lorbefenTree1.SetSelectedNode(sNodeTag);
					this.lorbefenTree1.ChangeDescForNodes(null);
					// After a copy, the list is reloaded only when items were dropped onto the
					// same LOCAL or TEMPLATE category they came from, or when the source LCID is
					// 0. Otherwise the source node is just selected again.
					if ((sNodeTag.DetailType == CateLogType.LOCAL || sNodeTag.DetailType == CateLogType.TEMPLATE)
						&& sNodeTag.DetailType == (destinationNode.Tag as NodeTag).DetailType && sNodeTag.LCID == (destinationNode.Tag as NodeTag).LCID)
					{
						lorbefenTree1_CategoryChosen(sNodeTag, false);
					}
					else if (sNodeTag.LCID == 0)
					{
						lorbefenTree1_CategoryChosen(sNodeTag, false);
					}
				}
            }
            // The shared drag state and the list's draging flag are cleared after every completed
            // drop.
            this.templist = null;
            this.sNodeTag = null;

            this.lorbefenItemList1.draging = false;

            // On failure the collected per-item results are shown in a task-list log window.
            if (!success)
			{
				ItemLogForm iLog = new ItemLogForm(list, ItemLogType.TaskList);
				iLog.Show();
			}
		}

		void lorbefenItemList1_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// Right-button drags and empty selections start nothing.
			if (e.Button == MouseButtons.Right)
				return;
			int count = this.lorbefenItemList1.SelectedIndices.Count;
			if (count <= 0)
				return;
			this.templist = new List<Item>();
			foreach (int index in lorbefenItemList1.SelectedIndices)
			{
				// The Item tags of all selected rows are stored in selection order. DragDrop reads
				// them from templist, not from the drag data.
				templist.Add(lorbefenItemList1.Items[index].Tag as Item);
			}

            this.sNodeTag = lorbefenTree1.GetSelectedNodeTag();

			// The string payload only starts the drag operation. Copy and Move are both allowed,
			// and DragOver always reports Move.
			this.lorbefenItemList1.DoDragDrop("HI", DragDropEffects.Copy | DragDropEffects.Move);
		}
		
		#endregion

		private void MenuItem_batch_DropDownOpened(object sender, EventArgs e)
		{
			// 远程商品不可批量修改，其余情况需选中多个商品
			if (this.lorbefenTree1.GetSelectedNodeTag().DetailType == CateLogType.REMOTE)
			{
				foreach (ToolStripItem subitem in this.MenuItem_batch.DropDownItems)
				{
					subitem.Enabled = false;
				}
			}
			else if (this.lorbefenItemList1.SelectedIndices.Count > 1)
			{
				foreach (ToolStripItem subitem in this.MenuItem_batch.DropDownItems)
				{
					subitem.Enabled = true;
				}
			}
			else
			{
				foreach (ToolStripItem subitem in this.MenuItem_batch.DropDownItems)
				{
					subitem.Enabled = false;
				}
			}
		}

		private void tbKeyWord_TextChanged(object sender, EventArgs e)
		{
			// 清空关键词时同时清空列表
			if (this.tbKeyWord.Text == "")
			{
				this.toolStripWithTransparentLabel1.SetCountText("");
				this.lorbefenItemList1.Items.Clear();
				this.lorbefenItemList1.ShowInfo();
				return;
			}
			Item searcher = new Item();
			StructItemSearch criteria = new StructItemSearch();
			criteria.key = this.tbKeyWord.Text.Trim();
			List<Item> results = searcher.SearchItems(criteria);
			RefreshListWithSearchNewList(results, false);
			CommodifyListTriggeredBySearch = true;
			this.toolStripWithTransparentLabel1.SetCountText("已找到 " + results.Count.ToString() + "条");
			this.lorbefenTree1.SelectedNode = null;
		}

		private void lorbefenTree1_DragOver(object sender, DragEventArgs e)
        {
            // Every hovered node that has a tag becomes the tree selection as feedback for the
            // drop target, and is remembered in selectedNode so DragLeave can reset its back
            // color.
            e.Effect = DragDropEffects.Move;
            Point clientPos = new Point(0,0);
			clientPos.X = e.X;
			clientPos.Y = e.Y;
			clientPos = this.lorbefenTree1.PointToClient(clientPos);
			TreeNode destinationNode = this.lorbefenTree1.GetNodeAt(clientPos);
			// 如果拖拽到的节点存在时...
			if (destinationNode == null || destinationNode.Tag == null)
			{
				return;
			}
			else
			{
				this.selectedNode = destinationNode;
				this.lorbefenTree1.SelectedNode = selectedNode;
            }
        }
        
        #region YouatreeLS
        private void lorbefenTree1_DragLeave(object sender, EventArgs e)
        {
			if (selectedNode != null) selectedNode.BackColor = Color.Empty;
		}
		#endregion

		#region YouatreeMouse
		private void lorbefenTree1_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
		{
			// Hovering paints a node gray. The color is reset only by DragLeave for selectedNode.
			e.Node.BackColor = Color.Gray;
		}

		#endregion

        //-----------加入“商品”的右键菜单功能----------------------------------
        private void MenuItem_commodity_restore_Click(object sender, EventArgs e)
        {
			List<Item> ArrayListRestore = GetSelectedItems();
            // More than 50 selected items are restored through a progress dialog. Smaller sets are
            // restored directly, both to their previous category.
            if (ArrayListRestore.Count > 50)
            {
                UI.RevertItemProgress RevertItemDailog = new GalveVan.UI.RevertItemProgress(ArrayListRestore);
				RevertItemDailog.ShowDialog();
            }
            else
            {
                //回收站商品恢复到上一个分类中
                GalveVan.Logic.Items.Item.WithdrawFromRecycle(ArrayListRestore);
            }

			// Reloads the category that was showing before, then clears the action tables and
			// refreshes the node descriptions.
			lorbefenTree1_CategoryChosen(this._cachedCategory, false);
			//After restoring, clean the Action Tables.
			Item.DeleteActionTable();
			this.lorbefenTree1.ChangeDescForNodes(null);
        }

        private void MenuItem_commodity_DropDownOpened(object sender, EventArgs e)
        {
            // Restore is enabled only while the recycle-bin node is selected and at least one item
            // is selected.
            if (this.lorbefenTree1.SelectedNode != null && GalveVan.Lib.Util.Utils.GetKey(this.lorbefenTree1.SelectedNode.Text) == "回收站")
            {
                if (this.lorbefenItemList1.SelectedIndices.Count > 0)
                {
                    this.MenuItem_commodity_restore.Enabled = true;
                    return;
                }
            }
            this.MenuItem_commodity_restore.Enabled = false;
        }

		private void 模板建商品ToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			// This handler and the ones below forward to the matching MenuItem_* handler, so the
			// context menu and the main menu share one implementation.
			CreateItemFromTemplate();
		}

		private void 编辑ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_commodity_edit_Click(sender, e);
		}

		private void 删除商品ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_commodity_delete_Click(sender, e);
		}

		private void 搜索商品ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_commodity_search_Click(sender, e);
		}

		private void 移动商品ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MenuItem_commodity_move_Click(sender, e);
		}

		private void 复制商品ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MenuItem_commodity_copy_Click(sender, e);
		}

		private void 商品上架ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MenuItem_commodity_up_shelf_Click(sender, e);
		}

		private void 商品下架ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MenuItem_commodity_down_shelf_Click(sender, e);
		}

		private void 还原ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MenuItem_commodity_restore_Click(sender, e);
		}

		// 商品新建按钮
		private void 新建商品ToolStripButton_Click(object sender, EventArgs e)
		{
			// With a null tag and showshelf set to true, CreateItem skips category pre-filling and
			// shows the shelf controls.
			DoNewItem(string.Empty, null, true);
		}

		private void toolStripButton8_Click(object sender, EventArgs e)
		{
		}

        private void 上传ToolStripButton_Click(object sender, EventArgs e)
        {
			// Storing the dialog in netctrl and setting currentActionInProgress lets
			// MainWindow_FormClosing ask whether the transfer has finished while the dialog is
			// open.
			netctrl = new UI.Forms.UploadForm();

			toolStripStatusLabel1.Text = " 上传";

			currentActionInProgress = ActionInProgress.Upload;

			if ((netctrl as UI.Forms.UploadForm).ShowDialog() == DialogResult.OK)
			{
				if (!string.IsNullOrEmpty((netctrl as UI.Forms.UploadForm).LogPath))
				{
					ItemLogForm iLog = new ItemLogForm((netctrl as UI.Forms.UploadForm).LogPath, ItemLogType.Upload);
					iLog.Show();
				}
				//刷新搜索结果
				if (null != _cachedCategory)
				{
					// After a confirmed upload, only remote or search views are reloaded with the
					// second argument set to true.
					if (_cachedCategory.DetailType == CateLogType.REMOTE || _cachedCategory.DetailType == CateLogType.SEARCH)
					{
						lorbefenTree1_CategoryChosen(_cachedCategory, true);
					}
				}

				this.lorbefenTree1.ChangeDescForNodes(null);
			}

			// These steps run whether or not the upload dialog returned OK. They reset the state,
			// update the detail item's image ids and reload the cached category with false.
			currentActionInProgress = ActionInProgress.Normal;
			toolStripStatusLabel1.Text = " 就绪";
			this.itemDetail1.Item.ForceUpdateImageIds();

			lorbefenTree1_CategoryChosen(_cachedCategory, false);
			this.lorbefenTree1.ChangeDescForNodes(null);
        }

        private void 同步店铺ToolStripButton_Click(object sender, EventArgs e)
        {
			// Nothing happens unless the user confirms the overwrite warning.
			if (DialogResult.OK == MessageBox.Show("同步店铺会用网站上的商品信息覆盖本地商品信息，根据商品数量不同大概需要1至10分钟。", "商铺管家", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk))
			{
				toolStripStatusLabel1.Text = " 同步店铺";
				UI.Forms.StoreSyncProgress ctrl = new UI.Forms.StoreSyncProgress();
				netctrl = ctrl;

				currentActionInProgress = ActionInProgress.StoreSync;

				ctrl.ShowDialog();
				toolStripStatusLabel1.Text = " 就绪";
				this.itemDetail1.Item.ForceUpdateImageIds();
                
                // The log opens for any non-null path. The download handler also requires the path
                // to be non-empty.
                if (ctrl.LogPath != null)
				{
					ItemLogForm iLog = new ItemLogForm(ctrl.LogPath, ItemLogType.Upload);
					iLog.Show();
				}
				
				if (null != _cachedCategory)
				{
					// Any cached category is reloaded with the second argument set to true after a
					// store sync, whatever its detail type.
					lorbefenTree1_CategoryChosen(_cachedCategory, true);
				}

				this.lorbefenTree1.ChangeDescForNodes(null);
			}
        }

        private void 下载ToolStripButton_Click(object sender, EventArgs e)
        {
			// Unlike store sync, download starts without asking for confirmation.
			toolStripStatusLabel1.Text = " 商品下载";
			UI.Forms.DownloadForm ctrl = new UI.Forms.DownloadForm();
			netctrl = ctrl;

			currentActionInProgress = ActionInProgress.Download;

			ctrl.ShowDialog();
			toolStripStatusLabel1.Text = " 就绪";
			this.itemDetail1.Item.ForceUpdateImageIds();

			if (!string.IsNullOrEmpty(ctrl.LogPath))
			{
				ItemLogForm iLog = new ItemLogForm(ctrl.LogPath, ItemLogType.Upload);
				iLog.Show();
			}

			if (null != _cachedCategory)
			{
				lorbefenTree1_CategoryChosen(_cachedCategory, true);
			}

			this.lorbefenTree1.ChangeDescForNodes(null);
		}

		#region Close event

		/**********************************************************/
		/*    主窗口（浏览商品窗口）的关闭                        */
		/**********************************************************/
		public bool ForceCloseMainWindow
		{
			get
			{
				// The getter works once: reading true resets the field to false. Example: set to
				// true, the first FormClosing reads true and closes without prompts, and a later
				// close prompts as usual.
				if (forceCloseMainWindow)
				{
					forceCloseMainWindow = false;
					return true;
				}
				else
					return false;
			}
			set
			{
				forceCloseMainWindow = value;
			}
		}
		private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A forced close skips every prompt.
			if (ForceCloseMainWindow)
			{
				e.Cancel = false;
				return;
			}

			DialogResult dr = DialogResult.Yes;
			string txt = string.Empty;
			// The transfer warning appears only when a network dialog exists and reports that its
			// transfer is incomplete. Answering No cancels the close.
			if ((netctrl != null) && !(netctrl.IsTransferComplete()))
			{
				// The four transfer actions share one message, and export and import have their
				// own. Any other action leaves txt empty.
				switch (currentActionInProgress)
				{
					case ActionInProgress.ClassSync:
						txt = "您正在进行数据传输";
						break;
					case ActionInProgress.StoreSync:
						txt = "您正在进行数据传输";
						break;
					case ActionInProgress.Download:
						txt = "您正在进行数据传输";
						break;
					case ActionInProgress.Upload:
						txt = "您正在进行数据传输";
						break;
					case ActionInProgress.Export:
						txt = "您正在备份商品数据";
						break;
					case ActionInProgress.Import:
						txt = "您正在导入商品数据";
						break;
				}

                UI.Forms.Warning warn = new GalveVan.UI.Forms.Warning(txt);
				
				dr = warn.ShowDialog();
				e.Cancel = dr == DialogResult.No;
			}

			// The unsynced-changes check runs only when there was no transfer warning or the user
			// answered Yes to it.
			if (dr == DialogResult.Yes)
			{
				//warn change
				int updateItemsCount = 0;
				Item t = new Item();
				t.GetUploadInfo(ref updateItemsCount);
				// The unsynced-changes warning appears when GetUploadInfo reports at least one
				// changed item. Its answer overwrites e.Cancel from the first dialog.
				if (updateItemsCount > 0)
				{
					txt = "您对在线商品进行了变更，但是这些信息尚未与线上信息进行同步。建议您先进行上传操作";

                    UI.Forms.Warning warn = new GalveVan.UI.Forms.Warning(txt);
					// Widened by 100 to fit the longer message.
					warn.Width += 100;
					warn.LableText = "你确定关闭吗？";
					

					dr = warn.ShowDialog();
					e.Cancel = dr == DialogResult.No;
					
				}
			}

		}

		#endregion		

		#region 右侧菜单栏的右键菜单
		private void 价格ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Each handler in this region forwards to the matching batch-menu handler.
			MenuItem_batch_price_Click(sender, e);
		}

		private void SubMenu_BatchIcons_Click(object sender, EventArgs e)
		{
			MenuItem_batch_picture_Click(sender, e);
		}

		private void 店铺内分类ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_innershop_category_Click(sender, e);
		}

		private void 商品类目ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_category_Click(sender, e);
		}

		private void 运费承担ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_shiper_Click(sender, e);
		}

		private void hTML替换ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_HTML_replacement_Click(sender, e);
		}

		private void 出售方式ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_public_mode_Click(sender, e);
		}

		private void 店铺推荐ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_recommandation_Click(sender, e);
		}

		private void 商品数量ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_count_Click(sender, e);
		}

		private void 发票与保修ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_invoice_and_warranty_Click(sender, e);
		}

		private void 商品所在地ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_address_Click(sender, e);
		}

		private void 新旧程度ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem_batch_quality_Click(sender, e);
		}
		#endregion

		private void 类目同步ToolStripButton_Click(object sender, EventArgs e)
		{
			// Class sync sets up netctrl and the action like the other transfers. Afterwards only
			// the status label is reset, and no view is reloaded.
			toolStripStatusLabel1.Text = " 同步类目";
			ClassesSyncProgress ctrl = new ClassesSyncProgress();
			netctrl = ctrl;

			currentActionInProgress = ActionInProgress.ClassSync;


			ctrl.ShowDialog();
			toolStripStatusLabel1.Text = " 就绪";
		}

		private void MainWindow_KeyDown(object sender, KeyEventArgs e)
		{
			//如果当前搜索框里面有内容正在做搜索，那么ctrl+c快捷键的功能不受菜单里回复的影响
			if (this.tbKeyWord.Focused)
			{
				return;
			}

			if (CheckFocused(this.itemDetail1))
			{
				return;
			}

			// The menu handlers are called with null sender and arguments.
			if (e.Control && e.KeyCode == Keys.C)
			{
				this.MenuItem_edit_copy_Click(null, null);
			}
			else if (e.Control && e.KeyCode == Keys.X)
			{
				this.MenuItem_edit_cut_Click(null, null);
			}
			else if (e.Control && e.KeyCode == Keys.V)
			{
				this.MenuItem_edit_paste_Click(null, null);
			}
			else if (e.Control && e.KeyCode == Keys.A && e.Shift)
			{
				this.MenuItem_edit_inverse_select_Click(null, null);
				this.lorbefenItemList1.Focus();
			}
			else if (e.Control && e.KeyCode == Keys.A)
			{
				this.MenuItem_edit_select_all_Click(null,null);
				this.lorbefenItemList1.Focus();
			}
			else if (e.Control && e.KeyCode == Keys.Z)
			{
				this.MenuItem_edit_undo_Click(null, null);
				this.lorbefenItemList1.Focus();
			}
			else if (e.Control && e.KeyCode == Keys.Y)
			{
				this.MenuItem_edit_redo_Click(null, null);
				this.lorbefenItemList1.Focus();
			}
			else if (e.KeyCode == Keys.Delete)
			{
				this.MenuItem_commodity_delete_Click(null, null);
			}
			else if (e.KeyCode == Keys.S && e.Alt)
			{
				// The Alt shortcuts call the menus' DropDownOpened or MouseEnter handlers
				// directly.
				this.MenuItem_batch_DropDownOpened(null, null);
			}
			else if (e.KeyCode == Keys.G && e.Alt)
			{
				this.MenuItem_commodity_MouseEnter(null, null);
			}
			else if (e.KeyCode == Keys.M && e.Alt)
			{
				this.MenuItem_template_MouseEnter(null, null);
			}
			else if (e.KeyCode == Keys.E && e.Alt)
			{
				this.MenuItem_edit_MouseEnter(null, null);
			}
		}
	}
}
