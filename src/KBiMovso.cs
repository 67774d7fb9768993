/*
 * Exposes a COM object that passes its calls to a WCF channel for a session-required contract.
 * Set_Appserver must run first: it builds the channel and saves the address and service name, and
 * ProgramLogin saves its login input. InicializaServer replays both to rebuild a dropped session.
 * The AS_ calls other than AS_Execute, and EjecutarSQL, use it to retry once after a
 * CommunicationException. FaultException is caught ahead of CommunicationException, its base type,
 * in every method, so an error raised by the service is reported, not retried.
 */
using System;
using System.Runtime.InteropServices;
using KBiMovsoBD.ServiceReference;
using System.ServiceModel;

namespace KBiMovsoBD
{
    /// <summary>
    /// COM-facing bridge that forwards each call to the WCF channel and turns every failure
    /// into a COMException, since COM clients cannot catch .NET exception types.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("6BB07BAA-30B5-46FD-A3A9-30DD1E829EF1")]
    [ProgId("KBiMovsoBD.KBiMovso")]
    public class KBiMovso : IKBiMovso, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. A call made before then gets a NullReferenceException,
        /// which the last catch clause of the method turns into a COMException.
        /// </summary>
        IKBiMovsoWCF channel;

        /// <summary>
        /// Login input last given to ProgramLogin; InicializaServer sends it again when rebuilding
        /// the session.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Error text of the replayed login; it becomes the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so that InicializaServer can open a fresh channel to the same
        /// endpoint.
        /// </summary>
        private string g_baseAddress;
        private string g_serviceName;
        /// <summary>
        /// Text appended to the exception type name when a timeout is reported to COM, and in the
        /// later methods also when the connection drops.
        /// </summary>
        private String  SessionExpiredMessage="El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. No channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public KBiMovso() {}
        
        /// <summary>
        /// Rebuilds the session: opens a new channel from the saved endpoint, then logs in again
        /// with the saved input. It throws only when the login returns 1. A login that itself meets
        /// a communication error or timeout returns 0, so the caller's retry still runs on the new
        /// channel. Callers invoke it inside a catch block, so whatever it throws escapes that
        /// try's other clauses.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_baseAddress, g_serviceName);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        
        /// <summary>
        /// Saves both values for later reconnects and opens a new channel; the channel held before
        /// is aborted.
        /// </summary>
        public void Set_Appserver(string baseAddress, string serviceName)
        {
            g_baseAddress = baseAddress;
            g_serviceName = serviceName;

            // Skipped on the first call, when no channel exists yet.
            if (channel != null)
                ((IClientChannel)channel).Abort();
            channel = new KactusDiscovery.ServiceWrapper<IKBiMovsoWCF>(baseAddress, serviceName).Channel;

        }

        void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        

        /// <summary>
        /// On a CommunicationException it logs in again and retries once; any failure in the retry
        /// reaches the COM caller unwrapped. A timeout is not retried, as the server may have
        /// applied the delta. A null result becomes DBNull so the COM side gets a variant it can
        /// test.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object xResult;
            try
            {
                xResult = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (xResult == null) return DBNull.Value;
                else return xResult;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException and must stay above it.
                // Otherwise an error raised by the service would trigger a reconnect instead of
                // passing on its own message.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                // Runs on the channel InicializaServer just opened; ErrorCount and OwnerData come
                // from this second attempt.
                xResult = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (xResult == null)
                    return DBNull.Value;
                else
                    return xResult;
            }
            catch (TimeoutException ex)
            {
                // The type name and the session message are joined with no separator; from
                // BuscarFechaServidor on, two spaces sit between them.
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                // Anything else reaches COM with its full type name put directly before its
                // message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Converts the COM arguments to the contract's types before calling: a null CommandText
        /// becomes an empty string, and Params always travels as an object[]. Unlike the other data
        /// calls, a timeout here also reconnects and retries.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            // DBNull becomes an empty string, which the next step wraps. So DBNull is sent as
            // {""}, a scalar such as 5 as {5}, and an array unchanged.
            if (Params is DBNull) Params = "";
            object[] xParams;

            if (Params is object[])
                xParams = (object[])Params;
            else
            {
                xParams = new object[1];
                xParams[0] = Params;
            }
            try
            {
                object xResult;
                xResult = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
                // The caller's Params is reset to an empty string. The xParams the service may
                // have rewritten by reference is not copied back into it.
                Params = "";
                return xResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                object xResult;

                // Retries with the same xParams and CommandText on the rebuilt session; an
                // exception here reaches the COM caller unwrapped.
                xResult = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
                Params = "";

                return xResult;
            }
            catch (TimeoutException )
            {
                // A timeout is handled like a dropped connection: reconnect, then one more
                // request.
                InicializaServer();
                object xResult;
                xResult = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
                Params = "";

                return xResult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] xData;
            // Any value other than DBNull is cast to object[]. This cast runs outside the try, so
            // a scalar raises an InvalidCastException that the clauses below never see. Null
            // passes the check and goes to the service as a null array.
            if (!(Data is DBNull))
            {
                xData = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                xData = new object[1];
                xData[0] = "";
            }


            try
            {
                return channel.AS_DataRequest(ProviderName, xData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                // Single retry with the same xData; a second failure is not caught.
                return channel.AS_DataRequest(ProviderName, xData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                // Takes no input, so the retry after reconnecting repeats the request exactly.
                return channel.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                // OwnerData returned to the caller is the one set by this retry.
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();

                // Row and RequestType are passed unchanged on both attempts.
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ calls, this one does not reconnect. A dropped connection comes back
        /// as a COMException holding only the WCF message. On success, Params and OwnerData are
        /// updated by reference from the service.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel and returns the service's code. The input is saved before
        /// the call, so InicializaServer can replay it even when this login fails.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                object[] data_out;

                // p_data_in must be an object[]. Any other non-null value throws
                // InvalidCastException, which the last clause reports with its message alone.
                int aux = channel.ProgramLogin((object[])p_data_in, out data_out, out p_txtError);

                p_data_out = data_out;

                return aux;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A communication failure or timeout is returned, not thrown: code 0, a boxed 0 as
                // output, and the exception message as the error text. InicializaServer does not
                // throw on this result.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {

                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Passes one input array to the service with no reconnect; a dropped connection and a
        /// timeout both get the session message.
        /// </summary>
        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] par_data_in;

            // DBNull becomes {""}. Any other value is cast to object[] outside the try, so a wrong
            // type is not converted into a COMException.
            if (pDataIN is DBNull)
            {
                par_data_in = new object[1];
                par_data_in[0] = "";
            }
            else
            {
                par_data_in = (object[])pDataIN;
            }

            try
            {
                object[] data_out;
                int aux = channel.Generic(par_data_in, out data_out);

                pDataOUT = data_out;
                return aux;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date unchanged; no failure here is retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The service returns nothing; connection errors are reported, not retried.
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] data_out;

                // The cast to object[] is inside the try, so a non-array pArrPrograma becomes a
                // COMException naming InvalidCastException.
                channel.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out data_out);

                // Assigned only when the service call completes; every failure leaves through a
                // throw.
                pDataOUT = data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
             
        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result unchanged; pDataIN must be an object[] or
                // the catch-all clause reports the cast failure.
                return channel.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Sends the array and expects no result; as in the calls above, connection errors
                // are not retried.
                channel.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
   
        /// <summary>
        /// Retries once after logging in again on a dropped connection, but not on a timeout, as
        /// the statement may have run; pDataIN must be an object[] on both attempts.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] data_out;
            int aux;

            try
            {
                // The cast is inside the try, so a non-array pDataIN ends in the catch-all
                // COMException rather than a retry.
                aux = channel.EjecutarSQL((object[])pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return aux;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If the replayed login returns 1, this throws a COMException with the server's
                // error text, and the statement is not sent again.
                InicializaServer();

                // Second and last attempt; its exceptions reach the COM caller unwrapped.
                aux = channel.EjecutarSQL((object[])pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return aux;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
            
        /// <summary>
        /// Implementation of the IDisposable interface
        /// </summary>
        public void Dispose()
        {
            // Nothing to release when Set_Appserver was never called.
            if (channel != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead;
                // any other state gets an orderly Close.
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)channel).Abort();
                }
                else
                {
                    ((IClientChannel)channel).Close();
                }
            }
        }
        
    }
}
