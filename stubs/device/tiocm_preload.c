/* Device stand-in helper, not part of the program: an LD_PRELOAD library that lets Mono's SerialPort open a
 * pseudo-terminal. A pty has no modem lines, so the kernel refuses TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC
 * (ENOTTY/EINVAL) and SerialPort.Open() fails setting DTR/RTS. When the real call fails that way, this library
 * keeps the line bits per descriptor itself and reports success. Every other ioctl goes through unchanged.
 * Build: gcc -shared -fPIC -o tiocm_preload.so tiocm_preload.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines[1024];

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	va_start(ap, request);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	int result = real_ioctl(fd, request, arg);
	if (result != -1 || (errno != ENOTTY && errno != EINVAL) || fd < 0 || fd >= 1024)
		return result;
	int *bits = (int *)arg;
	switch (request) {
	case TIOCMGET: *bits = lines[fd]; return 0;
	case TIOCMSET: lines[fd] = *bits; return 0;
	case TIOCMBIS: lines[fd] |= *bits; return 0;
	case TIOCMBIC: lines[fd] &= ~*bits; return 0;
	}
	return result;
}
