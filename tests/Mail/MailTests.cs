/*
 * Checks that NXMailClient.SendMail delivers mail and reports Success or Failure. A netDumbster
 * SimpleSmtpServer checks a real delivery. LoopbackServer instances answer each line the client
 * sends through a reply function and add that line to a list shared by the test, so the order of
 * commands can be asserted. Every test sends the same Message. The failure cases cover a closed
 * port, a POP login refusal and a rejected recipient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using netDumbster.smtp;
using PRIDARO.NX.Framework.WebService.Common;
using PRIDARO.NX.Management.Tools.Mail;
using Xunit;

namespace NX.Tests.Mail
{
	/// <summary>
	/// 003 メール送信（NXMailClient → NXMailUtility）
	/// </summary>
	public class MailTests
	{
		/// <summary>
		/// Two recipients and a sender display name, so the first test can check each address and
		/// the quoted From header against these values.
		/// </summary>
		private static readonly NXMailMessageInfo Message =
			new NXMailMessageInfo("admin@example.com", "管理者", new[] { "a@example.com", "b@example.com" }, "件名テスト", "本文テスト");

		// SMTPの応答（AUTH PLAIN を広告する）
		private static string Smtp(string line)
		{
			// The EHLO reply has two lines: "250-" continues and "250 AUTH PLAIN" ends it, so the
			// client sees PLAIN offered. AUTH gets 235, QUIT gets 221, and every other command
			// gets 250.
			if (line.StartsWith("EHLO")) return "250-localhost\r\n250 AUTH PLAIN";
			if (line.StartsWith("AUTH")) return "235 OK";
			return line == "QUIT" ? "221 bye" : "250 OK";
		}

		[Fact]
		public void SendMail_TwoRecipients_ArriveWithSubjectBodyAndSender()
		{
			// A random loopback port avoids clashes, and the client reads the chosen port back
			// from server.Configuration.
			using (SimpleSmtpServer server = netDumbster.smtp.Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build())
			{
				var client = new NXMailClient("127.0.0.1", server.Configuration.Port);
				// The client's own SMTPAuthentication and POPbeforeSMTPAuthentication are passed
				// back in, so this send uses whatever settings the constructor left.
				Assert.Equal(SendMailResult.Success, client.SendMail(Message, client.SMTPAuthentication, client.POPbeforeSMTPAuthentication));

				Assert.Equal(1, server.ReceivedEmailCount);
				SmtpMessage mail = server.ReceivedEmail[0];
				Assert.Equal(new[] { "a@example.com", "b@example.com" }, mail.ToAddresses.Select(a => a.Address).ToArray());
				Assert.Equal("admin@example.com", mail.FromAddress.Address);
				Assert.Equal("件名テスト", mail.Subject);
				Assert.Equal("本文テスト", mail.MessageParts[0].BodyData);
				// The display name has to arrive quoted in the raw From header, not only as the
				// parsed address.
				Assert.Equal("\"管理者\" <admin@example.com>", mail.Headers["From"]);
			}
		}

		[Fact]
		public void SendMail_SmtpAuthentication_SendsUserAndPassword()
		{
			var log = new List<string>();
			using (var smtp = new LoopbackServer("220 localhost", Smtp, log))
			{
				var client = new NXMailClient("127.0.0.1", smtp.Port);
				// The first argument true turns SMTP authentication on with this user and
				// password.
				var auth = new NXSMTPAuthenticationInfo(true, "smtpuser", "smtppass", "");
				Assert.Equal(SendMailResult.Success, client.SendMail(Message, auth, client.POPbeforeSMTPAuthentication));

				string authLine = log.Single(l => l.StartsWith("AUTH PLAIN "));
				// Substring(11) skips the 11 characters of "AUTH PLAIN ". The decoded payload is
				// an empty authorization identity, NUL, user, NUL, password, so it starts with
				// "\0".
				Assert.Equal("\0smtpuser\0smtppass", Encoding.UTF8.GetString(Convert.FromBase64String(authLine.Substring(11))));
				// Authentication has to come before MAIL FROM in the logged session.
				Assert.True(log.IndexOf(authLine) < log.FindIndex(l => l.StartsWith("MAIL FROM")));
			}
		}

		[Fact]
		public void SendMail_PopBeforeSmtp_LogsInBeforeSmtpSession_RefusalFails()
		{
			var log = new List<string>();
			// The SMTP and POP servers write to the same log, so the order across both sessions
			// can be checked.
			using (var smtp = new LoopbackServer("220 localhost", Smtp, log))
			using (var pop = new LoopbackServer("+OK POP3", l => l.StartsWith("PASS bad") ? "-ERR denied" : "+OK", log))
			{
				var client = new NXMailClient("127.0.0.1", smtp.Port);
				// POP-before-SMTP is turned on against the POP loopback server's port, with its
				// own user and password.
				var popAuth = new NXPOPbeforeSMTPAuthenticationInfo(true, pop.Port, "popuser", "poppass", "127.0.0.1");
				Assert.Equal(SendMailResult.Success, client.SendMail(Message, client.SMTPAuthentication, popAuth));
				// Server greetings are not logged, so the first three entries are the whole POP
				// session. EHLO at index 3 shows that POP ends with QUIT before SMTP starts.
				Assert.Equal(new[] { "USER popuser", "PASS poppass", "QUIT" }, log.Take(3).ToArray());
				Assert.StartsWith("EHLO", log[3]);

				// POPサーバがログインを拒否した場合は送信しない
				log.Clear();
				// The POP responder answers "-ERR denied" only to "PASS bad".
				popAuth = new NXPOPbeforeSMTPAuthenticationInfo(true, pop.Port, "popuser", "bad", "127.0.0.1");
				Assert.Equal(SendMailResult.Failure, client.SendMail(Message, client.SMTPAuthentication, popAuth));
				// No EHLO in the log means the SMTP server was never contacted after the POP
				// refusal.
				Assert.DoesNotContain(log, l => l.StartsWith("EHLO"));
			}
		}

		[Fact]
		public void SendMail_ClosedPortOrRefusingServer_GivesFailure()
		{
			// Binding port 0 gets a free port from the OS, and stopping the listener leaves
			// nothing listening there, so the connection is refused.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			var client = new NXMailClient("127.0.0.1", closedPort);
			Assert.Equal(SendMailResult.Failure, client.SendMail(Message, client.SMTPAuthentication, client.POPbeforeSMTPAuthentication));

			// 送信先を拒否するSMTPサーバ
			var log = new List<string>();
			// Same replies as Smtp, except every RCPT gets 550.
			using (var smtp = new LoopbackServer("220 localhost", l => l.StartsWith("RCPT") ? "550 no such user" : Smtp(l), log))
			{
				// Port is settable, so the same client is pointed at the rejecting server.
				client.Port = smtp.Port;
				Assert.Equal(SendMailResult.Failure, client.SendMail(Message, client.SMTPAuthentication, client.POPbeforeSMTPAuthentication));
			}
		}
	}
}
