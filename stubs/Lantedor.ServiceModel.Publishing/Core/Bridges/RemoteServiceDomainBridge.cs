// Stand-in for the service-model bridge of a service domain (not available here): the parent process is not
// here, so loading the bridge only tells the parent that the domain is up, by writing the service domain's
// id as one line to the write end of the anonymous pipe whose handle the parent gave (a file descriptor under Mono).
using System;
using System.IO;
using System.IO.Pipes;
using Microsoft.Win32.SafeHandles;

namespace Lantedor.ServiceModel.Publishing.Core.Bridges
{
    public static class RemoteServiceDomainBridge
    {
        public static void Load(string serviceDomainId, int parentProcessId, IntPtr writeHandle)
        {
            using (var stream = new AnonymousPipeClientStream(PipeDirection.Out, new SafePipeHandle(writeHandle, false)))
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLine(serviceDomainId);
            }
        }
    }
}
