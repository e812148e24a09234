/*
 * Declares the COM-visible interface, under a fixed GUID, for the auxiliary operations that
 * KNmNosde exposes to COM clients. Except for Set_Appserver, each method matches a
 * service-contract operation but takes variant object parameters instead of object arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace Business
{
    [Guid("FDEE6F7D-CB8B-46B8-BEB3-2C24A85829A8")]
    [ComVisible(true)]
    public interface IKNmNosde
    {
        void Set_Appserver(string valueA, string valueB);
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
