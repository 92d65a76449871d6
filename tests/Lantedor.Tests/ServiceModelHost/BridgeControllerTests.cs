/*
 * Registers a bridge in the current application domain and checks that the pipe name and parent
 * process id it is given end up stored as domain data.
 */
using System;
using System.Diagnostics;
using Lantedor.ServiceModel.Host;
using Xunit;

namespace Lantedor.Tests.ServiceModelHost
{
    /// <summary>
    /// Shares the named collection with the service domain runner tests, so xUnit runs them one at
    /// a time, as both change process-wide state.
    /// </summary>
    [Collection("Process environment")]
    public class BridgeControllerTests
    {
        [Fact]
        public void RegisterBridge_InTheCurrentDomain_LoadsThePublishingBridgeLoader()
        {
            string previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                BridgeController.RegisterBridge("domain-2", string.Empty, "pipe-2", Process.GetCurrentProcess().Id);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }

            Assert.Equal("pipe-2", AppDomain.CurrentDomain.GetData("BridgePipeName"));
            Assert.Equal(Process.GetCurrentProcess().Id, AppDomain.CurrentDomain.GetData("ParentProcessId"));
        }
    }
}
