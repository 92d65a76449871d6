/*
 * Describes video content tied to an access point group, adding only that group's GUID to the
 * general video content contract.
 */
using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
   public interface IAccessPointGroupVideoContent: IVideoContent
   {
      /// <summary>
      /// Gets the Access Point Group.
      /// </summary>
      Guid AccessPointGroup { get; }
   }
}
