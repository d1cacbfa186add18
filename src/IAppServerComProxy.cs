using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace AppServerComBridge 
{
    /// <summary>
    /// The public interface of AppServerComBridge.
    /// </summary> 
    [ComVisible(true), Guid("89146C96-830A-4E25-AF63-7D4B1C16A71A")]
    public interface IAppServerComProxy
    {
        #region Methods
        /// <summary>
        /// Must be called before any other member. The two values are kept for automatic
        /// reconnects, and calling it again replaces the channel used by every later call.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Method ProgramLogin redirected to the remote method ProgramLogin.
        /// </summary>
        int ProgramLogin( object p_data_in, out object p_data_out, out string p_txtError);

        /// <summary>
        /// Method Generic redirected to the remote method Generic.
        /// </summary>
        int  Generic(object pDataIN, out object pDataOUT);
        /// <summary>
        /// Method BuscarFechaServidor redirected to the remote method BuscarFechaServidor.
        /// </summary>
        DateTime BuscarFechaServidor();
        /// <summary>
        /// Method ActualizarSalidas redirected to the remote method ActualizarSalidas.
        /// </summary>
        void ActualizarSalidas(string pStCodProg );
        /// <summary>
        /// Method BuscarPathProgramaArreglo redirected to the remote method BuscarPathProgramaArreglo.
        /// </summary>
        void BuscarPathProgramaArreglo(	object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT );
        /// <summary>
        /// Method GenerarRMT redirected to the remote method GenerarRMT.
        /// </summary>
        int GenerarRMT ( object pDataIN );
        /// <summary>
        /// Method AsignaEmpresa redirected to the remote method AsignaEmpresa.
        /// </summary>
        void AsignaEmpresa( object pDataIN );
        /// <summary>
        /// Method EjecutarSQL redirected to the remote method EjecutarSQL.
        /// </summary>
        int  EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);


        #endregion 
    } //end-interface
}
