/*
 * Names a PTZ protocol with a legacy numeric id; equality, hashing, ordering and display use only
 * ProtocolName, so LegacyProtocolId never affects comparisons.
 */
using System;
using System.Windows;

namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
   [Serializable]
   public class SupportedProtocol : IComparable
   {
      #region Constructors
      /// <summary>
      /// Defaults to the name "None" and legacy id 0.
      /// </summary>
      public SupportedProtocol()
      {
         ProtocolName = "None";
         LegacyProtocolId = 0;
      }

      public SupportedProtocol(string inProtocolName, int legacyID)
      {
         ProtocolName = inProtocolName;
         LegacyProtocolId = legacyID;
      }
      #endregion


      #region IComparable Members

      public int CompareTo(object obj)
      {
         SupportedProtocol other = obj as SupportedProtocol;
         if (other != null)
         {
            // Orders by a culture-sensitive comparison of the names.
            return ProtocolName.CompareTo(other.ProtocolName);
         }
         // A null or non-SupportedProtocol argument compares as equal (0) instead of throwing.
         return 0;
      }

      #endregion

      #region Overriden Method(s)
      public override bool Equals(object obj)
      {
         // Two protocols with the same name but different legacy ids count as equal.
         return obj is SupportedProtocol && ProtocolName.Equals(((SupportedProtocol)obj).ProtocolName);
      }

      public override int GetHashCode()
      {
         return ProtocolName.GetHashCode();
      }

      public override string ToString()
      {
         return ProtocolName;
      }
      #endregion

      #region Properties

      public int LegacyProtocolId { get; set; }

      public string ProtocolName { get; set; }
      #endregion

   }
}
