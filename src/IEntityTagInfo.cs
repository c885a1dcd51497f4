/*
 * Holds a tag name as a single public field.
 */
namespace DataBaseHandler {
    public class IEntityTagInfo {
        public string TagName;
    }
}
