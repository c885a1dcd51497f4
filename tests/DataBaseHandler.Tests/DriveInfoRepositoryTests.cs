/*
 * Tests DriveInfoRepository. They check where the database file is created and that it is kept
 * between repository instances. They cover adding, replacing, updating, finding and deleting
 * drives by serial. They also confirm that serials above long.MaxValue come back unchanged,
 * including through a file row that refers to them.
 */
using System.IO;
using Xunit;

namespace DataBaseHandler.Tests
{
    public class DriveInfoRepositoryTests : DatabaseTest
    {
        [Fact]
        public void DatabaseFileIsCreatedInTheApplicationFolderAndKept()
        {
            // This confirms the temporary folder from the module initializer is in effect before
            // the file is deleted.
            Assert.StartsWith(Path.GetTempPath(), DatabasePath);
            File.Delete(DatabasePath);
            // After the file is deleted, FindAll returns an empty list, and the next line expects
            // the file to have been made again.
            Assert.Empty(Drives.FindAll());
            Assert.True(File.Exists(DatabasePath));
            Assert.Equal(0, Drives.CreateTable());
            Assert.Equal(0, AddDrive());

            // Every call asks DataBaseManager for the file again; the stored drive must survive.
            Assert.Equal(0, new DriveInfoRepository().CreateTable());
            Assert.Equal("E:", Drives.FindById(Volume).DriveLetter);
        }

        [Fact]
        public void DrivesAreAddedReplacedUpdatedFoundAndDeleted()
        {
            Assert.Equal(0, AddDrive());
            // A second Add with the same serial replaces the row, leaving one drive with the
            // letter F:.
            Assert.Equal(0, Drives.Add(new DriveInfo { DriveLetter = "F:", VolumeSerialNumber = Volume, IsRemovable = 1, IsInserted = 1 }));
            Assert.Single(Drives.FindAll());
            Assert.Equal("F:", Drives.FindById(Volume).DriveLetter);

            Assert.Equal(0, Drives.Update(new DriveInfo { DriveLetter = "G:", VolumeSerialNumber = Volume, IsRemovable = 1, IsInserted = 0 }));
            DriveInfo drive = Drives.FindById(Volume);
            Assert.Equal(("G:", Volume, 1, 0), (drive.DriveLetter, drive.VolumeSerialNumber, drive.IsRemovable, drive.IsInserted));

            Assert.Equal(0, Drives.Delete(drive));
            Assert.Empty(Drives.FindAll());
            // For an unknown serial, FindById returns a DriveInfo with default fields, not null.
            DriveInfo unknown = Drives.FindById(Volume);
            Assert.Null(unknown.DriveLetter);
            Assert.Equal(0UL, unknown.VolumeSerialNumber);
        }

        [Fact]
        public void SerialAboveLongMaxValueRoundTrips()
        {
            // This value is above long.MaxValue, so it has no positive signed 64-bit form. The
            // test checks that FindById and FindAll both return it unchanged.
            const ulong serial = ulong.MaxValue - 5;
            Assert.Equal(0, AddDrive(serial));
            Assert.Equal(serial, Drives.FindById(serial).VolumeSerialNumber);
            Assert.Equal(serial, Assert.Single(Drives.FindAll()).VolumeSerialNumber);

            // The file's foreign key must match the drive's stored serial.
            Assert.Equal(0, Files.Add(NewFile(ulong.MaxValue, "big.bin", System.DateTime.Now, serial, ulong.MaxValue - 1)));
            Assert.Equal(ulong.MaxValue - 1, Files.FindById(ulong.MaxValue, serial).ParentFileReferenceNumber);
            // DeleteFilesFromVolume returns the number of rows it removed, here the single file.
            Assert.Equal(1, Files.DeleteFilesFromVolume(serial));
        }
    }
}
