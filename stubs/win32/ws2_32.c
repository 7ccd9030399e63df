/*
 * Stand-in for the ws2_32.dll (Winsock 2) functions that the library's sockets client calls
 * (Win32Socket), so it runs under Mono on Linux. It is built with the other C files of
 * stubs/win32 into libwin32stub.so, which BradeNor.dll.config maps ws2_32.dll to with
 * os="!windows"; the functions whose names libc also has are exported as ws2_socket, ws2_bind
 * and so on, and the config maps those names. Sockets are POSIX sockets, the descriptor serving
 * as the 32-bit SOCKET handle; Winsock's flags, ioctl command, fd_set, option numbers and error
 * codes are translated. sockaddr and sockaddr_in are laid out alike on both. htons, htonl, ntohs
 * and ntohl are libc's own.
 */
#include <errno.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <stdint.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <unistd.h>

#define INVALID_SOCKET 0xFFFFFFFFu
#define SOCKET_ERROR (-1)
#define WS_MSG_WAITALL 0x8
#define WS_FIONREAD 0x4004667F
#define WS_FD_SETSIZE 64
#define WS_SOL_SOCKET 0xFFFF
#define WS_SO_LINGER 0x0080
#define WS_SO_DONTLINGER (~WS_SO_LINGER)
#define WSAEINVAL 10022
#define WSANOTINITIALISED 10093

typedef uint32_t SOCKET;

/* Winsock's fd_set: a count, then that many handles. */
typedef struct
{
	uint32_t fd_count;
	SOCKET fd_array[WS_FD_SETSIZE];
} WsFdSet;

/* Winsock's timeval: two 32-bit longs. */
typedef struct
{
	int32_t tv_sec;
	int32_t tv_usec;
} WsTimeval;

/* WSADATA up to the fields that 32- and 64-bit Windows lay out alike. */
typedef struct
{
	uint16_t wVersion;
	uint16_t wHighVersion;
	char szDescription[257];
	char szSystemStatus[129];
} WsData;

static __thread int lastError;
static int startups;

/* errno values and the Winsock codes (WSAE...) that stand for them. */
static const int errorCodes[][2] = {
	{ EINTR, 10004 }, { EBADF, 10009 }, { EACCES, 10013 }, { EFAULT, 10014 },
	{ EINVAL, 10022 }, { EMFILE, 10024 }, { EAGAIN, 10035 }, { EINPROGRESS, 10036 },
	{ EALREADY, 10037 }, { ENOTSOCK, 10038 }, { EMSGSIZE, 10040 }, { EPROTONOSUPPORT, 10043 },
	{ ENOPROTOOPT, 10042 }, { EOPNOTSUPP, 10045 }, { EAFNOSUPPORT, 10047 }, { EADDRINUSE, 10048 },
	{ EADDRNOTAVAIL, 10049 }, { ENETDOWN, 10050 }, { ENETUNREACH, 10051 },
	{ ECONNABORTED, 10053 }, { ECONNRESET, 10054 }, { ENOBUFS, 10055 }, { EISCONN, 10056 },
	{ ENOTCONN, 10057 }, { EPIPE, 10058 }, { ETIMEDOUT, 10060 }, { ECONNREFUSED, 10061 },
	{ EHOSTUNREACH, 10065 }
};

/*
 * Winsock's level and option numbers of the options that SocketOptionFactory offers, and Linux's
 * for them. The Tcp-level 2 (BsdUrgent), Udp-level 20 (ChecksumCoverage) and IP-level 0x40
 * (UseLoopback) have none.
 */
static const int optionCodes[][4] = {
	{ WS_SOL_SOCKET, 0x0001, SOL_SOCKET, SO_DEBUG }, { WS_SOL_SOCKET, 0x0002, SOL_SOCKET, SO_ACCEPTCONN },
	{ WS_SOL_SOCKET, 0x0004, SOL_SOCKET, SO_REUSEADDR }, { WS_SOL_SOCKET, 0x0008, SOL_SOCKET, SO_KEEPALIVE },
	{ WS_SOL_SOCKET, 0x0010, SOL_SOCKET, SO_DONTROUTE }, { WS_SOL_SOCKET, 0x0020, SOL_SOCKET, SO_BROADCAST },
	{ WS_SOL_SOCKET, WS_SO_LINGER, SOL_SOCKET, SO_LINGER },
	{ WS_SOL_SOCKET, WS_SO_DONTLINGER, SOL_SOCKET, SO_LINGER },
	{ WS_SOL_SOCKET, 0x1001, SOL_SOCKET, SO_SNDBUF }, { WS_SOL_SOCKET, 0x1002, SOL_SOCKET, SO_RCVBUF },
	{ WS_SOL_SOCKET, 0x1007, SOL_SOCKET, SO_ERROR }, { WS_SOL_SOCKET, 0x1008, SOL_SOCKET, SO_TYPE },
	{ IPPROTO_IP, 1, IPPROTO_IP, IP_OPTIONS }, { IPPROTO_IP, 2, IPPROTO_IP, IP_HDRINCL },
	{ IPPROTO_IP, 3, IPPROTO_IP, IP_TOS }, { IPPROTO_IP, 4, IPPROTO_IP, IP_TTL },
	{ IPPROTO_IP, 10, IPPROTO_IP, IP_MULTICAST_TTL }, { IPPROTO_IP, 11, IPPROTO_IP, IP_MULTICAST_LOOP },
	{ IPPROTO_TCP, 1, IPPROTO_TCP, TCP_NODELAY }, { IPPROTO_UDP, 1, SOL_SOCKET, SO_NO_CHECK }
};

/* Records errno as the thread's Winsock error and gives SOCKET_ERROR. */
static int Fail(void)
{
	size_t i;
	lastError = WSAEINVAL;
	for (i = 0; i < sizeof errorCodes / sizeof errorCodes[0]; i++)
		if (errorCodes[i][0] == errno)
			lastError = errorCodes[i][1];
	return SOCKET_ERROR;
}

int WSAStartup(uint16_t versionRequested, WsData *data)
{
	(void)versionRequested;
	memset(data, 0, sizeof *data);
	data->wVersion = 0x0202;
	data->wHighVersion = 0x0202;
	strcpy(data->szDescription, "WinSock 2.0 over POSIX sockets");
	strcpy(data->szSystemStatus, "Running");
	__sync_fetch_and_add(&startups, 1);
	return 0;
}

int WSACleanup(void)
{
	int count = startups;
	while (count > 0 && !__sync_bool_compare_and_swap(&startups, count, count - 1))
		count = startups;
	if (count > 0)
		return 0;
	lastError = WSANOTINITIALISED;
	return SOCKET_ERROR;
}

int WSAGetLastError(void)
{
	return lastError;
}

SOCKET ws2_socket(int af, int type, int protocol)
{
	int descriptor = socket(af, type, protocol);
	if (descriptor < 0)
	{
		Fail();
		return INVALID_SOCKET;
	}
	return (SOCKET)descriptor;
}

int ws2_bind(SOCKET s, const struct sockaddr *name, int nameLength)
{
	return bind((int)s, name, (socklen_t)nameLength) == 0 ? 0 : Fail();
}

int ws2_connect(SOCKET s, const struct sockaddr *name, int nameLength)
{
	return connect((int)s, name, (socklen_t)nameLength) == 0 ? 0 : Fail();
}

int ws2_listen(SOCKET s, int backlog)
{
	return listen((int)s, backlog) == 0 ? 0 : Fail();
}

/* A peer that has gone away gives an error, not SIGPIPE. */
int ws2_send(SOCKET s, const char *buffer, int length, int flags)
{
	ssize_t sent = send((int)s, buffer, (size_t)length, flags | MSG_NOSIGNAL);
	return sent < 0 ? Fail() : (int)sent;
}

/* MSG_OOB and MSG_PEEK have the same values on both; MSG_WAITALL does not. */
int ws2_recv(SOCKET s, char *buffer, int length, int flags)
{
	int posixFlags = (flags & ~WS_MSG_WAITALL) | ((flags & WS_MSG_WAITALL) ? MSG_WAITALL : 0);
	ssize_t received = recv((int)s, buffer, (size_t)length, posixFlags);
	return received < 0 ? Fail() : (int)received;
}

/* SD_RECEIVE, SD_SEND and SD_BOTH are SHUT_RD, SHUT_WR and SHUT_RDWR. */
int ws2_shutdown(SOCKET s, int how)
{
	return shutdown((int)s, how) == 0 ? 0 : Fail();
}

int closesocket(SOCKET s)
{
	return close((int)s) == 0 ? 0 : Fail();
}

/* Only FIONREAD, the count of bytes that recv can read without blocking. */
int ioctlsocket(SOCKET s, int32_t command, uint32_t *argument)
{
	int pending = 0;
	if (command != WS_FIONREAD)
	{
		lastError = WSAEINVAL;
		return SOCKET_ERROR;
	}
	if (ioctl((int)s, FIONREAD, &pending) != 0)
		return Fail();
	*argument = (uint32_t)pending;
	return 0;
}

/*
 * Winsock's linger is two 16-bit values, Linux's two ints; SO_DONTLINGER, which Linux lacks, sets
 * SO_LINGER off when true. Other values (BOOL, DWORD, bytes) are alike on both.
 */
int ws2_setsockopt(SOCKET s, int level, int name, const char *value, int length)
{
	struct linger linger;
	uint16_t wsLinger[2];
	int32_t dontLinger;
	size_t i;
	for (i = 0; i < sizeof optionCodes / sizeof optionCodes[0]; i++)
		if (optionCodes[i][0] == level && optionCodes[i][1] == name)
			break;
	if (i == sizeof optionCodes / sizeof optionCodes[0])
	{
		errno = ENOPROTOOPT;
		return Fail();
	}
	if (level == WS_SOL_SOCKET && (name == WS_SO_LINGER || name == WS_SO_DONTLINGER))
	{
		if (value == NULL || length < 4)
		{
			errno = EFAULT;
			return Fail();
		}
		memcpy(wsLinger, value, sizeof wsLinger);
		memcpy(&dontLinger, value, sizeof dontLinger);
		linger.l_onoff = name == WS_SO_LINGER ? wsLinger[0] != 0 : dontLinger == 0;
		linger.l_linger = name == WS_SO_LINGER ? wsLinger[1] : 0;
		value = (const char *)&linger;
		length = (int)sizeof linger;
	}
	return setsockopt((int)s, optionCodes[i][2], optionCodes[i][3], value, (socklen_t)length) == 0 ? 0 : Fail();
}

int ws2_getpeername(SOCKET s, struct sockaddr *name, int *nameLength)
{
	socklen_t length = (socklen_t)*nameLength;
	if (getpeername((int)s, name, &length) != 0)
		return Fail();
	*nameLength = (int)length;
	return 0;
}

int ws2_getsockname(SOCKET s, struct sockaddr *name, int *nameLength)
{
	socklen_t length = (socklen_t)*nameLength;
	if (getsockname((int)s, name, &length) != 0)
		return Fail();
	*nameLength = (int)length;
	return 0;
}

/*
 * select over poll: each set is cut down to its ready sockets, as Winsock does, and the count of
 * them all is returned. Readable covers a closed peer; the error set reports out-of-band data and
 * errors. A null timeout waits without end; nfds is ignored, as by Winsock.
 */
int ws2_select(int nfds, WsFdSet *readSet, WsFdSet *writeSet, WsFdSet *errorSet, const WsTimeval *timeOut)
{
	static const short watched[3] = { POLLIN, POLLOUT, POLLPRI };
	static const short ready[3] = { POLLIN | POLLHUP | POLLERR, POLLOUT | POLLERR | POLLHUP, POLLPRI | POLLERR };
	WsFdSet *sets[3] = { readSet, writeSet, errorSet };
	struct pollfd polled[3 * WS_FD_SETSIZE];
	int milliseconds = -1, count = 0, result, set;
	uint32_t i, kept;
	(void)nfds;
	for (set = 0; set < 3; set++)
		for (i = 0; sets[set] != NULL && i < sets[set]->fd_count && i < WS_FD_SETSIZE; i++)
		{
			polled[count].fd = (int)sets[set]->fd_array[i];
			polled[count].events = watched[set];
			polled[count++].revents = 0;
		}
	if (count == 0)
	{
		lastError = WSAEINVAL;
		return SOCKET_ERROR;
	}
	if (timeOut != NULL)
		milliseconds = timeOut->tv_sec * 1000 + (timeOut->tv_usec + 999) / 1000;
	do
		result = poll(polled, (nfds_t)count, milliseconds);
	while (result < 0 && errno == EINTR);
	if (result < 0)
		return Fail();
	count = 0;
	result = 0;
	for (set = 0; set < 3; set++)
	{
		for (i = 0, kept = 0; sets[set] != NULL && i < sets[set]->fd_count && i < WS_FD_SETSIZE; i++, count++)
		{
			if (polled[count].revents & POLLNVAL)
			{
				errno = ENOTSOCK;
				return Fail();
			}
			if (polled[count].revents & ready[set])
				sets[set]->fd_array[kept++] = sets[set]->fd_array[i];
		}
		if (sets[set] != NULL)
			sets[set]->fd_count = kept;
		result += (int)kept;
	}
	return result;
}
