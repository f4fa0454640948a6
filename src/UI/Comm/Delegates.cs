/*
 * Declares the callback signatures that views use to report chosen categories, chosen items,
 * refreshes and item updates, and INetCtrl for asking whether a transfer has finished.
 */
using GalveVan.Logic.Category;
using GalveVan.Logic.Items;

namespace GalveVan.UI.Comm
{
    public delegate void CategoryChosenHandler(NodeTag tag, bool refreshItemDetail);
    public delegate void ItemChosenHandler(Item item);
    public delegate void TreeRefreshHandler();
    public delegate void ItemUpdateEventHandler(object sender, Item item, Action action);

    /// <summary>网络与文件传输对话框：传输未完成时关闭主窗口会先询问。</summary>
    public interface INetCtrl
    {
        bool IsTransferComplete();
    }
}
