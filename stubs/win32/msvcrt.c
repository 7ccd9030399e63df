/*
 * Stand-in for msvcrt.dll's fgetwc, fputwc, fgetws and fputws on a binary stream, where a wide
 * character is two bytes (UTF-16, little-endian). Mono maps msvcrt.dll to the C library, whose
 * wide characters go by the locale; BradeNor.dll.config points these functions here instead
 * (os="!windows").
 * Built into libwin32stub.so with the other C files of stubs/win32.
 */
#include <stdint.h>
#include <stdio.h>

/* Reads one character; WEOF (0xFFFF) at the end. */
uint16_t msvcrt_fgetwc(FILE *stream)
{
	int low = fgetc(stream);
	int high = low == EOF ? EOF : fgetc(stream);
	return high == EOF ? 0xFFFF : (uint16_t)(low | (high << 8));
}

/* Writes one character; returns it, or WEOF (0xFFFF) on error. */
uint16_t msvcrt_fputwc(int character, FILE *stream)
{
	if (fputc(character & 0xFF, stream) == EOF || fputc((character >> 8) & 0xFF, stream) == EOF)
		return 0xFFFF;
	return (uint16_t)character;
}

/* Reads up to count - 1 characters, stopping after a newline; NULL if nothing was read. */
uint16_t *msvcrt_fgetws(uint16_t *buffer, int count, FILE *stream)
{
	int length = 0;
	while (length < count - 1)
	{
		int low = fgetc(stream);
		int high = low == EOF ? EOF : fgetc(stream);
		if (high == EOF)
			break;
		buffer[length++] = (uint16_t)(low | (high << 8));
		if (buffer[length - 1] == '\n')
			break;
	}
	if (length == 0)
		return NULL;
	buffer[length] = 0;
	return buffer;
}

/* Writes the characters before the terminating zero; 0 on success, -1 on error. */
int msvcrt_fputws(const uint16_t *text, FILE *stream)
{
	for (; *text != 0; text++)
	{
		if (fputc(*text & 0xFF, stream) == EOF || fputc(*text >> 8, stream) == EOF)
			return -1;
	}
	return 0;
}
