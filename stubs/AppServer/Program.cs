// Stand-in for the remote application server of IAppServerService, which can't be had here:
// a plain net.tcp host that computes each answer from what it receives, so that
// AppServerComProxy can run end to end. Start: mono AppServer.exe PORT USER PASSWORD
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerComBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        internal static string User, Password;
        // Rows and last params per provider name, shared by all sessions.
        static readonly Dictionary<string, List<object>> Rows = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object[]> LastParams = new Dictionary<string, object[]>();

        string user, company;

        void LoggedIn()
        {
            if (user == null)
                throw new FaultException("The session is not logged in");
        }

        List<object> Provider(string name)
        {
            LoggedIn();
            List<object> rows;
            if (!Rows.TryGetValue(name, out rows))
                throw new FaultException("Unknown provider: " + name);
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            user = null;
            if ((string)pDataIN[0] == User && (string)pDataIN[1] == Password)
                user = User;
            pDataOUT = user == null ? new object[0] : new object[] { user };
            pStError = user == null ? "Login rejected for user " + pDataIN[0] : "";
            return user == null ? 1 : 0;
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            company = (string)pDataIN[0];
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            Console.WriteLine("Exit: " + user + " " + pStCodProg + " " + DateTime.Now.ToString("s"));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(code => (object)(code + ".exe " + pStParams + " " + pStTipUsua + " " + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            File.WriteAllLines(company + ".rmt", pDataIN.Select(item => Convert.ToString(item)));
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            pDataOUT = new object[] { company, pDataIN[0] };
            pStError = "";
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedIn();
            lock (Rows)
            {
                if (!Rows.ContainsKey(ProviderName))
                    Rows[ProviderName] = new List<object>();
                Rows[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (Rows)
            {
                var rows = Provider(ProviderName);
                var records = (Count == -1 ? rows : rows.Take(Count)).ToArray();
                LastParams[ProviderName] = Params;
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LoggedIn();
            lock (Rows)
            {
                object[] found;
                return LastParams.TryGetValue(ProviderName, out found) ? found : null;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Rows)
                return Provider(ProviderName)[Convert.ToInt32(Row)];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LoggedIn();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            lock (Rows)
                return string.Join(",", Rows.Keys);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Rows)
            {
                var rows = Provider(ProviderName);
                if (CommandText != "DELETE")
                    throw new FaultException("Unknown command: " + CommandText);
                rows.Clear();
            }
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            AppServerService.User = args[1];
            AppServerService.Password = args[2];
            var address = "net.tcp://localhost:" + args[0] + "/KNmPcctsWCF";
            var host = new ServiceHost(typeof(AppServerService), new Uri(address));
            var endpoint = host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "");
            KactusDiscovery.KnownTypesBehavior.Apply(endpoint.Contract);
            host.Open();
            Console.WriteLine("Listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
