/*
 * Declares the COM-visible contract, under a fixed GUID, through which a COM client sets the
 * application server address, logs in and then calls remote operations that take and return
 * strings, dates or variant-wrapped arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

namespace KCoParamBD
{
    [ComVisible(true)]
    [Guid("21378AA8-2C57-48B2-9FDA-E600A86F0040")]
    public interface IKCoParam 
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// The object parameters carry arrays as COM variants; the implementing class casts them to
        /// object[] before sending them to the service.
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
