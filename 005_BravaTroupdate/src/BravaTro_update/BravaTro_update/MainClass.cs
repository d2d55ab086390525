/*
 * Keeps an application up to date from two sources. A background thread watches a mounted flash
 * drive; when Update.txt appears there, it copies the drive's files into place, unmounts the drive
 * and launches BravaTro.exe. The main thread starts that application, then serves update commands
 * on TCP port 6011. Uploads are written to _tmp files, and their target paths are kept in two
 * index-paired lists; /end moves them over the real files, while /error_end discards them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace RalneRo
{
	class MainClass
	{
		/// <summary>
		/// Loop guard shared by FlashCheck and Main's request loop. It must be true before the
		/// constructor starts the thread, or FlashCheck returns at once.
		/// </summary>
		public static bool _continue;
		public MainClass ()
		{

						Thread flashCheck = new Thread(FlashCheck);
						flashCheck.Start ();
		}

		/// <summary>
		/// Polls with no delay until _continue is false, copying and relaunching each time the
		/// marker is present.
		/// </summary>
		public void FlashCheck(){
						while (_continue) {

								if (File.Exists ("/home/pi/Flash/BravaTro/Update.txt")) {

										Console.WriteLine ("Exist");
		
										Thread.Sleep (2000);


										// sw_database.sqlite goes to /home/pi and other files go
										// to /home/pi/apps. Existing targets are deleted first
										// because File.Copy without overwrite throws. Deleting
										// Update.txt stops the next pass from repeating the copy.
										foreach (string file in Directory.GetFiles("/home/pi/Flash/BravaTro/")) {

												Console.WriteLine (file);
												// The last '/' segment is the bare name, so
												// /home/pi/Flash/BravaTro/BravaTro.exe gives
												// BravaTro.exe.
												String[] pathParts = file.Split ('/');

												if (pathParts [pathParts.Length - 1] == "sw_database.sqlite") {



														if (File.Exists ("/home/pi/" + pathParts [pathParts.Length - 1])) {

																File.Delete ("/home/pi/" + pathParts [pathParts.Length - 1]);

														}

														File.Copy (file, "/home/pi/" + pathParts [pathParts.Length - 1]);


												} else if (pathParts [pathParts.Length - 1] == "Update.txt") {

														File.Delete (file);

												} else {
														if (File.Exists ("/home/pi/apps/" + pathParts [pathParts.Length - 1])) {

																File.Delete ("/home/pi/apps/" + pathParts [pathParts.Length - 1]);

														}

														File.Copy (file, "/home/pi/apps/" + pathParts [pathParts.Length - 1]);


												}

				
										}

										Thread.Sleep (1000);

										// A lazy unmount detaches the drive even while files are
										// open. The application is then started without waiting
										// for it.
										Process.Start ("sh", string.Format ("-c \"sudo {0}\"", "umount -l /home/pi/Flash/"));
		
										Process.Start ("sh", string.Format ("-c \"sudo {0}\"", "mono /home/pi/apps/BravaTro.exe"));



								}

						}

		}
		/// <summary>
		/// Launches again every five seconds until some process's cmdline mentions BravaTro.exe.
		/// </summary>
		static void StartBravaTro (){
						bool _exist = false;

						while (_exist == false) {

								Process.Start ("sh", string.Format ("-c \"sudo {0}\"", "mono /home/pi/apps/BravaTro.exe"));
		
								Thread.Sleep (5000);
								string []processes = Directory.GetDirectories ("/proc/");

								foreach(string process in processes){
			
										// "/proc/" is six characters long, so index 6 is the entry
										// name's first character. Entries starting with 'a' or 'b'
										// are skipped, while numeric process directories pass.
										if (process [6] == 'a' || process [6] == 'b') {

												continue;

										}


										if (File.Exists (process + "/cmdline") && File.ReadAllText (process + "/cmdline").Contains ("BravaTro.exe")) {

												_exist = true;

												break;

										}


								}







						}
	
		}

		static void Main ()
		{

						_continue = true;


						// The instance is discarded; only the thread it starts matters.
						new MainClass ();

						StartBravaTro ();

						Int32 port = 6011;
						IPAddress localAddr = IPAddress.Any;
						TcpListener server = new TcpListener (localAddr, port);

						Console.WriteLine ("StartListning");

						server.Start ();

						TcpClient client = server.AcceptTcpClient ();

						List<string> fileList = new List<string>();
						List<string> fileList_tmp = new List<string>();


						while (_continue) {


								if (client.Connected) {



										NetworkStream stream = client.GetStream ();

										Int32 available = client.Available;
										int attempts = 0;





										// Waits up to 50 × 100 ms, about five seconds, for the
										// request. If nothing arrives, the connection is replaced
										// without a reply.
										while (available == 0) {

												if (attempts >= 50) {


														break;
												}


												available = client.Available;
												attempts++;
												Thread.Sleep (100);

										}

										if (available != 0) {

												Byte[] bytes = new Byte[available];

												stream.Read (bytes, 0, available);
												String requestText = ASCII_Converter.BYTE2ASCII (bytes);
												try {


														string[] request = requestText.Split (',');

														Console.WriteLine (requestText);

														// The header is "/update_firmware,<length>,<path>".
														// The first OK invites the raw bytes, and the second
														// confirms the file was written.
														if (requestText.Contains ("/update_firmware,")) {

																stream.Write (ASCII_Converter.ASCII2BYTE ("OK"), 0, 2);

																stream.Flush ();

																// Only the name from the sent path is kept. The
																// final path goes into fileList at the same index as
																// its _tmp name in fileList_tmp.
																string fileName = Path.GetFileName (request [2]);

																if (fileName == "sw_database.sqlite") {
																		fileName = "/home/pi/" + fileName;

																} else {
																		fileName = "/home/pi/apps/" + fileName;
																}


																fileList.Add(fileName);


																// Inserts "_tmp" before the last extension, so
																// /home/pi/apps/BravaTro.exe becomes
																// /home/pi/apps/BravaTro_tmp.exe. Earlier parts are
																// joined without dots, so a.b.dll becomes
																// ab_tmp.dll.
																string[] fileNameParts;
																fileNameParts = fileName.Split ('.');
																fileName = "";
																for (int i = 0; i < fileNameParts.Length - 1; i++) {
																		fileName += fileNameParts [i];
																}

																fileName = fileName + "_tmp." + fileNameParts [fileNameParts.Length - 1];
				
				

																fileList_tmp.Add (fileName);

				


																// A non-numeric length throws here, and the catch
																// below logs it.
																int length = Convert.ToInt32 (request [1]);
																List<byte> update_data = new List<byte> ();
																int counter = 0;

																Console.WriteLine ("Need " + length.ToString () + " bytes");

																// Reads whatever has arrived until the count reaches
																// length. Readable with nothing buffered means the
																// peer closed, which abandons the upload.
																while (counter < length) {
																		available = client.Available;	
				
				
																		if (available != 0) {
						
																				Console.WriteLine ("Get " + counter.ToString () + " bytes");
																				Byte[] buffer = new Byte[available];
				
																				stream.Read (buffer, 0, available);
						
																				update_data.AddRange (buffer);
						
																				counter += available;
				
																		} else if (client.Client.Poll (0, SelectMode.SelectRead) && client.Available == 0) {
																				throw new IOException ("Connection closed: got " + counter.ToString () + " of " + length.ToString () + " bytes");
																		}
		
																}

																Console.WriteLine ("Download complete");


																// The _tmp file is recreated so no bytes from an
																// earlier upload remain.
																if (File.Exists (fileName)) {
				
																		Console.WriteLine ("File exist");
																		File.Delete (fileName);
																		Console.WriteLine ("File deleted");	
																		
				
																}

																using (FileStream fs = File.Create (fileName)) {
						
																		fs.Write (update_data.ToArray (), 0, update_data.Count);
																}


																Console.WriteLine ("OK");



						


																stream.Write (ASCII_Converter.ASCII2BYTE ("OK"), 0, 2);

																stream.Flush ();

		


														} else if (requestText.Contains ("/end")) {



																// Each existing _tmp file replaces its target, which
																// is deleted first because File.Move fails onto an
																// existing file. The lists are then cleared and the
																// application restarted.
																for (int i = 0; i < fileList_tmp.Count; i++) {

																		if (File.Exists (fileList_tmp [i])) {

																				if (File.Exists (fileList [i])) {

																						File.Delete (fileList [i]);

																				}

																				File.Move (fileList_tmp [i], fileList [i]);

																		}

																}

																fileList_tmp = new List<string> ();

																fileList = new List<string> ();

						

 
																stream.Write (ASCII_Converter.ASCII2BYTE ("OK"), 0, 2);

																stream.Flush ();



																StartBravaTro ();



														} else if (requestText.Contains ("/error_end")) {


																// Only the _tmp files are removed, so the current
																// targets stay in use.
																for (int i = 0; i < fileList_tmp.Count; i++) {

																		if (File.Exists (fileList_tmp [i])) {



																				File.Delete (fileList_tmp [i]);



																		}



																}

																fileList_tmp = new List<string> ();

																fileList = new List<string> ();





																stream.Write (ASCII_Converter.ASCII2BYTE ("OK"), 0, 2);

																stream.Flush ();

																StartBravaTro ();

						
														} else if (requestText.Contains ("/close")) {
																

																stream.Write (ASCII_Converter.ASCII2BYTE ("OK"), 0, 2);

																stream.Flush ();


																// Kills this updater immediately after replying,
																// flash-watch thread included.
																Process.GetCurrentProcess().Kill();

														} else if (requestText.Contains ("/reboot")) {
							


																stream.Write (ASCII_Converter.ASCII2BYTE ("OK"), 0, 2);

																stream.Flush ();

																Process.Start ("sh", string.Format ("-c \"sudo {0}\"", "reboot"));

														}
												} catch (Exception err) {
														Logger.logger ("Request error: " + err.ToString () + "\r\n");
												}


										}



										// Every request ends here with the listener recreated, so
										// each connection carries one command. Multi-file uploads
										// still work because the lists persist across connections.
										client.Close ();
										server.Stop ();
										server = new TcpListener (localAddr, port);
										server.Start ();
										client = server.AcceptTcpClient (); 




								}
						}




						client.Close ();
						server.Stop ();



				}
		}	






		/// <summary>
		/// Opens the existing log file, seeks to its end and appends a timestamped line.
		/// </summary>
		public static class Logger
		{	
				public static void logger (string log_string)
				{

						using (FileStream fs = new FileStream ("/home/pi/apps/log.txt", FileMode.Open)) {
								fs.Seek (0, System.IO.SeekOrigin.End);
								log_string = DateTime.Now.ToString () + " " + log_string;
								byte[] logBytes = ASCII_Converter.ASCII2BYTE (log_string);

								fs.Write (logBytes, 0, logBytes.Length);


						}

				}
		}
}
