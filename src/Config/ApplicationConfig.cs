/*
 * Holds program settings read from appSettings when the class is first used, each falling back to
 * a built-in default when its key is missing or empty. The fields stay writable, so later code
 * sees any value assigned at run time.
 */
using System;
using System.Configuration;
using System.IO;

namespace GalveVan.Config
{
    /// <summary>
    /// 程序设置，取自 App.config 的 appSettings。登录不在本程序内：用户名即设置 UserName。
    /// </summary>
    public static class ApplicationConfig
    {
        public static string USER_NAME = Setting("UserName", "demo_shop");
        public static string DataDir = Setting("DataDir", Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GalveVan"));
        public static string ServerUrl = Setting("ServerUrl", "http://127.0.0.1:8790/");

        private static string Setting(string key, string fallback)
        {
            string value = ConfigurationManager.AppSettings[key];
            // An empty value counts as missing, the same as an absent key.
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
