// Stand-in for the directory client's event data (the framework assembly is not here): the proxy has logged on to the directory.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class LoggedOnEventArgs : System.EventArgs
    {
        /// <summary>
        /// The directory server logged on to.
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// What the directory's licence check found; a directory without a licence (the in-process one) gives NotValid.
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.License.LicenseValidationEnum LicenseValidationResult { get; set; } = Lantedor.Synergis.Common.Interfaces.License.LicenseValidationEnum.NotValid;

        public bool LicenseIsValid()
        {
            return LicenseValidationResult == Lantedor.Synergis.Common.Interfaces.License.LicenseValidationEnum.Valid;
        }
    }
}
