/*
 * COM-visible contract for the wrapper class. The implementation expects Set_Appserver first and
 * then ProgramLogin before the other calls. Arguments and results are loose object values that it
 * casts to arrays where the service needs them.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPlinaBD
{
    [ComVisible(true)]
    [Guid("DB59247E-5FD8-4D4F-AEDD-DD7B666B76F9")]
    public interface IKNmPlina
    {
		  void Set_Appserver(string pStServidor, string pStPuerto);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
        
		  DateTime BuscarFechaServidor();

		  void ActualizarSalidas(string pStCodProg);

		  void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

		  int GenerarRMT(object pDataIN);

		  void AsignaEmpresa(object pDataIN);

		  int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
