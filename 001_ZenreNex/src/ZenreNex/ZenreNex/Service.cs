/*
 * Windows service that initializes the event logger when constructed, creates ServerFromPSP to
 * start listening on start, and shuts that server down before logging the stop.
 */
namespace ZenreNex
{
    partial class ZenreNex : System.ServiceProcess.ServiceBase
    {
        private ServerFromPSP serverFromPSP;

        public ZenreNex()
        {
            InitializeComponent();

            Logger.Init();
        }

        protected override void OnStart(string[] args)
        {
            Logger.AddLog("Служба запущена", 0);

            this.serverFromPSP = new ServerFromPSP();
        }

        protected override void OnStop()
        {
            this.serverFromPSP.ServerFromPSPClose();

            Logger.AddLog("Служба остановлена", 0);
        }
    }
}
