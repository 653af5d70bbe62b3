/*
 * Describes one grid column: bound field, header text, column type, read-only flag and width,
 * which stays NaN until set.
 */
namespace JALTEVIK.ViewModels.Utilities
{
    public class Column
    {
        public string FieldName { get; set; }
        public string Header { get; set; }
        public ColumnType Settings { get; set; }
        public double Width { get { return _width; } set { _width = value; } }
        public bool IsReadOnly { get; set; }

        private double _width = double.NaN;

    }
}
