// Example: asks the licence-code wrapper for this machine's facts and for the licence's key, GUID and counts,
// and prints each answer (the count of characters written, or the number) with the text it gave.
using System;
using System.Text;
using RenbeTro;

namespace RenbeTroExample
{
    static class Program
    {
        static void Main()
        {
            Console.WriteLine("MAC address present: {0}", BRADATOGenCodeInfo_DLL.GetMACaddress());
            Print("IP address", BRADATOGenCodeInfo_DLL.GetIPAddressVal);
            Print("Computer name", BRADATOGenCodeInfo_DLL.GetName);
            Print("Processor", BRADATOGenCodeInfo_DLL.GetCPUType);
            Print("Network device", BRADATOGenCodeInfo_DLL.GetDeviceNetwork);
            Print("Session key", BRADATOGenCodeInfo_DLL.GetVlaueKey);
            Print("Library version", BRADATOGenCodeInfo_DLL.GetVersionDll);
            Print("GUID of the licence entry", text => BRADATOGenCodeInfo_DLL.GetGUID("OPC-SecurityCenter", text));

            string opcGuid = "460761AD-5320-48F9-9140-E3D7120F81CE";
            Console.WriteLine("Licensed cameras: {0}", BRADATOGenCodeInfo_DLL.GetNumberCamera(opcGuid));
            Console.WriteLine("Licensed gateways: {0}", BRADATOGenCodeInfo_DLL.GetNumberGateway(opcGuid));
            Console.WriteLine("Licensed key 1: {0}", BRADATOGenCodeInfo_DLL.GetNumberKey1(opcGuid));
            Console.WriteLine("Licensed key 2: {0}", BRADATOGenCodeInfo_DLL.GetNumberKey2(opcGuid));
            Print("Encrypt(\"secret\")", text => BRADATOGenCodeInfo_DLL.Encrypt("secret", text, 6));
        }

        static void Print(string what, Func<StringBuilder, int> call)
        {
            var text = new StringBuilder(256);
            int result = call(text);
            Console.WriteLine("{0}: {1} [{2}]", what, result, text);
        }
    }
}
