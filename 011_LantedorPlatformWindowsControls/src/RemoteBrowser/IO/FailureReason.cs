using System;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser.IO
{
    /// <summary>
    /// Why a path typed in a <see cref="PathInfoBox"/> is not valid.
    /// </summary>
    [Flags]
    public enum FailureReason
    {
        None = 0,
        PathRequired = 1,
        InvalidPath = 2,
        UsernameRequired = 4,
        UsernameInvalid = 8,
        PasswordRequired = 16,
        PasswordMismatch = 32,
        InvalidCredentials = 64
    }
}
