/*
 * Holds a tag name with a file's reference and volume serial numbers.
 */
namespace DataBaseHandler {
    public class IEntityTagFileJoin {
        public string TagName;
        public ulong FileReferenceNumber;
        public ulong VolumeSerialNumber;
    }
}
