/*
 * Loads the user's xb status from the user_info table, which SyncClasses fills.
 */
using System;
using GalveVan.Lib.Util;

namespace GalveVan.Logic.User
{
    /// <summary>当前店铺用户，信息来自网站同步（类目同步时写入本地）。</summary>
    public class User
    {
        public int XbStatus;

        public static User Instance
        {
            get
            {
                User user = new User();
                // When no xb_status row exists, because sync has not run yet, the status falls
                // back to 0.
                user.XbStatus = Convert.ToInt32(Db.Scalar("SELECT value FROM user_info WHERE key = 'xb_status'") ?? 0);
                return user;
            }
        }
    }
}
