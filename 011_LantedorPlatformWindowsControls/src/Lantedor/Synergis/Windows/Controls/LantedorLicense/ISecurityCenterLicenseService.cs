using System;
using System.ServiceModel;

namespace Lantedor.Synergis.Windows.Controls.LantedorLicense
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LantedorLicense.ISecurityCenterLicenseService")]
    public interface ISecurityCenterLicenseService {

        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityCenterLicenseService/GetLicense", ReplyAction="http://tempuri.org/ISecurityCenterLicenseService/GetLicenseResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Lantedor.Synergis.Windows.Controls.LantedorLicense.InvalidPasswordException), Action="http://tempuri.org/ISecurityCenterLicenseService/GetLicenseInvalidPasswordExceptionFault", Name="InvalidPasswordException", Namespace="http://schemas.datacontract.org/2004/07/Lantedor.LicenseServices.SecurityCenter.Exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(Lantedor.Synergis.Windows.Controls.LantedorLicense.InvalidArgumentException), Action="http://tempuri.org/ISecurityCenterLicenseService/GetLicenseInvalidArgumentExceptionF" +
            "ault", Name="InvalidArgumentException", Namespace="http://schemas.datacontract.org/2004/07/Lantedor.LicenseServices.SecurityCenter.Exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(Lantedor.Synergis.Windows.Controls.LantedorLicense.NotConnectedException), Action="http://tempuri.org/ISecurityCenterLicenseService/GetLicenseNotConnectedExceptionFaul" +
            "t", Name="NotConnectedException", Namespace="http://schemas.datacontract.org/2004/07/Lantedor.LicenseServices.SecurityCenter.Exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.NotImplementedException), Action="http://tempuri.org/ISecurityCenterLicenseService/GetLicenseNotImplementedExceptionFaul" +
            "t", Name="NotImplementedException", Namespace="http://schemas.datacontract.org/2004/07/System")]
        [System.ServiceModel.FaultContractAttribute(typeof(Lantedor.Synergis.Windows.Controls.LantedorLicense.InsuffisentPrivilegesException), Action="http://tempuri.org/ISecurityCenterLicenseService/GetLicenseInsuffisentPrivilegesExcep" +
            "tionFault", Name="InsuffisentPrivilegesException", Namespace="http://schemas.datacontract.org/2004/07/Lantedor.LicenseServices.SecurityCenter.Exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(Lantedor.Synergis.Windows.Controls.LantedorLicense.InvalidValidationKeyException), Action="http://tempuri.org/ISecurityCenterLicenseService/GetLicenseInvalidValidationKeyExcepti" +
            "onFault", Name="InvalidValidationKeyException", Namespace="http://schemas.datacontract.org/2004/07/Lantedor.LicenseServices.SecurityCenter.Exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(Lantedor.Synergis.Windows.Controls.LantedorLicense.InvalidSystemIdException), Action="http://tempuri.org/ISecurityCenterLicenseService/GetLicenseInvalidSystemIdException" +
            "Fault", Name="InvalidSystemIdException", Namespace="http://schemas.datacontract.org/2004/07/Lantedor.LicenseServices.SecurityCenter.Exceptions" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(Lantedor.Synergis.Windows.Controls.LantedorLicense.WcfException), Action="http://tempuri.org/ISecurityCenterLicenseService/GetLicenseWcfExceptionFault", Name="WcfException", Namespace="http://schemas.datacontract.org/2004/07/Lantedor.Wcf.Exceptions")]
        string GetLicense(string validationKey, string systemId, string password, string version);
    }
}
