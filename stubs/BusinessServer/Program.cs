// Plain stand-in for the business application server, which can't be had here. It holds its data
// in memory: provider records are shared by all sessions of the process, the login and company
// belong to each session. It runs no SQL. Every answer is computed from the call's input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Business.ServiceReference;

namespace BusinessServer
{
    // Mono's WCF sends a FaultException's own text to the client only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class BusinessService : IBusinessService
    {
        static readonly Dictionary<string, List<string>> Records = new Dictionary<string, List<string>>();
        string user;
        string database;
        string company;

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args[1]);
            Console.WriteLine("BusinessServer listening on net.tcp://localhost:{0}/{1}", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port, string database)
        {
            var host = new ServiceHost(typeof(BusinessService));
            host.AddServiceEndpoint(typeof(IBusinessService), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://localhost:" + port + "/" + database);
            host.Open();
            return host;
        }

        static string Text(object value)
        {
            var items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", items.Select(Text)) + "}";
        }

        // Prints the call, then refuses it when the session has not logged in.
        void Call(string operation, params object[] args)
        {
            Console.WriteLine("{0}({1})", operation, string.Join(", ", args.Select(Text)));
            if (user == null)
                throw new FaultException(operation + ": the session has not logged in");
        }

        static List<string> Provider(string name)
        {
            List<string> records;
            if (!Records.TryGetValue(name, out records))
                Records[name] = records = new List<string>();
            return records;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin({0})", Text(pDataIN));
            var name = pDataIN == null || pDataIN.Length == 0 ? "" : Convert.ToString(pDataIN[0]);
            if (name == "")
            {
                pDataOUT = new object[0];
                pStError = "The user is missing";
                return 1;
            }
            user = name;
            database = OperationContext.Current.IncomingMessageHeaders.To.AbsolutePath.Trim('/');
            pDataOUT = new object[] { user, database };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Records)
                Provider(ProviderName).Add(Text(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            var filter = Params == null || Params.Length == 0 ? "" : Text(Params[0]);
            string[] found;
            lock (Records)
                found = Provider(ProviderName).Where(r => r.Contains(filter)).ToArray();
            if (Count > 0)
                found = found.Take(Count).ToArray();
            RecsOut = found.Length;
            return string.Join("\n", found);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return string.Join("|", Data.Select(Text));
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (Records)
                return string.Join(",", Records.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            lock (Records)
                return Provider(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            lock (Records)
                return Provider(ProviderName).FirstOrDefault(r => r == Text(Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            if (CommandText != "DELETE")
                throw new FaultException("AS_Execute: unknown command " + CommandText);
            var filter = Text(Params);
            lock (Records)
                Params = Provider(ProviderName).RemoveAll(r => r.Contains(filter));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(Text(p) + ".exe" + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = Text(pDataIN[0]);
            Console.WriteLine("company of {0} in {1}: {2}", user, database, company);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            var statement = pDataIN.Length == 0 ? "" : Text(pDataIN[0]);
            if (statement == "")
            {
                pDataOUT = new object[0];
                pStError = "The SQL statement is empty";
                return 1;
            }
            pDataOUT = new object[] { statement, pDataIN.Length - 1 };
            pStError = "";
            return 0;
        }
    }
}
