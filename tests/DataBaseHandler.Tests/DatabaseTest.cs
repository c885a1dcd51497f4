/*
 * Gives each test an empty database of its own. A module initializer sends LocalApplicationData to
 * a new temporary folder before any repository is used. Then every test instance deletes
 * DbRepository.db there and rebuilds the six tables through CreateTable. The helpers AddDrive and
 * NewFile build rows keyed on a shared volume serial. A drive must be added before files on that
 * volume can be stored.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Utils;
using Xunit;

// The tests share one database file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataBaseHandler.Tests
{
    /// <summary>
    /// Base of the tests: each test starts from a new, empty DbRepository.db with all six tables.
    /// </summary>
    public abstract class DatabaseTest
    {
        /// <summary>
        /// This is the default serial for both drives and files. A file row is accepted only when a
        /// drive with the same serial is stored.
        /// </summary>
        protected const ulong Volume = 0xABCD;

        protected readonly DriveInfoRepository Drives = new DriveInfoRepository();
        protected readonly FileInfoRepository Files = new FileInfoRepository();
        protected readonly TagInfoRepository Tags = new TagInfoRepository();
        protected readonly TagFileJoinRepository TagLinks = new TagFileJoinRepository();
        protected readonly EventInfoRepository Events = new EventInfoRepository();
        protected readonly EventFileJoinRepository EventLinks = new EventFileJoinRepository();

        /// <summary>
        /// The path is computed with create set to false, so reading it never makes the folder.
        /// </summary>
        protected static string DatabasePath => Path.Combine(FolderUtil.GetApplicationFolderPath(false), "DbRepository.db");

        /// <summary>
        /// Points LocalApplicationData at a new temporary folder before DataBaseManager is first used.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            // On Linux, .NET reads LocalApplicationData from XDG_DATA_HOME. The GUID gives every
            // test run a folder that no earlier run has used.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "DataBaseHandler.Tests-" + Guid.NewGuid()));
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so this reset runs before every test.
        /// </summary>
        protected DatabaseTest()
        {
            if (File.Exists(DatabasePath))
            {
                File.Delete(DatabasePath);
            }
            // Each of the six tables must report 0. Otherwise the test fails before its own steps
            // begin.
            foreach (int result in new[] { Drives.CreateTable(), Files.CreateTable(), Tags.CreateTable(), TagLinks.CreateTable(), Events.CreateTable(), EventLinks.CreateTable() })
            {
                Assert.Equal(0, result);
            }
        }

        protected int AddDrive(ulong volume = Volume)
        {
            return Drives.Add(new DriveInfo { DriveLetter = "E:", VolumeSerialNumber = volume, IsRemovable = 0, IsInserted = 1 });
        }

        /// <summary>
        /// The creation, write and access times are all set to the same FILETIME, and the parent
        /// volume is the file's own volume.
        /// </summary>
        protected static FileInfo NewFile(ulong frn, string name, DateTime accessTime, ulong volume = Volume, ulong parent = 5, ulong type = (ulong)FileInfoType.FILE)
        {
            ulong time = (ulong)accessTime.ToFileTime();
            return new FileInfo { FileReferenceNumber = frn, VolumeSerialNumber = volume, FileName = name, ParentFileReferenceNumber = parent, ParentVolumeSerialNumber = volume, Type = type, CreationTime = time, LastWriteTime = time, LastAccessTime = time };
        }
    }
}
