/* Stand-in for the Windows DLL kernel32.dll, used so that the program's
   P/Invokes run under Mono on Linux. Only GetModuleHandle is covered. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <link.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef struct {
	char names[3][300];
	const char *found;
} Search;

/* Stops at a loaded object whose file name is one of the names sought. */
static int match(struct dl_phdr_info *info, size_t size, void *data)
{
	Search *s = data;
	const char *base = strrchr(info->dlpi_name, '/');
	int i;

	base = base ? base + 1 : info->dlpi_name;
	for (i = 0; i < 3 && *base; i++)
		if (!strcasecmp(base, s->names[i])) {
			s->found = info->dlpi_name;
			return 1;
		}
	return 0;
}

/* The handle of a module already loaded: the program itself for NULL, else
   the library of that file name, as given or as a Linux library
   ("user32.dll": user32.dll, user32.so, libuser32.so); 0 if none is loaded.
   Nothing is loaded and no reference is kept. */
intptr_t GetModuleHandle(const char *name)
{
	Search s = { .found = NULL };
	char base[256];
	void *h = NULL;
	size_t n;

	if (!name)
		return (intptr_t)dlopen(NULL, RTLD_LAZY);
	if ((n = strlen(name)) >= sizeof base || !n)
		return 0;
	strcpy(base, name);
	if (n > 4 && (!strcasecmp(base + n - 4, ".dll") || !strcasecmp(base + n - 4, ".exe")))
		base[n - 4] = 0;
	snprintf(s.names[0], sizeof s.names[0], "%s", name);
	snprintf(s.names[1], sizeof s.names[1], "%s.so", base);
	snprintf(s.names[2], sizeof s.names[2], "lib%s.so", base);
	if (dl_iterate_phdr(match, &s) && (h = dlopen(s.found, RTLD_LAZY | RTLD_NOLOAD)))
		dlclose(h);
	return (intptr_t)h;
}
