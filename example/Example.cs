// Does the host's part, as a COM script would: Example.exe [server] [port]
using System;
using KactusBridge;

class Example
{
    static void Main(string[] args)
    {
        KactusComBridge bridge = new KactusComBridge();
        // With no arguments the host is localhost on port 8090, the port the AppServer stub uses
        // by default.
        bridge.Set_Appserver(args.Length > 0 ? args[0] : "localhost", args.Length > 1 ? args[1] : "8090");
        object dataOut;
        string error;
        // Logs in first; in the tests, calls that need a session fail with "No login in this
        // session" until a login succeeds.
        int result = bridge.ProgramLogin(new object[] { "ADMIN", "A", "2026-12-13", "/tmp/salidas", "KAC", "PRG01" }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + string.Join(", ", (object[])dataOut) + " " + error);
        Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
        bridge.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS empleado (codigo INTEGER, nombre TEXT)" }, out dataOut, out error);
        // Values after the SQL text bind in order to @p1, @p2 and so on.
        bridge.EjecutarSQL(new object[] { "INSERT INTO empleado VALUES (@p1, @p2), (@p3, @p4)", 1, "Ana", 2, "Luis" }, out dataOut, out error);
        bridge.EjecutarSQL(new object[] { "SELECT codigo, nombre FROM empleado" }, out dataOut, out error);
        Console.WriteLine("EjecutarSQL:\n" + string.Join("\n", (object[])dataOut) + error);
        int recsOut;
        // Count -1 means no row limit, and null command text reads the whole table.
        object param = DBNull.Value, ownerData = null;
        Console.WriteLine("AS_GetRecords:\n" + bridge.AS_GetRecords("empleado", -1, out recsOut, 0, null, ref param, ref ownerData));
        // After Dispose, calls on the bridge fail with ObjectDisposedException in a COMException.
        bridge.Dispose();
    }
}
