using System;

namespace PRIDARO.NX.Framework.Utility
{

	/// <summary>
	/// 列挙型値に設定する、固定値属性クラス
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	public class NXEnumDataNameAttribute : Attribute
	{

		/// <summary>
		/// 名称
		/// </summary>
		private string label;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="label"></param>
		public NXEnumDataNameAttribute(string label)
		{
			this.label = label;
		}

		/// <summary>
		/// NXEnumDataNameAttribute属性の名称を取得します
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetName(Enum value)
		{
			// Throws if value matches no named member, since GetName then returns null, or if that
			// member lacks this attribute, since index 0 is then out of range.
			Type t = value.GetType();
			string s = Enum.GetName(t, value);
			return ((NXEnumDataNameAttribute[])t.GetField(s).GetCustomAttributes(typeof(NXEnumDataNameAttribute), false))[0].label;
		}
	}

}
