// Does the desktop client's part: there is no COM here, so the class behind the ProgId
// KNmNosdeBD.KNmNosde is created directly, then called as the client calls it.
using System;
using Business;

class Program
{
    static void Main(string[] args)
    {
        var server = new KNmNosde();
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        var login = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: {0} {1} {2}", login, string.Join(", ", (object[])dataOut), error);
        Console.WriteLine("BuscarFechaServidor: {0}", server.BuscarFechaServidor());

        int errorCount, recsOut;
        object ownerData = "", parameters = DBNull.Value;
        Console.WriteLine("AS_ApplyUpdates: {0}", server.AS_ApplyUpdates("CLIENTES", "1;Example client", 0, out errorCount, ref ownerData));
        var records = server.AS_GetRecords("CLIENTES", -1, out recsOut, 0, "", ref parameters, ref ownerData);
        Console.WriteLine("AS_GetRecords: {0} record(s)\n{1}", recsOut, records);
        Console.WriteLine("AS_GetProviderNames: {0}", server.AS_GetProviderNames());
        server.Dispose();
    }
}
