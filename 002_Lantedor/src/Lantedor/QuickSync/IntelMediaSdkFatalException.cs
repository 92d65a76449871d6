/*
 * A message-only exception derived from Exception, so catch blocks for IntelMediaSdkException or
 * ApplicationException don't catch it.
 */
using System;

namespace Lantedor.QuickSync
{
    public class IntelMediaSdkFatalException : Exception
    {
        #region Public Constructors

        public IntelMediaSdkFatalException(string message)
            : base(message)
        {
        }

        #endregion Public Constructors
    }
}
