/*
 * Looks up per-class settings in the synced item_class table.
 */
using System;
using GalveVan.Lib.Util;

namespace GalveVan.Logic.Classes
{
    public static class XbManager
    {
        /// <summary>商品类目的消费者保障选项（五位），取自同步的类目；未知类目为 0。</summary>
        public static int GetXbOption(string icid)
        {
            // A class missing from item_class, or a NULL option, gives 0.
            return Convert.ToInt32(Db.Scalar("SELECT xb_option FROM item_class WHERE icid = @p0", icid) ?? 0);
        }
    }
}
