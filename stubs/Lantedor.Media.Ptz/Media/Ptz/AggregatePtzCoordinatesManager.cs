// Stand-in for the media library's PTZ coordinates managers (not available here): steers the PTZ cameras of a client
// and tells the positions they report. A PTZ camera is a device, which is not here: a camera added to the manager
// answers each command by reporting the position it was sent to (relative moves add to its last position).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Media.Events;
using Lantedor.StreamManagement;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Media.Ptz
{
    public sealed class AggregatePtzCoordinatesManager : IDisposable
    {
        readonly Dictionary<CameraIdentity, PtzCoordinates> m_cameras = new Dictionary<CameraIdentity, PtzCoordinates>();

        public AggregatePtzCoordinatesManager(IDatastoreProxy proxy, Guid networkId)
        {
        }

        public bool IsDisposed { get; private set; }

        public event EventHandler<PtzCoordinatesEventArgs> CoordinatesReceived;

        /// <summary>
        /// Starts following the cameras; false when the manager is disposed.
        /// </summary>
        public Task<bool> AddCameraAsync(List<CameraIdentity> cameras, string name)
        {
            if (IsDisposed)
            {
                return Task.FromResult(false);
            }
            lock (m_cameras)
            {
                foreach (CameraIdentity camera in cameras.Where(c => !m_cameras.ContainsKey(c)))
                {
                    m_cameras.Add(camera, null);
                }
            }
            return Task.FromResult(true);
        }

        public void RemoveCamera(List<CameraIdentity> cameras)
        {
            lock (m_cameras)
            {
                foreach (CameraIdentity camera in cameras)
                {
                    m_cameras.Remove(camera);
                }
            }
        }

        /// <summary>
        /// Sends a command to a camera that was added; the camera reports the position it goes to.
        /// </summary>
        public void ControlPtz(CameraIdentity camera, PtzCommand command)
        {
            PtzCoordinates requested;
            if (IsDisposed || command == null || !PtzCoordinates.TryParse(command.Argument3, out requested))
            {
                return;
            }
            PtzCoordinates reached;
            lock (m_cameras)
            {
                PtzCoordinates last;
                if (!m_cameras.TryGetValue(camera, out last))
                {
                    return;
                }
                reached = requested.CoordinatesType == PtzCoordinatesType.Relative && last != null
                    ? new PtzCoordinates(PtzCoordinatesType.Absolute, last.Pan + requested.Pan, last.Tilt + requested.Tilt, last.Zoom + requested.Zoom, command.UserGuid, command.UserAppGuid, null, camera.EncoderId)
                    : new PtzCoordinates(PtzCoordinatesType.Absolute, requested.Pan, requested.Tilt, requested.Zoom, command.UserGuid, command.UserAppGuid, null, camera.EncoderId);
                m_cameras[camera] = reached;
            }
            CoordinatesReceived?.Invoke(this, new PtzCoordinatesEventArgs(camera.CameraId, reached));
        }

        public void Dispose()
        {
            IsDisposed = true;
            lock (m_cameras)
            {
                m_cameras.Clear();
            }
        }
    }
}
