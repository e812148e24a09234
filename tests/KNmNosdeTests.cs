/*
 * Starts the stub business service once for the test class on a free loopback port, under the
 * database name PROCESOS, and drives it through KNmNosde the way the desktop client does:
 * Set_Appserver, then ProgramLogin, then the calls. The stub keeps provider records in a static
 * table shared by every session and host in the process, so each test uses its own provider name.
 * The tests also pin how KNmNosde maps values: null to DBNull, DBNull to empty data, and faults to
 * COMException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Business;
using BusinessServer;
using Xunit;

public class ServerFixture : IDisposable
{
    public readonly int Port;
    public ServiceHost Host;

    public ServerFixture()
    {
        // Port 0 makes the OS pick a free port. The listener is stopped at once so the service
        // host can bind that number.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Host = BusinessService.Open(Port, "PROCESOS");
    }

    public void Dispose()
    {
        // xUnit disposes the fixture after every test of the class has run. The host is closed
        // here because a test may have replaced it.
        Host.Close();
    }
}

public class KNmNosdeTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture server;

    public KNmNosdeTests(ServerFixture server)
    {
        this.server = server;
    }

    KNmNosde Connect()
    {
        var client = new KNmNosde();
        client.Set_Appserver("localhost:" + server.Port, "PROCESOS");
        return client;
    }

    KNmNosde Login()
    {
        var client = Connect();
        object dataOut;
        string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "ADMIN" }, out dataOut, out error));
        return client;
    }

    [Fact]
    public void LoginReturnsUserAndDatabaseOrTheError()
    {
        var client = Connect();
        object dataOut;
        string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "ADMIN" }, out dataOut, out error));
        Assert.Equal(new object[] { "ADMIN", "PROCESOS" }, dataOut);

        // A fresh connection is used because a login is held per session. An empty user name makes
        // the stub return 1 with "The user is missing".
        Assert.Equal(1, Connect().ProgramLogin(new object[] { "" }, out dataOut, out error));
        Assert.Contains("user", error);
    }

    [Fact]
    public void RecordsAreStoredReadAndFound()
    {
        var client = Login();
        int errorCount, recsOut;
        object ownerData = "";
        // The stub returns null from AS_ApplyUpdates, so the client is expected to hand
        // DBNull.Value back.
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("REC", "1;Ana", 0, out errorCount, ref ownerData));
        client.AS_ApplyUpdates("REC", "2;Luis", 0, out errorCount, ref ownerData);

        object parameters = "Luis";
        // "Luis" acts as a substring filter, so only "2;Luis" of the two stored records matches.
        Assert.Equal("2;Luis", client.AS_GetRecords("REC", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal(1, recsOut);
        // The client is expected to reset the ref parameters to an empty string after the call.
        Assert.Equal("", parameters);

        parameters = DBNull.Value;
        Assert.Equal("1;Ana\n2;Luis", client.AS_GetRecords("REC", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        Assert.Equal(2, recsOut);

        Assert.Equal("1;Ana", client.AS_RowRequest("REC", "1;Ana", 0, ref ownerData));
    }

    [Fact]
    public void ExecuteDeleteRemovesRecords()
    {
        var client = Login();
        int errorCount, recsOut;
        object ownerData = "", parameters = "Ana";
        client.AS_ApplyUpdates("DEL", "1;Ana", 0, out errorCount, ref ownerData);
        client.AS_Execute("DEL", "DELETE", ref parameters, ref ownerData);
        // The stub writes the number of records removed back into parameters: here one, "1;Ana".
        Assert.Equal(1, parameters);

        parameters = DBNull.Value;
        Assert.Equal("", client.AS_GetRecords("DEL", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        Assert.Equal(0, recsOut);
    }

    [Fact]
    public void ProviderNamesParamsDataRequestAndGeneric()
    {
        var client = Login();
        int errorCount;
        object ownerData = "";
        client.AS_ApplyUpdates("NAMES", "x", 0, out errorCount, ref ownerData);
        // The record table is shared with the other tests, so the list is checked for membership,
        // not equality.
        Assert.Contains("NAMES", ((string)client.AS_GetProviderNames()).Split(','));
        // The stub's AS_GetParams returns the record count of the provider, which is one after the
        // single update.
        Assert.Equal(1, client.AS_GetParams("NAMES", ref ownerData));
        Assert.Equal("a|b", client.AS_DataRequest("NAMES", new object[] { "a", "b" }));
        Assert.Equal("", client.AS_DataRequest("NAMES", DBNull.Value));

        object dataOut;
        Assert.Equal(2, client.Generic(new object[] { "a", 7 }, out dataOut));
        Assert.Equal(new object[] { "a", 7 }, dataOut);
        Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
        // Passing DBNull.Value is expected to reach the service as a one-item array holding an
        // empty string.
        Assert.Equal(new object[] { "" }, dataOut);
    }

    [Fact]
    public void HelpersReachTheService()
    {
        var client = Login();
        Assert.True(Math.Abs((client.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        client.ActualizarSalidas("PRG01");
        client.AsignaEmpresa(new object[] { "EMP01" });
        object dataOut;
        // Each program name gets ".exe" and then the parameters after a space.
        client.BuscarPathProgramaArreglo(new object[] { "ventas", "compras" }, "-a", "A", "ADMIN", out dataOut);
        Assert.Equal(new object[] { "ventas.exe -a", "compras.exe -a" }, dataOut);
        Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));

        string error;
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1", "p" }, out dataOut, out error));
        // The stub returns the statement and the count of items after it: two items minus one
        // gives 1.
        Assert.Equal(new object[] { "SELECT 1", 1 }, dataOut);
        Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Contains("empty", error);
    }

    [Fact]
    public void CallBeforeLoginRaisesComExceptionWithTheFault()
    {
        // The stub throws a FaultException for a session that has not logged in. The client is
        // expected to raise it as a COMException carrying the fault text.
        var ex = Assert.Throws<COMException>(() => Connect().AS_GetProviderNames());
        Assert.Contains("not logged in", ex.Message);
    }

    [Fact]
    public void DroppedConnectionIsRebuiltAndLoginReplayed()
    {
        var client = Login();
        int errorCount, recsOut;
        object ownerData = "", parameters = DBNull.Value;
        client.AS_ApplyUpdates("RECON", "kept", 0, out errorCount, ref ownerData);

        // Restarting the host on the same port drops the client's session. Records survive because
        // the stub's table is static. The later call only succeeds if the client reconnects and
        // replays the login.
        server.Host.Close();
        server.Host = BusinessService.Open(server.Port, "PROCESOS");

        Assert.Equal("kept", client.AS_GetRecords("RECON", -1, out recsOut, 0, "", ref parameters, ref ownerData));

        // A second restart checks that recovery also works for a call made on an already-rebuilt
        // connection.
        server.Host.Close();
        server.Host = BusinessService.Open(server.Port, "PROCESOS");

        object dataOut;
        string error;
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
    }

    [Fact]
    public void DisposeReleasesTheChannel()
    {
        var client = Login();
        client.Dispose();
        // Once the client is disposed, its channel is gone, so any further call is expected to
        // fail as a COMException.
        Assert.Throws<COMException>(() => client.BuscarFechaServidor());
    }
}
