/*
 * Exposes a WCF session channel to COM clients by forwarding each IAppServer data-access call and
 * each application call to the remote service and turning most failures into a COMException.
 * Set_Appserver builds the channel from valueA and valueB and stores them. ProgramLogin stores its
 * input. Together these let InicializaServer rebuild the channel and replay the login.
 * AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest
 * and EjecutarSQL react to a CommunicationException by calling InicializaServer and repeating the
 * call once, while the other methods only report the error. Dispose closes or aborts the channel
 * held in com.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using AppServerComBridge.ServiceReference;
using Midas;     
using KactusDiscovery;

namespace AppServerComBridge
{
    /// <summary>
    /// COM-visible proxy that forwards IAppServer and application calls to the remote service.
    /// Call Set_Appserver before using the other methods.
    /// </summary> 
    [ComVisible(true), Guid("0A87102D-D2D5-4257-9DEB-3F84587DE00E"), ProgId("KNmPcctsBD.KNmPccts"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class AppServerComProxy : AppServerComBridge.IAppServerComProxy, IAppServer, IDisposable
    {

		/// <summary>
		/// Appended after the exception type name in the COMException raised for timeouts and, in
		/// several application methods, for communication errors, so those callers see this fixed
		/// text rather than the exception's own message.
		/// </summary>
		string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        ///Private Access
        private IAppServerService com = null;

        ///Overview
		/// <summary>
        /// Constructs an instance of AppServerComProxy.
        /// </summary> 
        public AppServerComProxy()
		{
		}

		// Retry the call one time.
		private object g_data_in = null;
		/// <summary>
		/// Receives the output of the login replayed by InicializaServer.
		/// </summary>
		private object g_data_out = null;
		/// <summary>
		/// Error text from the replayed login; it becomes the COMException message when that login
		/// returns 1.
		/// </summary>
		private string g_Txterror = null;
        /// <summary>
        /// Arguments of the last Set_Appserver call, kept so InicializaServer can build a new
        /// channel with the same settings.
        /// </summary>
        private string g_valueA = null;
        private string g_valueB = null;

        /// <summary>
        /// Method that is called when there is an exception and we need ot open a new channel
        /// </summary>
        private void InicializaServer()
        {
				// The channel is rebuilt before the login because a faulted WCF channel can't
				// carry further calls. The login is then replayed with the data from the last
				// ProgramLogin call, since the contract requires a session and a new channel
				// starts a new one.
				Set_Appserver(g_valueA, g_valueB);
                // Only a result of 1 raises here; if the replayed login hits a communication error
                // or timeout, ProgramLogin returns 0 with the error text, so no exception is
                // thrown and the caller's second attempt still runs on the new channel.
                if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                    throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Creates a channel from valueA and valueB through ServiceWrapper and makes it the one
        /// every forwarding method uses; the arguments are stored first so a later reconnect
        /// reproduces them.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            var client = new KactusDiscovery.ServiceWrapper<IAppServerService>(valueA, valueB);
            // The channel being replaced, often faulted after a failure, is aborted so that its
            // connection does not stay open.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = client.Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        ///Implementation
        /// <summary>
        /// IAppServer::AS_ApplyUpdates redirected to the remote method AS_ApplyUpdates.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object mresult = null;
            try
            {
                mresult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which reaches the COM caller as a
                // Null variant instead of a null reference.
                return (mresult == null ? System.DBNull.Value : mresult);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException is caught before CommunicationException because it derives from
                // it; in this order a service-side fault is reported with its message and is not
                // retried.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // This second attempt runs inside the catch block, so if it fails its exception is
                // not caught by the clauses below and reaches the caller as is, without
                // COMException wrapping.
                mresult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (mresult == null ? System.DBNull.Value : mresult);

            }
            catch (TimeoutException te)
            {
                // A timeout is reported instead of retried, because the Delta may already have
                // been applied on the server.
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other exception becomes a COMException whose text is the type name joined
                // directly to the message, e.g. "System.InvalidCastException" immediately followed
                // by the message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// IAppServer::AS_GetRecords redirected to the remote method AS_GetRecords.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes an empty string and then, like any non-array value, is
            // wrapped in a one-element array because the service takes object[]. For example,
            // DBNull gives {""}, 7 gives {7}, and an object[] is passed unchanged.
            if (Params is System.DBNull)
                Params = "";
            object[] vParams;
            if (Params is object[] && !(Params is System.DBNull)) vParams = (object[])Params;
            else
            {
                vParams = new object[1];
                vParams[0] = Params;
            }
            object mresult = null;
            try
            {
                mresult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                // After the call the caller's Params is reset to an empty string; whatever the
                // service put back into vParams is not handed back.
                Params = "";
                return mresult;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                mresult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return mresult;

            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is handled like a communication failure:
                // the channel is rebuilt and the call repeated once.
                InicializaServer();
                mresult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return mresult;

            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// IAppServer::AS_DataRequest redirected to the remote method AS_DataRequest.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vData;
            // Anything other than DBNull is cast to object[] outside the try, so a value of
            // another type throws InvalidCastException unwrapped. A null stays null through the
            // cast and is sent as is, and DBNull becomes {""}.
            if (!(Data is System.DBNull)) vData = (object[])Data;
            else
            {
                vData = new object[1];
                vData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, vData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, vData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// IAppServer::AS_GetProviderNames redirected to the remote method AS_GetProviderNames.
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {
                // Same pattern as AS_DataRequest: a fault is reported, a communication failure is
                // reconnected and retried once, and a timeout is reported with the fixed
                // inactivity text.
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// IAppServer::AS_GetParams redirected to the remote method AS_GetParams.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                // OwnerData travels by reference, so the value the service returns replaces the
                // caller's.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// IAppServer::AS_RowRequest redirected to the remote method AS_RowRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                // Row is forwarded untouched, without the array conversion done by AS_GetRecords
                // and AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// IAppServer::AS_Execute redirected to the remote method AS_Execute.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // AS_Execute makes no retry: a communication failure is reported at once with its
                // own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Method ProgramLogin redirected to the remote method ProgramLogin.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call so InicializaServer can replay
                // exactly this login later, even if this attempt fails.
                g_data_in = p_data_in;
                // A p_data_in that is not an object[] throws InvalidCastException inside the try
                // and ends in the general catch, which reports only the message.
                object[] vrIn = (object[])p_data_in;
                object[] vrOut;
                int mresult = com.ProgramLogin(vrIn, out vrOut, out p_txtError);
                p_data_out = vrOut;
                return mresult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // Communication errors and timeouts are reported through the return value:
                // p_data_out is set to a boxed 0, p_txtError carries the exception message and the
                // method returns 0 instead of throwing.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// Method Generic redirected to the remote method Generic.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDatIn;
            // DBNull input is sent as {""}; any other value is cast outside the try, so a
            // non-array throws InvalidCastException without COMException wrapping.
            if (pDataIN is System.DBNull)
            { pDatIn = new object[1]; pDatIn[0] = ""; }
            else
                pDatIn = (object[])pDataIN;
            try
            {
                object[] vrOut;
                int mresult = com.Generic(pDatIn, out vrOut);
                pDataOUT = vrOut;
                return mresult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // No reconnect here: a communication failure yields the type name joined directly
                // to the fixed inactivity text.
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Method BuscarFechaServidor redirected to the remote method BuscarFechaServidor.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // These methods put two spaces between the type name and the text, e.g.
                // "System.ServiceModel.CommunicationException" then two spaces then Message.
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Method ActualizarSalidas redirected to the remote method ActualizarSalidas.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Method BuscarPathProgramaArreglo redirected to the remote method BuscarPathProgramaArreglo.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a pArrPrograma that isn't object[] ends as a
                // COMException starting with the InvalidCastException type name.
                object[] vrIn = (object[])pArrPrograma;
                object[] vrOut;
                com.BuscarPathProgramaArreglo(vrIn, pStParams, pStTipUsua, pStCodUsua, out vrOut);
                // pDataOUT is set only on success; every catch clause throws, so no out value is
                // needed on failure.
                pDataOUT = vrOut;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Method GenerarRMT redirected to the remote method GenerarRMT.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                    // As in BuscarPathProgramaArreglo, a wrong input type is wrapped as a
                    // COMException because the cast is inside the try; the service's int is
                    // returned unchanged.
                    object[] vrIn = (object[])pDataIN;
                    return com.GenerarRMT(vrIn);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Method AsignaEmpresa redirected to the remote method AsignaEmpresa.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                    // The input is cast inside the try, so a non-array value is reported as a
                    // COMException like any other error.
                    object[] vrIn = (object[])pDataIN;
                    com.AsignaEmpresa(vrIn);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Method EjecutarSQL redirected to the remote method EjecutarSQL.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // The cast is repeated in the catch block because vrIn from the try is out of
                // scope there.
                object[] vrIn = (object[])pDataIN;
                object[] vrOut;
                int mresult = com.EjecutarSQL(vrIn, out vrOut, out pStError);
                pDataOUT = vrOut;
                return mresult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After reconnecting, the statement is sent once more; a failure of this second
                // attempt propagates without wrapping.
                InicializaServer();
                object[] vrIn = (object[])pDataIN;
                object[] vrOut;
                int mresult = com.EjecutarSQL(vrIn, out vrOut, out pStError);
                pDataOUT = vrOut;
                return mresult;
            }
            catch (TimeoutException te)
            {
                // A timeout is reported instead of retried, because the statement may already
                // have run on the server.
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by AppServerComProxy.
        /// </summary> 
        /// <remarks>Call Dispose when you are finished using AppServerComProxy. The Dispose method leaves the object in an unusable state. 
        /// After calling Dispose, you must release all references to AppServerComProxy so that the garbage 
        /// collector can reclaim the memory that AppServerComProxy was occupying.</remarks>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on it throws; a channel in any other
                // state is closed so the session ends normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion
    }
}
