/*
 * Stand-in for the few kernel32.dll functions that the library's portable jobs call
 * (InternalTimer, SignaledObjectEvent), so they run under Mono on Linux. It is built with the
 * other C files of stubs/win32 into libwin32stub.so, which BradeNor.dll.config maps kernel32.dll
 * to with os="!windows". Critical sections are recursive pthread mutexes, events are a mutex
 * and condition variable, the performance counter is CLOCK_MONOTONIC in nanoseconds.
 */
#include <errno.h>
#include <pthread.h>
#include <sched.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define WAIT_OBJECT_0 0u
#define WAIT_TIMEOUT 0x102u
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu
#define EVENT_TAG 0x45564E54u

/* A CRITICAL_SECTION's memory holds a pointer to the mutex. */
void InitializeCriticalSection(void *section)
{
	pthread_mutexattr_t attributes;
	pthread_mutex_t *mutex = malloc(sizeof(pthread_mutex_t));
	pthread_mutexattr_init(&attributes);
	pthread_mutexattr_settype(&attributes, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(mutex, &attributes);
	pthread_mutexattr_destroy(&attributes);
	*(pthread_mutex_t **)section = mutex;
}

void EnterCriticalSection(void *section)
{
	pthread_mutex_lock(*(pthread_mutex_t **)section);
}

void LeaveCriticalSection(void *section)
{
	pthread_mutex_unlock(*(pthread_mutex_t **)section);
}

void DeleteCriticalSection(void *section)
{
	pthread_mutex_t *mutex = *(pthread_mutex_t **)section;
	pthread_mutex_destroy(mutex);
	free(mutex);
	*(pthread_mutex_t **)section = NULL;
}

typedef struct
{
	uint32_t tag;
	int manualReset;
	int signaled;
	pthread_mutex_t mutex;
	pthread_cond_t condition;
} Event;

static Event *AsEvent(void *handle)
{
	Event *event = handle;
	return (event != NULL && event->tag == EVENT_TAG) ? event : NULL;
}

void *CreateEventW(void *attributes, int manualReset, int initialState, const uint16_t *name)
{
	pthread_condattr_t conditionAttributes;
	Event *event = calloc(1, sizeof(Event));
	(void)attributes;
	(void)name;
	if (event == NULL)
		return NULL;
	event->tag = EVENT_TAG;
	event->manualReset = manualReset != 0;
	event->signaled = initialState != 0;
	pthread_mutex_init(&event->mutex, NULL);
	pthread_condattr_init(&conditionAttributes);
	pthread_condattr_setclock(&conditionAttributes, CLOCK_MONOTONIC);
	pthread_cond_init(&event->condition, &conditionAttributes);
	pthread_condattr_destroy(&conditionAttributes);
	return event;
}

int SetEvent(void *handle)
{
	Event *event = AsEvent(handle);
	if (event == NULL)
		return 0;
	pthread_mutex_lock(&event->mutex);
	event->signaled = 1;
	if (event->manualReset)
		pthread_cond_broadcast(&event->condition);
	else
		pthread_cond_signal(&event->condition);
	pthread_mutex_unlock(&event->mutex);
	return 1;
}

int ResetEvent(void *handle)
{
	Event *event = AsEvent(handle);
	if (event == NULL)
		return 0;
	pthread_mutex_lock(&event->mutex);
	event->signaled = 0;
	pthread_mutex_unlock(&event->mutex);
	return 1;
}

/* An auto-reset event is reset by the wait that it releases. */
uint32_t WaitForSingleObject(void *handle, uint32_t milliseconds)
{
	struct timespec deadline;
	int result = 0;
	Event *event = AsEvent(handle);
	if (event == NULL)
		return WAIT_FAILED;
	clock_gettime(CLOCK_MONOTONIC, &deadline);
	deadline.tv_sec += milliseconds / 1000;
	deadline.tv_nsec += (long)(milliseconds % 1000) * 1000000L;
	if (deadline.tv_nsec >= 1000000000L)
	{
		deadline.tv_sec += 1;
		deadline.tv_nsec -= 1000000000L;
	}
	pthread_mutex_lock(&event->mutex);
	while (!event->signaled && result != ETIMEDOUT)
	{
		if (milliseconds == INFINITE)
			pthread_cond_wait(&event->condition, &event->mutex);
		else
			result = pthread_cond_timedwait(&event->condition, &event->mutex, &deadline);
	}
	result = event->signaled;
	if (result && !event->manualReset)
		event->signaled = 0;
	pthread_mutex_unlock(&event->mutex);
	return result ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
}

/* Only events are handles here. */
int CloseHandle(void *handle)
{
	Event *event = AsEvent(handle);
	if (event == NULL)
		return 0;
	event->tag = 0;
	pthread_cond_destroy(&event->condition);
	pthread_mutex_destroy(&event->mutex);
	free(event);
	return 1;
}

void Sleep(uint32_t milliseconds)
{
	struct timespec duration;
	if (milliseconds == 0)
	{
		sched_yield();
		return;
	}
	duration.tv_sec = milliseconds / 1000;
	duration.tv_nsec = (long)(milliseconds % 1000) * 1000000L;
	while (nanosleep(&duration, &duration) != 0 && errno == EINTR)
		;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
	*frequency = 1000000000LL;
	return 1;
}

int QueryPerformanceCounter(int64_t *count)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	*count = (int64_t)now.tv_sec * 1000000000LL + now.tv_nsec;
	return 1;
}
