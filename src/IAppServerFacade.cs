/*
 * Declares the COM-visible interface, with its own fixed Guid, for connecting, logging in and the
 * first-order service calls that AppServerFacade implements. The AS_ provider methods are not part
 * of this interface.
 */
using System;
using System.Runtime.InteropServices;
namespace ServiceClient
{
    [Guid("63A82C45-5834-4B4D-B73B-FAFA9160DE2D")]
    [ComVisible(true)]
    public interface IAppServerFacade
    {
        void Set_Appserver(string host, string port);

        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out Object pDataOUT);


        System.DateTime BuscarFechaServidor();

        void  ActualizarSalidas(string pStCodProg);

        void  BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError);
    }
}
