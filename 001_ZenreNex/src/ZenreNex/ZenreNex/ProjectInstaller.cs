/*
 * Install tooling picks up this installer; its components register ZenreNex as a delayed automatic
 * LocalSystem service.
 */
using System.Configuration.Install;
using System.ComponentModel;

namespace ZenreNex
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
