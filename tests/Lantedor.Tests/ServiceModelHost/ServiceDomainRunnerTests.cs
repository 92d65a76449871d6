/*
 * Starts service domains both inside this process and as a separate host process and checks what
 * they report to their parent through a write pipe. The pipe handle reaches the runner through an
 * environment variable, so every test that sets it clears it again in finally. The arguments are a
 * domain name and a parent process id.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using Lantedor.ServiceModel.Host;
using Xunit;

namespace Lantedor.Tests.ServiceModelHost
{
    [Collection("Process environment")]
    public class ServiceDomainRunnerTests
    {
        [Fact]
        public void Run_BringsTheServiceDomainUp_AndTellsTheParentThroughThePipe()
        {
            // An inbound pipe with an inheritable handle; the runner writes to its client end,
            // found through the environment variable, and the test reads lines from this end.
            using (var parentEnd = new AnonymousPipeServerStream(PipeDirection.In, HandleInheritability.Inheritable))
            using (var reader = new StreamReader(parentEnd))
            {
                Environment.SetEnvironmentVariable(EntryPoint32.WritePipeHandleEnvironmentKey, parentEnd.GetClientHandleAsString());
                try
                {
                    // The parent is this process, so Run does not wait for it to exit.
                    int result = ServiceDomainRunner.Run(new[] { "\"domain-1\"", Process.GetCurrentProcess().Id.ToString() });

                    Assert.Equal(0, result);
                    // The quotes around the domain name are gone in what the runner writes.
                    Assert.Equal("domain-1", reader.ReadLine());
                }
                finally
                {
                    Environment.SetEnvironmentVariable(EntryPoint32.WritePipeHandleEnvironmentKey, null);
                }
            }
        }

        [Fact]
        public void TheHost_RunsUntilItsParentExits_AndEndsAtOnceWhenTheParentIsGone()
        {
            string host = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lantedor.ServiceModel.Host.exe");
            // The shell sets the pipe variable to descriptor 3 and redirects descriptor 3 to
            // standard output, so whatever the host writes to its pipe is read from its output.
            Func<int, Process> startHost = parentId => Process.Start(new ProcessStartInfo("/bin/sh", $"-c \"LANTEDOR_SERVICEMODEL_WRITE_PIPE=3 mono '{host}' dom1 {parentId} 3>&1\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // A parent that exits by itself after two seconds.
            using (Process parent = Process.Start("sleep", "2"))
            using (Process hostProcess = startHost(parent.Id))
            {
                Assert.Equal("dom1", hostProcess.StandardOutput.ReadLine());
                Assert.True(hostProcess.WaitForExit(20000));
                Assert.True(parent.HasExited);
                Assert.Equal(0, hostProcess.ExitCode);

                using (Process orphan = startHost(parent.Id))
                {
                    Assert.True(orphan.WaitForExit(20000));
                    // The parent has already exited, and the host is expected to end with code
                    // 255.
                    Assert.Equal(255, orphan.ExitCode);
                }
            }
        }

        [Theory]
        [InlineData(3)]
        public void Run_WithAWrongArgumentCount_ReturnsMinusOne(int count)
        {
            // Three arguments where the other tests pass two.
            Assert.Equal(-1, ServiceDomainRunner.Run(Enumerable.Repeat("1", count).ToArray()));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not-a-handle")]
        public void Run_WithoutAValidWriteHandle_LogsTheErrorAndDoesNotStartTheBridge(string handle)
        {
            var error = new StringWriter();
            TextWriter previous = Console.Error;
            Console.SetError(error);
            Environment.SetEnvironmentVariable(EntryPoint32.WritePipeHandleEnvironmentKey, handle);
            try
            {
                Assert.Equal(-1, ServiceDomainRunner.Run(new[] { "domain-1", Process.GetCurrentProcess().Id.ToString() }));
            }
            finally
            {
                Console.SetError(previous);
                Environment.SetEnvironmentVariable(EntryPoint32.WritePipeHandleEnvironmentKey, null);
            }
            Assert.Contains("ERROR", error.ToString());
            Assert.Contains(EntryPoint32.WritePipeHandleEnvironmentKey + " environment variable is not set", error.ToString());
            // The error stops the run before any startup step is logged.
            Assert.DoesNotContain("Startup step", error.ToString());
        }
    }
}
