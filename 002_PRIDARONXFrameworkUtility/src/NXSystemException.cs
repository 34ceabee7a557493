/*
 * Defines a fatal-level framework exception whose message is built from a status code by the
 * inherited CreateMessage before the base constructor runs. Every public constructor then copies
 * the code into ErrorCode and the finished Message into ErrorMessage, so the two stay consistent.
 */
namespace PRIDARO.NX.Framework.Utility {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// プラットフォーム例外クラス
    /// </summary>
    [Serializable]
    [NXErrorLevelAttribute(NXErrorLevel.Fatal)]
    public class NXSystemException : NXFrameworkException {
        /// <summary>
        /// Code used only by the parameterless constructor, which supplies no template parameters.
        /// </summary>
        public const string ERROR_CODE = "00820001";
        
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public NXSystemException() : base(CreateMessage(ERROR_CODE), null) 
        {
            this.ErrorCode = ERROR_CODE;
            // ErrorMessage gets the full text including the bracketed code, not only the looked-up
            // template text.
            this.ErrorMessage = this.Message;
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="statusCode">ステータスコード</param>
        public NXSystemException(Exception cause, string statusCode, params string[] bindParams) : base(CreateMessage(statusCode, bindParams), cause)
        {
            // The cause becomes InnerException, and bindParams fill the template placeholders, so
            // code "E01" with template "Bad {0}" and "x" gives ErrorMessage "[E01]Bad x".
            this.ErrorCode = statusCode;
            this.ErrorMessage = this.Message;
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="statusCode">ステータスコード</param>
        public NXSystemException(string statusCode, params string[] bindParams) : base(CreateMessage(statusCode, bindParams), null)
        {
            this.ErrorCode = statusCode;
            this.ErrorMessage = this.Message;
        }

        /// <summary>
        /// 逆シリアル化フォーマッタを作成する時に使用する SerializationInfo オブジェクトと StreamingContext オブジェクトを指定して、NXSystemException クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="info">スローされている例外に関する、シリアル化されたオブジェクト データを保持している、SerializationInfo。</param>
        /// <param name="context">転送元または転送先に関する、文脈上の情報を含んでいる StreamingContext。</param>
        protected NXSystemException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
