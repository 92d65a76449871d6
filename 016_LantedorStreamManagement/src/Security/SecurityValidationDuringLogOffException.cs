/*
 * Raised by the builder when the media router certificate is unavailable, which it reports as log
 * off.
 */
using System;

namespace Lantedor.StreamManagement.Security
{
  public class SecurityValidationDuringLogOffException : ApplicationException
  {
    public SecurityValidationDuringLogOffException(
        string message,
        Exception innerException = null)
        : base(message, innerException)
    {
    }
  }
}
