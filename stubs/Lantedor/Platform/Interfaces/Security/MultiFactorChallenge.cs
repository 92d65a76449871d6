// Stand-in for the platform's authentication contract (the framework assembly is not here): the additional
// information a directory asks for during a multi-factor log-on.
using System.Drawing;
using System.Text.RegularExpressions;

namespace Lantedor.Platform.Interfaces.Security
{
    public sealed class MultiFactorChallenge
    {
        public string ChallengeText { get; set; }

        /// <summary>
        /// An image shown with the text (a code to scan...), or null.
        /// </summary>
        public Bitmap ChallengeImage { get; set; }

        /// <summary>
        /// The longest response accepted; 0 for no limit.
        /// </summary>
        public int MaxResponseLength { get; set; }

        /// <summary>
        /// The form a response must have, or null for any.
        /// </summary>
        public Regex ExpectedResponsePattern { get; set; }
    }
}
