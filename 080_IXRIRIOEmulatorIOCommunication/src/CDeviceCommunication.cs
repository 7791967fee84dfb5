using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.EmulatorIOCommunication
{
	/// <summary>
	/// The client of an emulator IO server. Each exchange (sendReceive) asks one device of the server
	/// for its title and all its IOs with their current values, after writing the given inputs.
	/// The wire form is text lines (UTF-8, fields separated by tabs, numbers invariant):
	///   request:  READ &lt;device&gt;  or  WRITE &lt;device&gt; &lt;n&gt; followed by n lines &lt;name&gt;\t&lt;value&gt;
	///   answer:   TITLE\t&lt;title&gt;, then per IO  IO\t&lt;in|out&gt;\t&lt;name&gt;\t&lt;unit&gt;\t&lt;min&gt;\t&lt;max&gt;\t&lt;decimals&gt;\t&lt;value&gt;,
	///             then END; or ERROR\t&lt;text&gt;.
	/// </summary>
	public class CDeviceCommunication : IDisposable
	{
		private class CIOInfo : IIOInfo
		{
			public string name { get; set; }
			public string unit { get; set; }
			public bool isInput { get; set; }
			public double min { get; set; }
			public double max { get; set; }
			public int decimalPlaces { get; set; }
			public double Value { get; set; }
		}

		private readonly IPEndPoint m_endPoint;
		private readonly IInvokeObject m_invokeObject;
		private readonly int m_nTimeout;
		private readonly bool m_bKeepConnected;
		private TcpClient m_client;
		private StreamReader m_reader;
		private StreamWriter m_writer;
		private List<IIOInfo> m_ios = new List<IIOInfo>();

		/// <summary>a_nTimeout in ms for connecting and for each answer; with a_bKeepConnected the connection stays open between exchanges.</summary>
		public CDeviceCommunication(IPEndPoint a_endPoint, IInvokeObject a_invokeObject, int a_nTimeout, bool a_bKeepConnected)
		{
			m_endPoint = a_endPoint;
			m_invokeObject = a_invokeObject;
			m_nTimeout = a_nTimeout;
			m_bKeepConnected = a_bKeepConnected;
			serverTitle = a_endPoint.ToString();
		}

		/// <summary>The IOs of the last exchange.</summary>
		public IList<IIOInfo> IOs
		{
			get { return m_ios; }
		}

		public string serverTitle { get; private set; }

		/// <summary>True once an exchange succeeded and while its connection is open.</summary>
		public bool isConnected
		{
			get { return m_client != null && m_client.Connected; }
		}

		/// <summary>Writes a_writeInputs (with a_bWrite) to device a_nDevice, then reads its title and IOs. Throws on a failed exchange.</summary>
		public void sendReceive(int a_nDevice, bool a_bWrite, IList<IIOInfo> a_writeInputs)
		{
			try
			{
				connect();
				StringBuilder request = new StringBuilder();
				if (a_bWrite && a_writeInputs != null)
				{
					request.Append("WRITE " + a_nDevice + " " + a_writeInputs.Count + "\n");
					foreach (IIOInfo io in a_writeInputs)
					{
						request.Append(io.name + "\t" + io.Value.ToString("r", CultureInfo.InvariantCulture) + "\n");
					}
				}
				else
				{
					request.Append("READ " + a_nDevice + "\n");
				}
				m_writer.Write(request.ToString());
				m_writer.Flush();

				List<IIOInfo> ios = new List<IIOInfo>();
				string strTitle = serverTitle;
				while (true)
				{
					string strLine = m_reader.ReadLine();
					if (strLine == null)
					{
						throw new IOException("The emulator IO server " + m_endPoint + " closed the connection.");
					}
					string[] fields = strLine.Split('\t');
					if (fields[0] == "END")
					{
						break;
					}
					if (fields[0] == "ERROR")
					{
						throw new InvalidOperationException(fields.Length > 1 ? fields[1] : strLine);
					}
					if (fields[0] == "TITLE")
					{
						strTitle = fields[1];
					}
					else if (fields[0] == "IO" && fields.Length >= 8)
					{
						ios.Add(new CIOInfo()
						{
							isInput = fields[1] == "in",
							name = fields[2],
							unit = fields[3],
							min = double.Parse(fields[4], CultureInfo.InvariantCulture),
							max = double.Parse(fields[5], CultureInfo.InvariantCulture),
							decimalPlaces = int.Parse(fields[6], CultureInfo.InvariantCulture),
							Value = double.Parse(fields[7], CultureInfo.InvariantCulture)
						});
					}
				}
				m_ios = ios;
				serverTitle = strTitle;
			}
			catch
			{
				disconnect();
				throw;
			}
			if (!m_bKeepConnected)
			{
				disconnect();
			}
		}

		private void connect()
		{
			if (isConnected)
			{
				return;
			}
			disconnect();
			TcpClient client = new TcpClient(m_endPoint.AddressFamily);
			// A non-blocking connect polled for the timeout, so no worker thread is needed.
			client.Client.Blocking = false;
			try
			{
				client.Client.Connect(m_endPoint);
			}
			catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock || e.SocketErrorCode == SocketError.InProgress)
			{
			}
			bool bWritable = client.Client.Poll(m_nTimeout * 1000, SelectMode.SelectWrite);
			if (!bWritable || client.Client.Poll(0, SelectMode.SelectError))
			{
				client.Close();
				throw new TimeoutException("The emulator IO server " + m_endPoint + " does not answer.");
			}
			int nError = (int)client.Client.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error);
			if (nError != 0)
			{
				client.Close();
				throw new SocketException(nError);
			}
			client.Client.Blocking = true;
			client.ReceiveTimeout = m_nTimeout;
			client.SendTimeout = m_nTimeout;
			NetworkStream stream = client.GetStream();
			m_reader = new StreamReader(stream, new UTF8Encoding(false));
			m_writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n" };
			m_client = client;
		}

		private void disconnect()
		{
			if (m_client != null)
			{
				m_client.Close();
				m_client = null;
			}
		}

		public void Dispose()
		{
			disconnect();
		}
	}
}
