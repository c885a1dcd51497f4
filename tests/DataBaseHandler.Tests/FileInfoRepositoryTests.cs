/*
 * Tests FileInfoRepository against fixed access times. Files are added, changed field by field,
 * and deleted one by one, in batches and per volume. The day listing and the two time-window
 * readers are checked against traced timestamps, as is the 200-row cap of FindAll. Every test
 * first adds a drive, because each file row needs a stored volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DataBaseHandler.Tests
{
    public class FileInfoRepositoryTests : DatabaseTest
    {
        /// <summary>
        /// A fixed date keeps every derived access time the same on every run.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 3, 10);

        private static string[] Names(List<FileInfo> files) => files.Select(file => file.FileName).ToArray();

        [Fact]
        public void FilesAreAddedUpdatedRenamedRetimedFoundAndDeleted()
        {
            AddDrive();
            Assert.Equal(0, Files.Add(NewFile(100, "a.txt", Day)));
            // The file keeps its key (100, Volume) but gets a new name and parent 7.
            FileInfo changed = NewFile(100, "b.txt", Day, parent: 7);
            Assert.Equal(0, Files.Update(changed));
            FileInfo found = Files.FindById(100, Volume);
            Assert.Equal(("b.txt", 7UL, Volume), (found.FileName, found.ParentFileReferenceNumber, found.ParentVolumeSerialNumber));

            changed.FileName = "c.txt";
            Assert.Equal(0, Files.UpdateFileName(changed));
            Assert.Equal("c.txt", Files.FindById(100, Volume).FileName);

            // UpdateFileTime is expected to change only the access and write times. The name stays
            // c.txt, and the creation time stays at Day.
            FileInfo retimed = NewFile(100, "ignored", Day.AddDays(1));
            Assert.Equal(0, Files.UpdateFileTime(retimed));
            FileInfo stored = Assert.Single(Files.FindAll());
            Assert.Equal(("c.txt", retimed.LastAccessTime, retimed.LastWriteTime, (ulong)Day.ToFileTime()), (stored.FileName, stored.LastAccessTime, stored.LastWriteTime, stored.CreationTime));

            Assert.Equal(0, Files.Delete(changed));
            Assert.Null(Files.FindById(100, Volume).FileName);
        }

        [Fact]
        public void BulkAddAndDeleteTakeAWholeBatchOrNone()
        {
            AddDrive();
            var batch = new List<FileInfo> { NewFile(1, "one", Day), NewFile(2, "two", Day), NewFile(3, "three", Day) };
            Assert.Equal(0, Files.AddBulk(batch));
            Assert.Equal(3, Files.FindAll().Count);
            Assert.Equal(0, Files.DeleteBulk(batch.Take(2).ToList()));
            Assert.Equal(new[] { "three" }, Names(Files.FindAll()));

            // The second file's volume 999 has no drive. The whole batch is expected to fail with
            // -1, so "four" is not stored either.
            var unregistered = new List<FileInfo> { NewFile(4, "four", Day), NewFile(5, "five", Day, volume: 999) };
            Assert.Equal(-1, Files.AddBulk(unregistered));
            Assert.Equal(new[] { "three" }, Names(Files.FindAll()));
        }

        [Fact]
        public void UpdateFRNRenumbersTheMatchingFileOrAddsIt()
        {
            AddDrive();
            Files.Add(NewFile(10, "same.txt", Day, parent: 5));
            Files.Add(NewFile(11, "same.txt", Day, parent: 6));
            // Rows 10 and 11 share a name but have parents 5 and 6. Only the row with name
            // same.txt and parent 5 is renumbered to 20.
            Assert.Equal(0, Files.UpdateFRN(NewFile(20, "same.txt", Day, parent: 5)));
            Assert.Equal(new ulong[] { 11, 20 }, Files.FindAll().Select(file => file.FileReferenceNumber).OrderBy(frn => frn));

            // No row has the name new.txt with parent 5, so UpdateFRN adds it as a new file.
            Assert.Equal(0, Files.UpdateFRN(NewFile(30, "new.txt", Day, parent: 5)));
            Assert.Equal("new.txt", Files.FindById(30, Volume).FileName);
            Assert.Equal(3, Files.FindAll().Count);

            // On a volume never added through DriveInfoRepository, Add fails on the foreign key.
            Assert.Equal(-1, Files.UpdateFRN(NewFile(40, "lost.txt", Day, volume: 999)));
            Assert.Null(Files.FindById(40, 999).FileName);
        }

        [Fact]
        public void RemovingAVolumeRemovesItsFiles()
        {
            AddDrive();
            AddDrive(77);
            Files.AddBulk(new List<FileInfo> { NewFile(1, "one", Day), NewFile(2, "two", Day), NewFile(3, "other", Day, volume: 77) });
            // Two files are removed from Volume. The repeated call finds none and returns 0.
            Assert.Equal(2, Files.DeleteFilesFromVolume(Volume));
            Assert.Equal(0, Files.DeleteFilesFromVolume(Volume));
            Assert.Equal(new[] { "other" }, Names(Files.FindAll()));

            // Deleting drive 77 is expected to also remove its file "other".
            Assert.Equal(0, Drives.Delete(new DriveInfo { VolumeSerialNumber = 77 }));
            Assert.Empty(Files.FindAll());
        }

        [Fact]
        public void CalendarListsDaysWithActivityUpToToday()
        {
            AddDrive();
            DateTime start = DateTime.Today.AddDays(-3);
            Files.AddBulk(new List<FileInfo>
            {
                NewFile(1, "before", start.AddTicks(-1)),
                NewFile(2, "first", start),
                NewFile(3, "twice", start.AddDays(2).AddHours(1)),
                NewFile(4, "twice", start.AddDays(2).AddHours(2)),
                NewFile(5, "today", DateTime.Today.AddDays(1).AddTicks(-10)),
                NewFile(6, "tomorrow", DateTime.Today.AddDays(1)),
            });
            // In this trace, "before" is one tick before start and is left out. "first" gives
            // start. The two "twice" files give start+2 only once. "today" is ten ticks before
            // tomorrow and gives Today, while "tomorrow" is excluded.
            Assert.Equal(new[] { start, start.AddDays(2), DateTime.Today }, Files.FindDaysWithFilesList(start));

            // Only 42 days are checked: the 42nd is the day before start, the 43rd would be start.
            Assert.Equal(new[] { start.AddDays(-1) }, Files.FindDaysWithFilesList(start.AddDays(-42)));
        }

        [Fact]
        public void ActivityIsReadNewestFirstAndPagedAroundTheDay()
        {
            AddDrive();
            Files.AddBulk(new List<FileInfo>
            {
                NewFile(1, "yesterday", Day.AddHours(-14)),
                NewFile(2, "morning", Day.AddHours(10)),
                NewFile(3, "evening", Day.AddHours(20)),
                NewFile(4, "midnight", Day.AddDays(1)),
                NewFile(5, "next", Day.AddDays(1).AddHours(5)),
                NewFile(6, "other type", Day.AddHours(12), type: 9),
            });
            // The window is [Day, Day+1), so "midnight" is excluded. "other type" has Type 9,
            // which is outside the four FileInfoType kinds, and is skipped. Rows come newest
            // first.
            Assert.Equal(new[] { "evening", "morning" }, Names(Files.FindDiffOfFiles(Day, Day.AddDays(1))));

            // With true, rows before the end of Day are read newest first from an offset. Offset 0
            // with count 2 gives evening and morning, and offset 2 gives yesterday.
            Assert.Equal(new[] { "evening", "morning" }, Names(Files.FindByIncrementalLoading(Day, 0, 2, true)));
            Assert.Equal(new[] { "yesterday" }, Names(Files.FindByIncrementalLoading(Day, 2, 2, true)));
            // With false, rows from Day+1 onward are read oldest first. Offset 1 skips "midnight"
            // and leaves "next".
            Assert.Equal(new[] { "midnight" }, Names(Files.FindByIncrementalLoading(Day, 0, 1, false)));
            Assert.Equal(new[] { "next" }, Names(Files.FindByIncrementalLoading(Day, 1, 5, false)));

            Assert.Equal(new[] { "next", "midnight", "evening", "morning", "yesterday" }, Names(Files.FindAll()));
            // Range(100, 200) adds 200 files dated a year back. FindAll is still expected to
            // return exactly 200 rows, newest first.
            Files.AddBulk(Enumerable.Range(100, 200).Select(i => NewFile((ulong)i, "old", Day.AddYears(-1))).ToList());
            List<FileInfo> latest = Files.FindAll();
            Assert.Equal(200, latest.Count);
            Assert.Equal("next", latest[0].FileName);
        }

        [Fact]
        public void AccessTimeBoundsAreZeroOnAnEmptyTable()
        {
            // On an empty table, both bounds come back as 0.
            Assert.Equal(0UL, Files.GetOldestFileAccessTime());
            Assert.Equal(0UL, Files.GetLatestFileAccessTime());
            Assert.Equal(0, AddDrive());

            Files.AddBulk(new List<FileInfo> { NewFile(1, "a", Day), NewFile(2, "b", Day.AddDays(3)), NewFile(3, "c", Day.AddDays(1), type: (ulong)Utils.FileInfoType.DELETED_FOLDER) });
            Assert.Equal((ulong)Day.ToFileTime(), Files.GetOldestFileAccessTime());
            // The DELETED_FOLDER row at Day+1 lies between the two other times, so the bounds are
            // Day and Day+3.
            Assert.Equal((ulong)Day.AddDays(3).ToFileTime(), Files.GetLatestFileAccessTime());
        }
    }
}
