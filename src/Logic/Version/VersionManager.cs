/*
 * Asks the server for the latest program version and returns it as a System.Version, or null when
 * the request fails.
 */
using System;
using System.Collections.Generic;
using GalveVan.Lib.RemoteAccess;

namespace GalveVan.Logic.Version
{
    public static class VersionManager
    {
        /// <summary>服务器上的最新版本；连不上时返回 null。</summary>
        public static System.Version GetVersionFromServer()
        {
            try
            {
                // A network error, a missing key or a malformed version string all end in the
                // catch below.
                return new System.Version((string)((Dictionary<string, object>)Server.Get("version"))["version"]);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
