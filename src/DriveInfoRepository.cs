/*
 * Stores drive records in DriveInfoTable of the shared SQLite file, one row per volume serial
 * number. Each method opens its own connection from DataBaseManager.ConnectionString, which also
 * creates the database file when it is missing. Writes use a read-write connection, and FindById
 * and FindAll use a read-only one. CreateTable has to run before the other methods can find the
 * table. Every method catches any exception, logs it through ETWLogger with the method name and
 * reports failure by its return value instead of throwing.
 */
namespace DataBaseHandler {
    using Utils.Logger;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;

    public class DriveInfoRepository : IRepositoryDriveInfo<DriveInfo> {
        public string Table { get; }

        public DriveInfoRepository() {
            Table = @"DriveInfoTable";
        }

        public int CreateTable() {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // The column order here fixes the indices the SELECT * readers use:
                        // DriveLetter 0, VolumeSerialNumber 1, IsRemovable 2, IsInserted 3. IF NOT
                        // EXISTS lets the call repeat without error, and an existing table keeps
                        // its old schema.
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS " + Table + @" ( DriveLetter TEXT, VolumeSerialNumber INT PRIMARY KEY, IsRemovable INT, IsInserted INT);";
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                        // Returns 0 on success; ret stays -1 if opening or executing threw.
                        ret = 0;
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "CreateTable");
            }
            return ret;
        }

        public IEnumerable<DriveInfo> List => null;

        public int Add(DriveInfo entity) {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // Because VolumeSerialNumber is the primary key, adding a drive that is
                        // already stored replaces its whole row instead of failing, so Add also
                        // works as an upsert.
                        cmd.CommandText = "INSERT OR REPLACE INTO " + Table + " (DriveLetter, VolumeSerialNumber, IsRemovable, IsInserted) VALUES ($field1,$field2,$field3,$field4)";
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.DriveLetter;
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        cmd.Parameters.Add("$field3", DbType.Int32, 32).Value = entity.IsRemovable;
                        cmd.Parameters.Add("$field4", DbType.Int32, 32).Value = entity.IsInserted;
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

        public int Delete(DriveInfo entity) {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // Returns 0 even when no row had this serial number, since the affected
                        // count from ExecuteNonQuery is not checked.
                        cmd.CommandText = "DELETE FROM " + Table + " WHERE VolumeSerialNumber = $field2";
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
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

        public int Update(DriveInfo entity) {
            int ret = -1;
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString())) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        // The serial number only selects the row, so Update cannot change a
                        // drive's key; a missing row leaves the table unchanged and still returns
                        // 0.
                        cmd.CommandText = "UPDATE " + Table + " SET DriveLetter = $field1, IsRemovable = $field3, IsInserted = $field4 WHERE VolumeSerialNumber = $field2";
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.DriveLetter;
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        cmd.Parameters.Add("$field3", DbType.Int32, 32).Value = entity.IsRemovable;
                        cmd.Parameters.Add("$field4", DbType.Int32, 32).Value = entity.IsInserted;
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                        ret = 0;
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "Update");
            }
            return ret;
        }

        public DriveInfo FindById(ulong volumeSerialNumber) {
            // Created before the query so that a serial number with no row, or a failure, yields a
            // DriveInfo with default field values rather than null.
            DriveInfo entity = new DriveInfo();
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString(true))) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        cmd.CommandText = "SELECT * FROM " + Table + " WHERE VolumeSerialNumber = $field2";
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = volumeSerialNumber;
                        using var r = cmd.ExecuteReader();
                        // The primary key lets at most one row match, and the loop copies it into
                        // entity.
                        while (r.Read()) {
                            entity.DriveLetter = r.GetString(0);
                            // The stored 64-bit integer is cast back to ulong in the default
                            // unchecked context, which keeps the bit pattern of serial numbers
                            // above long.MaxValue.
                            entity.VolumeSerialNumber = (ulong)r.GetInt64(1);
                            entity.IsRemovable = r.GetInt32(2);
                            entity.IsInserted = r.GetInt32(3);
                        }
                        r.Close();
                        cnn.Close();
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "FindById");
            }
            return entity;
        }

        public List<DriveInfo> FindAll() {
            List<DriveInfo> entityList = new List<DriveInfo>();
            try {
                using (var cnn = new SQLiteConnection(DataBaseManager.ConnectionString(true))) {
                    using (var cmd = cnn.CreateCommand()) {
                        cnn.Open();
                        cmd.CommandText = "SELECT * FROM " + Table;
                        using var r = cmd.ExecuteReader();
                        while (r.Read()) {
                            // A fresh object for each row, so each list entry is distinct.
                            DriveInfo entity = new DriveInfo();
                            entity.DriveLetter = r.GetString(0);
                            entity.VolumeSerialNumber = (ulong)r.GetInt64(1);
                            entity.IsRemovable = r.GetInt32(2);
                            entity.IsInserted = r.GetInt32(3);
                            entityList.Add(entity);
                        }
                        r.Close();
                        cnn.Close();
                    }
                }
            } catch (System.Exception ex) {
                ETWLogger.Instance.LogException(ex, "FindAll");
            }
            // Empty when the table has no rows or the query failed; rows read before a failure
            // stay in the list.
            return entityList;
        }
    }
}
