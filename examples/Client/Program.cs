// Plays the COM client: Client.exe <baseAddress> <service> <user> <password> <sql>
using System;
using KBiMovsoBD;

namespace Client
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // A COM client would create this by the ProgId KBiMovsoBD.KBiMovso.
            using (KBiMovso server = new KBiMovso())
            {
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);
                if (login == 1)
                    return 1;
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                int result = server.EjecutarSQL(new object[] { args[4] }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(", ", (object[])dataOut) + " " + error);
            }
            return 0;
        }
    }
}
