using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
   /// <summary>
   /// Describe a cash register content.
   /// </summary>
   /// <seealso cref="Lantedor.Synergis.Common.Interfaces.Tiles.ITileContent" />
   /// <seealso cref="Lantedor.Synergis.Common.Interfaces.Tiles.IPlaybackContent" />
   public interface ICashRegisterContent : ITileContentGroup, IPlaybackContent
   {
      /// <summary>
      /// The cash register shown by this content.
      /// </summary>
      Guid CashRegister { get; }
      /// <summary>
      /// The keywords that go with the cash register content.
      /// </summary>
      String Keywords { get; }
   }
}
