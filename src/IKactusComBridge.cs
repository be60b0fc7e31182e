using System;
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace KactusBridge
{
    /// <summary>
    /// This is the COM interface that scripts and desktop clients bind to. The Guid and the order
    /// of members must stay fixed, or existing clients will break.
    /// </summary>
    [ComVisible(true)]
    [Guid("32B90CD5-BCE0-4D0B-9ECB-160D9453A6AC")]
    public interface IKactusComBridge
    {
        #region Metodos Factory
        /// <summary>
        /// This must be called first. It creates the channel that every other member uses.
        /// </summary>
        void Set_Appserver(String servidor, String puerto);
        #endregion
        #region Metodos Invocados
        /// <summary>
        /// The input is kept and replayed automatically whenever a call reconnects.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        /// <summary>
        /// Metodo que retorna un conjunto de datos obtenidos del ASP al HTML.
        /// </summary>
        /// <param name="pDataIN">Datos que se envían del .html al server ASP</param>
        /// <param name="pDataOUT">Datos que regresan del .asp al .html.</param>
        /// <returns>Cualquier valor Integer.</returns>
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// The return value and pStError come from the service, as do pDataOUT's contents.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);

        #endregion
    }
}
#pragma warning restore 1591
