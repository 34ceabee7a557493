using PRIDARO.NX.Framework.WebService.Security;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PRIDARO.NX.Management.Tools.Encryption
{
    /// <summary>
    /// 暗号化管理クラス
    /// </summary>
    public class EncryptionManager
    {
        // 基本暗号化プロバイダ
        private static INXCryptoProvider provider = new NXCryptoProvider();
        // RMファイル暗号化プロバイダ
        private static INXCryptoProvider rmProvider = new NXToolsCryptoProvider(SecretPattern.RMEncFile);
        //　DBスクリプト暗号化プロバイダ
        private static INXCryptoProvider dbProvider = new NXToolsCryptoProvider(SecretPattern.DBScript);


        #region "暗号化メソッド"

        /// <summary>
        /// 文字列の暗号化
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Encrypt(string data)
        {
            return Encrypt(data, SecretPattern.Default);
        }

        /// <summary>
        /// 文字列の暗号化
        /// </summary>
        /// <param name="data">対象文字列</param>
        /// <param name="pattern">暗号パターン</param>
        /// <returns></returns>
        public static string Encrypt(string data, SecretPattern pattern)
        {
            String encryptedString = string.Empty;

            // A pattern not listed here returns an empty string and no provider is called.
            switch (pattern)
            {
                // 要求定義書暗号化ファイル用向けプロバイダ
                case SecretPattern.RMEncFile:
                    encryptedString = rmProvider.Encrypt(data);
                    // 暗号データ
                    break;
                // データベースのアクセスパスワード暗号化
                case SecretPattern.DBScript:
                    encryptedString = dbProvider.Encrypt(data);
                    // 暗号データ
                    break;
                // デフォルト
                case SecretPattern.Default:
                    encryptedString = provider.Encrypt(data);
                    break;
            }

            return encryptedString;
        }

        /// <summary>
        /// 暗号文の復号
        /// </summary>
        /// <param name="encryptedString">暗号文</param>
        /// <returns>復号化文字列</returns>
        public static string Decrypt(string encryptedString)
        {
            return Decrypt(encryptedString, SecretPattern.Default);
        }

        /// <summary>
        /// 暗号文の復号
        /// </summary>
        /// <param name="encryptedString">暗号文</param>
        /// <param name="pattern">暗号パターン</param>
        /// <returns></returns>
        public static string Decrypt(string encryptedString, SecretPattern pattern)
        {
            String decryptedString = string.Empty;

            switch (pattern)
            {
                // 要求定義書暗号化ファイル用向けプロバイダ
                case SecretPattern.RMEncFile:
                    decryptedString = rmProvider.Decrypt(encryptedString);
                    break;
                // データベースのアクセスパスワード暗号化
                case SecretPattern.DBScript:
                    decryptedString = dbProvider.Decrypt(encryptedString);
                    break;
                // デフォルト
                case SecretPattern.Default:
                    decryptedString = provider.Decrypt(encryptedString);
                    break;
            }

            return decryptedString;
        }

        /// <summary>
        /// 暗号化メソッド
        /// </summary>
        /// <param name="inFile">入力ファイル</param>
        /// <param name="outFile">出力ファイル</param>
        public static string EncryptFile(string inFile, string outFile)
        {
            return EncryptFile(inFile, outFile, SecretPattern.Default);
        }

        /// <summary>
        /// ファイルの暗号化
        /// </summary>
        /// <param name="inFile">入力ファイル</param>
        /// <param name="outFile">出力ファイル</param>
        /// <param name="pattern">暗号パターン</param>
        public static string EncryptFile(string inFile, string outFile, SecretPattern pattern)
        {
            // The input is read as Shift-JIS, but the output is written in UTF-8, the default for
            // File.WriteAllText.
            string data = File.ReadAllText(inFile, Encoding.GetEncoding("shift-jis"));
            string encryptedData = Encrypt(data, pattern);
            // An empty outFile overwrites the input file with the ciphertext.
            File.WriteAllText(string.IsNullOrEmpty(outFile) ? inFile : outFile, encryptedData);
            return encryptedData;
        }

        /// <summary>
        /// 暗号化メソッド
        /// </summary>
        /// <param name="inFile">入力ファイル</param>
        /// <param name="outFile">出力ファイル</param>
        public static string DecryptFile(string inFile, string outFile)
        {
            return DecryptFile(inFile, outFile, SecretPattern.Default);
        }

        /// <summary>
        /// 暗号化メソッド
        /// </summary>
        /// <param name="inFile">入力ファイル</param>
        /// <param name="outFile">出力ファイル</param>
        /// <param name="pattern">暗号パターン</param>
        public static string DecryptFile(string inFile, string outFile, SecretPattern pattern)
        {
            // This read uses UTF-8 detection, so it matches the encoding that EncryptFile writes.
            string data = File.ReadAllText(inFile);
            string decryptedData = Decrypt(data, pattern);
            // When outFile is empty, nothing is written and the plaintext is only returned, so the
            // input file is never overwritten. The plaintext is written in Shift-JIS, the encoding
            // EncryptFile reads it in.
            if (!string.IsNullOrEmpty(outFile))
                File.WriteAllText(string.IsNullOrEmpty(outFile) ? inFile : outFile, decryptedData, Encoding.GetEncoding("shift-jis"));
            return decryptedData;
        }
        #endregion
    }
}
