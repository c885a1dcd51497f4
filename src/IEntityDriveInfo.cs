/*
 * Base for DriveInfo, whose ulong VolumeSerialNumber property hides this int field.
 */
namespace DataBaseHandler {
    public class IEntityDriveInfo {
        public int VolumeSerialNumber;
    }
}
