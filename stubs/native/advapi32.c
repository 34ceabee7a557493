/*
 * Stand-in for the advapi32.dll logon functions that NXImpersonatorManager calls: LogonUserA,
 * DuplicateToken and RevertToSelf.
 * A user of this machine (getpwnam) logs on and its uid is the token; an unknown user fails.
 * The password and the domain are not checked. Mono's WindowsIdentity(IntPtr) takes that uid and its
 * Impersonate() switches the effective user; RevertToSelf gives the process its real uid back.
 */
#define _GNU_SOURCE
#include <pwd.h>
#include <stdint.h>
#include <unistd.h>

int LogonUserA(const char *user, const char *domain, const char *password, int type, int provider, intptr_t *token)
{
	struct passwd *pw;

	(void)domain; (void)password; (void)type; (void)provider;
	if (user == NULL || token == NULL)
		return 0;
	pw = getpwnam(user);
	if (pw == NULL)
		return 0;
	*token = (intptr_t)pw->pw_uid;
	return 1;
}

int DuplicateToken(intptr_t token, int level, intptr_t *newToken)
{
	(void)level;
	if (newToken == NULL || getpwuid((uid_t)token) == NULL)
		return 0;
	*newToken = token;
	return 1;
}

int RevertToSelf(void)
{
	return seteuid(getuid()) == 0;
}
