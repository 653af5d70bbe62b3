namespace JALTEVIK.BusinessLogic.Archive.ManualRecordController
{
    /// <summary>
    /// The live view's manual recording goes through it (handed on to each cell; the live-view
    /// issue gives it the members the cells use).
    /// </summary>
    public class ManualRecordControllerManager
    {
    }
}
