/*
 * Defines the base exception that carries a separate error code and error message alongside
 * Exception.Message, and keeps both through serialization. GetObjectData writes the two values
 * under fixed keys, and the deserialization constructor reads them back by the same keys.
 * Subclasses call CreateMessage to build a "[code]text" message from a looked-up template before
 * passing it to a base constructor.
 */
namespace PRIDARO.NX.Framework.Utility
{
    using System;
    using System.Security.Permissions;
    using System.Runtime.Serialization;

    [Serializable]
    [NXErrorLevelAttribute(NXErrorLevel.Error)]
    public class NXFrameworkException : Exception, ISerializable
    {
        /// <summary>
        /// The code is wrapped in square brackets ahead of the text, so code "E01" with text "Not
        /// found" gives "[E01]Not found".
        /// </summary>
        private const string MESSAGE_FORMAT = "[{0}]{1}";
        
        /// <summary>
        /// エラーコード
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        virtual public string ErrorMessage { get; set; }

        /// <summary>
        /// 既にログ済み
        /// </summary>
        internal bool HasLogged { get; set; }

        /// <summary>
        /// 新しいインスタンスを静的メソッドから生成したい場合があるので、
        /// このコンストラクタは外部から利用可能とする
        /// </summary>
        public NXFrameworkException() { }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        /// <param name="message">メッセージ</param>
        public NXFrameworkException(string message) : base(message) { }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="cause">内部例外</param>
        public NXFrameworkException(string message, Exception cause) : base(message, cause) { }

        /// <summary>
        /// 逆シリアル化フォーマッタを作成する時に使用する SerializationInfo オブジェクトと StreamingContext オブジェクトを指定して、NXFrameworkException クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="info">スローされている例外に関する、シリアル化されたオブジェクト データを保持している、SerializationInfo。</param>
        /// <param name="context">転送元または転送先に関する、文脈上の情報を含んでいる StreamingContext。</param>
        protected NXFrameworkException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // エラーなくシリアライズを解除できればエラーコードとエラーメッセージを設定する
            try
            {
                // GetString throws when a key is absent, such as for data not written by
                // GetObjectData below; the catch then leaves both properties null, or only
                // ErrorMessage null if the first read succeeded.
                this.ErrorCode = info.GetString("ErrorCode");
                this.ErrorMessage = info.GetString("ErrorMessage");
            }
            // 例外が発生した場合は既定値が設定されている状態のままとする
            catch { }
        }

        /// <summary>
        /// メッセージを作成する静的メソッド
        /// </summary>
        /// <param name="code">コード</param>
        /// <param name="messageParameters">メッセージ変数</param>
        /// <returns>String</returns>
        protected static string CreateMessage(string code, params string[] messageParameters)
        {
            string message = NXUtility.GetMessage(code, null);
            string suffix = string.Empty;

            // When no template is found the suffix stays empty, so code "E01" yields just "[E01]".
            if (!string.IsNullOrEmpty(message))
            {
                try
                {
                    // Placeholders are filled in order, so template "Bad {0}" with parameter "x"
                    // gives "Bad x".
                    suffix = string.Format(message, messageParameters);
                }
                catch (FormatException)
                {
                    // A template that needs more parameters than were supplied, such as "{1}" with
                    // one argument, throws FormatException, and the raw template is then used
                    // unformatted.
                    suffix = message;
                }
            }

            return string.Format(MESSAGE_FORMAT, code, suffix);
        }

        /// <summary>
        /// ISerializable を実装するための GetObjectData メソッドの実装
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // 例外が発生しなければエラーコードとエラーメッセージを保存する
            try
            {
                // These key names must match those read in the deserialization constructor;
                // HasLogged is not written, so it is false again after a round trip.
                info.AddValue("ErrorCode", this.ErrorCode);
                info.AddValue("ErrorMessage", this.ErrorMessage);
            }
            // 例外が発生した場合は処理を続行
            catch { }

            // Base data is added after the custom values and still runs if adding them failed.
            base.GetObjectData(info, context);
        }
    }
}
