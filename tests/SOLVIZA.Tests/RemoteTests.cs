/*
 * Exercises the remote-command answers and the snapshot data view. A DeviceInfo is serialized with
 * ProtobufSerializer, passed through Base64 and back, and deserialized again. Screen captures get
 * JSON headers from the snapshot list form, then are counted and deleted through the data manager
 * that DataManagers loads. Each snapshot test creates the SD card folder first and deletes it,
 * with all its contents, in a finally block. One test drives the list form's private handlers by
 * reflection to check that a selection does not survive a re-read of the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SOLVIZA.Core;
using SOLVIZA.Core.DataManager;
using SOLVIZA.Core.Settings;
using SOLVIZA.RemoteLink;
using SOLVIZA.RemoteLink.Serialization;
using SOLVIZA.UI.Snapshot;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// 001 SOLVIZA.RemoteLink, the protobuf answers of the remote commands, and
    /// 030 SOLVIZA.UI.Snapshot as Core's DataManagers loads it from the program folder, over an
    /// SD card folder made for the test ("SD Card" beside the tests, as on the device).
    /// </summary>
    [Collection("GUI")]
    public class RemoteTests
    {
        [Fact]
        public void DeviceInfoIsReadBackFromItsProtobufAnswer()
        {
            // As DATA:DEViceinfo? answers it.
            DeviceInfo info = new DeviceInfo();
            info.InitialData();
            // Encoding to Base64 and decoding again returns the same bytes, so a failure below
            // points at the serializer and not at the encoding.
            byte[] answer = Convert.FromBase64String(Convert.ToBase64String(new ProtobufSerializer().Serialize<DeviceInfo>(info)));

            DeviceInfo read = new ProtobufSerializer().Deserialize<DeviceInfo>(answer);
            // InitialData is expected to fill both SN and DeviceID with the host's serial number.
            Assert.Equal(SOLVIZAHost.SerialNumber, read.SN);
            Assert.Equal(SOLVIZAHost.SerialNumber, read.DeviceID);
            Assert.Equal(SOLVIZAHost.Model, read.Model);
            Assert.Equal(SOLVIZAHost.AppVersion.ToString(), read.MainVersion);
            Assert.Equal(info.ComponentsVersion, read.ComponentsVersion);
            // No manufacture date is expected to be filled in, so it reads back as
            // DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, read.ManufactureDate);
        }

        [Fact]
        public void SnapshotsAreCountedAndDeletedThroughThePlugIn()
        {
            Directory.CreateDirectory(FilePath.SDCard);
            try
            {
                // CopyScreen writes one capture into the snapshots folder. Single throws on zero
                // or several files, which relies on the folder having been created empty just
                // above.
                Core.Snapshot.Entity.CopyScreen();
                string first = Directory.GetFiles(FilePath.Snapshots).Single();
                // A copy under a second file name gives a second capture. The Time check below
                // expects its timestamp to be parsed from that name into the ISO form.
                File.Copy(first, Path.Combine(FilePath.Snapshots, "SOLVIZA_SNAP2026-01-02 03_04_05.png"));
                // The list screen writes each capture's JSON header and names the pair by its id.
                new SnapshotMgrForm().Dispose();

                // Exactly one SnapshotDataManager must be among the loaded data managers, or
                // Single throws.
                IDataView view = DataManagers.LoadDataManagers().OfType<SnapshotDataManager>().Single();
                Assert.Equal(2, view.GetResultCount());
                // Up to five headers are asked for, starting at the first. Each comes back as a
                // JSON string and is turned into a SnapshotHeader.
                var heads = view.GetResultInfos(0, 5).Select(h => Newtonsoft.Json.JsonConvert.DeserializeObject<SnapshotHeader>(h)).ToList();
                Assert.Contains(heads, h => h.Time == "2026-01-02T03:04:05");

                // Deleting by the first header's id must remove the capture and its JSON header,
                // leaving one result.
                Assert.True(view.DeleteResult(heads[0].ID.ToString()));
                Assert.Equal(1, view.GetResultCount());
                Assert.False(File.Exists(Path.Combine(FilePath.SnapshotHeaders, heads[0].ID + ".json")));
                // DeleteAllResult removes the remaining capture, so the count drops to zero.
                Assert.True(view.DeleteAllResult());
                Assert.Equal(0, view.GetResultCount());
            }
            finally
            {
                // The recursive delete removes captures and headers even when an assertion above
                // failed.
                Directory.Delete(FilePath.SDCard, true);
            }
        }

        [Fact]
        public void ACaptureUnselectedAfterTheListIsReadAgainStaysUnselected()
        {
            Directory.CreateDirectory(FilePath.SDCard);
            try
            {
                Core.Snapshot.Entity.CopyScreen();
                using (SnapshotMgrForm list = new SnapshotMgrForm())
                {
                    // call invokes a private instance method of the form by name, and field reads
                    // a private List<FileInfo> field. A renamed member makes GetMethod or GetField
                    // return null, so the test throws.
                    Func<string, object[], object> call = (name, args) => typeof(SnapshotMgrForm)
                        .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, args);
                    Func<string, List<FileInfo>> field = name => (List<FileInfo>)typeof(SnapshotMgrForm)
                        .GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
                    call("btnDelete_Tapped", new object[] { null, EventArgs.Empty });
                    // The Delete button has been tapped just before, and clicking the only capture
                    // then puts it into _selectedInfos.
                    call("item_Click", new object[] { field("_fileInfos").Single() });
                    // A snapshot taken meanwhile reads the list again.
                    call("UpdateResults", new object[0]);
                    // This click uses the FileInfo from the re-read list. It is expected to
                    // unselect the capture chosen before the re-read, leaving _selectedInfos
                    // empty.
                    call("item_Click", new object[] { field("_fileInfos").Single() });
                    Assert.Empty(field("_selectedInfos"));
                }
            }
            finally
            {
                Directory.Delete(FilePath.SDCard, true);
            }
        }
    }
}
