/*
 * Stand-in for the few Windows API functions (kernel32, user32) that TelveBex calls through
 * P/Invoke, which do not exist outside Windows. Mono maps the add-in's kernel32/user32 imports
 * to this library (TelveBex.dll.config). There are no Win32 windows here, so the window calls
 * find no window.
 */
#include <stdlib.h>
#include <string.h>
#include <sys/utsname.h>

/* OSVERSIONINFO as the add-in declares it (CharSet.Auto is ANSI under Mono). */
typedef struct
{
	int dwOSVersionInfoSize;
	int dwMajorVersion;
	int dwMinorVersion;
	int dwBuildNumber;
	int dwPlatformId;
	char szCSDVersion[128];
} OSVERSIONINFO;

/* The running kernel's version; it has no service pack. */
short GetVersionEx(OSVERSIONINFO *info)
{
	struct utsname name;
	char *dot;

	if (info == NULL || uname(&name) != 0)
		return 0;
	info->dwMajorVersion = atoi(name.release);
	dot = strchr(name.release, '.');
	info->dwMinorVersion = dot == NULL ? 0 : atoi(dot + 1);
	info->dwBuildNumber = 0;
	info->dwPlatformId = 0;
	info->szCSDVersion[0] = '\0';
	return 1;
}

/* No window answers a message, and no window has a style. */
int SendMessageA(int hwnd, int msg, int wParam, void *lParam)
{
	return 0;
}

int GetWindowLongA(int hwnd, int index)
{
	return 0;
}

int SetWindowLongA(int hwnd, int index, int newLong)
{
	return 0;
}
