/* Stand-in for winspool.drv, the Windows print spooler, for VelvaVel (004): the calls it makes to
 * find printers and read their queues. The printers are the lines (UTF-8) of the file
 * $DALROTO_STATE/printers (DALROTO_STATE defaults to ~/.dalroto); their queues are empty, as
 * printing itself is left to Windows. Errors are reported through errno, which .NET reads as the
 * last Win32 error. Built as libwinspool.drv.so and libwinspool.Drv.so, the names .NET probes for
 * the two spellings of the DllImports. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_PRINTER_NAME 1801
#define MAX_PRINTERS 64

static WCHAR names[MAX_PRINTERS][256];
static int count;

/* Reads the printer list (again on each call, so that changes show at once). */
static void load(void)
{
	char path[4096], line[1024];
	const char *state = getenv("DALROTO_STATE");
	FILE *file;
	count = 0;
	if (state && *state)
		snprintf(path, sizeof path, "%s/printers", state);
	else
		snprintf(path, sizeof path, "%s/.dalroto/printers", getenv("HOME") ? getenv("HOME") : ".");
	if (!(file = fopen(path, "r")))
		return;
	while (count < MAX_PRINTERS && fgets(line, sizeof line, file))
	{
		unsigned char *s = (unsigned char *)line;
		int n = 0;
		while (*s && *s != '\n' && *s != '\r' && n < 255)
		{
			uint32_t c = *s++;
			if (c >= 0xE0 && s[0] && s[1]) { c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F); s += 2; }
			else if (c >= 0xC0 && s[0]) { c = ((c & 0x1F) << 6) | (s[0] & 0x3F); s += 1; }
			names[count][n++] = (WCHAR)c;
		}
		names[count][n] = 0;
		if (n > 0)
			count++;
	}
	fclose(file);
}

static size_t wide_bytes(const WCHAR *s)
{
	size_t n = 0;
	while (s[n])
		n++;
	return (n + 1) * sizeof(WCHAR);
}

static int find(const WCHAR *name)
{
	int i;
	for (i = 0; name && i < count; i++)
		if (memcmp(names[i], name, wide_bytes(names[i])) == 0)
			return i;
	return -1;
}

int OpenPrinterW(const WCHAR *name, intptr_t *handle, void *defaults)
{
	int index;
	load();
	index = find(name);
	if (index < 0)
	{
		errno = ERROR_INVALID_PRINTER_NAME;
		return 0;
	}
	*handle = index + 1;
	return 1;
}

int ClosePrinter(intptr_t handle) { return 1; }

/* Level 4: { pPrinterName, pServerName, Attributes } per printer, the names after the array. */
int EnumPrintersW(uint32_t flags, const WCHAR *provider, uint32_t level, uint8_t *buffer, uint32_t size,
	uint32_t *needed, uint32_t *returned)
{
	const size_t entry = 2 * sizeof(void *) + 8;
	size_t total;
	uint8_t *strings;
	int i;
	load();
	total = count * entry;
	for (i = 0; i < count; i++)
		total += wide_bytes(names[i]);
	*needed = (uint32_t)total;
	*returned = 0;
	if (size < total)
	{
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	memset(buffer, 0, total);
	strings = buffer + count * entry;
	for (i = 0; i < count; i++)
	{
		memcpy(strings, names[i], wide_bytes(names[i]));
		*(uint8_t **)(buffer + i * entry) = strings;
		strings += wide_bytes(names[i]);
	}
	*returned = count;
	return 1;
}

/* Level 2: 13 pointers and 8 numbers; only the printer name is set, and cJobs is 0. */
int GetPrinterW(intptr_t handle, uint32_t level, uint8_t *buffer, uint32_t size, uint32_t *needed)
{
	const size_t entry = 13 * sizeof(void *) + 8 * 4;
	const WCHAR *name;
	load();
	if (handle < 1 || handle > count)
	{
		errno = ERROR_INVALID_PRINTER_NAME;
		return 0;
	}
	name = names[handle - 1];
	*needed = (uint32_t)(entry + wide_bytes(name));
	if (size < *needed)
	{
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	memset(buffer, 0, entry);
	memcpy(buffer + entry, name, wide_bytes(name));
	*(uint8_t **)(buffer + sizeof(void *)) = buffer + entry;
	return 1;
}

int EnumJobsW(intptr_t handle, uint32_t first, uint32_t number, uint32_t level, uint8_t *buffer, uint32_t size,
	uint32_t *needed, uint32_t *returned)
{
	*needed = 0;
	*returned = 0;
	return 1;
}
