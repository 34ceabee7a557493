using System;

namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// クラスでエラーレベルを設定する属性
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class NXErrorLevelAttribute : Attribute
	{
		/// <summary>
		/// エラーレベルプロパティ
		/// </summary>
		private NXErrorLevel errorLevel;

		/// <summary>
		/// エラーレベルを取得します
		/// </summary>
		public NXErrorLevel ErrorLevel
		{
			get
			{
				return this.errorLevel;
			}
		}

		/// <summary>
		/// デフォルトコンストラクタ
		/// 本属性を利用しない場合、NXExceptionではインスタンス化時に当属性を自動設定する
		/// </summary>
		public NXErrorLevelAttribute()
		{
			// Without an explicit level the attribute means Error. Inherited is true, so
			// subclasses take the level of the nearest annotated base class.
			this.errorLevel = NXErrorLevel.Error;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="errorLevel">エラーレベル</param>
		public NXErrorLevelAttribute(NXErrorLevel errorLevel)
		{
			this.errorLevel = errorLevel;
		}
	}

}
