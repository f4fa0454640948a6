/*
 * Provides a details-style ListView that raises ItemChosen with the selected row's Item and
 * overlays a gray hint when empty, plus a ToolStrip with a right-aligned count label.
 */
using System.Drawing;
using System.Windows.Forms;
using GalveVan.Logic.Items;
using GalveVan.UI.Comm;

namespace GalveVan.UI.Controls
{
    /// <summary>商品列表：选中或聚焦一行时报告该商品；列表为空时显示提示。</summary>
    public class LorbefenItemList : ListView
    {
        public event ItemChosenHandler ItemChosen;
        public bool draging;
        private Label hint = new Label();

        public LorbefenItemList()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            hint.Text = "当前分类下没有商品";
            hint.AutoSize = true;
            hint.ForeColor = Color.Gray;
            hint.Location = new Point(20, 40);
            Controls.Add(hint);
        }

        /// <summary>
        /// The hint is not updated automatically; call this after filling or clearing the list.
        /// </summary>
        public void ShowInfo()
        {
            hint.Visible = Items.Count == 0;
        }

        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
        {
            base.OnItemSelectionChanged(e);
            // Fires only for rows becoming selected, not for deselection; a row whose Tag is not
            // an Item passes null.
            if (e.IsSelected && ItemChosen != null) ItemChosen(e.Item.Tag as Item);
        }
    }

    /// <summary>工具栏，右侧显示搜索结果数。</summary>
    public class ToolStripWithTransparentLabel : ToolStrip
    {
        private ToolStripLabel countLabel = new ToolStripLabel();

        public ToolStripWithTransparentLabel()
        {
            countLabel.Alignment = ToolStripItemAlignment.Right;
            Items.Add(countLabel);
        }

        public void SetCountText(string text)
        {
            countLabel.Text = text;
        }
    }
}
