namespace DataBaseHandler {
    using Utils;
    using System.IO;
    using System.Data.SQLite;

    public class DataBaseManager {
        /// <summary>
        /// Static initialization resolves the folder once per process; databaseName is a const, so
        /// its later declaration does not leave it null here.
        /// </summary>
        static readonly string fullPath = Path.Combine(FolderUtil.GetApplicationFolderPath(true), databaseName);
        const string databaseName = "DbRepository.db";

        /// <summary>
        /// Every call ensures the file exists first, so callers can open a connection without a
        /// separate setup step.
        /// </summary>
        public static string ConnectionString(bool readOnly = false) {
            CreateDataBase();
            string sConnection = $"Data Source={fullPath};";

            if (readOnly) {
                sConnection += "Read Only=True;";
            } else {
                // A read-only connection cannot switch the file to write-ahead logging, so only a
                // writer asks for it; the mode then stays with the file.
                sConnection += "Journal Mode=Wal;";
            }

            return sConnection;
        }

        static void CreateDataBase() {
            // Only creates the file when absent; an existing file is never overwritten.
            if (!File.Exists(fullPath)) {
                SQLiteConnection.CreateFile(fullPath);
            }
        }
    }
}
