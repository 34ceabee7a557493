/*
 * Sends a UTF-8 message over SMTP and reports the outcome as a SendMailResult, so network failures
 * do not surface as exceptions. SendMail can first run a POP3 login through PopLogin. PopLogin
 * sends USER, PASS and QUIT over a raw TCP connection and checks each reply with IsPopOk. Only
 * after that login succeeds is the message built and handed to SmtpClient. SMTP, I/O and socket
 * errors from either stage end as Failure. Other exceptions, such as one for a malformed address,
 * reach the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;

namespace PRIDARO.NX.Framework.WebService.Common
{
	/// <summary>
	/// メール送信ユーティリティクラス
	/// </summary>
	public class NXMailUtility
	{
		/// <summary>
		/// メールを送信する
		/// </summary>
		/// <param name="body">本文</param>
		/// <param name="subject">件名</param>
		/// <param name="host">SMTPサーバ</param>
		/// <param name="port">SMTPサーバポート番号</param>
		/// <param name="addressFrom">送信元メールアドレス</param>
		/// <param name="displayNameFrom">送信元メール名</param>
		/// <param name="addressTo">送信先メールアドレス</param>
		/// <param name="smtpFlag">SMTPサーバ認証使用</param>
		/// <param name="smtpUser">SMTPサーバ認証ユーザー名</param>
		/// <param name="smtpPassword">SMTPサーバ認証ユーザー名パスワード</param>
		/// <param name="popFlag">Pop before SMTP使用</param>
		/// <param name="popPort">Popサーバポート番号</param>
		/// <param name="popUser">pop-beforeユーザー名</param>
		/// <param name="popPassword">pop-beforeユーザー名パスワード</param>
		/// <param name="popServer">Popサーバ</param>
		/// <param name="mailProtocol">メール暗号化通信プロトコル（空の場合は暗号化なし）</param>
		/// <returns>送信結果</returns>
		public SendMailResult SendMail(string body, string subject, string host, int port,
			string addressFrom, string displayNameFrom, string[] addressTo,
			bool smtpFlag, string smtpUser, string smtpPassword,
			bool popFlag, int popPort, string popUser, string popPassword, string popServer,
			string mailProtocol)
		{
			try
			{
				// Pop before SMTP認証
				if (popFlag && !PopLogin(popServer, popPort, popUser, popPassword))
				{
					return SendMailResult.Failure;
				}

				using (MailMessage message = new MailMessage())
				{
					message.From = new MailAddress(addressFrom, displayNameFrom, Encoding.UTF8);
					// addressTo must not be null. With an empty array the message has no
					// recipients, and SmtpClient.Send then throws InvalidOperationException, which
					// is not caught here.
					foreach (string address in addressTo)
					{
						message.To.Add(address);
					}
					message.Subject = subject;
					message.SubjectEncoding = Encoding.UTF8;
					message.Body = body;
					message.BodyEncoding = Encoding.UTF8;

					using (SmtpClient client = new SmtpClient(host, port))
					{
						// 暗号化通信プロトコルが指定された場合は暗号化する
						client.EnableSsl = !string.IsNullOrEmpty(mailProtocol);
						// SMTP認証
						if (smtpFlag)
						{
							client.Credentials = new NetworkCredential(smtpUser, smtpPassword);
						}
						client.Send(message);
					}
				}
				return SendMailResult.Success;
			}
			catch (SmtpException)
			{
				return SendMailResult.Failure;
			}
			catch (IOException)
			{
				return SendMailResult.Failure;
			}
			catch (SocketException)
			{
				return SendMailResult.Failure;
			}
		}

		/// <summary>
		/// POPサーバにログインする（USER, PASS, QUIT）
		/// </summary>
		/// <returns>ログインできた場合はtrue</returns>
		private static bool PopLogin(string server, int port, string user, string password)
		{
			using (TcpClient client = new TcpClient(server, port))
			{
				StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
				StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII);
				writer.NewLine = "\r\n";
				writer.AutoFlush = true;
				// Each step runs only if the previous reply began with +OK, so a rejected USER
				// skips PASS. QUIT is sent in every case before the connection is disposed.
				bool ok = IsPopOk(reader.ReadLine());
				if (ok)
				{
					writer.WriteLine("USER " + user);
					ok = IsPopOk(reader.ReadLine());
				}
				if (ok)
				{
					writer.WriteLine("PASS " + password);
					ok = IsPopOk(reader.ReadLine());
				}
				writer.WriteLine("QUIT");
				reader.ReadLine();
				return ok;
			}
		}

		/// <summary>
		/// POPサーバの応答が肯定応答かどうか
		/// </summary>
		private static bool IsPopOk(string response)
		{
			// A null reply, meaning the stream has ended, counts as failure. The match is ordinal
			// and case-sensitive, so a reply starting "+ok" is rejected.
			return response != null && response.StartsWith("+OK", StringComparison.Ordinal);
		}
	}
}
