/*
 * Shows a list of items as rows of text for bulk editing and sorts them by the clicked column.
 * Setting BackgroundData rebuilds the columns from Headers, DisplayFields and NewValueColumIndex,
 * so those three arrays must be set first. It then fills one row per item. Each cell is read by
 * reflection through Read, and each row keeps its item in Tag. A header click updates the shared
 * ItemSorter and sorts the rows with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using GalveVan.Logic.Common;
using GalveVan.Logic.Items;

namespace GalveVan.UI.DataGridUI
{
    /// <summary>
    /// 批量编辑的表格：每行一个商品，列 i 以 Headers[i] 为题、显示商品的 DisplayFields[i] 字段；
    /// 只有 NewValueColumIndex 中的列可以编辑。点击列头排序。
    /// </summary>
    public class ItemGridView : DataGridView
    {
        public int[] NewValueColumIndex = new int[0];
        public string[] Headers = new string[0];
        public string[] DisplayFields = new string[0];
        public ItemSorter MySorter = new ItemSorter();
        private List<Item> items = new List<Item>();

        public ItemGridView()
        {
            AllowUserToAddRows = AllowUserToDeleteRows = false;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            // Clicking the sorted column again flips the order, and clicking another column starts
            // ascending. For example, with Column 2 ascending, a click on 2 gives descending, and
            // a later click on 3 gives Column 3 ascending.
            ColumnHeaderMouseClick += delegate(object sender, DataGridViewCellMouseEventArgs e)
            {
                MySorter.Descending = MySorter.Column == e.ColumnIndex && !MySorter.Descending;
                MySorter.Column = e.ColumnIndex;
                Sort(MySorter);
            };
        }

        public List<Item> BackgroundData
        {
            get { return items; }
            set
            {
                items = value;
                Rows.Clear();
                Columns.Clear();
                for (int i = 0; i < Headers.Length; i++)
                {
                    // Appending the index keeps column names distinct when one field is shown in
                    // two columns. DisplayFields must be at least as long as Headers.
                    int column = Columns.Add(DisplayFields[i] + i, Headers[i]);
                    // Only columns whose index is listed in NewValueColumIndex are editable.
                    Columns[column].ReadOnly = Array.IndexOf(NewValueColumIndex, i) < 0;
                    Columns[column].SortMode = DataGridViewColumnSortMode.Programmatic;
                }
                foreach (Item item in items)
                {
                    object[] cells = new object[Headers.Length];
                    for (int i = 0; i < cells.Length; i++)
                    {
                        cells[i] = Read(item, DisplayFields[i]);
                    }
                    // Tag ties each row back to its item after sorting reorders the rows.
                    Rows[Rows.Add(cells)].Tag = item;
                }
            }
        }

        /// <summary>按名字读取商品的字段或属性，以字符串表示。</summary>
        public static string Read(Item item, string name)
        {
            // Public fields are tried first, then public properties. ID values are shown through
            // their Value, and everything else uses the invariant culture, so decimals are written
            // with a dot.
            FieldInfo field = typeof(Item).GetField(name);
            object value = field != null ? field.GetValue(item) : typeof(Item).GetProperty(name).GetValue(item, null);
            return value is ID ? ((ID)value).Value : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>按一列排序；IntColumnList 中的列按数值比较。</summary>
    public class ItemSorter : IComparer
    {
        public List<int> IntColumnList = new List<int>();
        public int Column = -1;
        public bool Descending;

        public int Compare(object x, object y)
        {
            string a = Convert.ToString(((DataGridViewRow)x).Cells[Column].Value);
            string b = Convert.ToString(((DataGridViewRow)y).Cells[Column].Value);
            double da, db;
            // Numeric order is used only when the column is listed and both cells parse. Then "9"
            // and "10" sort as 9 < 10, while ordinal comparison would put "10" first. A pair where
            // either cell fails to parse falls back to ordinal order.
            int result = IntColumnList.Contains(Column) && double.TryParse(a, out da) && double.TryParse(b, out db)
                ? da.CompareTo(db) : string.CompareOrdinal(a, b);
            return Descending ? -result : result;
        }
    }
}
