using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BravaTro.Tests
{
    // BravaTro_update на заглушке устройства (stubs/device.sh): флешка, обновление по сети на порту 6011, /reboot, /close
    [Collection("Port6011")]
    public class UpdaterTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "updater" + Guid.NewGuid().ToString("N"));
        Process device;

        // файл внутри заглушки устройства (её /home) через корень её процесса
        string Home(string path) => $"/proc/{device.Id}/root/home/{path}";

        static Process Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        // BravaTro_update в /home/pi/apps; вместо BravaTro.exe там ждущая программа, чтобы его запуск было видно в /proc
        void Start()
        {
            var apps = Directory.CreateDirectory(Path.Combine(dir, "apps")).FullName;
            Directory.CreateDirectory(Path.Combine(dir, "flash"));
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(bin, "BravaTro_update.exe"), Path.Combine(apps, "BravaTro_update.exe"));
            File.WriteAllText(Path.Combine(dir, "s.cs"), "class P{static void Main(){System.Threading.Thread.Sleep(-1);}}");
            Run("mcs", $"-out:{apps}/BravaTro.exe {dir}/s.cs").WaitForExit();
            var root = bin;
            while (!File.Exists(Path.Combine(root, "stubs/device.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            device = Run("bash", $"{root}/stubs/device.sh --flash {dir}/flash {apps} -- mono /home/pi/apps/BravaTro_update.exe");
        }

        static void Until(Func<bool> done)
        {
            for (var i = 0; i < 300; i++)
                try { if (done()) return; Thread.Sleep(100); }
                catch (Exception) { Thread.Sleep(100); }
        }

        static string Read(NetworkStream stream)
        {
            var b = new byte[2];
            int n = 0, k;
            while (n < 2 && (k = stream.Read(b, n, 2 - n)) > 0) n += k;
            return Encoding.ASCII.GetString(b, 0, n);
        }

        // клиент как ControlControl.SendRequest: запрос в ASCII, ответ "OK"; пока слушатель не готов, соединение повторяется
        static string Request(string request, string data = null)
        {
            for (var i = 0; ; i++)
                try
                {
                    using var client = new TcpClient("127.0.0.1", 6011);
                    var stream = client.GetStream();
                    stream.ReadTimeout = 30000;
                    stream.Write(Encoding.ASCII.GetBytes(request), 0, request.Length);
                    var answer = Read(stream);
                    if (data == null) return answer;
                    stream.Write(Encoding.ASCII.GetBytes(data), 0, data.Length);
                    return answer + Read(stream);
                }
                catch (Exception) when (i < 300) { Thread.Sleep(200); }
        }

        [Fact]
        public void UpdateFromStick()
        {
            var stick = Directory.CreateDirectory(Path.Combine(dir, "flash", "BravaTro")).FullName;
            File.WriteAllText(Path.Combine(stick, "ValroDor.dll"), "new dll");
            File.WriteAllText(Path.Combine(stick, "sw_database.sqlite"), "new db");
            File.WriteAllText(Path.Combine(stick, "Update.txt"), "");
            Start();
            Func<int> starts = () => File.ReadAllLines(Home("sudo.log")).Count(l => l.EndsWith("sudo mono /home/pi/apps/BravaTro.exe"));
            Until(() => File.ReadAllText(Home("sudo.log")).Contains("sudo umount -l /home/pi/Flash/") && starts() >= 2);
            Assert.Equal("new dll", File.ReadAllText(Home("pi/apps/ValroDor.dll")));
            Assert.Equal("new db", File.ReadAllText(Home("pi/sw_database.sqlite")));
            Assert.False(File.Exists(Path.Combine(stick, "Update.txt")));
            Assert.True(starts() >= 2);
        }

        [Fact]
        public void UpdateOverNetwork()
        {
            Start();
            Assert.Equal("OKOK", Request("/update_firmware,7,ValroDor.dll", "new dll"));
            Assert.Equal("OKOK", Request("/update_firmware,3,../BravaTro.ini", "ini"));
            Assert.True(File.Exists(Home("pi/apps/ValroDor_tmp.dll")));
            Assert.Equal("OK", Request("/end"));
            Assert.Equal("new dll", File.ReadAllText(Home("pi/apps/ValroDor.dll")));
            Assert.False(File.Exists(Home("pi/BravaTro.ini"))); // файл пишется только в /home/pi/apps
            Assert.False(File.Exists(Home("pi/apps/ValroDor_tmp.dll")));
            Assert.Equal("OKOK", Request("/update_firmware,3,sw_database.sqlite", "bad"));
            Assert.True(File.Exists(Home("pi/sw_database_tmp.sqlite")));
            Assert.Equal("OK", Request("/error_end"));
            Assert.False(File.Exists(Home("pi/sw_database_tmp.sqlite")));
            Assert.False(File.Exists(Home("pi/sw_database.sqlite")));
            // клиент закрыл соединение, не передав файл: запрос в журнале, программа принимает следующие
            Assert.Equal("OK", Request("/update_firmware,7,ValroDor.dll"));
            Assert.True(Task.Run(() => Request("/error_end")).Wait(20000));
            Assert.Contains("Request error: System.IO.IOException", File.ReadAllText(Home("pi/apps/log.txt")));
        }

        [Fact]
        public void RebootReachesSudoAndCloseEnds()
        {
            Start();
            Assert.Equal("OK", Request("/reboot"));
            Until(() => File.ReadAllText(Home("sudo.log")).Contains("sudo reboot"));
            Assert.Contains("sudo reboot", File.ReadAllText(Home("sudo.log")));
            Assert.Equal("OK", Request("/close"));
            Assert.True(device.WaitForExit(20000));
        }

        [Fact]
        public void MalformedRequestIsLogged()
        {
            Start();
            Assert.Equal("OK", Request("/update_firmware,abc,ValroDor.dll"));
            Assert.Equal("", Request("hello"));
            Assert.Contains("Request error: System.FormatException", File.ReadAllText(Home("pi/apps/log.txt")));
        }

        public void Dispose()
        {
            if (device != null && !device.HasExited) device.Kill();
            device?.WaitForExit();
            Directory.Delete(dir, true);
        }
    }
}
