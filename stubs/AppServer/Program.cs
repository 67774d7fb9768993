// Stand-in for the application server that KBiMovso talks to: hosts KBiMovsoService until killed.
using System;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string baseAddress = args.Length > 0 ? args[0] : "net.tcp://localhost:8523/";
            ServiceHost host = KBiMovsoService.Open(baseAddress);
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
