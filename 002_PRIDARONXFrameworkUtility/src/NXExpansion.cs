namespace PRIDARO.NX.Framework.Utility
{

	/// <summary>
	/// 拡張メソッドを定義するクラス
	/// </summary>
	public static class NXExpansion
	{
		/// <summary>
		///  名称を取得します
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetNameString(this NXLanguage value)
		{
			// Returns the culture name held by the attribute, e.g. English_US gives "en-US".
			return NXEnumDataNameAttribute.GetName(value);
		}

		/// <summary>
		/// 値を取得します
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static int GetValue(this NXLanguage value)
		{
			// Returns the numeric value, not the position: NoData gives 99.
			return (int)value;
		}

		/// <summary>
		///  名称を取得します
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetExtentionString(this NXFileType value)
		{
			// Includes the dot; FCM gives ".fmfcm".
			return NXEnumDataNameAttribute.GetName(value);
		}

		/// <summary>
		///  名称を取得します
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetModifierString(this NXFieldModifier value)
		{
			// None gives an empty string.
			return NXEnumDataNameAttribute.GetName(value);
		}
	}

}
