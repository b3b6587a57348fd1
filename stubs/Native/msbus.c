/*
 * Stand-in for the MOM message bus server (MsBus) that libMsCli's clients connect to: a plain
 * bus on this machine's loopback. Usage: msbus [port] (0 or none: any free port); it prints the
 * port it listens on, then serves until it is ended.
 *
 * It accepts every user; a message published to a destination reaches every subscription of
 * it, on any connection: subscriptions without a sub-name get every message of the destination,
 * one with a sub-name only those published with that sub-name. Nothing is stored: a message
 * reaches the subscriptions present when it arrives. Publishers asking for an ack (every ack
 * level but NoAck) get MessageForward once it has been handed on.
 */
#include <netinet/in.h>
#include <poll.h>
#include <stdio.h>
#include <unistd.h>
#include "msbus.h"

#define MAX_CONN 64
enum { Connected = 0, SubReady = 2000, PubReady = 3000, MessageForward = 4102, NoAck = 0 };

typedef struct { int fd; uint32_t id; char *dest, *sub; } subscription;

static struct pollfd fds[MAX_CONN + 1];
static int nfds = 1;
static subscription *subs;
static int nsubs;

static void drop_subs(int fd, int all, uint32_t id)
{
    for (int i = 0; i < nsubs;)
        if (subs[i].fd == fd && (all || subs[i].id == id)) {
            free(subs[i].dest);
            free(subs[i].sub);
            subs[i] = subs[--nsubs];
        } else i++;
}

static int same(const char *a, const char *b) { return strcmp(a ? a : "", b ? b : "") == 0; }

/* Handles one frame from fd; -1 drops the connection. */
static int handle(int fd, char *body, size_t len)
{
    field f[6];
    frame out = { 0 };
    int rc = 0;
    switch (body[0]) {
    case 'C':
        fr_begin(&out, 'c');
        fr_u32(&out, Connected);
        fr_str(&out, "");
        rc = fr_send(fd, &out);
        break;
    case 'S':
        if ((rc = fr_parse(body + 1, len - 1, f, 3))) break;
        subs = realloc(subs, sizeof *subs * (nsubs + 1));
        subs[nsubs++] = (subscription){ fd, fr_u32of(f[0]), fr_dup(f[1]), f[2].n ? fr_dup(f[2]) : NULL };
        fr_begin(&out, 'r');
        fr_field(&out, f[0].d, f[0].n);
        fr_u32(&out, SubReady);
        rc = fr_send(fd, &out);
        break;
    case 'U':
        if ((rc = fr_parse(body + 1, len - 1, f, 1))) break;
        drop_subs(fd, 0, fr_u32of(f[0]));
        break;
    case 'P':
        if ((rc = fr_parse(body + 1, len - 1, f, 2))) break;
        fr_begin(&out, 'p');
        fr_field(&out, f[0].d, f[0].n);
        fr_u32(&out, PubReady);
        rc = fr_send(fd, &out);
        break;
    case 'M': {
        if ((rc = fr_parse(body + 1, len - 1, f, 6))) break;
        char *dest = fr_dup(f[2]), *sub = fr_dup(f[3]);
        for (int i = 0; i < nsubs; i++) {
            if (!same(subs[i].dest, dest) || (subs[i].sub && !same(subs[i].sub, sub))) continue;
            fr_begin(&out, 'm');
            fr_u32(&out, subs[i].id);
            fr_field(&out, f[2].d, f[2].n);
            fr_field(&out, f[3].d, f[3].n);
            fr_field(&out, f[4].d, f[4].n);
            fr_send(subs[i].fd, &out);   /* a subscriber gone meanwhile is dropped by its own poll */
        }
        if (fr_u32of(f[5]) != NoAck) {
            fr_begin(&out, 'a');
            fr_field(&out, f[0].d, f[0].n);
            fr_field(&out, f[1].d, f[1].n);
            fr_u32(&out, MessageForward);
            rc = fr_send(fd, &out);
        }
        free(dest);
        free(sub);
        break;
    }
    default:
        rc = -1;
    }
    free(out.p);
    return rc;
}

int main(int argc, char **argv)
{
    struct sockaddr_in a = { .sin_family = AF_INET, .sin_addr.s_addr = htonl(INADDR_LOOPBACK) };
    socklen_t al = sizeof a;
    int one = 1, ls = socket(AF_INET, SOCK_STREAM, 0);
    a.sin_port = htons(argc > 1 ? atoi(argv[1]) : 0);
    setsockopt(ls, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (bind(ls, (struct sockaddr *)&a, sizeof a) || listen(ls, 16)) { perror("msbus"); return 1; }
    getsockname(ls, (struct sockaddr *)&a, &al);
    printf("%d\n", ntohs(a.sin_port));
    fflush(stdout);
    fds[0] = (struct pollfd){ ls, POLLIN, 0 };
    for (;;) {
        if (poll(fds, nfds, -1) < 0) continue;
        if (fds[0].revents & POLLIN) {
            int c = accept(ls, NULL, NULL);
            if (c >= 0 && nfds <= MAX_CONN) fds[nfds++] = (struct pollfd){ c, POLLIN, 0 };
            else if (c >= 0) close(c);
        }
        for (int i = 1; i < nfds; i++) {
            if (!fds[i].revents) continue;
            char *body = NULL;
            size_t len;
            if (fr_recv(fds[i].fd, &body, &len) || handle(fds[i].fd, body, len)) {
                drop_subs(fds[i].fd, 1, 0);
                close(fds[i].fd);
                fds[i--] = fds[--nfds];
            }
            free(body);
        }
    }
}
