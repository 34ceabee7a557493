/*
 * Holds an SMTP host and port and passes each send to NXMailUtility, together with the message
 * fields and the authentication objects given to SendMail. The default constructor leaves the host
 * empty and uses port 25. Both constructors fill the two authentication properties with default
 * objects, but SendMail reads only its arguments.
 */
using System;
using Common = PRIDARO.NX.Framework.WebService.Common;

namespace PRIDARO.NX.Management.Tools.Mail
{
	/// <summary>
	/// メールを送信するクライアント
	/// </summary>
	public class NXMailClient
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NXMailClient()
			: this(String.Empty, 25)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="host"></param>
		/// <param name="port"></param>
		public NXMailClient(string host, int port)
		{
			this.Host = host;
			this.Port = port;

			// The default objects mean authentication is off, with the POP port at 110.
			this.SMTPAuthentication = new NXSMTPAuthenticationInfo();
			this.POPbeforeSMTPAuthentication = new NXPOPbeforeSMTPAuthenticationInfo();
		}

		/// <summary>
		/// SMTPサーバ
		/// </summary>
		public string Host
		{
			get;
			set;
		}

		/// <summary>
		/// SMTPサーバポート番号
		/// </summary>
		public int Port
		{
			get;
			set;
		}

		/// <summary>
		/// SMTPSサーバ認証情報
		/// </summary>
		public NXSMTPAuthenticationInfo SMTPAuthentication
		{
			get;
			set;
		}

		/// <summary>
		/// Pop before SMTPサーバ認証情報
		/// </summary>
		public NXPOPbeforeSMTPAuthenticationInfo POPbeforeSMTPAuthentication
		{
			get;
			set;
		}

		/// <summary>
		/// Mailメッセージ
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public Common.SendMailResult SendMail(NXMailMessageInfo message, NXSMTPAuthenticationInfo smtpAuthenticate, NXPOPbeforeSMTPAuthenticationInfo popSmtpAuthenticate)
		{
			Common.NXMailUtility mailUtility = new Common.NXMailUtility();
			// All three arguments are dereferenced, so none of them may be null; callers who want
			// the stored settings pass SMTPAuthentication and POPbeforeSMTPAuthentication
			// themselves.
			return mailUtility.SendMail(
				message.Subject,
				message.Title,
				this.Host,
				this.Port,
				message.AddressFrom,
				message.DisplayNameFrom,
				message.AddressTo,
				smtpAuthenticate.SmtpFlag,
				smtpAuthenticate.SmtpUser,
				smtpAuthenticate.SmtpPassword,
				popSmtpAuthenticate.PopFlag,
				popSmtpAuthenticate.PopPort,
				popSmtpAuthenticate.PopUser,
				popSmtpAuthenticate.PopPassword,
				popSmtpAuthenticate.PopServer,
				smtpAuthenticate.MailProtocol);
		}
	}
}
