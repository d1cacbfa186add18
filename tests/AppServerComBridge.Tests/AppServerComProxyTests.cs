using System.Runtime.InteropServices;
using AppServerComBridge;
using Xunit;

namespace AppServerComBridge.Tests
{
    public class AppServerComProxyTests
    {
        [Fact]
        public void CallBeforeSetAppserverRaisesComException()
        {
            var proxy = new AppServerComProxy();
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }
    }
}
