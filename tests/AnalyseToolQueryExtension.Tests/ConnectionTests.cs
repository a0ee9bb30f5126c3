using Npgsql;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace AnalyseToolQueryExtension.Tests;

[Collection(StandIn.Collection)]
public class ConnectionTests
{
    [Fact]
    public async Task BothClientsAnswerOnTheStandIn()
    {
        var mes = await MesDataBaseClient.GetConnection();
        var pa = await ProductAnalyseDataBaseClient.GetConnection();

        Assert.Equal("mes", mes.Database);
        Assert.Equal(("productanalyse", System.Data.ConnectionState.Open), (pa.Database, pa.State));
    }

    [Fact]
    public async Task MesReconnectsAfterTheServerEndsTheSession()
    {
        // ConnectionId is the PostgreSQL backend process id, which is the value
        // pg_terminate_backend takes to end this one session.
        var before = (await MesDataBaseClient.GetConnection()).ConnectionId;
        await EndSession(before);

        var after = await MesDataBaseClient.GetConnection();

        // A new process id shows that GetConnection opened a fresh session instead of returning
        // the dead one, and the query then shows that the new session works.
        Assert.NotEqual(before, after.ConnectionId);
        Assert.Equal("SN0001", (await new Query().GetWipInfo("SN0001")).Values[0].UnitId);
        // Without autoReconnect a lost session gives null
        await EndSession(after.ConnectionId);
        Assert.Null(await MesDataBaseClient.GetConnection(autoReconnect: false));
        // Reconnects so that later tests in the collection find a live session.
        await MesDataBaseClient.Connect();
    }

    /// <summary>The server ends the session, as an administrator or a restart would.</summary>
    private static async Task EndSession(string processId)
    {
        await using var admin = new NpgsqlConnection(Environment.GetEnvironmentVariable("ANALYSETOOL_MES_PG"));
        await admin.OpenAsync();
        // The second argument makes pg_terminate_backend wait up to 5000 ms for the backend to
        // exit, so the next GetConnection finds the session already gone.
        await new NpgsqlCommand($"SELECT pg_terminate_backend({processId}, 5000)", admin).ExecuteScalarAsync();
    }

    [Fact]
    public async Task BeforeConnectMesHasNoConnectionAndQueriesFail()
    {
        await MesDataBaseClient.Disconnect();
        try
        {
            // While IgnoreThrow is on, the query's failure comes back as null; once it is off, the
            // missing connection surfaces as a NullReferenceException.
            Assert.Null(await MesDataBaseClient.GetConnection());
            Assert.Null(await new Query().GetWipInfo("SN0001"));
            DebugTerminal.IgnoreThrow = false;
            await Assert.ThrowsAsync<NullReferenceException>(() => new Query().GetWipInfo("SN0001"));
        }
        finally
        {
            DebugTerminal.IgnoreThrow = true;
            await MesDataBaseClient.Connect();
        }
    }

    [Fact]
    public async Task WithoutTheSettingConnectFailsAsAnUnreachableServer()
    {
        var setting = Environment.GetEnvironmentVariable("ANALYSETOOL_MES_PG");
        Environment.SetEnvironmentVariable("ANALYSETOOL_MES_PG", null);
        try
        {
            var e = await Assert.ThrowsAsync<OracleException>(() => MesDataBaseClient.Connect());
            Assert.Equal(12545, e.Number);
            Assert.Null(await MesDataBaseClient.GetConnection(rawConnection: true));
        }
        finally
        {
            Environment.SetEnvironmentVariable("ANALYSETOOL_MES_PG", setting);
            await MesDataBaseClient.Connect();
        }
    }

    [Fact]
    public async Task ConnectAllConnectsProductAnalyseWhenMesFails()
    {
        var setting = Environment.GetEnvironmentVariable("ANALYSETOOL_MES_PG");
        await ProductAnalyseDataBaseClient.Disconnect();
        Environment.SetEnvironmentVariable("ANALYSETOOL_MES_PG", null);
        try
        {
            // ConnectAll must go on past the MES failure, so the ProductAnalyse client that was
            // disconnected above still gets opened.
            await new QueryTerminal().ConnectAll();

            Assert.Null(await MesDataBaseClient.GetConnection(rawConnection: true));
            Assert.Equal(System.Data.ConnectionState.Open, (await ProductAnalyseDataBaseClient.GetConnection(rawConnection: true))?.State);
        }
        finally
        {
            Environment.SetEnvironmentVariable("ANALYSETOOL_MES_PG", setting);
            await new QueryTerminal().ConnectAll();
        }
    }

    [Fact]
    public async Task ServerErrorsAreNullWhileIgnoreThrowIsOnAndThrownOtherwise()
    {
        var query = new Query();
        // The server rejects a statement on a missing table, and with IgnoreThrow on that error is
        // returned as null.
        Assert.Null(await query.GetResultCount("NO_SUCH_TABLE", "JOB", "'J1001'"));

        DebugTerminal.IgnoreThrow = false;
        try
        {
            var e = await Assert.ThrowsAsync<OracleException>(() => query.GetResultCount("NO_SUCH_TABLE", "JOB", "'J1001'"));
            Assert.Equal(900, e.Number);
        }
        finally
        {
            DebugTerminal.IgnoreThrow = true;
        }
        // The session is still usable after a statement error
        Assert.Equal(5, await query.GetResultCount("WIP.V_WIP_SUBSET_JOIN", "JOB", "'J1001'"));
    }

    [Fact]
    public void AMissingBlockThrowsEvenWithIgnoreThrow()
    {
        // QuerySelector throws a plain Exception that names the missing block, even though
        // IgnoreThrow is on at this point.
        var e = Assert.Throws<Exception>(() => QuerySelector.Get("DefaultQueries", "NoSuchBlock"));
        Assert.Contains("NoSuchBlock", e.Message);
        Assert.Throws<Exception>(() => QuerySelector.Get("NoSuchFile", "WipInfo"));
        // Block names match as a prefix: the shorter name stands first, so each gets its own block
        Assert.DoesNotContain("IS_HISTORY", QuerySelector.Get("DefaultQueries", "OrderInfo"));
        Assert.DoesNotContain("OFFSET", QuerySelector.Get("DefaultQueries", "OrderInventoryInfo"));
        Assert.DoesNotContain("'Y'", QuerySelector.Get("DefaultQueries", "EvaInfo"));
    }
}
