/*
 * Logs on to the in-process directory with the command line's credentials and prints the colours
 * of two event types from the event metadata. It then moves a camera out of an area and back
 * again, printing the child count at each step. Last, it builds a custom incident filter,
 * serializes it and rebuilds it from that text.
 */
using System;
using System.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Platform.Windows.Data.IncidentPlugins;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.CommandLine;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Lantedor.Synergis.Windows.Data.Events;

namespace Lantedor.Examples.PlatformWindowsData
{
    /// <summary>
    /// Usage: PlatformWindowsDataExample [/username name] [/password secret]  (defaults: admin, admin)
    /// </summary>
    static class Program
    {
        static readonly Guid MainBuilding = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0040");
        static readonly Guid ParkingCamera = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0002");

        static int Main(string[] args)
        {
            var arguments = new DefaultCommandLineArguments();
            // The arguments object is filled from the command line; an option that is not given
            // stays null and falls back to admin.
            CommandLine.Process(arguments, args);
            string user = arguments.Username ?? "admin";
            string password = arguments.Password ?? "admin";

            var client = new DirectoryClient(InProcessDirectory.Default);
            // The metadata is initialized with the same proxy before log-on.
            EventMetadataManager.Instance.Initialize(client.Proxy);
            // A refused log-on prints the user name and exits with 1.
            if (!client.LogOn(user, password))
            {
                Console.WriteLine("Log-on refused for " + user);
                return 1;
            }
            Console.WriteLine("Logged on as " + user + " (administrator: " + client.Proxy.IsAdministrator + ")");
            Console.WriteLine("PanelReset colour: " + EventMetadataManager.Instance[EventType.PanelReset].Color);
            Console.WriteLine("UserChange colour: " + EventMetadataManager.Instance[EventType.UserChange].Color);

            var entities = client.Proxy.EntityManager;
            var building = entities.GetEntity<IBOArea>(MainBuilding);
            var camera = entities.GetEntity<IBOEntity>(ParkingCamera);
            // If the camera is a child of the building, the three counts read n, n - 1 and n.
            Console.WriteLine(building.Name + " holds " + building.Children.Count + " entities");
            AreaHierarchicalRelation.RemoveChild(building, camera);
            Console.WriteLine("After moving out " + camera.Name + ": " + building.Children.Count);
            AreaHierarchicalRelation.AddChild(building, camera);
            Console.WriteLine("After moving it back: " + building.Children.Count);

            var filter = new CustomIncidentFilterSerializer();
            filter.AddCriterion("Camera", camera.Name, StringSearchMode.Contains);
            // This constructor rebuilds the criteria from the serialized text, so the printed list
            // shows what the round trip kept.
            var restored = new CustomIncidentFilterSerializer(filter.Serialize());
            Console.WriteLine("Incident filter: " + string.Join(", ", restored.Criteria.Select(c => c.Field + " " + c.SearchMode + " '" + c.Value + "'")));
            return 0;
        }
    }
}
