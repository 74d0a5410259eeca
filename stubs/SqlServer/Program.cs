// Stand-in for SQL Server: starts the TDS listener on 127.0.0.1 with the tables seeded from a file.
// Usage: dotnet run --project stubs/SqlServer [-- PORT [SEED_FILE]]
using SqlServerStandIn;

int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
string seedFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "seed.json");
using var server = new TdsServer(port, Database.Load(seedFile));
server.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
Thread.Sleep(Timeout.Infinite);
