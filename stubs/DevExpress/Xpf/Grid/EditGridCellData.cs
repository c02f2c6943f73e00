// Stand-in for the DevExpress MVVM/XAML surface used by the parts: the data of a grid or tree list cell, as a cell template selector gets it.
namespace DevExpress.Xpf.Grid
{
    public class EditGridCellData
    {
        public EditGridCellData(object row)
        {
            RowData = new RowData { Row = row };
        }

        public RowData RowData { get; }
    }

    public class RowData
    {
        /// <summary>
        /// The item the row shows.
        /// </summary>
        public object Row { get; set; }
    }
}
