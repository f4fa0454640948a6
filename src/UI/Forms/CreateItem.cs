/*
 * Wraps an ItemDetail panel in a dialog for creating or editing an item. OK only triggers the
 * panel's Save, which validates the input and raises its update event; when validation fails, no
 * event comes and the dialog stays open. A new item gets its catalog type chosen and closes the
 * dialog with OK. An edit is forwarded through ItemUpdateHandler and does not close the dialog.
 */
using System.Windows.Forms;
using GalveVan.Logic.Category;
using GalveVan.Logic.Items;
using GalveVan.UI.Comm;
using GalveVan.UI.Items;

namespace GalveVan.UI.Forms
{
    /// <summary>
    /// 新建或编辑商品：与商品面板相同的字段和检查。新商品在“确定”后以 OK 关闭并由 Item 取出；
    /// 编辑已有商品时“确定”发出 ItemUpdateHandler。
    /// </summary>
    public class CreateItem : DialogForm
    {
        public event ItemUpdateEventHandler ItemUpdateHandler;
        public bool IsTemplate;
        public CateLogType Logtype = CateLogType.UNKNOWN;
        public ItemDetail detail = new ItemDetail();

        public CreateItem()
            : base("新建商品", 840, 350)
        {
            detail.SetBounds(8, 8, 824, 300);
            detail.button_save_basic_info.Visible = false;
            detail.SetItem(new Item());
            Controls.Add(detail);
            // None keeps the dialog open on click, so a failed validation does not close it.
            ok.DialogResult = DialogResult.None;
            ok.Click += delegate { detail.Save(); };
            detail.ItemUpdateHandler += delegate(object sender, Item item, Action action)
            {
                if (action == Action.修改)
                {
                    if (ItemUpdateHandler != null) ItemUpdateHandler(this, item, action);
                    return;
                }
                // Template wins, then the shelf choice if it is shown, then Logtype.
                item.catelogtype = IsTemplate ? CateLogType.TEMPLATE : detail.ShelfDecision != CateLogType.UNKNOWN ? detail.ShelfDecision : Logtype;
                DialogResult = DialogResult.OK;
            };
        }

        public bool ShowShelfDecisionControls
        {
            set { detail.ShowShelfDecisionControls(value); }
        }

        /// <summary>预先选定的店铺分类。</summary>
        public Category Cat
        {
            set
            {
                // SetItem runs again so the shop category list shows this category when it is a
                // shop one.
                detail.Item.Item_Cats.Add(value);
                detail.SetItem(detail.Item);
            }
        }

        public Item Item
        {
            get { return detail.Item; }
        }

        /// <summary>编辑已有的商品（或以模板的内容新建）。</summary>
        public void SetItem(Item item)
        {
            Text = item.loc_id == 0 ? "新建商品" : "编辑商品";
            detail.SetItem(item);
        }
    }
}
