/*
 * Runs the main window's commands: moving, copying and shelving selected items, download and sync,
 * batch editing, CSV import and backup, and the startup wiring. Most commands follow one path.
 * They collect Item objects from the list view selection or from every item under the selected
 * tree node, then run a dialog or a CategoryManager call. After that they reload the item list
 * through lorbefenTree1_CategoryChosen with _cachedCategory and refresh the tree with
 * ChangeDescForNodes(null). Every batch edit here goes through ShowBatchHostWindow, which takes
 * parallel header and field-name arrays plus the indexes of the editable columns. Download, import
 * and backup store their dialog in netctrl and set currentActionInProgress before the dialog
 * opens.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GalveVan.UI;
using System.Windows.Forms;
using GalveVan.Logic.Items;
using GalveVan.Lib;
using GalveVan.Logic.Category;
using GalveVan.UI.Forms;
using System.Collections;
using GalveVan.UI.Comm;
using GalveVan.UI.DataGridUI;
using System.Resources;

using GalveVan.UI.Batch;
using GalveVan.Config;
using log4net;
using GalveVan.Logic.Classes;
using GalveVan.Logic;
using GalveVan.Logic.Common;

namespace GalveVan {
public partial class MainWindow : Form {

    /// <summary>
    /// Moves the selected list items to a category picked in a CategoryTree dialog. The dialog is
    /// built for the current node's kind, with false as its second argument where the copy command
    /// passes true.
    /// </summary>
    private void  MenuItem_commodity_move_Click(object sender, EventArgs e) {
      // With nothing selected there is no work, so the command returns before any dialog opens.
      if (lorbefenItemList1.SelectedIndices.Count == 0) {
        return;
      }

      NodeTag selectedNode = lorbefenTree1.GetSelectedNodeTag();
      // Move and copy are only offered from these five category kinds. Other node kinds fall
      // through silently.
      if (selectedNode.DetailType != CateLogType.CateLog_basic
        && selectedNode.DetailType != CateLogType.CateLog_sell
        && selectedNode.DetailType != CateLogType.CateLog_stock
        && selectedNode.DetailType != CateLogType.CateLog_innershop
        && selectedNode.DetailType != CateLogType.MODELCATEGORY) {
        return;
      }

      // The move dialog is placed with PositionSubWindow before it is shown. The copy command
      // skips this step.
      CategoryTree dlg = new CategoryTree(selectedNode.DetailType, false);
      PositionSubWindow(this, dlg);

      if (dlg.ShowDialog () == DialogResult.OK) {
        NodeTag newSelectedCategory = dlg.CatTag;

        // This ArrayList is passed to the work call or filled from the progress dialog. It is then
        // handed to ItemLogForm when the operation reports failure.
        ArrayList loc_ids = new ArrayList();
        // It starts as true, so if the progress dialog is closed without OK, no log form is shown.
        bool ret = true;

        List<Item> itemList = new List<Item>();
        foreach (int i in lorbefenItemList1.SelectedIndices) {
          // Each ListViewItem's Tag holds the Item it displays. The Items are collected in
          // selection order.
          itemList.Add((lorbefenItemList1.Items[i].Tag as Item));
        }

        // The cut-off is strictly more than 50. For example, 51 items go to CopyMoveProgress,
        // while 50 are moved inline through CategoryManager.MoveItems.
        if (itemList.Count > 50) {
          CopyMoveProgress cmp = new CopyMoveProgress(lorbefenTree1.GetSelectedNodeTag().DetailType
            , newSelectedCategory.DetailType, itemList, lorbefenTree1.GetSelectedNodeTag().LCID, newSelectedCategory.LCID, CopyMoveType.Move);

          if (cmp.ShowDialog() == DialogResult.OK) {
            // These values are read only when the progress dialog returns OK. Otherwise loc_ids
            // stays empty and ret stays true.
            loc_ids = cmp.result;
            ret = cmp.success;
          }
        } else {
          ret = CategoryManager.MoveItems(lorbefenTree1.GetSelectedNodeTag().DetailType, newSelectedCategory.DetailType
            , itemList, lorbefenTree1.GetSelectedNodeTag().LCID, newSelectedCategory.LCID, loc_ids);
        }

        if (!ret) {
          ItemLogForm ilf = new ItemLogForm(loc_ids, ItemLogType.Copy_Move);
          ilf.Show();
        }

        // The current list is always reloaded after a move, because the moved items leave the
        // category shown. The false argument differs from the true used after download and batch
        // edits.
        this.lorbefenTree1_CategoryChosen(this._cachedCategory, false);
        lorbefenTree1.ChangeDescForNodes(null);
      }
    }

    /// <summary>
    /// Copies the selected items to another category, with the same node-kind gate, the same
    /// 50-item threshold and the same failure log as the move command.
    /// </summary>
    private void  MenuItem_commodity_copy_Click(object sender, EventArgs e) {
      if (lorbefenItemList1.SelectedIndices.Count == 0) {
        return;
      }

      NodeTag selectedNode = lorbefenTree1.GetSelectedNodeTag();
      if (selectedNode.DetailType != CateLogType.CateLog_basic
        && selectedNode.DetailType != CateLogType.CateLog_sell
        && selectedNode.DetailType != CateLogType.CateLog_stock
        && selectedNode.DetailType != CateLogType.CateLog_innershop
        && selectedNode.DetailType != CateLogType.MODELCATEGORY) {
        return;
      }

      CategoryTree dlg = new CategoryTree(selectedNode.DetailType, true);
      if (dlg.ShowDialog() == DialogResult.OK) {
        NodeTag newSelectedCategory = dlg.CatTag;

        ArrayList loc_ids = new ArrayList();
        bool ret = true;

        List<Item> itemList = new List<Item>();
        foreach (int i in lorbefenItemList1.SelectedIndices) {
          itemList.Add((lorbefenItemList1.Items[i].Tag as Item));
        }

        if (itemList.Count > 50) {
          CopyMoveProgress cmp = new CopyMoveProgress(lorbefenTree1.GetSelectedNodeTag().DetailType
            , newSelectedCategory.DetailType, itemList, lorbefenTree1.GetSelectedNodeTag().LCID, newSelectedCategory.LCID, CopyMoveType.Copy);

          if (cmp.ShowDialog() == DialogResult.OK) {
            loc_ids = cmp.result;
            ret = cmp.success;
          }
        } else {
          ret = CategoryManager.CopyItems(lorbefenTree1.GetSelectedNodeTag().DetailType, newSelectedCategory.DetailType
            , itemList, lorbefenTree1.GetSelectedNodeTag().LCID, newSelectedCategory.LCID, loc_ids);
        }

        if (!ret) {
          ItemLogForm ilf = new ItemLogForm(loc_ids, ItemLogType.Copy_Move);
          ilf.Show();
        }

        // The list is reloaded only when the copies can appear in the current view. That is the
        // case when the target is a sell or stock category of the same kind and the same LCID as
        // the selected node. For example, copying inside sell category 12 to sell category 12
        // refreshes the list, but copying to sell category 13 does not.
        if ((newSelectedCategory.DetailType == CateLogType.CateLog_sell
          || newSelectedCategory.DetailType == CateLogType.CateLog_stock)
          && lorbefenTree1.GetSelectedNodeTag().DetailType == newSelectedCategory.DetailType
          && lorbefenTree1.GetSelectedNodeTag().LCID == newSelectedCategory.LCID) {
          this.lorbefenTree1_CategoryChosen(this._cachedCategory, false);
        } else if (lorbefenTree1.GetSelectedNodeTag().LCID == 0) {
          this.lorbefenTree1_CategoryChosen(this._cachedCategory, false);
        }

        lorbefenTree1.ChangeDescForNodes(null);
      }
    }

    /// <summary>
    /// Moves the selected items from stock to sell under the selected node's LCID. More than 50
    /// items go through a modal progress dialog in UpShelf mode. The dialog's result is not
    /// checked, and the list is reloaded either way.
    /// </summary>
    private void MenuItem_commodity_up_shelf_Click(object sender, EventArgs e) {
      if (lorbefenItemList1.SelectedIndices.Count == 0) {
        return;
      }

      List<Item> itemList = new List<Item>();
      foreach (int i in lorbefenItemList1.SelectedIndices) {
        itemList.Add((lorbefenItemList1.Items[i].Tag as Item));
      }

      if (itemList.Count > 50) {
        UI.Actions.UpOrOffShelfProgress uorsp = new UI.Actions.UpOrOffShelfProgress(itemList, lorbefenTree1.GetSelectedNodeTag().LCID, UI.Actions.UpOrOffShelf.UpShelf);
        uorsp.ShowDialog();
      } else {
        CategoryManager.MoveItemsFromStockToSell(itemList, lorbefenTree1.GetSelectedNodeTag().LCID);
      }

      this.lorbefenTree1_CategoryChosen(this._cachedCategory, false);
      lorbefenTree1.ChangeDescForNodes(null);
    }

    /// <summary>
    /// This mirrors the up-shelf command but uses MoveItemsFromSellToStock, or the progress dialog
    /// in DownShelf mode for more than 50 items.
    /// </summary>
    private void MenuItem_commodity_down_shelf_Click(object sender, EventArgs e) {
      if (lorbefenItemList1.SelectedIndices.Count == 0) {
        return;
      }

      List<Item> itemList = new List<Item>();
      foreach (int i in lorbefenItemList1.SelectedIndices) {
        itemList.Add((lorbefenItemList1.Items[i].Tag as Item));
      }

      if (itemList.Count > 50) {
        UI.Actions.UpOrOffShelfProgress uorsp = new UI.Actions.UpOrOffShelfProgress(itemList, lorbefenTree1.GetSelectedNodeTag().LCID, UI.Actions.UpOrOffShelf.DownShelf);
        uorsp.ShowDialog();
      } else {
        CategoryManager.MoveItemsFromSellToStock(itemList, lorbefenTree1.GetSelectedNodeTag().LCID);
      }

      this.lorbefenTree1_CategoryChosen(this._cachedCategory, false);
      lorbefenTree1.ChangeDescForNodes(null);
    }

    private void MenuItem_commodity_upload_Click(object sender, EventArgs e) {
      this.上传ToolStripButton_Click(sender, e);
    }

    /// <summary>
    /// Opens the modal download dialog, then reloads the list and shows the download log if a log
    /// path was produced.
    /// </summary>
    private void MenuItem_commodity_download_Click(object sender, EventArgs e) {
      this.toolStripStatusLabel1.Text = " 商品下载";
      DownloadForm dlgDownload = new DownloadForm();
      // These two fields are set before ShowDialog blocks, so they refer to the download form for
      // as long as it runs.
      this.netctrl = dlgDownload;
      this.currentActionInProgress = ActionInProgress.Download;
      dlgDownload.ShowDialog();

      // The list is reloaded right after the dialog closes. It is reloaded again below, once the
      // log form is open, when a cached category exists.
      this.lorbefenTree1_CategoryChosen(this._cachedCategory, true);

      this.toolStripStatusLabel1.Text = " 就绪";
      // The detail panel's item refreshes its image ids, since a download can change the pictures
      // of the item shown.
      this.itemDetail1.Item.ForceUpdateImageIds();

      // show log here.
      if (!string.IsNullOrEmpty(dlgDownload.LogPath)) {
        ItemLogForm ilf = new ItemLogForm(dlgDownload.LogPath, ItemLogType.DownloadProgress);
        ilf.Show();
      }

      if (this._cachedCategory != null) {
        this.lorbefenTree1_CategoryChosen(this._cachedCategory, true);
      }
      lorbefenTree1.ChangeDescForNodes(null);
    }

    // Here we use the same synchronise method with toolbar (同步店铺ToolStripButton_Click).
    private void MenuItem_commodity_sync_Click(object sender, EventArgs e) {
      // After the toolbar's sync runs, the list is reloaded with true, the same flag used after
      // download and batch edits.
      this.同步店铺ToolStripButton_Click(sender, e);
      this.lorbefenTree1_CategoryChosen(this._cachedCategory, true);
    }

    /// <summary>
		/// 标题替换
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_price_Click(object sender, EventArgs e) {
	    // Headers and fields are parallel arrays: headers[k] labels the column filled from the
	    // Item field named fields[k]. Index 3 marks the fourth column as the one the user edits.
	    string[] headers = new string[] {"商品名", "类目", "修改前价格", "修改后价格"};
	    string[] fields = new string[] {"item_name", "icid", "item_price", "new_price"};
	    ShowBatchHostWindow(GetSelectedItems(), new int[] {3}, headers, fields, ItemProperty.ItemName); 
		}

    // 选择完成后，进入新的编辑界面。
		// 
		private void ShowBatchHostWindow(List<Item> list,
			int[] newValueIndex,
		  string[] headers,
		  string[] fieldName,
		  ItemProperty modifyPanel) {

      // An empty list is logged and ignored. This is the only guard against list[0] below throwing
      // on an empty selection.
      if (list.Count == 0) {
        log.Error ("批量编辑没有选择商品。");
        return;
      }

      BatchHostWindow host = new BatchHostWindow();
		  host.ModifyPanel = modifyPanel;
    	host.itemListView.NewValueColumIndex = newValueIndex;
    	host.itemListView.Headers = headers;
    	host.itemListView.DisplayFields = fieldName;
    	host.itemListView.BackgroundData = list;
	    
	    // The category id of the first item stands for the whole batch. The consumer-protection
	    // command checks beforehand that every item shares it.
	    host.icid_for_xb = list[0].icid.Value;
      for (int i = 0; i < headers.Length; i++) {
        // Any header containing the text 价格 is registered as an integer column, so those columns
        // sort numerically rather than as text. For example, the price headers at indexes 2 and 3
        // in the price batch both match.
        if (headers[i].Contains("价格")) {
          host.itemListView.MySorter.IntColumnList.Add(i);
        }
      }
	    // Only a Yes result counts as an applied edit. In that case the list is reloaded, the
	    // edited items are selected again and the detail panel refreshes its image ids.
	    if (host.ShowDialog() == DialogResult.Yes) {
        this.lorbefenTree1_CategoryChosen(_cachedCategory, true);
        this.ReSelectItems(list);
        this.itemDetail1.Item.ForceUpdateImageIds();
      }
		}

    /// <summary>
    /// Selects every row whose Item has the same loc_id as an entry in list. Matching by loc_id is
    /// needed because the reload just before this can replace the Item objects behind the rows.
    /// Each row scans the whole list, so the cost grows with rows times list length.
    /// </summary>
    private void ReSelectItems(List<Item> list) {
      foreach (ListViewItem lvi in this.lorbefenItemList1.Items) {
        Item item = lvi.Tag as Item;

        Item i2 = list.Find(delegate(Item i1) {
          return i1.loc_id == item.loc_id;
        });
        if (i2 != null) {
          lvi.Selected = true;
        }
      }

      // Focus is moved back to the list so the restored selection is visible and usable from the
      // keyboard.
      this.lorbefenItemList1.Focus();
    }

		/// <summary>
		/// Builds the batch list from the current selection. It fills the display-only string
		/// fields directly on the Item objects stored in the rows' Tags, so the rows themselves see
		/// the changes.
		/// </summary>
		private List<Item> GetSelectedItems() {
	    List<Item> itemist = new List<Item>();
		  foreach (int i in lorbefenItemList1.SelectedIndices) {
		  	Item thisitem = (lorbefenItemList1.Items[i].Tag as Item);
	      // item_quality 0 maps to the first label and any other value to the second. The flags
	      // below follow the same pattern, where 0 means "no" and anything else means "yes".
	      thisitem.quality = thisitem.item_quality == 0 ? "全新" : "二手";
	      // An empty shipping-cost string selects the first paid-by label. Any non-empty value
	      // selects the second.
	      thisitem.paidby = thisitem.vt_item_shipping_cost.Value == "" ? "卖家" : "买家";
	      thisitem.item_has_invoice_str = thisitem.item_has_invoice == 0 ? "没有" : "有";
	      thisitem.item_has_warranty_str = thisitem.item_has_warranty == 0 ? "没有" : "有";
	      thisitem.loc_is_recommand_str = thisitem.loc_is_recommand == 0 ? "否" : "是";
	      // The period is shown as the number followed by the day suffix. For example, 7 becomes
	      // "7天".
	      thisitem.item_period_string = thisitem.item_period + "天";
	      thisitem.catline = thisitem.CatLine;
		    itemist.Add(thisitem);
		    }
		  
		  return itemist;
	  }

    /// <summary>
    /// Fills the same display fields in place for a list that was not taken from the ListView
    /// selection.
    /// </summary>
    private void FillDisplayFields(List<Item> itemist) {
		  // The tree-based handlers use this, because their items come from a query and have no
		  // ListView row to pass through GetSelectedItems.
		  foreach (Item thisitem in itemist) {
	      thisitem.quality = thisitem.item_quality == 0 ? "全新" : "二手";
	      thisitem.paidby = thisitem.vt_item_shipping_cost.Value == "" ? "卖家" : "买家";
	      thisitem.item_has_invoice_str = thisitem.item_has_invoice == 0 ? "没有" : "有";
	      thisitem.item_has_warranty_str = thisitem.item_has_warranty == 0 ? "没有" : "有";
	      thisitem.loc_is_recommand_str = thisitem.loc_is_recommand == 0 ? "否" : "是";
	      thisitem.item_period_string = thisitem.item_period + "天";
	      thisitem.catline = thisitem.CatLine;
		    }
		  
	  }

		/// <summary>
		/// 图片批量上传
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
    private void MenuItem_batch_picture_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格"};
		  string[] fields = new string[] {"item_name", "icid", "item_price"};
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {2}, headers, fields, ItemProperty.ItemPictureName); 
	  }

		/// <summary>
		/// 店内类目批量修改
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_innershop_category_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前", "修改后"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "catline", "new_catline"};
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {4}, headers, fields, ItemProperty.ItemInnerShop);	
		  this.lorbefenTree1.ChangeDescForNodes(null);
	  }

		/// <summary>
		/// 类目修改
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_category_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前", "修改后"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "icid", "new_icid"};
	  	ShowBatchHostWindow(GetSelectedItems(), new int[] {4}, headers, fields, ItemProperty.Item);
	  	this.lorbefenTree1.ChangeDescForNodes(null);
	  }

		/// <summary>
		/// 消费者保障
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_xb_Click(object sender, EventArgs e) {
	    // Check that if xb_option different in this catlogy
	    List<Item> itemlist = GetSelectedItems();
	    string temp = string.Empty;
	    foreach (Item item in itemlist) {
				// While temp is empty, the item is the first one: its id is validated and
				// remembered. Later items must equal the remembered id before they are validated
				// again.
				if (temp != string.Empty) {
					// One mismatch is enough to show the message and return with no batch window.
					if (temp != item.icid.Value) {
	          MessageBox.Show("您只能批量编辑同一商品类目下的商品的消费者保障信息！",
	            "有啊店铺助手", MessageBoxButtons.OK, MessageBoxIcon.Information);
	          return;
	        } else {
	          if (ID.IsValidID(item.icid)) {
	            temp = item.icid.Value;
	          } else {
	            MessageBox.Show("请选择有商品类别的商品编辑消费者保障信息！",
	            "有啊店铺助手", MessageBoxButtons.OK, MessageBoxIcon.Information);
	            return;
	          }
	        }
	      } else {
          if (ID.IsValidID(item.icid)) {
            temp = item.icid.Value;
          } else {
            MessageBox.Show("请选择有商品类别的商品编辑消费者保障信息！",
            "有啊店铺助手", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
          }
        }
	    }
	    
	    
	    // Only brand-new items, with item_quality 0, get their current protections described.
	    // Every other item gets a fixed second-hand text instead of a lookup.
	    foreach (Item item in itemlist) {
	      if (item.item_quality == 0) {
			    item.loc_xb = GetXbStr(item.icid.Value, item.xb);
	      } else {
	        item.loc_xb = "该商品为二手，无保障！";
	      }
	    }

		  
	    string[] headers = new string[] {"商品名", "类目", "价格", "新旧程度", "修改前消费者保障类别", "修改后消费者保障类别"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "quality", "loc_xb", "new_loc_xb"};
		  ShowBatchHostWindow(itemlist, new int[] {5}, headers, fields, ItemProperty.XB);	  	
		}

		/// <summary>
		/// Describes which consumer-protection options apply to an item. It combines the options
		/// the category offers with the item's own xb bits and joins the matching loc_xbs entries,
		/// each followed by a semicolon.
		/// </summary>
		private string GetXbStr (string icid, int xb) {
			StringBuilder stringBuilder = new StringBuilder();
	    int xb_option = XbManager.GetXbOption(icid);
	    
	    // A category that offers no options returns the fixed no-protection text right away,
	    // whatever xb holds.
	    if (xb_option == 0) {
	    	stringBuilder.Append("无消费者保障");
	    	return stringBuilder.ToString();
			}
			
	    BitArray xboption = new BitArray(5); // Used for store xb_option.
	    BitArray lcxb = new BitArray(5); // Used for (item.xb_option & xb) | item.xb_option .

	    xboption[0] = false;

	    // Bits 1 to 4 of the category option are copied. Bit 0 is left false here and handled
	    // through option_check_temp.
	    for (int i = 1; i < xboption.Length ; i++) {
	      if (((xb_option >> (i)) & 1) == 1) {
	        xboption[i] = true;
	      } else {
	        xboption[i] = false;
	      }
	    }

	    // The & binds tighter than the |, so this is (xb_option & xb) | (xb_option & 1). Bit 0 is
	    // kept whenever the category offers it, even if the item's xb lacks it. For example,
	    // xb_option 11 (binary 01011) with xb 2 (binary 00010) gives 2 | 1 = 3.
	    int option_check_temp = xb_option & xb | (xb_option & 1);
	    
	    // The xb_option bit start from bit 0 to bit 4. (5 bit totoal)

	    if ((option_check_temp & 1) == 1) {
	      lcxb[0] = true;
	    } else {
	      lcxb[0] = false;
	    }


	    for (int i = 1; i < lcxb.Length ; i++) {
	      // A bit counts only if the category offers it and the combined value has it. With the
	      // values above, bits 0 and 1 are set, and bit 3 is offered but not held by the item, so
	      // it is dropped.
	      if (xboption[i] && ((option_check_temp>>i)&1) == 1) {
	        lcxb[i] = true;
	      } else {
	        lcxb[i] = false;
	      }
	    }


	    // Bit i selects loc_xbs[i]. With the example above, the result is loc_xbs[0] and
	    // loc_xbs[1], each followed by ";".
	    for (int i = 0; i < this.loc_xbs.Length; i++) {
	      if (lcxb[i] == true) {
	        stringBuilder.Append(loc_xbs[i] + ";");
	      }
	    }
	    return stringBuilder.ToString();
		}

		/// <summary>
		/// 运费承担人修改
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_shiper_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前", "修改后"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "paidby", "new_paidby"};
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {4}, headers, fields, ItemProperty.Paidby);
		}

		/// <summary>
		/// 交易方式修改
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_public_mode_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前", "修改后"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "paidby", "new_paidby"};
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {4}, headers, fields, ItemProperty.Paidby); 
		}

		/// <summary>
		/// 数量修改
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_count_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前数量", "修改后数量", "修改前购买限制", "修改后购买限制"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "item_count", "new_count", "item_buy_count", "new_item_buy_count"};
		  // Two columns are editable here, indexes 4 and 6, which are the new count and the new
		  // purchase limit. Each sits just after its current-value column.
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {4, 6}, headers, fields, ItemProperty.ItemCount);		
		}

		/// <summary>
		/// 发票和保修
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_invoice_and_warranty_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前发票", "修改后发票", "修改前保修", "修改后保修"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "item_has_invoice_str", "new_has_invoice_str", "item_has_warranty_str", "new_has_warrant"};
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {4, 6}, headers, fields, ItemProperty.InvoiceWarranty);
		}

		/// <summary>
		/// 发货地址
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_address_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前发货省", "修改后发货省", "修改前发货市", "修改后发货市"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "item_province", "new_province", "item_city", "new_city"};
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {4, 6}, headers, fields, ItemProperty.Place);		
		}

		/// <summary>
		/// 新旧程度
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_quality_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前成色", "修改后成色"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "quality", "new_quality"};
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {4}, headers, fields, ItemProperty.Status);				
	  }
		
		/// <summary>
		/// 店铺推荐属性
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_recommandation_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前是否店铺推荐", "修改后是否店铺推荐"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "loc_is_recommand_str", "new_loc_is_recommand_str"};
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {4}, headers, fields, ItemProperty.LocIsRecommand);				
		}

		/// <summary>
		/// 批量替换HTML
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_batch_HTML_replacement_Click(object sender, EventArgs e) {
		  string[] headers = new string[] {"商品名", "类目", "价格", "修改前HTML", "修改后HTML"};
		  string[] fields = new string[] {"item_name", "icid", "item_price", "item_desc", "new_item_desc"};
		  ShowBatchHostWindow(GetSelectedItems(), new int[] {4}, headers, fields, ItemProperty.ItemDesc);						
		}

		/// <summary>
		/// 导入
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_data_import_Click(object sender, EventArgs e) {
	    this.toolStripStatusLabel1.Text = " 数据导入";
	    this.currentActionInProgress = ActionInProgress.Import;
			// The import dialog is recorded in netctrl with the Import action before it opens
			// modally.
			Importcsv importcsv = new Importcsv();
			netctrl = importcsv;
			importcsv.ShowDialog();
	  	// The list is reloaded only when the import dialog reports Yes through its own
	  	// ImportcsvDialogResult property. The tree descriptions are refreshed in every case.
	  	if (importcsv.ImportcsvDialogResult == DialogResult.Yes) {
	  		this.lorbefenTree1_CategoryChosen(_cachedCategory, false);
	  	}
	    this.toolStripStatusLabel1.Text = " 就绪";
	    lorbefenTree1.ChangeDescForNodes(null);
	  }

		/// <summary>
		/// 备份
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_data_backup_Click(object sender, EventArgs e) {
	    // A backup only exports data, so the item list is not reloaded afterwards. Only the status
	    // text is set and then restored.
	    Exportcsv exportcsv = new Exportcsv();
	    this.currentActionInProgress = ActionInProgress.Export;
	    netctrl = exportcsv;
	    this.toolStripStatusLabel1.Text = " 数据备份";
	    exportcsv.ShowDialog();
	    this.toolStripStatusLabel1.Text = " 就绪";
		}

		/// <summary>
		/// 类目下拉同期
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_data_category_sync_Click(object sender, EventArgs e) {
			this.类目同步ToolStripButton_Click(sender, e);
		}

		/// <summary>
    /// 用户手册
    /// </summary>
    private void MenuItem_manual_Click(object sender, EventArgs e) {
      System.Diagnostics.Process.Start("http://help.example/content/help/A1/2009-02-11/144439213576.html");
    }
    
    /// <summary>
    /// 关于助手
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItem_about_Click(object sender, EventArgs e) {
 			AboutForm aboutForm = new AboutForm();
 			aboutForm.ShowDialog();
		}


		// The main widow load. 
		private void main_window_Load(object sender, EventArgs e) {
      // Everything below needs live runtime data and controls, so none of it runs while the form
      // is open in the designer.
      if (!DesignMode) {
        // The window title is the application name, two dashes, then the configured user name.
        this.Text = String.Format("{0}--{1}", "有啊店铺助手", ApplicationConfig.USER_NAME);
        // Some settings in designer does NOT take effort at all. We need to set them manaually.
        tbKeyWord.GotFocus += new EventHandler(tbKeyWord_GotFocus);

        // The tree is filled before its events are wired, so filling it does not trigger the
        // handlers attached below.
        FillLorbefenTree();
        // These lines wire the tree's batch-edit entries to the handlers in this file.
        this.lorbefenTree1.MenuItem_batch_price.Click += new EventHandler(this.lorbefenTree1_batch_price_Click);
        this.lorbefenTree1.MenuItem_batch_picture.Click += new EventHandler(this.lorbefenTree1_batch_picture_Click);
        this.lorbefenTree1.MenuItem_batch_innershop_category.Click += new EventHandler(this.lorbefenTree1_batch_innershop_category_Click);
        this.lorbefenTree1.MenuItem_batch_shiper.Click += new EventHandler(this.lorbefenTree1_batch_shiper_Click);
        this.lorbefenTree1.MenuItem_batch_HTML_replacement.Click += new EventHandler(this.lorbefenTree1_batch_HTML_replacement_Click);
        this.lorbefenTree1.MenuItem_batch_new_desc.Click += new EventHandler(this.lorbefenTree1_batch_new_desc_Click);
        this.lorbefenTree1.MenuItem_batch_ExpiryDate_replacement.Click += new EventHandler(this.lorbefenTree1_batch_ExpiryDate_replacement_Click);
        this.lorbefenTree1.MenuItem_batch_recommandation.Click += new EventHandler(this.lorbefenTree1_batch_recommandation_Click);
        this.lorbefenTree1.MenuItem_batch_count.Click += new EventHandler(this.lorbefenTree1_batch_count_Click);
        this.lorbefenTree1.MenuItem_batch_invoice_and_warranty.Click += new EventHandler(this.lorbefenTree1_batch_invoice_and_warranty_Click);
        this.lorbefenTree1.MenuItem_batch_address.Click += new EventHandler(this.lorbefenTree1_batch_address_Click);
        this.lorbefenTree1.MenuItem_batch_quality.Click += new EventHandler(this.lorbefenTree1_batch_quality_Click);
        this.lorbefenTree1.MenuItem_batch_category.Click += new EventHandler(this.lorbefenTree1_batch_category_Click);

        // Choosing a category in the tree reloads the item list through the same handler that the
        // commands above call directly with _cachedCategory.
        this.lorbefenTree1.CategoryChosen +=
          new CategoryChosenHandler(lorbefenTree1_CategoryChosen);

        this.lorbefenItemList1.ItemChosen +=
          new ItemChosenHandler(lorbefenItemList1_ItemChosen);

        // These widths assume the item list has at least seven columns, since indexes 0 to 6 are
        // set.
        lorbefenItemList1.Columns[0].Width = 380;
        lorbefenItemList1.Columns[1].Width = 320;
        lorbefenItemList1.Columns[2].Width = 70;
        lorbefenItemList1.Columns[3].Width = 240;
        lorbefenItemList1.Columns[4].Width = 60;
        lorbefenItemList1.Columns[5].Width = 60;
        lorbefenItemList1.Columns[6].Width = 240;

        // 1000 ms times 60 times 60 is 3,600,000 ms.
        this.timer1.Interval = 1000 * 60 * 60;  // 1 hour.
        this.timer1.Start();
        // The action table is cleared once at startup, after the timer has started.
        Item.DeleteActionTable();
      }
    }

    private void tbKeyWord_GotFocus(object sender, EventArgs e) {
      // The Tag serves as a flag showing that the keyword box has received focus. Nothing in this
      // file reads it.
      this.tbKeyWord.Tag = true;
    }
    
    #region Tree batch-edit menu item events
    private void lorbefenTree1_batch_price_Click(object sender, EventArgs e) { // items in the price column are editable
      string[] headers = new string[] { "商品名", "类目", "修改前价格", "修改后价格" };
      string[] fields = new string[] { "item_name", "icid", "item_price", "new_price" };

      NodeTag selectedNode = lorbefenTree1.GetSelectedNodeTag();
      Item i = new Item();
      // Tree-based batches take every item under the selected node, found by its LCID and category
      // kind, instead of the list selection.
      List<Item> itemist = i.SelectItemsByCatID(selectedNode.LCID, selectedNode.DetailType);
      ShowBatchHostWindow(itemist, new int[] { 3 }, headers, fields, ItemProperty.ItemName);
    }

    private void lorbefenTree1_batch_picture_Click(object sender, EventArgs e) {  // items in the picture column are editable
      string[] headers = new string[] { "商品名", "类目","价格" };
      string[] fields = new string[] { "item_name", "icid" ,"item_price"};
      NodeTag selectedNode = lorbefenTree1.GetSelectedNodeTag();
      Item i = new Item();
      List<Item> itemist = i.SelectItemsByCatID(selectedNode.LCID, selectedNode.DetailType);

      ShowBatchHostWindow(itemist, new int[] { 3 }, headers, fields, ItemProperty.ItemPictureName);
    }

    private void lorbefenTree1_batch_innershop_category_Click(object sender, EventArgs e) { //items in the innerCat column are editable
      string[] headers = new string[] { "商品名", "类目", "价格", "修改前", "修改后" };
      string[] fields = new string[] { "item_name", "icid","item_price", "catline","new_catline" };

      NodeTag selectedNode = lorbefenTree1.GetSelectedNodeTag();
      Item i = new Item();
      List<Item> itemist = i.SelectItemsByCatID(selectedNode.LCID, selectedNode.DetailType);

      // The catline column is a display field that only FillDisplayFields or GetSelectedItems
      // fills, so it must be set before the batch window reads it.
      FillDisplayFields(itemist);
      ShowBatchHostWindow(itemist, new int[] { 4 }, headers, fields, ItemProperty.ItemInnerShop);
      this.lorbefenTree1.ChangeDescForNodes(null);
    }

    private void lorbefenTree1_batch_shiper_Click(object sender, EventArgs e) { //items in the delivery column are editable
      string[] headers = new string[] { "商品名", "类目", "运费承担", "修改前", "修改后" };
      string[] fields = new string[] { "item_name", "icid", "item_price", "paidby", "new_paidby" };

      NodeTag selectedNode = lorbefenTree1.GetSelectedNodeTag();
      Item i = new Item();
      List<Item> itemist = i.SelectItemsByCatID(selectedNode.LCID, selectedNode.DetailType);
      // The paidby column is likewise filled here. Without this call, queried items would show no
      // current paid-by value.
      FillDisplayFields(itemist);
      ShowBatchHostWindow(itemist, new int[] { 4 }, headers, fields, ItemProperty.Paidby);
    }

    private void lorbefenTree1_batch_HTML_replacement_Click(object sender, EventArgs e) {  //items in the detail column are editable.
      string[] headers = new string[] { "商品名", "类目", "价格", "修改前HTML", "修改后HTML" };
      string[] fields = new string[] { "item_name", "icid", "item_price", "item_desc", "new_item_desc" };

      NodeTag selectedNode = lorbefenTree1.GetSelectedNodeTag();
      Item i = new Item();
      // Only raw Item fields are shown here, so no display fields are filled before the window
      // opens.
      List<Item> itemist = i.SelectItemsByCatID(selectedNode.LCID, selectedNode.DetailType);

      ShowBatchHostWindow(itemist, new int[] { 4 }, headers, fields, ItemProperty.ItemDesc);
    }
    #endregion
  }
}
