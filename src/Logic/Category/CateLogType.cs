/*
 * Kinds of tree nodes and items, stored as integers in the catelogtype column.
 */
namespace GalveVan.Logic.Category
{
    /// <summary>
    /// 树节点和商品的种类。同一种类的第二个名字写作别名。
    /// </summary>
    public enum CateLogType
    {
        /// <summary>
        /// Numbering starts at 0, and the aliases below reuse earlier values, so inserting a member
        /// before them would change what stored rows mean.
        /// </summary>
        UNKNOWN,
        LOCAL,      // 本地商品
        INSTOCK,    // 出售中的商品
        FORSALE,    // 仓库中的商品
        SC,         // 店铺分类
        TEMPLATE,   // 商品模板
        RECYCLE,    // 回收站
        SEARCH,
        REMOTE,     // 线上商品
        违规下架,
        APP_SC,
        CateLog_basic = LOCAL,
        AREA = LOCAL,
        CateLog_sell = INSTOCK,
        CateLog_stock = FORSALE,
        CateLog_innershop = SC,
        MODELCATEGORY = TEMPLATE,
        垃圾箱 = RECYCLE,
        SEARCHCATEGORY = SEARCH
    }
}
