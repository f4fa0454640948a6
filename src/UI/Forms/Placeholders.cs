using System;
using System.Windows.Forms;
using GalveVan.UI.Comm;

namespace GalveVan.UI.Forms
{
    public class Importcsv : TransferForm { public DialogResult ImportcsvDialogResult; public Importcsv() : base("导入") { throw new NotImplementedException(); } }
    public class Exportcsv : TransferForm { public Exportcsv() : base("备份") { throw new NotImplementedException(); } }
    public class CreateTemplate : TransferForm { public CreateTemplate() : base("导入模板") { throw new NotImplementedException(); } }
}
namespace GalveVan.UI.ImportAndExport
{
    public class ImportTaoBaocsv : GalveVan.UI.Forms.Importcsv { }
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
