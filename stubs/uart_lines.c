/*
 * Заглушка (stand-in) модемных линий UART для порта весов /dev/ttyAMA0 на заглушке устройства.
 * На устройстве /dev/ttyAMA0 - настоящий UART; здесь это псевдотерминал stubs/scale.py, а псевдотерминал
 * не знает ioctl TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC (DTR, RTS), которые Mono SerialPort.Open вызывает всегда.
 * stubs/device.sh собирает её gcc и подключает через LD_PRELOAD: такие ioctl, отвергнутые с ENOTTY,
 * запоминают/возвращают состояние линий для дескриптора; все остальные ioctl идут в libc без изменений.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines[4096];

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real)(int, unsigned long, ...);
	va_list ap;
	va_start(ap, request);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	if (!real)
		real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	int result = real(fd, request, arg);
	if (result == -1 && errno == ENOTTY && fd >= 0 && fd < 4096 && arg &&
		(request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
		int *bits = arg;
		if (request == TIOCMGET) *bits = lines[fd];
		else if (request == TIOCMSET) lines[fd] = *bits;
		else if (request == TIOCMBIS) lines[fd] |= *bits;
		else lines[fd] &= ~*bits;
		return 0;
	}
	return result;
}
