/*
 * Flattened entity that joins log fields with the concrete, subtype and general event type names
 * as plain strings; it has no navigation properties.
 */
namespace JALTEVIK.Data
{
    using System;
    
    public partial class system_log_view
    {
        public long id { get; set; }
        public long event_concrete_type_id { get; set; }
        public System.DateTime datetime { get; set; }
        public string username { get; set; }
        public string device { get; set; }
        public string channel { get; set; }
        public string message { get; set; }
        public string concrete_name { get; set; }
        public string subtype_name { get; set; }
        public string general_name { get; set; }
    }
}
