using System;

namespace PRIDARO.NX.Management.Tools.Mail
{
	/// <summary>
	/// SMTPSサーバ認証情報
	/// </summary>
	public class NXSMTPAuthenticationInfo
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NXSMTPAuthenticationInfo()
		{
			// Default means no SMTP authentication, with empty credentials and protocol.
			this.SmtpFlag = false;
			this.SmtpUser = String.Empty;
			this.SmtpPassword = String.Empty;
			this.MailProtocol = String.Empty;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="smtpFlag"></param>
		/// <param name="smtpUser"></param>
		/// <param name="smtpPassword"></param>
		/// <param name="mailProtocol"></param>
		public NXSMTPAuthenticationInfo(bool smtpFlag, String smtpUser, String smtpPassword, String mailProtocol)
		{
			// Properties are set only here; the object cannot be changed after construction.
			this.SmtpFlag = smtpFlag;
			this.SmtpUser = smtpUser;
			this.SmtpPassword = smtpPassword;
			this.MailProtocol = mailProtocol;
		}

		/// <summary>
		/// SMTPサーバ認証使用
		/// </summary>
		public bool SmtpFlag
		{
			get;
			private set;
		}

		/// <summary>
		/// SMTPサーバ認証ユーザー名
		/// </summary>
		public string SmtpUser
		{
			get;
			private set;
		}

		/// <summary>
		/// SMTPサーバ認証ユーザー名パスワード
		/// </summary>
		public string SmtpPassword
		{
			get;
			private set;
		}

		/// <summary>
		/// メール暗号化通信プロトコル
		/// </summary>
		public string MailProtocol
		{
			get;
			private set;
		}
	}
}
