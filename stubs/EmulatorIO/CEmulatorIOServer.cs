// Stand-in for an emulator IO server (a remote program that simulates a plant's inputs and
// outputs), which the emulator IO add-on (008) reaches over TCP through CDeviceCommunication (080).
// It listens on 127.0.0.1, keeps devices of IOs, stores what is written to an input and answers
// every request with the device's title and all its IOs and values, in the line form described
// at the top of CDeviceCommunication.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IXRIRIO.EmulatorIOServer
{
	public class CEmulatorIO
	{
		public string name;
		public string unit = "";
		public bool isInput;
		public double min;
		public double max = 100;
		public int decimals = 1;
		public double value;
	}

	public class CEmulatorIOServer : IDisposable
	{
		private readonly TcpListener m_listener;
		private readonly Dictionary<int, KeyValuePair<string, List<CEmulatorIO>>> m_devices = new Dictionary<int, KeyValuePair<string, List<CEmulatorIO>>>();
		private readonly object m_lock = new object();

		/// <summary>Listens on 127.0.0.1 and a_nPort (0: a free port, see port).</summary>
		public CEmulatorIOServer(int a_nPort)
		{
			m_listener = new TcpListener(IPAddress.Loopback, a_nPort);
			m_listener.Start();
			new Thread(acceptLoop) { IsBackground = true }.Start();
		}

		public int port
		{
			get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
		}

		public void addDevice(int a_nDevice, string a_strTitle, params CEmulatorIO[] a_ios)
		{
			lock (m_lock)
			{
				m_devices[a_nDevice] = new KeyValuePair<string, List<CEmulatorIO>>(a_strTitle, new List<CEmulatorIO>(a_ios));
			}
		}

		/// <summary>The emulation side: sets an IO's value (e.g. an output the simulated plant computes).</summary>
		public void setValue(int a_nDevice, string a_strName, bool a_bInput, double a_dValue)
		{
			lock (m_lock)
			{
				m_devices[a_nDevice].Value.Find(io => io.name == a_strName && io.isInput == a_bInput).value = a_dValue;
			}
		}

		public double getValue(int a_nDevice, string a_strName, bool a_bInput)
		{
			lock (m_lock)
			{
				return m_devices[a_nDevice].Value.Find(io => io.name == a_strName && io.isInput == a_bInput).value;
			}
		}

		private void acceptLoop()
		{
			try
			{
				while (true)
				{
					TcpClient client = m_listener.AcceptTcpClient();
					new Thread(() => serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		private void serve(TcpClient a_client)
		{
			using (a_client)
			{
				try
				{
					StreamReader reader = new StreamReader(a_client.GetStream(), new UTF8Encoding(false));
					StreamWriter writer = new StreamWriter(a_client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n" };
					string strLine;
					while ((strLine = reader.ReadLine()) != null)
					{
						writer.Write(answer(strLine.Split(' '), reader));
						writer.Flush();
					}
				}
				catch (IOException) { }
			}
		}

		private string answer(string[] a_request, StreamReader a_reader)
		{
			int nDevice;
			if (a_request.Length < 2 || !int.TryParse(a_request[1], out nDevice))
			{
				return "ERROR\tBad request\n";
			}
			List<KeyValuePair<string, double>> writes = new List<KeyValuePair<string, double>>();
			if (a_request[0] == "WRITE")
			{
				int nCount = int.Parse(a_request[2], CultureInfo.InvariantCulture);
				for (int i = 0; i < nCount; i++)
				{
					string[] fields = a_reader.ReadLine().Split('\t');
					writes.Add(new KeyValuePair<string, double>(fields[0], double.Parse(fields[1], CultureInfo.InvariantCulture)));
				}
			}
			else if (a_request[0] != "READ")
			{
				return "ERROR\tUnknown request " + a_request[0] + "\n";
			}
			lock (m_lock)
			{
				if (!m_devices.ContainsKey(nDevice))
				{
					return "ERROR\tNo device " + nDevice + "\n";
				}
				List<CEmulatorIO> ios = m_devices[nDevice].Value;
				foreach (KeyValuePair<string, double> write in writes)
				{
					CEmulatorIO input = ios.Find(io => io.isInput && io.name == write.Key);
					if (input == null)
					{
						return "ERROR\tNo input " + write.Key + "\n";
					}
					input.value = Math.Max(input.min, Math.Min(input.max, write.Value));
				}
				StringBuilder sb = new StringBuilder("TITLE\t" + m_devices[nDevice].Key + "\n");
				foreach (CEmulatorIO io in ios)
				{
					sb.Append(string.Join("\t", "IO", io.isInput ? "in" : "out", io.name, io.unit, io.min.ToString("r", CultureInfo.InvariantCulture),
						io.max.ToString("r", CultureInfo.InvariantCulture), io.decimals.ToString(CultureInfo.InvariantCulture), io.value.ToString("r", CultureInfo.InvariantCulture)) + "\n");
				}
				return sb.Append("END\n").ToString();
			}
		}

		public void Dispose()
		{
			m_listener.Stop();
		}
	}
}
