using System;
using System.Drawing;
using System.Windows.Forms;
using GalveVan.UI.Controls;
using GalveVan.UI.Items;

namespace GalveVan
{
    public partial class MainWindow
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripWithTransparentLabel toolStripWithTransparentLabel1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private Timer timer1;
        private Panel panelSearch;
        private TextBox tbKeyWord;
        private PictureBox pictureBoxSearch, pictureBoxAdvancedSearch;
        private LinkLabel lbAdvancedSearch;
        private SplitContainer splitContainer1, splitContainer_UpDown;
        private LorbefenTree lorbefenTree1;
        private LorbefenItemList lorbefenItemList1;
        private ItemDetail itemDetail1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem MenuItem_commodity, MenuItem_commodity_search, MenuItem_commodity_edit, MenuItem_commodity_delete,
            MenuItem_commodity_delete_category, MenuItem_commodity_move, MenuItem_commodity_copy, MenuItem_commodity_up_shelf,
            MenuItem_commodity_down_shelf, MenuItem_commodity_restore, MenuItem_commodity_upload, MenuItem_commodity_download,
            MenuItem_commodity_sync;
        private ToolStripMenuItem MenuItem_edit, MenuItem_edit_undo, MenuItem_edit_redo, MenuItem_edit_cut, MenuItem_edit_copy,
            MenuItem_edit_paste, MenuItem_edit_select_all, MenuItem_edit_inverse_select;
        private ToolStripMenuItem MenuItem_batch, 批量消保toolStripMenuItem, 批量消保toolStripMenuItem1;
        private ToolStripMenuItem MenuItem_template, 导入模板ToolStripMenuItem, 模板建商品ToolStripMenuItem;
        private ToolStripMenuItem 模板建商品ToolStripMenuItem1, 删除商品ToolStripMenuItem, 删除商品分类ToolStripMenuItem, 移动商品ToolStripMenuItem,
            复制商品ToolStripMenuItem, 批量编辑ToolStripMenuItem;
        private ToolStripDropDownButton toolStripDropDownBatch, toolStripDropDownImport;

        private static ToolStripMenuItem M(string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            if (click != null) item.Click += click;
            return item;
        }

        private static ToolStripButton B(string text, EventHandler click)
        {
            ToolStripButton button = new ToolStripButton(text);
            button.Click += click;
            return button;
        }

        private static PictureBox SearchIcon(string text, int x, EventHandler click)
        {
            Bitmap image = new Bitmap(48, 22);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.SteelBlue);
                g.DrawString(text, SystemFonts.DefaultFont, Brushes.White, 2, 4);
            }
            PictureBox box = new PictureBox();
            box.Image = image;
            box.SetBounds(x, 4, 48, 22);
            box.Cursor = Cursors.Hand;
            box.Click += click;
            return box;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            SuspendLayout();

            menuStrip1 = new MenuStrip();
            MenuItem_commodity = M("商品", null);
            MenuItem_commodity.DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem_commodity_search = M("搜索商品", MenuItem_commodity_search_Click),
                MenuItem_commodity_edit = M("编辑", MenuItem_commodity_edit_Click),
                MenuItem_commodity_delete = M("删除商品", MenuItem_commodity_delete_Click),
                MenuItem_commodity_delete_category = M("删除商品分类", MenuItem_commodity_delete_category_Click),
                MenuItem_commodity_move = M("移动商品", MenuItem_commodity_move_Click),
                MenuItem_commodity_copy = M("复制商品", MenuItem_commodity_copy_Click),
                MenuItem_commodity_up_shelf = M("商品上架", MenuItem_commodity_up_shelf_Click),
                MenuItem_commodity_down_shelf = M("商品下架", MenuItem_commodity_down_shelf_Click),
                MenuItem_commodity_restore = M("还原", MenuItem_commodity_restore_Click),
                MenuItem_commodity_upload = M("上传", MenuItem_commodity_upload_Click),
                MenuItem_commodity_download = M("下载", MenuItem_commodity_download_Click),
                MenuItem_commodity_sync = M("同步", MenuItem_commodity_sync_Click) });
            MenuItem_commodity.DropDownOpened += MenuItem_commodity_DropDownOpened;
            MenuItem_commodity.MouseEnter += MenuItem_commodity_MouseEnter;

            MenuItem_edit = M("编辑", null);
            MenuItem_edit.DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem_edit_undo = M("撤销", MenuItem_edit_undo_Click),
                MenuItem_edit_redo = M("重做", MenuItem_edit_redo_Click),
                MenuItem_edit_cut = M("剪切", MenuItem_edit_cut_Click),
                MenuItem_edit_copy = M("复制", MenuItem_edit_copy_Click),
                MenuItem_edit_paste = M("粘贴", MenuItem_edit_paste_Click),
                MenuItem_edit_select_all = M("全选", MenuItem_edit_select_all_Click),
                MenuItem_edit_inverse_select = M("反选", MenuItem_edit_inverse_select_Click) });
            MenuItem_edit.MouseEnter += MenuItem_edit_MouseEnter;

            MenuItem_batch = M("批量", null);
            MenuItem_batch.DropDownItems.AddRange(new ToolStripItem[] {
                M("价格", MenuItem_batch_price_Click), M("图片", MenuItem_batch_picture_Click),
                M("店铺内分类", MenuItem_batch_innershop_category_Click), M("商品类目", MenuItem_batch_category_Click),
                批量消保toolStripMenuItem1 = M("消费者保障", MenuItem_batch_xb_Click),
                M("运费承担", MenuItem_batch_shiper_Click), M("出售方式", MenuItem_batch_public_mode_Click),
                M("数量", MenuItem_batch_count_Click), M("发票与保修", MenuItem_batch_invoice_and_warranty_Click),
                M("所在地", MenuItem_batch_address_Click), M("新旧程度", MenuItem_batch_quality_Click),
                M("店铺推荐", MenuItem_batch_recommandation_Click), M("HTML替换", MenuItem_batch_HTML_replacement_Click),
                M("有效期", MenuItem_batch_ExpiryDate_replacement_Click), M("全新详情描述", 全新详情描述ToolStripMenuItem_Click) });
            MenuItem_batch.DropDownOpened += MenuItem_batch_DropDownOpened;

            MenuItem_template = M("模板", null);
            MenuItem_template.DropDownItems.AddRange(new ToolStripItem[] {
                导入模板ToolStripMenuItem = M("导入模板", 导入模板ToolStripMenuItem_Click),
                模板建商品ToolStripMenuItem = M("模板建商品", 模板建商品ToolStripMenuItem_Click) });
            MenuItem_template.MouseEnter += MenuItem_template_MouseEnter;

            ToolStripMenuItem data = M("数据", null), help = M("帮助", null);
            data.DropDownItems.AddRange(new ToolStripItem[] {
                M("导入", MenuItem_data_import_Click), M("导入淘宝商品", 导入淘宝商品ToolStripMenuItem_Click),
                M("备份", MenuItem_data_backup_Click), M("类目同步", MenuItem_data_category_sync_Click) });
            help.DropDownItems.AddRange(new ToolStripItem[] {
                M("用户手册", MenuItem_manual_Click), M("访问网站", 访问有啊MenuItem_Click), M("关于", MenuItem_about_Click) });
            menuStrip1.Items.AddRange(new ToolStripItem[] { MenuItem_commodity, MenuItem_edit, MenuItem_batch, MenuItem_template, data, help });

            toolStripWithTransparentLabel1 = new ToolStripWithTransparentLabel();
            toolStripDropDownBatch = new ToolStripDropDownButton("批量编辑");
            批量消保toolStripMenuItem = M("消费者保障", 批量消保toolStripMenuItem_Click);
            批量消保toolStripMenuItem.Name = "批量消保toolStripMenuItem";
            toolStripDropDownBatch.DropDownItems.AddRange(new ToolStripItem[] {
                M("价格", 价格ToolStripMenuItem_Click_1), M("图片", 商品图片ToolStripMenuItem_Click),
                M("店铺内分类", 店铺内分类ToolStripMenuItem1_Click), M("商品类目", 商品类目ToolStripMenuItem1_Click),
                批量消保toolStripMenuItem, M("运费承担", 运费承担ToolStripMenuItem1_Click), M("出售方式", 出售方式ToolStripMenuItem1_Click),
                M("数量", 商品数量ToolStripMenuItem1_Click), M("发票与保修", 发票与保修ToolStripMenuItem1_Click),
                M("所在地", 商品所在地ToolStripMenuItem1_Click), M("新旧程度", 新旧程度ToolStripMenuItem1_Click),
                M("店铺推荐", 店铺推荐ToolStripMenuItem1_Click), M("HTML替换", hTML替换ToolStripMenuItem1_Click),
                M("有效期", 有效期ToolStripMenuItem1_Click), M("全新详情描述", 全新详情描述ToolStripMenuItem1_Click) });
            toolStripDropDownBatch.MouseEnter += toolStripDropDownBatch_MouseEnter;
            toolStripDropDownImport = new ToolStripDropDownButton("导入");
            toolStripDropDownImport.DropDownItems.AddRange(new ToolStripItem[] {
                M("导入备份商品", 导入有啊商品ToolStripMenuItem_Click), M("导入淘宝商品", 导入淘宝商品ToolStripMenuItem1_Click) });
            toolStripWithTransparentLabel1.Items.AddRange(new ToolStripItem[] {
                B("类目同步", 类目同步ToolStripButton_Click), B("上传", 上传ToolStripButton_Click), B("下载", 下载ToolStripButton_Click),
                B("同步店铺", 同步店铺ToolStripButton_Click), B("新建商品", 新建商品ToolStripButton_Click), B("查看", 查看ToolStripButton_Click),
                toolStripDropDownBatch, toolStripDropDownImport });

            panelSearch = new Panel();
            panelSearch.Dock = DockStyle.Top;
            panelSearch.Height = 30;
            tbKeyWord = new TextBox();
            tbKeyWord.SetBounds(6, 4, 220, 22);
            tbKeyWord.TextChanged += tbKeyWord_TextChanged;
            tbKeyWord.Click += tbKeyWord_Click;
            pictureBoxSearch = SearchIcon("搜索", 232, pictureBoxSearch_Click);
            pictureBoxAdvancedSearch = SearchIcon("高级", 284, pictureBoxAdvancedSearch_Click);
            lbAdvancedSearch = new LinkLabel();
            lbAdvancedSearch.Text = "高级搜索";
            lbAdvancedSearch.SetBounds(338, 8, 80, 20);
            lbAdvancedSearch.LinkClicked += lbAdvancedSearch_LinkClicked;
            panelSearch.Controls.AddRange(new Control[] { tbKeyWord, pictureBoxSearch, pictureBoxAdvancedSearch, lbAdvancedSearch });

            contextMenuStrip1 = new ContextMenuStrip(components);
            批量编辑ToolStripMenuItem = M("批量编辑", null);
            批量编辑ToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                M("价格", 价格ToolStripMenuItem_Click), M("图片", SubMenu_BatchIcons_Click),
                M("店铺内分类", 店铺内分类ToolStripMenuItem_Click), M("商品类目", 商品类目ToolStripMenuItem_Click),
                M("消费者保障", 批量消保toolStripMenuItem_Click),
                M("运费承担", 运费承担ToolStripMenuItem_Click), M("出售方式", 出售方式ToolStripMenuItem_Click),
                M("数量", 商品数量ToolStripMenuItem_Click), M("发票与保修", 发票与保修ToolStripMenuItem_Click),
                M("所在地", 商品所在地ToolStripMenuItem_Click), M("新旧程度", 新旧程度ToolStripMenuItem_Click),
                M("店铺推荐", 店铺推荐ToolStripMenuItem_Click), M("HTML替换", hTML替换ToolStripMenuItem_Click),
                M("有效期", 有效期ToolStripMenuItem_Click), M("全新详情描述", 全新详情描述ToolStripMenuItem2_Click) });
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                M("搜索商品", 搜索商品ToolStripMenuItem_Click), M("编辑", 编辑ToolStripMenuItem_Click),
                删除商品ToolStripMenuItem = M("删除商品", 删除商品ToolStripMenuItem_Click),
                删除商品分类ToolStripMenuItem = M("删除商品分类", 删除商品分类ToolStripMenuItem_Click),
                移动商品ToolStripMenuItem = M("移动商品", 移动商品ToolStripMenuItem_Click),
                复制商品ToolStripMenuItem = M("复制商品", 复制商品ToolStripMenuItem_Click),
                M("商品上架", 商品上架ToolStripMenuItem_Click), M("商品下架", 商品下架ToolStripMenuItem_Click),
                M("还原", 还原ToolStripMenuItem_Click),
                模板建商品ToolStripMenuItem1 = M("模板建商品", 模板建商品ToolStripMenuItem1_Click),
                M("上传商品", MenuItem_commodity_upload_Click), M("下载商品", MenuItem_commodity_download_Click),
                M("线上商品同步", MenuItem_commodity_sync_Click), 批量编辑ToolStripMenuItem });
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;

            lorbefenTree1 = new LorbefenTree();
            lorbefenTree1.Dock = DockStyle.Fill;
            lorbefenTree1.AllowDrop = true;
            lorbefenTree1.DragDrop += lorbefenTree1_DragDrop;
            lorbefenTree1.DragOver += lorbefenTree1_DragOver;
            lorbefenTree1.DragLeave += lorbefenTree1_DragLeave;
            lorbefenTree1.NodeMouseHover += lorbefenTree1_NodeMouseHover;
            lorbefenTree1.TreeNodeContextMenuClicked += lorbefenTree1_TreeNodeContextMenuClicked;

            lorbefenItemList1 = new LorbefenItemList();
            lorbefenItemList1.Dock = DockStyle.Fill;
            lorbefenItemList1.ContextMenuStrip = contextMenuStrip1;
            foreach (string column in new string[] { "商品名", "类目", "价格", "运费", "新旧程度", "有效期", "最后编辑" })
            {
                lorbefenItemList1.Columns.Add(column);
            }
            lorbefenItemList1.ItemDrag += lorbefenItemList1_ItemDrag;
            lorbefenItemList1.SelectedIndexChanged += lorbefenItemList1_SelectedIndexChanged;

            itemDetail1 = new ItemDetail();
            itemDetail1.Dock = DockStyle.Fill;
            itemDetail1.Load += itemDetail1_Load;
            itemDetail1.ItemUpdateHandler += itemDetail1_ItemUpdateHandler;

            splitContainer_UpDown = new SplitContainer();
            splitContainer_UpDown.Dock = DockStyle.Fill;
            splitContainer_UpDown.Orientation = Orientation.Horizontal;
            splitContainer_UpDown.Panel1.Controls.Add(lorbefenItemList1);
            splitContainer_UpDown.Panel2.Controls.Add(itemDetail1);
            splitContainer1 = new SplitContainer();
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Panel1.Controls.Add(lorbefenTree1);
            splitContainer1.Panel2.Controls.Add(splitContainer_UpDown);

            statusStrip1 = new StatusStrip();
            toolStripStatusLabel1 = new ToolStripStatusLabel(" 就绪");
            statusStrip1.Items.Add(toolStripStatusLabel1);

            timer1 = new Timer(components);
            timer1.Tick += timer1_Tick;

            ClientSize = new Size(1000, 700);
            Controls.Add(splitContainer1);
            Controls.Add(panelSearch);
            Controls.Add(toolStripWithTransparentLabel1);
            Controls.Add(menuStrip1);
            Controls.Add(statusStrip1);
            MainMenuStrip = menuStrip1;
            KeyPreview = true;
            StartPosition = FormStartPosition.CenterScreen;
            Load += main_window_Load;
            Shown += MainWindow_Shown;
            FormClosing += MainWindow_FormClosing;
            KeyDown += MainWindow_KeyDown;
            Resize += MainWindow_Resize;
            ResumeLayout(false);
            PerformLayout();
            splitContainer1.SplitterDistance = 220;
            splitContainer_UpDown.SplitterDistance = 330;
        }
    }
}
