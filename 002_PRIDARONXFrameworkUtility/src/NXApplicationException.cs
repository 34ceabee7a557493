namespace PRIDARO.NX.Framework.Utility
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// アプリケーション例外クラス
    /// </summary>
    [Serializable]
    [NXErrorLevelAttribute(NXErrorLevel.Error)]
    public class NXApplicationException : NXFrameworkException
    {
        /// <summary>
        /// No code or message is set here, so ErrorCode and ErrorMessage stay null until assigned.
        /// </summary>
        public NXApplicationException()
        {
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="messageCode">メッセージコード</param>
        public NXApplicationException(string messageCode)
        {
            // Only the code is stored. No message is looked up, so Message keeps the default
            // Exception text.
            this.ErrorCode = messageCode;
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="messageCode">メッセージコード</param>
        /// <param name="errorMessage">エラーメッセージ</param>
        public NXApplicationException(string messageCode, string errorMessage)
        {
            // The given text goes to ErrorMessage only, and Message is not built from it.
            this.ErrorCode = messageCode;
            this.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// 逆シリアル化フォーマッタを作成する時に使用する SerializationInfo オブジェクトと StreamingContext オブジェクトを指定して、NXApplicationException クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="info">スローされている例外に関する、シリアル化されたオブジェクト データを保持している、SerializationInfo。</param>
        /// <param name="context">転送元または転送先に関する、文脈上の情報を含んでいる StreamingContext。</param>
        protected NXApplicationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
