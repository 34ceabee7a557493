using System;

namespace PRIDARO.NX.Management.Tools.Mail
{
	/// <summary>
	/// Pop before SMTPサーバ認証情報
	/// </summary>
	public class NXPOPbeforeSMTPAuthenticationInfo
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NXPOPbeforeSMTPAuthenticationInfo()
		{
			// Default means POP before SMTP is off; 110 is the standard POP3 port.
			this.PopFlag = false;
			this.PopPort = 110;
			this.PopUser = String.Empty;
			this.PopPassword = String.Empty;
			this.PopServer = String.Empty;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="popFlag"></param>
		/// <param name="popPort">Popサーバポート番号</param>
		/// <param name="popUser">pop-beforeユーザー名</param>
		/// <param name="popPassword">pop-beforeユーザー名パスワード</param>
		/// <param name="popServer">Popサーバ</param>
		public NXPOPbeforeSMTPAuthenticationInfo(bool popFlag, int popPort, String popUser, String popPassword, String popServer)
		{
			// Values are stored as given and cannot be changed afterwards, as the setters are
			// private.
			this.PopFlag = popFlag;
			this.PopPort = popPort;
			this.PopUser = popUser;
			this.PopPassword = popPassword;
			this.PopServer = popServer;
		}

		/// <summary>
		/// GetSmtpAuthenticateConfigItem, SetSmtpAuthenticateConfigItemで第一引数がPOP_FLAGの場合
		/// </summary>
		public bool PopFlag
		{
			get;
			private set;
		}

		/// <summary>
		/// GetSmtpAuthenticateConfigItem, SetSmtpAuthenticateConfigItemで第一引数がPOP_PORTの場合
		/// Popサーバポート番号
		/// </summary>
		public int PopPort
		{
			get;
			private set;
		}

		/// <summary>
		/// GetSmtpAuthenticateConfigItem, SetSmtpAuthenticateConfigItemで第一引数がPOP_USERの場合
		/// pop-beforeユーザー名
		/// </summary>
		public string PopUser
		{
			get;
			private set;
		}

		/// <summary>
		/// GetSmtpAuthenticateConfigItem, SetSmtpAuthenticateConfigItemで第一引数がPOP_PASSWORDの場合
		/// pop-beforeユーザー名パスワード
		/// </summary>
		public string PopPassword
		{
			get;
			private set;
		}

		/// <summary>
		/// GetSmtpAuthenticateConfigItem, SetSmtpAuthenticateConfigItemで第一引数がPOP_SERVERの場合
		/// Popサーバ
		/// </summary>
		public string PopServer
		{
			get;
			private set;
		}
	}
}
