/*
 * Declares the COM-visible interface, under a fixed GUID, for connecting to the application
 * server, logging in and calling the specific operations; KNmPamde implements it. Array arguments
 * are typed as object so COM clients can pass them as variants.
 */
namespace KNmPamdeBD
{
    using System;
    using System.Runtime.InteropServices;
    
    [GuidAttribute("C106665A-B462-4734-A247-51E7124C7EA8")]
    [ComVisibleAttribute(true)]
    public interface IKNmPamde
    {
        void Set_Appserver(String valueA, String valueB);

        /// <summary>
        /// KNmPamde returns 1 for a failed login and puts the text in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        #region "Funciones Específicas"

        int Generic(
            object pDataIN,
            out object pDataOUT);

	    DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(
            object pArrPrograma,
            string pStParams,
            string pStTipUsua,
            string pStCodUsua,
            out object pDataOUT);

        int GenerarRMT(
            object pDataIN);

        void AsignaEmpresa(
            object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        #endregion
    }
}
