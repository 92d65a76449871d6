// Stand-in for the licence library (not available here; its keys are the maker's): what a validation key holds.
namespace Lantedor.Sentinel.Common.License
{
    public sealed class TChallengeInfo
    {
        public TChallengeInfo(string sid)
        {
            SID = sid;
        }

        /// <summary>
        /// The id of the machine that made the key.
        /// </summary>
        public string SID { get; }
    }
}
