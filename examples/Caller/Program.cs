// Does a COM caller's part: mono Caller.exe SERVER:PORT SERVICE USER PASSWORD
using System;
using AppServerComBridge;

namespace Caller
{
    static class Program
    {
        /// <summary>
        /// Arguments are read by position: host:port, service name, user, password. Fewer than four
        /// arguments ends in IndexOutOfRangeException before anything is sent.
        /// </summary>
        static void Main(string[] args)
        {
            var proxy = new AppServerComProxy();
            proxy.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = proxy.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            // Only a login result of 0 leads on to the other calls.
            if (login == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + proxy.BuscarFechaServidor());
                proxy.AsignaEmpresa(new object[] { "01" });
                int count = proxy.EjecutarSQL(new object[] { "SELECT * FROM NM_EMPLE" }, out dataOut, out error);
                // dataOut is cast to object[], so an answer of any other type throws
                // InvalidCastException here.
                Console.WriteLine("EjecutarSQL: " + count + " " + string.Join(" | ", (object[])dataOut));
                int errors;
                // owner and parameters are passed by ref, so the proxy may hand back different
                // values in them.
                object owner = null, parameters = DBNull.Value;
                proxy.AS_ApplyUpdates("EMPLEADOS", new object[] { "1001 ANA", "1002 LUIS" }, 0, out errors, ref owner);
                var records = (object[])proxy.AS_GetRecords("EMPLEADOS", -1, out count, 0, "", ref parameters, ref owner);
                Console.WriteLine("AS_GetRecords: " + count + " " + string.Join(" | ", records));
            }
            proxy.Dispose();
        }
    }
}
