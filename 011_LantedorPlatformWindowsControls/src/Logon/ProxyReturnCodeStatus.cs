namespace Lantedor.Platform.Windows.Controls.Logon
{
    /// <summary>
    /// Status of a proxy return code, as sorted by <see cref="ProxyReturnCodeHelper"/>.
    /// </summary>
    public enum ProxyReturnCodeStatus
    {
        None,
        Success,
        Normal,
        Error
    }
}
