/*
 * Stand-in for kernel32.dll's CloseHandle, as NXImpersonatorManager calls it on the tokens that the
 * advapi32 stand-in (advapi32.c) hands out. Such a token is a uid and holds nothing to release.
 */
#include <stdint.h>

int CloseHandle(intptr_t handle)
{
	(void)handle;
	return 1;
}
