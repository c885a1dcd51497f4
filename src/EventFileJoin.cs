/*
 * Maps one event-to-file link row of EventFileJoinTable; all three properties use new to hide the
 * same-named fields inherited from IEntityEventFileJoin.
 */
namespace DataBaseHandler {
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("EventFileJoinTable")]
    public class EventFileJoin : IEntityEventFileJoin {
        [Required]
        new public ulong FileReferenceNumber { get; set; }
        [Required]
        new public ulong VolumeSerialNumber { get; set; }
        [Required]
        new public string EventId { get; set; }
    }
}
