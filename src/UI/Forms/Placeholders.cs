using System;
using System.Windows.Forms;
using GalveVan.UI.Comm;

namespace GalveVan.UI.Forms
{
    public class DownloadForm : TransferForm { public DownloadForm() : base("下载商品") { throw new NotImplementedException(); } }
    public class UploadForm : TransferForm { public UploadForm() : base("上传商品") { throw new NotImplementedException(); } }
    public class StoreSyncProgress : TransferForm { public StoreSyncProgress() : base("同步店铺") { throw new NotImplementedException(); } }
    public class CommoditySyncProgress : TransferForm { public CommoditySyncProgress(int catId, int rootId, string key) : base("下载商品") { throw new NotImplementedException(); } }
    public class Importcsv : TransferForm { public DialogResult ImportcsvDialogResult; public Importcsv() : base("导入") { throw new NotImplementedException(); } }
    public class Exportcsv : TransferForm { public Exportcsv() : base("备份") { throw new NotImplementedException(); } }
    public class CreateTemplate : TransferForm { public CreateTemplate() : base("导入模板") { throw new NotImplementedException(); } }
}
namespace GalveVan.UI.ImportAndExport
{
    public class ImportTaoBaocsv : GalveVan.UI.Forms.Importcsv { }
}
namespace GalveVan.UI.Classes
{
    public class ClassesSyncProgress : TransferForm { public ClassesSyncProgress() : base("同步类目") { throw new NotImplementedException(); } }
}
namespace GalveVan.UI.DataGridUI
{
    public class DataGridUI : DataGridView
    {
        public int[] NewValueColumIndex;
        public string[] Headers;
        public string[] DisplayFields;
        public object BackgroundData;
        public Sorter MySorter = new Sorter();
    }
    public class Sorter { public System.Collections.Generic.List<int> IntColumnList = new System.Collections.Generic.List<int>(); }
}
namespace GalveVan.UI.Batch
{
    public class BatchHostWindow : Form
    {
        public Logic.Items.ItemProperty ModifyPanel;
        public string icid_for_xb;
        public GalveVan.UI.DataGridUI.DataGridUI itemListView = new GalveVan.UI.DataGridUI.DataGridUI();
        public BatchHostWindow() { throw new NotImplementedException(); }
    }
}
