/*
 * Stand-in for the native certificate component SecuComp_x64.dll that 008_SecuComp imports
 * (SecuComp.cs: WebCAQueryState, initWeb, selectSignerEx, signPkcs1, signPkcs7; cdecl, BSTR in
 * and out, JSON replies as SecuComp_model.cs reads them). Built as libSecuComp_x64.so, which
 * Mono finds beside SecuComp.dll by its name probing.
 *
 * Its certificate store is the PEM file SecuComp_test.pem beside this library: certificates and
 * their keys, each key encrypted with the holder's PIN. A filter as SecuComp.BuildFilterString
 * writes it ("//S_CN=x,S_O=y//I_C=TW//") selects the certificates whose subject (S_ or no prefix)
 * or issuer (I_) holds every key=value given (CN, OU, O, C, UID, ...; SN is the serial number in
 * hex); an empty value sets no condition. Signing is done for real with OpenSSL's libcrypto over
 * the UTF-8 bytes of the plaintext, with SHA-256: signPkcs7 gives a detached PKCS#7 SignedData
 * (DER, base64) holding the signer's certificate, signPkcs1 an RSA PKCS#1 v1.5 signature (base64).
 * The signer/sign flags the callers pass are taken as they come; this stand-in has one way to sign.
 *
 * Mono on Linux hands a BSTR over as UTF-16 text after a 4-byte byte-length, and frees a returned
 * BSTR with free() on the block that starts at that length; replies are allocated that way.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <openssl/bio.h>
#include <openssl/bn.h>
#include <openssl/err.h>
#include <openssl/evp.h>
#include <openssl/pem.h>
#include <openssl/pkcs7.h>
#include <openssl/x509.h>

typedef uint16_t *BSTR;

#define RENEW_DAYS 30

/* The organisation set by initWeb and the signer chosen by selectSignerEx, kept between calls. */
static char *org_id, *org_name;
static X509 *sel_cert;
static EVP_PKEY *sel_key;

/* ---- BSTR <-> UTF-8 ---- */

static char *bstr_utf8(const BSTR b)
{
    size_t n = b ? ((const uint32_t *)b)[-1] / 2 : 0, o = 0;
    char *s = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = b[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && b[i + 1] >= 0xDC00 && b[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (b[++i] - 0xDC00);
        if (c < 0x80) s[o++] = c;
        else if (c < 0x800) { s[o++] = 0xC0 | c >> 6; s[o++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { s[o++] = 0xE0 | c >> 12; s[o++] = 0x80 | (c >> 6 & 63); s[o++] = 0x80 | (c & 63); }
        else { s[o++] = 0xF0 | c >> 18; s[o++] = 0x80 | (c >> 12 & 63); s[o++] = 0x80 | (c >> 6 & 63); s[o++] = 0x80 | (c & 63); }
    }
    s[o] = 0;
    return s;
}

static BSTR utf8_bstr(const char *s)
{
    size_t len = strlen(s), n = 0;
    uint32_t *blk = malloc(4 + len * 2 + 2);
    BSTR w = (BSTR)(blk + 1);
    for (const unsigned char *p = (const unsigned char *)s; *p;) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = (c & 7) << 18 | (p[0] & 63) << 12 | (p[1] & 63) << 6 | (p[2] & 63); p += 3; }
        else if (c >= 0xE0) { c = (c & 15) << 12 | (p[0] & 63) << 6 | (p[1] & 63); p += 2; }
        else if (c >= 0xC0) { c = (c & 31) << 6 | (p[0] & 63); p += 1; }
        if (c >= 0x10000) { w[n++] = 0xD800 + ((c - 0x10000) >> 10); w[n++] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
        else w[n++] = c;
    }
    w[n] = 0;
    blk[0] = n * 2;
    return w;
}

/* ---- JSON reply ---- */

typedef struct { char *p; size_t n, cap; } buf;

static void put(buf *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) { b->cap = (b->n + n + 1) * 2; b->p = realloc(b->p, b->cap); }
    memcpy(b->p + b->n, s, n);
    b->n += n;
    b->p[b->n] = 0;
}

static void jstr(buf *b, const char *key, const char *val)
{
    char t[8];
    put(b, b->n ? ",\"" : "{\"", 2);
    put(b, key, strlen(key));
    put(b, "\":\"", 3);
    for (const unsigned char *p = (const unsigned char *)(val ? val : ""); *p; p++) {
        if (*p == '"' || *p == '\\') { put(b, "\\", 1); put(b, (const char *)p, 1); }
        else if (*p < 0x20) { snprintf(t, sizeof t, "\\u%04x", *p); put(b, t, 6); }
        else put(b, (const char *)p, 1);
    }
    put(b, "\"", 1);
}

static void jbool(buf *b, const char *key, int val)
{
    put(b, b->n ? ",\"" : "{\"", 2);
    put(b, key, strlen(key));
    put(b, val ? "\":true" : "\":false", val ? 6 : 7);
}

static BSTR reply(buf *b)
{
    put(b, "}", 1);
    BSTR r = utf8_bstr(b->p);
    free(b->p);
    return r;
}

static BSTR error_reply(const char *code, const char *msg)
{
    buf b = { 0 };
    jstr(&b, "errCode", code);
    jstr(&b, "errMsg", msg);
    return reply(&b);
}

/* ---- certificate fields ---- */

static char *base64(const unsigned char *d, int n)
{
    char *s = malloc(4 * ((n + 2) / 3) + 1);
    EVP_EncodeBlock((unsigned char *)s, d, n);
    return s;
}

static char *name_text(X509_NAME *nm)
{
    BIO *m = BIO_new(BIO_s_mem());
    X509_NAME_print_ex(m, nm, 0, XN_FLAG_RFC2253 & ~ASN1_STRFLGS_ESC_MSB);
    char *p, *s;
    long n = BIO_get_mem_data(m, &p);
    s = strndup(p, n);
    BIO_free(m);
    return s;
}

static char *serial_hex(X509 *c)
{
    BIGNUM *bn = ASN1_INTEGER_to_BN(X509_get0_serialNumber(c), NULL);
    char *h = BN_bn2hex(bn), *s = strdup(h);
    OPENSSL_free(h);
    BN_free(bn);
    return s;
}

static int name_has(X509_NAME *nm, int nid, const char *val)
{
    for (int i = -1; (i = X509_NAME_get_index_by_NID(nm, nid, i)) >= 0;) {
        unsigned char *u;
        int n = ASN1_STRING_to_UTF8(&u, X509_NAME_ENTRY_get_data(X509_NAME_get_entry(nm, i)));
        if (n < 0) continue;
        int eq = (size_t)n == strlen(val) && strncasecmp((char *)u, val, n) == 0;
        OPENSSL_free(u);
        if (eq) return 1;
    }
    return 0;
}

static void put_cert(buf *b, X509 *c)
{
    char *sn = serial_hex(c), *is = name_text(X509_get_issuer_name(c)), *su = name_text(X509_get_subject_name(c));
    char cn[256] = "", t[2][32], fp[2 * EVP_MAX_MD_SIZE + 1];
    unsigned char md[EVP_MAX_MD_SIZE], *der = NULL;
    unsigned int mdn;
    struct tm tm;
    const ASN1_TIME *tt[2] = { X509_get0_notBefore(c), X509_get0_notAfter(c) };
    X509_NAME_get_text_by_NID(X509_get_subject_name(c), NID_commonName, cn, sizeof cn);
    for (int i = 0; i < 2; i++) {
        ASN1_TIME_to_tm(tt[i], &tm);
        strftime(t[i], sizeof t[i], "%Y/%m/%d %H:%M:%S", &tm);
    }
    X509_digest(c, EVP_sha1(), md, &mdn);
    for (unsigned int i = 0; i < mdn; i++) sprintf(fp + 2 * i, "%02X", md[i]);
    int n = i2d_X509(c, &der);
    char *b64 = base64(der, n);
    jstr(b, "sn", sn);
    jstr(b, "cn", cn);
    jstr(b, "ntb", t[0]);
    jstr(b, "nta", t[1]);
    jstr(b, "issdn", is);
    jstr(b, "subdn", su);
    jstr(b, "certfinger", fp);
    jstr(b, "certb64", b64);
    free(sn); free(is); free(su); free(b64);
    OPENSSL_free(der);
}

/* ---- the store and the filter ---- */

static char *store_path(void)
{
    Dl_info info;
    dladdr((void *)store_path, &info);
    const char *slash = strrchr(info.dli_fname, '/');
    int dir = slash ? (int)(slash - info.dli_fname + 1) : 0;
    char *p = malloc(dir + sizeof "SecuComp_test.pem");
    sprintf(p, "%.*sSecuComp_test.pem", dir, info.dli_fname);
    return p;
}

/* Every certificate in the store; *count gets their number. */
static X509 **load_certs(int *count)
{
    char *path = store_path();
    BIO *in = BIO_new_file(path, "r");
    free(path);
    X509 **v = NULL, *c;
    *count = 0;
    while (in && (c = PEM_read_bio_X509(in, NULL, NULL, NULL))) {
        v = realloc(v, sizeof *v * (*count + 1));
        v[(*count)++] = c;
    }
    ERR_clear_error();
    BIO_free(in);
    return v;
}

static void free_certs(X509 **v, int count)
{
    for (int i = 0; i < count; i++) X509_free(v[i]);
    free(v);
}

/* The key of the certificate, opened with the PIN; NULL when the PIN opens none that fits. */
static EVP_PKEY *load_key(X509 *c, const char *pin)
{
    char *path = store_path();
    BIO *in = BIO_new_file(path, "r");
    free(path);
    EVP_PKEY *k;
    while (in && (k = PEM_read_bio_PrivateKey(in, NULL, NULL, (void *)pin))) {
        if (X509_check_private_key(c, k)) break;
        EVP_PKEY_free(k);
    }
    if (!in) k = NULL;
    ERR_clear_error();
    BIO_free(in);
    return k;
}

static int cond_match(X509 *c, const char *key, const char *val)
{
    X509_NAME *nm = X509_get_subject_name(c);
    if (!*val) return 1;
    if (!strncmp(key, "S_", 2)) key += 2;
    else if (!strncmp(key, "I_", 2)) { key += 2; nm = X509_get_issuer_name(c); }
    if (!strcmp(key, "SN")) {
        char *sn = serial_hex(c);
        int eq = strcasecmp(sn, val) == 0;
        free(sn);
        return eq;
    }
    int nid = OBJ_txt2nid(key);
    return nid != NID_undef && name_has(nm, nid, val);
}

/* Every key=value pair, whether parted by "," or "//", must hold. */
static int filter_match(X509 *c, const char *filter)
{
    char *f = strdup(filter ? filter : ""), *p = f;
    int ok = 1;
    while (ok && *p) {
        char *end = p, *eq;
        while (*end && *end != ',' && !(end[0] == '/' && end[1] == '/')) end++;
        char save = *end;
        *end = 0;
        if (*p && (eq = strchr(p, '='))) { *eq = 0; ok = cond_match(c, p, eq + 1); }
        else if (*p) ok = 0;
        *end = save;
        p = end;
        while (*p == ',' || (p[0] == '/' && p[1] == '/')) p += *p == ',' ? 1 : 2;
    }
    free(f);
    return ok;
}

static int valid_at(X509 *c, time_t t)
{
    return X509_cmp_time(X509_get0_notBefore(c), &t) <= 0 && X509_cmp_time(X509_get0_notAfter(c), &t) >= 0;
}

/* compareDate as YYYYMMDD (other characters between the digits are skipped); empty: now. */
static time_t compare_time(const char *date)
{
    int d[8], n = 0;
    for (const char *p = date; *p && n < 8; p++)
        if (*p >= '0' && *p <= '9') d[n++] = *p - '0';
    if (n < 8) return time(NULL);
    struct tm tm = { 0 };
    tm.tm_year = d[0] * 1000 + d[1] * 100 + d[2] * 10 + d[3] - 1900;
    tm.tm_mon = d[4] * 10 + d[5] - 1;
    tm.tm_mday = d[6] * 10 + d[7];
    tm.tm_hour = 12;
    return timegm(&tm);
}

/* ---- exports ---- */

void initWeb(BSTR orgId, BSTR orgName)
{
    free(org_id);
    free(org_name);
    org_id = bstr_utf8(orgId);
    org_name = bstr_utf8(orgName);
}

BSTR WebCAQueryState(BSTR id, BSTR filter)
{
    char *uid = bstr_utf8(id), *f = bstr_utf8(filter);
    int count, found = 0, ready = 0, lasting = 0;
    time_t now = time(NULL);
    X509 **certs = load_certs(&count);
    for (int i = 0; i < count; i++) {
        if (!filter_match(certs[i], f)) continue;
        found++;
        if (valid_at(certs[i], now)) {
            ready = 1;
            if (valid_at(certs[i], now + RENEW_DAYS * 86400)) lasting = 1;
        }
    }
    free_certs(certs, count);
    buf b = { 0 };
    jstr(&b, "errCode", "000000");
    jstr(&b, "errMsg", "SC95C000");
    jstr(&b, "userID", uid);
    jbool(&b, "isCertExist", found > 0);
    jbool(&b, "isReadyWebCA", ready);
    jstr(&b, "isCertMultiType", found > 1 ? "true" : "false");
    jstr(&b, "suggestAction", !found ? "Apply" : !lasting ? "Renew" : "None");
    free(uid);
    free(f);
    return reply(&b);
}

BSTR selectSignerEx(BSTR signerFilter, BSTR userPIN, BSTR compareDate, int signerFlags)
{
    char *f = bstr_utf8(signerFilter), *pin = bstr_utf8(userPIN), *date = bstr_utf8(compareDate);
    time_t when = compare_time(date);
    int count, matched = 0;
    X509 **certs = load_certs(&count), *chosen = NULL;
    (void)signerFlags;
    for (int i = 0; i < count && !chosen; i++)
        if (filter_match(certs[i], f) && ++matched && valid_at(certs[i], when)) chosen = certs[i];
    X509_free(sel_cert);
    EVP_PKEY_free(sel_key);
    sel_cert = NULL;
    sel_key = NULL;
    BSTR r;
    if (!chosen)
        r = matched ? error_reply("000002", "憑證不在有效期間內") : error_reply("000001", "找不到符合條件的憑證");
    else if (!(sel_key = load_key(chosen, pin)))
        r = error_reply("000003", "PIN 碼錯誤或找不到憑證的私鑰");
    else {
        X509_up_ref(chosen);
        sel_cert = chosen;
        buf b = { 0 };
        jstr(&b, "errCode", "000000");
        jstr(&b, "errMsg", "選取簽章憑證成功");
        put_cert(&b, sel_cert);
        r = reply(&b);
    }
    free_certs(certs, count);
    free(f); free(pin); free(date);
    return r;
}

static BSTR sign_reply(unsigned char *sig, int n)
{
    char *b64 = base64(sig, n);
    buf b = { 0 };
    jstr(&b, "errCode", "000000");
    jstr(&b, "errMsg", "簽章成功");
    jstr(&b, "signature", b64);
    put_cert(&b, sel_cert);
    free(b64);
    return reply(&b);
}

BSTR signPkcs7(BSTR plaintext, int signFlags)
{
    (void)signFlags;
    if (!sel_cert) return error_reply("000004", "尚未選取簽章憑證");
    char *text = bstr_utf8(plaintext);
    BIO *in = BIO_new_mem_buf(text, -1);
    PKCS7 *p7 = PKCS7_sign(sel_cert, sel_key, NULL, in, PKCS7_DETACHED | PKCS7_BINARY);
    unsigned char *der = NULL;
    int n = p7 ? i2d_PKCS7(p7, &der) : -1;
    BSTR r = n > 0 ? sign_reply(der, n) : error_reply("000005", "簽章失敗");
    ERR_clear_error();
    OPENSSL_free(der);
    PKCS7_free(p7);
    BIO_free(in);
    free(text);
    return r;
}

BSTR signPkcs1(BSTR plaintext, int signFlags)
{
    (void)signFlags;
    if (!sel_cert) return error_reply("000004", "尚未選取簽章憑證");
    char *text = bstr_utf8(plaintext);
    EVP_MD_CTX *ctx = EVP_MD_CTX_new();
    size_t n = 0;
    unsigned char *sig = NULL;
    if (EVP_DigestSignInit(ctx, NULL, EVP_sha256(), NULL, sel_key) == 1
        && EVP_DigestSign(ctx, NULL, &n, (unsigned char *)text, strlen(text)) == 1) {
        sig = malloc(n);
        if (EVP_DigestSign(ctx, sig, &n, (unsigned char *)text, strlen(text)) != 1) n = 0;
    }
    BSTR r = n > 0 ? sign_reply(sig, (int)n) : error_reply("000005", "簽章失敗");
    ERR_clear_error();
    EVP_MD_CTX_free(ctx);
    free(sig);
    free(text);
    return r;
}
