/*
 * Entry point that hands one ZenreNex service instance to the Windows service controller;
 * ServiceBase.Run blocks until the service stops.
 */
using System.ServiceProcess;

namespace ZenreNex 
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] 
            { 
                new ZenreNex() 
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
