/*
 * Test harness that runs the OPC server form in-process. The constructor writes a configuration
 * into a temporary folder, publishes an in-memory directory of six entities as the default,
 * installs a Windows Forms synchronization context and runs the form's Load handler by reflection.
 * Tests then read and write toolkit tags, pump messages with PumpUntil so timers and directory
 * events are handled, and reach private members with Call and Field. Dispose runs the closing
 * handler, disposes the form, restores the previous context and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using OPC_SecurityCenter;
using WtOPCsvr_Library;
using Xunit;

namespace Lantedor.Tests.OPCSecurityCenter
{
    /// <summary>
    /// The OPC server program started as its window's Load starts it, from a configuration file and directory data
    /// of its own, behind the licence check: the refused licence leaves the program in its DEMO mode, which is
    /// running. The window is never shown; the test pumps its messages (timers, directory events).
    /// </summary>
    sealed class OpcServerSession : IDisposable
    {
        /// <summary>
        /// Fixed Guids, so the configuration's alarm reference and the tests' assertions can name
        /// the same entities.
        /// </summary>
        public static readonly Guid Camera1 = new Guid("0d0c0001-0000-4000-8000-000000000001");
        public static readonly Guid Camera2 = new Guid("0d0c0001-0000-4000-8000-000000000002");
        public static readonly Guid Monitor10 = new Guid("0d0c0001-0000-4000-8000-000000000010");
        public static readonly Guid Alarm20 = new Guid("0d0c0001-0000-4000-8000-000000000020");
        public static readonly Guid Zone30 = new Guid("0d0c0001-0000-4000-8000-000000000030");
        public static readonly Guid Macro50 = new Guid("0d0c0001-0000-4000-8000-000000000050");

        /// <summary>
        /// Used as the OPC name in the configuration and as the registry class key checked by the
        /// registration test.
        /// </summary>
        public const string ServerName = "Lantedor.Tests.OPC-SecurityCenter";

        readonly SynchronizationContext m_previousContext;

        /// <summary>
        /// The default password matches the directory's, so a session logs on unless a test passes
        /// another one.
        /// </summary>
        public OpcServerSession(string password = "secret")
        {
            Folder = Path.Combine(Path.GetTempPath(), "opc-securitycenter-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Folder);
            ConfigurationPath = Path.Combine(Folder, "Configurator.xml");
            WriteConfiguration(password, "Main building");

            Directory = new InProcessDirectory(new XDocument(new XElement("directory",
                new XAttribute("user", "operator"), new XAttribute("password", "secret"),
                Entity("Camera", Camera1, "Lobby camera", 1, "Running"),
                Entity("Camera", Camera2, "Parking camera", 2, "Running"),
                Entity("Monitor", Monitor10, "Control room", 10, "Running"),
                Entity("Alarm", Alarm20, "Intrusion", 20, "Inactive"),
                Entity("Zone", Zone30, "Perimeter", 30, "Normal"),
                Entity("Macro", Macro50, "Lock down", 50, "Stopped"))));
            // Default is static and shared by the process, so only one session may exist at a
            // time.
            InProcessDirectory.Default = Directory;

            m_previousContext = SynchronizationContext.Current;
            // Installed before the form exists, so callbacks posted to the current context queue
            // as messages on this thread and run when the test pumps.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Form = new Form1();
            // The path and the licence state must be set before Load runs, because Load starts the
            // program from that configuration.
            Form.XMLInterface.strPathXMLFile = ConfigurationPath;
            Form.OPC_LicenseState = LicenseState.DEMOversionRunning;
            // The form is never shown, so its Load handler is invoked directly with a null sender.
            Call("Form1_Load", Form, null, EventArgs.Empty);
        }

        public string Folder { get; }

        public string ConfigurationPath { get; }

        public InProcessDirectory Directory { get; }

        public Form1 Form { get; }

        /// <summary>
        /// The subsystem SC1 logs on to the directory as operator; one scenario shows camera 1 (on) or 2 (off) on
        /// monitor 10; alarm 20 belongs to camera 1; an alarmed camera 1 goes to monitor 10, which has two tiles.
        /// </summary>
        public void WriteConfiguration(string password, string description)
        {
            // The values are interpolated without escaping, so a password or description must
            // contain no XML special characters.
            File.WriteAllText(ConfigurationPath, $@"<OPC-SecurityCenter>
  <SETTINGS>
    <SYSTEM_STATUS_UPDATE>2</SYSTEM_STATUS_UPDATE>
    <RECONNECTION_FREQUENCY>-1</RECONNECTION_FREQUENCY>
    <DETAIL_LOG>1</DETAIL_LOG>
    <DEFAULT_VALUE_TAG>-1</DEFAULT_VALUE_TAG>
    <DELIMITER_CSV_EXPORT_FILE>;</DELIMITER_CSV_EXPORT_FILE>
    <FULL_EXPORT_FILE>0</FULL_EXPORT_FILE>
    <MaxNumberCameraMonitorAlarmed>2</MaxNumberCameraMonitorAlarmed>
    <IDCameraDefaultMonitorAlarmed>2</IDCameraDefaultMonitorAlarmed>
    <DelayCameraAlarmedCyclical>5000</DelayCameraAlarmedCyclical>
    <DelayMonitorAlarmedCheck>0</DelayMonitorAlarmedCheck>
  </SETTINGS>
  <OPC_PROTOCOL>
    <Delimiter>.</Delimiter>
    <OPC_name>{ServerName}</OPC_name>
    <OPC_description>Test server</OPC_description>
    <OPC_quality_Behavior>1</OPC_quality_Behavior>
  </OPC_PROTOCOL>
  <SUBSYSTEM>
    <ID>1</ID>
    <Description>{description}</Description>
    <TAG_Name>SC1</TAG_Name>
    <IP>localhost</IP>
    <UserName>operator</UserName>
    <Password>{password}</Password>
    <SCENARIO><ID>1</ID><ScenarioON_LantedorID>1</ScenarioON_LantedorID><ScenarioOFF_LantedorID>2</ScenarioOFF_LantedorID><Monitor_LantedorID>10</Monitor_LantedorID></SCENARIO>
    <ALARM><AlarmGUID>{Alarm20}</AlarmGUID><EntityGUID>{Camera1}</EntityGUID></ALARM>
    <MONITOR_ALARMED><ID>1</ID><OmnicastID_1>10</OmnicastID_1></MONITOR_ALARMED>
  </SUBSYSTEM>
</OPC-SecurityCenter>");
        }

        /// <summary>
        /// Pumps the window's messages until the condition holds (false after the time-out).
        /// </summary>
        public bool PumpUntil(Func<bool> condition, double seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before each pump, so a condition that already holds returns
            // at once.
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                // Runs every queued message, including timer ticks and posted directory events.
                // The 10 ms sleep keeps the loop from spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public void Pump(double seconds)
        {
            // A condition that never holds pumps for the full time, for tests that wait to see
            // that something does not happen.
            PumpUntil(() => false, seconds);
        }

        /// <summary>
        /// The value an OPC client reads from the tag (null when there is no such tag).
        /// </summary>
        public static object Tag(string name)
        {
            object value;
            ushort quality;
            // ReadTag returns false for an unknown tag, which is turned into null.
            return WtOPCsvr_DLL.ReadTag(name, out value, out quality) ? value : null;
        }

        public static ushort Quality(string name)
        {
            object value;
            ushort quality;
            WtOPCsvr_DLL.ReadTag(name, out value, out quality);
            return quality;
        }

        /// <summary>
        /// Waits until the tag reads the value.
        /// </summary>
        public void AssertTag(string name, object expected)
        {
            // The pump's result is ignored, so on time-out the assertion reports the value
            // actually read. Values compare with object Equals, so a short and an int of the same
            // number differ.
            PumpUntil(() => Equals(Tag(name), expected));
            Assert.Equal(expected, Tag(name));
        }

        public bool IsLoggedOn()
        {
            // This tag is absent while the subsystem is not logged on, as the wrong-password test
            // shows, so its presence marks a logon.
            return Tag("SC1.ENTITY1.Name") != null;
        }

        public static object Call(string method, object target, params object[] args)
        {
            // Finds private handlers by name. A missing name makes GetMethod return null; an
            // overloaded one makes it throw AmbiguousMatchException.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        public static T Field<T>(object target, string field)
        {
            // Reads a private field by name; the cast throws if the field's value is not a T.
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Answers the next file dialog that the code shows with the path, as a user would (Mono's dialog).
        /// </summary>
        public static void AnswerFileDialog(FileDialog dialog, string path)
        {
            // The timer must be armed before the caller shows the dialog, because ShowDialog
            // blocks. The 200 ms tick then lands inside the dialog's message loop.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // Stopped and disposed on its first tick, so the dialog is answered only once.
                timer.Stop();
                timer.Dispose();
                BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dialog)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", flags).GetValue(dialog)).PerformClick();
            };
            timer.Start();
        }

        public void Dispose()
        {
            // The closing handler runs with null arguments before the form is disposed and the
            // folder deleted.
            Call("Form1_FormClosing", Form, null, null);
            Form.Dispose();
            SynchronizationContext.SetSynchronizationContext(m_previousContext);
            System.IO.Directory.Delete(Folder, true);
        }

        static XElement Entity(string type, Guid guid, string name, int logicalId, string state)
        {
            // Each entity carries type, guid, name, logical id and state as attributes. The
            // configuration refers to entities by logical id (1, 2 and 10) or by Guid.
            return new XElement("entity", new XAttribute("type", type), new XAttribute("guid", guid), new XAttribute("name", name),
                new XAttribute("logicalId", logicalId), new XAttribute("state", state));
        }
    }
}
