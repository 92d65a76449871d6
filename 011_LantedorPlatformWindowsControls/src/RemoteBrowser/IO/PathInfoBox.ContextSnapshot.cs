using System;
using System.Security;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser.IO
{
    public partial class PathInfoBox
    {
        /// <summary>
        /// What the box held when a validation was asked for, and what that validation found. A validation task works on
        /// its snapshot only, so the user may go on typing meanwhile.
        /// </summary>
        private sealed class ContextSnapshot
        {
            private ContextSnapshot()
            {
            }

            public string Path { get; private set; }

            public string Username { get; private set; }

            public SecureString Password1 { get; private set; }

            public SecureString Password2 { get; private set; }

            public RemoteFileBrowser.BrowserSelectionType BrowserSelectionType { get; private set; }

            public bool IsPathEmptyAllowed { get; private set; }

            public bool IsServerAvailable { get; private set; }

            /// <summary>
            /// A UNC path (\\server\share\...), reached with the account of the snapshot.
            /// </summary>
            public bool IsNetworkShare
            {
                get { return Path.StartsWith(@"\\", StringComparison.Ordinal); }
            }

            /// <summary>
            /// An account of the server itself (no domain, or the machine's own ".\"), which a remote share cannot check.
            /// </summary>
            public bool IsLocalUser
            {
                get
                {
                    if (string.IsNullOrEmpty(Username))
                    {
                        return false;
                    }
                    if (Username.StartsWith(@".\", StringComparison.Ordinal))
                    {
                        return true;
                    }
                    return Username.IndexOf('\\') < 0 && Username.IndexOf('@') < 0;
                }
            }

            public FailureReason FailureReason { get; private set; }

            /// <summary>
            /// The id of the text that tells of the failure.
            /// </summary>
            public int ErrorMsgId { get; private set; }

            public static ContextSnapshot Build(string path, string username, SecureString password, SecureString passwordConfirmation, RemoteFileBrowser.BrowserSelectionType browserSelectionType, bool isPathEmptyAllowed, bool isServerAvailable)
            {
                return new ContextSnapshot
                {
                    Path = (path ?? string.Empty).Trim(),
                    Username = (username ?? string.Empty).Trim(),
                    Password1 = password ?? new SecureString(),
                    Password2 = passwordConfirmation ?? new SecureString(),
                    BrowserSelectionType = browserSelectionType,
                    IsPathEmptyAllowed = isPathEmptyAllowed,
                    IsServerAvailable = isServerAvailable
                };
            }

            public void MarkValid()
            {
                FailureReason = FailureReason.None;
                ErrorMsgId = 0;
            }

            public void MarkPathRequired()
            {
                MarkPathRequired(4397);
            }

            public void MarkPathRequired(int errorMsgId)
            {
                FailureReason = FailureReason.PathRequired;
                ErrorMsgId = errorMsgId;
            }

            public void MarkInvalidCredentials(int errorMsgId)
            {
                FailureReason = FailureReason.InvalidCredentials;
                ErrorMsgId = errorMsgId;
            }

            public void MarkInvalidCredentials(FailureReason usernameFailure, FailureReason passwordFailure)
            {
                FailureReason = usernameFailure | passwordFailure;
                ErrorMsgId = 0;
            }
        }
    }
}
