namespace JALTEVIK.BusinessLogic.SystemMaintenance.Enums
{
    /// <summary>window_properties.window_type_id.</summary>
    public enum WindowType
    {
        MainWindow,
        NewWindow
    }
}
