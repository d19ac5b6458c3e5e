/*
 * Exposes a session-based WCF service to COM clients through one object that forwards every call
 * to a channel proxy and mostly reports failures as COMException. Set_Appserver must run first to
 * build the channel, and ProgramLogin stores its input so that, after a communication error,
 * InicializaServer can rebuild the channel for the same host and port, replay the login and let
 * the calling method retry once. AS_ApplyUpdates, AS_GetRecords, AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL retry this way, and
 * AS_GetRecords also retries on timeouts. The other methods only report the error. In some
 * methods, a DBNull arriving from COM is replaced by a one-element array holding an empty string
 * before it is sent. Dispose closes the channel, or aborts it when it is faulted.
 */
using System;
using System.ServiceModel;
using KactusDiscovery;
using System.Runtime.InteropServices;
using ServiceClient.ServiceReference;

namespace ServiceClient
{
    /// <summary>
    /// Registers the class with COM under a fixed class id and ProgId. AutoDual makes COM build a
    /// dual class interface from the public members, so adding, removing or reordering public
    /// members changes what early-bound callers see.
    /// </summary>
    [Guid("F780E19B-6461-44C7-97C7-A53C13804CDF")]
    [ProgId("KNmDpcogBD.KNmDpcog")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class AppServerFacade : IAppServerFacade, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy used by every forwarding method. It is null until Set_Appserver runs, so a
        /// call made before then raises a NullReferenceException inside the try block, which the
        /// general catch clause turns into a COMException.
        /// </summary>
        IAppServerService com;
        /// <summary>
        /// Fixed text placed after the exception type name when a timeout, or in some methods a
        /// communication error, is reported to the COM caller.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// g_data_in holds the last input given to ProgramLogin so that InicializaServer can replay
        /// the login. g_data_out only receives the output of that replay.
        /// </summary>
        object g_data_in, g_data_out;
        /// <summary>
        /// g_host and g_port keep the connection arguments so that a reconnect targets the same
        /// endpoint.
        /// </summary>
        string g_Txterror,g_host,g_port;

        /// <summary>
        /// COM activation needs this public parameterless constructor. It opens no connection, so
        /// Set_Appserver has to be called before any service method.
        /// </summary>
        public AppServerFacade()
        {
        }

        #region Manejo de errores WCF

        /// <summary>
        /// Assumes Set_Appserver and ProgramLogin have both run before. A replayed login that
        /// returns 1, which ProgramLogin also returns for communication errors and timeouts,
        /// becomes a COMException carrying the error text. That exception leaves the caller's catch
        /// block before its retry call is reached, so no call is repeated on a session whose login
        /// failed.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver aborts the previous channel before it replaces the channel field.
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                 throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }


        #endregion Manejo de errores WCF
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Abort drops the old session at once and, unlike Close, does not throw on a channel
            // that is already faulted, as it may be when InicializaServer calls this after an
            // error.
            if (com != null) ((IClientChannel)com).Abort();
            // Every later call goes through this new channel, which opens a new session because
            // the contract requires sessions.
            com = new KactusDiscovery.ServiceWrapper<ServiceClient.ServiceReference.IAppServerService>(host, port).Channel;
        }
        #region WCF OBJECT IMPLEMENTATION

        /// <summary>
        /// Retries once after a communication error. A timeout reports the idle text, since the
        /// server may already have applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,out int ErrorCount, ref object OwnerData)
        {
                
                object vaReturnValue;
                try
                {
                    vaReturnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    // A null result is returned as DBNull.Value, so the COM caller gets a null
                    // variant rather than an empty one.
                    if (vaReturnValue == null) return DBNull.Value;
                    return vaReturnValue;
                }
                catch (System.ServiceModel.FaultException ex)
                {
                    // FaultException must be caught before CommunicationException because it
                    // derives from it. A fault means the server answered, so its message is passed
                    // on without the type name and the call is not retried.
                    throw new System.Runtime.InteropServices.COMException(ex.Message);
                }

                catch (System.ServiceModel.CommunicationException ex)
                {
                    // Reconnects and logs in again, then repeats the call once. An exception from
                    // this second call is not handled by the catch clauses that follow and reaches
                    // the caller as it is, not as a COMException.
                    InicializaServer();
                    vaReturnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    if (vaReturnValue == null) return DBNull.Value;
                    return vaReturnValue;
                }
                catch (TimeoutException ex)
                {
                    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
                }
                catch (Exception ex)
                {
                    // Any other failure keeps the exception type name in front of its message.
                    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
                }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";
            // Params is reduced to an object array. A DBNull has already become "" and is wrapped
            // to [""], a scalar such as 5 becomes [5], and an object[] is passed on as it is.
            object[] vaParams; if (Params is object[] && !(Params is System.DBNull)) vaParams = (object[])Params; else { vaParams = new object[1]; vaParams[0] = Params; }
            object vaReturnValue;
            try
            {
                vaReturnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vaParams, ref OwnerData);
                // Params is set to "" after the call, so the caller's ref argument gets an empty
                // string back, not the vaParams array the server returned.
                Params = ""; return vaReturnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                vaReturnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vaParams, ref OwnerData);
                Params = ""; return vaReturnValue;
            }
            catch (TimeoutException ex)
            {
                // Unlike the other methods, a timeout here also reconnects, logs in again and
                // retries once instead of reporting the fixed text.
                InicializaServer();
                vaReturnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vaParams, ref OwnerData);
                Params = ""; return vaReturnValue;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vaData;
            // A DBNull becomes [""], and null stays null. Any other value is cast to object[]
            // before the try block, so a value of another type raises InvalidCastException, which
            // reaches the caller outside the COMException wrapping.
            if (!(Data is System.DBNull)) vaData = (object[])Data; else { vaData = new object[1]; vaData[0] = "";}
            try
            {
               return com.AS_DataRequest(ProviderName,vaData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName,vaData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                 return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException( ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException( ex.GetType().FullName + ex.Message);
            }
        }

        public object  AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return  com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return  com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException( ex.GetType().FullName + ex.Message);
            }
        }

        public void  AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A communication error here is reported without reconnecting, so the command is
                // never sent a second time.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }



        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, even if the call then fails, so
                // InicializaServer replays whatever was last passed in.
                g_data_in = p_data_in;
                object[] dataOut;
                // The cast needs an object[]. Any other non-null input throws
                // InvalidCastException, which the general catch clause turns into a COMException.
                int vaReturnValue = com.ProgramLogin((object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return vaReturnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication errors and timeouts are returned as code 1, with the message in
                // p_txtError, instead of being thrown. InicializaServer relies on this to detect a
                // failed replay. p_data_out then holds the boxed integer 0, not an array.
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
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vaDataIn;
            // A DBNull input is sent as [""]. Other values are cast to object[] before the try
            // block, so a value of another type raises InvalidCastException without being wrapped.
            if (pDataIN is System.DBNull) { vaDataIn = new object[1]; vaDataIn[0] = ""; } else { vaDataIn = (Object[])pDataIN; }

            try
            {
                object[] vadata;
                int vaReturnValue = com.Generic(vaDataIn, out vadata);
                pDataOUT = vadata;
                return vaReturnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Generic never reconnects. A communication error is reported with the fixed text,
                // just like a timeout.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region Metodos Serv.WCF de primer orden

        /// <summary>
        /// This method and the four after it forward the call without reconnecting. Communication
        /// errors and timeouts are both reported as the exception type name, two spaces and the
        /// fixed text.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (System.ServiceModel.CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (System.ServiceModel.CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {

            try
            {
                object[] vaRetorno;
                // pArrPrograma must be an object[]. The cast runs inside the try block, so a value
                // of another type comes back as a COMException naming InvalidCastException.
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma,  pStParams,  pStTipUsua,  pStCodUsua, out  vaRetorno);
                pDataOUT = vaRetorno;
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (System.ServiceModel.CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }


        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (System.ServiceModel.CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (System.ServiceModel.CommunicationException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (Exception ex)
            { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }


        /// <summary>
        /// Retries once after a communication error, using the same input cast again. A timeout
        /// reports the idle text, since the server may already have run the statement.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] vaDataOut;
                int vaReturnValue = com.EjecutarSQL((Object[])pDataIN, out vaDataOut, out pStError);
                pDataOUT = vaDataOut;
                return vaReturnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // The retry casts pDataIN again and declares new locals, because the locals of the
                // try block are out of scope in this catch block.
                InicializaServer();
                object[] vaDataOut;
                int vaReturnValue = com.EjecutarSQL((Object[])pDataIN, out vaDataOut, out pStError);
                pDataOUT = vaDataOut;
                return vaReturnValue;
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

       #endregion

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        #region IDisposable Members

        /// <summary>
        /// A faulted channel must be aborted, because Close on it throws. Otherwise the channel is
        /// closed gracefully, which ends the required session, and aborted if Close fails.
        /// </summary>
        public void Dispose()
        {
            // If Set_Appserver was never called, there is no channel to release.
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                try { channel.Close(); }
                catch (CommunicationException) { channel.Abort(); }
                catch (TimeoutException) { channel.Abort(); }
            }
        }

        #endregion
    }
}
