namespace AppServerComBridge.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmPcctsWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IAppServerService {
        /// <summary>
        /// Metodo AS_ApplyUpdates: se implementa la interface IAppServer
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmPcctsWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Metodo AS_GetRecords: se implementa la interface IAppServer
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmPcctsWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Metodo AS_DataRequest: se implementa la interface IAppServer
        /// </summary>
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmPcctsWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Metodo AS_GetProviderNames: se implementa la interface IAppServer
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmPcctsWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        /// <summary>
        /// Metodo AS_GetParams: se implementa la interface IAppServer
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/AS_GetParams", ReplyAction="http://kactus/IKNmPcctsWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        /// <summary>
        /// Metodo AS_RowRequest: se implementa la interface IAppServer
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmPcctsWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// Metodo AS_Execute: se implementa la interface IAppServer
        /// </summary>
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/AS_Execute", ReplyAction="http://kactus/IKNmPcctsWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Método ProgramLogin que es llamado cuando se Ingresa a la Aplicacion.
        /// </summary>
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/ProgramLogin", ReplyAction="http://kactus/IKNmPcctsWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Método Generic: envía el conjunto de parámetros al servidor y devuelve el resultado.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/Generic", ReplyAction="http://kactus/IKNmPcctsWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Método que devuelve la fecha y hora del servidor. Retorna un DateTime.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmPcctsWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        /// <summary>
        /// Método que actualiza la fecha y hora de la última salida del sistema.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmPcctsWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// Buscar el path en el Arreglo de Programas
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmPcctsWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        /// <summary>
        /// Generar en Archivo de Relojes(RMT)
        /// </summary>
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/GenerarRMT", ReplyAction="http://kactus/IKNmPcctsWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        /// <summary>
        /// Asigna la empresa
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmPcctsWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Método EjecutarSQL: envía el conjunto de parámetros al servidor y devuelve el resultado.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcctsWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmPcctsWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
