/*
 * Dialogs that back up items to CSV and import them back. FileTransferForm takes a path, checks
 * it, locks the buttons and stores the path in file before Start runs the transfer. Exportcsv
 * writes the Item.Columns header plus a categories column, then one row per item. Importcsv turns
 * each row into a dictionary keyed by header and hands it to Add, which subclasses replace to
 * force the kind or to map another site's column names. Save links categories written as
 * "type:name|…" and stores the item, and any categories created along the way refresh the tree in
 * Done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GalveVan.Lib.Util;
using GalveVan.Logic.Category;
using GalveVan.Logic.Items;
using GalveVan.UI.Comm;

namespace GalveVan.UI.Forms
{
    /// <summary>选择一个 CSV 文件后开始传输的对话框。</summary>
    public class FileTransferForm : TransferForm
    {
        public TextBox path = new TextBox();
        public Button browse = new Button(), start = new Button();
        /// <summary>选定的文件（开始时取自 path）。</summary>
        protected string file;
        private bool save;

        public FileTransferForm(string title, bool save)
            : base(title)
        {
            this.save = save;
            ClientSize = new Size(420, 146);
            path.SetBounds(12, 112, 220, 22);
            browse.SetBounds(238, 110, 80, 26);
            start.SetBounds(324, 110, 84, 26);
            browse.Text = "浏览…";
            start.Text = "开始";
            label.Text = "请选择 CSV 文件：";
            browse.Click += delegate
            {
                FileDialog dialog = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
                dialog.Filter = "CSV 文件|*.csv|所有文件|*.*";
                if (dialog.ShowDialog() == DialogResult.OK) path.Text = dialog.FileName;
            };
            start.Click += delegate
            {
                // A save target may be a new file, but a file to open must already exist.
                if (path.Text.Trim() == "" || !save && !File.Exists(path.Text.Trim()))
                {
                    label.Text = "请选择存在的文件";
                    return;
                }
                // The buttons stay disabled so a second transfer cannot start on the same form.
                start.Enabled = browse.Enabled = false;
                file = path.Text.Trim();
                Start();
            };
            closeButton.Enabled = true;
            Controls.AddRange(new Control[] { path, browse, start });
        }

        protected override bool Prepare()
        {
            return false;
        }
    }

    /// <summary>备份：把全部商品写入 CSV（列名行，每个商品一行，含种类和所在分类；UTF-8）。</summary>
    public class Exportcsv : FileTransferForm
    {
        public Exportcsv()
            : base("备份商品", true)
        {
        }

        protected override void Work()
        {
            List<Item> items = Item.Query("");
            StringBuilder sb = new StringBuilder();
            List<string> header = new List<string>(Item.Columns);
            header.Add("categories");
            sb.AppendLine(Csv.Line(header));
            for (int i = 0; i < items.Count; i++)
            {
                Report(i, items.Count, items[i].item_name.Value);
                List<string> values = new List<string>();
                foreach (object value in items[i].ColumnValues())
                {
                    values.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                List<string> cats = new List<string>();
                foreach (Category c in Item.GetCategorysForItem(items[i].loc_id))
                {
                    // Each category is written as Type:Desc and joined with "|", e.g. "1:A|3:B".
                    // Categories with an empty Desc are left out.
                    if (!string.IsNullOrEmpty(c.Desc)) cats.Add(c.Type + ":" + c.Desc);
                }
                values.Add(string.Join("|", cats.ToArray()));
                sb.AppendLine(Csv.Line(values));
            }
            // The true argument writes a UTF-8 byte order mark.
            File.WriteAllText(file, sb.ToString(), new UTF8Encoding(true));
            Log("已备份 " + items.Count + " 个商品到 " + file);
        }
    }

    /// <summary>
    /// 导入本程序备份的 CSV：种类和分类按文件；未知的种类放入本地商品。有问题的行略过并在窗口中说明。
    /// </summary>
    public class Importcsv : FileTransferForm
    {
        public DialogResult ImportcsvDialogResult = DialogResult.No;
        private bool newCategories;

        public Importcsv()
            : base("导入商品", false)
        {
        }

        protected override void Work()
        {
            List<string[]> rows = Csv.Read(File.ReadAllText(file, Encoding.UTF8));
            int imported = 0;
            List<string> bad = new List<string>();
            // Row 0 is the header, so data rows start at 1. When each record is on one line, i + 1
            // is the line number shown to the user.
            for (int i = 1; i < rows.Count; i++)
            {
                Report(i, rows.Count, "第 " + (i + 1) + " 行");
                try
                {
                    // A row whose column count differs from the header is rejected rather than
                    // mapped by position.
                    if (rows[i].Length != rows[0].Length) throw new FormatException("列数不对");
                    Dictionary<string, string> row = new Dictionary<string, string>();
                    // Header names are trimmed but values are not. If two headers share a name,
                    // the later column wins.
                    for (int c = 0; c < rows[0].Length; c++) row[rows[0][c].Trim()] = rows[i][c];
                    Add(row);
                    imported++;
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                {
                    bad.Add("第 " + (i + 1) + " 行：" + ex.Message);
                    Log(bad[bad.Count - 1]);
                }
            }
            Log("导入 " + imported + " 个商品");
            Item.DeleteActionTable();
            if (imported > 0) ImportcsvDialogResult = DialogResult.Yes;
            // Summary is set only when some rows were skipped.
            if (bad.Count > 0) Summary = "导入 " + imported + " 个商品，略过 " + bad.Count + " 行：" + string.Join("；", bad.ToArray());
        }

        protected override void Done()
        {
            if (newCategories) UI.Controls.LorbefenTree.OnCategoriesChanged();
        }

        /// <summary>把一行加为商品；有问题时抛出 FormatException。</summary>
        protected virtual void Add(Dictionary<string, string> row)
        {
            Item item = new Item();
            foreach (string column in Item.Columns)
            {
                if (row.ContainsKey(column))
                {
                    // Only columns that are both in Item.Columns and in the file are set; the rest
                    // keep the new item's defaults. Item.ToField converts the text to the field's
                    // type.
                    item.GetType().GetField(column).SetValue(item, Item.ToField(item.GetType().GetField(column).FieldType, row[column]));
                }
            }
            // Any kind outside this list, including unknown numbers, becomes LOCAL.
            if (Array.IndexOf(new CateLogType[] { CateLogType.LOCAL, CateLogType.INSTOCK, CateLogType.FORSALE, CateLogType.TEMPLATE,
                CateLogType.RECYCLE, CateLogType.违规下架 }, item.catelogtype) < 0)
            {
                item.catelogtype = CateLogType.LOCAL;
            }
            Save(item, row.ContainsKey("categories") ? row["categories"] : "", item.catelogtype);
        }

        /// <summary>按“类型:名称|…”放入分类（本地和模板分类没有时新建），并保留文件中的修改标记和时间。</summary>
        protected void Save(Item item, string categories, CateLogType kind)
        {
            List<Category> cats = new List<Category>();
            // Each pair has the form type:name, e.g. "3:B" links to the type-3 category named B. A
            // pair without a colon or with a non-numeric type throws FormatException, which makes
            // Work skip the row.
            foreach (string pair in categories.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = pair.IndexOf(':');
                int type;
                if (colon < 0 || !int.TryParse(pair.Substring(0, colon), out type)) throw new FormatException("分类写法不对：" + pair);
                string name = pair.Substring(colon + 1);
                if (name == "") continue;
                object lcid = Db.Scalar("SELECT lcid FROM category WHERE type = @p0 AND name = @p1", type, name);
                // A missing category is created only for type 1 with a non-template item or type 2
                // with a template. Type-3 categories must already exist.
                if (lcid == null && (type == 1 || type == 2) && (kind == CateLogType.TEMPLATE) == (type == 2))
                {
                    lcid = CategoryManager.InsertCategory(0, name, string.Empty, type);
                    newCategories = true;
                }
                // Type 3 is linked whenever it is found. Types 1 and 2 are linked only when they
                // match the item's kind, and any other type is dropped.
                if (lcid != null && (type == 3 || (kind == CateLogType.TEMPLATE) == (type == 2)))
                {
                    Category c = new Category();
                    c.Lcid = Convert.ToInt32(lcid);
                    c.Type = type;
                    cats.Add(c);
                }
            }
            // item.Save may change the edit mark and time, so the file's values are saved first,
            // put back afterwards and written with Store. An empty time in the file keeps whatever
            // Save set.
            int edit = item.Loc_edit;
            string time = item.Loc_lasttime;
            item.Save(cats, kind);
            item.Loc_edit = edit;
            item.Loc_lasttime = time == "" ? item.Loc_lasttime : time;
            item.Store();
        }
    }

    /// <summary>导入模板：读本程序的 CSV，每行加为商品模板。</summary>
    public class CreateTemplate : Importcsv
    {
        public CreateTemplate()
        {
            Text = "导入模板";
        }

        protected override void Add(Dictionary<string, string> row)
        {
            // Overwriting this column forces the kind to TEMPLATE whatever the file says, so Save
            // pairs the item with type-2 categories.
            row["catelogtype"] = ((int)CateLogType.TEMPLATE).ToString();
            base.Add(row);
        }
    }
}

namespace GalveVan.UI.ImportAndExport
{
    /// <summary>导入另一网站导出的商品 CSV：按列名取得已知的字段，商品放入本地商品。</summary>
    public class ImportTaoBaocsv : GalveVan.UI.Forms.Importcsv
    {
        public ImportTaoBaocsv()
        {
            Text = "导入淘宝商品";
        }

        private static string Get(Dictionary<string, string> row, string column)
        {
            return row.ContainsKey(column) ? row[column].Trim() : "";
        }

        /// <summary>
        /// Empty text gives 0. With scale 100 a price in yuan becomes cents, e.g. "12.5" gives
        /// 1250. Rounding is to even, and a result beyond int range throws OverflowException, which
        /// skips the row.
        /// </summary>
        private static int Number(Dictionary<string, string> row, string column, int scale)
        {
            decimal value;
            string text = Get(row, column);
            if (text == "") return 0;
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value)) throw new FormatException(column + "不是数字：" + text);
            return (int)Math.Round(value * scale);
        }

        private static int Yes(Dictionary<string, string> row, string column)
        {
            string text = Get(row, column);
            // Only "1", "有" and "是" count as yes; anything else, including an empty cell, gives 0.
            return text == "1" || text == "有" || text == "是" ? 1 : 0;
        }

        protected override void Add(Dictionary<string, string> row)
        {
            Item item = new Item();
            item.item_name.Value = Get(row, "宝贝名称");
            if (item.item_name.Value == "") throw new FormatException("没有宝贝名称");
            item.item_price = Number(row, "宝贝价格", 100);
            item.item_count = Number(row, "宝贝数量", 1);
            item.item_quality = Get(row, "新旧程度") == "二手" || Get(row, "新旧程度") == "2" ? 1 : 0;
            item.item_province = Get(row, "省");
            item.item_city = Get(row, "城市");
            // Only 14 is kept; any other value, including an empty one, becomes 7.
            item.item_period = Number(row, "有效期", 1) == 14 ? 14 : 7;
            if (Get(row, "运费承担") == "买家" || Get(row, "运费承担") == "2")
            {
                // Fees are stored as yuan strings joined by commas, e.g. 平邮 "8.5" gives 850 cents
                // and then "8.5" again. When the seller pays, the shipping cost stays empty.
                item.vt_item_shipping_cost.Value = string.Join(",", new string[] { (Number(row, "平邮", 100) / 100m).ToString(CultureInfo.InvariantCulture),
                    (Number(row, "快递", 100) / 100m).ToString(CultureInfo.InvariantCulture), (Number(row, "EMS", 100) / 100m).ToString(CultureInfo.InvariantCulture) });
            }
            item.item_has_invoice = Yes(row, "发票");
            item.item_has_warranty = Yes(row, "保修");
            item.loc_is_recommand = Yes(row, "橱窗推荐");
            item.item_desc = Get(row, "宝贝描述");
            item.Loc_edit = 1;
            // Items from this format get no categories and always go to LOCAL.
            Save(item, "", CateLogType.LOCAL);
        }
    }
}
