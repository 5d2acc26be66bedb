/*
 * Stand-in for a real serial port's modem lines: an LD_PRELOAD library for Mono.
 * Mono's SerialPort.Open sets RTS, and a pseudo-terminal refuses the modem-control ioctls.
 * Where the real call fails, TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC are reported as done
 * (TIOCMGET with no lines set). Every other call goes through unchanged.
 * Build: gcc -shared -fPIC -o ptyfix.so ptyfix.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int saved_errno = errno;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = saved_errno;
        return 0;
    }
    return rc;
}
