/*
 * Part of the stand-in for the MOM message bus and its client library libMsCli (libMsCli.c,
 * msbus.c): the frames both sides send over loopback TCP.
 *
 * A frame is a 4-byte big-endian length, then a type byte, then fields, each a 4-byte big-endian
 * length and its bytes (length 0xFFFFFFFF: a null string). Frames:
 *   client -> bus: 'C' user pass | 'S' subId dest subName | 'U' subId | 'P' pubId dest
 *                  | 'M' pubId msgId dest subName payload ackLevel
 *   bus -> client: 'c' code reason | 'r' subId code | 'p' pubId code
 *                  | 'm' subId dest subName payload | 'a' pubId msgId code
 * Ids and codes travel as 4-byte big-endian fields.
 */
#include <arpa/inet.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>

#define NULL_FIELD 0xFFFFFFFFu

typedef struct { char *p; size_t n, cap; } frame;

static void fr_put(frame *f, const void *d, size_t n)
{
    if (f->n + n > f->cap) { f->cap = (f->n + n) * 2 + 64; f->p = realloc(f->p, f->cap); }
    memcpy(f->p + f->n, d, n);
    f->n += n;
}

static void fr_begin(frame *f, char type)
{
    f->n = 0;
    fr_put(f, "\0\0\0\0", 4);
    fr_put(f, &type, 1);
}

static void fr_field(frame *f, const void *d, uint32_t n)
{
    uint32_t be = htonl(d ? n : NULL_FIELD);
    fr_put(f, &be, 4);
    if (d) fr_put(f, d, n);
}

static void fr_str(frame *f, const char *s) { fr_field(f, s, s ? (uint32_t)strlen(s) : 0); }

static void fr_u32(frame *f, uint32_t v) { v = htonl(v); fr_field(f, &v, 4); }

/* Sends the frame whole; 0 on success. */
static int fr_send(int fd, frame *f)
{
    uint32_t be = htonl((uint32_t)(f->n - 4));
    memcpy(f->p, &be, 4);
    for (size_t o = 0; o < f->n;) {
        ssize_t w = send(fd, f->p + o, f->n - o, MSG_NOSIGNAL);
        if (w <= 0) return -1;
        o += w;
    }
    return 0;
}

typedef struct { char *d; uint32_t n; } field;

/* Splits a received frame body into its first count fields (d NULL for a null field);
 * 0 on success, -1 when the body is short. */
static int fr_parse(char *p, size_t left, field *f, int count)
{
    for (int i = 0; i < count; i++) {
        uint32_t be;
        if (left < 4) return -1;
        memcpy(&be, p, 4);
        be = ntohl(be);
        p += 4;
        left -= 4;
        if (be == NULL_FIELD) { f[i].d = NULL; f[i].n = 0; continue; }
        if (left < be) return -1;
        f[i].d = p;
        f[i].n = be;
        p += be;
        left -= be;
    }
    return 0;
}

/* A field as a new C string (NULL for a null field). */
static char *fr_dup(field f) { return f.d ? strndup(f.d, f.n) : NULL; }

static uint32_t fr_u32of(field f) { uint32_t v = 0; if (f.n == 4) memcpy(&v, f.d, 4); return ntohl(v); }

/* Receives one frame; *body (malloc'd, to free) holds its type byte and fields. 0, or -1 when
 * the connection ends or fails. */
static int fr_recv(int fd, char **body, size_t *len)
{
    uint32_t be;
    if (recv(fd, &be, 4, MSG_WAITALL) != 4) return -1;
    *len = ntohl(be);
    if (*len < 1 || *len > (64u << 20)) return -1;
    *body = malloc(*len);
    if (recv(fd, *body, *len, MSG_WAITALL) != (ssize_t)*len) { free(*body); return -1; }
    return 0;
}
