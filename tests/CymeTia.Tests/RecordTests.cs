/*
 * Each test runs against a fresh temp folder that the constructor sets as
 * CoolMainContent.ElririaLoginUserRecordPath, the static path under which the tests expect the
 * record list's db.json to live, and Dispose deletes it. MakeRecord lays out one record folder on
 * disk (voice/voice.wav plus screenshot files whose content is their own name) and returns its
 * MeetRecordInfo without listing it anywhere. The tests then go through MeetRecordManagement's
 * save, reload, count and delete, the time stamps LocalRecordViewModel gives screens, a failed
 * server download and the password on a zipped record.
 */
using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Model;
using CymeTia.ViewModel;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CymeTia.Tests
{
    /// <summary>
    /// Local meeting records as the recorder leaves them: a folder of screenshots named by capture
    /// time in ms, the voice in its voice/ subfolder, listed in the signed-in user's db.json.
    /// </summary>
    public class RecordTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix gives every test its own folder, since xUnit creates a new instance of
        /// the class for each test.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "records-" + Guid.NewGuid().ToString("N"));

        public RecordTests()
        {
            Directory.CreateDirectory(root);
            // Static and shared with the code under test, so it is set before any
            // MeetRecordManagement is created; a new instance reads its list from here, as the
            // reloads below rely on.
            CoolMainContent.ElririaLoginUserRecordPath = root;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
            File.Delete(root + @"\db.json");
        }

        private MeetRecordInfo MakeRecord(string name, params string[] screens)
        {
            string dir = Path.Combine(root, name);
            Directory.CreateDirectory(Path.Combine(dir, "voice"));
            File.WriteAllText(Path.Combine(dir, "voice", "voice.wav"), "voice");
            foreach (string screen in screens)
                File.WriteAllText(Path.Combine(dir, screen), screen);
            // The record is only on disk here; it gets into db.json when a test adds it to a list
            // and calls SaveToDB.
            return new MeetRecordInfo { title = name, folderId = dir, IsVoiceFile = true };
        }

        [Fact]
        public void RecordsAreSavedReadCountedAndDeleted()
        {
            MeetRecordManagement db = new MeetRecordManagement();
            // With no records at all the count is an empty string, not "0".
            Assert.Equal("", db.GetNewRecordNumber());

            db.MeetRecordInfoList.Add(MakeRecord("a", "1.jpg"));
            db.MeetRecordInfoList.Add(MakeRecord("b", "1.jpg"));
            db.MeetRecordInfoList.Add(MakeRecord("c", "1.jpg"));
            db.MeetRecordInfoList[0].bOpen = true;
            db.MeetRecordInfoList[1].bSelected = true;
            db.SaveToDB();
            // The expected count is of records not yet opened: three records, the first with bOpen
            // set, give "2".
            Assert.Equal("2", db.GetNewRecordNumber());

            // A new instance reads db.json back, in the order it was saved.
            MeetRecordManagement read = new MeetRecordManagement();
            Assert.Equal(new[] { "a", "b", "c" }, read.MeetRecordInfoList.Select(r => r.title));
            // Selection is not kept.
            Assert.False(read.MeetRecordInfoList[1].bSelected);

            // A copy with the same folderId deletes the record and its folder.
            read.DeleteMeetRecord(new MeetRecordInfo { folderId = Path.Combine(root, "b") });
            // Deleting removes the record's folder from disk as well as the entry from the list.
            Assert.False(Directory.Exists(Path.Combine(root, "b")));
            Assert.Equal(new[] { "a", "c" }, new MeetRecordManagement().MeetRecordInfoList.Select(r => r.title));
            // Record a is opened, so only c is left to count, giving "1".
            Assert.Equal("1", read.GetNewRecordNumber());
        }

        [Fact]
        public void CountAfterAnotherUserSignsInSavesThatUsersList()
        {
            MeetRecordManagement db = new MeetRecordManagement();
            db.MeetRecordInfoList.Add(MakeRecord("a", "1.jpg"));
            db.SaveToDB();

            // Stands for another user signing in: the static path now points at a new folder,
            // while db still holds the first user's list in memory.
            CoolMainContent.ElririaLoginUserRecordPath = Directory.CreateDirectory(Path.Combine(root, "next")).FullName;
            MeetRecordManagement next = new MeetRecordManagement();
            next.MeetRecordInfoList.Add(MakeRecord("b", "1.jpg"));
            next.MeetRecordInfoList.Add(MakeRecord("c", "1.jpg"));
            next.SaveToDB();

            // The old instance counts the new user's two unopened records, so the count follows
            // the current path, not what db loaded.
            Assert.Equal("2", db.GetNewRecordNumber());
            db.DeleteMeetRecord(new MeetRecordInfo { folderId = Path.Combine(root, "b") });
            // Deleting through the old instance changes the list saved under the new user's path.
            Assert.Equal(new[] { "c" }, new MeetRecordManagement().MeetRecordInfoList.Select(r => r.title));
        }

        [Fact]
        public void EmptyDbFileReadsAsNoRecords()
        {
            // A db.json of zero bytes has to read as an empty list rather than throw.
            File.WriteAllText(root + @"\db.json", "");
            Assert.Empty(new MeetRecordManagement().MeetRecordInfoList);
        }

        [Fact]
        public void FailedServerDownloadLeavesNoFile()
        {
            // GetRecordFile downloads only files that do not exist yet.
            string file = Path.Combine(root, "1000.png");
            // The expected result is no file at the target path, since any file left there would
            // be taken as already downloaded.
            new ServerRecordViewModel().DownLoadFile(file, "https://api.meeting-records.example/public/no-such-file.png");
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void VoiceRecordScreensGetTheirTimeFromTheFirstScreen()
        {
            LocalRecordViewModel vm = new LocalRecordViewModel();
            vm.MeetRecordInfoList.Add(MakeRecord("r", "1600000004250.jpg", "1600000000000.jpg", "1600000001500.jpg"));
            vm.GetFileList(0);
            // Screens are named by capture time in ms and created out of order; each gets its
            // offset from the earliest, in time order: 1600000001500 − 1600000000000 gives 1500,
            // and 1600000004250 − 1600000000000 gives 4250.
            Assert.Equal(new long[] { 0, 1500, 4250 }, vm.FileInfoList.Select(f => f.time_stamp));
        }

        [Fact]
        public void SavedRecordOpensOnlyWithTheRecordPassword()
        {
            // LocalRecordWindow saves with CoolMainContent.zipPassword; ShowRecordViewModel opens
            // with it.
            MeetRecordInfo record = MakeRecord("z", "1.jpg", "2.jpg");
            string file = Path.Combine(root, "z.asgx");
            ZipHelper.ZipDir(record.folderId, file, 5, CoolMainContent.zipPassword);

            ZipHelper.UnZip(file, Path.Combine(root, "open"), CoolMainContent.zipPassword);
            // MakeRecord wrote each screen's name as its content, so this checks the unzipped
            // content, not just that the file exists.
            Assert.Equal("2.jpg", File.ReadAllText(Path.Combine(root, "open", "2.jpg")));
            // A wrong password has to fail with SharpZipLib's ZipException instead of producing
            // files.
            Assert.Throws<ICSharpCode.SharpZipLib.Zip.ZipException>(() => ZipHelper.UnZip(file, Path.Combine(root, "refused"), "another"));
        }
    }
}
