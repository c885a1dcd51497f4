/*
 * Base fields for EventFileJoin, which redeclares all three as properties with new.
 */
namespace DataBaseHandler {
    public class IEntityEventFileJoin {
        public ulong FileReferenceNumber;
        public ulong VolumeSerialNumber;
        public string EventId;
    }
}
