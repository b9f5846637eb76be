/*
 * Stand-in for the modem lines of a real serial port: an LD_PRELOAD library for Mono 6.8, whose
 * SerialPort.Open sets DTR/RTS and fails when the kernel answers ENOTTY, as it does on a
 * pseudo-terminal. It wraps ioctl and makes TIOCMGET (reporting no lines), TIOCMSET, TIOCMBIS and
 * TIOCMBIC succeed where the real call fails with ENOTTY; every other request passes through.
 * Build: gcc -shared -fPIC -o libptyline.so ptyline.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY)
    {
        switch (request)
        {
        case TIOCMGET:
            if (arg)
                *(int *)arg = 0;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
    }
    return result;
}
