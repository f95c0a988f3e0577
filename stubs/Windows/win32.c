/* Stand-in for the Windows DLLs the project calls (kernel32, user32, gdi32, ole32, advapi32,
 * comctl32, and the product's TPSvc.dll), mapped in by the Mono configuration (dllmap.xml). Windows itself is the host that
 * isn't here: memory handles are plain pointers, there is no window manager behind user32, gdi32
 * answers for a 96 DPI screen, and COM class creation and service configuration are handed to
 * managed callbacks (Win32.cs) that the console and the tests register. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/syscall.h>

typedef int32_t HRESULT;
typedef uint16_t WCHAR;

/* kernel32: an HGLOBAL here is the memory itself. */
void *GlobalLock(void *mem) { return mem; }
int GlobalUnlock(void *mem) { return 1; }
uint32_t GetCurrentThreadId(void) { return (uint32_t)syscall(SYS_gettid); }

/* user32 and gdi32: no window manager answers; the desktop has a 96 DPI device context. */
intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }
void *GetDesktopWindow(void) { return (void *)1; }
void *GetWindowDC(void *hwnd) { return (void *)1; }
int ReleaseDC(void *hwnd, void *hdc) { return 1; }
void *GetStockObject(int object) { return 0; }
int GetDeviceCaps(void *hdc, int index) { return index == 88 || index == 90 ? 96 : 0; }

/* comctl32 */
void InitCommonControls(void) { }

/* ole32: classes come from the registered managed factory. */
typedef HRESULT (*com_factory)(const void *clsid, const void *iid, void **object);
static com_factory factory;
void DalroToRegisterComFactory(com_factory callback) { factory = callback; }

HRESULT CoCreateInstance(const void *clsid, void *outer, uint32_t context, const void *iid, void **object)
{
	*object = 0;
	return factory ? factory(clsid, iid, object) : (HRESULT)0x80040154; /* REGDB_E_CLASSNOTREG */
}

typedef struct { uint32_t tymed; void *handle; void *release; } STGMEDIUM;
void ReleaseStgMedium(STGMEDIUM *medium)
{
	if (medium->tymed == 1 /* TYMED_HGLOBAL */ && medium->handle)
		free(medium->handle);
	medium->handle = 0;
}

/* advapi32: a handle remembers the machine and the service; the start mode goes to the managed
 * service table. */
typedef int (*start_mode_setter)(const WCHAR *machine, const WCHAR *service, uint32_t start);
static start_mode_setter set_start_mode;
void DalroToRegisterStartModeSetter(start_mode_setter callback) { set_start_mode = callback; }

typedef struct { WCHAR machine[256]; WCHAR service[256]; } SC_HANDLE_DATA;

static void copy_wide(WCHAR *target, const WCHAR *source)
{
	int i = 0;
	for (; source && source[i] && i < 255; i++)
		target[i] = source[i];
	target[i] = 0;
}

void *OpenSCManagerW(const WCHAR *machine, const WCHAR *database, uint32_t access)
{
	SC_HANDLE_DATA *handle = calloc(1, sizeof(SC_HANDLE_DATA));
	copy_wide(handle->machine, machine);
	return handle;
}

void *OpenServiceW(SC_HANDLE_DATA *manager, const WCHAR *name, uint32_t access)
{
	SC_HANDLE_DATA *handle;
	if (!manager)
		return 0;
	handle = calloc(1, sizeof(SC_HANDLE_DATA));
	memcpy(handle->machine, manager->machine, sizeof(handle->machine));
	copy_wide(handle->service, name);
	return handle;
}

int ChangeServiceConfigW(SC_HANDLE_DATA *service, uint32_t type, uint32_t start, uint32_t error_control,
	const WCHAR *binary, const WCHAR *group, uint32_t *tag, const WCHAR *dependencies,
	const WCHAR *user, const WCHAR *password, const WCHAR *display_name)
{
	if (!service || !set_start_mode)
		return 0;
	return start == 0xFFFFFFFF /* SERVICE_NO_CHANGE */ ? 1 : set_start_mode(service->machine, service->service, start);
}

/* TPSvc.dll (interface version 38): the database file of older versions, kept as the UTF-16 text
 * it is given. Paths are taken as ASCII. */
int TPADLLGetVersion(void) { return 38; }

static FILE *open_narrow(const WCHAR *path, const char *mode)
{
	char narrow[4096];
	int i = 0;
	for (; path && path[i] && i < 4095; i++)
		narrow[i] = (char)path[i];
	narrow[i] = 0;
	return fopen(narrow, mode);
}

int TPADLLReadDatabase(WCHAR *buffer, int *len, const WCHAR *path)
{
	FILE *file = open_narrow(path, "rb");
	long chars;
	if (!file)
		return 2; /* ERROR_FILE_NOT_FOUND */
	fseek(file, 0, SEEK_END);
	chars = ftell(file) / 2;
	fseek(file, 0, SEEK_SET);
	if (!buffer)
		*len = (int)chars + 1;
	else
	{
		if (chars > *len - 1)
			chars = *len - 1;
		chars = (long)fread(buffer, 2, chars, file);
		buffer[chars] = 0;
	}
	fclose(file);
	return 0;
}

int TPADLLWriteDatabase(const WCHAR *data, const WCHAR *path)
{
	FILE *file = open_narrow(path, "wb");
	size_t chars = 0;
	if (!file)
		return 3; /* ERROR_PATH_NOT_FOUND */
	while (data && data[chars])
		chars++;
	fwrite(data, 2, chars, file);
	fclose(file);
	return 0;
}

/* libX11, for Mono's X11 driver (not Windows): after a scroll (XCopyArea) the driver waits with
 * XIfEvent for the window's NoExpose or GraphicsExpose event. Here every snap-in thread reads the
 * display's events, so another thread may take that event first and the wait would never end: it
 * ends after 200 ms with a NoExpose event. */
typedef int (*x_predicate)(void *display, void *event, void *arg);
void DalroToXIfEvent(void *display, long *event, x_predicate predicate, void *arg)
{
	static int (*check)(void *, void *, x_predicate, void *);
	if (!check)
		check = (int (*)(void *, void *, x_predicate, void *))dlsym(dlopen("libX11.so.6", RTLD_LAZY), "XCheckIfEvent");
	for (int waited = 0; waited < 200; waited++, usleep(1000))
		if (check(display, event, predicate, arg))
			return;
	memset(event, 0, 24 * sizeof(long));
	*(int *)event = 14; /* NoExpose */
}
