/* Stand-in helper, not part of the program: loaded with LD_PRELOAD so that Mono's SerialPort works
 * on a pseudo-terminal (a socat pty pair standing in for a serial port) as .NET's does on a port.
 * 1. Mono sets the modem lines with TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC, which a pty
 *    refuses; on a terminal these four ioctls succeed here, TIOCMGET giving 0.
 * 2. Mono's ReadExisting asks FIONREAD and then reads that many bytes through a poll that waits
 *    ReadTimeout and throws TimeoutException when nothing comes; .NET returns "" at once. So a
 *    poll of a terminal that follows a FIONREAD of 0 on the same thread answers "readable" at
 *    once, and the read after it returns 0 for 0 bytes; for more bytes it waits the poll's
 *    timeout for them as usual and returns 0 when none come.
 * Every other call goes to the real function. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <poll.h>
#include <stdarg.h>
#include <unistd.h>
#include <sys/ioctl.h>

static __thread int empty_fd = -1, faked_fd = -1, faked_timeout;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (request == FIONREAD)
        empty_fd = (result == 0 && *(int *)arg == 0 && isatty(fd)) ? fd : -1;
    if (result < 0 && isatty(fd) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}

int poll(struct pollfd *fds, nfds_t nfds, int timeout)
{
    static int (*real_poll)(struct pollfd *, nfds_t, int);
    if (!real_poll)
        real_poll = (int (*)(struct pollfd *, nfds_t, int))dlsym(RTLD_NEXT, "poll");

    int empty = empty_fd;
    empty_fd = -1;
    if (nfds == 1 && fds[0].fd == empty && (fds[0].events & POLLIN)) {
        faked_fd = empty;
        faked_timeout = timeout;
        fds[0].revents = POLLIN;
        return 1;
    }
    return real_poll(fds, nfds, timeout);
}

ssize_t read(int fd, void *buf, size_t count)
{
    static ssize_t (*real_read)(int, void *, size_t);
    if (!real_read)
        real_read = (ssize_t (*)(int, void *, size_t))dlsym(RTLD_NEXT, "read");

    if (fd == faked_fd) {
        struct pollfd p = { fd, POLLIN, 0 };
        faked_fd = -1;
        if (count == 0 || poll(&p, 1, faked_timeout) <= 0 || !(p.revents & POLLIN))
            return 0;
    }
    return real_read(fd, buf, count);
}
