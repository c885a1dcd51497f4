/*
 * Maps one drive row of DriveInfoTable; VolumeSerialNumber is the key, declared with new so its
 * ulong property hides the inherited int field.
 */
namespace DataBaseHandler {
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("DriveInfoTable")]
    public class DriveInfo : IEntityDriveInfo {
        public ulong Reason { get; set; }
        [Required]
        new public ulong VolumeSerialNumber { get; set; }
        [Required]
        public string DriveLetter { get; set; }
        [Required]
        public int IsRemovable { get; set; }
        [Required]
        public int IsInserted { get; set; }
    }
}
