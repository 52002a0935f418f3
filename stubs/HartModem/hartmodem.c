/* Stand-in for the native side of the HART modem path on the calibrator's board: the Windows CE
 * events of Coredll.dll (CreateEvent, WaitForSingleObject, ResetEvent, CloseHandle), and the GPIO
 * interrupts of the Toradex library TdxAllLibrariesDll.dll (Int_*), whose other calls go on to the
 * TdxAllLibraries stand-in. When the AD5700 modem stand-in drops its carrier-detect pin at the end
 * of a reply, it calls Modem_RaiseInterrupt: the event bound to the pin's interrupt by
 * Int_InterruptInitialize is set. It also carries set_signal of Mono's serial support
 * (libMonoPosixHelper, which this library also depends on and lets through), so that Mono 6.8's
 * SerialPort opens a pseudo-terminal: the modem lines of a pseudo-terminal don't exist, which that
 * Mono version takes for an error. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <time.h>

/* ---- Coredll events ---- */
typedef struct {
    pthread_mutex_t m;
    pthread_cond_t c;
    int signaled, manual, closed;
} event_t;

void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
    event_t *e = calloc(1, sizeof(event_t));
    pthread_mutex_init(&e->m, NULL);
    pthread_cond_init(&e->c, NULL);
    e->manual = manualReset;
    e->signaled = initialState;
    return e;
}

static void set_event(event_t *e)
{
    pthread_mutex_lock(&e->m);
    e->signaled = 1;
    pthread_cond_broadcast(&e->c);
    pthread_mutex_unlock(&e->m);
}

int SetEvent(void *h) { if (!h) return 0; set_event(h); return 1; }

int ResetEvent(void *h)
{
    event_t *e = h;
    if (!e) return 0;
    pthread_mutex_lock(&e->m);
    e->signaled = 0;
    pthread_mutex_unlock(&e->m);
    return 1;
}

/* 0 (WAIT_OBJECT_0) when set, 0x102 (WAIT_TIMEOUT) when the time ran out, -1 (WAIT_FAILED)
 * once the handle is closed. */
int WaitForSingleObject(void *h, int milliseconds)
{
    event_t *e = h;
    struct timespec t;
    int result = 0x102;
    if (!e) return -1;
    clock_gettime(CLOCK_REALTIME, &t);
    t.tv_sec += milliseconds / 1000;
    t.tv_nsec += (long)(milliseconds % 1000) * 1000000L;
    if (t.tv_nsec >= 1000000000L) { t.tv_sec++; t.tv_nsec -= 1000000000L; }
    pthread_mutex_lock(&e->m);
    while (!e->signaled && !e->closed && milliseconds != 0)
        if (pthread_cond_timedwait(&e->c, &e->m, &t) == ETIMEDOUT) break;
    if (e->closed)
        result = -1;
    else if (e->signaled) {
        result = 0;
        if (!e->manual) e->signaled = 0;
    }
    pthread_mutex_unlock(&e->m);
    return result;
}

/* A waiter is released with WAIT_FAILED; the event is not freed, as it may still hold it. */
int CloseHandle(void *h)
{
    event_t *e = h;
    if (!e) return 0;
    pthread_mutex_lock(&e->m);
    e->closed = 1;
    pthread_cond_broadcast(&e->c);
    pthread_mutex_unlock(&e->m);
    return 1;
}

/* ---- Interrupts of the Toradex library: a system interrupt is the pin's irq number. The rest
 * of that library (GPIO levels, registers, ...) is the TdxAllLibraries stand-in, which this
 * library depends on and lets through. */
typedef struct { event_t *event; int enabled, armed, pending; } intr_t;
static intr_t intrs[1024];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int int_port;

static void raise_irq(unsigned int sysIntr)
{
    intr_t *i = &intrs[sysIntr & 1023];
    if (!i->enabled || !i->event) return;
    if (i->armed) { i->armed = 0; set_event(i->event); }
    else i->pending = 1;
}

/* The modem stand-in's carrier-detect pin fell: its interrupt fires. */
void Modem_RaiseInterrupt(unsigned int sysIntr)
{
    pthread_mutex_lock(&lock);
    raise_irq(sysIntr);
    pthread_mutex_unlock(&lock);
}

void *Int_Init(void) { return &int_port; }
int Int_Deinit(void *h) { return 1; }
unsigned int Int_RequestSysInterrupt(void *h, unsigned int irq) { return irq; }
int Int_ReleaseSysIntr(void *h, unsigned int sysIntr) { intrs[sysIntr & 1023].event = NULL; return 1; }

int Int_InterruptInitialize(void *h, unsigned int sysIntr, void *hEvent, void *data, unsigned int size)
{
    pthread_mutex_lock(&lock);
    intr_t *i = &intrs[sysIntr & 1023];
    i->event = hEvent;
    i->enabled = 1;
    i->armed = 0;
    i->pending = 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* The interrupt is masked from when it fires until the driver calls InterruptDone. */
void Int_InterruptDone(void *h, unsigned int sysIntr)
{
    pthread_mutex_lock(&lock);
    intr_t *i = &intrs[sysIntr & 1023];
    i->armed = 1;
    if (i->pending) { i->pending = 0; raise_irq(sysIntr); }
    pthread_mutex_unlock(&lock);
}

void Int_InterruptDisable(void *h, unsigned int sysIntr) { intrs[sysIntr & 1023].enabled = 0; }

/* ---- Mono serial support: modem lines of a pseudo-terminal ---- */
int set_signal(int fd, int signal, int value)
{
    int signals;
    static int (*real)(int, int, int);
    if (ioctl(fd, TIOCMGET, &signals) == -1 && (errno == EINVAL || errno == ENOTTY))
        return 1;
    if (!real) real = (int (*)(int, int, int))dlsym(RTLD_NEXT, "set_signal");
    return real ? real(fd, signal, value) : -1;
}
