using System;
using Lantedor.StreamManagement;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class MulticastInterleavedRedirectorTests
    {
        private readonly MulticastInterleavedRedirector m_redirector = new MulticastInterleavedRedirector();

        private IAsyncResult Send()
        {
            return m_redirector.BeginSendData(1, new byte[4], 0, 4, null, null);
        }

        [Fact]
        public void BeginSendData_WithoutConnection_CompletesAtOnce()
        {
            Assert.True(Send().IsCompleted);
        }
    }
}
