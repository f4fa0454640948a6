/*
 * Connects the main window's category tree, item list and item detail panel. Batch-edit handlers
 * and the tree's context menu read the selected node's tag, load that category's items with
 * Item.SelectItemsByCatID and open ShowBatchHostWindow. They pass two parallel arrays (column
 * titles and item property names), the indexes of the columns that hold new values, and the
 * ItemProperty being edited. Choosing a category, searching, downloading and emptying the trash
 * all end in RefreshListWithSearchNewList. That method builds list rows in a fixed seven-column
 * order, and itemDetail1_ItemUpdateHandler relies on the same order when it rewrites cells in
 * place. _cachedCategory keeps the last chosen category, is cleared after a search, and lets
 * emptying the trash reload the same view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using GalveVan.Logic.Items;
using GalveVan.Logic.ScTemplate;
using GalveVan.UI.Forms;
using GalveVan.Logic.Category;
using GalveVan.UI.Comm;
namespace GalveVan
{
    /// <summary>
    /// 主窗口体
    /// </summary>
	public partial class MainWindow : Form
	{
        #region 分类树的批量编辑菜单

        /// <summary>
        /// Opens the batch grid for replacing the description HTML of every item in the selected
        /// tree category, using the category's LCID and DetailType to select the items.
        /// </summary>
        private void lorbefenTree1_batch_new_desc_Click(object sender, EventArgs e)
        {
            //
            // 全新详情描述
            //
            String[] head = new string[] { "商品名", "类目", "价格", "修改前HTML", "修改后HTML" };
            // head and prop are parallel: head[i] is the title of the grid column bound to
            // property prop[i], so both arrays must keep the same length and order.
            String[] prop = new string[] { "item_name", "icid", "item_price", "item_desc", "new_item_desc" };
            GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            Item item2 = new Item();
            List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
            // Index 4 is the column bound to new_item_desc; if entries are inserted before it in
            // head and prop, this index has to move with them.
            ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.全新详情描述);
        }

        /// <summary>
        /// Opens the batch grid for changing the validity period of the selected category's items;
        /// column 4 (new_item_period) holds the new value.
        /// </summary>
        private void lorbefenTree1_batch_ExpiryDate_replacement_Click(object sender, EventArgs e)
        {
            //
            // 改有效期
            //
            GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            String[] head = new string[] { "商品名", "类目", "价格", "修改前有效期", "修改后有效期" };
            String[] prop = new string[] { "item_name", "icid", "item_price", "item_period_string", "new_item_period" };
            Item item2 = new Item();
            List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
            // The grid shows item_period_string, so it is filled on the category's items first.
            FillDisplayFields(list);
            ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.有效时间);
        }

        /// <summary>
        /// Opens the batch grid for switching shop recommendation on or off for the selected
        /// category's items.
        /// </summary>
        private void lorbefenTree1_batch_recommandation_Click(object sender, EventArgs e)
        {
            //
            // 改店铺推荐
            //
            String[] head = new string[] { "商品名", "类目", "价格", "修改前是否店铺推荐", "修改后是否店铺推荐" };
            String[] prop = new string[] { "item_name", "icid", "item_price", "loc_is_recommand_str", "new_loc_is_recommand_str" };
            GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            Item item2 = new Item();
            List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
            // Runs before the window opens so the list passed to it already carries whatever
            // FillDisplayFields sets; the count, address and category handlers skip this step.
            FillDisplayFields(list);
            ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.店铺推荐);
        }

        /// <summary>
        /// Edits count and purchase limit together, so two columns are passed as editable: 4
        /// (new_count) and 6 (new_item_buy_count), each right after its before-value column.
        /// </summary>
        private void lorbefenTree1_batch_count_Click(object sender, EventArgs e)
        {
            //
            // 改数量 和 购买限制
            //
            GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            String[] head = new string[] { "商品名", "类目", "价格", "修改前数量", "修改后数量", "修改前购买限制", "修改后购买限制" };
            String[] prop = new string[] { "item_name", "icid", "item_price", "item_count", "new_count", "item_buy_count", "new_item_buy_count" };
            Item item2 = new Item();
            List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
            // Both pairs are edited under the single ItemProperty.商品数量 value.
            ShowBatchHostWindow(list, new int[] { 4, 6 }, head, prop, ItemProperty.商品数量);
        }

        /// <summary>
        /// Edits invoice and warranty flags together; columns 4 (new_has_invoice_str) and 6
        /// (new_has_warrant) hold the new values, and the whole edit is passed as ItemProperty.保修.
        /// </summary>
        private void lorbefenTree1_batch_invoice_and_warranty_Click(object sender, EventArgs e)
        {
            //
            // 改发票 和 保修
            //
            String[] head = new string[] { "商品名", "类目", "价格", "修改前发票", "修改后发票", "修改前保修", "修改后保修" };
            String[] prop = new string[] { "item_name", "icid", "item_price", "item_has_invoice_str", "new_has_invoice_str", "item_has_warranty_str", "new_has_warrant" };
            GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            Item item2 = new Item();
            List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
            FillDisplayFields(list);
            ShowBatchHostWindow(list, new int[] { 4, 6 }, head, prop, ItemProperty.保修);
        }

        /// <summary>
        /// Edits the shipping province and city together; columns 4 (new_province) and 6 (new_city)
        /// hold the new values.
        /// </summary>
        private void lorbefenTree1_batch_address_Click(object sender, EventArgs e)
        {
            //
            // 改商品所在地
            //
            String[] head = new string[] { "商品名", "类目", "价格", "修改前发货省", "修改后发货省", "修改前发货市", "修改后发货市" };
            String[] prop = new string[] { "item_name", "icid", "item_price", "item_province", "new_province", "item_city", "new_city" };
            GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            Item item2 = new Item();
            List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
            ShowBatchHostWindow(list, new int[] { 4, 6 }, head, prop, ItemProperty.商品所在地);
        }

        /// <summary>
        /// Opens the batch grid for the item condition (quality); column 4 (new_quality) holds the
        /// new value.
        /// </summary>
        private void lorbefenTree1_batch_quality_Click(object sender, EventArgs e)
        {
            //
            // 改新旧程度
            //
            String[] head = new string[] { "商品名", "类目", "价格", "修改前成色", "修改后成色" };
            String[] prop = new string[] { "item_name", "icid", "item_price", "quality", "new_quality" };
            GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            Item item2 = new Item();
            List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
            FillDisplayFields(list);
            ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.新旧程度);
        }

        /// <summary>
        /// icid appears twice in prop: column 1 shows it as context and column 3 as the value
        /// before the change; only column 4 (new_icid) is passed as the column holding the new
        /// value.
        /// </summary>
        private void lorbefenTree1_batch_category_Click(object sender, EventArgs e)
        {
            //
            // 改商品类目
            //
            String[] head = new string[] { "商品名", "类目", "价格", "修改前", "修改后" };
            String[] prop = new string[] { "item_name", "icid", "item_price", "icid", "new_icid" };
            GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
            Item item2 = new Item();
            List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
            ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.商品类目);
        }
        #endregion


        #region 启动

        /// <summary>
        /// The three strips are repainted before any modal work, because ShowDialog below blocks
        /// this handler until the class sync dialog is closed.
        /// </summary>
        private void MainWindow_Shown(object sender, EventArgs e)
        {
            toolStripWithTransparentLabel1.Refresh();
            menuStrip1.Refresh();
            statusStrip1.Refresh();
            // When the user's XbStatus is 0, both 批量消保 menu entries are disabled; any other value
            // leaves their enabled state untouched.
            if (Logic.User.User.Instance.XbStatus==0)
            {
                批量消保toolStripMenuItem.Enabled = false;
                批量消保toolStripMenuItem1.Enabled = false;
            }
            GalveVan.UI.Classes.ClassesSyncProgress item = new GalveVan.UI.Classes.ClassesSyncProgress();
            item.ShowDialog();
        }

        /// <summary>
        /// Loads the chosen list item into the detail panel with the save-and-upload button
        /// unavailable; a stale error label is hidden first. A null item only hides the label and
        /// leaves the panel's current item shown.
        /// </summary>
        private void lorbefenItemList1_ItemChosen(Logic.Items.Item item)
        {
            if (itemDetail1.labelStdError.Visible)
            {
                itemDetail1.labelStdError.Visible = false;
            }
            if (null != item)
            {
                itemDetail1.savebtnState = UI.Items.SaveButtonState.保存并上传按钮不可用;
                itemDetail1.SetItem(item);
            }
        }
        #endregion

        #region 分类树
        /// <summary>
        /// 填充树子节点
        /// </summary>
        /// <param name="des"></param>
        /// <param name="src"></param>
        private void FillTreeNodeChildren(TreeNode des, TreeNode src)
        {
            des.Nodes.Clear();
            foreach (TreeNode node in src.Nodes)
            {
                des.Nodes.Add(node);
            }
        }

        /// <summary>
        /// 刷新树
        /// </summary>
        private void FillLorbefenTree()
        {
            // When called off the UI thread, the method wraps itself in a TreeRefreshHandler and
            // runs again through Invoke; Invoke blocks the caller until that UI-thread run
            // finishes.
            if (this.lorbefenTree1.InvokeRequired)
            {
                TreeRefreshHandler d = new TreeRefreshHandler(FillLorbefenTree);
                this.Invoke(d);
            }
            else
            {
                // The tree is re-initialised and the item list is emptied in the same pass, then
                // ShowInfo is called on the now empty list.
                lorbefenTree1.Init();
                this.lorbefenItemList1.Items.Clear();
                lorbefenItemList1.ShowInfo();
            }
        }

        private void treeViewCommodityManage_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {

        }

        private void treeViewCommodityManage_AfterSelect(object sender, TreeViewEventArgs e)
        {

        }

        #endregion

        #region public method

        public void UpdateDatagrid(DataTable dt)
        {

        }

        public void UpdateDatagridByCurrentCat()
        {

        }

        #endregion

        #region 商品列表和商品详情

        private void dataGridView1_RowEnter(object sender, DataGridViewCellEventArgs e)
        {

        }

        public Logic.Category.NodeTag SelectedNodeTag
        {
            get
            {
                return null;
            }
        }

        #endregion
        public DataTable AllItems
        {
            get
            {
                return null;
            }
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The detail panel starts with its shelf decision controls hidden and its basic-info save
        /// button disabled.
        /// </summary>
        private void itemDetail1_Load(object sender, EventArgs e)
        {
            itemDetail1.ShowShelfDecisionControls(false);
            itemDetail1.button_save_basic_info.Enabled = false;
        }
        /// <summary>
        /// Persists an item saved from the detail panel and mirrors it into the list. For action 新增
        /// it saves under the selected node's DetailType and appends a new row. For any other
        /// action it updates the item and rewrites the matching row in place. Every exception is
        /// caught and only logged, so after a failed save the list keeps its old contents and the
        /// create dialog stays open.
        /// </summary>
        private void itemDetail1_ItemUpdateHandler(object sender, Item item, Logic.Items.Action action)
        {
            lorbefenTree1.GetSelectedNodeTag();
            try
            {
                Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();

                if (action == Logic.Items.Action.新增)
                {

                    CateLogType type = lorbefenTree1.GetSelectedNodeTag().DetailType;
                    item.Save(item.Item_Cats, type);
                    ListViewItem i = new ListViewItem();
                    if (!string.IsNullOrEmpty(item.item_name.Value))
                    {
                        i.SubItems.Add(item.item_name.Value);
                    }
                    else
                    {
                        i.SubItems.Add("无标题");
                    }
                    i.SubItems.Add(item.LoadClassName());
                    // item_price is held in hundredths: 1999 shows as 19.99元, and a zero or
                    // negative price leaves the cell empty.
                    if (item.item_price > 0)
                    {
                        i.SubItems.Add((item.item_price / 100d).ToString() + "元");
                    }
                    else
                    {
                        i.SubItems.Add("");
                    }
                    i.SubItems.Add(GetShipCost(item));
                    i.SubItems.Add(item.Quality);
                    i.SubItems.Add(item.item_period.ToString() + "天");
                    i.SubItems.Add(GetEditLastTime(item));
                    // A new ListViewItem already owns one empty sub-item for its own text;
                    // removing index 0 after appending makes the name the row text and leaves
                    // exactly seven cells in column order.
                    i.SubItems.RemoveAt(0);
                    // The Item is kept in Tag so later updates and RefreshlistForSearch can match
                    // rows by loc_id.
                    i.Tag = item;
                    lorbefenItemList1.Items.Add(i);
                    lorbefenItemList1.ShowInfo();
                }
                else
                {
                    item.Update(item.Item_Cats, tag.DetailType, true);

                    // Rows are matched by loc_id rather than by reference, and the row's Tag is
                    // replaced with the updated object; only the first matching row is rewritten.
                    for (int i = 0; i < lorbefenItemList1.Items.Count; i++)
                    {
                        ListViewItem one = lorbefenItemList1.Items[i];
                        GalveVan.Logic.Items.Item tagItem = (one.Tag as GalveVan.Logic.Items.Item);
                        if (tagItem.loc_id == item.loc_id)
                        {
                            if (!string.IsNullOrEmpty(item.item_name.Value))
                            {
                                // Cell indexes 0 to 6 follow the order
                                // RefreshListWithSearchNewList uses (name, category, price,
                                // shipping, quality, period, last edit); changing that order there
                                // means changing these indexes too.
                                one.SubItems[0].Text = item.item_name.Value;
                            }
                            else
                            {
                                one.SubItems[0].Text = "无标题";
                            }
                            one.SubItems[1].Text = item.LoadClassName();
                            if (item.item_price > 0)
                            {
                                one.SubItems[2].Text = (item.item_price / 100d).ToString() + "元";
                            }
                            else
                            {
                                one.SubItems[2].Text = "";
                            }
                            one.SubItems[3].Text = GetShipCost(item);
                            one.SubItems[4].Text = item.Quality;
                            one.SubItems[5].Text = item.item_period.ToString() + "天";
                            one.SubItems[6].Text = GetEditLastTime(item);
                            one.Tag = item;
                            lorbefenItemList1.Refresh();
                            break;
                        }
                    }
                    // Node descriptions in the tree are refreshed on this update branch; the 新增
                    // branch does not call ChangeDescForNodes.
                    lorbefenTree1.ChangeDescForNodes();
                }
                // The create-item dialog, if one is open, is closed after either branch succeeds.
                if (diagCreateItem != null)
                {
                    diagCreateItem.Close();
                }
            }
            catch
            {
                log.Error("update item fail");
            }
        }

        /// <summary>
        /// Dispatches on the clicked entry's display text, so each case label must match the menu
        /// caption exactly; a caption with no case does nothing. key is the selected node's text
        /// passed through Utils.GetKey, and the node tag is read once before the switch.
        /// </summary>
        private void lorbefenTree1_TreeNodeContextMenuClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            GalveVan.Logic.Category.NodeTag CurrentNodeTag = lorbefenTree1.GetSelectedNodeTag();
            string text = e.ClickedItem.Text;
            string key = Lib.Util.Utils.GetKey(lorbefenTree1.SelectedNode.Text);
            switch (text)
            {
                case "搜索":
                    #region 搜索
                    DoSearch(key, CurrentNodeTag);

                    #endregion
                    break;
                case "新建商品":
                    #region 新建商品
                    DoNewItem(key, CurrentNodeTag, false);
                    #endregion
                    break;
                case "新建模板":
                    #region 新建模板
                    DoNewItemplate(key, CurrentNodeTag, false);

                    #endregion
                    break;

                case "新建子分类":
                    #region 新建子分类
                    DoNewCategory(key, CurrentNodeTag);
                    #endregion
                    break;
                case "删除分类":
                    #region 删除分类
                    DoDelCategory(key, CurrentNodeTag);
                    #endregion
                    break;
                case "清空回收站":
                    #region 清空回收站
                    DoEmptyTrash(key, CurrentNodeTag);
                    #endregion
                    break;
                case "重命名分类":
                    #region 重命名分类
                    DoRenameCategory(key, CurrentNodeTag);
                    #endregion
                    break;
                case "下载":
                    #region 下载
                    DoDownload(key, CurrentNodeTag);
                    #endregion
                    break;
                case "上传":
                    #region 上传
                    DoUpload(key, CurrentNodeTag);
                    #endregion
                    break;
                case "批量编辑":
                    #region 批量编辑
                    DoBatch(key, CurrentNodeTag);
                    #endregion
                    break;

                case "还原回收站": DoRestore(key, CurrentNodeTag); break;
                case "全部还原":
                    {
                        #region 商品全部还原
                        // Restoring everything reuses the menu handlers: all list entries are
                        // selected first, then the restore handler runs, so the order of these two
                        // calls matters.
                        this.MenuItem_edit_select_all_Click(null, null);
                        this.MenuItem_commodity_restore_Click(null, null);
                        #endregion
                    }
                    break;

                #region 分类批量编辑

                // The price grid has no separate price context column, so the new price sits at
                // index 3 instead of 4.
                case "价格":
                    {

                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "修改前价格", "修改后价格" };//View head
                        String[] prop = new string[] { "item_name", "icid", "item_price", "new_price" };//Model prop
                        Item item2 = new Item();//DAO Service
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);//DataSource
                        ShowBatchHostWindow(list, new int[] { 3 }, head, prop, ItemProperty.价格);
                    }
                    break;

                case "商品图片":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        ShowBatchHostWindow(list, new int[] { 3 }, head, prop, ItemProperty.价格下方图片);
                    }
                    break;
                case "商品类目":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前", "修改后" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "icid", "new_icid" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.商品类目);
                    }
                    break;
                // Edits the in-shop category line (catline to new_catline) for the selected
                // category's items.
                case "店铺内分类":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前", "修改后" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "catline", "new_catline" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        FillDisplayFields(list);
                        ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.店铺分类);
                    }
                    break;
                // Edits who pays shipping (paidby to new_paidby) under ItemProperty.运费承担.
                case "运费承担":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前", "修改后" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "paidby", "new_paidby" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        FillDisplayFields(list);
                        ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.运费承担);
                    }
                    break;
                case "HTML替换":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前HTML", "修改后HTML" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "item_desc", "new_item_desc" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.HTML修改);

                    }
                    break;
                case "出售方式":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前", "修改后" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "paidby", "new_paidby" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        FillDisplayFields(list);
                        ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.运费承担);
                    }
                    break;
                case "店铺推荐":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前是否店铺推荐", "修改后是否店铺推荐" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "loc_is_recommand_str", "new_loc_is_recommand_str" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        FillDisplayFields(list);
                        ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.店铺推荐);
                    }
                    break;
                // Unlike lorbefenTree1_batch_count_Click, this menu path shows only the count
                // pair, so only column 4 is passed as editable.
                case "商品数量":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前数量", "修改后数量" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "item_count", "new_count" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.商品数量);
                    }
                    break;
                case "发票与保修":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前发票", "修改后发票", "修改前保修", "修改后保修" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "item_has_invoice_str", "new_has_invoice_str", "item_has_warranty_str", "new_has_warrant" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        FillDisplayFields(list);
                        ShowBatchHostWindow(list, new int[] { 4, 6 }, head, prop, ItemProperty.保修);
                    }
                    break;
                // Same layout and editable columns (4 and 6) as lorbefenTree1_batch_address_Click.
                case "商品所在地":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前发货省", "修改后发货省", "修改前发货市", "修改后发货市" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "item_province", "new_province", "item_city", "new_city" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        ShowBatchHostWindow(list, new int[] { 4, 6 }, head, prop, ItemProperty.商品所在地);
                    }
                    break;
                case "新旧程度":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前成色", "修改后成色" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "quality", "new_quality" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        FillDisplayFields(list);
                        ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.新旧程度);
                    }
                    break;
                case "全新详情描述":
                    {
                        GalveVan.Logic.Category.NodeTag tag = lorbefenTree1.GetSelectedNodeTag();
                        String[] head = new string[] { "商品名", "类目", "价格", "修改前HTML", "修改后HTML" };
                        String[] prop = new string[] { "item_name", "icid", "item_price", "item_desc", "new_item_desc" };
                        Item item2 = new Item();
                        List<Item> list = item2.SelectItemsByCatID(tag.LCID, tag.DetailType);
                        ShowBatchHostWindow(list, new int[] { 4 }, head, prop, ItemProperty.全新详情描述);
                    }
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// 格式化运费显示
        /// </summary>
        private string GetShipCost(Item item)
        {
            // A null item yields an empty string. For 平邮_快递_EMS the three fees are written with
            // two decimals and a trailing space each; for example {10, 15, 20} gives "平邮:10.00
            // 快递:15.00 EMS:20.00 ". For 使用物流设置 the name of the first template whose Scid matches
            // the item's scid is written, or nothing when none matches. 卖家承担运费 gives 卖家付费, and any
            // other mode gives an empty string.
            StringBuilder buffer = new StringBuilder();
            if (item == null)
            {
                return buffer.ToString();
            }
            ShippingMode type = item.GetShippingMode();
            switch (type)
            {
                case ShippingMode.平邮_快递_EMS:
                    {
                        double[] feeList = item.GetShipingCost();
                        // A null fee list is logged and the cell stays empty; the code reads
                        // entries 0 to 2, so a non-null list must hold at least three values.
                        if (feeList == null)
                        {
                            log.Error("vt_item_shipping_cost format error");
                        }
                        else
                        {
                            buffer.Append("平邮:" + feeList[0].ToString("0.00") + " ");
                            buffer.Append("快递:" + feeList[1].ToString("0.00") + " ");
                            buffer.Append("EMS:" + feeList[2].ToString("0.00") + " ");
                        }
                    }
                    break;
                case ShippingMode.使用物流设置:

                    // Templates are looked up in the shared Model.SCTEmplateList, and the loop
                    // stops at the first match.
                    foreach (ShippingCostTemplate tmp in Logic.Model.Model.SCTEmplateList)
                    {
                        if (item.scid.Value == tmp.Scid.Value)
                        {
                            buffer.Append(tmp.Name);
                            break;
                        }
                    }
                    break;
                case ShippingMode.卖家承担运费:
                    buffer.Append("卖家付费");
                    break;
                default:
                    break;
            }
            return buffer.ToString();
        }

        /// <summary>
        /// 过去时间描述
        /// </summary>
        private string GetEditLastTime(Item item)
        {
            StringBuilder buffer = new StringBuilder();
            DateTime editTime = DateTime.Now;
            //错误返回空字符串
            if (!DateTime.TryParse(item.Loc_lasttime, out editTime))
            {
                return buffer.ToString();
            }
            // Elapsed time is measured against the current local clock, so the text changes each
            // time the list is rebuilt.
            TimeSpan time = DateTime.Now - editTime;
            if (time.Days != 0)
            {
                buffer.Append(time.Days.ToString() + "天");
                buffer.Append(time.Hours.ToString() + "小时");
                buffer.Append(time.Minutes.ToString() + "分");
                buffer.Append(time.Seconds.ToString() + "秒");

            }
            else if (time.Hours != 0)
            {
                buffer.Append(time.Hours.ToString() + "小时");
                buffer.Append(time.Minutes.ToString() + "分");
                buffer.Append(time.Seconds.ToString() + "秒");
            }
            else if (time.Minutes != 0)
            {
                buffer.Append(time.Minutes.ToString() + "分");
                buffer.Append(time.Seconds.ToString() + "秒");
            }
            else
            {
                buffer.Append(time.Seconds.ToString() + "秒");
            }
            // The suffix says 已与线上同步 only when iid is not "0" and Loc_edit is 0; every other
            // combination reports 本地数据变更.
            if (item.iid.Value != "0" && item.Loc_edit == 0)
            {
                buffer.Append("之前，已与线上同步");
            }
            else
            {
                buffer.Append("之前，本地数据变更");
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Rebuilds the list from ItemList in the same seven-cell layout as the update handler,
        /// keeping each Item in the row's Tag. When refreshItemDetail is true and a row has the
        /// loc_id of the item in the detail panel, its categories are reloaded (template categories
        /// for drafts, item categories otherwise) and it is pushed into the panel again.
        /// </summary>
        private void RefreshListWithSearchNewList(List<Item> ItemList, bool refreshItemDetail)
        {
            this.lorbefenItemList1.Items.Clear();
            // ShowInfo is called once after clearing and again after all rows are added.
            lorbefenItemList1.ShowInfo();
            foreach (Item item in ItemList)
            {
                ListViewItem i = new ListViewItem();
                i.Tag = item;
                if (!string.IsNullOrEmpty(item.item_name.Value))
                {
                    i.SubItems.Add(item.item_name.Value);
                }
                else
                {
                    i.SubItems.Add("无标题");
                }
                i.SubItems.Add(item.LoadClassName());
                if (item.item_price > 0)
                {
                    i.SubItems.Add((item.item_price / 100d).ToString() + "元");
                }
                else
                {
                    i.SubItems.Add("");
                }
                i.SubItems.Add(GetShipCost(item));
                i.SubItems.Add(item.Quality);
                i.SubItems.Add(item.item_period.ToString() + "天");
                i.SubItems.Add(GetEditLastTime(item));
                i.SubItems.RemoveAt(0);
                lorbefenItemList1.Items.Add(i);
                // The && short-circuits, so itemDetail1.Item is read only when refreshItemDetail
                // is true.
                if (refreshItemDetail && item.loc_id == itemDetail1.Item.loc_id)
                {
                    if (item.item_status == ItemStatus.Draft)
                    {
                        item.Item_Cats = Item.GetCategorysForTemplate(item.loc_id);
                    }
                    else
                    {
                        item.Item_Cats = Item.GetCategorysForItem(item.loc_id);
                    }
                    itemDetail1.savebtnState = UI.Items.SaveButtonState.保存并上传按钮不可用;
                    itemDetail1.SetItem(item);
                }
            }
            lorbefenItemList1.ShowInfo();
        }

        /// <summary>
        /// Opens the search dialog, preset to the node's category when a tag is given. On OK the
        /// list shows the results, the tree selection is cleared and _cachedCategory is reset to
        /// null, so a later reload through lorbefenTree1_CategoryChosen takes its null-tag branch.
        /// </summary>
        private void DoSearch(string text, GalveVan.Logic.Category.NodeTag nt)
        {
            GalveVan.UI.Forms.Search dlgSearch = new GalveVan.UI.Forms.Search();
            if (nt != null)
            {
                dlgSearch.SetSelectedCategory(nt);
            }
            PositionSubWindow(this, dlgSearch);
            if (DialogResult.OK == dlgSearch.ShowDialog())
            {
                RefreshListWithSearchNewList(dlgSearch.ListItems, false);
                this.lorbefenTree1.SelectedNode = null;
                _cachedCategory = null;

            }
            // The found-count label is set from dlgSearch.ListItems after the dialog closes,
            // whether it returned OK or not.
            toolStripWithTransparentLabel1.SetCountText("已找到 " + dlgSearch.ListItems.Count.ToString() + "条");

        }

        private void DoBatch(string text, GalveVan.Logic.Category.NodeTag nt)
        {

        }

        /// <summary>
        /// The text and tag are not used; the toolbar upload handler does the work.
        /// </summary>
        private void DoUpload(string text, GalveVan.Logic.Category.NodeTag nt)
        {
            上传ToolStripButton_Click(null, null);
        }

        /// <summary>
        /// Derives the ids passed to CommoditySyncProgress: LocalCatID is the node's LCID and
        /// LocalRootID the parent node's LCID. Both stay 0 without a tag, and a top-level node gets
        /// LocalRootID 0. For example, a node with LCID 12 under a parent with LCID 3 downloads
        /// with (12, 3, text).
        /// </summary>
        private void DoDownload(string text, GalveVan.Logic.Category.NodeTag nt)
        {
            int LocalCatID = 0, LocalRootID = 0;
            if (nt != null)
            {
                LocalCatID = nt.LCID;
                if (lorbefenTree1.SelectedNode.Parent != null)
                {
                    GalveVan.Logic.Category.NodeTag parent = lorbefenTree1.SelectedNode.Parent.Tag as GalveVan.Logic.Category.NodeTag;
                    if (parent != null)
                    {
                        LocalRootID = parent.LCID;
                    }
                }
                else
                {
                    LocalRootID = 0;
                }
            }
            toolStripStatusLabel1.Text = " 商品下载";
            GalveVan.UI.Forms.CommoditySyncProgress diagCommoditySyncProgress = new GalveVan.UI.Forms.CommoditySyncProgress(LocalCatID, LocalRootID, text);
            diagCommoditySyncProgress.ShowDialog();
            // After the modal dialog returns, the list is reloaded for the same tag with detail
            // refresh; a failure there is only logged, and the status text still returns to 就绪.
            try
            {
                diagCommoditySyncProgress.Close();
                lorbefenTree1_CategoryChosen(nt, true);
            }
            catch
            {
                log.Error("download fail");
            }
            toolStripStatusLabel1.Text = " 就绪";
            // A non-null LogPath opens the item log window modelessly, so the method continues and
            // refreshes node descriptions while that window stays open.
            if (diagCommoditySyncProgress.LogPath != null)
            {
                UI.Forms.ItemLogForm diag = new UI.Forms.ItemLogForm(diagCommoditySyncProgress.LogPath, UI.Forms.ItemLogType.Log);
                diag.Show();
            }
            lorbefenTree1.ChangeDescForNodes();
        }

        /// <summary>
        /// Prefills the rename dialog with the node text passed through GetKey. On OK the category
        /// is renamed by LCID first and the node text is changed only after that succeeds, so a
        /// failed rename leaves the tree text as it was. Descriptions are refreshed whenever OK was
        /// pressed.
        /// </summary>
        private void DoRenameCategory(string text, GalveVan.Logic.Category.NodeTag nt)
        {
            GalveVan.UI.Forms.RenameItem dlgRenameItem = new GalveVan.UI.Forms.RenameItem();
            dlgRenameItem.NewName = GetKey(lorbefenTree1.SelectedNode.Text);
            if (DialogResult.OK == dlgRenameItem.ShowDialog())
            {
                try
                {
                    Logic.Category.CategoryManager.ReName(lorbefenTree1.GetSelectedNodeTag().LCID, dlgRenameItem.NewName);
                    lorbefenTree1.SelectedNode.Text = dlgRenameItem.NewName;
                }
                catch
                {
                    log.Error("Rename SubCat fail");
                }
                lorbefenTree1.ChangeDescForNodes();
            }
        }

        /// <summary>
        /// Stores tag in _cachedCategory and then picks the list source: 垃圾箱 and 违规下架 use their own
        /// queries, and every other type selects by LCID and DetailType. With a null tag it keeps
        /// the current rows, swaps in items from GetSelectedItems() through RefreshlistForSearch,
        /// and always refreshes the detail panel.
        /// </summary>
        private void lorbefenTree1_CategoryChosen(GalveVan.Logic.Category.NodeTag tag, bool refreshItemDetail)
        {
            _cachedCategory = tag;
            Item menu_item_item = new Item();
            if (tag != null)
            {
                List<Item> _lstItem;
                if (tag.DetailType == CateLogType.垃圾箱)
                {
                    _lstItem = Item.GetRecycleItems();
                }
                else if (tag.DetailType == CateLogType.违规下架)
                {
                    _lstItem = Item.GetIllegalItems();
                }
                else
                {
                    _lstItem = menu_item_item.SelectItemsByCatID(tag.LCID, tag.DetailType);
                }
                RefreshListWithSearchNewList(_lstItem, refreshItemDetail);
                // CommodifyListTriggeredBySearch is set to false and the count label is emptied
                // only on the tag branch; the null-tag branch leaves both as they were.
                CommodifyListTriggeredBySearch = false;
                toolStripWithTransparentLabel1.SetCountText("");
            }
            else
            {
                RefreshListWithSearchNewList(RefreshlistForSearch(GetSelectedItems()), true);
            }
        }

        /// <summary>
        /// Keeps the current rows' order and length. Each row takes the first item in list with the
        /// same loc_id, or keeps its own Tag item when there is none. Items in list without a
        /// matching row are dropped; for example, rows A, B, C with list {B'} give A, B', C.
        /// </summary>
        private List<Item> RefreshlistForSearch(List<Item> list)
        {
            List<Item> newlist = new List<Item>();
            bool isdeleted = false;
            foreach (ListViewItem old in lorbefenItemList1.Items)
            {
                isdeleted = false;
                foreach (Item singleItem in list)
                {
                    if (singleItem.loc_id == (old.Tag as Item).loc_id)
                    {
                        isdeleted = true;
                        newlist.Add(singleItem);
                        break;
                    }
                }
                if (!isdeleted)
                {
                    newlist.Add((old.Tag as Item));
                }
            }
            return newlist;
        }

        /// <summary>
        /// Empties the trash, refreshes node descriptions and then reloads the last shown view
        /// through _cachedCategory without refreshing the detail panel. If a search cleared
        /// _cachedCategory, the null-tag branch rebuilds the current list instead, and that branch
        /// refreshes the detail panel regardless.
        /// </summary>
        private void DoEmptyTrash(string text, GalveVan.Logic.Category.NodeTag nt)
        {
            CategoryManager.EmptyGarbage();
            lorbefenTree1.ChangeDescForNodes();
            lorbefenTree1_CategoryChosen(_cachedCategory, false);
        }
    }
}
