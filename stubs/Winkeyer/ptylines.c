/*
 * Stand-in for the modem-control lines (DTR, RTS, CTS...) of a serial port, which a
 * pseudo-terminal has not: Mono's SerialPort sets RTS (and DTR) as it opens a port, and Linux
 * answers those requests on a pseudo-terminal with ENOTTY, so no port on a pseudo-terminal
 * would open. Preloaded (LD_PRELOAD) into the program, this answers the line requests the
 * terminal refuses from a line word kept per file descriptor, as a port with nothing wired
 * to its lines would; every other request goes to the real ioctl.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines[4096];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
    {
        real_ioctl = dlsym(RTLD_NEXT, "ioctl");
    }
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && fd >= 0 && fd < 4096)
    {
        int *bits = arg;
        switch (request)
        {
            case TIOCMGET: *bits = lines[fd]; return 0;
            case TIOCMSET: lines[fd] = *bits; return 0;
            case TIOCMBIS: lines[fd] |= *bits; return 0;
            case TIOCMBIC: lines[fd] &= ~*bits; return 0;
        }
    }
    return result;
}
