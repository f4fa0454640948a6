/*
 * Builds a batch-edit dialog around an ItemGridView. OnLoad picks one input panel by ModifyPanel
 * and, for each editable column name, registers a converter from the panel to that column's text.
 * Fill runs those converters on every row, and the user may still edit cells by hand. Commit
 * copies each row's edited cells into the Item's string fields of the same name by reflection, and
 * Apply turns those strings into the typed fields before each item is stored. ModifyPanel, and
 * icid_for_xb for the XB panel, must be set before the form loads, because the panel is built only
 * once there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using GalveVan.Lib.Util;
using GalveVan.Logic.Classes;
using GalveVan.Logic.Items;
using GalveVan.UI.DataGridUI;

namespace GalveVan.UI.Batch
{
    /// <summary>
    /// 批量编辑：上方是 ModifyPanel 所选的面板，“应用到全部”把面板的值填入每行的“修改后”列；
    /// 各行也可以单独修改。“确定”写回商品、标记为已修改并保存，以 Yes 关闭。
    /// </summary>
    public class BatchHostWindow : Form
    {
        /// <summary>
        /// Set before showing; decides which panel BuildPanel creates and, for pictures, whether
        /// Apply copies the chosen path.
        /// </summary>
        public ItemProperty ModifyPanel;
        /// <summary>
        /// Category id whose XB option bits decide which checkboxes the XB panel offers.
        /// </summary>
        public string icid_for_xb;
        public ItemGridView itemListView = new ItemGridView();
        public FlowLayoutPanel panel = new FlowLayoutPanel();
        public Button apply = new Button(), ok = new Button(), cancel = new Button();
        /// <summary>面板上各输入框，按其说明文字。</summary>
        public Dictionary<string, Control> inputs = new Dictionary<string, Control>();
        /// <summary>
        /// Keyed by the grid's DisplayFields name of an editable column; each entry computes that
        /// column's new text from the panel for the given row's item. Fill leaves columns without
        /// an entry as they are.
        /// </summary>
        private Dictionary<string, Converter<Item, string>> fill = new Dictionary<string, Converter<Item, string>>();

        public BatchHostWindow()
        {
            Text = "批量编辑";
            ClientSize = new Size(820, 520);
            StartPosition = FormStartPosition.CenterParent;
            panel.Dock = DockStyle.Top;
            panel.Height = 70;
            itemListView.Dock = DockStyle.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 36;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            ok.Text = "确定";
            cancel.Text = "取消";
            apply.Text = "应用到全部";
            cancel.DialogResult = DialogResult.Cancel;
            // Commit runs before DialogResult is set, so an exception while saving leaves the
            // dialog open; setting Yes closes it.
            ok.Click += delegate { Commit(); DialogResult = DialogResult.Yes; };
            apply.Click += delegate { Fill(); };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // The Fill-docked grid is added first so the Top panel and the Bottom buttons, later
            // in the collection, dock before it and the grid takes the space left between them.
            Controls.AddRange(new Control[] { itemListView, panel, buttons });
            CancelButton = cancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Building here rather than in the constructor lets the caller set ModifyPanel and
            // icid_for_xb after construction; apply is added last so it follows the inputs in the
            // flow.
            BuildPanel();
            panel.Controls.Add(apply);
        }

        /// <summary>
        /// Adds a caption label and its input to the flow panel and records the input under its
        /// caption. A repeated caption replaces the earlier entry, which is why the XB checkboxes,
        /// all captioned with an empty string, are also kept in their own list.
        /// </summary>
        private Control Input(string caption, Control input)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            label.Margin = new Padding(6, 8, 0, 0);
            input.Width = 110;
            panel.Controls.Add(label);
            panel.Controls.Add(input);
            inputs[caption] = input;
            return input;
        }

        /// <summary>
        /// Read-only drop-down preselected on its first entry, so its Text is never empty for a
        /// non-empty list.
        /// </summary>
        private static ComboBox Choices(params object[] items)
        {
            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.Items.AddRange(items);
            box.SelectedIndex = 0;
            return box;
        }

        private static ComboBox FromStore(string sql)
        {
            ComboBox box = Items.ItemDetail.List();
            Items.ItemDetail.Fill(box, sql, "");
            return box;
        }

        /// <summary>
        /// Returns the Id of a store-backed Choice, or the entry's own text for plain entries; with
        /// no selection it gives an empty string, as Convert.ToString of null does.
        /// </summary>
        private static string Id(Control box)
        {
            object item = ((ComboBox)box).SelectedItem;
            return item is Items.ItemDetail.Choice ? ((Items.ItemDetail.Choice)item).Id : Convert.ToString(item);
        }

        /// <summary>按 ModifyPanel 建立面板，并说明每个“修改后”字段如何由面板得出。</summary>
        private void BuildPanel()
        {
            // Each case captures its own local controls in the delegates, so they read the
            // controls' values when Fill runs, not when the panel is built. The ItemName case
            // builds a price input.
            switch (ModifyPanel)
            {
                case ItemProperty.ItemName:
                    Control price = Input("新价格(元)", new TextBox());
                    fill["new_price"] = delegate(Item i) { return price.Text.Trim(); };
                    break;
                case ItemProperty.ItemPictureName:
                    Control picture = Input("图片文件", new TextBox());
                    picture.Width = 360;
                    Button browse = new Button();
                    browse.Text = "浏览…";
                    browse.Click += delegate
                    {
                        OpenFileDialog dialog = new OpenFileDialog();
                        dialog.Filter = "图片|*.jpg;*.jpeg;*.png;*.gif;*.bmp";
                        if (dialog.ShowDialog() == DialogResult.OK) picture.Text = dialog.FileName;
                    };
                    panel.Controls.Add(browse);
                    break;
                case ItemProperty.ItemInnerShop:
                    Control shop = Input("店铺分类", FromStore("SELECT lcid AS id, name FROM category WHERE type = 3 ORDER BY lcid"));
                    fill["new_catline"] = delegate(Item i) { return shop.Text; };
                    break;
                case ItemProperty.Item:
                    Control icid = Input("商品类目", FromStore("SELECT icid AS id, name FROM item_class ORDER BY name"));
                    fill["new_icid"] = delegate(Item i) { return Id(icid); };
                    break;
                case ItemProperty.Paidby:
                    Control payer = Input("运费承担", Choices("卖家", "买家"));
                    // The fee boxes and the template list have no fill entry; Apply reads them
                    // straight from inputs when the buyer pays.
                    Input("平邮", new TextBox()); Input("快递", new TextBox()); Input("EMS", new TextBox());
                    ComboBox templates = Items.ItemDetail.List();
                    Items.ItemDetail.FillTemplates(templates, "");
                    Input("物流设置", templates);
                    fill["new_paidby"] = delegate(Item i) { return payer.Text; };
                    break;
                case ItemProperty.ItemDesc:
                    Control find = Input("查找", new TextBox()), replace = Input("替换为", new TextBox());
                    replace.Width = 300;
                    // 查找为空时，以替换内容作为全新的描述。
                    fill["new_item_desc"] = delegate(Item i) { return find.Text == "" ? replace.Text : i.item_desc.Replace(find.Text, replace.Text); };
                    break;
                case ItemProperty.XB:
                    // Each set bit of option gets a checkbox labelled with the XbLabels entry at
                    // that bit, e.g. option 5 (binary 101) offers labels 0 and 2.
                    int option = XbManager.GetXbOption(icid_for_xb);
                    List<CheckBox> boxes = new List<CheckBox>();
                    for (int bit = 0; bit < MainWindow.XbLabels.Length; bit++)
                    {
                        if (((option >> bit) & 1) == 1)
                        {
                            CheckBox box = new CheckBox();
                            box.Text = MainWindow.XbLabels[bit];
                            boxes.Add((CheckBox)Input("", box));
                        }
                    }
                    fill["new_loc_xb"] = delegate(Item i)
                    {
                        string text = "";
                        // Each checked box adds its label followed by a semicolon, the form Apply
                        // later parses by searching for each label plus semicolon.
                        foreach (CheckBox box in boxes) if (box.Checked) text += box.Text + ";";
                        return text == "" ? "无消费者保障" : text;
                    };
                    break;
                case ItemProperty.ItemCount:
                    Control count = Input("数量", new TextBox()), limit = Input("限购", new TextBox());
                    fill["new_count"] = delegate(Item i) { return count.Text.Trim(); };
                    fill["new_item_buy_count"] = delegate(Item i) { return limit.Text.Trim(); };
                    break;
                case ItemProperty.InvoiceWarranty:
                    Control invoice = Input("发票", Choices("有", "没有")), warranty = Input("保修", Choices("有", "没有"));
                    fill["new_has_invoice_str"] = delegate(Item i) { return invoice.Text; };
                    fill["new_has_warrant"] = delegate(Item i) { return warranty.Text; };
                    break;
                case ItemProperty.Place:
                    Control province = Input("省", new TextBox()), city = Input("城市", new TextBox());
                    fill["new_province"] = delegate(Item i) { return province.Text.Trim(); };
                    fill["new_city"] = delegate(Item i) { return city.Text.Trim(); };
                    break;
                case ItemProperty.Status:
                    Control quality = Input("新旧程度", Choices("全新", "二手"));
                    fill["new_quality"] = delegate(Item i) { return quality.Text; };
                    break;
                case ItemProperty.LocIsRecommand:
                    Control recommend = Input("店铺推荐", Choices("是", "否"));
                    fill["new_loc_is_recommand_str"] = delegate(Item i) { return recommend.Text; };
                    break;
                case ItemProperty.ItemPeriod:
                    Control period = Input("有效期(天)", Choices("7", "14"));
                    fill["new_item_period"] = delegate(Item i) { return period.Text; };
                    break;
            }
        }

        /// <summary>把面板的值填入每行可编辑的列。</summary>
        public void Fill()
        {
            // Only columns listed in NewValueColumIndex whose field name has a converter are
            // touched, and the index guard skips columns beyond DisplayFields. Each row's Tag
            // holds its Item, which the description converter needs.
            foreach (DataGridViewRow row in itemListView.Rows)
            {
                foreach (int c in itemListView.NewValueColumIndex)
                {
                    if (c < itemListView.DisplayFields.Length && fill.ContainsKey(itemListView.DisplayFields[c]))
                    {
                        row.Cells[c].Value = fill[itemListView.DisplayFields[c]]((Item)row.Tag);
                    }
                }
            }
        }

        /// <summary>把每行“修改后”的值写回商品并保存；无法识别的值不改变商品。</summary>
        private void Commit()
        {
            // Ends the current cell edit so a value still being typed is in the cell before it is
            // read.
            itemListView.EndEdit();
            // All row writes run in the delegate handed to Item.Record together with the ids of
            // the grid's background data.
            Item.Record(Item.Ids(itemListView.BackgroundData), delegate
            {
                foreach (DataGridViewRow row in itemListView.Rows)
                {
                    Item item = (Item)row.Tag;
                    foreach (int c in itemListView.NewValueColumIndex)
                    {
                        // The column's DisplayFields name is looked up as a public field of Item;
                        // only string fields are set, so columns without such a field are skipped.
                        // Empty cells become an empty string.
                        FieldInfo field = c < itemListView.DisplayFields.Length ? typeof(Item).GetField(itemListView.DisplayFields[c]) : null;
                        if (field != null && field.FieldType == typeof(string))
                        {
                            field.SetValue(item, Convert.ToString(row.Cells[c].Value));
                        }
                    }
                    Apply(item);
                    // Every committed row is marked as edited and stamped with the local time in
                    // sortable ISO form, whether or not Apply changed it.
                    item.Loc_edit = 1;
                    item.Loc_lasttime = DateTime.Now.ToString("s");
                    item.Store();
                }
            });
        }

        /// <summary>
        /// Accepts only non-negative numbers in invariant form after dropping the day unit, so "7天"
        /// gives 7 and "1,000.5" gives 1000.5. Null or empty text fails, which leaves the target
        /// field unchanged.
        /// </summary>
        private static bool Number(string text, out decimal value)
        {
            return decimal.TryParse((text ?? "").Replace("天", "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out value) && value >= 0;
        }

        private void Apply(Item item)
        {
            decimal n;
            // Prices are stored in cents: "12.5" becomes 1250. Math.Round on decimal rounds halves
            // to even, so "0.125" becomes 12.
            if (Number(item.new_price, out n)) item.item_price = (int)Math.Round(n * 100);
            // The cast truncates, so "3.7" gives 3.
            if (Number(item.new_count, out n)) item.item_count = (int)n;
            if (Number(item.new_item_buy_count, out n)) item.item_buy_count = (int)n;
            if (Number(item.new_item_period, out n)) item.item_period = (int)n;
            if (!string.IsNullOrEmpty(item.new_item_desc)) item.item_desc = item.new_item_desc;
            if (!string.IsNullOrEmpty(item.new_province)) item.item_province = item.new_province;
            if (!string.IsNullOrEmpty(item.new_city)) item.item_city = item.new_city;
            if (!string.IsNullOrEmpty(item.new_icid)) item.icid.Value = item.new_icid;
            // Only the two listed texts are applied; any other text, including empty, keeps the
            // stored value. New maps to 0 and used to 1.
            if (item.new_quality == "全新" || item.new_quality == "二手") item.item_quality = item.new_quality == "全新" ? 0 : 1;
            if (item.new_has_invoice_str == "有" || item.new_has_invoice_str == "没有") item.item_has_invoice = item.new_has_invoice_str == "有" ? 1 : 0;
            if (item.new_has_warrant == "有" || item.new_has_warrant == "没有") item.item_has_warranty = item.new_has_warrant == "有" ? 1 : 0;
            if (item.new_loc_is_recommand_str == "是" || item.new_loc_is_recommand_str == "否") item.loc_is_recommand = item.new_loc_is_recommand_str == "是" ? 1 : 0;
            // Rebuilds the mask from scratch: each label found followed by a semicolon sets its
            // bit, so "A;C;" with labels A, B, C gives 1 | 4 = 5. Text matching no label yields 0.
            if (!string.IsNullOrEmpty(item.new_loc_xb))
            {
                item.xb = 0;
                for (int bit = 0; bit < MainWindow.XbLabels.Length; bit++)
                {
                    if (item.new_loc_xb.Contains(MainWindow.XbLabels[bit] + ";")) item.xb |= 1 << bit;
                }
            }
            // When the seller pays, both the template id and the per-carrier fees are cleared.
            if (item.new_paidby == "卖家")
            {
                item.vt_item_shipping_cost.Value = "";
                item.scid.Value = "";
            }
            else if (item.new_paidby == "买家" && (Id(inputs["物流设置"]) != "" || Number(inputs["平邮"].Text, out n) && Number(inputs["快递"].Text, out n) && Number(inputs["EMS"].Text, out n)))
            {
                // Reached only when the buyer pays and either a template is chosen or all three
                // fee boxes from the Paidby panel hold valid numbers. A template wins and clears
                // the fees; otherwise the fees are stored as comma-joined text, e.g. "10,15,20".
                item.scid.Value = Id(inputs["物流设置"]);
                item.vt_item_shipping_cost.Value = item.scid.Value != "" ? "" : inputs["平邮"].Text.Trim() + "," + inputs["快递"].Text.Trim() + "," + inputs["EMS"].Text.Trim();
            }
            if (!string.IsNullOrEmpty(item.new_catline))
            {
                // The shop category is matched by name among type 3 categories. Existing type 3
                // links are always removed first, so a name that matches nothing leaves the item
                // with no shop category.
                object lcid = Db.Scalar("SELECT lcid FROM category WHERE type = 3 AND name = @p0", item.new_catline);
                Db.Exec("DELETE FROM item_cat WHERE loc_id = @p0 AND type = 3", item.loc_id);
                if (lcid != null) Db.Exec("INSERT INTO item_cat (loc_id, lcid, type) VALUES (@p0,@p1,3)", item.loc_id, lcid);
            }
            // The picture path is read from the panel rather than from a new_ field, and only a
            // non-blank path replaces item_picture.
            if (ModifyPanel == ItemProperty.ItemPictureName && inputs["图片文件"].Text.Trim() != "")
            {
                item.item_picture = inputs["图片文件"].Text.Trim();
            }
        }
    }
}
