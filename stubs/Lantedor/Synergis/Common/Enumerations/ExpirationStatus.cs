// Stand-in for the framework's enumerations (the framework assembly is not here): how near a licence date is to its end.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ExpirationStatus
    {
        OK,
        Warning,
        Alarm,
        /// <summary>
        /// The licence does not cover this version of the product.
        /// </summary>
        DateVersion
    }
}
