/*
 * End-to-end tests of the OPC server. Most tests start a fresh OpcServerSession, wait for the
 * subsystem to log on, then act through one channel: client tag writes, directory state changes,
 * private form methods called by reflection, or file dialogs answered by a timer. Results are
 * checked both in the tags and in the directory, for example which camera a monitor tile holds.
 * The alarm-monitor removal test builds its object directly, without a session.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Microsoft.Win32;
using OPC_SecurityCenter;
using WtOPCsvr_Library;
using Xunit;

namespace Lantedor.Tests.OPCSecurityCenter
{
    /// <summary>
    /// The OPC server's jobs, from its start: tags from the configuration and the directory, directory events to
    /// tags, client writes to directory actions, exports, and the licence gates. The OPC toolkit's tag table is
    /// shared by the whole process, so these tests run one at a time.
    /// </summary>
    [Collection("OPC_SecurityCenter")]
    public class OpcServerTests
    {
        static string TileContent(OpcServerSession session, int tile)
        {
            // Tiles are child tile elements of monitor 10 in the directory, matched by their id
            // attribute. The element's text, attributes included, lets callers search it for a
            // camera Guid.
            XElement content = session.Directory.Find(OpcServerSession.Monitor10).Element.Elements("tile")
                .FirstOrDefault(t => (int)t.Attribute("id") == tile);
            // Returns null when monitor 10 has no tile with that id.
            return content == null ? null : content.ToString();
        }

        [Fact]
        public void Start_PublishesTheSettingsTheSubsystemAndTheDirectoryEntitiesAsTags()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));

                // 3 settings + 3 subsystem + 1 scenario + 2 cameras x 6 + zone x 2 + macro + 2 tiles of monitor 10
                Assert.Equal(24, session.Form.OPCInterface.listTags.Count);
                // This setting holds an int, while the other integer tags hold shorts. Each
                // expected value is typed to match, because the comparison is by object equality.
                Assert.Equal(2, OpcServerSession.Tag("SETTINGS.System_status_update[s]"));
                Assert.Equal((short)0, OpcServerSession.Tag("SC1.Connection"));
                Assert.Equal("Main building", OpcServerSession.Tag("SC1.Description"));
                Assert.Equal("Lobby camera", OpcServerSession.Tag("SC1.ENTITY1.Name"));
                // the licence counts no camera: in DEMO mode a camera shows its values with a bad quality
                Assert.Equal(WtOPCsvr_DLL.OPC_QUALITY_BAD, OpcServerSession.Quality("SC1.ENTITY1.Name"));
                Assert.Equal((short)1, OpcServerSession.Tag("SC1.ENTITY2.Running"));
                // Scenario 1 starts in its off state.
                Assert.Equal((short)0, OpcServerSession.Tag("SC1.Scenario1"));
                Assert.Equal("Perimeter", OpcServerSession.Tag("SC1.Zone30.Name"));
                Assert.Equal(WtOPCsvr_DLL.OPC_QUALITY_GOOD, OpcServerSession.Quality("SC1.Zone30.Name"));
                Assert.Equal((short)-1, OpcServerSession.Tag("SC1.MACRO50"));
                Assert.Equal((short)0, OpcServerSession.Tag("SC1.MonitorAlarmed10.Tile2"));

                // the default camera of the alarm monitor is shown on its tiles, and the entity list is kept
                Assert.Contains(OpcServerSession.Camera2.ToString(), TileContent(session, 2));
                // The entity list file is written into the session folder next to the
                // configuration.
                Assert.Contains(OpcServerSession.Camera1.ToString(), File.ReadAllText(Path.Combine(session.Folder, "ListObjects.xml")));
            }
        }

        [Fact]
        public void WrongPassword_TheLogonFailsAndTheSubsystemIsDisconnected_UntilTheReloadedConfigurationHasTheRightOne()
        {
            using (var session = new OpcServerSession("wrong"))
            {
                // Waits until the failed first logon has been handled, then checks the resulting
                // disconnected state.
                Assert.True(session.PumpUntil(() => !session.Form.OPCInterface.listSUBSYSTEM[0].firstDisconnectionStateActive));
                Assert.Equal(SUBSYSTEMConnectionState.Disconnected, session.Form.OPCInterface.listSUBSYSTEM[0].ConnectionState);
                // The Connection tag reads 1 while disconnected and 0 once logged on, as the end
                // of this test shows.
                Assert.Equal((short)1, OpcServerSession.Tag("SC1.Connection"));
                Assert.Null(OpcServerSession.Tag("SC1.ENTITY1.Name"));

                session.WriteConfiguration("secret", "North building");
                // The configuration file is rewritten and then reloaded through the private
                // update. The new description shows that the file was read again.
                OpcServerSession.Call("OPC_Update_XMLdate_to_OPCdate", session.Form, false);

                Assert.True(session.PumpUntil(session.IsLoggedOn));
                Assert.Equal("North building", OpcServerSession.Tag("SC1.Description"));
                session.AssertTag("SC1.Connection", (short)0);
            }
        }

        [Theory]
        [InlineData("Camera", "Offline", "CameraConnectionLostOn", "SC1.ENTITY1.Running", 0)]
        [InlineData("Camera", "Running", "MotionStarted", "SC1.ENTITY1.MotionState", 1)]
        [InlineData("Camera", "Running", "StartedRecordingOnCameraBySystemByScheduleOn", "SC1.ENTITY1.RecordingState", 3)]
        [InlineData("Alarm", "Active", "EntityAlarmed", "SC1.ENTITY1.ManualAlarm", 1)]
        [InlineData("Macro", "Running", "MacroStartedOn", "SC1.MACRO50", 1)]
        public void DirectoryEvent_ChangesTheTagOfItsEntity(string entity, string state, string eventType, string tag, int expected)
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));
                // The configuration ties alarm 20 to camera 1, so alarm events land on the ENTITY1
                // tags. The macro has its own MACRO50 tag.
                Guid guid = entity == "Camera" ? OpcServerSession.Camera1 : entity == "Alarm" ? OpcServerSession.Alarm20 : OpcServerSession.Macro50;

                session.Directory.SetState(guid, state, eventType);

                // AssertTag pumps until the event has been handled. The int is cast to short
                // because integer entity tags hold shorts.
                session.AssertTag(tag, (short)expected);
            }
        }

        [Fact]
        public void ScenarioWrite_ShowsTheScenarioEntityOnItsMonitor()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));

                // The configured scenario maps on to logical id 1 (camera 1) and off to logical id
                // 2 (camera 2), both shown on monitor 10.
                Assert.True(WtOPCsvr_DLL.WriteTag("SC1.Scenario1", (short)1));
                session.AssertTag("SC1.Scenario1", (short)1);
                Assert.Contains(OpcServerSession.Camera1.ToString(), TileContent(session, 1));

                Assert.True(WtOPCsvr_DLL.WriteTag("SC1.Scenario1", (short)0));
                session.AssertTag("SC1.Scenario1", (short)0);
                Assert.Contains(OpcServerSession.Camera2.ToString(), TileContent(session, 1));
            }
        }

        [Fact]
        public void ManualAlarmAndRecordingWrites_ActOnTheDirectoryAndItsEventsComeBackAsTags()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));

                // Written as an int; the tag reads back as a short once the program has handled
                // the write.
                Assert.True(WtOPCsvr_DLL.WriteTag("SC1.ENTITY1.ManualAlarm", 1));
                session.AssertTag("SC1.ENTITY1.ManualAlarm", (short)1);
                // The write activates alarm 20, the alarm configured for camera 1, with camera 1
                // as its source.
                Assert.Equal("Active", session.Directory.Find(OpcServerSession.Alarm20).State);
                Assert.Equal(OpcServerSession.Camera1.ToString(), session.Directory.Find(OpcServerSession.Alarm20)["source"]);

                Assert.True(WtOPCsvr_DLL.WriteTag("SC1.ENTITY1.RecordingState", 1));
                session.AssertTag("SC1.ENTITY1.RecordingState", (short)1);
                Assert.Equal("true", session.Directory.Find(OpcServerSession.Camera1)["recording"]);

                // The write to Running is refused outright: WriteTag returns false.
                Assert.False(WtOPCsvr_DLL.WriteTag("SC1.ENTITY1.Running", 0));
            }
        }

        [Fact]
        public void AlarmedStateWrite_PutsTheCameraOnAFreeTileOfItsAlarmMonitor_AndTheTileStaysAlarmedOnAFullUpdate()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));

                // MaxNumberCameraMonitorAlarmed of 2 gives monitor 10 two tiles, and camera 1
                // takes the first free one, tile 1.
                Assert.True(WtOPCsvr_DLL.WriteTag("SC1.ENTITY1.AlarmedState", 1));
                session.AssertTag("SC1.MonitorAlarmed10.Tile1", (short)1);
                Assert.Contains(OpcServerSession.Camera1.ToString(), TileContent(session, 1));

                // A full tag update must keep the tile states rather than reset them: tile 1 stays
                // 1 and tile 2 stays 0.
                OpcServerSession.Call("OPC_Tags_Update", session.Form, true);
                Assert.Equal((short)1, OpcServerSession.Tag("SC1.MonitorAlarmed10.Tile1"));
                Assert.Equal((short)0, OpcServerSession.Tag("SC1.MonitorAlarmed10.Tile2"));

                // Freeing the tile brings back camera 2, the camera set by
                // IDCameraDefaultMonitorAlarmed.
                Assert.True(WtOPCsvr_DLL.WriteTag("SC1.MonitorAlarmed10.Tile1", 0));
                session.AssertTag("SC1.MonitorAlarmed10.Tile1", (short)0);
                Assert.Contains(OpcServerSession.Camera2.ToString(), TileContent(session, 1));
            }
        }

        [Fact]
        public void AlarmOffForACameraNotOnTheMonitor_LeavesTheTileCyclingRunning()
        {
            // Built without a session or form; the timer is started by hand to see whether a
            // failed removal stops it.
            var monitor = new OPC_MonitorAlarmedCamera(null, 10, 2, 1000, 0);
            monitor.timerCycleTile.Start();

            // A Guid that was never placed is not found, so removal returns false and cycling
            // continues.
            Assert.False(monitor.removeCameraInMonitorAlarmed(Guid.NewGuid()));
            Assert.True(monitor.timerCycleTile.Enabled);
            // Stopped here so the timer does not keep ticking after the test.
            monitor.timerCycleTile.Stop();
        }

        [Fact]
        public void ReconnectionFrequencyWrite_SetsTheConnectionTimer_AndAValueOutOfRangeIsRefused()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));
                Timer connection = OpcServerSession.Field<Timer>(session.Form, "GUI_Timer_Connection");

                // The value is in seconds and the connection timer takes milliseconds, so 30
                // becomes 30000.
                Assert.True(WtOPCsvr_DLL.WriteTag("SETTINGS.System_status_update[s]", 30));
                session.AssertTag("SETTINGS.System_status_update[s]", 30);
                Assert.Equal(30000, connection.Interval);

                // The toolkit accepts this write, but 5000 is then rejected and the tag is
                // restored to 30. Pumping for 1.5 s gives the program time to do that.
                Assert.True(WtOPCsvr_DLL.WriteTag("SETTINGS.System_status_update[s]", 5000));
                session.Pump(1.5);
                Assert.Equal(30, OpcServerSession.Tag("SETTINGS.System_status_update[s]"));
                Assert.Equal(30000, connection.Interval);
            }
        }

        [Fact]
        public void StatusTimer_AppliesEveryQueuedValueToTheTagTree()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));
                OPC_Interface opc = session.Form.OPCInterface;
                var queue = OpcServerSession.Field<System.Collections.IList>(session.Form, "list_TAG_Update_Tree");
                // Clears what start-up queued, so only the three updates below are applied.
                queue.Clear();

                // These calls only queue values; nothing reaches the tree until the status timer
                // ticks.
                session.Form.OPC_TAG_Update(opc.objSettings.intReconnectionFrequencyProperty, 7);
                session.Form.OPC_TAG_Update(opc.listSUBSYSTEM[0].strDescriptionProperty, "Annex", 0);
                session.Form.OPC_TAG_Update(opc.listSUBSYSTEM[0].listOPC_Entity[0].nameProperty, "Hall camera", 0);
                OpcServerSession.Call("GUI_Timer_Status_Tick", session.Form, null, EventArgs.Empty);

                Assert.Empty(queue);
                var tree = OpcServerSession.Field<System.Collections.Generic.List<ObjNode>>(session.Form, "list_TreeData");
                // Node 0 of the tree holds the settings, and node 1 holds the subsystem. Child 1
                // of node 1 is the description, and child 4 is the first entity, whose child 0 is
                // its name. Values are stored as text.
                Assert.Equal("7", tree[0].Children[0].Value);
                Assert.Equal("Annex", tree[1].Children[1].Value);
                Assert.Equal("Hall camera", tree[1].Children[4].Children[0].Value);
            }
        }

        [Fact]
        public void TagExport_WritesEveryTagWithItsDescriptionAndClass()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));
                string path = Path.Combine(session.Folder, "tags.csv");

                // Armed before export_OPCTAG_CSV, which shows the save dialog and blocks until the
                // timer answers it.
                OpcServerSession.AnswerFileDialog(OpcServerSession.Field<System.Windows.Forms.SaveFileDialog>(session.Form, "saveFileDialog_Export_OPC_TAG"), path);
                session.Form.export_OPCTAG_CSV();

                string[] lines = File.ReadAllLines(path);
                Assert.Equal("Full Tag name;Tag description text;OPC Class", lines[0]);
                // Each line holds full name, short name and OPC class, separated by the configured
                // semicolon delimiter.
                Assert.Contains("SETTINGS.System_status_update[s];System_status_update[s];10", lines);
                Assert.Contains("SC1.ENTITY1.Name;Name;6", lines);
                // One header line plus one line per published tag.
                Assert.Equal(1 + session.Form.OPCInterface.listTags.Count, lines.Length);
            }
        }

        [Fact]
        public void EntityList_ShowsTheEntitiesOfTheCheckedTypes_AndExportsThem()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));
                OPC_Interface opc = session.Form.OPCInterface;
                // The constructor takes the interface by ref, which a property cannot be passed
                // as, so a local copy of the reference is used.
                using (var list = new FormListEntity(ref opc))
                {
                    list.Show();
                    var grid = OpcServerSession.Field<DataGridView>(list, "dataGridViewListEntity");
                    // Six rows, one per directory entity; unchecking Camera drops the two cameras.
                    Assert.Equal(6, grid.Rows.Count);

                    OpcServerSession.Field<CheckBox>(list, "checkBox_Camera").Checked = false;
                    Assert.Equal(4, grid.Rows.Count);

                    string path = Path.Combine(session.Folder, "entities.csv");
                    OpcServerSession.AnswerFileDialog(OpcServerSession.Field<System.Windows.Forms.SaveFileDialog>(list, "saveFileDialog_ListExport"), path);
                    list.export_ListEntity_CSV();
                    string[] lines = File.ReadAllLines(path);
                    Assert.Equal("Logical Id;Type;Name;Description;GUID", lines[0]);
                    // The zone has no description, so that column is empty.
                    Assert.Contains("30;Zone;Perimeter;;" + OpcServerSession.Zone30, lines);
                    // The export follows the filtered grid: a header and four rows.
                    Assert.Equal(5, lines.Length);
                }
            }
        }

        [Fact]
        public void RegisterAndUnregister_WriteAndRemoveTheServersClassEntries()
        {
            using (var session = new OpcServerSession())
            {
                // Registration writes under the current user's Classes key, named after the
                // configured OPC name, with the OPC description as its default value.
                string key = @"Software\Classes\" + OpcServerSession.ServerName;

                session.Form.OPC_Register();
                using (RegistryKey server = Registry.CurrentUser.OpenSubKey(key))
                {
                    Assert.Equal("Test server", server.GetValue(""));
                }

                session.Form.OPC_UnRegister();
                Assert.Null(Registry.CurrentUser.OpenSubKey(key));
            }
        }

        [Fact]
        public void ExpiredDemo_LeavesClientWritesUndone()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));
                // The licence is switched after logon, so the server is already running when the
                // licence becomes expired.
                session.Form.OPC_LicenseState = LicenseState.DEMOversionExpired;

                // The toolkit still accepts the write, but the program leaves it undone: after 1.5
                // s the tag reads 0 and camera 1 is not on tile 1.
                Assert.True(WtOPCsvr_DLL.WriteTag("SC1.Scenario1", (short)1));
                session.Pump(1.5);

                Assert.Equal((short)0, OpcServerSession.Tag("SC1.Scenario1"));
                Assert.DoesNotContain(OpcServerSession.Camera1.ToString(), TileContent(session, 1));
            }
        }

        [Fact]
        public void LicensedModeWithoutLicensedCameras_PublishesTheCamerasAsUnlicensed_AndTheZoneAsIs()
        {
            using (var session = new OpcServerSession())
            {
                Assert.True(session.PumpUntil(session.IsLoggedOn));
                session.Form.OPC_LicenseState = LicenseState.Licensed;

                // A full update republishes every tag under the new licence state.
                OpcServerSession.Call("OPC_Tags_Update", session.Form, true);

                // With no camera counted by the licence, camera tags show "Unlicensed" and -100
                // with bad quality. The zone keeps its real name.
                Assert.Equal("Unlicensed", OpcServerSession.Tag("SC1.ENTITY1.Name"));
                Assert.Equal((short)-100, OpcServerSession.Tag("SC1.ENTITY1.Running"));
                Assert.Equal(WtOPCsvr_DLL.OPC_QUALITY_BAD, OpcServerSession.Quality("SC1.ENTITY1.Running"));
                Assert.Equal("Perimeter", OpcServerSession.Tag("SC1.Zone30.Name"));
                Assert.Equal((short)-100, OpcServerSession.Tag("SC1.Scenario1"));

                // a state that an event brings is published through the same gate
                session.Directory.SetState(OpcServerSession.Camera1, "Offline", "CameraConnectionLostOn");
                // Waits for the entity's state in the interface to change, then pumps half a
                // second more so the tag publication can follow.
                Assert.True(session.PumpUntil(() => session.Form.OPCInterface.listSUBSYSTEM[0].listOPC_Entity[0].running == SUBSYSTEM_Entity_Running.Inactive));
                session.Pump(0.5);
                Assert.Equal((short)-100, OpcServerSession.Tag("SC1.ENTITY1.Running"));
            }
        }

        [Fact]
        public void About_ShowsTheBuiltInImage_WhenTheLogoFileIsMissing()
        {
            using (var session = new OpcServerSession())
            {
                session.Form.XMLInterface.objSettings.strPathImageLogo = Path.Combine(session.Folder, "missing.png");

                using (var about = new About(session.Form, new ProductActivation.Form_ViewLicense("", "", "OPC-SecurityCenter", "1.5.0.1", 0), 24))
                {
                    Assert.NotNull(OpcServerSession.Field<PictureBox>(about, "pictureBox_COMPANY_IMAGE").Image);
                    // The missing logo path is also cleared from the settings.
                    Assert.Equal("", session.Form.XMLInterface.objSettings.strPathImageLogo);
                }
            }
        }
    }
}
