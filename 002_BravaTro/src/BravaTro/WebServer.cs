/*
 * Serves a status page over HTTP from its own thread, on port 9999 of every IPv4 address belonging
 * to an interface that has a physical address. Every request, whatever its path or method, gets an
 * HTML page wrapping MainClass.egaisConveyor.GetWebData() with a one-second meta refresh, so an
 * open browser keeps polling. Stop relies on the thread that Start creates.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Diagnostics;
using System.Net.NetworkInformation;


namespace BravaTro
{
    class WebServer
    {
        private object _lock = new object();

        Thread th_process;
        bool run = false;
        public void Start()
        {
            run = true;
            th_process = new Thread(Process);
            th_process.Start();
        }
        public void Stop()
        {
            run = false;
            th_process.Interrupt();
            if (!th_process.Join(2000))
            {
                th_process.Abort();
            }
        }

        void Process()
        {
            HttpListener listener = new HttpListener();

            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Repeats the interface scan until at least one prefix is registered or 30 seconds
            // have passed. If none is found by then, the thread ends without listening.
            do
            {
                foreach (NetworkInterface x in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Interfaces with no physical address are skipped.
                    if (x.GetPhysicalAddress().ToString() != "")
                    {
                        foreach (UnicastIPAddressInformation ip in x.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                string url = "http://" + ip.Address.ToString() + ":9999/";
                                listener.Prefixes.Add(url);
                            }
                        }
                    }
                }
            } while (listener.Prefixes.Count <= 0 && sw.ElapsedMilliseconds <= 30000);
            
            if(listener.Prefixes.Count == 0)
            {
                return;
            }
            listener.Start();
            Console.WriteLine("Listening...");

            // Note: The GetContext method blocks while waiting for a request. 
            try //Stop() прерывает ожидание потока
            {
            // run is checked only between requests, because GetContext blocks until a request
            // arrives.
            while(run)
            {
                 
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;

                response.ContentEncoding = Encoding.UTF8;
                string responseString = "<HTML><HEAD><meta http-equiv='refresh' content='1'></HEAD><BODY>" + MainClass.egaisConveyor.GetWebData() + "</BODY></HTML>";
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                // Get a response stream and write the response to it.
                response.ContentLength64 = buffer.Length;
                System.IO.Stream output = response.OutputStream;
                output.Write(buffer, 0, buffer.Length);
                // You must close the output stream.
                output.Close();
            }
            }
            catch (ThreadInterruptedException) { }
            // The listener is closed only after the loop ends through an interrupt or a cleared
            // run flag.
            listener.Close();
        }
    }
}
