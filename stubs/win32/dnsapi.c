/*
 * Stand-in for dnsapi.dll's DnsQuery_A and DnsRecordListFree, so the library's DNS lookup
 * (DnsQuery_W.PerformDnsQuery) runs under Mono on Linux. It is built with the other C files of
 * stubs/win32 into libwin32stub.so, which BradeNor.dll.config maps dnsapi.dll to with
 * os="!windows". Only A records are answered, resolved with getaddrinfo, so the hosts file
 * counts whatever the query options say. The records are laid out as the library's record views
 * read them: the 32-bit DNS_RECORD (next record at 0, name at 4, type at 8, data length at 10,
 * flags at 12, TTL at 16, reserved at 20, the address at 24) with 4-byte pointers and a narrow
 * name, so the whole list, name included, is one mapping placed below 2 GB.
 */
#define _GNU_SOURCE
#include <netdb.h>
#include <stdint.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/socket.h>
#include <netinet/in.h>

#define DNS_TYPE_A 1
#define RECORD_SIZE 28
#define HEADER_SIZE 8
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INVALID_NAME 123
#define ERROR_OUTOFMEMORY 14
#define DNS_ERROR_RCODE_SERVER_FAILURE 9002
#define DNS_ERROR_RCODE_NAME_ERROR 9003
#define DNS_ERROR_RCODE_NOT_IMPLEMENTED 9004
#define DNS_INFO_NO_RECORDS 9501
/* Flags: answer section, ANSI names. */
#define RECORD_FLAGS (1 | (3 << 3))

#ifdef MAP_32BIT
#define LOW_MAPPING MAP_32BIT
#else
#define LOW_MAPPING 0
#endif

static void Put16(uint8_t *at, uint16_t value)
{
	memcpy(at, &value, sizeof value);
}

static void Put32(uint8_t *at, uint32_t value)
{
	memcpy(at, &value, sizeof value);
}

/* The mapping starts with its own size; the records follow at HEADER_SIZE. */
int32_t DnsQuery_A(const char *name, uint16_t type, uint32_t options, void *extra, void **results, void *reserved)
{
	struct addrinfo hints, *found, *entry;
	size_t length = 0, size, count = 0, i;
	uint8_t *block, *record;
	int status;
	(void)options;
	(void)extra;
	(void)reserved;
	if (name == NULL || results == NULL)
		return ERROR_INVALID_PARAMETER;
	*results = NULL;
	length = strlen(name);
	if (length >= 256)
		return ERROR_INVALID_NAME;
	if (type != DNS_TYPE_A)
		return DNS_ERROR_RCODE_NOT_IMPLEMENTED;
	memset(&hints, 0, sizeof hints);
	hints.ai_family = AF_INET;
	hints.ai_socktype = SOCK_STREAM;
	status = getaddrinfo(name, NULL, &hints, &found);
	if (status == EAI_NONAME)
		return DNS_ERROR_RCODE_NAME_ERROR;
	if (status == EAI_NODATA)
		return DNS_INFO_NO_RECORDS;
	if (status != 0)
		return DNS_ERROR_RCODE_SERVER_FAILURE;
	for (entry = found; entry != NULL; entry = entry->ai_next)
		count++;
	size = HEADER_SIZE + count * RECORD_SIZE + length + 1;
	block = mmap(NULL, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | LOW_MAPPING, -1, 0);
	if (block != MAP_FAILED && (uintptr_t)block + size > 0x80000000u)
	{
		munmap(block, size);
		block = MAP_FAILED;
	}
	if (block == MAP_FAILED)
	{
		freeaddrinfo(found);
		return ERROR_OUTOFMEMORY;
	}
	Put32(block, (uint32_t)size);
	memcpy(block + HEADER_SIZE + count * RECORD_SIZE, name, length + 1);
	for (entry = found, i = 0; entry != NULL; entry = entry->ai_next, i++)
	{
		record = block + HEADER_SIZE + i * RECORD_SIZE;
		Put32(record, entry->ai_next != NULL ? (uint32_t)(uintptr_t)(record + RECORD_SIZE) : 0);
		Put32(record + 4, (uint32_t)(uintptr_t)(block + HEADER_SIZE + count * RECORD_SIZE));
		Put16(record + 8, DNS_TYPE_A);
		Put16(record + 10, 4);
		Put32(record + 12, RECORD_FLAGS);
		Put32(record + 16, 0);
		Put32(record + 20, 0);
		/* The address in network order, as IP4_ADDRESS holds it. */
		memcpy(record + 24, &((struct sockaddr_in *)entry->ai_addr)->sin_addr, 4);
	}
	freeaddrinfo(found);
	*results = block + HEADER_SIZE;
	return 0;
}

/* Frees the whole list, whatever the free type. */
void DnsRecordListFree(void *recordList, int freeType)
{
	uint8_t *block;
	uint32_t size;
	(void)freeType;
	if (recordList == NULL)
		return;
	block = (uint8_t *)recordList - HEADER_SIZE;
	memcpy(&size, block, sizeof size);
	munmap(block, size);
}
