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
