using System;

namespace PRIDARO.NX.Management.Tools.Mail
{
	/// <summary>
	/// メールメッセージ情報
	/// </summary>
	public class NXMailMessageInfo
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NXMailMessageInfo()
		{
			// Defaults are empty rather than null so that SendMail can pass every field on
			// unchanged.
			this.AddressTo = new string[0];
			this.AddressFrom = String.Empty;
			this.DisplayNameFrom = String.Empty;
			this.Title = String.Empty;
			this.Subject = String.Empty;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="addressFrom"></param>
		/// <param name="displayNameFrom"></param>
		/// <param name="addressTo"></param>
		/// <param name="title"></param>
		/// <param name="subject"></param>
		public NXMailMessageInfo(String addressFrom, String displayNameFrom, String[] addressTo, String title, String subject)
		{
			// Values are stored as given; null recipients or addresses are not replaced with empty
			// values.
			this.AddressTo = addressTo;
			this.AddressFrom = addressFrom;
			this.DisplayNameFrom = displayNameFrom;
			this.Title = title;
			this.Subject = subject;
		}

		/// <summary>
		/// 送信先メールアドレス
		/// </summary>
		public String[] AddressTo
		{
			get;
			set;
		}

		/// <summary>
		/// 送信元メールアドレス
		/// </summary>
		public String AddressFrom
		{
			get;
			set;
		}

		/// <summary>
		/// 送信元メール名
		/// </summary>
		public String DisplayNameFrom
		{
			get;
			set;
		}

		/// <summary>
		/// 件名
		/// </summary>
		public String Title
		{
			get;
			set;
		}

		/// <summary>
		/// 本文
		/// </summary>
		public String Subject
		{
			get;
			set;
		}
	}
}
