/*
 * Small enums and data holders used by items and the batch editor. ItemStatus is stored in
 * item_status by number.
 */
namespace GalveVan.Logic.Items
{
    public enum Action { 新增, 修改 }

    /// <summary>
    /// Draft is written as 1; other items carry status 0.
    /// </summary>
    public enum ItemStatus { Draft = 1 }

    public enum ShippingMode { 卖家承担运费, 平邮_快递_EMS, 使用物流设置 }

    /// <summary>批量编辑窗口显示哪一个面板。中文名是英文名的别名。</summary>
    public enum ItemProperty
    {
        ItemName, ItemPictureName, ItemInnerShop, Item, Paidby, ItemDesc, ItemCount,
        InvoiceWarranty, Place, Status, LocIsRecommand, ItemPeriod, XB,
        /// <summary>
        /// Aliases share values, so HTML修改 and 全新详情描述 select the same panel.
        /// </summary>
        价格 = ItemName, 价格下方图片 = ItemPictureName, 店铺分类 = ItemInnerShop, 商品类目 = Item,
        运费承担 = Paidby, HTML修改 = ItemDesc, 全新详情描述 = ItemDesc, 商品数量 = ItemCount,
        保修 = InvoiceWarranty, 商品所在地 = Place, 新旧程度 = Status, 店铺推荐 = LocIsRecommand, 有效时间 = ItemPeriod
    }

    public class StructItemSearch
    {
        public string key;
    }

    /// <summary>
    /// One item-to-category link. Lcid is the category number and Type follows NodeTag.Type. Desc
    /// holds the category name when read by GetCategorysForItem.
    /// </summary>
    public class Category
    {
        public int Lcid;
        public int Type;
        public string Desc;
    }
}
