/*
 * Stand-in for the native MOM messaging client libMsCli.dll that 006_Fenvivia's MomApi/MomClient.cs
 * imports (cdecl; the callback table of MomClientTypes.cs). Built as libMsCli.so, which Mono finds
 * beside the assembly by its name probing. It talks to the stand-in bus msbus (msbus.c, frames in
 * msbus.h) over TCP; mesParam names it as "scheme://host:port", e.g. "mchk://127.0.0.1:41001".
 *
 * Each connection has its own thread: it connects, reports the outcome through OnConnectNotify
 * (Connected, or ConnFail with the reason), reads the bus's replies and messages and hands them to
 * the callbacks, reports Disconnected when the link breaks, and connects again every few seconds
 * until the connection is destroyed; subscriptions are not carried over a reconnect (the caller
 * subscribes again on Connected, as MomMessageReader does). Callbacks always come on that thread:
 * there is no Windows message loop here to post them to, whatever MsCliInit is told. Destination
 * types, durable names, delivery modes and TTLs are taken as they come: the bus stores nothing.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <netdb.h>
#include <pthread.h>
#include <stdio.h>
#include <time.h>
#include <unistd.h>
#include "msbus.h"

#define RETRY_SECS 3

enum {
    SysNotReady = -1, Connected = 0, ConnFail = 1, Disconnected = 1000, Signout = 1001,
    SubReady = 2000, SubInvalidName = 2101, PubReady = 3000, PubInvalidName = 3101,
    PubDestNotCreated = 3104, MessageSending = 4001
};

typedef struct conn conn;
typedef struct { conn *impl; } TMsCliHandle;
typedef struct { void *Handle_; } TMsCliDestSub;
typedef struct { void *Handle_; } TMsCliDestPub;
typedef struct { void *Handle_; const char *Message_; uint32_t MessageLength_; } TMsCliMessage;

typedef struct {
    void (*OnConnectNotify)(void *pdata, TMsCliHandle hdl, int rCode, const char *reason);
    void (*OnPublisherReg)(void *pdata, TMsCliHandle hdl, int rCode, TMsCliDestPub *destPub);
    void (*OnSubscribeReg)(void *pdata, TMsCliHandle hdl, int rCode, TMsCliDestSub *destSub);
    void (*OnMessage)(void *pdata, TMsCliHandle hdl, TMsCliMessage *msg);
    void (*OnMessageAck)(void *pdata, TMsCliHandle hdl, int rCode, TMsCliDestPub *destPub, const char *messageID);
} callbacks;

/* A subscription or a publisher; kept until its connection is destroyed, so handles stay valid. */
typedef struct dest { struct dest *next; conn *c; uint32_t id; char *name, *sub; int active; } dest;

/* What a TMsCliMessage's Handle_ points at while OnMessage runs. */
typedef struct { char *dest, *sub; } msg_names;

struct conn {
    pthread_mutex_t lock;
    pthread_cond_t cond;
    pthread_t thread;
    int fd, up, closing, self_destroy;
    char *param, *user, *pass;
    callbacks cb;
    void *pdata;
    dest *subs, *pubs;
    uint32_t last_id, last_msg;
    frame out;
};

static void notify(conn *c, int rc, const char *reason)
{
    if (c->cb.OnConnectNotify) c->cb.OnConnectNotify(c->pdata, (TMsCliHandle){ c }, rc, reason);
}

static dest *find(conn *c, dest *list, uint32_t id)
{
    pthread_mutex_lock(&c->lock);
    while (list && list->id != id) list = list->next;
    pthread_mutex_unlock(&c->lock);
    return list;
}

/* Opens a socket to the bus named by param; -1 with the reason written on failure. */
static int dial(conn *c, char *reason, size_t rlen)
{
    const char *hp = strstr(c->param, "://");
    char host[256];
    hp = hp ? hp + 3 : c->param;
    const char *colon = strrchr(hp, ':');
    if (!colon) { snprintf(reason, rlen, "no port in \"%s\"", c->param); return -1; }
    snprintf(host, sizeof host, "%.*s", (int)(colon - hp), hp);
    struct addrinfo hints = { .ai_socktype = SOCK_STREAM }, *ai;
    int e = getaddrinfo(host, colon + 1, &hints, &ai);
    if (e) { snprintf(reason, rlen, "%s: %s", hp, gai_strerror(e)); return -1; }
    int fd = socket(ai->ai_family, SOCK_STREAM, 0);
    pthread_mutex_lock(&c->lock);
    c->fd = c->closing ? -1 : fd;
    pthread_mutex_unlock(&c->lock);
    if (c->fd < 0 || connect(fd, ai->ai_addr, ai->ai_addrlen)) {
        snprintf(reason, rlen, "%s: %s", hp, strerror(errno));
        freeaddrinfo(ai);
        pthread_mutex_lock(&c->lock);
        c->fd = -1;
        pthread_mutex_unlock(&c->lock);
        close(fd);
        return -1;
    }
    freeaddrinfo(ai);
    return fd;
}

/* Hands one frame from the bus to its callback. */
static void dispatch(conn *c, char *body, size_t len)
{
    field f[4];
    TMsCliHandle h = { c };
    dest *d;
    if (body[0] == 'r' && !fr_parse(body + 1, len - 1, f, 2) && (d = find(c, c->subs, fr_u32of(f[0]))) && c->cb.OnSubscribeReg) {
        TMsCliDestSub ds = { d };
        c->cb.OnSubscribeReg(c->pdata, h, (int)fr_u32of(f[1]), &ds);
    } else if (body[0] == 'p' && !fr_parse(body + 1, len - 1, f, 2) && (d = find(c, c->pubs, fr_u32of(f[0]))) && c->cb.OnPublisherReg) {
        TMsCliDestPub dp = { d };
        c->cb.OnPublisherReg(c->pdata, h, (int)fr_u32of(f[1]), &dp);
    } else if (body[0] == 'm' && !fr_parse(body + 1, len - 1, f, 4) && (d = find(c, c->subs, fr_u32of(f[0]))) && d->active && c->cb.OnMessage) {
        msg_names names = { fr_dup(f[1]), f[2].n ? fr_dup(f[2]) : NULL };
        char *text = malloc(f[3].n + 1);
        memcpy(text, f[3].d, f[3].n);
        text[f[3].n] = 0;   /* so that the text reads as a zero-terminated string too */
        TMsCliMessage m = { &names, text, f[3].n };
        c->cb.OnMessage(c->pdata, h, &m);
        free(text);
        free(names.dest);
        free(names.sub);
    } else if (body[0] == 'a' && !fr_parse(body + 1, len - 1, f, 3) && (d = find(c, c->pubs, fr_u32of(f[0]))) && c->cb.OnMessageAck) {
        TMsCliDestPub dp = { d };
        char *id = fr_dup(f[1]);
        c->cb.OnMessageAck(c->pdata, h, (int)fr_u32of(f[2]), &dp, id);
        free(id);
    }
}

static void free_dests(dest *d)
{
    while (d) {
        dest *n = d->next;
        free(d->name);
        free(d->sub);
        free(d);
        d = n;
    }
}

static void free_conn(conn *c)
{
    free_dests(c->subs);
    free_dests(c->pubs);
    free(c->param); free(c->user); free(c->pass); free(c->out.p);
    pthread_mutex_destroy(&c->lock);
    pthread_cond_destroy(&c->cond);
    free(c);
}

static void *run(void *arg)
{
    conn *c = arg;
    char reason[512];
    while (!c->closing) {
        int fd = dial(c, reason, sizeof reason);
        if (fd < 0) {
            if (!c->closing) notify(c, ConnFail, reason);
        } else {
            char *body;
            size_t len;
            field f[2];
            int rc = ConnFail;
            pthread_mutex_lock(&c->lock);
            fr_begin(&c->out, 'C');
            fr_str(&c->out, c->user);
            fr_str(&c->out, c->pass);
            int sent = fr_send(fd, &c->out);
            pthread_mutex_unlock(&c->lock);
            snprintf(reason, sizeof reason, "no answer from the bus");
            if (!sent && !fr_recv(fd, &body, &len)) {
                if (body[0] == 'c' && !fr_parse(body + 1, len - 1, f, 2)) {
                    rc = (int)fr_u32of(f[0]);
                    snprintf(reason, sizeof reason, "%.*s", (int)f[1].n, f[1].d ? f[1].d : "");
                }
                free(body);
            }
            if (rc != Connected) {
                if (!c->closing) notify(c, rc, reason);
            } else {
                pthread_mutex_lock(&c->lock);
                for (dest *d = c->subs; d; d = d->next) d->active = 0;   /* the bus forgot them */
                for (dest *d = c->pubs; d; d = d->next) d->active = 0;
                c->up = 1;
                pthread_mutex_unlock(&c->lock);
                notify(c, Connected, "");
                while (!c->closing && !fr_recv(fd, &body, &len)) {
                    dispatch(c, body, len);
                    free(body);
                }
                pthread_mutex_lock(&c->lock);
                c->up = 0;
                pthread_mutex_unlock(&c->lock);
                if (!c->closing) notify(c, Disconnected, "connection to the bus broken");
            }
            pthread_mutex_lock(&c->lock);
            c->fd = -1;
            pthread_mutex_unlock(&c->lock);
            close(fd);
        }
        pthread_mutex_lock(&c->lock);
        if (!c->closing) {
            struct timespec t;
            clock_gettime(CLOCK_REALTIME, &t);
            t.tv_sec += RETRY_SECS;
            pthread_cond_timedwait(&c->cond, &c->lock, &t);
        }
        pthread_mutex_unlock(&c->lock);
    }
    if (c->self_destroy) free_conn(c);
    return NULL;
}

void MsCliInit(int isUseMainThread)
{
    /* Nothing global to set up: every connection has its own thread (see the top). */
    (void)isUseMainThread;
}

void MsCliExit(void)
{
    /* Nothing global to release: connections are released by MsCliDestroyConnection. */
}

TMsCliHandle MsCliCreateConnection(const char *mesParam, const char *user, const char *pass,
    const callbacks *cbs, void *pdata)
{
    conn *c = calloc(1, sizeof *c);
    pthread_mutex_init(&c->lock, NULL);
    pthread_cond_init(&c->cond, NULL);
    c->fd = -1;
    c->param = strdup(mesParam ? mesParam : "");
    c->user = user ? strdup(user) : NULL;
    c->pass = pass ? strdup(pass) : NULL;
    c->cb = *cbs;   /* the caller's table lives only for this call; the functions stay valid */
    c->pdata = pdata;
    pthread_create(&c->thread, NULL, run, c);
    return (TMsCliHandle){ c };
}

void MsCliDestroyConnection(TMsCliHandle cli)
{
    conn *c = cli.impl;
    if (!c) return;
    pthread_mutex_lock(&c->lock);
    c->closing = 1;
    if (c->fd >= 0) shutdown(c->fd, SHUT_RDWR);
    pthread_cond_broadcast(&c->cond);
    int self = pthread_equal(pthread_self(), c->thread);
    c->self_destroy = self;
    pthread_mutex_unlock(&c->lock);
    if (self) pthread_detach(c->thread);   /* called from a callback: the thread frees it on its way out */
    else pthread_join(c->thread, NULL);
    notify(c, Signout, "");
    if (!self) free_conn(c);
}

/* Adds a subscription or publisher and sends its frame; the result code for the caller. */
static int add_dest(conn *c, dest **list, char type, const char *name, const char *sub, void **out, int ok, int bad_name)
{
    *out = NULL;
    if (!c) return SysNotReady;
    if (!name || !*name) return bad_name;
    int rc = SysNotReady;
    pthread_mutex_lock(&c->lock);
    if (c->up) {
        dest *d = calloc(1, sizeof *d);
        *d = (dest){ *list, c, ++c->last_id, strdup(name), sub && *sub ? strdup(sub) : NULL, 1 };
        *list = d;
        *out = d;
        fr_begin(&c->out, type);
        fr_u32(&c->out, d->id);
        fr_str(&c->out, d->name);
        if (type == 'S') fr_str(&c->out, d->sub);
        rc = fr_send(c->fd, &c->out) ? SysNotReady : ok;
    }
    pthread_mutex_unlock(&c->lock);
    return rc;
}

int MsCliSubscribe(TMsCliHandle hdl, const char *destName, const char *subName, int destType,
    const char *durableName, TMsCliDestSub *outDestSub)
{
    (void)destType; (void)durableName;
    return add_dest(hdl.impl, hdl.impl ? &hdl.impl->subs : NULL, 'S', destName, subName, &outDestSub->Handle_, SubReady, SubInvalidName);
}

void MsCliUnsubscribe(TMsCliHandle hdl, TMsCliDestSub *destSub)
{
    conn *c = hdl.impl;
    dest *d = destSub->Handle_;
    if (!c || !d || d->c != c) return;
    pthread_mutex_lock(&c->lock);
    if (d->active) {
        d->active = 0;   /* no more deliveries from here on, even of frames already on the way */
        fr_begin(&c->out, 'U');
        fr_u32(&c->out, d->id);
        if (c->up) fr_send(c->fd, &c->out);
    }
    pthread_mutex_unlock(&c->lock);
}

const char *GetSubscribeDestName(TMsCliHandle hdl, TMsCliDestSub *destSub)
{
    (void)hdl;
    return destSub->Handle_ ? ((dest *)destSub->Handle_)->name : NULL;
}

const char *GetSubscribeSubName(TMsCliHandle hdl, TMsCliDestSub *destSub)
{
    (void)hdl;
    return destSub->Handle_ ? ((dest *)destSub->Handle_)->sub : NULL;
}

const char *GetMessageDestName(TMsCliMessage *msg)
{
    return msg->Handle_ ? ((msg_names *)msg->Handle_)->dest : NULL;
}

const char *GetMessageSubName(TMsCliMessage *msg)
{
    return msg->Handle_ ? ((msg_names *)msg->Handle_)->sub : NULL;
}

int MsCliRegPublisher(TMsCliHandle hdl, const char *destName, int destType, TMsCliDestPub *outDestPub)
{
    (void)destType;
    return add_dest(hdl.impl, hdl.impl ? &hdl.impl->pubs : NULL, 'P', destName, NULL, &outDestPub->Handle_, PubReady, PubInvalidName);
}

void MsCliUnregPublisher(TMsCliHandle hdl, TMsCliDestPub *destPub)
{
    conn *c = hdl.impl;
    dest *d = destPub->Handle_;
    if (!c || !d || d->c != c) return;
    pthread_mutex_lock(&c->lock);
    d->active = 0;
    pthread_mutex_unlock(&c->lock);
}

const char *GetPublisherDestName(TMsCliHandle hdl, TMsCliDestPub *destPub)
{
    (void)hdl;
    return destPub->Handle_ ? ((dest *)destPub->Handle_)->name : NULL;
}

int MsCliPublishLen(TMsCliHandle hdl, TMsCliDestPub *destPub, const char *subName, const void *message,
    int messageLen, int dmode, int ackLevel, uint32_t ttlSecs)
{
    conn *c = hdl.impl;
    dest *d = destPub->Handle_;
    char id[16];
    (void)dmode; (void)ttlSecs;
    if (!c) return SysNotReady;
    pthread_mutex_lock(&c->lock);
    int rc = !c->up ? SysNotReady : !d || d->c != c || !d->active ? PubDestNotCreated : MessageSending;
    if (rc == MessageSending) {
        snprintf(id, sizeof id, "%u", ++c->last_msg);
        fr_begin(&c->out, 'M');
        fr_u32(&c->out, d->id);
        fr_str(&c->out, id);
        fr_str(&c->out, d->name);
        fr_str(&c->out, subName && *subName ? subName : NULL);
        fr_field(&c->out, message ? message : "", message ? (uint32_t)messageLen : 0);
        fr_u32(&c->out, (uint32_t)ackLevel);
        if (fr_send(c->fd, &c->out)) rc = SysNotReady;
    }
    pthread_mutex_unlock(&c->lock);
    return rc;
}

int MsCliPublish(TMsCliHandle hdl, TMsCliDestPub *destPub, const char *subName, const char *message,
    int dmode, int ackLevel, uint32_t ttlSecs)
{
    return MsCliPublishLen(hdl, destPub, subName, message, message ? (int)strlen(message) : 0, dmode, ackLevel, ttlSecs);
}
