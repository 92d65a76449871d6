using System;
using System.IO;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.ServiceModel.Interop;

namespace Lantedor.ServiceModel.Host
{
	internal static class BridgeController
	{
		/// <summary>
		/// Registers a web service bridge in an app domain so that it can communicate with the service domain
		/// </summary>
		/// <param name="serviceDomainId">The id of the service domain to connect with</param>
		/// <param name="assemblyPath">The path of the folder containing the assemblies to load</param>
		/// <param name="namedPipeName">The named pipe that needs to be created for communication</param>
		/// <param name="parentProcessId">The parent process id(this process)</param>
		public static void RegisterBridge(string serviceDomainId, string assemblyPath, string namedPipeName, int parentProcessId)
		{
			AppDomain appDomain;
			if (string.IsNullOrEmpty(assemblyPath))
			{
				// The logger name is only set when the bridge shares this domain.
				Logger.AppDomainName = serviceDomainId;
				appDomain = AppDomain.CurrentDomain;
			}
			else
			{
				var setupInfo = new AppDomainSetup {ApplicationBase = assemblyPath};
				appDomain = AppDomain.CreateDomain(serviceDomainId, null, setupInfo);
			}

			// The value is set before the loader is created, so it is already readable inside that
			// domain when the loader is constructed.
			appDomain.SetData("ParentProcessId", parentProcessId);
			// With an empty assemblyPath this yields the bare file name, so it resolves against
			// the current directory.
			var assembly = Path.Combine(assemblyPath ?? string.Empty, "Lantedor.ServiceModel.Publishing.dll");
			// In a separate domain this returns a proxy, so calls to RegisterBridge run inside
			// that domain.
			var serviceDomainBridgeLoader = (IServiceDomainBridgeLoader)appDomain.CreateInstanceFromAndUnwrap(assembly, "Lantedor.ServiceModel.Publishing.ServiceDomainBridgeLoader");
			serviceDomainBridgeLoader.RegisterBridge(namedPipeName);
		}
	}
}
