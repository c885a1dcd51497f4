/*
 * Keeps tag definitions, each a name and a color, in a SQLite table keyed by name, and reads them
 * back. Each method opens its own connection, runs one parameterized statement and disposes it,
 * sharing only the table name with the others. CreateTable and writes pass false to
 * ConnectionString, and reads pass true. Writes return 0 when the statement ran and -1 after
 * logging a caught exception.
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
    public class TagInfoRepository : IRepositoryTagInfo<TagInfo>
    {
        /// <summary>
        /// Set only in the constructor, so the concatenated SQL always targets TagInfoTable, the
        /// name on TagInfo's Table attribute.
        /// </summary>
        public string Table { get; }
        public TagInfoRepository()
        {
            this.Table = "TagInfoTable";
        }
        /// <summary>
        /// IF NOT EXISTS leaves existing rows untouched on repeated calls. TagName is the primary
        /// key, so each name occurs at most once.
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
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS " + Table + " ( TagName TEXT PRIMARY KEY, TagColor TEXT);";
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
        /// Returns null, not the stored tags; FindAll reads them.
        /// </summary>
        public IEnumerable<TagInfo> List { get { return null; } }
        /// <summary>
        /// Inserts a new tag. Adding a name already present violates the primary key, so SQLite
        /// raises a constraint error, the catch logs it and -1 is returned with the existing row
        /// unchanged.
        /// </summary>
        public int Add(TagInfo entity)
        {
            int result = -1;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "INSERT INTO " + Table + " (TagName, TagColor) Values($field1,$field2)";
                        // Append Parameters
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.TagName;
                        cmd.Parameters.Add("$field2", DbType.String, 255).Value = entity.TagColor;
                        cmd.ExecuteNonQuery();
                        conn.Close();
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
        /// Deletes the row whose TagName equals the entity's and ignores TagColor. It returns 0
        /// whether or not such a row existed, because the affected-row count is discarded.
        /// </summary>
        public int Delete(TagInfo entity)
        {
            int result = -1;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "DELETE FROM " + Table + " WHERE TagName = $field1";
                        // Append Parameters
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.TagName;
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
        /// The same $field1 appears in SET and WHERE, so the row is found by name and keeps that
        /// name, and only TagColor can change. Example: entity (urgent, red) applied to a stored
        /// (urgent, blue) leaves (urgent, red). An unknown name updates nothing and still returns
        /// 0.
        /// </summary>
        public int Update(TagInfo entity)
        {
            int result = -1;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "UPDATE " + Table + " SET TagName = $field1, TagColor = $field2 WHERE TagName = $field1";
                        // Append Parameters
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = entity.TagName;
                        cmd.Parameters.Add("$field2", DbType.String, 255).Value = entity.TagColor;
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
        /// Returns a new TagInfo filled from the matching row. If no row matches, both properties
        /// stay null, so a null TagName marks a miss. The primary key allows at most one row, so
        /// the loop assigns at most once. After a caught exception it returns whatever was assigned
        /// before the exception.
        /// </summary>
        public TagInfo FindById(string tagName)
        {
            TagInfo result = new TagInfo();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        // SELECT * depends on the column order CreateTable declares: 0 is TagName
                        // and 1 is TagColor.
                        cmd.CommandText = "SELECT * FROM " + Table + " WHERE TagName = $field1";
                        cmd.Parameters.Add("$field1", DbType.String, 255).Value = tagName;
                        using SQLiteDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            result.TagName = rdr.GetString(0);
                            result.TagColor = rdr.GetString(1);
                        }
                        rdr.Close();
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                ETWLogger.Instance.LogException(e, "FindById");
            }
            return result;
        }

        /// <summary>
        /// Builds one TagInfo per row, in no specified order since the query has no ORDER BY. An
        /// empty table yields an empty list; after a caught exception the tags read so far are
        /// returned.
        /// </summary>
        public List<TagInfo> FindAll()
        {
            List<TagInfo> result = new List<TagInfo>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = "SELECT * FROM " + Table;
                        using SQLiteDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            TagInfo tagInfo = new TagInfo();
                            tagInfo.TagName = rdr.GetString(0);
                            tagInfo.TagColor = rdr.GetString(1);
                            result.Add(tagInfo);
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
