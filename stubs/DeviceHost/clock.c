/* Stand-in of the device's real-time clock in the program's process: DeviceHost.exe preloads
 * this library (LD_PRELOAD), so the wall clock the process reads (clock_gettime's CLOCK_REALTIME,
 * gettimeofday, time) is this machine's plus the clock set on the device: the seconds in the file
 * that SOLVIZA_CLOCK names ("+95990399.261"), which SystemClock.SetSystemTime writes. The file is
 * read again when it is replaced. The monotonic clock, by which timeouts run, stays the machine's,
 * and the machine's own clock is never set. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <time.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct stat seen;
static long long offset_ns;

static int (*real_clock_gettime)(clockid_t, struct timespec *);

/* The clock set, in nanoseconds ahead of the machine's. */
static long long offset(void)
{
    const char *file = getenv("SOLVIZA_CLOCK");
    struct stat now;
    if (!file || stat(file, &now) != 0) return 0;
    pthread_mutex_lock(&lock);
    if (now.st_ino != seen.st_ino || now.st_mtim.tv_sec != seen.st_mtim.tv_sec || now.st_mtim.tv_nsec != seen.st_mtim.tv_nsec) {
        FILE *f = fopen(file, "r");
        double seconds;
        if (f && fscanf(f, "%lf", &seconds) == 1) {
            offset_ns = (long long)(seconds * 1e9);
            seen = now;
        }
        if (f) fclose(f);
    }
    long long ns = offset_ns;
    pthread_mutex_unlock(&lock);
    return ns;
}

int clock_gettime(clockid_t id, struct timespec *tp)
{
    if (!real_clock_gettime) real_clock_gettime = (int (*)(clockid_t, struct timespec *))dlsym(RTLD_NEXT, "clock_gettime");
    int result = real_clock_gettime(id, tp);
    if (result == 0 && tp && (id == CLOCK_REALTIME || id == CLOCK_REALTIME_COARSE)) {
        long long ns = (long long)tp->tv_sec * 1000000000LL + tp->tv_nsec + offset();
        tp->tv_sec = (time_t)(ns / 1000000000LL);
        tp->tv_nsec = (long)(ns % 1000000000LL);
    }
    return result;
}

int gettimeofday(struct timeval *tv, void *tz)
{
    struct timespec ts;
    if (tv) {
        clock_gettime(CLOCK_REALTIME, &ts);
        tv->tv_sec = ts.tv_sec;
        tv->tv_usec = ts.tv_nsec / 1000;
    }
    if (tz) ((struct timezone *)tz)->tz_minuteswest = ((struct timezone *)tz)->tz_dsttime = 0;
    return 0;
}

time_t time(time_t *t)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    if (t) *t = ts.tv_sec;
    return ts.tv_sec;
}
