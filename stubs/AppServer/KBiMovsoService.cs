// Stand-in for the database-backed application server behind IKBiMovsoWCF: it keeps the login of
// each session and answers every call from what it receives, writing one line a call.
using System;
using System.Linq;
using System.ServiceModel;
using KBiMovsoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBiMovsoService : IKBiMovsoWCF
    {
        string user;

        public static ServiceHost Open(string baseAddress)
        {
            ServiceHost host = new ServiceHost(typeof(KBiMovsoService), new Uri(baseAddress));
            host.AddServiceEndpoint(typeof(IKBiMovsoWCF), new NetTcpBinding(SecurityMode.None), "KBiMovsoWCF");
            host.Open();
            return host;
        }

        static string Text(object value)
        {
            object[] items = value as object[];
            return items != null ? "[" + string.Join(", ", items.Select(item => "'" + Text(item) + "'")) + "]" : value == null ? "null" : value.ToString();
        }

        string Serve(string operation, params object[] args)
        {
            string call = string.Join(" ", new[] { operation }.Concat(args.Select(Text)));
            Console.WriteLine(call);
            if (user == null)
                throw new FaultException(operation + " refused: the session has not logged in");
            return user + " " + call;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            string answer = Serve("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            OwnerData = answer;
            return Delta == null ? null : answer;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string answer = Serve("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return answer;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Serve("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return Serve("AS_GetProviderNames");
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            string answer = Serve("AS_GetParams", ProviderName, OwnerData);
            OwnerData = answer;
            return answer;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            string answer = Serve("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            OwnerData = answer;
            return answer;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            string answer = Serve("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = answer;
            OwnerData = answer;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Text(pDataIN));
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length < 2 || Convert.ToString(pDataIN[0]) == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pStError = "ProgramLogin refused: the user and the password are required";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Serve("Generic", (object)pDataIN);
            pDataOUT = pDataIN.Select(item => (object)(user + " " + Text(item))).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Serve("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Serve("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(item => (object)("/" + pStCodUsua + "/" + Text(item))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Serve("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Serve("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Serve("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN.Select(item => (object)(user + " ran " + Text(item))).ToArray();
            pStError = "";
            return pDataIN.Length;
        }
    }
}
