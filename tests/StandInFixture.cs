/*
 * Reads the port from the GridConnection connection string and starts a TdsServer on it, with data
 * loaded from seed.json beside the test binaries. It stops the server on Dispose. The constants
 * are the client, user and token ids that every test sends.
 */
using System.Configuration;
using System.Data.SqlClient;
using SqlServerStandIn;
using Xunit;

namespace Brarolio.Service_DataAccessLayer.Tests
{
    /// <summary>Starts the SQL Server stand-in once for all tests, on the port of App.config.</summary>
    public sealed class StandInFixture : IDisposable
    {
        public const string Client = "c1000000-0000-0000-0000-000000000001";
        public const string User = "a1000000-0000-0000-0000-000000000001";
        public const string Token = "7a000000-0000-0000-0000-000000000001";

        private readonly TdsServer server;

        public StandInFixture()
        {
            var connection = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["GridConnection"].ConnectionString);
            // DataSource must have the form "host,port"; without a comma, Split returns one
            // element and index 1 throws.
            server = new TdsServer(int.Parse(connection.DataSource.Split(',')[1]), Database.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            server.Start();
        }

        public void Dispose() => server.Dispose();
    }

    /// <summary>
    /// The collection name must match the "StandIn" attribute on the test classes. The fixture is
    /// then built once and shared, and tests in the collection run one after another, not in
    /// parallel.
    /// </summary>
    [CollectionDefinition("StandIn")]
    public sealed class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }
}
