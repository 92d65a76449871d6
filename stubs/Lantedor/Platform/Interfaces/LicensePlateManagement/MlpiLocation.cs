// Stand-in for the LPR contracts (not available here): a location (lot) of a parking facility, named by its tokens
// (the zone, then the row).
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.LicensePlateManagement
{
    public class MlpiLocation
    {
        public MlpiLocation(Guid id, IEnumerable<string> tokens)
        {
            Id = id;
            Tokens = new List<string>(tokens);
        }

        public Guid Id { get; }

        public List<string> Tokens { get; }

        public string GetName()
        {
            return string.Join(" ", Tokens);
        }
    }
}
