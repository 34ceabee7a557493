/*
 * Stand-in for the native PRJECT64 library (Windows DLL) that NXCOREUtility calls through
 * [DllImport("PRJECT64")]: SS_EnCrypt and SS_DeCrypt only.
 * 3DES (DES-EDE3-CBC, OpenSSL libcrypto). The key string is hashed with SHA-256: bytes 0-23 are the
 * 3DES key, bytes 24-31 the IV. The ciphertext is given as Base64 text. NULL is returned when the
 * text cannot be encrypted or decrypted (bad Base64, wrong key, broken ciphertext).
 * The returned text lives in a per-thread buffer that the next call on the same thread replaces
 * (the managed caller copies it at once with Marshal.PtrToStringAnsi and frees nothing).
 */
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>
#include <openssl/sha.h>

static __thread char *result;

/* Keeps len bytes of data as the NUL-terminated result of this thread. */
static const char *keep(const unsigned char *data, int len)
{
	char *p = realloc(result, (size_t)len + 1);
	if (p == NULL)
		return NULL;
	memcpy(p, data, (size_t)len);
	p[len] = '\0';
	result = p;
	return result;
}

/* Runs 3DES over in (enc 1: encrypt, 0: decrypt); returns the output length or -1. */
static int des3(int enc, const char *key, const unsigned char *in, int inlen, unsigned char *out)
{
	unsigned char hash[SHA256_DIGEST_LENGTH];
	int len = 0, fin = 0, ok;
	EVP_CIPHER_CTX *ctx;

	SHA256((const unsigned char *)key, strlen(key), hash);
	ctx = EVP_CIPHER_CTX_new();
	if (ctx == NULL)
		return -1;
	ok = EVP_CipherInit_ex(ctx, EVP_des_ede3_cbc(), NULL, hash, hash + 24, enc) == 1
		&& EVP_CipherUpdate(ctx, out, &len, in, inlen) == 1
		&& EVP_CipherFinal_ex(ctx, out + len, &fin) == 1;
	EVP_CIPHER_CTX_free(ctx);
	return ok ? len + fin : -1;
}

const char *SS_EnCrypt(const char *input, const char *key)
{
	const char *ret = NULL;
	int inlen, outlen;
	unsigned char *cipher, *text;

	if (input == NULL || key == NULL)
		return NULL;
	inlen = (int)strlen(input);
	cipher = malloc((size_t)inlen + 8);
	text = malloc(((size_t)inlen + 8) / 3 * 4 + 5);
	if (cipher != NULL && text != NULL) {
		outlen = des3(1, key, (const unsigned char *)input, inlen, cipher);
		if (outlen >= 0)
			ret = keep(text, EVP_EncodeBlock(text, cipher, outlen));
	}
	free(cipher);
	free(text);
	return ret;
}

const char *SS_DeCrypt(const char *input, const char *key)
{
	const char *ret = NULL;
	int inlen, rawlen, outlen;
	unsigned char *raw, *plain;

	if (input == NULL || key == NULL)
		return NULL;
	inlen = (int)strlen(input);
	if (inlen == 0 || inlen % 4 != 0)
		return NULL;
	raw = malloc((size_t)inlen / 4 * 3 + 1);
	plain = malloc((size_t)inlen / 4 * 3 + 8);
	if (raw != NULL && plain != NULL) {
		rawlen = EVP_DecodeBlock(raw, (const unsigned char *)input, inlen);
		if (rawlen >= 0) {
			/* EVP_DecodeBlock counts the '=' padding as zero bytes */
			if (input[inlen - 1] == '=')
				rawlen--;
			if (input[inlen - 2] == '=')
				rawlen--;
			outlen = des3(0, key, raw, rawlen, plain);
			if (outlen >= 0)
				ret = keep(plain, outlen);
		}
	}
	free(raw);
	free(plain);
	return ret;
}
