/*
 * Base for EventInfo, whose EventId property hides this public field.
 */
namespace DataBaseHandler {
    public class IEntityEventInfo {
        public string EventId;
    }
}
