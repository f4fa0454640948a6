/*
 * A shipping template: its website id and display name.
 */
using GalveVan.Logic.Common;

namespace GalveVan.Logic.ScTemplate
{
    /// <summary>运费模板（物流设置），从网站同步。</summary>
    public class ShippingCostTemplate
    {
        public ID Scid = new ID();
        public string Name = "";
    }
}
