/*
 * Holds one audit log record: timestamp, user ID, message, machine name and a code, which
 * InsertForOracle binds as parameters. The constructor leaves only Timestamp null.
 * IsCheckNullValue tells whether a record has no content at all.
 */
using System;

namespace NXAuditLogsMigration
{
    /// <summary>
    /// 監査ログ情報（1レコード）
    /// </summary>
    public class NGLogReferenceACAuditLogItemParam
    {
        /// <summary>
        /// 監査日時
        /// </summary>
        public DateTime? Timestamp { get; set; }
        /// <summary>
        /// 業務ユーザＩＤ
        /// </summary>
        public string UsrID { get; set; }
        /// <summary>
        /// 監査ログメッセージ
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 監査対象端末Ｅｎｔｒｙ＿ｉｄ
        /// </summary>
        public string MachineName { get; set; }
        /// <summary>
        /// 監査概境コード
        /// </summary>
        public string KaiCode { get; set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NGLogReferenceACAuditLogItemParam()
        {
            // Empty defaults mean the insert sends '' rather than DBNull unless a caller sets a
            // field to null.
            KaiCode = "";
            UsrID = "";
            Message = "";
            MachineName = "";
        }
        /// <summary>
        /// 監査日時/業務ユーザＩＤ/監査ログメッセージ/端末名/監査概境コードがすべて未設定の場合
        /// </summary>
        /// <returns></returns>
        public bool IsCheckNullValue()
        {
            bool isNull = false;
            // True only when Timestamp is null and all four strings are null or empty. A record
            // fresh from the constructor gives true; one with only Message set to "x" gives false.
            if (Timestamp == null
                &&
                (string.IsNullOrEmpty(UsrID))
                &&
                (string.IsNullOrEmpty(Message))
                &&
                (string.IsNullOrEmpty(MachineName))
                &&
                (string.IsNullOrEmpty(KaiCode))
                )
            {
                isNull = true;
            }
            return isNull;
        }
    }
}
