// Example: stores a drive, three files, a tag and an event in DbRepository.db and reads them back.
using System;
using System.Collections.Generic;
using DataBaseHandler;

// The six repositories are built without arguments and are used below only through the methods of
// their own table.
var drives = new DriveInfoRepository();
var files = new FileInfoRepository();
var tags = new TagInfoRepository();
var tagLinks = new TagFileJoinRepository();
var events = new EventInfoRepository();
var eventLinks = new EventFileJoinRepository();
// In the tests, CreateTable returns 0 on success, and it still returns 0 when it is called again
// on a file that already holds the tables.
foreach (int result in new[] { drives.CreateTable(), files.CreateTable(), tags.CreateTable(), tagLinks.CreateTable(), events.CreateTable(), eventLinks.CreateTable() })
    Console.WriteLine($"CreateTable: {result}");

// A file's volume must be stored before its files: FileInfoTable's foreign key points at DriveInfoTable.
const ulong volume = 0xC0FFEE;
// The tests expect Add with a serial that is already stored to replace that drive row and return
// 0, so running the example again does not fail here.
Console.WriteLine($"Add drive: {drives.Add(new DriveInfo { DriveLetter = "D:", VolumeSerialNumber = volume, IsRemovable = 1, IsInserted = 1 })}");

var batch = new List<DataBaseHandler.FileInfo>();
string[] names = { "report.docx", "photo.jpg", "notes.txt" };
for (int i = 0; i < names.Length; i++) {
    // ToFileTime yields a FILETIME count of 100 ns ticks. With i = 0, 1, 2 the files are dated
    // now, one day back and two days back.
    ulong time = (ulong)DateTime.Now.AddDays(-i).ToFileTime();
    // The reference numbers come out as 100, 101 and 102. The links below use 100 for report.docx
    // and 101 for photo.jpg.
    batch.Add(new DataBaseHandler.FileInfo { FileReferenceNumber = 100 + (ulong)i, VolumeSerialNumber = volume, FileName = names[i],
        ParentFileReferenceNumber = 5, ParentVolumeSerialNumber = volume, Type = (ulong)Utils.FileInfoType.FILE,
        CreationTime = time, LastWriteTime = time, LastAccessTime = time });
}
Console.WriteLine($"AddBulk: {files.AddBulk(batch)}");

var tag = new TagInfo { TagName = "work", TagColor = "#3366FF" };
Console.WriteLine($"Add tag: {tags.Add(tag)}");
// A second Add with a tag name that is already stored is expected to print -1.
Console.WriteLine($"Add the same tag name again: {tags.Add(tag)}");
var tagLink = new TagFileJoin { TagName = "work", FileReferenceNumber = 100, VolumeSerialNumber = volume };
// Deleting the link first means the Add below starts with no matching row, whatever an earlier run
// left behind.
tagLinks.Delete(tagLink);
Console.WriteLine($"Tag report.docx: {tagLinks.Add(tagLink)}");

// 36,000,000,000 ticks of 100 ns is 3,600 seconds, so the event ends one hour after it starts.
var meeting = new EventInfo { EventId = "meeting-1", EventName = "Review", StartTime = batch[0].LastAccessTime, EndTime = batch[0].LastAccessTime + 36_000_000_000 };
Console.WriteLine($"Add event (-1 when it is stored already): {events.Add(meeting)}");
var eventLink = new EventFileJoin { FileReferenceNumber = 101, VolumeSerialNumber = volume, EventId = "meeting-1" };
eventLinks.Delete(eventLink);
Console.WriteLine($"Link photo.jpg to the event: {eventLinks.Add(eventLink)}");

foreach (var drive in drives.FindAll())
    Console.WriteLine($"Drive {drive.DriveLetter} serial {drive.VolumeSerialNumber:X}");
foreach (var file in files.FindAll())
    Console.WriteLine($"File {file.FileName} ({file.FileReferenceNumber}) accessed {DateTime.FromFileTime((long)file.LastAccessTime)}");
foreach (DateTime day in files.FindDaysWithFilesList(DateTime.Today.AddDays(-7)))
    Console.WriteLine($"Day with files: {day:yyyy-MM-dd}");
// When no row matches, FindById returns an object whose fields are empty rather than null, as the
// tests show.
Console.WriteLine($"FindById(100): {files.FindById(100, volume).FileName}");
foreach (var link in tagLinks.FindAll())
    Console.WriteLine($"Tag {link.TagName} ({tags.FindById(link.TagName).TagColor}) on file {link.FileReferenceNumber}");
foreach (var e in events.FindAll())
    Console.WriteLine($"Event {e.EventId} {e.EventName}, recurrence rule: {e.RecurrenceRule ?? "none"}");
foreach (var link in eventLinks.FindAll())
    Console.WriteLine($"Event {link.EventId} on file {link.FileReferenceNumber}");
