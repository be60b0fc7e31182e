using System;
using System.ServiceModel;
using KactusBridge;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BridgeTests : IDisposable
{
    const int Port = 18090;
    ServiceHost host = AppServer.BridgeService.Start(Port);
    KactusComBridge bridge = new KactusComBridge();

    public void Dispose()
    {
        bridge.Dispose();
        host.Close();
    }

    int Login(object user)
    {
        object dataOut;
        string error;
        bridge.Set_Appserver("localhost", Port.ToString());
        return bridge.ProgramLogin(new object[] { user, "A", "2026-12-13", "/salidas", "KAC", "PRG01" }, out dataOut, out error);
    }

    object[] Sql(params object[] dataIn)
    {
        object dataOut;
        string error;
        Assert.Equal(0, bridge.EjecutarSQL(dataIn, out dataOut, out error));
        return (object[])dataOut;
    }

    [Fact]
    public void ReadsBackAnInsertedRowAfterLogin()
    {
        Assert.Equal(0, Login("ADMIN"));
        Sql("CREATE TABLE IF NOT EXISTS first_test (name TEXT)");
        Sql("DELETE FROM first_test");
        Sql("INSERT INTO first_test VALUES (@p1)", "Ana");
        Assert.Equal(new object[] { "Ana" }, Sql("SELECT name FROM first_test"));
    }
}
