/*
 * Builds the category tree from the local database. Init creates fixed roots, loads nested
 * categories for roots that have a category type, restores the previous selection, then labels
 * every node with its item count. Selecting a node raises CategoryChosen, except while Init
 * rebuilds. Right-click selects the node under the cursor, the context menu shows only entries
 * that fit that node's kind, and leaf clicks are passed on through TreeNodeContextMenuClicked.
 * Every tree rebuilds itself when CategoriesChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GalveVan.Lib.Util;
using GalveVan.Logic.Category;
using GalveVan.Logic.Items;
using GalveVan.UI.Comm;

namespace GalveVan.UI.Controls
{
    /// <summary>
    /// 分类树：本地商品、线上商品（出售中/仓库中/违规下架）、店铺分类、商品模板、回收站。
    /// 节点文字为“名称 数量”。
    /// </summary>
    public class LorbefenTree : TreeView
    {
        public event CategoryChosenHandler CategoryChosen;

        /// <summary>分类有增减时（类目同步、导入）发出（界面线程），各分类树据此重建。</summary>
        public static event System.Action CategoriesChanged;

        /// <summary>
        /// Every constructed tree has subscribed, so one call rebuilds all initialized trees.
        /// </summary>
        public static void OnCategoriesChanged()
        {
            if (CategoriesChanged != null) CategoriesChanged();
        }
        public event ToolStripItemClickedEventHandler TreeNodeContextMenuClicked;

        public ToolStripMenuItem MenuItem_batch_price = new ToolStripMenuItem("价格");
        public ToolStripMenuItem MenuItem_batch_picture = new ToolStripMenuItem("商品图片");
        public ToolStripMenuItem MenuItem_batch_innershop_category = new ToolStripMenuItem("店铺内分类");
        public ToolStripMenuItem MenuItem_batch_shiper = new ToolStripMenuItem("运费承担");
        public ToolStripMenuItem MenuItem_batch_HTML_replacement = new ToolStripMenuItem("详情描述");
        public ToolStripMenuItem MenuItem_batch_new_desc = new ToolStripMenuItem("全新详情描述");
        public ToolStripMenuItem MenuItem_batch_ExpiryDate_replacement = new ToolStripMenuItem("有效期");
        public ToolStripMenuItem MenuItem_batch_recommandation = new ToolStripMenuItem("店铺推荐");
        public ToolStripMenuItem MenuItem_batch_count = new ToolStripMenuItem("商品数量");
        public ToolStripMenuItem MenuItem_batch_invoice_and_warranty = new ToolStripMenuItem("发票与保修");
        public ToolStripMenuItem MenuItem_batch_address = new ToolStripMenuItem("商品所在地");
        public ToolStripMenuItem MenuItem_batch_quality = new ToolStripMenuItem("新旧程度");
        public ToolStripMenuItem MenuItem_batch_category = new ToolStripMenuItem("商品类目");

        private ContextMenuStrip menu = new ContextMenuStrip();
        /// <summary>
        /// True during Init so the selection changes caused by clearing and reselecting do not
        /// raise CategoryChosen.
        /// </summary>
        private bool building;

        public LorbefenTree()
        {
            HideSelection = false;
            foreach (string text in new string[] { "搜索", "新建商品", "新建模板", "新建子分类", "删除分类", "重命名分类",
                "下载", "上传", "清空回收站", "全部还原" })
            {
                menu.Items.Add(text);
            }
            ToolStripMenuItem batch = new ToolStripMenuItem("批量编辑");
            batch.DropDownItems.AddRange(new ToolStripItem[] { MenuItem_batch_price, MenuItem_batch_picture,
                MenuItem_batch_innershop_category, MenuItem_batch_shiper, MenuItem_batch_HTML_replacement, MenuItem_batch_new_desc,
                MenuItem_batch_ExpiryDate_replacement, MenuItem_batch_recommandation, MenuItem_batch_count,
                MenuItem_batch_invoice_and_warranty, MenuItem_batch_address, MenuItem_batch_quality, MenuItem_batch_category });
            menu.Items.Add(batch);
            menu.ItemClicked += delegate(object sender, ToolStripItemClickedEventArgs e)
            {
                // Entries with a drop-down, such as the batch-edit parent, only open their submenu
                // and are not forwarded.
                if (!(e.ClickedItem is ToolStripMenuItem && ((ToolStripMenuItem)e.ClickedItem).HasDropDownItems))
                {
                    menu.Close();
                    if (TreeNodeContextMenuClicked != null) TreeNodeContextMenuClicked(this, e);
                }
            };
            menu.Opening += delegate(object sender, CancelEventArgs e)
            {
                NodeTag tag = SelectedNode == null ? null : SelectedNode.Tag as NodeTag;
                // With no selected node carrying a NodeTag, the menu does not open at all.
                e.Cancel = tag == null;
                if (tag != null) ShowEntries(tag);
            };
            ContextMenuStrip = menu;
            CategoriesChanged += delegate
            {
                // Skips trees that are already disposed and trees whose Init has never run.
                if (!IsDisposed && Nodes.Count > 0) Init();
            };
        }

        /// <summary>按节点种类显示右键菜单的条目。</summary>
        private void ShowEntries(NodeTag tag)
        {
            // Entries are matched by their text; the search entry has no case and stays visible.
            // LCID 0 marks a root node, so roots cannot be deleted or renamed, and new items in
            // shop categories are offered only below the root.
            CateLogType t = tag.DetailType;
            bool online = t == CateLogType.REMOTE || t == CateLogType.INSTOCK || t == CateLogType.FORSALE
                || t == CateLogType.违规下架 || t == CateLogType.SC;
            bool own = t == CateLogType.LOCAL || t == CateLogType.TEMPLATE;
            foreach (ToolStripItem item in menu.Items)
            {
                switch (item.Text)
                {
                    case "新建商品": item.Visible = t == CateLogType.LOCAL || (t == CateLogType.SC && tag.LCID != 0); break;
                    case "新建模板": item.Visible = t == CateLogType.TEMPLATE; break;
                    case "新建子分类": item.Visible = own; break;
                    case "删除分类":
                    case "重命名分类": item.Visible = own && tag.LCID != 0; break;
                    case "下载":
                    case "上传": item.Visible = online; break;
                    case "清空回收站":
                    case "全部还原": item.Visible = t == CateLogType.RECYCLE; break;
                    case "批量编辑": item.Visible = own || t == CateLogType.INSTOCK || t == CateLogType.FORSALE || t == CateLogType.SC; break;
                }
            }
        }

        /// <summary>从本地数据库重建整棵树。</summary>
        public void Init()
        {
            NodeTag selected = SelectedNode == null ? null : SelectedNode.Tag as NodeTag;
            building = true;
            BeginUpdate();
            Nodes.Clear();
            // The third argument of Root is the category type used to load that root's children;
            // roots given 0 get none.
            Nodes.Add(Root("本地商品", CateLogType.LOCAL, 1));
            TreeNode remote = Root("线上商品", CateLogType.REMOTE, 0);
            remote.Nodes.Add(Root("出售中的商品", CateLogType.INSTOCK, 0));
            remote.Nodes.Add(Root("仓库中的商品", CateLogType.FORSALE, 0));
            remote.Nodes.Add(Root("违规下架的商品", CateLogType.违规下架, 0));
            Nodes.Add(remote);
            Nodes.Add(Root("店铺分类", CateLogType.SC, 3));
            Nodes.Add(Root("商品模板", CateLogType.TEMPLATE, 2));
            Nodes.Add(Root("回收站", CateLogType.RECYCLE, 0));
            foreach (TreeNode root in Nodes)
            {
                NodeTag tag = (NodeTag)root.Tag;
                if (tag.Type != 0) AddChildren(root, 0, tag);
            }
            ExpandAll();
            EndUpdate();
            // Selection is restored by LCID and DetailType because the old node objects are gone;
            // if that category no longer exists, nothing is selected.
            SelectedNode = selected == null ? null : Find(Nodes, selected);
            building = false;
            ChangeDescForNodes();
        }

        private static TreeNode Root(string name, CateLogType type, int catType)
        {
            TreeNode node = new TreeNode(name);
            node.Tag = new NodeTag(0, name, catType, type);
            return node;
        }

        private void AddChildren(TreeNode parent, int parentLcid, NodeTag root)
        {
            // Recurses on each child's lcid and keeps the root's category type and detail type for
            // the whole subtree; top-level categories have parent 0.
            foreach (Dictionary<string, object> row in Db.Rows("SELECT lcid, name FROM category WHERE parent = @p0 AND type = @p1 ORDER BY lcid", parentLcid, root.Type))
            {
                TreeNode node = new TreeNode((string)row["name"]);
                node.Tag = new NodeTag(Convert.ToInt32(row["lcid"]), (string)row["name"], root.Type, root.DetailType);
                parent.Nodes.Add(node);
                AddChildren(node, ((NodeTag)node.Tag).LCID, root);
            }
        }

        /// <summary>选中的节点；没有选中节点时（如搜索结果）为搜索种类。</summary>
        public NodeTag GetSelectedNodeTag()
        {
            if (SelectedNode == null || !(SelectedNode.Tag is NodeTag))
            {
                // A fresh tag on each call, with LCID 0 and the search kind.
                return new NodeTag(0, "搜索", 0, CateLogType.SEARCH);
            }
            return (NodeTag)SelectedNode.Tag;
        }

        public void SetSelectedNode(NodeTag tag)
        {
            TreeNode node = Find(Nodes, tag);
            if (node != null) SelectedNode = node;
        }

        private static TreeNode Find(TreeNodeCollection nodes, NodeTag tag)
        {
            foreach (TreeNode node in nodes)
            {
                NodeTag t = node.Tag as NodeTag;
                // Depth-first; the first node with the same LCID and DetailType wins. The online
                // sub-roots all have LCID 0 and differ only by DetailType.
                if (t != null && t.LCID == tag.LCID && t.DetailType == tag.DetailType) return node;
                TreeNode found = Find(node.Nodes, tag);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>新分类节点加在选中的节点之下。</summary>
        public void AddCategoryTreeNode(TreeNode node, int type)
        {
            // SelectedNode must not be null here.
            SelectedNode.Nodes.Add(node);
            SelectedNode.Expand();
        }

        /// <summary>重新计算每个节点的商品数，节点文字为“名称 数量”。</summary>
        public void ChangeDescForNodes(object unused = null)
        {
            BeginUpdate();
            Describe(Nodes);
            EndUpdate();
        }

        private void Describe(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                NodeTag tag = node.Tag as NodeTag;
                if (tag == null) continue;
                // 节点文字被外部改过（如重命名）时以新文字为名称。
                string name = node.Text == node.Name ? tag.Name : node.Text;
                tag.Name = name;
                // Runs one item query per node to get the count.
                int count = new Item().SelectItemsByCatID(tag.LCID, tag.DetailType).Count;
                // Text and Name are set equal so the next refresh can tell an unchanged label from
                // a renamed one: "本地商品" with 12 items becomes "本地商品 12", and the next pass takes
                // the name from the tag again. Fresh nodes have an empty Name, so their Text is
                // taken as the name.
                node.Text = node.Name = name + " " + count;
                Describe(node.Nodes);
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (!building && CategoryChosen != null && e.Node != null && e.Node.Tag is NodeTag)
            {
                CategoryChosen((NodeTag)e.Node.Tag, false);
            }
        }

        /// <summary>右键先选中光标下的节点，右键菜单按它显示条目。</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Selecting before the base handling means the menu's Opening handler sees the node
            // that was clicked.
            if (e.Button == MouseButtons.Right && GetNodeAt(e.Location) != null) SelectedNode = GetNodeAt(e.Location);
            base.OnMouseDown(e);
        }
    }
}
