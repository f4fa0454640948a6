/*
 * Search dialog that fills ListItems when OK is clicked. The first scope searches all items
 * through SearchItems. The second scope, added by SetSelectedCategory, loads that category's items
 * and keeps those whose title contains the keyword.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GalveVan.Logic.Category;
using GalveVan.Logic.Items;
using GalveVan.UI.Comm;

namespace GalveVan.UI.Forms
{
    /// <summary>高级搜索：在选定的分类或全部商品中按标题关键词查找。</summary>
    public class Search : DialogForm
    {
        public List<Item> ListItems = new List<Item>();
        public TextBox keyword = new TextBox();
        public ComboBox scope = new ComboBox();
        private NodeTag category;

        public Search()
            : base("搜索商品", 360, 110)
        {
            Label k = new Label(), s = new Label();
            k.Text = "关键词：";
            s.Text = "范围：";
            k.SetBounds(12, 12, 70, 20);
            s.SetBounds(12, 42, 70, 20);
            keyword.SetBounds(84, 10, 264, 22);
            scope.SetBounds(84, 40, 264, 22);
            scope.DropDownStyle = ComboBoxStyle.DropDownList;
            scope.Items.Add("全部商品");
            scope.SelectedIndex = 0;
            Controls.AddRange(new Control[] { k, s, keyword, scope });
            ok.Text = "搜索";
            ok.Click += delegate { Find(); };
        }

        public void SetSelectedCategory(NodeTag tag)
        {
            category = tag;
            scope.Items.Add(tag.Name);
            // Index 1 is the entry just added, so the category becomes the default scope. Find
            // needs this call before scope 1 can be used.
            scope.SelectedIndex = 1;
        }

        private void Find()
        {
            StructItemSearch criteria = new StructItemSearch();
            criteria.key = keyword.Text.Trim();
            if (scope.SelectedIndex == 0)
            {
                ListItems = new Item().SearchItems(criteria);
                return;
            }
            List<Item> all = new Item().SelectItemsByCatID(category.LCID, category.DetailType);
            // Contains is case-sensitive, and an empty keyword keeps every item in the category.
            ListItems = all.FindAll(delegate(Item i) { return i.item_name.Value.Contains(criteria.key); });
        }
    }
}
