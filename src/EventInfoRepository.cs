/*
 * Persists events in EventInfoTable, keyed by a text EventId, with start, end and original start
 * times, recurrence data and integer flags. Writes use read-write connections and lookups use
 * read-only ones, each opened per call from DataBaseManager.ConnectionString, which also creates
 * the database file when it is missing. CreateTable has to succeed before Add, Update, Delete or
 * the finders can reach the table. Every method swallows exceptions after logging them through
 * ETWLogger, so callers learn of a failure only from a -1 result, a default entity or a short
 * list.
 */
namespace DataBaseHandler {
    using Utils.Logger;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;

    public class EventInfoRepository : IRepositoryEventInfo<EventInfo> {
        public string Table { get; }

        public EventInfoRepository() {
            Table = @"EventInfoTable";
        }

        public int CreateTable() {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // The SELECT * readers use this column order by index, from EventId at 0
                        // to IsCancelled at 9, so adding or moving a column means changing both
                        // finders. Only EventId has a key constraint, so it is the one column kept
                        // unique.
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS " + Table + @" ( EventId TEXT PRIMARY KEY, EventName TEXT, StartTime INT, EndTime INT, IsRecurrent INT, RecurrenceRule TEXT, IsChildOccurrence INT, RecurrenceId TEXT, OriginalStartTime INT, IsCancelled INT);";
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                        // Returns 0 once the statement runs and -1 if it threw; because of IF NOT
                        // EXISTS, repeated calls succeed and leave an existing table unchanged.
                        ret = 0;
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "CreateTable");
            }
            return ret;
        }

        public IEnumerable<EventInfo> List => null;

        public int Add(EventInfo entity) {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // Unlike the drive repository, this is a plain INSERT, so an EventId that
                        // is already stored violates the primary key; the exception is logged and
                        // Add returns -1 without touching the existing row.
                        cmd.CommandText = "INSERT INTO " + Table + " (EventId, EventName, StartTime, EndTime, IsRecurrent, RecurrenceRule, IsChildOccurrence, RecurrenceId, OriginalStartTime, IsCancelled) Values($field1, $field2, $field3, $field4, $field5, $field6, $field7, $field8, $field9, $field10)";
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.EventId;
                        cmd.Parameters.Add("$field2", DbType.String, 255).Value = entity.EventName;
                        cmd.Parameters.Add("$field3", DbType.UInt64, 64).Value = entity.StartTime;
                        cmd.Parameters.Add("$field4", DbType.UInt64, 64).Value = entity.EndTime;
                        // The flags are plain ints with no range check here, so any int value
                        // given for IsRecurrent, IsChildOccurrence or IsCancelled is stored as is.
                        cmd.Parameters.Add("$field5", DbType.Int32, 32).Value = entity.IsRecurrent;
                        cmd.Parameters.Add("$field6", DbType.String, 255).Value = entity.RecurrenceRule;
                        cmd.Parameters.Add("$field7", DbType.Int32, 32).Value = entity.IsChildOccurrence;
                        cmd.Parameters.Add("$field8", DbType.String, 255).Value = entity.RecurrenceId;
                        // OriginalStartTime is always written, so an event that is not a child
                        // occurrence stores whatever value the entity holds, 0 by default.
                        cmd.Parameters.Add("$field9", DbType.UInt64, 64).Value = entity.OriginalStartTime;
                        cmd.Parameters.Add("$field10", DbType.Int32, 32).Value = entity.IsCancelled;
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                        ret = 0;
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "Add");
            }
            return ret;
        }

        public int Delete(EventInfo entity) {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // Only EventId is used for the match; the other fields of entity are
                        // ignored, and an id with no row still gives 0.
                        cmd.CommandText = "DELETE FROM " + Table + " WHERE EventId = $field1";
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.EventId;
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                        ret = 0;
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "Delete");
            }
            return ret;
        }

        public int Update(EventInfo entity) {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // $field1 both sets EventId and selects the row, so the key cannot change;
                        // renaming an event needs Delete followed by Add. Every other column is
                        // overwritten, so the entity must carry its full current state, not only
                        // the changed fields.
                        cmd.CommandText = "UPDATE " + Table + " SET EventId = $field1, EventName = $field2, StartTime = $field3, EndTime = $field4, IsRecurrent = $field5, RecurrenceRule = $field6, IsChildOccurrence = $field7, RecurrenceId = $field8, OriginalStartTime = $field9, IsCancelled = $field10 WHERE EventId = $field1";
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.EventId;
                        cmd.Parameters.Add("$field2", DbType.String, 255).Value = entity.EventName;
                        cmd.Parameters.Add("$field3", DbType.UInt64, 64).Value = entity.StartTime;
                        cmd.Parameters.Add("$field4", DbType.UInt64, 64).Value = entity.EndTime;
                        cmd.Parameters.Add("$field5", DbType.Int32, 32).Value = entity.IsRecurrent;
                        cmd.Parameters.Add("$field6", DbType.String, 255).Value = entity.RecurrenceRule;
                        cmd.Parameters.Add("$field7", DbType.Int32, 32).Value = entity.IsChildOccurrence;
                        cmd.Parameters.Add("$field8", DbType.String, 255).Value = entity.RecurrenceId;
                        cmd.Parameters.Add("$field9", DbType.UInt64, 64).Value = entity.OriginalStartTime;
                        cmd.Parameters.Add("$field10", DbType.Int32, 32).Value = entity.IsCancelled;
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                        // Returns 0 even when no event had this id, because the affected count
                        // from ExecuteNonQuery is not checked.
                        ret = 0;
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "Update");
            }
            return ret;
        }

        public EventInfo FindById(string eventId) {
            // Returned unchanged when no row matches or the query throws, so a miss yields an
            // EventInfo with default values instead of null.
            EventInfo entity = new EventInfo();
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString(true))) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        cmd.CommandText = "SELECT * FROM " + Table + " WHERE EventId = $field1";
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = eventId;
                        using var r = cmd.ExecuteReader();
                        // EventId is the primary key, so this loop runs at most once.
                        while (r.Read()) {
                            entity.EventId = r.GetString(0);
                            entity.EventName = r.GetString(1);
                            entity.StartTime = (ulong)r.GetInt64(2);
                            entity.EndTime = (ulong)r.GetInt64(3);
                            entity.IsRecurrent = r.GetInt32(4);
                            // RecurrenceRule and RecurrenceId are nullable in the schema; a NULL
                            // is read back as null.
                            entity.RecurrenceRule = r.IsDBNull(5) ? null : r.GetString(5);
                            entity.IsChildOccurrence = r.GetInt32(6);
                            entity.RecurrenceId = r.IsDBNull(7) ? null : r.GetString(7);
                            entity.OriginalStartTime = (ulong)r.GetInt64(8);
                            entity.IsCancelled = r.GetInt32(9);
                        }
                        r.Close();
                        cnn.Close();
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "FindById");
            }
            // When no row matched, EventId is still null here, which lets a caller tell a miss
            // from a stored event.
            return entity;
        }

        public List<EventInfo> FindAll() {
            List<EventInfo> entityList = new List<EventInfo>();
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString(true))) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        cmd.CommandText = "SELECT * FROM " + Table;
                        // There is no WHERE clause or ORDER BY, so every event comes back in an
                        // order SQLite does not specify.
                        using var r = cmd.ExecuteReader();
                        // A NULL RecurrenceRule or RecurrenceId is read back as null, as in
                        // FindById.
                        while (r.Read()) {
                            // A new EventInfo for each row keeps the list entries independent.
                            EventInfo entity = new EventInfo();
                            entity.EventId = r.GetString(0);
                            entity.EventName = r.GetString(1);
                            entity.StartTime = (ulong)r.GetInt64(2);
                            entity.EndTime = (ulong)r.GetInt64(3);
                            entity.IsRecurrent = r.GetInt32(4);
                            entity.RecurrenceRule = r.IsDBNull(5) ? null : r.GetString(5);
                            entity.IsChildOccurrence = r.GetInt32(6);
                            entity.RecurrenceId = r.IsDBNull(7) ? null : r.GetString(7);
                            entity.OriginalStartTime = (ulong)r.GetInt64(8);
                            entity.IsCancelled = r.GetInt32(9);
                            entityList.Add(entity);
                        }
                        r.Close();
                        cnn.Close();
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "FindAll");
            }
            // Empty when the table holds no events or the query failed; events read before a
            // failure remain in the list.
            return entityList;
        }
    }
}
