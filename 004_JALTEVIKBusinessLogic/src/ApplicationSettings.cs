namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Program-wide switches.
    /// </summary>
    public static class ApplicationSettings
    {
        /// <summary>
        /// Integration clients and their events are offered only when this is on.
        /// </summary>
        public static bool EnableIntegration { get; set; }

        /// <summary>
        /// The UDP port on 127.0.0.1 where the devices answer a network search.
        /// </summary>
        public static int DeviceSearchPort { get; set; } = 37020;
    }
}
