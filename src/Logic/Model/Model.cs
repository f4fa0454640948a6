/*
 * Reads the shipping templates that SyncClasses stored locally, ordered by scid, and builds a
 * fresh list on every access.
 */
using System.Collections.Generic;
using GalveVan.Lib.Util;
using GalveVan.Logic.Common;
using GalveVan.Logic.ScTemplate;

namespace GalveVan.Logic.Model
{
    public static class Model
    {
        /// <summary>本地保存的运费模板。</summary>
        public static List<ShippingCostTemplate> SCTEmplateList
        {
            get
            {
                List<ShippingCostTemplate> list = new List<ShippingCostTemplate>();
                foreach (Dictionary<string, object> row in Db.Rows("SELECT scid, name FROM shipping_template ORDER BY scid"))
                {
                    ShippingCostTemplate t = new ShippingCostTemplate();
                    // scid is stored as text by SyncClasses, so the string cast holds for rows it
                    // wrote.
                    t.Scid = new ID((string)row["scid"]);
                    t.Name = (string)row["name"];
                    list.Add(t);
                }
                return list;
            }
        }
    }
}
