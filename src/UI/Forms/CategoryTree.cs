/*
 * Dialog with a category tree, with its context menu removed, used to pick a copy or move target.
 * CatTag takes the selected node's tag when OK is clicked and stays null otherwise.
 */
using System.Windows.Forms;
using GalveVan.Logic.Category;
using GalveVan.UI.Comm;
using GalveVan.UI.Controls;

namespace GalveVan.UI.Forms
{
    /// <summary>选择移动或复制的目标节点。</summary>
    public class CategoryTree : DialogForm
    {
        public LorbefenTree tree = new LorbefenTree();

        public CategoryTree(CateLogType from, bool copy)
            : base(copy ? "复制到" : "移动到", 300, 380)
        {
            tree.SetBounds(8, 8, 284, 326);
            tree.ContextMenuStrip = null;
            tree.Init();
            Controls.Add(tree);
            ok.Click += delegate { CatTag = tree.GetSelectedNodeTag(); };
        }

        /// <summary>确定时选中的节点。</summary>
        public NodeTag CatTag;
    }

    public enum CopyMoveType { Move, Copy }
}
