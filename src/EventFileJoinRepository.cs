/*
 * Keeps links between events and files in EventFileJoinTable, each row pairing a file, identified
 * by reference number and volume serial number, with an event id. The table has no primary key, so
 * the same triple can be stored more than once. Delete and Update act on every row that matches
 * all three values. Connections, error logging and the -1/0 return convention work as in the other
 * repositories of this namespace.
 */
namespace DataBaseHandler {
    using Utils.Logger;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;

    public class EventFileJoinRepository : IRepositoryEventFileJoin<EventFileJoin> {
        public string Table { get; }

        public EventFileJoinRepository() {
            Table = @"EventFileJoinTable";
        }

        public int CreateTable() {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // The readers depend on this order: FileReferenceNumber 0,
                        // VolumeSerialNumber 1, EventId 2.
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS " + Table + @" ( FileReferenceNumber INT, VolumeSerialNumber INT, EventId TEXT);";
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                        ret = 0;
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "CreateTable");
            }
            return ret;
        }

        public IEnumerable<EventFileJoin> List => null;

        public int Add(EventFileJoin entity) {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // This is a plain INSERT with no key constraint, so adding a link that
                        // already exists adds a second identical row rather than failing.
                        cmd.CommandText = "INSERT INTO " + Table + " (FileReferenceNumber, VolumeSerialNumber, EventId) Values($field1, $field2, $field3)";
                        cmd.Parameters.Add("$field1", DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        // EventId is bound as text, the same type as the key column of
                        // EventInfoTable.
                        cmd.Parameters.Add("$field3", DbType.String, 255).Value = entity.EventId;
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

        public int Delete(EventFileJoin entity) {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // All three columns must match, so a row with an equal EventId but a
                        // different file stays in place, and duplicate rows are all removed
                        // together.
                        cmd.CommandText = "DELETE FROM " + Table + " WHERE FileReferenceNumber = $field1 AND VolumeSerialNumber = $field2 AND EventId = $field3";
                        cmd.Parameters.Add("$field1", DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        cmd.Parameters.Add("$field3", DbType.String, 255).Value = entity.EventId;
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

        /// <summary>
        /// entity selects the rows by its old values and newValueEntity supplies their
        /// replacements, so any of the three columns can change, including the file identity.
        /// </summary>
        public int Update(EventFileJoin entity, EventFileJoin newValueEntity) {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // Parameters 1 to 3 carry the new values and 4 to 6 the match; swapping
                        // the two entities would rewrite the wrong rows.
                        cmd.CommandText = "UPDATE " + Table + " SET FileReferenceNumber = $field1, VolumeSerialNumber = $field2, EventId = $field3 WHERE FileReferenceNumber = $field4 AND VolumeSerialNumber = $field5 AND EventId = $field6";
                        cmd.Parameters.Add("$field1", DbType.UInt64, 64).Value = newValueEntity.FileReferenceNumber;
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = newValueEntity.VolumeSerialNumber;
                        cmd.Parameters.Add("$field3", DbType.String, 255).Value = newValueEntity.EventId;
                        cmd.Parameters.Add("$field4", DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        cmd.Parameters.Add("$field5", DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        cmd.Parameters.Add("$field6", DbType.String, 255).Value = entity.EventId;
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                        // Returns 0 even if no row matched.
                        ret = 0;
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "Update");
            }
            return ret;
        }

        public List<EventFileJoin> FindAll() {
            List<EventFileJoin> entityList = new List<EventFileJoin>();
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString(true))) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        cmd.CommandText = "SELECT * FROM " + Table;
                        // A read-only connection is enough here; with no filter or ORDER BY, the
                        // list holds every link in an order SQLite does not specify.
                        using var r = cmd.ExecuteReader();
                        while (r.Read()) {
                            EventFileJoin entity = new EventFileJoin();
                            // Both 64-bit numbers are cast back from signed storage to ulong,
                            // which keeps their bit pattern.
                            entity.FileReferenceNumber = (ulong)r.GetInt64(0);
                            entity.VolumeSerialNumber = (ulong)r.GetInt64(1);
                            entity.EventId = r.GetString(2);
                            entityList.Add(entity);
                        }
                        r.Close();
                        cnn.Close();
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "FindAll");
            }
            // Empty when there are no links or the read failed; links read before a failure are
            // kept.
            return entityList;
        }
    }
}
