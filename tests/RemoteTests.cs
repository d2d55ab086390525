using System;
using System.Net;
using System.Net.Sockets;
using ValroDor;
using Xunit;

namespace BravaTro.Tests
{
    // Удалённое управление: запросы DatabaseFactory (NewControl) к серверу BravaTro на 127.0.0.1
    public class RemoteTests
    {
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void RequestToSilentDeviceGivesConnectionError()
        {
            var factory = new DatabaseFactory();
            int port = FreePort();
            Assert.ThrowsAny<Exception>(() => factory.GetStatus("127.0.0.1", port));
            Assert.Equal("Не удалось открыть соединение: 127.0.0.1:" + port, factory.GetError());
        }
    }
}
