/*
 * Editor panel for one item, with a basic tab and a description tab. SetItem fills every control
 * from the item, loading the class, shop category and template lists from the database and the
 * model, and remembers which shop category it showed. After that, any edit enables the save button
 * through Changed. Save runs Check and either shows the first error in labelStdError or writes the
 * controls back into the item and raises ItemUpdateHandler. The shelf radio buttons stay hidden
 * until ShowShelfDecisionControls(true) is called, and ShelfDecision reads them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GalveVan.Lib.Util;
using GalveVan.Logic.Category;
using GalveVan.Logic.Common;
using GalveVan.Logic.Items;
using GalveVan.Logic.ScTemplate;
using GalveVan.UI.Comm;

namespace GalveVan.UI.Items
{
    public enum SaveButtonState { 保存并上传按钮不可用, dataMaybeChanged }

    /// <summary>
    /// 商品面板：显示并编辑一个商品的字段；保存时先检查，有误则在 labelStdError 中说明，
    /// 否则写回商品并发出 ItemUpdateHandler。
    /// </summary>
    public class ItemDetail : UserControl
    {
        public event ItemUpdateEventHandler ItemUpdateHandler;
        public Label labelStdError = new Label();
        public Button button_save_basic_info = new Button();
        public TabControl tabControl_QuickEdit = new TabControl();
        public SaveButtonState thisItemIsSaved;

        internal TextBox title = new TextBox(), price = new TextBox(), count = new TextBox(), buyLimit = new TextBox(),
            province = new TextBox(), city = new TextBox(), desc = new TextBox();
        internal TextBox[] fees = { new TextBox(), new TextBox(), new TextBox() };
        /// <summary>
        /// These use List to get drop-down-only boxes, so the user can pick a value but not type
        /// one.
        /// </summary>
        internal ComboBox itemClass = List(), shopCat = List(), shipping = List(), template = List(), quality = List(), period = List();
        internal CheckBox invoice = new CheckBox(), warranty = new CheckBox(), recommend = new CheckBox();
        internal RadioButton onSale = new RadioButton(), inStock = new RadioButton();
        private Label shelfLabel = new Label();
        private Item item = new Item();
        private bool loading, shelfShown;
        private string loadedShop = "";

        public ItemDetail()
        {
            Size = new Size(820, 300);
            TabPage basic = new TabPage("基本信息"), more = new TabPage("详情描述");
            tabControl_QuickEdit.TabPages.AddRange(new TabPage[] { basic, more });
            tabControl_QuickEdit.SetBounds(0, 0, 820, 262);
            tabControl_QuickEdit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            shipping.Items.AddRange(new object[] { "卖家承担运费", "买家承担运费", "使用物流设置" });
            quality.Items.AddRange(new object[] { "全新", "二手" });
            period.Items.AddRange(new object[] { "7", "14" });
            // Field places controls on a grid of 200-pixel columns and 28-pixel rows.
            Field(basic, 0, 0, "标题", title, 520);
            Field(basic, 1, 0, "价格(元)", price, 100); Field(basic, 1, 1, "数量", count, 60); Field(basic, 1, 2, "限购", buyLimit, 60);
            Field(basic, 2, 0, "商品类目", itemClass, 125); Field(basic, 2, 1, "店铺分类", shopCat, 125);
            Field(basic, 3, 0, "运费", shipping, 125); Field(basic, 3, 1, "平邮", fees[0], 50); Field(basic, 3, 2, "快递", fees[1], 50);
            Field(basic, 3, 3, "EMS", fees[2], 50);
            Field(basic, 4, 0, "物流设置", template, 125); Field(basic, 4, 1, "新旧程度", quality, 70); Field(basic, 4, 2, "有效期(天)", period, 50);
            Field(basic, 5, 0, "省", province, 80); Field(basic, 5, 1, "城市", city, 80);
            Field(basic, 6, 0, "", invoice, 70); Field(basic, 6, 1, "", warranty, 70); Field(basic, 6, 2, "", recommend, 90);
            invoice.Text = "发票"; warranty.Text = "保修"; recommend.Text = "店铺推荐";
            shelfLabel.Text = "放入：";
            Field(basic, 7, 0, "", shelfLabel, 50); Field(basic, 7, 1, "", onSale, 90); Field(basic, 7, 2, "", inStock, 90);
            // 仓库中 is preselected so a new item already has a shelf choice when the radio buttons
            // are shown.
            onSale.Text = "出售中"; inStock.Text = "仓库中"; inStock.Checked = true;
            desc.Multiline = true; desc.ScrollBars = ScrollBars.Vertical; desc.Dock = DockStyle.Fill;
            more.Controls.Add(desc);
            button_save_basic_info.Text = "保存";
            button_save_basic_info.SetBounds(720, 268, 90, 26);
            button_save_basic_info.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button_save_basic_info.Click += delegate { Save(); };
            labelStdError.ForeColor = Color.Red;
            labelStdError.Visible = false;
            labelStdError.SetBounds(4, 272, 540, 20);
            labelStdError.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            Controls.AddRange(new Control[] { tabControl_QuickEdit, button_save_basic_info, labelStdError });
            // Every input is watched so any edit re-enables saving. Check boxes and drop-down
            // lists also report their own change events.
            foreach (Control c in new Control[] { title, price, count, buyLimit, province, city, desc, fees[0], fees[1], fees[2],
                itemClass, shopCat, shipping, template, quality, period, invoice, warranty, recommend })
            {
                c.TextChanged += Changed;
                if (c is CheckBox) ((CheckBox)c).CheckedChanged += Changed;
                if (c is ComboBox) ((ComboBox)c).SelectedIndexChanged += Changed;
            }
            // The shelf choice starts hidden, so ShelfDecision is UNKNOWN until it is shown.
            ShowShelfDecisionControls(false);
        }

        internal static ComboBox List()
        {
            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            return box;
        }

        private static void Field(Control page, int row, int col, string caption, Control input, int width)
        {
            // Example: row 3, column 2 starts at x 408, y 92. With a caption, the label takes 64
            // pixels and the input begins at x 474.
            int x = 8 + col * 200, y = 8 + row * 28;
            if (caption != "")
            {
                Label label = new Label();
                label.Text = caption;
                label.TextAlign = ContentAlignment.MiddleRight;
                label.SetBounds(x, y + 2, 64, 20);
                page.Controls.Add(label);
                x += 66;
            }
            input.SetBounds(x, y, width, 22);
            page.Controls.Add(input);
        }

        private void Changed(object sender, EventArgs e)
        {
            // 未设置商品时（下拉框尚未填充）不可保存
            if (!loading && itemClass.Items.Count > 0) savebtnState = SaveButtonState.dataMaybeChanged;
        }

        public Item Item
        {
            get { return item; }
        }

        public SaveButtonState savebtnState
        {
            set { button_save_basic_info.Enabled = value == SaveButtonState.dataMaybeChanged; }
        }

        public void ShowShelfDecisionControls(bool show)
        {
            // shelfShown records the choice so ShelfDecision need not read control visibility.
            shelfShown = shelfLabel.Visible = onSale.Visible = inStock.Visible = show;
        }

        /// <summary>放入出售中或仓库中；不显示这一选择时为 UNKNOWN。</summary>
        public CateLogType ShelfDecision
        {
            // Hidden controls give UNKNOWN; otherwise the result depends on which radio button is
            // checked.
            get { return !shelfShown ? CateLogType.UNKNOWN : onSale.Checked ? CateLogType.INSTOCK : CateLogType.FORSALE; }
        }

        public void SetItem(Item value)
        {
            // loading stops Changed from enabling save while the controls are being filled.
            loading = true;
            // A null item is replaced by a blank one.
            item = value ?? new Item();
            Fill(itemClass, "SELECT icid AS id, name FROM item_class ORDER BY name", item.icid.Value);
            // An unsaved item keeps its categories in memory, while a saved one reads them from
            // the database.
            List<Category> cats = item.loc_id == 0 ? item.Item_Cats : Item.GetCategorysForItem(item.loc_id);
            Category shop = cats.Find(delegate(Category c) { return c.Type == 3; });
            // loadedShop holds the shop category id as text, or is empty when there is none. Save
            // compares against it.
            loadedShop = shop == null ? "" : shop.Lcid.ToString();
            Fill(shopCat, "SELECT lcid AS id, name FROM category WHERE type = 3 ORDER BY lcid", loadedShop);
            FillTemplates(template, item.scid.Value);
            title.Text = item.item_name.Value;
            // Price is kept in cents: 1250 shows as "12.5", and 0 shows as an empty box.
            price.Text = item.item_price == 0 ? "" : (item.item_price / 100m).ToString(CultureInfo.InvariantCulture);
            count.Text = item.item_count.ToString();
            buyLimit.Text = item.item_buy_count.ToString();
            ShippingMode mode = item.GetShippingMode();
            // Seller-pays maps to index 0, 平邮_快递_EMS to 1, and any other mode to 2, the template
            // mode.
            shipping.SelectedIndex = mode == ShippingMode.卖家承担运费 ? 0 : mode == ShippingMode.平邮_快递_EMS ? 1 : 2;
            double[] fee = item.GetShipingCost();
            for (int i = 0; i < 3; i++)
            {
                // With no stored fees, the three boxes are blank.
                fees[i].Text = fee == null ? "" : fee[i].ToString(CultureInfo.InvariantCulture);
            }
            quality.SelectedIndex = item.item_quality == 0 ? 0 : 1;
            // Any period other than 14 shows as 7.
            period.SelectedItem = item.item_period == 14 ? "14" : "7";
            province.Text = item.item_province;
            city.Text = item.item_city;
            invoice.Checked = item.item_has_invoice != 0;
            warranty.Checked = item.item_has_warranty != 0;
            recommend.Checked = item.loc_is_recommand != 0;
            desc.Text = item.item_desc;
            labelStdError.Visible = false;
            loading = false;
        }

        /// <summary>运费模板，第一项为“(不使用)”。</summary>
        internal static void FillTemplates(ComboBox box, string selected)
        {
            box.Items.Clear();
            // The blank id lets Select fall back to this entry when the item has no template.
            box.Items.Add(new Choice("", "(不使用)"));
            foreach (ShippingCostTemplate t in Logic.Model.Model.SCTEmplateList)
            {
                box.Items.Add(new Choice(t.Scid.Value, t.Name));
            }
            Select(box, selected);
        }

        /// <summary>由 SQL（id、name 两列）填充，第一项为“(无)”。</summary>
        internal static void Fill(ComboBox box, string sql, string selected)
        {
            box.Items.Clear();
            // The blank-id entry is the fallback for an item without a class or shop category.
            box.Items.Add(new Choice("", "(无)"));
            foreach (Dictionary<string, object> row in Db.Rows(sql))
            {
                box.Items.Add(new Choice(Convert.ToString(row["id"]), (string)row["name"]));
            }
            Select(box, selected);
        }

        private static void Select(ComboBox box, string id)
        {
            // Index 0 is chosen first, so an id missing from the list leaves the empty entry
            // selected. If several entries share the id, the last one wins.
            box.SelectedIndex = 0;
            foreach (Choice c in box.Items)
            {
                if (c.Id == id) box.SelectedItem = c;
            }
        }

        /// <summary>检查输入；有误时返回说明。</summary>
        private string Check(out int cents, out int num, out int limit)
        {
            decimal yuan = 0;
            cents = num = limit = 0;
            if (title.Text.Trim().Length == 0) return "请填写商品标题";
            // Price may be empty, which gives 0. Otherwise it must parse with a dot as decimal
            // point and must not be negative.
            if (price.Text.Trim().Length > 0 && (!decimal.TryParse(price.Text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out yuan) || yuan < 0))
                return "价格必须是数字";
            // Count and limit are required, since an empty box fails to parse.
            if (!int.TryParse(count.Text.Trim(), out num) || num < 0) return "数量必须是整数";
            if (!int.TryParse(buyLimit.Text.Trim(), out limit) || limit < 0) return "限购必须是整数";
            double fee;
            // Fees are checked only when the buyer pays (index 1), so invalid fee text is ignored
            // in the other modes.
            if (shipping.SelectedIndex == 1)
            {
                foreach (TextBox box in fees)
                {
                    if (!double.TryParse(box.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out fee) || fee < 0) return "运费必须是数字";
                }
            }
            // Index 0 is the "(不使用)" entry, so the template mode needs a real template.
            if (shipping.SelectedIndex == 2 && template.SelectedIndex <= 0) return "请选择物流设置";
            // Rounding is to even: "12.345" yuan gives 1234.5 and then 1234 cents.
            cents = (int)Math.Round(yuan * 100);
            return null;
        }

        /// <summary>检查并写回商品；成功时发出 ItemUpdateHandler（新商品为新增，否则为修改）。</summary>
        public bool Save()
        {
            int cents, num, limit;
            string error = Check(out cents, out num, out limit);
            // On success the label is cleared and hidden; otherwise it shows the first error
            // found.
            labelStdError.Text = error ?? "";
            labelStdError.Visible = error != null;
            if (error != null) return false;
            item.item_name.Value = title.Text.Trim();
            item.item_price = cents;
            item.item_count = num;
            item.item_buy_count = limit;
            item.icid.Value = ((Choice)itemClass.SelectedItem).Id;
            // Fees are stored as the typed text joined by commas and cleared in the other modes.
            // The template id is likewise kept only in template mode.
            item.vt_item_shipping_cost.Value = shipping.SelectedIndex == 1
                ? string.Join(",", new string[] { fees[0].Text.Trim(), fees[1].Text.Trim(), fees[2].Text.Trim() }) : "";
            item.scid.Value = shipping.SelectedIndex == 2 ? ((Choice)template.SelectedItem).Id : "";
            // Quality index 0 is new and 1 is used, matching how SetItem reads it.
            item.item_quality = quality.SelectedIndex;
            item.item_period = int.Parse((string)period.SelectedItem);
            item.item_province = province.Text.Trim();
            item.item_city = city.Text.Trim();
            item.item_has_invoice = invoice.Checked ? 1 : 0;
            item.item_has_warranty = warranty.Checked ? 1 : 0;
            item.loc_is_recommand = recommend.Checked ? 1 : 0;
            item.item_desc = desc.Text;
            // Categories of other types are kept; only type 3 may change below.
            List<Category> cats = item.loc_id == 0 ? item.Item_Cats : Item.GetCategorysForItem(item.loc_id);
            string shopId = ((Choice)shopCat.SelectedItem).Id;
            // 店铺分类只在面板中改过时替换，移动或拖放给的店铺分类保留
            if (shopId != loadedShop)
            {
                // Example: with shop "5" loaded and "(无)" chosen, every type-3 category is removed
                // and none is added.
                cats.RemoveAll(delegate(Category c) { return c.Type == 3; });
                if (shopId != "")
                {
                    Category c = new Category();
                    c.Lcid = int.Parse(shopId);
                    c.Type = 3;
                    cats.Add(c);
                }
            }
            item.Item_Cats = cats;
            // Updating loadedShop keeps a second Save from replacing the shop category again.
            loadedShop = shopId;
            // Saving disables the button until the next edit.
            savebtnState = SaveButtonState.保存并上传按钮不可用;
            if (ItemUpdateHandler != null)
            {
                // loc_id 0 marks an item that was never stored, so it is reported as new.
                ItemUpdateHandler(this, item, item.loc_id == 0 ? Logic.Items.Action.新增 : Logic.Items.Action.修改);
            }
            return true;
        }

        /// <summary>下拉框的一项：编号和名称。</summary>
        internal class Choice
        {
            public string Id, Name;
            public Choice(string id, string name) { Id = id; Name = name; }
            /// <summary>
            /// ToString gives the combo box the text it displays.
            /// </summary>
            public override string ToString() { return Name; }
        }
    }
}
