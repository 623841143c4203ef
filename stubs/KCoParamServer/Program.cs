// Stand-in for the Kactus application server: it hosts IKCoParamWCF over net.tcp with no database,
// answers each call from the call's own inputs and prints one line for each call it gets.
// Use: KCoParamServer.exe port [provider ...]
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KCoParamBD.ServiceReference;

namespace KCoParamServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKCoParamWCF
    {
        static string[] proveedores;
        bool conectado;

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Escuchando en net.tcp://localhost:{0}/KCoParamWCF", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto, string[] nombres)
        {
            proveedores = nombres;
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKCoParamWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KCoParamWCF");
            host.Open();
            return host;
        }

        // Imprime la operacion con sus entradas y las devuelve unidas por '|'.
        string Atender(string operacion, params object[] entradas)
        {
            string texto = Unir(entradas);
            Console.WriteLine(operacion + " " + texto);
            if (!conectado && operacion != "ProgramLogin")
                throw new FaultException("La sesion no ha iniciado: " + operacion);
            return texto;
        }

        static string Unir(object[] valores)
        {
            return String.Join("|", valores.Select(v => v is object[] ? "[" + Unir((object[])v) + "]" : v is byte[] ? ((byte[])v).Length + " bytes" : Convert.ToString(v)));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Atender("ProgramLogin", pDataIN);
            if (pDataIN.Length == 0 || String.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Falta el usuario";
                return 1;
            }
            conectado = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Atender("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Atender("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Atender("EjecutarSQL", pDataIN);
            if (String.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Falta el texto SQL";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Atender("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)Unir(new object[] { p, pStParams, pStTipUsua, pStCodUsua })).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Atender("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Atender("ActualizarSalidas", pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Atender("AsignaEmpresa", pDataIN);
        }

        public object AS_GetProviderNames()
        {
            Atender("AS_GetProviderNames");
            return String.Join(",", proveedores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Atender("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return Encoding.UTF8.GetBytes(Unir(new object[] { ProviderName, CommandText, Params.Length }));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Atender("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            OwnerData = ((byte[])Delta).Length;
            return null;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Atender("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Atender("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Atender("AS_DataRequest", ProviderName, Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Atender("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
    }
}
