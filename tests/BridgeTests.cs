/*
 * Runs KactusComBridge against the AppServer stub hosted in this process on a fixed port. xUnit
 * builds a new instance for each test, so the field initializers start a fresh host and bridge
 * every time, and Dispose closes both. Tests run one at a time because they share the port and the
 * static in-memory SQLite database. That database outlives every Restart, so each test creates its
 * own table under a name no other test uses. Restart drops the server sessions, which lets tests
 * check which bridge calls reconnect and log in again, and which only fail.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusBridge;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BridgeTests : IDisposable
{
    const int Port = 18090;
    const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    /// <summary>
    /// Index 3 is the path that the server joins to program names in BuscarPathProgramaArreglo.
    /// </summary>
    static readonly object[] Fields = { "ADMIN", "A", "2026-12-13", "/salidas", "KAC", "PRG01" };
    ServiceHost host = AppServer.BridgeService.Start(Port);
    KactusComBridge bridge = Connect();

    public void Dispose()
    {
        bridge.Dispose();
        host.Close();
    }

    static KactusComBridge Connect()
    {
        KactusComBridge connected = new KactusComBridge();
        connected.Set_Appserver("localhost", Port.ToString());
        return connected;
    }

    static object[] Login(KactusComBridge loggedIn)
    {
        object dataOut;
        string error;
        Assert.Equal(0, loggedIn.ProgramLogin(Fields, out dataOut, out error));
        return (object[])dataOut;
    }

    /// <summary>
    /// Closing the host ends every session and its login, but the tables stay because the database
    /// is static in the process.
    /// </summary>
    void Restart()
    {
        host.Close();
        host = AppServer.BridgeService.Start(Port);
    }

    /// <summary>
    /// Asserts success and an empty error; for a query, the returned rows have no header line, each
    /// a tab-joined line.
    /// </summary>
    object[] Sql(params object[] dataIn)
    {
        object dataOut;
        string error;
        Assert.Equal(0, bridge.EjecutarSQL(dataIn, out dataOut, out error));
        Assert.Equal("", error);
        return (object[])dataOut;
    }

    [Fact]
    public void ProgramLoginReturnsTheSixFields()
    {
        Assert.Equal(Fields, Login(bridge));
    }

    [Fact]
    public void EjecutarSQLCreatesInsertsWithParametersAndSelects()
    {
        Login(bridge);
        Sql("CREATE TABLE sql_test (codigo INTEGER, nombre TEXT)");
        // A statement with no result columns returns only its affected count, here two inserted
        // rows.
        Assert.Equal(new object[] { 2 }, Sql("INSERT INTO sql_test VALUES (@p1, @p2), (@p3, @p4)", 1, "Ana", 2, "Luis"));
        Assert.Equal(new object[] { "1\tAna", "2\tLuis" }, Sql("SELECT codigo, nombre FROM sql_test"));
    }

    [Fact]
    public void GenericReturnsTheServiceOutput()
    {
        Login(bridge);
        object dataOut;
        Assert.Equal(2, bridge.Generic(new object[] { "a", 5 }, out dataOut));
        Assert.Equal(new object[] { "a", 5 }, dataOut);
    }

    [Fact]
    public void BuscarFechaServidorReturnsTheServerDate()
    {
        // Client and server share one clock, so a one-minute window on each side allows for call
        // time.
        Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void SessionCallsReachTheSession()
    {
        Login(bridge);
        TextWriter console = Console.Out;
        StringWriter written = new StringWriter();
        Console.SetOut(written);
        try
        {
            bridge.AsignaEmpresa(new object[] { "EMP1" });
            bridge.ActualizarSalidas("PRG02");
            Assert.Equal(2, bridge.GenerarRMT(new object[] { "r1", "r2" }));
        }
        finally
        {
            Console.SetOut(console);
        }
        // The server logs with WriteLine into the captured writer, so splitting on newline leaves
        // a trailing empty string; company is EMP1 in every line because AsignaEmpresa ran first.
        Assert.Equal(new[] { "AsignaEmpresa user=ADMIN company=EMP1 args=EMP1", "ActualizarSalidas user=ADMIN company=EMP1 args=PRG02",
            "GenerarRMT user=ADMIN company=EMP1 args=r1,r2", "" }, written.ToString().Split('\n'));
    }

    [Fact]
    public void BuscarPathProgramaArregloReturnsOnePathAProgram()
    {
        Login(bridge);
        object dataOut;
        bridge.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x=1", "A", "ADMIN", out dataOut);
        // Each path is Fields[3] + "/" + program + "?" + params, as in "/salidas" + "/" + "P1" +
        // "?" + "x=1".
        Assert.Equal(new object[] { "/salidas/P1?x=1", "/salidas/P2?x=1" }, dataOut);
    }

    [Fact]
    public void ProviderReads()
    {
        Login(bridge);
        Sql("CREATE TABLE read_test (codigo INTEGER, nombre TEXT)");
        Sql("INSERT INTO read_test VALUES (1, 'Ana'), (2, 'Luis')");
        Assert.Contains("read_test", ((string)bridge.AS_GetProviderNames()).Split(','));
        // The one value binds to @p1, so codigo > 1 keeps only Luis.
        object param = new object[] { 1 }, owner = null;
        int recsOut;
        Assert.Equal("codigo\tnombre\n2\tLuis", bridge.AS_GetRecords("read_test", -1, out recsOut, 0, "SELECT * FROM read_test WHERE codigo > @p1", ref param, ref owner));
        // RecsOut counts lines minus the header: two lines give 1.
        Assert.Equal(1, recsOut);
        Assert.Equal("codigo\tnombre", bridge.AS_GetParams("read_test", ref owner));
        // Row 1 is looked up by SQLite rowid, which is Ana, the first inserted row.
        Assert.Equal("codigo\tnombre\n1\tAna", bridge.AS_RowRequest("read_test", 1, 0, ref owner));
        Assert.Equal("a\tb", bridge.AS_DataRequest("read_test", new object[] { "a", "b" }));
    }

    [Fact]
    public void ProviderWritesAreSeenByLaterReads()
    {
        Login(bridge);
        Sql("CREATE TABLE write_test (codigo INTEGER, nombre TEXT)");
        // With @p1 = 3 the delete condition is codigo < 2, which removes Ana and leaves Luis.
        object param = 3, owner = null;
        int errorCount;
        // The server returns null when every row is inserted, and the bridge gives that back as
        // DBNull.Value.
        Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("write_test", "codigo\tnombre\n1\tAna\n2\tLuis", 0, out errorCount, ref owner));
        Assert.Equal(0, errorCount);
        Assert.Equal(new object[] { "1\tAna", "2\tLuis" }, Sql("SELECT * FROM write_test"));
        bridge.AS_Execute("write_test", "DELETE FROM write_test WHERE codigo < @p1 - 1", ref param, ref owner);
        Assert.Equal(new object[] { "2\tLuis" }, Sql("SELECT * FROM write_test"));
    }

    [Fact]
    public void ReconnectsAndLogsInAgainAfterTheServerRestarts()
    {
        Login(bridge);
        Sql("CREATE TABLE reconnect_test (v TEXT)");
        object param = DBNull.Value, owner = null, dataOut;
        int count;
        string error;
        // Mono reports the dropped connection as a timeout, after which a write is not sent again.
        Restart();
        // The failed write is not retried: x never reaches the table, but the next call succeeds
        // because the bridge has reconnected and logged in again.
        Assert.Equal("System.TimeoutException" + Inactivity, Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("reconnect_test", "v\nx", 0, out count, ref owner)).Message);
        Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("reconnect_test", "v\na", 0, out count, ref owner));
        Restart();
        // A read after a restart succeeds straight away.
        Assert.Equal("v\na", bridge.AS_GetRecords("reconnect_test", -1, out count, 0, "", ref param, ref owner));
        Restart();
        // For EjecutarSQL, two spaces separate the exception type from the inactivity text;
        // AS_ApplyUpdates uses none. The y row is not inserted.
        Assert.Equal("System.TimeoutException  " + Inactivity, Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "INSERT INTO reconnect_test VALUES ('y')" }, out dataOut, out error)).Message);
        Assert.Equal(new object[] { "a" }, Sql("SELECT v FROM reconnect_test"));
    }

    [Fact]
    public void DisposeClosesTheChannelEvenAfterAFailedCall()
    {
        Login(bridge);
        Restart();
        object dataOut;
        // Generic does not reconnect, so it fails after the restart; Dispose must still close the
        // broken channel.
        Assert.Throws<COMException>(() => bridge.Generic(new object[0], out dataOut));
        bridge.Dispose();
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => bridge.Generic(new object[0], out dataOut)).Message);
    }

    [Fact]
    public void ProgramLoginReturnsOneWithTheFailureText()
    {
        object dataOut;
        string error;
        Assert.Equal(1, bridge.ProgramLogin(new object[] { "", "A", "2026-12-13", "/salidas", "KAC", "PRG01" }, out dataOut, out error));
        Assert.Equal("Login needs six fields and a user code", error);
        Login(bridge);
        Restart();
        // After a restart, ProgramLogin reports the failure through its return value and error
        // text instead of throwing.
        Assert.Equal(1, bridge.ProgramLogin(Fields, out dataOut, out error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void EjecutarSQLReturnsTheServiceError()
    {
        Login(bridge);
        object dataOut;
        string error;
        Assert.Equal(1, bridge.EjecutarSQL(new object[] { "SELECT * FROM missing_table" }, out dataOut, out error));
        Assert.Contains("no such table", error);
        Assert.Empty((object[])dataOut);
    }

    [Fact]
    public void FaultBecomesComExceptionWithTheFaultMessage()
    {
        object dataOut;
        // With no login, the server faults, and the bridge passes on only the fault text as the
        // COMException message.
        Assert.Equal("No login in this session", Assert.Throws<COMException>(() => bridge.Generic(new object[0], out dataOut)).Message);
        Assert.Equal("No login in this session", Assert.Throws<COMException>(() => bridge.AS_GetProviderNames()).Message);
    }

    [Fact]
    public void NullsAreSentAsOneEmptyString()
    {
        Login(bridge);
        object dataOut;
        // DBNull goes out as an array holding one empty string, which Generic echoes back with
        // length 1.
        Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
        Assert.Equal("", bridge.AS_DataRequest("x", DBNull.Value));
        Sql("CREATE TABLE null_test (v TEXT)");
        Sql("INSERT INTO null_test VALUES ('x')");
        object param = DBNull.Value, owner = null;
        int recsOut;
        Assert.Equal("v\nx", bridge.AS_GetRecords("null_test", -1, out recsOut, 0, null, ref param, ref owner));
        // The ref argument comes back holding the empty string that was sent in place of DBNull.
        Assert.Equal("", param);
        param = DBNull.Value;
        // typeof gives text, which shows @p1 was bound as an empty string and not as NULL.
        Assert.Equal("t\ntext", bridge.AS_GetRecords("null_test", -1, out recsOut, 0, "SELECT typeof(@p1) AS t", ref param, ref owner));
    }

    [Fact]
    public void ValuesThatAreNotArraysGiveInvalidCast()
    {
        Login(bridge);
        object dataOut;
        string error;
        // Where an object array is expected, any other value fails the cast, and the bridge
        // reports it as a COMException.
        Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => bridge.GenerarRMT("x")).Message);
        Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => bridge.AsignaEmpresa("x")).Message);
        Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => bridge.EjecutarSQL("x", out dataOut, out error)).Message);
    }

    [Fact]
    public void GenericAndBuscarFechaServidorDoNotReconnect()
    {
        Login(bridge);
        // A second bridge has its own session, so Generic can be checked on a channel separate
        // from the one BuscarFechaServidor uses.
        KactusComBridge other = Connect();
        Login(other);
        Restart();
        object dataOut;
        // The pattern accepts any System exception type; BuscarFechaServidor puts two spaces
        // before the inactivity text and Generic puts none.
        Assert.Matches(@"^System\.\S*Exception  " + Inactivity + "$", Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);
        Assert.Matches(@"^System\.\S*Exception" + Inactivity + "$", Assert.Throws<COMException>(() => other.Generic(new object[0], out dataOut)).Message);
        // Neither channel was replaced by a logged-in one, so a call that needs the login still fails.
        Assert.Throws<COMException>(() => bridge.GenerarRMT(new object[0]));
        Assert.Throws<COMException>(() => other.GenerarRMT(new object[0]));
        other.Dispose();
    }
}
