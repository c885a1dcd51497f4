/*
 * Holds a file's reference number and volume serial number as public fields.
 */
namespace DataBaseHandler {
    public class IEntityFileInfo {
        public ulong FileReferenceNumber;
        public ulong VolumeSerialNumber;
    }
}
