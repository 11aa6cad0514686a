/*
 * Exposes a remote WCF application-server contract to COM clients. Each public method casts or
 * wraps its COM-side object arguments into the object[] shapes the service contract expects,
 * forwards the call through one shared session channel, and turns failures into COMException.
 * Set_Appserver builds the channel and records the server and service names. ProgramLogin keeps
 * its input so that InicializaServer can later rebuild the channel and log in again with the same
 * data. Some methods answer a CommunicationException or TimeoutException by reconnecting and
 * repeating the call once; the rest report the failure using the inactivity text in Message.
 * Set_Appserver and then ProgramLogin must run before other calls can work, since com stays null
 * until Set_Appserver assigns it.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace ComBridge
{
    /// <summary>
    /// COM-visible contract for the bridge. The fixed Guid keeps its interface identity stable for
    /// clients that are already registered against it.
    /// </summary>
    [Guid("D187A4EC-D073-4180-875E-8544BD4117EA")]
    [ComVisible(true)]
    public interface IAppServerBridge
    {
        void Set_Appserver(string server, string serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual generates a dual class interface from every public member, so COM clients can call
    /// the IAppServer methods as well as the IAppServerBridge ones.
    /// </summary>
    [Guid("F6615D9E-77BB-4F53-B893-6EBF47966B6F")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KBpSelbelixBD.KBpSelbelix")]
    public class AppServerComBridge : IAppServerBridge, IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel shared by every call. It is replaced only in Set_Appserver, which
        /// InicializaServer also calls when reconnecting.
        /// </summary>
        private ServiceReference.IAppServerService com;
        /// <summary>
        /// Text sent to COM clients in place of the exception's own message on timeouts and, in
        /// several methods, on communication failures. It is always prefixed by the exception's
        /// type name.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input cached by ProgramLogin and reused by InicializaServer to log in again after
        /// reconnecting.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receive the outputs of the automatic relogin; g_Txterror becomes the COMException text
        /// when that relogin returns 1.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Remembered so InicializaServer can rebuild the channel against the same endpoint.
        /// </summary>
        private string g_server;
        private string g_serviceName;

        /// <summary>
        /// Reconnects after a lost or timed-out channel: it rebuilds the channel, then logs in with
        /// the cached input. A return of 1 is treated as a rejected login. ProgramLogin returns 0
        /// on communication or timeout failures, so this method throws only for a rejection by the
        /// server.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_serviceName);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
         
        public void Set_Appserver(string server, string serviceName)
        {
            g_server = server;
            g_serviceName = serviceName;
            // Aborts the previous channel, which may be faulted, and replaces it. Anything bound to
            // the old session is lost, and a later call needs ProgramLogin again.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The wrapper resolves the endpoint from the server and service names; the proxy it
            // exposes is cast to IClientChannel elsewhere to read its state or close it.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService>(server, serviceName).Channel;
        }

        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully, because Close would throw, so it is
        /// aborted instead; any other channel is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                channel.Close();
            }
        }

        #region "APP SERVER METHODS"

        /// <summary>
        /// Forwards an update batch. A null response is turned into DBNull.Value so the COM caller
        /// receives a Null variant rather than an empty reference.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            object response;

            try
            {
                response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return (response == null) ? DBNull.Value : response;

            }
            catch (System.ServiceModel.FaultException e)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // first. Otherwise errors reported by the server itself would trigger a reconnect
                // and a second attempt instead of reaching the caller.
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // One reconnect and one repeated call. An exception thrown inside this catch block
                // is not handled by the later clauses, so a second failure reaches the caller
                // unconverted.
                InicializaServer();
                response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return (response == null) ? DBNull.Value : response;

            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return (response == null) ? DBNull.Value : response;

            }
            catch (Exception e)
            {
                // The type name and message are joined with no separator here; later methods put
                // two spaces between them.
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Normalizes COM inputs before the call. A null CommandText becomes "". Params of DBNull
        /// becomes {""}, an object[] passes through unchanged, and any other value v is wrapped as
        /// {v}, so Params = 5 is sent as {5}.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }

            Object[] paramsArray;

            // Only an existing object[] is passed through as is; everything else is wrapped in a
            // one-element array below.
            if (Params is Object[] && !(Params is DBNull))
            {
                paramsArray = (Object[])Params;
            }
            else
            {
                paramsArray = new Object[1];
                paramsArray[0] = Params;
            }

            try
            {
                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                // After a successful call the caller's ref Params is reset to "" instead of
                // receiving the array the server may have written back into paramsArray.
                Params = "";
                return response;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single reconnect and repeat as in AS_ApplyUpdates; the repeated call reuses
                // the already normalized arguments.
                InicializaServer();
                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return response;

            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return response;

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Unless Data is DBNull, it must be an object[]. The cast sits outside the try, so any
        /// other type raises InvalidCastException straight to the COM caller instead of a
        /// COMException built here. DBNull is sent as {""}.
        /// </summary>
        public Object AS_DataRequest(String ProviderName, Object Data)
        {
            Object[] paramsArray;

            if (!(Data is DBNull))
            {
                paramsArray = (Object[])Data;
            }
            else
            {
                paramsArray = new Object[1];
                paramsArray[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, paramsArray);

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A dropped connection gets one reconnect and a repeated call, but a timeout below
                // is not retried.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, paramsArray);

            }
            catch (System.TimeoutException e)
            {
                // The client sees the exception type name followed by the inactivity text, not the
                // timeout's own message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the AS_DataRequest pattern: retry once on communication failure, report the
        /// inactivity text on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames; OwnerData is passed by ref both times, so
        /// the caller sees whatever the last successful call wrote into it.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as is, with no object[] normalization, unlike AS_DataRequest and
        /// AS_GetRecords.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Performs no reconnect for either failure type. A communication failure is reported with
        /// its own message, and a timeout with the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region - Generico -

        /// <summary>
        /// Logs in on the current channel and returns the server's code. InicializaServer reads 1
        /// as rejection. Communication and timeout failures do not throw here: they return 0, set
        /// p_data_out to the boxed int 0 and put the exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so the value InicializaServer replays is whatever was
                // passed in, even if the cast below then throws.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, which the final clause
                // converts to a COMException carrying only the message.
                Object[] pDataIN = (Object[])p_data_in;
                Object[] pDataOUT = new Object[1];
                int vnRet = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;

                return vnRet;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;

            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }

        }

        /// <summary>
        /// DBNull input is sent as {""}. Any other value must be an object[]; the cast is outside
        /// the try, so a wrong type surfaces as an unconverted InvalidCastException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            Object[] vaParam;

            if (pDataIN is DBNull)
            {
                vaParam = new Object[1];
                vaParam[0] = "";
            }
            else
            {
                vaParam = (object[])pDataIN;
            }

            try
            {
                Object[] pDataOU = new Object[1];
                int vnRet = com.Generic(vaParam, out pDataOU);

                pDataOUT = pDataOU;

                return vnRet;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Neither communication failures nor timeouts are retried in this method; both
                // report the type name followed by the inactivity text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Asks the server for its clock. It never reconnects, and from here on failures are
        /// reported as the type name, two spaces, then the message text.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// Same no-retry error mapping as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// The cast of pArrPrograma is inside the try, so a non-array argument comes back as a
        /// COMException rather than a raw cast error.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
                Object[] pArray = (Object[])pArrPrograma;
                object[] pDataOU = new object[1];
                com.BuscarPathProgramaArreglo(pArray, pStParams, pStTipUsua, pStCodUsua, out pDataOU);

                pDataOUT = pDataOU;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// pDataIN must be an object[]; the server's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {

                Object[] vaParam = (Object[])pDataIN;

                return com.GenerarRMT(vaParam);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// Same argument rule and error mapping as GenerarRMT, with no result.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] vaParam = (Object[])pDataIN;

                com.AsignaEmpresa(vaParam);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

	/// <summary>
	/// Runs a statement on the server and returns its code, output array and error text. Like
	/// AS_ApplyUpdates, it reconnects once and repeats the call on a communication failure or
	/// timeout.
	/// </summary>
	public int EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError) {
            Object[] paramsDataIN;
	    Object[] pDataOU;
	    int vnRet;
	    Object[] taDataIn;
	    Object[] pDataOUTR;
	    int vnRetVal;
	    try {
                paramsDataIN = (Object [])pDataIN;
                vnRet = com.EjecutarSQL(paramsDataIN, out pDataOU, out pStError);

                pDataOUT = pDataOU;

                return vnRet;
            }
            catch (System.ServiceModel.FaultException e) {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException) {
                // The repeat uses separate locals because the out arguments of the failed attempt
                // are not definitely assigned. A second failure here escapes without conversion to
                // COMException.
                InicializaServer();

                taDataIn = (Object[])pDataIN;
                vnRetVal = com.EjecutarSQL(taDataIn, out pDataOUTR, out pStError);

                pDataOUT = pDataOUTR;

                return vnRetVal;
            }
            catch (System.TimeoutException) {
                InicializaServer();

                taDataIn = (Object[])pDataIN;
                vnRetVal = com.EjecutarSQL(taDataIn, out pDataOUTR, out pStError);

                pDataOUT = pDataOUTR;

                return vnRetVal;
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
	}

	#endregion
	}
}
