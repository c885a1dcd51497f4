/*
 * Stores and queries one SQLite row per file or folder, keyed by file reference number and volume
 * serial number, with the parent's numbers, a type code and three times. Every method opens its
 * own connection from DataBaseManager.ConnectionString, runs one statement or one transaction, and
 * closes it again. The reading methods pass true and the writing methods pass false, and no state
 * is shared between calls beyond the table name. CreateTable has to run before the rest, because
 * they assume the table exists and rely on its column order. Exceptions are caught, logged through
 * ETWLogger, and turned into -1, 0, an empty or partial list, or a default object instead of being
 * rethrown. Time filters compare LastAccessTime with DateTime.ToFileTime values, so stored times
 * must be on that scale for the day and paging queries to match.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Utils.Logger;

namespace DataBaseHandler
{
    /// <summary>
    /// Repository for handling all functions related to the FileInfoTable.
    /// </summary>
    public class FileInfoRepository : IRepositoryFileInfo<FileInfo>
    {
        /// <summary>
        /// Upper bound on the number of one-day windows FindDaysWithFilesList checks, counted from
        /// the first day it is given. The loop may also stop earlier, when it reaches tomorrow.
        /// </summary>
        private const int DisplayedDaysInCalendar       = 42;

        /// <summary>
        /// Name of the table.
        /// </summary>
        public string Table { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileInfoRepository"/> class.
        /// </summary>
        public FileInfoRepository()
        {
            // Every statement concatenates this name into its SQL text, because SQLite cannot bind
            // a table name as a parameter. It is fixed here and never taken from callers.
            Table = "FileInfoTable";
        }

        /// <summary>
        /// Creates the table.
        /// </summary>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates the result of the operation. 
        /// Returns 0 on success, else -1 on error.
        /// </returns>
        public int CreateTable()
        {
            // Stays -1 unless the statement completes. The catch leaves it untouched, so callers
            // see 0 for success and -1 for any exception.
            int returnValue = -1;

            try
            {
                // Each call opens a fresh connection and disposes it at the end of the using
                // block. Nothing stays open between calls, so the methods can be called
                // independently and in any order once the table exists.
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // IF NOT EXISTS makes repeated calls succeed without changing an existing
                        // table. The column order declared here is the order every SELECT * reader
                        // below relies on: index 0 is FileReferenceNumber and index 8 is
                        // LastAccessTime, so reordering columns means updating every reader. The
                        // composite primary key lets the same reference number exist once per
                        // volume. The foreign key ties each row to a DriveInfoTable row for its
                        // volume and declares a cascade on delete.
                        command.CommandText = "CREATE TABLE IF NOT EXISTS "
                            + Table
                            + " ( FileReferenceNumber INT, VolumeSerialNumber INT, FileName TEXT, ParentFileReferenceNumber INT, ParentVolumeSerialNumber INT, Type INT, CreationTime INT, LastWriteTime INT, LastAccessTime INT, PRIMARY KEY(FileReferenceNumber, VolumeSerialNumber), FOREIGN KEY(VolumeSerialNumber) REFERENCES DriveInfoTable(VolumeSerialNumber) ON DELETE CASCADE);";

                        command.ExecuteNonQuery();
                        // Reached only on success. If an exception skips it, leaving the using
                        // block still disposes and closes the connection.
                        m_dbConnection.Close();

                        returnValue = 0;
                    }
                }

            }
            catch (Exception exception)
            {
                // Logged under the method name, and the -1 set at the start is returned instead of
                // rethrowing.
                ETWLogger.Instance.LogException(exception, "CreateTable");
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <value>
        /// The list.
        /// </value>
        public IEnumerable<FileInfo> List
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the specified <see cref="FileInfo"/>.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates the result of the operation. 
        /// Returns 0 on success, else -1 on error.
        /// </returns>
        public int Add(FileInfo entity)
        {
            int returnValue = -1;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // INSERT OR REPLACE makes Add an upsert on the primary key. If a row with
                        // the same FileReferenceNumber and VolumeSerialNumber exists, SQLite
                        // deletes it and inserts this one, so Add succeeds for both new and known
                        // files and every column takes the entity's value.
                        command.CommandText = "INSERT OR REPLACE INTO " + Table + " (FileReferenceNumber, VolumeSerialNumber, FileName, ParentFileReferenceNumber, ParentVolumeSerialNumber, Type, CreationTime, LastWriteTime, LastAccessTime) Values($field1, $field2, $field3, $field4, $field5, $field6, $field7, $field8, $field9)";
                        // Values are bound as parameters rather than formatted into the text, so
                        // file names containing quotes or other SQL characters are stored as
                        // given. The $fieldN names must match the placeholders in the VALUES list
                        // one to one.
                        command.Parameters.Add("$field1", System.Data.DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        command.Parameters.Add("$field2", System.Data.DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        command.Parameters.Add("$field3", System.Data.DbType.String, 255).Value = entity.FileName;
                        command.Parameters.Add("$field4", System.Data.DbType.UInt64, 64).Value = entity.ParentFileReferenceNumber;
                        command.Parameters.Add("$field5", System.Data.DbType.UInt64, 64).Value = entity.ParentVolumeSerialNumber;
                        command.Parameters.Add("$field6", System.Data.DbType.UInt64, 64).Value = entity.Type;
                        command.Parameters.Add("$field7", System.Data.DbType.UInt64, 64).Value = entity.CreationTime;
                        command.Parameters.Add("$field8", System.Data.DbType.UInt64, 64).Value = entity.LastWriteTime;
                        command.Parameters.Add("$field9", System.Data.DbType.UInt64, 64).Value = entity.LastAccessTime;

                        command.ExecuteNonQuery();
                        m_dbConnection.Close();

                        // Success here means the statement ran; no row count is checked.
                        returnValue = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "Add");
            }
            return returnValue;
        }

        /// <summary>
        /// Adds the bulk.
        /// </summary>
        /// <param name="listOfEntity">List of <see cref="FileInfo"/> objects to add.</param>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates the result of the operation. 
        /// Returns 0 on success, else -1 on error.
        /// </returns>
        public int AddBulk(List<FileInfo> listOfEntity)
        {
            int returnValue = -1;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    // Opened before the transaction starts, because BeginTransaction needs an open
                    // connection.
                    m_dbConnection.Open();

                    using (var command = m_dbConnection.CreateCommand())
                    {
                        // All inserts run in one transaction and are committed together, instead
                        // of SQLite committing each row on its own. If any insert throws, Commit
                        // is never reached and disposing the uncommitted transaction rolls the
                        // whole batch back, so none of the list is stored and -1 is returned.
                        using (var transaction = m_dbConnection.BeginTransaction())
                        {
                            command.CommandText = "INSERT OR REPLACE INTO " + Table + " (FileReferenceNumber, VolumeSerialNumber, FileName, ParentFileReferenceNumber, ParentVolumeSerialNumber, Type, CreationTime, LastWriteTime, LastAccessTime) Values($field1, $field2, $field3, $field4, $field5, $field6, $field7, $field8, $field9)";
                            // An empty list commits an empty transaction and returns 0, while a
                            // null list throws inside the try and yields -1. A later entity with
                            // the same key as an earlier one replaces it, since each insert is
                            // INSERT OR REPLACE.
                            foreach (var entity in listOfEntity)
                            {
                                // The command and its text are reused for every entity. Clearing
                                // first means each execution binds only this entity's nine values.
                                command.Parameters.Clear();
                                command.Parameters.Add("$field1", System.Data.DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                                command.Parameters.Add("$field2", System.Data.DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                                command.Parameters.Add("$field3", System.Data.DbType.String, 255).Value = entity.FileName;
                                command.Parameters.Add("$field4", System.Data.DbType.UInt64, 64).Value = entity.ParentFileReferenceNumber;
                                command.Parameters.Add("$field5", System.Data.DbType.UInt64, 64).Value = entity.ParentVolumeSerialNumber;
                                command.Parameters.Add("$field6", System.Data.DbType.UInt64, 64).Value = entity.Type;
                                command.Parameters.Add("$field7", System.Data.DbType.UInt64, 64).Value = entity.CreationTime;
                                command.Parameters.Add("$field8", System.Data.DbType.UInt64, 64).Value = entity.LastWriteTime;
                                command.Parameters.Add("$field9", System.Data.DbType.UInt64, 64).Value = entity.LastAccessTime;

                                command.ExecuteNonQuery();
                            }

                            // Makes every insert from the loop durable at once. returnValue
                            // becomes 0 only after the commit has succeeded.
                            transaction.Commit();
                            m_dbConnection.Close();

                            returnValue = 0;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "AddBulk");
            }
            return returnValue;
        }

        /// <summary>
        /// Deletes the specified <see cref="FileInfo"/>.
        /// </summary>
        /// <param name="entity">The <see cref="FileInfo"/>.</param>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates the result of the operation. 
        /// Returns 0 on success, else -1 on error.
        /// </returns>
        public int Delete(FileInfo entity)
        {
            int returnValue = -1;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // Deletes by the full primary key, so at most one row is removed. A key
                        // that matches nothing still runs without error and returns 0.
                        command.CommandText = "DELETE FROM " + Table + " WHERE FileReferenceNumber = $field1 AND VolumeSerialNumber = $field2";
                        command.Parameters.Add("$field1", System.Data.DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        command.Parameters.Add("$field2", System.Data.DbType.UInt64, 64).Value = entity.VolumeSerialNumber;

                        command.ExecuteNonQuery();
                        m_dbConnection.Close();

                        returnValue = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "Delete");
            }
            return returnValue;
        }

        /// <summary>
        /// Updates the specified <see cref="FileInfo"/>.
        /// </summary>
        /// <param name="entity">The <see cref="FileInfo"/>.</param>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates the result of the operation. 
        /// Returns 0 on success, else -1 on error.
        /// </returns>
        public int Update(FileInfo entity)
        {
            int returnValue = -1;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // The WHERE clause uses the same $field1 and $field2 that SET writes, so
                        // the key columns keep their values and only the other seven change.
                        // Example: an entity with reference number 5 on volume 9 rewrites row (5,
                        // 9). If no such row exists, nothing changes and 0 is still returned,
                        // unlike UpdateFRN, which falls back to Add.
                        command.CommandText = "UPDATE " + Table + " SET FileReferenceNumber = $field1, VolumeSerialNumber = $field2, FileName = $field3, ParentFileReferenceNumber = $field4, ParentVolumeSerialNumber = $field5, Type = $field6, CreationTime = $field7, LastWriteTime = $field8, LastAccessTime = $field9 WHERE FileReferenceNumber = $field1 AND VolumeSerialNumber = $field2";
                        command.Parameters.Add("$field1", System.Data.DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        command.Parameters.Add("$field2", System.Data.DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        command.Parameters.Add("$field3", System.Data.DbType.String, 255).Value = entity.FileName;
                        command.Parameters.Add("$field4", System.Data.DbType.UInt64, 64).Value = entity.ParentFileReferenceNumber;
                        command.Parameters.Add("$field5", System.Data.DbType.UInt64, 64).Value = entity.ParentVolumeSerialNumber;
                        command.Parameters.Add("$field6", System.Data.DbType.UInt64, 64).Value = entity.Type;
                        command.Parameters.Add("$field7", System.Data.DbType.UInt64, 64).Value = entity.CreationTime;
                        command.Parameters.Add("$field8", System.Data.DbType.UInt64, 64).Value = entity.LastWriteTime;
                        command.Parameters.Add("$field9", System.Data.DbType.UInt64, 64).Value = entity.LastAccessTime;

                        command.ExecuteNonQuery();
                        m_dbConnection.Close();

                        returnValue = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "Update");
            }
            return returnValue;
        }

        /// <summary>
        /// Updates the FRN of the specified <see cref="FileInfo"/>: if a row in the table has the same name, volume and parent,
        /// it is rewritten. Otherwise the entity is added.
        /// </summary>
        /// <param name="entity">The <see cref="FileInfo"/>.</param>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates the result of the operation. 
        /// Returns 0 on success, else -1 on error.
        /// </returns>
        public int UpdateFRN(FileInfo entity)
        {
            int returnValue = -1;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // Rows are matched by name, volume and parent reference number instead of
                        // by key, and every column, including FileReferenceNumber, is rewritten
                        // from the entity. This lets a file whose reference number changed keep
                        // its row. ParentVolumeSerialNumber is written but not matched on. If the
                        // new key already belongs to another row on that volume, or several rows
                        // match and would share one key, the primary key rejects the update, the
                        // exception is logged and -1 is returned.
                        command.CommandText = "UPDATE " + Table + " SET FileReferenceNumber = $field1, VolumeSerialNumber = $field2, FileName = $field3, ParentFileReferenceNumber = $field4, ParentVolumeSerialNumber = $field5, Type = $field6, CreationTime = $field7, LastWriteTime = $field8, LastAccessTime = $field9 WHERE FileName = $field3 AND VolumeSerialNumber = $field2 AND ParentFileReferenceNumber = $field4";
                        command.Parameters.Add("$field1", System.Data.DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        command.Parameters.Add("$field2", System.Data.DbType.UInt64, 64).Value = entity.VolumeSerialNumber;
                        command.Parameters.Add("$field3", System.Data.DbType.String, 255).Value = entity.FileName;
                        command.Parameters.Add("$field4", System.Data.DbType.UInt64, 64).Value = entity.ParentFileReferenceNumber;
                        command.Parameters.Add("$field5", System.Data.DbType.UInt64, 64).Value = entity.ParentVolumeSerialNumber;
                        command.Parameters.Add("$field6", System.Data.DbType.UInt64, 64).Value = entity.Type;
                        command.Parameters.Add("$field7", System.Data.DbType.UInt64, 64).Value = entity.CreationTime;
                        command.Parameters.Add("$field8", System.Data.DbType.UInt64, 64).Value = entity.LastWriteTime;
                        command.Parameters.Add("$field9", System.Data.DbType.UInt64, 64).Value = entity.LastAccessTime;

                        // ExecuteNonQuery returns the number of rows changed. Zero means no row
                        // with this name and parent exists on the volume, so the entity is
                        // inserted as a new row through Add, which opens its own second
                        // connection, and what Add returns is returned.
                        int addReturnValue = 0;
                        if (0 == command.ExecuteNonQuery())
                        {
                            addReturnValue = Add(entity);
                        }

                        m_dbConnection.Close();

                        // When the update matched at least one row, addReturnValue keeps its
                        // initial 0 and the call reports success without inserting anything.
                        returnValue = addReturnValue;
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "UpdateFRN");
            }
            return returnValue;
        }

        /// <summary>
        /// Finds the by identifier.
        /// </summary>
        /// <param name="fileReferenceNumber">The file reference number.</param>
        /// <param name="volumeSerialNumber">The volume serial number.</param>
        /// <returns>Returns a <see cref="FileInfo"/> object that contains all info about the searched <see cref="FileInfo"/> file.</returns>
        public FileInfo FindById(ulong fileReferenceNumber, ulong volumeSerialNumber)
        {
            // Starts as a new FileInfo, which is returned as constructed when no row has this key
            // or the query fails. Only FileName and the two parent numbers are ever filled in. The
            // reference and volume numbers passed as arguments are not copied into the result.
            FileInfo fileStructure = new FileInfo();
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // Asks only for the three columns read below, so reader indices 0 to 2
                        // refer to this select list, not to the table's column order.
                        command.CommandText = "SELECT FileName, ParentFileReferenceNumber, ParentVolumeSerialNumber FROM " + Table + " WHERE FileReferenceNumber = $field1 AND VolumeSerialNumber = $field2";
                        command.Parameters.Add("$field1", System.Data.DbType.UInt64, 64).Value = fileReferenceNumber;
                        command.Parameters.Add("$field2", System.Data.DbType.UInt64, 64).Value = volumeSerialNumber;
                        using var reader = command.ExecuteReader();

                        // The primary key allows at most one matching row, so the loop body runs
                        // once or not at all.
                        while (reader.Read())
                        {
                            fileStructure.FileName = reader.GetString(0);
                            // SQLite returns integers as signed 64-bit values. Casting the Int64
                            // to ulong in the default unchecked context reinterprets its bits
                            // rather than throwing on negative values.
                            fileStructure.ParentFileReferenceNumber = (ulong)reader.GetInt64(1);
                            fileStructure.ParentVolumeSerialNumber = (ulong)reader.GetInt64(2);
                        }

                        reader.Close();
                        m_dbConnection.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "FindById");
            }
            return fileStructure;
        }

        /// <summary>
        /// Finds the days with files list.
        /// </summary>
        /// <param name="minDayDateTime">Minimum <see cref="DateTime"/> that is chosen by the calendar.</param>
        /// <returns>
        /// List of <see cref="DateTime"/> that contains all days between <paramref name="minDayDateTime"/> and number of <see cref="DisplayedDaysInCalendar"/>, 
        /// if there are files with less than current time.
        /// </returns>
        public List<DateTime> FindDaysWithFilesList(DateTime minDayDateTime)
        {
            // Collects the start of each one-day window that holds at least one matching row. It
            // is empty on error or when nothing matches, and partly filled if a query fails
            // midway.
            List<DateTime> listOfDays = new List<DateTime>();

            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // Runs one query per day, up to DisplayedDaysInCalendar, reusing one
                        // connection and one command. Example: with minDayDateTime at midnight
                        // three days before today, windows start at days -3, -2, -1 and 0; at i =
                        // 4 the start equals tomorrow and the loop ends, so at most four days come
                        // back. Starting 50 days back, the loop stops after 42 windows, the last
                        // starting 41 days after minDayDateTime.
                        for (int i = 0; i < DisplayedDaysInCalendar; i++)
                        {
                            // Each window runs from lowDateLimit up to but not including
                            // highDateLimit, so a row timed exactly at midnight belongs to the day
                            // that midnight starts.
                            DateTime lowDateLimit = minDayDateTime.AddDays(i);
                            DateTime highDateLimit = minDayDateTime.AddDays(i + 1);

                            // Stops before tomorrow's window. DateTime.Equals compares ticks
                            // exactly, so this stop fires only when minDayDateTime has no
                            // time-of-day part; otherwise only the count limit ends the loop.
                            if (lowDateLimit.Equals(DateTime.Today.AddDays(1)))
                            {
                                break;
                            }

                            // The four type codes and both bounds are formatted into the text as
                            // numbers instead of being bound as parameters. ToFileTime converts
                            // the local DateTime to a UTC Windows file time in 100-nanosecond
                            // ticks, and LastAccessTime is compared against that. Rows with any
                            // other Type never count toward a day.
                            command.CommandText = "SELECT * FROM " + Table
                                + string.Format(" WHERE Type IN ({0}, {1}, {2}, {3}) AND LastAccessTime >= {4} AND LastAccessTime < {5}",
                                (long)Utils.FileInfoType.FILE, (long)Utils.FileInfoType.FOLDER, (long)Utils.FileInfoType.DELETED_FILE, (long)Utils.FileInfoType.DELETED_FOLDER, lowDateLimit.ToFileTime(), highDateLimit.ToFileTime());

                            // HasRows tells whether the window has a row without reading any, so a
                            // day is recorded once however many files it holds.
                            using var reader = command.ExecuteReader();

                            // Update the values, if there are files in the given period.
                            if (reader.HasRows)
                            {
                                listOfDays.Add(lowDateLimit);
                            }

                            // The reader has to be closed before the same command runs its next
                            // query in the following iteration.
                            reader.Close();
                        }
                        m_dbConnection.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "FindDaysWithFilesList");
            }
            return listOfDays;
        }

        /// <summary>
        /// Finds the differential of files.
        /// </summary>
        /// <param name="lowDateLimit">The low date limit.</param>
        /// <param name="highDateLimit">The high date limit.</param>
        /// <returns>Returns a list of found files in the given interval.</returns>
        public List<FileInfo> FindDiffOfFiles(DateTime lowDateLimit, DateTime highDateLimit)
        {
            // Stays empty on error or when no row falls in the range.
            List<FileInfo> returnList = new List<FileInfo>();
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // Uses the same type filter and half-open LastAccessTime window as
                        // FindDaysWithFilesList, but over any range, and returns the rows
                        // themselves with the newest access first. If lowDateLimit is not earlier
                        // than highDateLimit, no row can match and the list stays empty.
                        command.CommandText = "SELECT * FROM " + Table
                            + string.Format(" WHERE Type IN ({0}, {1}, {2}, {3}) AND LastAccessTime >= {4} AND LastAccessTime < {5} ORDER BY LastAccessTime DESC",
                            (long)Utils.FileInfoType.FILE, (long)Utils.FileInfoType.FOLDER, (long)Utils.FileInfoType.DELETED_FILE, (long)Utils.FileInfoType.DELETED_FOLDER, lowDateLimit.ToFileTime(), highDateLimit.ToFileTime());
                        using var reader = command.ExecuteReader();

                        while (reader.Read())
                        {
                            FileInfo fileInfo = new FileInfo();
                            // SELECT * returns columns in the order CreateTable declared them,
                            // which is what these indices 0 to 8 assume.
                            fileInfo.FileReferenceNumber = (ulong)reader.GetInt64(0);
                            fileInfo.VolumeSerialNumber = (ulong)reader.GetInt64(1);
                            fileInfo.FileName = reader.GetString(2);
                            fileInfo.ParentFileReferenceNumber = (ulong)reader.GetInt64(3);
                            fileInfo.ParentVolumeSerialNumber = (ulong)reader.GetInt64(4);
                            fileInfo.Type = (ulong)reader.GetInt64(5);
                            fileInfo.CreationTime = (ulong)reader.GetInt64(6);
                            fileInfo.LastWriteTime = (ulong)reader.GetInt64(7);
                            fileInfo.LastAccessTime = (ulong)reader.GetInt64(8);

                            returnList.Add(fileInfo);
                        }

                        reader.Close();
                        m_dbConnection.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "FindDiffOfFiles");
            }
            // Holds every row read before any exception, so on failure a caller may get a partial
            // list rather than an empty one.
            return returnList;
        }

        /// <summary>
        /// Finds the by incremental loading.
        /// </summary>
        /// <param name="dateTime">Starting date.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="numberOfFiles">The number of files.</param>
        /// <param name="isTopToBottom">if set to <c>true</c> [is top to bottom].</param>
        /// <returns>Returns a <see cref="List{FileInfo}"/> which contains the search result.</returns>
        public List<FileInfo> FindByIncrementalLoading(DateTime dateTime, int offset, int numberOfFiles, bool isTopToBottom)
        {
            List<FileInfo> returnList = new List<FileInfo>();

            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        // The cut-off is the start of the day after dateTime. Top to bottom pages
                        // backwards in time from that point: rows accessed before it, newest
                        // first. Otherwise it pages forwards: rows at or after it, oldest first.
                        // Because of the opposite comparisons, the two directions never return the
                        // same row.
                        string whereCompareOp = isTopToBottom ? "<" : ">=";
                        string orderByClause = isTopToBottom ? "DESC" : "ASC";
                        m_dbConnection.Open();
                        // LIMIT takes numberOfFiles rows after skipping offset rows in that order.
                        // Example: offset 50 with numberOfFiles 25 returns the 51st to 75th rows,
                        // and offset 75 continues where that page ended. In SQLite a negative
                        // LIMIT means no limit and a negative OFFSET counts as zero. All values,
                        // including the comparison operator, are formatted into the text.
                        command.CommandText = "SELECT * FROM " + Table
                            + string.Format(" WHERE Type IN ({0}, {1}, {2}, {3}) AND LastAccessTime {4} {5} ORDER BY LastAccessTime {6} LIMIT {7} OFFSET {8}",
                            (long)Utils.FileInfoType.FILE, (long)Utils.FileInfoType.FOLDER, (long)Utils.FileInfoType.DELETED_FILE, (long)Utils.FileInfoType.DELETED_FOLDER, whereCompareOp, dateTime.AddDays(1).ToFileTime(), orderByClause, numberOfFiles, offset);
                        using var reader = command.ExecuteReader();

                        while (reader.Read())
                        {
                            FileInfo fileInfo = new FileInfo();
                            fileInfo.FileReferenceNumber = (ulong)reader.GetInt64(0);
                            fileInfo.VolumeSerialNumber = (ulong)reader.GetInt64(1);
                            fileInfo.FileName = reader.GetString(2);
                            fileInfo.ParentFileReferenceNumber = (ulong)reader.GetInt64(3);
                            fileInfo.ParentVolumeSerialNumber = (ulong)reader.GetInt64(4);
                            fileInfo.Type = (ulong)reader.GetInt64(5);
                            fileInfo.CreationTime = (ulong)reader.GetInt64(6);
                            fileInfo.LastWriteTime = (ulong)reader.GetInt64(7);
                            fileInfo.LastAccessTime = (ulong)reader.GetInt64(8);

                            returnList.Add(fileInfo);
                        }

                        reader.Close();
                        m_dbConnection.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "FindByIncrementalLoading");
            }
            return returnList;
        }

        /// <summary>
        /// Finds all.
        /// </summary>
        /// <returns>Returns a <see cref="List{FileInfo}"/> of the latest 200 files in the database.</returns>
        public List<FileInfo> FindAll()
        {
            List<FileInfo> returnList = new List<FileInfo>();
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // Only the four listed types are returned, sorted by LastAccessTime with
                        // the newest first and capped at 200 rows.
                        command.CommandText = "SELECT * FROM " + Table
                                                + string.Format(" WHERE Type IN ({0}, {1}, {2}, {3})",
                                                (long)Utils.FileInfoType.FILE, (long)Utils.FileInfoType.FOLDER, (long)Utils.FileInfoType.DELETED_FILE, (long)Utils.FileInfoType.DELETED_FOLDER)
                                                + " ORDER BY LastAccessTime DESC LIMIT 200";
                        using var reader = command.ExecuteReader();

                        while (reader.Read())
                        {
                            FileInfo fileInfo = new FileInfo();
                            fileInfo.FileReferenceNumber = (ulong)reader.GetInt64(0);
                            fileInfo.VolumeSerialNumber = (ulong)reader.GetInt64(1);
                            fileInfo.FileName = reader.GetString(2);
                            fileInfo.ParentFileReferenceNumber = (ulong)reader.GetInt64(3);
                            fileInfo.ParentVolumeSerialNumber = (ulong)reader.GetInt64(4);
                            fileInfo.Type = (ulong)reader.GetInt64(5);
                            fileInfo.CreationTime = (ulong)reader.GetInt64(6);
                            fileInfo.LastWriteTime = (ulong)reader.GetInt64(7);
                            fileInfo.LastAccessTime = (ulong)reader.GetInt64(8);

                            returnList.Add(fileInfo);
                        }

                        reader.Close();
                        m_dbConnection.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "FindAll");
            }
            return returnList;
        }

        /// <summary>
        /// Updates the name of the file.
        /// </summary>
        /// <param name="entity">The <see cref="FileInfo"/>.</param>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates the result of the operation. 
        /// Returns 0 on success, else -1 on error.
        /// </returns>
        public int UpdateFileName(FileInfo entity)
        {
            int returnValue = -1;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // Changes only the FileName of the row with this key, leaving its parent
                        // and times as they were. A key with no row changes nothing and still
                        // returns 0.
                        command.CommandText = "UPDATE " + Table + " SET FileName = $field1 WHERE FileReferenceNumber = $field2 AND VolumeSerialNumber = $field3";
                        command.Parameters.Add("$field1", System.Data.DbType.String, 255).Value = entity.FileName;
                        command.Parameters.Add("$field2", System.Data.DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        command.Parameters.Add("$field3", System.Data.DbType.UInt64, 64).Value = entity.VolumeSerialNumber;

                        command.ExecuteNonQuery();
                        m_dbConnection.Close();

                        returnValue = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "UpdateFileName");
            }
            return returnValue;
        }

        /// <summary>
        /// Updates the file time.
        /// </summary>
        /// <param name="entity">The <see cref="FileInfo"/>.</param>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates the result of the operation. 
        /// Returns 0 on success, else -1 on error.
        /// </returns>
        public int UpdateFileTime(FileInfo entity)
        {
            int returnValue = -1;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // Writes LastWriteTime and LastAccessTime together by key and leaves
                        // CreationTime and the rest untouched. Because the day and paging queries
                        // filter on LastAccessTime, this update can move a file to another
                        // calendar day and another place in the paged lists.
                        command.CommandText = "UPDATE " + Table + " SET LastWriteTime = $field1, LastAccessTime = $field2 WHERE FileReferenceNumber = $field3 AND VolumeSerialNumber = $field4";
                        command.Parameters.Add("$field1", System.Data.DbType.UInt64, 64).Value = entity.LastWriteTime;
                        command.Parameters.Add("$field2", System.Data.DbType.UInt64, 64).Value = entity.LastAccessTime;
                        command.Parameters.Add("$field3", System.Data.DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                        command.Parameters.Add("$field4", System.Data.DbType.UInt64, 64).Value = entity.VolumeSerialNumber;

                        command.ExecuteNonQuery();
                        m_dbConnection.Close();

                        returnValue = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "UpdateFileTime");
            }
            return returnValue;
        }

        /// <summary>
        /// Deletes the bulk.
        /// </summary>
        /// <param name="listOfEntity">List of <see cref="FileInfo"/> objects to delete.</param>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates the result of the operation. 
        /// Returns 0 on success, else -1 on error.
        /// </returns>
        public int DeleteBulk(List<FileInfo> listOfEntity)
        {
            int returnValue = -1;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    m_dbConnection.Open();

                    using (var command = m_dbConnection.CreateCommand())
                    {
                        using (var transaction = m_dbConnection.BeginTransaction())
                        {
                            // Runs one DELETE by primary key per entity inside a single
                            // transaction. Either the whole list is removed together, or, if any
                            // delete throws, the uncommitted transaction is rolled back on dispose
                            // and -1 is returned. Keys with no row are passed over without error.
                            command.CommandText = "DELETE FROM " + Table + " WHERE FileReferenceNumber = $field1 AND VolumeSerialNumber = $field2";
                            foreach (var entity in listOfEntity)
                            {
                                // Clearing before each entity keeps only its two key values bound
                                // to the reused command.
                                command.Parameters.Clear();
                                command.Parameters.Add("$field1", System.Data.DbType.UInt64, 64).Value = entity.FileReferenceNumber;
                                command.Parameters.Add("$field2", System.Data.DbType.UInt64, 64).Value = entity.VolumeSerialNumber;

                                command.ExecuteNonQuery();
                            }

                            transaction.Commit();
                            m_dbConnection.Close();

                            returnValue = 0;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "DeleteBulk");
            }
            return returnValue;
        }

        /// <summary>
        /// Gets the oldest file access time.
        /// </summary>
        /// <returns>Return an <see cref="ulong"/> which contains the <see cref="FileInfo.LastAccessTime"/> value of the oldest files.</returns>
        public ulong GetOldestFileAccessTime()
        {
            ulong oldestFileAccessTime = 0;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // With no matching rows, MIN returns a single NULL row. It is not read,
                        // and 0 is returned, so 0 means both "no data" and "error".
                        command.CommandText = "SELECT MIN(LastAccessTime) FROM " + Table
                            + string.Format(" WHERE Type IN ({0}, {1}, {2}, {3}) ", (ulong)Utils.FileInfoType.FILE, (ulong)Utils.FileInfoType.FOLDER, (ulong)Utils.FileInfoType.DELETED_FILE, (ulong)Utils.FileInfoType.DELETED_FOLDER);
                        // Uses the same type filter as the list queries, so this minimum is the
                        // earliest LastAccessTime any of them can return.
                        using var reader = command.ExecuteReader();

                        // An aggregate with no GROUP BY yields exactly one row, so this loop body
                        // runs at most once.
                        while (reader.Read() && !reader.IsDBNull(0))
                        {
                            oldestFileAccessTime = (ulong)reader.GetInt64(0);
                        }

                        reader.Close();
                        m_dbConnection.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "GetOldestFileAccessTime");
            }

            return oldestFileAccessTime;
        }

        /// <summary>
        /// Gets the latest file access time.
        /// </summary>
        /// <returns>Return an <see cref="ulong"/> which contains the <see cref="FileInfo.LastAccessTime"/> value of the latest files.</returns>
        public ulong GetLatestFileAccessTime()
        {
            // Stays 0 when nothing matches or the query fails.
            ulong latestFileAccessTime = 0;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(true)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // As with the MIN query, an empty result is a single NULL row. It is not
                        // read, so 0 comes back.
                        command.CommandText = "SELECT MAX(LastAccessTime) FROM " + Table
                            + string.Format(" WHERE Type IN ({0}, {1}, {2}, {3}) ", (ulong)Utils.FileInfoType.FILE, (ulong)Utils.FileInfoType.FOLDER, (ulong)Utils.FileInfoType.DELETED_FILE, (ulong)Utils.FileInfoType.DELETED_FOLDER);
                        using var reader = command.ExecuteReader();

                        // The NULL check comes before GetInt64, so an empty result returns 0
                        // instead of reading a NULL as a number.
                        while (reader.Read() && !reader.IsDBNull(0))
                        {
                            latestFileAccessTime = (ulong)reader.GetInt64(0);
                        }

                        reader.Close();
                        m_dbConnection.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "GetLatestFileAccessTime");
            }

            return latestFileAccessTime;
        }

        /// <summary>
        /// Deletes the files from volume.
        /// </summary>
        /// <param name="volumeSerialNumber">The volume serial number.</param>
        /// <returns>
        /// Returns an <see cref="int"/> value that indicates, how many rows were deleted. 
        /// Returns 0 on error.
        /// </returns>
        public int DeleteFilesFromVolume(ulong volumeSerialNumber)
        {
            // Unlike the other write methods, the result is a row count, so 0 means either an
            // error or a volume with no rows, and -1 is never returned.
            int numberOfDeletedRows = 0;
            try
            {
                using (var m_dbConnection = new SQLiteConnection(DataBaseManager.ConnectionString(false)))
                {
                    using (var command = m_dbConnection.CreateCommand())
                    {
                        m_dbConnection.Open();
                        // Removes every row whose own VolumeSerialNumber matches, whatever its
                        // type. Rows on other volumes are kept even when their
                        // ParentVolumeSerialNumber names this volume.
                        command.CommandText = "DELETE FROM " + Table + " WHERE VolumeSerialNumber = $field1";
                        command.Parameters.Add("$field1", System.Data.DbType.UInt64, 64).Value = volumeSerialNumber;

                        // ExecuteNonQuery returns how many rows the DELETE removed. An exception
                        // skips this assignment and leaves the 0.
                        numberOfDeletedRows = command.ExecuteNonQuery();
                        m_dbConnection.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                ETWLogger.Instance.LogException(exception, "DeleteFilesFromVolume");
            }
            return numberOfDeletedRows;
        }
    }
}
