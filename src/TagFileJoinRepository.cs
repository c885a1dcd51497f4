/*
 * Stores links between tag names and files in a SQLite table and reads them back, where each file
 * is identified by a file reference number plus a volume serial number. Every method opens its own
 * connection, runs one parameterized statement and disposes it, so calls share nothing but the
 * table name. CreateTable and writes pass false to ConnectionString, and FindAll passes true.
 * Writes return 0 once the statement ran and -1 after a caught and logged exception, and they can
 * only succeed once the table exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Data.SQLite;

using Utils.Logger;

namespace DataBaseHandler
{
    [SuppressMessage("Style", "IDE0008:Use explicit type", Justification = "<Preview>")]
    [SuppressMessage("", "CA1303", Justification = "<Preview>")]
    public class TagFileJoinRepository : IRepositoryTagFileJoin<TagFileJoin>
    {
        /// <summary>
        /// A get-only property set only in the constructor, so every SQL string built by
        /// concatenation below names TagFileJoinTable, the name on TagFileJoin's Table attribute.
        /// </summary>
        public string Table { get; }
        public TagFileJoinRepository()
        {
            this.Table = "TagFileJoinTable";
        }
        /// <summary>
        /// IF NOT EXISTS lets repeated calls return 0 without touching existing rows. The columns
        /// have no key or unique constraint, so the same tag-file triple can be stored more than
        /// once.
        /// </summary>
        public int CreateTable()
        {
            int result = -1;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS " + Table + " ( TagName TEXT,  FileReferenceNumber INT, VolumeSerialNumber INT);";
                        cmd.ExecuteNonQuery();
                        conn.Close();
                        result = 0;
                    }
                }
            }
            catch (Exception e)
            {
                ETWLogger.Instance.LogException(e, "CreateTable");
            }
            return result;
        }
        /// <summary>
        /// Returns null rather than any rows; FindAll is the member that reads the table.
        /// </summary>
        public IEnumerable<TagFileJoin> List { get { return null; } }
        /// <summary>
        /// Inserts one row from the entity's three properties without checking for an identical
        /// row, so adding the same link twice stores two rows and returns 0 both times.
        /// </summary>
        public int Add(TagFileJoin entity)
        {
            int result = -1;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "INSERT INTO " + Table + " (TagName, FileReferenceNumber, VolumeSerialNumber) Values($field1, $field2, $field3)";
                        // Append Parameters
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.TagName;
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        cmd.Parameters.Add("$field3", DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        cmd.ExecuteNonQuery();
                        conn.Close();
                        // Reached only after ExecuteNonQuery returned; any exception earlier skips
                        // this and leaves the -1 set above.
                        result = 0;
                    }
                }
            }
            catch (Exception e)
            {
                ETWLogger.Instance.LogException(e, "Add");
            }
            return result;
        }
        /// <summary>
        /// Removes every row whose three columns all equal the entity's values, duplicates
        /// included. The affected-row count is discarded, so deleting a link that does not exist
        /// still returns 0.
        /// </summary>
        public int Delete(TagFileJoin entity)
        {
            int result = -1;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "DELETE FROM " + Table + " WHERE TagName = $field1 AND FileReferenceNumber = $field2 AND VolumeSerialNumber = $field3";
                        // Append Parameters
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.TagName;
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        cmd.Parameters.Add("$field3", DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        cmd.ExecuteNonQuery();
                        conn.Close();
                        result = 0;
                    }
                }
            }
            catch (Exception e)
            {
                ETWLogger.Instance.LogException(e, "Delete");
            }
            return result;
        }
        /// <summary>
        /// Rewrites every row matching the old triple in entity with the values from
        /// newValueEntity; $field1 to $field3 carry the new values and $field4 to $field6 the old
        /// ones. Example: entity (work, 5, 7) and newValueEntity (home, 5, 7) retag file 5 on
        /// volume 7 from work to home. It returns 0 even when no row matched.
        /// </summary>
        public int Update(TagFileJoin entity, TagFileJoin newValueEntity)
        {
            int result = -1;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "UPDATE " + Table + " SET TagName = $field1, FileReferenceNumber = $field2, VolumeSerialNumber = $field3 WHERE TagName = $field4 AND FileReferenceNumber = $field5 AND VolumeSerialNumber = $field6";
                        // Append Parameters
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = newValueEntity.TagName;
                        cmd.Parameters.Add("$field2", DbType.UInt64, 64).Value = newValueEntity.FileReferenceNumber;
                        cmd.Parameters.Add("$field3", DbType.UInt64, 64).Value = newValueEntity.VolumeSerialNumber;
                        cmd.Parameters.Add("$field4", DbType.String, 255).Value = entity.TagName;
                        cmd.Parameters.Add("$field5", DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        cmd.Parameters.Add("$field6", DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        cmd.ExecuteNonQuery();
                        conn.Close();
                        result = 0;
                    }
                }
            }
            catch (Exception e)
            {
                ETWLogger.Instance.LogException(e, "Update");
            }
            return result;
        }
        /// <summary>
        /// Builds one TagFileJoin per row, in no specified order since the query has no ORDER BY.
        /// An empty table gives an empty list; after a caught exception the rows read so far are
        /// returned.
        /// </summary>
        public List<TagFileJoin> FindAll()
        {
            List<TagFileJoin> result = new List<TagFileJoin>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        // SELECT * relies on the column order from CreateTable: 0 is TagName, 1
                        // FileReferenceNumber and 2 VolumeSerialNumber.
                        cmd.CommandText = "SELECT * FROM " + Table;
                        using SQLiteDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            TagFileJoin join = new TagFileJoin();
                            join.TagName = rdr.GetString(0);
                            // The column is read as a signed 64-bit value and cast to ulong. In an
                            // unchecked context the cast keeps the bit pattern, so a stored -1
                            // comes back as 18446744073709551615.
                            join.FileReferenceNumber = (ulong)rdr.GetInt64(1);
                            join.VolumeSerialNumber = (ulong)rdr.GetInt64(2);
                            result.Add(join);
                        }
                        rdr.Close();
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                ETWLogger.Instance.LogException(e, "FindAll");
            }
            return result;
        }
    }
}
