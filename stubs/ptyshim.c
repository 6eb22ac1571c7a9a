/* Stand-in support, not project code: Mono 6.8's SerialPort cannot open a pty (it asks TIOCMGET,
 * which a pty answers with ENOTTY, and a pty refuses even parity). Preloaded with LD_PRELOAD, this
 * forgives exactly those two calls on pty descriptors, so the library opens a socat pty as it
 * opens a COM port. Build: gcc -shared -fPIC -O2 -o ptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>
static int is_pty(int fd) { struct stat st;
    if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode)) return 0;
    unsigned m = major(st.st_rdev); return m >= 136 && m <= 143; }
int tcsetattr(int fd, int act, const struct termios *t) {
    static int (*real)(int, int, const struct termios *);
    if (!real) real = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    int r = real(fd, act, t);
    if (r == -1 && errno == EINVAL && is_pty(fd)) return 0;   /* pty dropped PARENB/CSIZE: accept */
    return r; }
int ioctl(int fd, unsigned long req, ...) {
    static int (*real)(int, unsigned long, ...);
    if (!real) real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    va_list ap; va_start(ap, req); void *arg = va_arg(ap, void *); va_end(ap);
    int r = real(fd, req, arg);
    if (r == -1 && (errno == ENOTTY || errno == EINVAL) && is_pty(fd)) {
        if (req == TIOCMGET) { *(int *)arg = TIOCM_DTR|TIOCM_RTS|TIOCM_CTS|TIOCM_DSR|TIOCM_CAR; return 0; }
        if (req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC) return 0; }
    return r; }
