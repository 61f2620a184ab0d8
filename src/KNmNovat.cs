using KactusDiscovery;
using Midas;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using KNmNovatBD;
using KNmNovatBD.ServiceReference;
using System.ServiceModel;

namespace KNmNovatBD
{
    /// <summary>
    /// This GUID identifies the interface to COM clients. Changing it, or reordering the members
    /// below, breaks callers built against the registered type library, because member order sets
    /// the vtable slots.
    /// </summary>
    [Guid("67FD2A53-D761-43DC-82A5-F86541AF396A")]
    [ComVisibleAttribute(true)]
    public interface IKNmNovat
    {
        void Set_Appserver(string valueA, string valueB);      
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);		
        int Generic(object pDataIN, out object pDataOUT);		
        DateTime BuscarFechaServidor();		
        void ActualizarSalidas(string pStCodProg);		
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);		
        int GenerarRMT(object pDataIN);		
        void AsignaEmpresa( object pDataIN);
        int EjecutarSQL(object pDataIN,out object pDataOUT,out string pStError);
        
    }

    /// <summary>
    /// The class GUID and ProgId are what the desktop application uses to create this object. With
    /// AutoDual, the class's public member order also fixes its exposed vtable, so new members
    /// belong at the end.
    /// </summary>
    [Guid("4D21C480-B026-4368-917E-08E80669DFA3")]
    [ComVisibleAttribute(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmNovatBD.KNmNovat")]
    public class KNmNovat : IKNmNovat, IAppServer, IDisposable
    {
        private INovatWcfContract com;
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// This is the user-facing text appended to the exception type name when a call is not
        /// retried after a dropped connection or timeout.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmNovat() { }

        /// <summary>
        /// Rebuilds the channel and logs in again using the endpoint values and login arguments
        /// saved by the last Set_Appserver and ProgramLogin calls. Both must have run before, or
        /// the replay uses nulls. A login result of 1 is treated as failure, and its error text
        /// becomes the COM error.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);                
            }
        }
#region IAppServer Members

        /// <summary>
        /// On a dropped connection or timeout, this reconnects and retries once. An exception
        /// thrown by the retry escapes its catch block unchanged, because sibling catch clauses do
        /// not handle it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var lret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is turned into DBNull so that COM receives a variant Null rather
                // than Empty.
                if (lret == null)
                    return DBNull.Value;
                else
                    return lret;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return DBNull.Value;
                else
                    return ret;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                var ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return DBNull.Value;
                else
                    return ret;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Empty inputs are normalised before sending. A null CommandText becomes "", and a DBNull
        /// Params becomes { "" }. Any non-array value is wrapped, so 5 becomes { 5 }.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if (Params is System.DBNull)
                Params = "";

            object[] parms;
            if (Params is object[] && !(Params is System.DBNull))
            {
                parms = (object[])Params;
            }
            else
            {
                parms = new object[1];
                parms[0] = Params;
            }

            try
            {
                var ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                // Params is reset to "" after the call, so the caller never gets back what the
                // server returned through the by-ref array.
                Params = "";
                return ret;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                var ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + ex.Message));
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] arg;
            // The cast runs outside the try block. A Data value that is neither DBNull nor
            // object[] reaches the caller as InvalidCastException, not as a COMException.
            if (!(Data is System.DBNull))
                arg = (object[])Data;
            else
            {
                arg = new object[1];
                arg[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arg);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arg);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + ex.Message));
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + ex.Message));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + ex.Message));
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + ex.Message));
            }
        }

        /// <summary>
        /// Unlike the other provider calls, this one never reconnects. A dropped connection
        /// surfaces as a COMException carrying the channel's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + ex.Message));
            }
        }
        #endregion

        /// <summary>
        /// The endpoint values are kept so that InicializaServer can rebuild the channel after a
        /// failure. Every later call goes through the channel created here.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The replaced channel, often faulted, is aborted so that it is not left open.
            if (com != null)
                ((IClientChannel)com).Abort();
            com =  new ServiceWrapper<INovatWcfContract>(valueA, valueB).Channel;
        }       

        private void OnChannelFaulted(object sender, EventArgs e)
        {}

        /// <summary>
        /// Returns the service result unchanged. The reconnect logic reads 1 as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            int liResult = 0;

            try
            {
                // The arguments are saved before the call, so a later reconnect replays the most
                // recent login attempt even if this call fails.
                g_data_in = p_data_in;
                object[] lArgumento = (object[])p_data_in;               
                object[] lReturn;
                liResult = com.ProgramLogin(lArgumento, out lReturn,out p_txtError);
                p_data_out = lReturn;
                return liResult;
            }
            catch(FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // Transport failures do not throw here. They return 0 with the message in
                // p_txtError and the int 0 in p_data_out, so callers must check p_txtError.
                // InicializaServer does not see these as a failure, because it only tests for 1.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (System.TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }             
        }

        public int Generic(object pDataIN, out object pDataOUT)
		{
            object[] lArgumento;
            // DBNull is sent as { "" }. Any other non-array value fails the cast below, outside
            // the try block.
            if (pDataIN is System.DBNull)
            {
                lArgumento = new object[1];
                lArgumento[0] = "";
            }
            else
                lArgumento = (object[])pDataIN;
            

            try
            {
                object[] lReturn;
                int val = com.Generic(lArgumento, out lReturn);
                pDataOUT = lReturn;
                return val;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException((ce.GetType().FullName + Message));
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + ex.Message));
            }
		}
		
        public DateTime BuscarFechaServidor()
		{  
            try
            {       	
            return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // The two-space separator keeps the type name apart from the message. It appears
                // only in this group of methods.
                throw new System.Runtime.InteropServices.COMException((ce.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + "  " + ex.Message));
            }
		}
		
        public void ActualizarSalidas(string pStCodProg)
		{
            try
            {
            com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException((ce.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + "  " + ex.Message));
            }
		}
		
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{            
            try
            {
                // The cast is inside the try block, so a non-array argument is reported as a
                // COMException that carries the InvalidCastException type name.
                object[] lArgumento = (object[])pArrPrograma;      
                object[] lReturn;
                com.BuscarPathProgramaArreglo(lArgumento, pStParams, pStTipUsua, pStCodUsua, out lReturn);
                pDataOUT = lReturn;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException((ce.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + "  " + ex.Message));
            }
		}
		
        public int GenerarRMT(object pDataIN)
		{            
            try
            {
                object[] lArgumento = (object[])pDataIN;
                int val = com.GenerarRMT(lArgumento);
                return val;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException((ce.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + "  " + ex.Message));
            }
		}
		
        public void AsignaEmpresa(object pDataIN)
		{            
            try
            {
                object[] lArgumento = (object[])pDataIN;                
                com.AsignaEmpresa(lArgumento);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException((ce.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException((te.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + "  " + ex.Message));
            }
		}
		
        /// <summary>
        /// On a dropped connection or timeout, this reconnects, logs in again and executes the
        /// statement once more. A statement that reached the server before the failure may
        /// therefore run twice.
        /// </summary>
        public int EjecutarSQL(object pDataIN,out object pDataOUT,out string pStError)
		{
            object[] lReturn;
            int val;
            try
            {
                object[] lArgumento = (object[])pDataIN;
                val = com.EjecutarSQL(lArgumento, out lReturn,out pStError);
                pDataOUT = lReturn;                
                return val;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);                
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The argument is cast again because the variable from the try block is out of
                // scope in the catch block.
                object[] lArgumento = (object[])pDataIN;
                val = com.EjecutarSQL(lArgumento, out lReturn, out pStError);
                pDataOUT = lReturn;                
                return val;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] lArgumento = (object[])pDataIN;
                val = com.EjecutarSQL(lArgumento, out lReturn, out pStError);
                pDataOUT = lReturn;
                return val;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName + "  " + ex.Message));
            }
		}
        /// <summary>
        /// Closing a faulted WCF channel throws, so a faulted channel is aborted instead.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
    }
}
