/*
 * Encrypts and decrypts strings through NXSecApi, using its DBScript or RMEncFile routine
 * according to the SecretPattern given to the constructor. EncryptionManager holds one instance
 * per pattern and routes calls to it. Any exception from NXSecApi is rethrown as an
 * NXSystemException, with one code for encryption and another for decryption, and the original
 * exception is kept as the inner cause.
 */
using System;
using System.Security.Cryptography;
using PRIDARO.NX.Framework.Utility;
using PRIDARO.NX.Framework.WebService.Security;
using QualeVex.NX.Framework.Security;

namespace PRIDARO.NX.Management.Tools.Encryption
{
    /// <summary>
    /// 新型NX暗号モジュール
    /// </summary>
    public class NXToolsCryptoProvider : INXCryptoProvider
    {
        private SymmetricAlgorithm algorithm;

        /// <summary>
        /// 新型NX暗号モジュールを初期化する
        /// </summary>
        /// <param name="pattern">暗号設定キー</param>
        public NXToolsCryptoProvider(SecretPattern pattern)
        {
            algorithm = new AesManaged();
            SecretKeyPattern = pattern;
        }

        /// <summary>
        /// Set only by the constructor and private to the class, so an instance always uses the
        /// same NXSecApi routine pair.
        /// </summary>
        private SecretPattern SecretKeyPattern { get; set; }

        /// <summary>
        /// 設定情報に従って、データを暗号化してから文字列化する
        /// </summary>
        /// <param name="data">暗号対象</param>
        /// <returns>暗号化済の文字列</returns>
        public string Encrypt(string data)
        {
            string enc_str = null;
            try
            {
                // A new NXSecApi is created on each call, so no API state carries over from one
                // call to the next.
                NXSecApi objNX = new NXSecApi();

                switch (SecretKeyPattern)
                {
                    case SecretPattern.DBScript:
                        enc_str = objNX.DBScriptEncrypt(data);
                        break;
                    case SecretPattern.RMEncFile:
                        enc_str = objNX.RMEncFileEncrypt(data);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // NX暗号実行エラー
                throw new NXSystemException(ex, "00820018");
            }

            // For a pattern other than DBScript or RMEncFile, no case runs and null is returned.
            return enc_str;
        }

        /// <summary>
        /// 文字列を、設定情報に従って復号化する
        /// </summary>
        /// <param name="cipherText">暗号化済文字列</param>
        /// <returns>暗号化前のデータ</returns>
        public string Decrypt(string cipherText)
        {
            string dec_str = string.Empty;

            try
            {
                NXSecApi objNX = new NXSecApi();

                switch (SecretKeyPattern)
                {
                    case SecretPattern.DBScript:
                        dec_str = objNX.DBScriptDecrypt(cipherText);
                        break;
                    case SecretPattern.RMEncFile:
                        dec_str = objNX.RMEncFileDecrypt(cipherText);
                        break;
                }

            }
            catch (System.Exception ex)
            {
                // NX復号実行エラー
                throw new NXSystemException(ex, "00820019");
            }

            // For a pattern other than DBScript or RMEncFile, no case runs and an empty string is
            // returned.
            return dec_str;
        }
    }

}
