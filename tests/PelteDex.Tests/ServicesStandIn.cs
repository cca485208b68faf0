using System;
using System.IO;
using Galrador;
using PelteDex.Services;
using PelteDex.StandInServer;
using Xunit;

namespace PelteDex.Tests
{
    /// <summary>
    /// Starts the stand-in hosts on a free loopback port for the services tests and points the services'
    /// address settings at them; the tests of the collection run one after another, as they share those
    /// settings.
    /// </summary>
    public class ServicesStandIn : IDisposable
    {
        public StandInServer.StandInServer Server { get; private set; }

        public ServicesStandIn()
        {
            Server = StandInServer.StandInServer.Start(0);
            ServiceConfigurationManager.UsdaServiceUrl = Server.BaseAddress;
            ServiceConfigurationManager.SnoothServiceUrl = Server.BaseAddress;
            ServiceConfigurationManager.WineComServiceUrl = Server.BaseAddress;
            ServiceConfigurationManager.TescoEndpoint = Server.BaseAddress + "/groceryapi_b1/soapservice.asmx";
            HttpRequestUtility.ExternalIPServiceUrl = Server.BaseAddress + "/checkip";
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("Services")]
    public class ServicesCollection : ICollectionFixture<ServicesStandIn>
    {
    }
}
