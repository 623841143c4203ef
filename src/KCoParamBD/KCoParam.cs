/*
 * Exposes a COM object that forwards each call to a remote service through a channel typed by
 * ServiceReference.IKCoParamWCF. It turns COM variants into object[] arguments and service errors
 * into COMException. Set_Appserver must run first: it builds the channel and keeps the server and
 * port, and ProgramLogin keeps its input, so that InicializaServer can later rebuild the channel
 * and replay the same login. Every method maps a FaultException to a COMException carrying the
 * server's message. On a CommunicationException, some methods reconnect and retry the call once,
 * while others only report it. Dispose closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;

using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Xml.Serialization;
using System.ServiceModel.Description;
using KactusDiscovery;

namespace KCoParamBD
{
    /// <summary>
    /// ComVisible with a fixed Guid and ProgId lets COM clients create the class by name, and
    /// AutoDual publishes its public members as a dual class interface, the Midas.IAppServer ones
    /// included.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F276A680-5563-490E-8B0A-4082AE56585F")]
    [ProgId("KCoParamBD.KCoParam")]
   
    public class KCoParam : KCoParamBD.IKCoParam, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Stays null until Set_Appserver runs, so any call made earlier dereferences null inside
        /// its try and surfaces as a COMException from the general catch.
        /// </summary>
        private KCoParamBD.ServiceReference.IKCoParamWCF com = null;
        /// <summary>
        /// The last login input, kept by ProgramLogin so that InicializaServer can repeat the same
        /// login after a reconnect.
        /// </summary>
        object g_data_in;
        object g_data_out;
        /// <summary>
        /// Receives the error text of a replayed login, which InicializaServer puts into the
        /// COMException it throws.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Fixed text appended to the exception type name for timeouts and some communication
        /// errors. In the IAppServer members it follows the type name with no separator; elsewhere
        /// it comes after two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KCoParam()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored server and port and replays the last login. A
        /// result of 1, which ProgramLogin also returns on communication or timeout failures,
        /// becomes a COMException, so the caller's retry is never reached; any other result is
        /// ignored.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }


        #region IDisposable Members

        public void Dispose()
        {
            // Close on a faulted channel would throw, so a faulted channel is aborted instead. The
            // com field stays set afterwards.
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();


        }

        #endregion

        #region IAppServer Members

        /// <summary>
        /// Returns the service result, or DBNull.Value when it is null, so COM receives a null
        /// variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                object p_data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (p_data == null) return DBNull.Value;
                return p_data;

            }
            catch (FaultException err)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // Server faults are reported with their own message and are never retried.
                throw new COMException(err.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry sits outside the try, so a second failure reaches the caller as its
                // original exception type rather than as a COMException.
                object p_data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (p_data == null) return DBNull.Value;
                return p_data;
            }
            catch (TimeoutException err)
            {
                InicializaServer();
                // The channel is rebuilt, but the update is not resent; the caller receives the
                // inactivity text and must repeat the call.
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                // Any other error is reported as the type name directly followed by its message,
                // for example "System.NullReferenceException" followed by the text.
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // CommandText and Params are normalised before the call because the service takes a
            // string and an object[].
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes an empty string, which the next test wraps, so DBNull is sent as a
            // one-element array holding "".
            if (Params is DBNull)
                Params = "";
            object[] pArrParams;
            // An object[] is sent as it is, while any other value, for example 5, is wrapped as {
            // 5 }.
            if (Params is object[] && !(Params is DBNull))
                pArrParams = (object[])Params;
            else
            {
                pArrParams = new object[1];
                pArrParams[0] = Params;
            }
            try
            {


                object p_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                // Whatever the service returns through the array is dropped, and the caller's
                // Params is reset to an empty string.
                Params = "";
                return p_data;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object p_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                Params = "";
                return p_data;
            }
            catch (TimeoutException)
            {
                // Unlike the other members, a timeout here is also retried once after
                // reconnecting.
                InicializaServer();
                object p_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrParams, ref OwnerData);
                Params = "";
                return p_data;
            }
            catch (Exception err)
            {
              throw new COMException(err.GetType().FullName + err.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pArrData;
            // Data must be DBNull or an object[]. DBNull becomes { "" }, and any other type fails
            // this cast before the try, so that error is not wrapped.
            if (!(Data is DBNull))
                pArrData = (object[])Data;
            else
            {
                pArrData = new object[1];
                pArrData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pArrData);

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // One retry after reconnecting; a failure here is not wrapped in a COMException.
                return com.AS_DataRequest(ProviderName, pArrData);
            }

            catch (TimeoutException err)
            {
                // Timeouts are neither reconnected nor retried here.
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException)
            {
                // Same pattern as the other read calls: reconnect, replay the login, then ask once
                // more.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // OwnerData travels by ref, so any value the service sends back in it reaches the
                // COM caller, including on the retry.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry reuses the same Row and RequestType; only OwnerData can change between
                // the two attempts.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Params and OwnerData are passed by ref, so values the service returns reach the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException err)
            {
                // Unlike the other IAppServer members, a communication error is only reported with
                // its message and is not retried.
                throw new COMException(err.Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        #endregion

        #region IKatSistemaID Members


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so InicializaServer replays this input even when this
                // login fails.
                g_data_in = p_data_in;
                object[] p_data;
                // The cast is inside the try, so a non-array input is reported as a COMException.
                int p_nReturn = com.ProgramLogin((object[])p_data_in, out p_data, out p_txtError);
                p_data_out = p_data;
                return p_nReturn;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            
            catch (CommunicationException e)
           {
                // Communication and timeout failures are not thrown. The method returns 1, with
                // p_data_out set to 0 and the exception message, and InicializaServer turns that
                // into a COMException.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message; 
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }

        }



        #endregion

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pArrDataIN;
            // DBNull is sent as { "" }. Any other input must be an object[], and this cast runs
            // outside the try.
            if (!(pDataIN is DBNull))
                pArrDataIN = (object[])pDataIN;
            else
            {
                pArrDataIN = new object[1];
                pArrDataIN[0] = "";
            }

            try
            {
                object[] pArrDataOUT;
                int p_nReturn = com.Generic(pArrDataIN, out pArrDataOUT);
                pDataOUT = pArrDataOUT;
                return p_nReturn;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException err)
            {
                // Communication errors are not retried here; the caller gets the type name and the
                // inactivity text.
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }

        }


        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException err)
            {
                // From here on, failures are reported with two spaces between the exception type
                // name and the text.
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // No reconnect is attempted for this call; a failure is only reported.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pArrDataOUT;
                // The cast is inside the try, so a non-array pArrPrograma is reported as a
                // COMException. The output array goes back to COM as an object.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pArrDataOUT);
                pDataOUT = pArrDataOUT;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }


        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // A non-array input fails here and is reported through the general catch.
                object[] datos = (object[])pDataIN;
                return com.GenerarRMT(datos);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }


        }


        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // Saved for InicializaServer, which reuses them to rebuild the channel after a
            // communication error.
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Replaces com with a new channel built from the server and port. This must run before
            // any service method.
            com = new KactusDiscovery.ServiceWrapper<KCoParamBD.ServiceReference.IKCoParamWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }




        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Like GenerarRMT, the input must be an object[], and errors are only reported,
                // never retried.
                object[] datos = (object[])pDataIN;
                com.AsignaEmpresa(datos);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }

        }

        /// <summary>
        /// Written only by Set_Appserver and read only by InicializaServer.
        /// </summary>
        string g_servidor;
        string g_puerto;


        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            

            try
            {
                object[] datos = (object[])pDataIN;
                object[] pArrDataOUT;
                // pStError is an out parameter, so the service's error text reaches the caller
                // alongside the returned code.
                int valor = com.EjecutarSQL(datos, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return valor;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (CommunicationException)
            {
                // The channel is rebuilt and the login replayed, then the statement is sent once
                // more. The cast is repeated because datos from the try is out of scope here.
                InicializaServer();
                object[] datos = (object[])pDataIN;
                object[] pArrDataOUT;
                int valor = com.EjecutarSQL(datos, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return valor;

            }
            catch (TimeoutException err)
            {
                // A timeout rebuilds the channel but does not resend the statement, so the caller
                // sees the inactivity text and decides whether to repeat it.
                InicializaServer();
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }

        }


    }
}
