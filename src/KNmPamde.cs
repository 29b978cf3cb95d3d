/*
 * Exposes a session-based WCF service to COM clients: each method forwards its call over the
 * channel in com and turns service faults and other errors into COMException messages.
 * Set_Appserver must run first, since it stores the two connection values and opens the channel;
 * ProgramLogin then logs in and keeps its input. When some calls meet a lost connection or a
 * timeout, InicializaServer rebuilds the channel from those stored values and replays the login,
 * and the call is retried once. Inputs that arrive as object or DBNull are turned into object[],
 * because the service contract takes arrays.
 */
#region Using directives

using KactusDiscovery;
using KNmPamdeBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
#endregion

namespace KNmPamdeBD
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("FABBD80A-1C7B-48AE-8335-79B66436058A")]
    [ProgId("KNmPamdeBD.KNmPamde")]
    [ComVisible(true)]
    public class KNmPamde : IKNmPamde, IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed text reported after the exception type name when a lost connection or timeout is
        /// not retried, in place of the exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel to the service, null until Set_Appserver runs; a call made before then raises a
        /// NullReferenceException that the general handlers report as a COMException.
        /// </summary>
        private IAppServerService com = null;
        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can log in again on a new
        /// channel.
        /// </summary>
        private object g_data_in = null;
        /// <summary>
        /// Receive the output of a relogin; only g_Txterror is read, as the COMException message
        /// when that relogin returns 1.
        /// </summary>
        private object g_data_out = null;
        private string g_Txterror = null;
        /// <summary>
        /// Connection values from the last Set_Appserver call, reused when InicializaServer
        /// recreates the channel.
        /// </summary>
        private string g_valueA = null;
        private string g_valueB = null;

        public KNmPamde()
        {
        }

        #region AppServer Methods

        /// <summary>
        /// Set_Appserver closes or aborts the old channel and opens a new one, then the stored
        /// login is replayed on it. Only a result of 1 counts as failure and becomes a COMException
        /// with the login text; any other value lets the caller go on to its single retry.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The service's null result is returned as DBNull.Value, so the COM caller receives a null
        /// variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData)
        {
            try
            {
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                    return DBNull.Value;
                }
                return ret;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // before the CommunicationException one; a fault sent by the service is passed on
                // without reconnecting.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect, log in again and retry once. This runs inside a catch block, so an
                // exception from the retry is not caught by the handlers below and reaches the COM
                // caller as thrown.
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                    return DBNull.Value;
                }
                return ret;
            }
            catch (TimeoutException)
            {
                // In this method a timeout gets the same reconnect and single retry as a lost
                // connection.
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                    return DBNull.Value;
                }
                return ret;
            }
            catch (Exception ex)
            {
                // The type name is joined to the message with no separator, e.g.
                // "System.InvalidCastException" directly followed by its text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref object Params, ref object OwnerData)
        {
            // Null command text and a DBNull for the parameters both become empty strings.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            
            Object[] myParam;
            // An object array is sent as it is; anything else, including the empty string made
            // from DBNull, is wrapped in a one-element array, e.g. "" becomes { "" }.
            if (Params is Object[] && !(Params is DBNull))
            {
                myParam = ((Object[])(Params));
            }
            else
            {
                myParam = new Object[1] { Params };
            }

            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myParam, ref OwnerData);
                // Params is reset to empty text after the call, so the values the service returns
                // in myParam are not passed back to the caller.
                Params = "";
                return ret;
            }
            catch (FaultException er)
            {
                throw new COMException (er.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myParam, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myParam, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(String ProviderName, object Data)
        {
            Object[] myData;
            // Data must be DBNull or an object array; DBNull is sent as the one-element array { ""
            // }.
            if (!(Data is DBNull))
            {
                myData = ((Object[])(Data));
            }
            else
            {
                myData = new Object[1] { "" };
            }

            try
            {
                return com.AS_DataRequest(ProviderName, myData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here; a timeout is reported with the fixed
                // Message text instead of retrying.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, myData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_DataRequest: one reconnect and retry after a lost connection, none
        /// after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_DataRequest; OwnerData is passed by reference so the service's value
        /// comes back to the caller.
        /// </summary>
        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_DataRequest; Row is forwarded as received, with no array conversion.
        /// </summary>
        public object AS_RowRequest(String ProviderName, object Row, Int32 RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, no error here leads to a reconnect; a lost connection is
        /// reported with its own message.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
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
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Closes the channel gracefully unless it is faulted, in which case Abort is used, since
        /// Close on a faulted channel throws. com keeps its reference afterwards, which
        /// Set_Appserver relies on to abort it when closing fails.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }

        public void Set_Appserver(String valueA, String valueB)
        {
            // Stored before the channel is replaced so InicializaServer can rebuild it from the
            // same values later.
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call replaces the channel and its server session, so the previous channel is
            // closed first. After a lost connection it may not be faulted yet, and Close throws.
            try
            {
                Dispose();
            }
            catch (Exception)
            {
                ((IClientChannel)com).Abort();
            }
            // The new channel from ServiceWrapper becomes the session used by every later call,
            // including the next ProgramLogin.
            com = new ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        { }

        /// <summary>
        /// Communication errors and timeouts return 1, a failed login, with the message in
        /// p_txtError instead of throwing, so InicializaServer raises a lost connection during a
        /// relogin as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so InicializaServer can replay this input even if this
                // login fails.
                g_data_in = p_data_in;

                object[] myReturn;

                // p_data_in must be an object array or null; the service's result array is
                // returned through the untyped out parameter.
                int Ret = com.ProgramLogin((object[])p_data_in, out myReturn, out p_txtError);

                p_data_out = myReturn;
                return Ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // p_data_out is the integer 0 on these paths, not an array.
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
                throw new COMException(ex.Message);
            }    	
        }

        #region "Funciones Específicas"

        /// <summary>
        /// DBNull input is sent as { "" }; anything else must be an object array. No error is
        /// retried here, and a lost connection or timeout is reported with the fixed Message text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] myData;

            if (pDataIN is DBNull)
            {
                myData = new Object[1] { "" };
            }
            else
            {
                myData = ((Object[])(pDataIN));
            }

            try
            {
                object[] myReturn;

                int Ret = com.Generic(myData, out myReturn);

                pDataOUT = myReturn;

                return Ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch(Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

	    /// <summary>
	    /// From here on, messages put two spaces between the exception type name and the text,
	    /// while the AS_ methods use none.
	    /// </summary>
	    public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pStCodProg is forwarded as is; nothing is returned, so success is known only by the
        /// absence of a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array; the array the service returns comes back through
        /// the untyped pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] myReturn;

                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out myReturn);

                pDataOUT = myReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataIN must be an object array; the service's integer is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataIN must be an object array; like the methods around it, this one never reconnects.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The only method outside the AS_ group that reconnects and retries once, after both a
        /// lost connection and a timeout. pDataIN must be an object array.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] myReturn;

                int Ret = com.EjecutarSQL((object[])pDataIN, out myReturn, out pStError);

                pDataOUT = myReturn;

                return Ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] myReturn;

                // An exception from this retry leaves the catch block as thrown, without a
                // COMException wrapper.
                int Ret = com.EjecutarSQL((object[])pDataIN, out myReturn, out pStError);

                pDataOUT = myReturn;

                return Ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] myReturn;

                int Ret = com.EjecutarSQL((object[])pDataIN, out myReturn, out pStError);

                pDataOUT = myReturn;

                return Ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
    }
}
