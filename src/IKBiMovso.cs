/*
 * Declares the COM-visible contract of the bridge class: choosing the server, logging in, and the
 * calls passed through to the service. The fixed GUID keeps the interface's COM identity stable.
 */
using System;
using System.Runtime.InteropServices;


namespace KBiMovsoBD
{
    [ComVisible(true)]
    [Guid("BC27F1CE-533C-4F29-AD22-56D0E1C9BFB4")]
    public interface IKBiMovso
    {
        void Set_Appserver(string baseAddress, string serviceName);
        /// <summary>
        /// Returns the service's status code. The bridge treats 1 as a failed login, with the
        /// reason in p_txtError.
        /// </summary>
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
