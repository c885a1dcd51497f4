namespace DataBaseHandler {
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// Columns are read back by position in EventInfoRepository, so property order here does not
    /// govern the reads; the CREATE TABLE column order does.
    /// </summary>
    [Table("EventInfoTable")]
    public class EventInfo : IEntityEventInfo {
        [Required]
        new public string EventId { get; set; }
        [Required]
        public string EventName { get; set; }
        /// <summary>
        /// Times are stored as INT columns and read back through GetInt64 and a cast, so values
        /// above long.MaxValue come back unchanged bit for bit.
        /// </summary>
        public ulong StartTime { get; set; }
        public ulong EndTime { get; set; }
        [Required]
        public int IsRecurrent { get; set; }
        /// <summary>
        /// May be null, as for an event without recurrence; reads give a stored NULL back as null.
        /// </summary>
        public string RecurrenceRule { get; set; }
        [Required]
        public int IsChildOccurrence { get; set; }
        public string RecurrenceId { get; set; }
        public ulong OriginalStartTime { get; set; }
        [Required]
        public int IsCancelled { get; set; }
    }
}
