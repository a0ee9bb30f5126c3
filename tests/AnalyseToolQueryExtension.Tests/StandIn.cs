using AnalyseToolQueryExtension.Objects;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace AnalyseToolQueryExtension.Tests;

/// <summary>
/// The database clients, DebugTerminal and QueryLogging are static: every test that touches them
/// runs in this collection, one at a time, against the stand-in databases that
/// stubs/databases/start.sh loads (ANALYSETOOL_MES_PG, ANALYSETOOL_PA_PG).
/// </summary>
[CollectionDefinition(Collection, DisableParallelization = true)]
public class StandIn : ICollectionFixture<StandIn.Connected>
{
    public const string Collection = "stand-in databases";

    public sealed class Connected : IAsyncLifetime
    {
        public Task InitializeAsync() => new QueryTerminal().ConnectAll();
        public Task DisposeAsync() => Task.CompletedTask;
    }

    /// <summary>A plain "column = value" filter, as the app's grid filters make them.</summary>
    public sealed class Equal(string column, object value) : QueryFilter
    {
        public override (string clause, OracleParameter) GetWhere(int parmIndex)
            => value == null ? (null, null) : ($"{column} = :p{parmIndex}", new OracleParameter($":p{parmIndex}", value));
    }
}
