/*
 * Logs on to an in-process directory and creates an IWorkspace proxy over a host object. It then
 * runs the tiles module's loaders, after which the tile content builder service is read back from
 * the host's services. Main builds tile content from field collections and from entity ids, and
 * Print describes each result. Print and Name look entity names up through s_proxy, so Main has to
 * set it before the first Print.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Contents.Extensions;
using Lantedor.Synergis.Windows.Data.Modules.Loaders;
using Lantedor.Workspace.Services;

namespace SynergisTilesExample
{
    static class Program
    {
        /// <summary>
        /// What this host's workspace offers the tiles module: the directory's proxy and the services.
        /// </summary>
        sealed class HostWorkspace
        {
            /// <summary>
            /// The directory client's proxy, set by Main before the workspace proxy is created.
            /// </summary>
            public IDatastoreProxy Proxy { get; set; }

            /// <summary>
            /// The builder service is fetched from here after both loaders have run.
            /// </summary>
            public ServiceCollection Services { get; } = new ServiceCollection();
        }

        /// <summary>
        /// Static so that Name can reach the entity manager, and assigned once in Main right after
        /// logging on.
        /// </summary>
        static IDatastoreProxy s_proxy;

        static void Main()
        {
            // The directory is the file LANTEDOR_DIRECTORY names (stubs/data/directory.xml), else directory.xml here.
            var client = new DirectoryClient(InProcessDirectory.Default);
            // Logging on comes before Proxy is read on the next line.
            client.LogOn("admin", "admin");
            s_proxy = client.Proxy;
            var host = new HostWorkspace { Proxy = s_proxy };
            var workspace = MemberDispatchProxy.Create<IWorkspace>(host);

            // The loaders of the tiles module hand its content builder extension and its builder service to the workspace.
            new ContentBuildersLoader(workspace).Load(new List<Type> { typeof(DefaultContentBuilderExtension) });
            new SharedComponentsLoader(workspace).Load(new List<Type> { typeof(TileContentBuilderService) });
            var builder = host.Services.Get<ITileContentBuilderService>();

            // Fixed ids looked up through Name when printing; an id the directory lacks prints as
            // its own string.
            Guid lobby = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0001");
            Guid parking = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0002");
            Guid nightShift = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0082");

            var motion = new FieldsCollection();
            motion.Add("SourceEntityGuid", lobby);
            Print("Event on the lobby camera", builder.Build(motion));

            var incident = new FieldsCollection();
            incident.Add("IncidentGuid", Guid.NewGuid());
            // Adding a Guid to a string uses the Guid's hyphenated text, so the value is both ids
            // joined by a single ';'.
            incident.Add("GuidReference", lobby + ";" + parking);
            Print("Incident naming both cameras", builder.Build(incident));

            Print("Area", builder.Build(new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0040")));
            Print("Cardholder group", builder.Build(nightShift));
            // A fresh random id; if the builder gives null, Print writes "no content" instead of
            // failing.
            Print("Unknown entity", builder.Build(Guid.NewGuid()));
        }

        static void Print(string what, ITileContentGroup content)
        {
            if (content == null)
            {
                Console.WriteLine("{0}: no content", what);
                return;
            }

            // The title shows only for a TileContentGroup and the source only for IEventContent,
            // and contents that are not IEntityContent are left out of the list.
            string title = (content as TileContentGroup)?.Title;
            var eventContent = content as IEventContent;
            Console.WriteLine("{0}: {1}{2}{3} showing [{4}]", what, content.GetType().Name,
                title != null ? " \"" + title + "\"" : string.Empty,
                eventContent != null ? " from " + Name(eventContent.Source) : string.Empty,
                string.Join(", ", content.Contents.OfType<IEntityContent>().Select(c => Name(c.EntityGuid))));
        }

        static string Name(Guid entityGuid)
        {
            // When GetEntity gives null, the name falls back to the id's text.
            return s_proxy.EntityManager.GetEntity<IBOEntity>(entityGuid)?.Name ?? entityGuid.ToString();
        }
    }
}
