/*
 * Exercises three groups of archiver helpers. First, a camera-warning grouper receives the same
 * retention warning from two agents about one encoder, then loses one agent as a source and the
 * camera as an entity. Second, a port allocator runs over a list of used ports. Third, a new
 * archiver agent in the in-process directory gets its default configuration. WorkerThread runs
 * whatever it is given one action at a time on one background thread, and CameraGuidFinder turns
 * encoder ids into camera ids and announces deleted cameras through EntitiesRemoved.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lantedor;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.Enums;
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.DirectoryServer;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.Agent;
using Lantedor.VideoSurveillance.BusinessObjects;

namespace ArchiverCommonExample
{
    static class Program
    {
        /// <summary>
        /// Runs the work items one after the other on a thread of its own.
        /// </summary>
        sealed class WorkerThread : IBasicWorkerThread
        {
            /// <summary>
            /// The default BlockingCollection is backed by a ConcurrentQueue, so actions run in the
            /// order they were added, and the consumer blocks while the queue is empty.
            /// </summary>
            readonly BlockingCollection<Action> m_work = new BlockingCollection<Action>();

            public WorkerThread()
            {
                // CompleteAdding is never called, so this loop never ends; IsBackground is what
                // lets the process exit while the thread still waits.
                new Thread(() => { foreach (Action action in m_work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Returns at once; the action runs later on the worker thread, after every action
            /// queued before it.
            /// </summary>
            public void Push(Action action) { m_work.Add(action); }

            /// <summary>
            /// Must not be called from an action running on the worker thread: the wrapped action
            /// would queue behind the caller, and Wait would never return.
            /// </summary>
            public void PushAndBlock(Action action)
            {
                using (var done = new ManualResetEventSlim())
                {
                    m_work.Add(() => { action(); done.Set(); });
                    // The using disposes the event only after the wrapped action has set it.
                    done.Wait();
                }
            }
        }

        /// <summary>
        /// The agents report about encoders; their camera is the camera form of the encoder's id.
        /// </summary>
        sealed class CameraGuidFinder : ICameraGuidFinder
        {
            public event EventHandler<EventArgs<IEnumerable<Guid>>> EntitiesRemoved;

            /// <summary>
            /// Any id that is not an encoder id maps to Guid.Empty.
            /// </summary>
            public Guid GetCameraGuid(Guid entityId) { return entityId.IsVideoEncoderGuid() ? GuidUtilities.ToCameraId(entityId) : Guid.Empty; }

            public Guid GetFusionStreamGuid(Guid entityId) { return Guid.Empty; }

            /// <summary>
            /// Nothing is stored; deleting only raises EntitiesRemoved with the one camera id for
            /// whoever subscribed.
            /// </summary>
            public void Delete(Guid camera) { EntitiesRemoved?.Invoke(this, new EventArgs<IEnumerable<Guid>>(new[] { camera })); }
        }

        static void Main()
        {
            Guid encoder = GuidUtilities.ToVideoEncoderId(new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0001"));
            Guid agentA = new Guid("a0000000-0000-0000-0000-00000000000a"), agentB = new Guid("b0000000-0000-0000-0000-00000000000b");
            // {0} takes the days by which the file exceeds retention: 3 for agent A and 5 for
            // agent B. The other two attributes stay the same in both events.
            const string Xml = "<TooOldExpiredFileFound DaysExceedsRetentionBy=\"{0}\" AllowedExcessRetentionHours=\"120\" HoursBeforeExcessRetentionAreAccepted=\"24\"/>";

            var worker = new WorkerThread();
            var finder = new CameraGuidFinder();
            using (var grouper = new CameraWarningGrouper(worker, finder))
            {
                grouper.CameraWarningsForRoleChanged += (sender, e) => Console.WriteLine("Warning {0} on {1} camera(s): {2}{3}{4}",
                    e.WarningType, e.AffectedCameras.Count, e.LocalizedMessage ?? "(cleared)", Environment.NewLine, e.LocalizedDetails);

                // Both events carry the same type and the same encoder and differ only in agent
                // and day count.
                grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 1, agentA, encoder, string.Format(Xml, 3));
                grouper.ProcessEvent(OmnicastEvent.Application_TooOldExpiredFileFound, 1, agentB, encoder, string.Format(Xml, 5));
                grouper.RemoveSource(agentA);
                finder.Delete(GuidUtilities.ToCameraId(encoder));
                // The queue is FIFO, so once this empty action has run, every action queued before
                // it has run too, and only then does the using dispose the grouper.
                worker.PushAndBlock(() => { });
            }

            var usedPorts = new[] { 554, 555, 575, 15000, 16000 };
            // The search starts at 555, which is itself in the used list.
            Console.WriteLine("Free port for a new service: {0}", PortAllocator.FindFirstAvailablePort(usedPorts, 555));
            Console.WriteLine("Device ports of a new agent: {0}", PortAllocator.FindFirstAvailablePortRange(usedPorts, 5000, 15000, 65535));

            // A new agent set up on the recording server of the in-process directory (the file LANTEDOR_DIRECTORY names,
            // else directory.xml here): the server's drives, and ports off those the server and its roles take.
            var entities = new DirectoryClient(InProcessDirectory.Default).Proxy.EntityManager;
            var agent = entities.GetEntity<IBOArchiverAgent>(new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0402"));
            // The server entity is passed along with the agent; the agent's defaults come from
            // that server.
            ArchiverConfigHelper.InitializeAgentToDefaultValues(agent, entities.GetEntity<IBOServer>(new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0400")));
            var xml = (ArchiverAgentXml)XmlBusinessObjectBase.Deserialize(agent.SpecificConfigXml, typeof(ArchiverAgentXml));
            // Each drive group is stored as its own XML, so the first group is deserialized again;
            // a drive is marked as archiving when Enabled is set.
            Console.WriteLine("Drives of the new agent: {0}", string.Join(", ", XmlDriveGroup.Deserialize(xml.DriveGroups[0]).Drives.Select(d => d.FilePath + (d.Enabled ? " (archives)" : ""))));
            Console.WriteLine("Backup folder {0}, RTSP port {1}, unit control port {2}, device ports {3}-{4}", xml.ArchiveBackupPath, xml.RtspPort, xml.RtspPortUnitControl, xml.DeviceStartPort, xml.DeviceEndPort);
        }
    }
}
