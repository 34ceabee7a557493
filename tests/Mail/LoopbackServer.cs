using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NX.Tests.Mail
{
	/// <summary>
	/// 127.0.0.1 の行単位サーバ（テスト用）。受けた行を共有ログに記録し、応答関数の返す行を返す。
	/// DATA の後は "." まで応答せずに記録だけする。
	/// </summary>
	internal sealed class LoopbackServer : IDisposable
	{
		/// <summary>
		/// Port 0 lets the OS choose a free port, which Port reads after Start.
		/// </summary>
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

		public LoopbackServer(string greeting, Func<string, string> reply, List<string> log)
		{
			listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						using (TcpClient client = listener.AcceptTcpClient())
						{
							var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
							var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
							writer.WriteLine(greeting);
							bool data = false;
							string line;
							while ((line = reader.ReadLine()) != null)
							{
								// Locked because the test thread reads the same list.
								lock (log) { log.Add(line); }
								if (data && line != ".") continue;
								// The answer is chosen before data is reset, so the closing "."
								// gets 250 OK and ends the DATA block.
								string answer = data ? "250 OK" : line == "DATA" ? "354 go ahead" : reply(line);
								data = line == "DATA";
								writer.WriteLine(answer);
								if (line == "QUIT") break;
							}
						}
					}
				}
				catch (SocketException) { }
				catch (IOException) { }
				catch (InvalidOperationException) { }
			}) { IsBackground = true }.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
