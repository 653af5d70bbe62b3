namespace API
{
    /// <summary>
    /// The kind of event a record was made for (the filter of records by event kind).
    /// </summary>
    public enum RecordEventType
    {
        AlarmInput,
        MotionDetection
    }
}
