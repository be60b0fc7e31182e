/*
 * Exposes a COM-visible object that forwards each call from COM clients to a WCF service channel,
 * reshaping COM variants such as DBNull or single values into the object[] arguments the service
 * contract expects. Set_Appserver must run first, because it creates the channel that every other
 * method uses. ProgramLogin records its input so that InicializaServer can rebuild the channel and
 * log in again after a communication failure. Most AS_ methods and EjecutarSQL then retry once,
 * while the other methods only report. Server faults reach the caller as a COMException carrying
 * just their message; other failures also carry the exception's type name.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
#pragma warning disable 1591

namespace KactusBridge
{
    /// <summary>
    ///     MTSObject Class
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("377D2C88-AF9E-45A3-9D23-B1A9DADC3A32")]
    [ProgId("KNmNcrchBD.KNmNcrch")]
    public class KactusComBridge : IKactusComBridge, Midas.IAppServer, IDisposable
    {
        #region Variables globales y constantes
        /// <summary>
        /// Proxy for the sessionful service, created by Set_Appserver. Until then it is null, so a
        /// forwarding call fails with a NullReferenceException that the general catch turns into a
        /// COMException.
        /// </summary>
        private ServiceReference.IBridgeService com;
        /// <summary>
        /// Input of the most recent ProgramLogin call, kept so that InicializaServer can replay the
        /// same login on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login. It is overwritten on each reconnection and not
        /// read elsewhere in the class.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from a replayed login. When that login returns 1, it becomes the message of
        /// the COMException thrown by InicializaServer.
        /// </summary>
        private String g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, remembered so that reconnection
        /// targets the same endpoint.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        #endregion
        #region Metodos Públicos
        /// <summary>
        /// Appended after the exception type name for timeouts and communication failures. Some
        /// methods join the two with two spaces and others with no separator.
        /// </summary>
        private readonly String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KactusComBridge()
        {
        }
        #endregion

        #region Metodos Privados

        /// <summary>
        /// Inicializa los atributos del objeto distribuido en el servidor.
        /// </summary>
        private void InicializaServer()
        {
            // Replaces the broken channel and then logs in again. The contract requires a session,
            // so a new channel starts a new session that has not yet seen the login. Reconnection
            // needs a prior ProgramLogin, because g_data_in supplies the login data.
            Set_Appserver(g_servidor, g_puerto);
            //Si la conexion se pierde por X razon, se ejecuta el programlogin por defecto para evitar mayores problemas
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Inicializa los atributos del objeto WCF.
        /// </summary>
        /// <param name="servidor">IP o Nombre del Servidor</param>
        /// <param name="puerto">Puerto del Servidor</param>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            // The wrapper's Channel becomes the single proxy shared by every call of this object.
            ServiceWrapper<KactusBridge.ServiceReference.IBridgeService> _wrapper = new ServiceWrapper<KactusBridge.ServiceReference.IBridgeService>(servidor, puerto);
            // Each call aborts the previous channel, which may be faulted, before replacing it.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = _wrapper.Channel;

        }
        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }
        public void Dispose()
        {
            // Nothing to release if Set_Appserver was never called.
            if (com != null)
            {
                // In WCF, Close on a faulted channel throws. A faulted channel is therefore
                // aborted, and any other state gets a graceful close.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion

        #region<Metodos Factory>
        /// <summary>
        /// Forwards a delta to the service's AS_ApplyUpdates. ErrorCount and OwnerData come back
        /// from the service through the out and ref arguments.
        /// </summary>
        public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object returnValue;

            // FaultException derives from CommunicationException, so it is caught first. That
            // keeps server-side faults apart from transport failures, and only the latter lead to
            // a reconnect. TimeoutException is not a CommunicationException, so it needs its own
            // branch.
            try
            {
                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, which COM callers receive as a Null
                // variant rather than an empty one.
                if (returnValue == null)
                {
                    return System.DBNull.Value;
                }
                return returnValue;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After reconnecting, the same delta is sent once more. An exception from this
                // retry leaves the catch block as it is, without being wrapped in a COMException.
                InicializaServer();

                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (returnValue == null)
                {
                    return System.DBNull.Value;
                }
                return returnValue;
            }
            catch (TimeoutException ex)
            {
                // A timeout reconnects but does not send the delta again, because the server may
                // already have applied it. It is reported with the inactivity message.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                // Any other exception becomes a COMException whose text is the type's full name
                // followed directly by its message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object returnValue;

            // A null CommandText is sent to the service as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull is first turned into "", so that it is then wrapped like any other single
            // value.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            // The service takes object[]. An array passes through as it is, and any other value is
            // wrapped in a one-element array. For example, Params = 5 becomes {5}, and DBNull
            // becomes {""}.
            object[] Parm;
            if ((Params is object[]) && !(Params is System.DBNull))
                Parm = (object[])Params;
            else
            {
                Parm = new object[1];
                Parm[0] = Params;
            }
            try
            {
                // Parm may be changed by the service through ref. Those changes do not reach the
                // caller, because Params is reset below.
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parm, ref OwnerData);

                Params = "";   //Devuelve Params vacío, porque en el .asp nunca se hizo el GetRecords con parametros
                 
                return returnValue;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parm, ref OwnerData);

                Params = "";   //Devuelve Params vacío, porque en el .asp nunca se hizo el GetRecords con parametros

                return returnValue;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here also reconnects and repeats the request.
                InicializaServer();

                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parm, ref OwnerData);

                Params = "";   //Devuelve Params vacío, porque en el .asp nunca se hizo el GetRecords con parametros

                return returnValue;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A DBNull Data is sent as {""}. Any other value is cast to object[] before the try block,
        /// so a value that is not an array fails that cast without the COMException conversion.
        /// </summary>
        public object AS_DataRequest(String ProviderName, object Data)
        {
            object[] Datos;
            if (!(Data is System.DBNull))
            {
                Datos = (object[])Data;
            }
            else
            {
                Datos = new object[1];
                Datos[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the request once. A failure in the repeat leaves the
                // catch block as it is.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (TimeoutException ex)
            {
                // A timeout here does not reconnect. The next call uses the same channel.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one retry after reconnecting on a
        /// communication failure, and no reconnect on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// OwnerData is passed by ref, so the service's changes come back to the caller, including
        /// through the retry path.
        /// </summary>
        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Row is passed as it is, without the DBNull or array reshaping used for the other
        /// provider calls.
        /// </summary>
        public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication failure here neither reconnects nor
        /// retries. It becomes a COMException with only the exception's message.
        /// </summary>
        public void AS_Execute(String ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion
        #region <Metodos invocados>
        /// <summary>
        /// Método que permite realizar el login de los usuarios.
        /// </summary>
        /// <param name="p_data_in">Arreglo de 6 posiciones que contiene el CodigoUsuario, TipoUsuario, Fecha Sistema, Path de Salida,
        /// Código de la Aplicación y Código del Programa, respectivamente.</param>
        /// <param name="p_data_out">Arreglo de 6 posiciones que contiene el CodigoUsuario, TipoUsuario, Fecha Sistema, Path de Salida,
        /// Código de la Aplicación y Código del Programa, respectivamente.</param>
        /// <param name="p_txtError">Mensaje de error.</param>
        /// <returns>0 si no hay error, 1 en caso contrario.</returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so even a login that fails
                // becomes the data that InicializaServer replays later.
                g_data_in = p_data_in;

                object[] _loginDataIn = (object[])p_data_in;
                object[] _loginDataOut;
                // The service's return value passes through unchanged, documented as 0 for success
                // and 1 for an error. For example, a service result of 1 with text in p_txtError
                // reaches the caller as 1 with that text.
                int returnVal = com.ProgramLogin(_loginDataIn, out _loginDataOut, out p_txtError);
                p_data_out = _loginDataOut;
                return returnVal;
            }
            catch (FaultException ex)
            {

                // A server fault is thrown as a COMException rather than reported through the
                // return value of 1.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // On a communication failure or timeout the method returns 1, the value documented
                // for an error. It sets p_data_out to 0 instead of an array and puts the failure
                // text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.Exception e)
            {
                // Other exceptions, including a failed cast of a non-array p_data_in, are thrown
                // with only their message and without the type name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] _Data;
            // A DBNull input is sent as the one-element array {""}. Any other input must already
            // be an object[].
            if (pDataIN is System.DBNull)
            {
                _Data = new object[1];
                _Data[0] = "";
            }
            else
            {
                _Data = (object[])pDataIN;
            }
            try
            {
                object[] _DataOut;
                int returnVal = com.Generic(_Data, out _DataOut);
                pDataOUT = _DataOut;
                return returnVal;
            }
            catch (FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {

                // No reconnect or retry happens here. The communication failure is reported with
                // the inactivity message after the type name.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        public DateTime BuscarFechaServidor()
        {
            // Forwards the call with no reconnection on any failure. Messages put two spaces
            // between the type name and the text.
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        public void ActualizarSalidas(string pStCodProg)
        {
            // Same error mapping as BuscarFechaServidor. Nothing is returned, so success is only
            // the absence of an exception.
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so a non-array argument becomes a COMException
                // whose text starts with InvalidCastException's type name.
                object[] _ArrPrograma = (object[])pArrPrograma;
                object[] _DataOut;
                com.BuscarPathProgramaArreglo(_ArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _DataOut);
                pDataOUT = _DataOut;
            }
            catch (FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
             
            }
        
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer unchanged. The argument must be an object[], and
                // any other value fails the cast and is reported as a COMException.
                object[] _DataIN = (object[])pDataIN;
                return com.GenerarRMT(_DataIN);
            }
            catch (FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same conversion and error mapping as GenerarRMT, with no result.
                object[] _DataIN = (object[])pDataIN;
                com.AsignaEmpresa(_DataIN);
            }
            catch (FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////////////
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            object[] _DataIN;
            object[] _DataOUT;
            int returnVal;

            try
            {
                // The cast is inside the try block, so a non-array input reaches the general catch
                // rather than the retry.
                _DataIN = (object[])pDataIN;
                returnVal = com.EjecutarSQL(_DataIN, out _DataOUT, out pStError);

                pDataOUT = _DataOUT;
                return returnVal;
            }
            catch (FaultException ex)
            {
                // A server fault is not retried, even though the communication branch below
                // retries.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                // The input is cast again for the retry because the compiler does not count the
                // try block's assignment as done here.
                _DataIN = (object[])pDataIN;

                returnVal = com.EjecutarSQL(_DataIN, out _DataOUT, out pStError);

                pDataOUT = _DataOUT;
                return returnVal;
            }
            catch (TimeoutException ex)
            {
                // A timeout reconnects but does not run the statement again, because the server may
                // already have run it. It is reported with the inactivity message.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                // Other exceptions get the type name, two spaces, and the message.
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

       
    }
}
#pragma warning restore 1591
