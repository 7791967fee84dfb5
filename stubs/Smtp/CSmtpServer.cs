// Stand-in for the mail server that View4's App.config (system.net/mailSettings) names, which the
// AutoTest add-on (002) sends its batch reports to. It listens on 127.0.0.1, speaks the SMTP
// commands a System.Net.Mail.SmtpClient sends (EHLO/HELO, MAIL, RCPT, DATA, RSET, NOOP, QUIT) and
// stores each mail it receives: sender, recipients and the message text as sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IXRIRIO.SmtpServer
{
	public class CMail
	{
		public string from;
		public List<string> to = new List<string>();
		public string data;
	}

	public class CSmtpServer : IDisposable
	{
		private readonly TcpListener m_listener;
		private readonly List<CMail> m_mails = new List<CMail>();

		/// <summary>Listens on 127.0.0.1 and a_nPort (0: a free port, see port).</summary>
		public CSmtpServer(int a_nPort)
		{
			m_listener = new TcpListener(IPAddress.Loopback, a_nPort);
			m_listener.Start();
			new Thread(acceptLoop) { IsBackground = true }.Start();
		}

		public int port
		{
			get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
		}

		/// <summary>The mails received so far, in the order their DATA ended.</summary>
		public CMail[] mails
		{
			get { lock (m_mails) return m_mails.ToArray(); }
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
					StreamWriter writer = new StreamWriter(a_client.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
					writer.WriteLine("220 localhost SMTP stand-in");
					CMail mail = new CMail();
					string strLine;
					while ((strLine = reader.ReadLine()) != null)
					{
						string strCommand = strLine.Length < 4 ? strLine.ToUpperInvariant() : strLine.Substring(0, 4).ToUpperInvariant();
						switch (strCommand)
						{
							case "EHLO":
							case "HELO":
							case "NOOP":
								writer.WriteLine("250 localhost");
								break;
							case "MAIL":
								mail = new CMail { from = address(strLine) };
								writer.WriteLine("250 OK");
								break;
							case "RCPT":
								mail.to.Add(address(strLine));
								writer.WriteLine("250 OK");
								break;
							case "DATA":
								writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
								StringBuilder data = new StringBuilder();
								while ((strLine = reader.ReadLine()) != null && strLine != ".")
								{
									// A line the client began with a dot has it doubled (RFC 5321 4.5.2).
									data.Append(strLine.StartsWith(".") ? strLine.Substring(1) : strLine).Append("\r\n");
								}
								mail.data = data.ToString();
								lock (m_mails) m_mails.Add(mail);
								mail = new CMail();
								writer.WriteLine("250 OK");
								break;
							case "RSET":
								mail = new CMail();
								writer.WriteLine("250 OK");
								break;
							case "QUIT":
								writer.WriteLine("221 Bye");
								return;
							default:
								writer.WriteLine("502 Command not implemented");
								break;
						}
					}
				}
				catch (IOException) { }
			}
		}

		/// <summary>The address between the angle brackets of "MAIL FROM:&lt;a&gt;" or "RCPT TO:&lt;a&gt;".</summary>
		private static string address(string a_strLine)
		{
			int nStart = a_strLine.IndexOf('<') + 1;
			return a_strLine.Substring(nStart, a_strLine.IndexOf('>', nStart) - nStart);
		}

		public void Dispose()
		{
			m_listener.Stop();
		}
	}
}
