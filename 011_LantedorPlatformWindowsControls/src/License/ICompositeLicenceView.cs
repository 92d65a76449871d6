namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// A view that shows a licence over several pages, which <see cref="LicenseViewPresenter"/> fills and arranges.
    /// </summary>
    public interface ICompositeLicenceView
    {
        LicenseOverviewPage LicenseOverviewPage { get; }

        LicenseSecurityCenterPage LicenseSecurityCenterPage { get; }

        LicenseSynergisPage LicenseSynergisPage { get; }

        LicenseMissionControlPage LicenseMissionControlPage { get; }

        LicenseOmnicastPage LicenseOmnicastPage { get; }

        LicenseAutoVuPage LicenseAutoVuPage { get; }

        LicensePlanManagerPage LicensePlanManagerPage { get; }

        LicenseMobile LicenseMobilePage { get; }

        LicenseCertificates LicenseCertificatesPage { get; }

        LicensePurchaseOrderPage LicensePurchaseOrderPage { get; }
    }
}
