namespace JALTEVIK.ViewModels.Utilities
{
    /// <summary>
    /// Byte-backed column kinds for grid editors; the values are fixed from 0 to 5.
    /// </summary>
    public enum ColumnType : byte
    {
        /// <summary>
        /// Default column - text column
        /// </summary>
        Default = 0,

        /// <summary>
        /// Column for combobox
        /// </summary>
        Combo = 1,

        /// <summary>
        /// Column for checkbox
        /// </summary>
        CheckBox = 2,

        /// <summary>
        /// Column for spinEdit
        /// </summary>
        SpinEdit = 3,

        /// <summary>
        /// Column for DateTime
        /// </summary>
        Date = 4,

        /// <summary>
        /// Column for Time
        /// </summary>
        Time = 5
    }
}
