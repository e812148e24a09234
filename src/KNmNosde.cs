/*
 * Exposes a COM object that forwards Midas app-server calls and auxiliary calls to a session-based
 * WCF service through the proxy channel. Incoming variants are turned into object arrays, and
 * server faults and other errors are rethrown as COMException. Set_Appserver must run before any
 * other call, because it creates proxy and stores the machine and database that any later
 * reconnect reuses. ProgramLogin records its input so that InicializaServer can rebuild the
 * channel, replay the login and let some methods retry once after a communication failure or
 * timeout. Dispose closes the channel, or aborts it if it has faulted.
 */
using ValreviaDiscovery;
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace Business
{
    /// <summary>
    /// COM clients create this class by the ProgId below; AutoDual also exposes its public methods
    /// through a generated dual class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmNosdeBD.KNmNosde")]
    [Guid("FE0ABD42-D81A-4493-9518-5E3067A02B3C")]
    [ComVisible(true)]
    public class KNmNosde : IKNmNosde, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after the exception type name, with no separator or with two spaces depending
        /// on the method, when a communication failure or timeout is reported instead of being
        /// retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs, so any forwarded call made before it fails; Set_Appserver
        /// replaces it on every reconnect.
        /// </summary>
        private ServiceReference.IBusinessService proxy;
        /// <summary>
        /// The last ProgramLogin input, replayed by InicializaServer to re-establish the server
        /// session on a new channel.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; it is only written, never returned to a
        /// caller.
        /// </summary>
        private Object g_data_out;
        /// <summary>
        /// Receives the error text of the replayed login, which becomes the COMException message
        /// when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so that InicializaServer can rebuild the channel with the same
        /// machine and database.
        /// </summary>
        private string g_machine;
        private string g_database;

        #region  Implementación de Midas.IAppServer

        // Aplica actualizaciones (Insert, Update, Delete)
        // Todo va a estar contenido en el OBJETO llamando parámetros que se envían al appserver y los que el appserver
        // manda al aplicativo .exe
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,
                                      ref object OwnerData)
        {
            // A null result is turned into DBNull.Value so that the COM caller receives a Null
            // variant.
            try
            {
                var result = proxy.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (result == null) ? DBNull.Value : result;        // Control de valores nulos en variant
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // first, or server faults would trigger a reconnect and retry.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel, replays the login and retries once with the same
                // arguments; the retry is outside any try, so its exception reaches the caller
                // unwrapped.
                InicializaServer();
                var result = proxy.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (result == null)
                    ? DBNull.Value
                    : result; // Control de valores nulos en variant y reintento en WCF
            }
            catch (TimeoutException)
            {
                // Timeouts get the same single reconnect-and-retry as communication failures in
                // this method.
                InicializaServer();
                var result = proxy.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (result == null)
                    ? DBNull.Value
                    : result; // Control de valores nulos en variant y reintento en WCF
            }

            catch (Exception e)
            {
                // The type name and message are joined with no separator, e.g.
                // "System.InvalidCastException" followed directly by the message text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        // Obtiene los registros de la tabla enviada como parámetro
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,
                                    ref object Params, ref object OwnerData)
        {
            // The service receives an empty string instead of null.
            if (CommandText == null)
                CommandText = "";       // Control de valores nulos en string
            // A DBNull Params becomes "", which the else branch below wraps as [""].
            if (Params is DBNull)
                Params = "";            // Control de valores nulos en variant

            object[] vValuesParameters;
            // An array is passed through as is, and any other single value is wrapped, e.g. Params
            // = 5 gives [5].
            if ((Params is object[]) && !(Params is DBNull))
                vValuesParameters = (object[])Params;
            else
            {
                vValuesParameters = new object[1];
                vValuesParameters[0] = Params;
            }

            try
            {
                // After the call, the caller's Params is reset to "", so values the service
                // returns in vValuesParameters are not copied back.
                var result = proxy.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vValuesParameters, ref OwnerData);
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Single reconnect-and-retry; a failure during the retry escapes unwrapped.
                InicializaServer();
                var result = proxy.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vValuesParameters, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Timeouts are retried here too, unlike in AS_DataRequest and the other Midas
                // methods that follow.
                InicializaServer();
                var result = proxy.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vValuesParameters, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        // Realiza alguna operación definida en el AppServer
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // The cast runs before the try, so a non-DBNull Data that is not an array throws
            // InvalidCastException directly to the caller.
            object[] vValuesParameters;
            if (!(Data is DBNull))
                vValuesParameters = (object[])Data;
            else
            {
                vValuesParameters = new object[1];
                // DBNull Data is sent as [""].
                vValuesParameters[0] = "";              // Control de valores nulos en variant
            }
            try
            {
                return proxy.AS_DataRequest(ProviderName, vValuesParameters);
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here; timeouts are reported with the
                // inactivity text.
                InicializaServer();
                return proxy.AS_DataRequest(ProviderName, vValuesParameters);
            }
            catch (TimeoutException e)
            {
                // The exception type name is followed directly by Message, with no space.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        // Obtiene los nombres de los proveedores registrados como parte de AppServer
        public object AS_GetProviderNames()
        {
            try
            {
                // The service's result is returned unchanged, with no null-to-DBNull conversion.
                return proxy.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Single reconnect-and-retry, the same as in AS_DataRequest.
                InicializaServer();
                return proxy.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        // Obtiene los parametros de los proveedores de datos
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so the caller sees whatever value the service
                // returns in it.
                return proxy.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Reconnects and retries once, passing OwnerData again by reference.
                return proxy.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        // Realiza INSERT, UPDATE, DELETE sobre una sola tabla(Provider) en lA BD
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row and RequestType are forwarded unchanged; any interpretation of RequestType
                // happens on the server.
                return proxy.AS_RowRequest(ProviderName, Row, RequestType,ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Single reconnect-and-retry on a communication failure.
                return proxy.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        // Realiza operaciones sobre varias tablas(Provider)
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData flow both ways by reference, without the wrapping
                // AS_GetRecords applies.
                proxy.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // This method never reconnects; a communication failure is reported with its own
                // message.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region Implementacion de funciones Auxiliares

        // Carga inicial de datos para conexiones y permisos de programa v1.0
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so InicializaServer replays this input even
                // if the login below fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the general catch reports
                // with its message only.
                var vParams = (object[]) p_data_in;
                object[] oData;
                // The method returns the service's result code unchanged; InicializaServer treats
                // 1 as a failed login.
                var result = proxy.ProgramLogin(vParams, out oData, out p_txtError);
                p_data_out = oData;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts do not throw: the caller gets 0, p_data_out
                // = 0 and the exception text. Because InicializaServer only throws on 1, a
                // replayed login that fails this way does not stop the retry that follows it.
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
            catch (Exception e)
            {
                // Only the message is used here, without the type name other methods prepend.
                throw new COMException(e.Message);
            }
        }

        // Función Generica
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vValuesParameters;

            // Control de valores nulos en variant
            if (pDataIN is DBNull)
            {
                // DBNull input is sent as [""].
                vValuesParameters = new object[1];
                vValuesParameters[0] = "";
            }
            else
            {
                // This cast is outside the try, so a non-array input throws InvalidCastException
                // to the caller unwrapped.
                vValuesParameters = (object[]) pDataIN;
            }

            try
            {
                object[] oData;
                var result = proxy.Generic(vValuesParameters, out oData);
                pDataOUT = oData;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Generic never reconnects; both communication failures and timeouts report the
                // inactivity text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        // Buscar la fehca del servidor
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The service's date is returned as is, so it reflects the server's clock, not the
                // client's.
                return proxy.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, the type name and text are separated by two spaces.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        // Función Para Reconstruir Salidas
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Passes the program code unchanged to the service.
                proxy.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        // Buscar Path Del Programa, puede enviar parámetros incial y datos como Tipo y Código de Usuario
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array pArrPrograma becomes a COMException
                // carrying the type name.
                var vArrPrograma = (object[])pArrPrograma;
                object[] oData;
                proxy.BuscarPathProgramaArreglo(vArrPrograma, pStParams, pStTipUsua, pStCodUsua, out oData);
                // The service's array is handed back as a variant.
                pDataOUT = oData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        // Generar rmt Final
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try; the service's integer result is returned unchanged.
                return proxy.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        // AsignaEmpresa
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // A non-array pDataIN becomes a COMException through the general catch.
                proxy.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        // Ejecuta una sentencia SQL
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // A cast failure here is reported by the general catch; the same cast is repeated
                // in each retry branch.
                var vValuesParameters = (object[])pDataIN;

                object[] oData;
                var result = proxy.EjecutarSQL(vValuesParameters, out oData, out pStError);
                pDataOUT = oData;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once, the same as AS_ApplyUpdates; an error during the
                // retry escapes unwrapped, and pStError comes from the second call.
                InicializaServer();
                var vValuesParameters = (object[])pDataIN;

                object[] oData;
                var result = proxy.EjecutarSQL(vValuesParameters, out oData, out pStError);
                pDataOUT = oData;

                return result;
            }
            catch (TimeoutException)
            {
                // Timeouts get the same single retry as communication failures.
                InicializaServer();
                var vValuesParameters = (object[])pDataIN;

                object[] oData;
                var result = proxy.EjecutarSQL(vValuesParameters, out oData, out pStError);
                pDataOUT = oData;

                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion


        // Inicializa el servicio
        void InicializaServer()
        {
            // Carga los parametros del WCF
            Set_Appserver(g_machine, g_database);
            // Builds a fresh channel and then replays the saved login. If the replay returns 1,
            // its error text is thrown and the caller's retry does not run; any other code lets
            // the retry go ahead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        // Busca los parámetros del WCF, enviando el equipo donde esta instalado la interfaz Y la base de datos de procesos
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built, so a failed build still changes the values that
            // later reconnects use.
            g_machine = valueA;
            g_database = valueB;
            // The new channel is created before the old one is aborted, so proxy is never left
            // null once it has been set.
            var channel = new ServiceWrapper<ServiceReference.IBusinessService>(valueA, valueB).Channel;
            // The previous channel, often faulted by then, is aborted and replaced by the new one.
            (proxy as IClientChannel)?.Abort();
            proxy = channel;
        }

        void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted channel would throw, so a faulted channel is aborted instead.
        /// </summary>
        public void Dispose()
        {
            if (proxy != null)
            {
                // Relies on the proxy from Set_Appserver being a WCF channel that implements
                // IClientChannel; proxy is not set to null afterwards.
                var channel = proxy as IClientChannel;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
