/*
 * Exposes a session-based WCF service to COM clients by forwarding each call through the channel
 * held in com. Set_Appserver builds that channel and ProgramLogin records the login input, so both
 * must run before any other call; until then com is null and calls end in a wrapped
 * NullReferenceException. Loose COM arguments are turned into object[] before sending, and
 * first-attempt failures leave as COMException. For most data-provider calls and EjecutarSQL, a
 * CommunicationException makes InicializaServer rebuild the channel and log in again with the
 * saved input, and the call is repeated once.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using System.ServiceModel;
using KNmPlinaBD.ServiceReference;

namespace KNmPlinaBD

{
    /// <summary>
	/// NmPlina
	/// </summary>
    [ComVisible(true)]
    [Guid("22147178-9010-4F42-89D2-56C48988D7A1")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPlinaBD.KNmPlina")]
    public class KNmPlina : IKNmPlina, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel for the current session; null until Set_Appserver and replaced on every
        /// reconnect. Set_Appserver and Dispose cast it to IClientChannel to abort or close it.
        /// </summary>
        IKNmPlinaWCF com = null;

        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer when the session has to
        /// be rebuilt.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Together with g_Txterror, receives the outputs of the replayed login; g_Txterror becomes
        /// the COMException text when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Together with g_puerto, kept by Set_Appserver so a reconnect can recreate the channel
        /// with the same arguments.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        /// <summary>
        /// Text shown for inactivity, appended to the exception's full type name on timeouts and on
        /// some communication errors, with or without a two-space separator depending on the
        /// method.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Creates no channel; com stays null until Set_Appserver is called.
        /// </summary>
        public KNmPlina()
        {
            
        }

        /// <summary>
        /// Recreates the channel with the saved server and port, then replays the saved login. Only
        /// a result of 1 counts as failure. If the replayed login itself hits a communication error
        /// or timeout, ProgramLogin returns 0 instead of throwing, so the caller goes on to its
        /// retry on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            int rc = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (rc == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Aplica las actualizaciones.
        /// <para>AS_ApplyUpdates</para>
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="Delta"></param>
        /// <param name="MaxErrors"></param>
        /// <param name="ErrorCount"></param>
        /// <param name="OwnerData"></param>
        /// <returns></returns>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // A communication error rebuilds the session and retries the update once; a failure
            // during the retry is not caught and propagates as is. A timeout is not retried, since
            // the server may already have applied the delta, and is reported with the inactivity
            // message.
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is turned into DBNull.Value, so the COM caller gets a Null variant
                // rather than an empty one.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (FaultException Fe)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // ahead of the next one; otherwise errors reported by the server would trigger a
                // reconnect and a second attempt.
                throw new COMException(Fe.Message);
            }
            catch (CommunicationException)
            {
              InicializaServer();
              object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
              if (result == null)
              {
                return DBNull.Value;
              }
              return result;
           }
            catch (TimeoutException te)
            {
              throw new COMException(te.GetType().FullName + Message);
           }
            catch (Exception e)
            {
                // Any other error is raised with its full type name in front of its message,
                // without a separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Recupera un lote de registros en base a una consulta que debe retornar un dataset.
        /// <para>AS_GetRecords</para>
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="Count"></param>
        /// <param name="RecsOut"></param>
        /// <param name="Options"></param>
        /// <param name="CommandText"></param>
        /// <param name="Params"></param>
        /// <param name="OwnerData"></param>
        /// <returns></returns>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes an empty string, and the step below wraps any non-array value in a
            // one-element array. For example, DBNull gives {""} and 5 gives {5}, while an object[]
            // is sent unchanged.
            if (Params is DBNull)
                Params = "";

            object[] myPar;
            if (Params is object[])
            { myPar = (object[])Params; }
            else
            {
                myPar = new object[1];
                myPar[0] = Params;
            }
            try
            {
                object varResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myPar, ref OwnerData);
                // Params is reset to an empty string after every successful call, so values the
                // server returns through myPar never reach the caller.
                Params = "";
                return varResult;
            }
            catch (FaultException Fe)
            {
                throw new COMException(Fe.Message);
            }
            catch (CommunicationException)
            {
              InicializaServer();
              object varResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myPar, ref OwnerData);
              Params = "";
              return varResult;
           }
				 catch (TimeoutException)
            {
              // Unlike the other calls, a timeout here also rebuilds the session and repeats the
              // read once.
              InicializaServer();
              object varResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myPar, ref OwnerData);
              Params = "";
              return varResult;
           }
				 catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// <para>AS_DataRequest</para>
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrObj;
            // Any value that is not DBNull must be an object[]. The cast runs before the try, so
            // an InvalidCastException reaches the caller unwrapped.
            if (!(Data is DBNull))
            {
                arrObj = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array {""}.
                arrObj = new object[1];
                arrObj[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrObj);
            }
            catch (FaultException Fe)
            {
                throw new COMException(Fe.Message);
            }
            catch (CommunicationException)
            {
              InicializaServer();
              return com.AS_DataRequest(ProviderName, arrObj);
           }
				catch (TimeoutException te)
            {
              throw new COMException(te.GetType().FullName + Message);
           }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// <para>AS_GetProviderNames</para>
        /// </summary>
        /// <returns></returns>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Fe)
            {
                throw new COMException(Fe.Message);
            }
            catch (CommunicationException)
            {
              // The same request is repeated once on the rebuilt session. If the repeat fails, its
              // exception is not wrapped.
              InicializaServer();
              return com.AS_GetProviderNames();
           }
				catch (TimeoutException te)
            {
              throw new COMException(te.GetType().FullName + Message);
           }
				catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// <para>AS_GetParams</para>
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="OwnerData"></param>
        /// <returns></returns>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // Forwarded as is; a communication error is retried once after InicializaServer,
                // and a timeout is not retried.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Fe)
            {
                throw new COMException(Fe.Message);
            }
            catch (CommunicationException)
            {
              InicializaServer();
              return com.AS_GetParams(ProviderName, ref OwnerData);
            }
				catch (TimeoutException te)
            {
              throw new COMException(te.GetType().FullName + Message);
            }
				catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// <para>AS_RowRequest</para>
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="Row"></param>
        /// <param name="RequestType"></param>
        /// <param name="OwnerData"></param>
        /// <returns></returns>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType,
ref object OwnerData)
        {
            try
            {
                // Row is passed to the service without any conversion, unlike Data in
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException Fe)
            {
                throw new COMException(Fe.Message);
            }
            catch (CommunicationException)
            {
              InicializaServer();
              return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
           }
				catch (TimeoutException te)
            {
              throw new COMException(te.GetType().FullName + Message);
           }
				catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Has no retry: a communication error is raised with its own message rather than the
        /// inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Fe)
            {
                throw new COMException(Fe.Message);
            }
            catch (CommunicationException ce)
            {
              throw new COMException(ce.Message);
           }
				catch (TimeoutException te)
            {
              throw new COMException(te.GetType().FullName + Message);
           }
				catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Aborts the earlier channel, often faulted, and replaces it; the session-based contract
            // means the server-side state starts fresh on the new channel.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Only the Channel of the ServiceWrapper built from server and port is kept.
            com = new KactusDiscovery.ServiceWrapper<IKNmPlinaWCF>(pStServidor, pStPuerto).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            
            try
            {
                // The input is stored before the call, so InicializaServer later replays it even
                // if this login fails.
                g_data_in = p_data_in;
                object[] _Data_out;
                // A p_data_in that is not an object[] throws inside the try. The last catch
                // rethrows it with only its message.
                int varResult = com.ProgramLogin((object[])p_data_in, out _Data_out, out p_txtError);
                p_data_out = _Data_out;
                return varResult;
            }
            catch (FaultException Fe)
            {
                throw new COMException(Fe.Message);
            }
            catch (CommunicationException ce)
            {
              // Communication errors and timeouts do not throw: the method returns 0, p_data_out
              // is 0 and p_txtError holds the exception message.
              p_data_out = 0;
              p_txtError = ce.Message;
              return 0;
           }
				catch (TimeoutException te)
            {
              p_data_out = 0;
              p_txtError = te.Message;
              return 0;
           }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrObj;
            // DBNull is sent as {""}. Any other non-array value fails the cast outside the try and
            // reaches the caller unwrapped.
            if (pDataIN is DBNull)
            {
                arrObj = new object[1];
                arrObj[0] = "";
            }
            else
            {
                arrObj = (object[])pDataIN;
            }
            try
            {
                object[] _Data_out;
                int varResult = com.Generic(arrObj, out _Data_out);
                pDataOUT = _Data_out;
                return varResult;
            }
            catch (FaultException Fe)
            {
                throw new COMException(Fe.Message);
            }
            catch (CommunicationException ce)
            {
              // No reconnect here: a communication error is reported with the inactivity text,
              // like a timeout.
              throw new COMException(ce.GetType().FullName + Message);
            }
				catch (TimeoutException te)
            {
              throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

		  /// <summary>
		  /// Returns the server's date and time. All errors are wrapped without a retry, and the
		  /// type name and text are separated by two spaces.
		  /// </summary>
		  public DateTime BuscarFechaServidor()
		  {
			  try
			  {
				  return com.BuscarFechaServidor();
			  }
			  catch (FaultException fe)
			  {
				  throw new COMException(fe.Message);
			  }
			  catch (CommunicationException ce)
			  {
				 throw new COMException(ce.GetType().FullName + "  " + Message);
			  }
			  catch (TimeoutException te)
			  {
				 throw new COMException(te.GetType().FullName + "  " + Message);
			  }
			  catch (Exception e)
			  {
				  throw new COMException(e.GetType().FullName + "  " + e.Message);
			  }
		  }

		  /// <summary>
		  /// Plain forward of the code to the service, with no retry on communication errors.
		  /// </summary>
		  public void ActualizarSalidas(string pStCodProg)
		  {
			  try
			  {
				  com.ActualizarSalidas(pStCodProg);
			  }
			  catch (FaultException fe)
			  {
				  throw new COMException(fe.Message);
			  }
			  catch (CommunicationException ce)
			  {
				 throw new COMException(ce.GetType().FullName + "  " + Message);
			  }
			  catch (TimeoutException te)
			  {
				 throw new COMException(te.GetType().FullName + "  " + Message);
			  }
			  catch (Exception e)
			  {
				  throw new COMException(e.GetType().FullName + "  " + e.Message);
			  }
		  }

		 public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		 {
			 try
			 {
				 object[] pArrRes;
				 // The cast is inside the try, so a non-array argument is raised as a COMException
				 // that names InvalidCastException.
				 com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pArrRes);
				 pDataOUT = pArrRes;
			 }
			 catch (FaultException e)
			 {
				 throw new COMException(e.Message);
			 }
			 catch (CommunicationException ce)
			 {
				throw new COMException(ce.GetType().FullName + "  " + Message);
			 }
			 catch (TimeoutException te)
			 {
				throw new COMException(te.GetType().FullName + "  " + Message);
			 }
			 catch (Exception e)
			 {
				 throw new COMException(e.GetType().FullName + "  " + e.Message);
			 }
		 }

		 public int GenerarRMT(object pDataIN)
		 {
			 try
			 {
				 // Returns the service's integer result unchanged. A non-array input becomes a
				 // COMException through the last catch.
				 return com.GenerarRMT((object[])pDataIN);
			 }
			 catch (FaultException fe)
			 {
				 throw new COMException(fe.Message);
			 }
			 catch (CommunicationException ce)
			 {
				throw new COMException(ce.GetType().FullName + "  " + Message);
			 }
			 catch (TimeoutException te)
			 {
				throw new COMException(te.GetType().FullName + "  " + Message);
			 }
			 catch (Exception e)
			 {
				 throw new COMException(e.GetType().FullName + "  " + e.Message);
			 }
		 }

		 public void AsignaEmpresa(object pDataIN)
		 {
			 try
			 {
				 // Same wrapping as GenerarRMT: no result, no retry, and a non-array input becomes
				 // a COMException.
				 com.AsignaEmpresa((object[])pDataIN);
			 }
			 catch (FaultException e)
			 {
				 throw new COMException(e.Message);
			 }
			 catch (CommunicationException ce)
			 {
				throw new COMException(ce.GetType().FullName + "  " + Message);
			 }
			 catch (TimeoutException te)
			 {
				throw new COMException(te.GetType().FullName + "  " + Message);
			 }
			 catch (Exception e)
			 {
				 throw new COMException(e.GetType().FullName + "  " + e.Message);
			 }
		 }

		 /// <summary>
		 /// Like AS_ApplyUpdates, a communication error re-logs in and runs the SQL once more, and a
		 /// timeout, after which the statement may already have run, is reported with the inactivity
		 /// message. A failure during the retry is not wrapped.
		 /// </summary>
		 public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		 {
			 try
			 {
				 object[] pArrRes;
				 // The cast is inside the try, so a non-array input fails before any call and is
				 // wrapped by the last catch, never reaching the retry.
				 int varResult = com.EjecutarSQL((object[])pDataIN, out pArrRes, out pStError);
				 pDataOUT = pArrRes;
				 return varResult;
			 }
			 catch (FaultException e)
			 {
				 throw new COMException(e.Message);
			 }
			 catch (CommunicationException)
			 {
				InicializaServer();
				object[] pArrRes;
				int varResult = com.EjecutarSQL((object[])pDataIN, out pArrRes, out pStError);
				pDataOUT = pArrRes;
				return varResult;
			 }
			 catch (TimeoutException te)
			 {
				throw new COMException(te.GetType().FullName + "  " + Message);
			 }
			 catch (Exception e)
			 {
				 throw new COMException(e.GetType().FullName + "  " + e.Message);
			 }
		 }

		 private void OnChannelFaulted(object sender, EventArgs e)
		 {
		 }

		 /// <summary>
		 /// A faulted channel is aborted because Close on it would throw. Otherwise Close ends the
		 /// session gracefully.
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

	}
}
