namespace API
{
    /// <summary>
    /// The protocol a device speaks; each value is the id of its vendors row.
    /// </summary>
    public enum Vendor : long
    {
        Generic = 1
    }
}
