/*
 * Data a tree node carries: category number, name, category type and item kind.
 */
namespace GalveVan.Logic.Category
{
    /// <summary>
    /// 树节点的标记。LCID 0 为根节点（列出该种类的全部商品），Type：1 本地分类，2 模板分类，3 店铺分类。
    /// </summary>
    public class NodeTag
    {
        public int LCID;
        public string Name;
        /// <summary>
        /// Uses the same numbering as item_cat.type and CategoryManager.TypeOf.
        /// </summary>
        public int Type;
        public CateLogType DetailType;

        public NodeTag(int lcid, string name, int type, CateLogType detailType)
        {
            LCID = lcid;
            Name = name;
            Type = type;
            DetailType = detailType;
        }
    }
}
