/* Stand-in for Kernel32.dll's QueryPerformanceCounter and QueryPerformanceFrequency, which
   HiPerfTimer imports. Under Mono on Linux, Cleaner.dll.config maps Kernel32.dll to this library.
   The counter is CLOCK_MONOTONIC in nanoseconds, so the frequency is 10^9 a second. */
#include <stdint.h>
#include <time.h>

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec now;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}
