using System.Runtime.InteropServices;
using System.Text;

namespace RenbeTro
{
    /// <summary>
    ///  Class biding to the libraries functions related to License Code.
    /// </summary>
    /// <remarks>  
    ///  This class is should be used in the next types of the framework: 
    ///  * Microsoft Framework .NET 32 bits
    /// </remarks>
    public class BRADATOGenCodeInfo_DLL
    {
        /// <summary>
        /// Return the MAC Address
        /// </summary>
        /// <returns>Return the MAC Address</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern bool GetMACaddress();
        /// <summary>
        ///  Return the IP
        /// </summary>
        /// <param name="oIP">IP</param>
        /// <returns>Return the IP</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetIPAddressVal(StringBuilder oIP);
        /// <summary>
        /// Return the Computer Name
        /// </summary>
        /// <param name="oName">Computer Name</param>
        /// <returns>Return the Computer Name</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetName(StringBuilder oName);
        /// <summary>
        /// Return the Processor Name
        /// </summary>
        /// <param name="oCPU">Processor Name</param>
        /// <returns>Return the Processor Name</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetCPUType(StringBuilder oCPU);

        /// <summary>
        /// Return the Device Network
        /// </summary>
        /// <param name="oDevice">Device Network</param>
        /// <returns>Return the Device Network</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetDeviceNetwork(StringBuilder oDevice);

        /// <summary>
        /// Return the Session Key
        /// </summary>
        /// <param name="oKey">Session Key</param>
        /// <returns>Return the Session Key</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetVlaueKey(StringBuilder oKey);

        /// <summary>
        /// Return the Version
        /// </summary>
        /// <param name="oLicense">License Version</param>
        /// <returns>Return the Version</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetVersionDll(StringBuilder oLicense);
        /// <summary>
        /// Return the Unique Key
        /// </summary>
        /// <param name="License">License Entry</param>
        /// <param name="license">Unique Key</param>
        /// <returns>Return de Unique Key</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetGUID([MarshalAs(UnmanagedType.LPStr)] string License, StringBuilder license);

        /// <summary>
        /// Return the Number of Camera
        /// </summary>
        /// <param name="OPC_GUID">Number of Camera</param>
        /// <returns>Return the Number of Camera</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetNumberCamera([MarshalAs(UnmanagedType.LPStr)] string OPC_GUID);

        /// <summary>
        /// Return the Number of Gateways
        /// </summary>
        /// <param name="OPC_GUID">Number of Gateways</param>
        /// <returns>Return the Number of Gateways</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetNumberGateway([MarshalAs(UnmanagedType.LPStr)] string OPC_GUID);
        /// <summary>
        /// Return the number  of router for asset
        /// 
        /// </summary>
        /// <param name="OPC_GUID">number  of router for asset</param>
        /// <returns>Return the number  of router for asset</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetNumberKey1([MarshalAs(UnmanagedType.LPStr)] string OPC_GUID);
        /// <summary>
        /// Return the number of users in the OPC SERVER.
        /// </summary>
        /// <param name="OPC_GUID">number of users in the OPC SERVER.</param>
        /// <returns>Return  the number of users in the OPC SERVER.</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int GetNumberKey2([MarshalAs(UnmanagedType.LPStr)] string OPC_GUID);
        /// <summary>
        /// Decrypt Key
        /// </summary>
        /// <param name="buffer">Actual Key</param>
        /// <param name="oResult">Result key</param>
        /// <param name="LenCrypt">Key Length</param>
        /// <returns>Return the Key Decrypted</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int Decrypt([MarshalAs(UnmanagedType.LPStr)] string buffer, StringBuilder oResult, int LenCrypt);
        /// <summary>
        /// Encrypt Key
        /// </summary>
        /// <param name="buffer">Actual Key</param>
        /// <param name="oResult">Result key</param>
        /// <param name="LenCrypt">Key Length</param>
        /// <returns> Return the Key Encrypted</returns>
        [DllImport("BRADATOGenCodeInfo.dll")]
        public static extern int Encrypt([MarshalAs(UnmanagedType.LPStr)] string buffer, StringBuilder oResult, int LenCrypt);
    }
}
