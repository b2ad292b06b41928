/*
 * Stand-in for the sound device behind NAudio's WaveOutEvent, which the voice keyer (PhoneWaves)
 * plays through: the waveOut functions of Windows' winmm.dll that WaveOutEvent calls, as a
 * native Linux library. Built as libwinmm.so next to the program (README, .ci/run), where Mono
 * finds it for NAudio's DllImport("winmm.dll"). A device opened here plays nothing: it takes
 * the buffers written to it one after another, each for as long as it lasts at the format's
 * bytes per second, and hands it back done, as a sound card does once it has played it.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_NOMEM 7
#define WAVERR_STILLPLAYING 33
#define WAVE_FORMAT_QUERY 1
#define WHDR_DONE 0x01
#define WHDR_PREPARED 0x02
#define WHDR_INQUEUE 0x10
#define QUEUE_SIZE 64

/* WAVEFORMATEX */
typedef struct
{
    uint16_t formatTag;
    uint16_t channels;
    uint32_t samplesPerSec;
    uint32_t avgBytesPerSec;
    uint16_t blockAlign;
    uint16_t bitsPerSample;
    uint16_t size;
} WaveFormat;

/* WAVEHDR */
typedef struct WaveHeader
{
    char *data;
    uint32_t bufferLength;
    uint32_t bytesRecorded;
    uintptr_t user;
    uint32_t flags;
    uint32_t loops;
    struct WaveHeader *next;
    uintptr_t reserved;
} WaveHeader;

typedef struct
{
    pthread_mutex_t lock;
    pthread_cond_t changed;
    pthread_t player;
    uint32_t bytesPerSecond;
    WaveHeader *queue[QUEUE_SIZE];
    int count;
    /* Counts resets, so the player knows the buffer it waits on was handed back meanwhile. */
    unsigned resets;
    int closing;
} Device;

/* Under the lock: hands the oldest buffer back done. */
static void Done(Device *d)
{
    d->queue[0]->flags = (d->queue[0]->flags & ~WHDR_INQUEUE) | WHDR_DONE;
    for (int i = 1; i < d->count; i++)
    {
        d->queue[i - 1] = d->queue[i];
    }
    d->count--;
}

static void *Play(void *arg)
{
    Device *d = arg;
    pthread_mutex_lock(&d->lock);
    while (!d->closing)
    {
        if (d->count == 0)
        {
            pthread_cond_wait(&d->changed, &d->lock);
            continue;
        }
        // The oldest buffer is played for its length; a reset or close ends the wait early.
        WaveHeader *playing = d->queue[0];
        unsigned resets = d->resets;
        double seconds = (double)playing->bufferLength / d->bytesPerSecond;
        struct timespec end;
        clock_gettime(CLOCK_REALTIME, &end);
        end.tv_sec += (time_t)seconds;
        end.tv_nsec += (long)((seconds - (time_t)seconds) * 1e9);
        if (end.tv_nsec >= 1000000000L)
        {
            end.tv_sec++;
            end.tv_nsec -= 1000000000L;
        }
        while (!d->closing && d->resets == resets && pthread_cond_timedwait(&d->changed, &d->lock, &end) == 0)
        {
        }
        if (!d->closing && d->resets == resets && d->count > 0 && d->queue[0] == playing)
        {
            Done(d);
        }
    }
    pthread_mutex_unlock(&d->lock);
    return NULL;
}

uint32_t waveOutOpen(Device **device, uintptr_t deviceId, const WaveFormat *format, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    if (flags & WAVE_FORMAT_QUERY)
    {
        return MMSYSERR_NOERROR;
    }
    Device *d = calloc(1, sizeof(Device));
    if (d == NULL)
    {
        return MMSYSERR_NOMEM;
    }
    pthread_mutex_init(&d->lock, NULL);
    pthread_cond_init(&d->changed, NULL);
    d->bytesPerSecond = format->avgBytesPerSec > 0 ? format->avgBytesPerSec : 1;
    pthread_create(&d->player, NULL, Play, d);
    *device = d;
    return MMSYSERR_NOERROR;
}

uint32_t waveOutPrepareHeader(Device *d, WaveHeader *header, uint32_t size)
{
    if (d == NULL)
    {
        return MMSYSERR_INVALHANDLE;
    }
    header->flags |= WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

uint32_t waveOutUnprepareHeader(Device *d, WaveHeader *header, uint32_t size)
{
    if (d == NULL)
    {
        return MMSYSERR_INVALHANDLE;
    }
    if (header->flags & WHDR_INQUEUE)
    {
        return WAVERR_STILLPLAYING;
    }
    header->flags &= ~WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

uint32_t waveOutWrite(Device *d, WaveHeader *header, uint32_t size)
{
    if (d == NULL)
    {
        return MMSYSERR_INVALHANDLE;
    }
    pthread_mutex_lock(&d->lock);
    if (d->count == QUEUE_SIZE)
    {
        pthread_mutex_unlock(&d->lock);
        return MMSYSERR_NOMEM;
    }
    header->flags = (header->flags & ~WHDR_DONE) | WHDR_INQUEUE;
    d->queue[d->count++] = header;
    pthread_cond_broadcast(&d->changed);
    pthread_mutex_unlock(&d->lock);
    return MMSYSERR_NOERROR;
}

/* Stops playing and hands every queued buffer back done. */
uint32_t waveOutReset(Device *d)
{
    if (d == NULL)
    {
        return MMSYSERR_INVALHANDLE;
    }
    pthread_mutex_lock(&d->lock);
    while (d->count > 0)
    {
        Done(d);
    }
    d->resets++;
    pthread_cond_broadcast(&d->changed);
    pthread_mutex_unlock(&d->lock);
    return MMSYSERR_NOERROR;
}

uint32_t waveOutClose(Device *d)
{
    if (d == NULL)
    {
        return MMSYSERR_INVALHANDLE;
    }
    pthread_mutex_lock(&d->lock);
    if (d->count > 0)
    {
        pthread_mutex_unlock(&d->lock);
        return WAVERR_STILLPLAYING;
    }
    d->closing = 1;
    pthread_cond_broadcast(&d->changed);
    pthread_mutex_unlock(&d->lock);
    pthread_join(d->player, NULL);
    pthread_cond_destroy(&d->changed);
    pthread_mutex_destroy(&d->lock);
    free(d);
    return MMSYSERR_NOERROR;
}
