/*
 * Wraps string identifiers and text values so that a null input is stored as empty text.
 */
using System;

namespace GalveVan.Logic.Common
{
    /// <summary>
    /// 字符串值的包装（商品编号、类目编号、标题等）。
    /// </summary>
    public class ID
    {
        public string Value = "";

        public ID() { }
        /// <summary>
        /// null becomes empty, so Value set through this constructor is never null.
        /// </summary>
        public ID(string value) { Value = value ?? ""; }

        /// <summary>非空且不为“0”的编号才有效。</summary>
        public static bool IsValidID(ID id)
        {
            // Example: null, an empty value and "0" are invalid, while "123" is valid.
            return id != null && !string.IsNullOrEmpty(id.Value) && id.Value != "0";
        }

        public override string ToString() { return Value; }
    }
}
