/* Stands in for the native JDEncryptUtil.dll (not to be had): the cdecl exports the wrappers call,
 * doing AES-256-CBC with PKCS#7 padding. Results are malloc'd buffers released by
 * JDEncryptUtil_FreeBuffer; the *Message calls return the cipher as upper-case hex text. The key is
 * the password's bytes (the built-in default one when none is given), zero-padded to 32 bytes. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static uint8_t sbox[256], rsbox[256];
static const char *default_password = "JDEncryptUtil";

static uint8_t xt(uint8_t x) { return (uint8_t)((x << 1) ^ ((x & 0x80) ? 0x1b : 0)); }
static uint8_t mul(uint8_t a, uint8_t b)
{
    uint8_t p = 0;
    for (; b; b >>= 1, a = xt(a))
        if (b & 1) p ^= a;
    return p;
}
#define ROTL8(x, s) ((uint8_t)(((x) << (s)) | ((x) >> (8 - (s)))))

static void init_tables(void)
{
    uint8_t p = 1, q = 1;
    if (sbox[0]) return;
    do {
        p = p ^ (uint8_t)(p << 1) ^ ((p & 0x80) ? 0x1b : 0);
        q ^= q << 1; q ^= q << 2; q ^= q << 4;
        if (q & 0x80) q ^= 0x09;
        sbox[p] = (uint8_t)(q ^ ROTL8(q, 1) ^ ROTL8(q, 2) ^ ROTL8(q, 3) ^ ROTL8(q, 4) ^ 0x63);
    } while (p != 1);
    sbox[0] = 0x63;
    for (int i = 0; i < 256; i++) rsbox[sbox[i]] = (uint8_t)i;
}

/* AES-256: 15 round keys of 16 bytes. */
static void expand_key(const uint8_t *pw, int pwlen, uint8_t rk[240])
{
    uint8_t rcon = 1;
    memset(rk, 0, 32);
    memcpy(rk, pw, pwlen > 32 ? 32 : (size_t)pwlen);
    for (int i = 8; i < 60; i++) {
        uint8_t t[4];
        memcpy(t, rk + 4 * (i - 1), 4);
        if (i % 8 == 0) {
            uint8_t t0 = t[0];
            t[0] = sbox[t[1]] ^ rcon; t[1] = sbox[t[2]]; t[2] = sbox[t[3]]; t[3] = sbox[t0];
            rcon = xt(rcon);
        } else if (i % 8 == 4) {
            for (int j = 0; j < 4; j++) t[j] = sbox[t[j]];
        }
        for (int j = 0; j < 4; j++) rk[4 * i + j] = rk[4 * (i - 8) + j] ^ t[j];
    }
}

static void encrypt_block(uint8_t s[16], const uint8_t rk[240])
{
    for (int j = 0; j < 16; j++) s[j] ^= rk[j];
    for (int r = 1; r <= 14; r++) {
        uint8_t t[16];
        for (int j = 0; j < 16; j++) t[j] = sbox[s[(j + 4 * (j % 4)) % 16]]; /* SubBytes + ShiftRows */
        for (int c = 0; c < 4 && r < 14; c++) {                              /* MixColumns */
            uint8_t *a = t + 4 * c, a0 = a[0], a1 = a[1], a2 = a[2], a3 = a[3];
            a[0] = xt(a0) ^ xt(a1) ^ a1 ^ a2 ^ a3;
            a[1] = a0 ^ xt(a1) ^ xt(a2) ^ a2 ^ a3;
            a[2] = a0 ^ a1 ^ xt(a2) ^ xt(a3) ^ a3;
            a[3] = xt(a0) ^ a0 ^ a1 ^ a2 ^ xt(a3);
        }
        for (int j = 0; j < 16; j++) s[j] = t[j] ^ rk[16 * r + j];
    }
}

static void decrypt_block(uint8_t s[16], const uint8_t rk[240])
{
    for (int r = 14; r >= 1; r--) {
        uint8_t t[16];
        for (int j = 0; j < 16; j++) t[j] = s[j] ^ rk[16 * r + j];
        for (int c = 0; c < 4 && r < 14; c++) {                              /* InvMixColumns */
            uint8_t *a = t + 4 * c, a0 = a[0], a1 = a[1], a2 = a[2], a3 = a[3];
            a[0] = mul(a0, 14) ^ mul(a1, 11) ^ mul(a2, 13) ^ mul(a3, 9);
            a[1] = mul(a0, 9) ^ mul(a1, 14) ^ mul(a2, 11) ^ mul(a3, 13);
            a[2] = mul(a0, 13) ^ mul(a1, 9) ^ mul(a2, 14) ^ mul(a3, 11);
            a[3] = mul(a0, 11) ^ mul(a1, 13) ^ mul(a2, 9) ^ mul(a3, 14);
        }
        for (int j = 0; j < 16; j++) s[(j + 4 * (j % 4)) % 16] = rsbox[t[j]]; /* InvShiftRows + InvSubBytes */
    }
    for (int j = 0; j < 16; j++) s[j] ^= rk[j];
}

static int aes_encrypt(const uint8_t *in, int len, const uint8_t *pw, int pwlen, uint8_t **out, int *outlen)
{
    uint8_t rk[240], iv[16] = {0};
    int n = (len / 16 + 1) * 16;
    uint8_t *buf;
    if (len < 0 || !out || !outlen || !(buf = malloc(n))) return 0;
    init_tables();
    if (!pw) { pw = (const uint8_t *)default_password; pwlen = (int)strlen(default_password); }
    expand_key(pw, pwlen, rk);
    if (len) memcpy(buf, in, len);
    memset(buf + len, n - len, n - len);
    for (int i = 0; i < n; i += 16) {
        for (int j = 0; j < 16; j++) buf[i + j] ^= (i ? buf[i - 16 + j] : iv[j]);
        encrypt_block(buf + i, rk);
    }
    *out = buf;
    *outlen = n;
    return 1;
}

static int aes_decrypt(const uint8_t *in, int len, const uint8_t *pw, int pwlen, uint8_t **out, int *outlen)
{
    uint8_t rk[240], iv[16] = {0};
    uint8_t *buf;
    int pad;
    if (len <= 0 || len % 16 || !in || !out || !outlen || !(buf = malloc(len + 1))) return 0;
    init_tables();
    if (!pw) { pw = (const uint8_t *)default_password; pwlen = (int)strlen(default_password); }
    expand_key(pw, pwlen, rk);
    memcpy(buf, in, len);
    for (int i = len - 16; i >= 0; i -= 16) {
        decrypt_block(buf + i, rk);
        for (int j = 0; j < 16; j++) buf[i + j] ^= (i ? in[i - 16 + j] : iv[j]);
    }
    pad = buf[len - 1];
    for (int j = 1; j <= pad && pad <= 16; j++)
        if (buf[len - j] != pad) pad = 0;
    if (pad < 1 || pad > 16) { free(buf); return 0; }
    buf[len - pad] = 0;
    *out = buf;
    *outlen = len - pad;
    return 1;
}

static int encrypt_message(const char *pw, const char *msg, char **ret)
{
    uint8_t *c;
    int n;
    char *hex;
    if (!msg || !ret || !aes_encrypt((const uint8_t *)msg, (int)strlen(msg), (const uint8_t *)pw, pw ? (int)strlen(pw) : 0, &c, &n))
        return 0;
    if (!(hex = malloc(2 * n + 1))) { free(c); return 0; }
    for (int i = 0; i < n; i++) {
        hex[2 * i] = "0123456789ABCDEF"[c[i] >> 4];
        hex[2 * i + 1] = "0123456789ABCDEF"[c[i] & 15];
    }
    hex[2 * n] = 0;
    free(c);
    *ret = hex;
    return 1;
}

static int hexval(char ch)
{
    if (ch >= '0' && ch <= '9') return ch - '0';
    if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
    if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
    return -1;
}

static int decrypt_message(const char *pw, const char *hex, char **ret)
{
    int n, ok, plainlen;
    uint8_t *c, *plain;
    if (!hex || !ret || (n = (int)strlen(hex)) % 2 || !(c = malloc(n / 2 + 1))) return 0;
    for (int i = 0; i < n / 2; i++) {
        int hi = hexval(hex[2 * i]), lo = hexval(hex[2 * i + 1]);
        if (hi < 0 || lo < 0) { free(c); return 0; }
        c[i] = (uint8_t)(hi * 16 + lo);
    }
    ok = aes_decrypt(c, n / 2, (const uint8_t *)pw, pw ? (int)strlen(pw) : 0, &plain, &plainlen);
    free(c);
    if (ok) *ret = (char *)plain;
    return ok;
}

int JDEncryptUtil_EncryptMessage(const char *msg, char **ret) { return encrypt_message(NULL, msg, ret); }
int JDEncryptUtil_DecryptMessage(const char *enc, char **ret) { return decrypt_message(NULL, enc, ret); }
int JDEncryptUtil_EncryptMessageWithPassword(const char *pw, const char *msg, char **ret) { return encrypt_message(pw, msg, ret); }
int JDEncryptUtil_DecryptMessageWithPassword(const char *pw, const char *enc, char **ret) { return decrypt_message(pw, enc, ret); }
/* Strings reach a Linux process as UTF-8 already. */
int JDEncryptUtil_EncryptMessageWithUTF8(const char *msg, char **ret) { return encrypt_message(NULL, msg, ret); }
int JDEncryptUtil_DecryptMessageWithUTF8(const char *enc, char **ret) { return decrypt_message(NULL, enc, ret); }
int JDEncryptUtil_EncryptMessageWithPasswordAndUTF8(const char *pw, const char *msg, char **ret) { return encrypt_message(pw, msg, ret); }
int JDEncryptUtil_DecryptMessageWithPasswordAndUTF8(const char *pw, const char *enc, char **ret) { return decrypt_message(pw, enc, ret); }

int JDEncryptUtil_AES_Encrypt(const uint8_t *plain, int len, const uint8_t *pw, int pwlen, uint8_t **result, int *outlen)
{
    return aes_encrypt(plain, len, pw, pwlen, result, outlen);
}
int JDEncryptUtil_AES_Decrypt(const uint8_t *cipher, int len, const uint8_t *pw, int pwlen, uint8_t **result, int *outlen)
{
    return aes_decrypt(cipher, len, pw, pwlen, result, outlen);
}
int JDEncryptUtil_AES_EncryptWithUTF8(const uint8_t *plain, int len, const uint8_t *pw, int pwlen, uint8_t **result, int *outlen)
{
    return aes_encrypt(plain, len, pw, pwlen, result, outlen);
}
int JDEncryptUtil_AES_DecryptWithUTF8(const uint8_t *cipher, int len, const uint8_t *pw, int pwlen, uint8_t **result, int *outlen)
{
    return aes_decrypt(cipher, len, pw, pwlen, result, outlen);
}

void JDEncryptUtil_FreeBuffer(void *buffer) { free(buffer); }

/* The log of the library: this stand-in writes none. */
int JDEncryptUtil_InitLog(void) { return 1; }
