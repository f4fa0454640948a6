/*
 * Extracts the name part of a tree node's label.
 */
using System;

namespace GalveVan.Lib.Util
{
    public static class Utils
    {
        /// <summary>
        /// 树节点文字为“名称 数量”，取最后一个空格之前的名称；没有空格时原样返回。
        /// </summary>
        public static string GetKey(string text)
        {
            // Example: "Shoes 12" gives "Shoes". text must not be null.
            int index = text.LastIndexOf(" ");
            return index >= 0 ? text.Substring(0, index) : text;
        }
    }
}
