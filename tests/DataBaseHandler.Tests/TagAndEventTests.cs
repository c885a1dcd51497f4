/*
 * Tests the tag, tag-link, event and event-link repositories with add, update, find and delete.
 * They check that duplicate keys are refused with -1 and that missing rows read back as empty
 * objects. The last test subscribes an EventListener to ETWLogger. It makes a call fail on the
 * foreign key and checks the error event carries the method name and the exception message.
 */
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using Xunit;

namespace DataBaseHandler.Tests
{
    public class TagAndEventTests : DatabaseTest
    {
        [Fact]
        public void TagsAreAddedRecolouredFoundAndDeleted()
        {
            Assert.Equal(0, Tags.Add(new TagInfo { TagName = "work", TagColor = "red" }));
            // A duplicate tag name returns -1 and leaves "red" stored until the Update below.
            Assert.Equal(-1, Tags.Add(new TagInfo { TagName = "work", TagColor = "blue" }));
            Assert.Equal(0, Tags.Add(new TagInfo { TagName = "home", TagColor = "green" }));
            Assert.Equal(0, Tags.Update(new TagInfo { TagName = "work", TagColor = "blue" }));
            Assert.Equal("blue", Tags.FindById("work").TagColor);
            Assert.Equal(2, Tags.FindAll().Count);

            Assert.Equal(0, Tags.Delete(new TagInfo { TagName = "work" }));
            // For a missing tag, FindById returns an object with null fields rather than null.
            TagInfo unknown = Tags.FindById("work");
            Assert.Null(unknown.TagName);
            Assert.Null(unknown.TagColor);
            Assert.Equal("home", Assert.Single(Tags.FindAll()).TagName);
        }

        [Fact]
        public void TagLinksAreAddedUpdatedAndDeleted()
        {
            // No tag or file rows are added first, and the test expects links to be stored without
            // them.
            var link = new TagFileJoin { TagName = "work", FileReferenceNumber = 1, VolumeSerialNumber = Volume };
            var moved = new TagFileJoin { TagName = "home", FileReferenceNumber = 2, VolumeSerialNumber = Volume };
            Assert.Equal(0, TagLinks.Add(link));
            Assert.Equal(0, TagLinks.Add(new TagFileJoin { TagName = "work", FileReferenceNumber = 3, VolumeSerialNumber = Volume }));
            // Update replaces the row matching link with the values of moved, so the count stays
            // at 2.
            Assert.Equal(0, TagLinks.Update(link, moved));
            List<TagFileJoin> links = TagLinks.FindAll();
            Assert.Equal(2, links.Count);
            Assert.Contains(links, l => l.TagName == "home" && l.FileReferenceNumber == 2 && l.VolumeSerialNumber == Volume);

            Assert.Equal(0, TagLinks.Delete(moved));
            Assert.Equal(3UL, Assert.Single(TagLinks.FindAll()).FileReferenceNumber);
        }

        [Fact]
        public void EventsAreAddedUpdatedFoundAndDeleted()
        {
            var single = new EventInfo { EventId = "e1", EventName = "Review", StartTime = 10, EndTime = 20, OriginalStartTime = 10 };
            Assert.Equal(0, Events.Add(single));
            // The same EventId again returns -1.
            Assert.Equal(-1, Events.Add(single));
            Assert.Equal(0, Events.Add(new EventInfo { EventId = "e2", EventName = "Weekly", IsRecurrent = 1, RecurrenceRule = "FREQ=WEEKLY", IsChildOccurrence = 1, RecurrenceId = "r1", IsCancelled = 1 }));
            Assert.Equal(2, Events.FindAll().Count);

            single.EventName = "Retro";
            single.EndTime = 30;
            Assert.Equal(0, Events.Update(single));
            EventInfo found = Events.FindById("e1");
            // Fields left unset read back as 0 for the flags and null for the strings.
            Assert.Equal(("e1", "Retro", 10UL, 30UL, 0, null, 0, null, 10UL, 0), (found.EventId, found.EventName, found.StartTime, found.EndTime, found.IsRecurrent, found.RecurrenceRule, found.IsChildOccurrence, found.RecurrenceId, found.OriginalStartTime, found.IsCancelled));
            EventInfo weekly = Events.FindById("e2");
            Assert.Equal((1, "FREQ=WEEKLY", 1, "r1", 1), (weekly.IsRecurrent, weekly.RecurrenceRule, weekly.IsChildOccurrence, weekly.RecurrenceId, weekly.IsCancelled));
            // Reading the NULL columns must not leave the file locked for the next write.
            Assert.Equal(0, Tags.Add(new TagInfo { TagName = "after", TagColor = "red" }));

            Assert.Equal(0, Events.Delete(single));
            Assert.Null(Events.FindById("e1").EventId);
            Assert.Equal("e2", Assert.Single(Events.FindAll()).EventId);
        }

        [Fact]
        public void EventLinksAreAddedUpdatedAndDeleted()
        {
            var link = new EventFileJoin { FileReferenceNumber = 1, VolumeSerialNumber = Volume, EventId = "e1" };
            // Volume 7 has no drive, and the link is still expected to be accepted.
            var moved = new EventFileJoin { FileReferenceNumber = 2, VolumeSerialNumber = 7, EventId = "e2" };
            Assert.Equal(0, EventLinks.Add(link));
            Assert.Equal(0, EventLinks.Add(new EventFileJoin { FileReferenceNumber = 3, VolumeSerialNumber = Volume, EventId = "e1" }));
            Assert.Equal(0, EventLinks.Update(link, moved));
            List<EventFileJoin> links = EventLinks.FindAll();
            Assert.Equal(2, links.Count);
            Assert.Contains(links, l => l.EventId == "e2" && l.FileReferenceNumber == 2 && l.VolumeSerialNumber == 7);

            Assert.Equal(0, EventLinks.Delete(moved));
            Assert.Equal(3UL, Assert.Single(EventLinks.FindAll()).FileReferenceNumber);
        }

        private sealed class FailureListener : EventListener
        {
            public readonly List<EventWrittenEventArgs> Events = new List<EventWrittenEventArgs>();

            protected override void OnEventSourceCreated(EventSource eventSource)
            {
                // The EventSource name defaults to the class name. Only error-level events are
                // enabled.
                if (eventSource.Name == "ETWLogger")
                {
                    EnableEvents(eventSource, EventLevel.Error);
                }
            }

            protected override void OnEventWritten(EventWrittenEventArgs eventData) => Events.Add(eventData);
        }

        [Fact]
        public void AFailingCallReturnsMinusOneAndWritesAnErrorEvent()
        {
            // Disposing the listener stops it from receiving events after this test.
            using (var listener = new FailureListener())
            {
                // Volume 999 has no drive, so the insert fails on the foreign key and the
                // repository returns -1.
                Assert.Equal(-1, Files.Add(NewFile(1, "orphan", System.DateTime.Now, volume: 999)));
                EventWrittenEventArgs written = Assert.Single(listener.Events);
                Assert.Equal(EventLevel.Error, written.Level);
                // Payload[0] is the method name and Payload[1] is the exception message, in the
                // order ETWLogger writes them.
                Assert.Equal("Add", written.Payload[0]);
                Assert.Contains("FOREIGN KEY", (string)written.Payload[1]);
            }
        }
    }
}
