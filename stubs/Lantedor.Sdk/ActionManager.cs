// Stand-in for the directory server's client API (not available here): sends actions to the in-process directory,
// which applies them to its entities and raises the matching events. Tile contents are kept on the monitor's
// element as <tile id="n">content</tile>; a macro has nothing to run here, so it finishes as soon as it starts.
using System;
using System.Linq;
using System.Xml.Linq;
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk
{
    public class ActionManager
    {
        readonly Engine m_engine;

        internal ActionManager(Engine engine)
        {
            m_engine = engine;
        }

        /// <summary>
        /// Shows the content (tile content XML) in a tile of the monitor of that logical id.
        /// </summary>
        public void DisplayInTile(int monitorLogicalId, int tileId, string xmlContent)
        {
            DirectoryEntity monitor = m_engine.Directory.OfType(EntityType.Monitor.ToString()).FirstOrDefault(m => m.LogicalId == monitorLogicalId);
            if (monitor == null)
            {
                throw new ArgumentException("No monitor has the logical id " + monitorLogicalId, nameof(monitorLogicalId));
            }
            XElement content = XElement.Parse(xmlContent);
            lock (monitor.Element)
            {
                XElement tile = monitor.Element.Elements("tile").FirstOrDefault(t => (int)t.Attribute("id") == tileId);
                if (tile == null)
                {
                    tile = new XElement("tile", new XAttribute("id", tileId));
                    monitor.Element.Add(tile);
                }
                tile.ReplaceNodes(content);
            }
        }

        public void StartMacro(Guid macro)
        {
            Find(macro, EntityType.Macro);
            m_engine.Directory.SetState(macro, "Running", EventType.MacroStartedOn.ToString());
            m_engine.Directory.SetState(macro, "Stopped", EventType.MacroFinished.ToString());
        }

        public void StopMacro(Guid macro)
        {
            DirectoryEntity entity = Find(macro, EntityType.Macro);
            if (entity.State == "Running")
            {
                m_engine.Directory.SetState(macro, "Stopped", EventType.MacroAbortedByUser.ToString());
            }
        }

        /// <summary>
        /// Starts recording on the camera; a zero duration records until StopRecording.
        /// </summary>
        public void StartRecording(Guid camera, TimeSpan duration, bool isManual)
        {
            DirectoryEntity entity = Find(camera, EntityType.Camera);
            entity.Element.SetAttributeValue("recording", true);
            m_engine.Directory.RaiseEvent(entity, (isManual ? EventType.StartedRecordingOnCameraOn : EventType.StartedRecordingOnCameraBySystemByManualRecordingOn).ToString());
        }

        public void StopRecording(Guid camera)
        {
            DirectoryEntity entity = Find(camera, EntityType.Camera);
            entity.Element.SetAttributeValue("recording", false);
            m_engine.Directory.RaiseEvent(entity, EventType.StoppedRecordingOnCameraOn.ToString());
        }

        DirectoryEntity Find(Guid guid, EntityType type)
        {
            DirectoryEntity entity = m_engine.Directory.Find(guid);
            if (entity == null || entity.Type != type.ToString())
            {
                throw new ArgumentException(string.Format("No {0} has the guid {1}", type, guid));
            }
            return entity;
        }
    }
}
