/* Stand-in for Windows' kernel32 on Linux: the three functions ECMain imports, done with libdl.
   Preloaded into Mono (LD_PRELOAD) so that its calls to kernel32.dll find them in the process. */
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

/* Handle for a PE image that dlopen can't load (e.g. an IL-only .NET assembly): it has no native exports. */
static char pe_image;

void *LoadLibrary(const char *path)
{
    void *h = dlopen(path, RTLD_NOW);
    if (h)
        return h;
    char magic[2] = {0};
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    size_t n = fread(magic, 1, 2, f);
    fclose(f);
    return n == 2 && memcmp(magic, "MZ", 2) == 0 ? &pe_image : NULL;
}

void *GetProcAddress(void *h, const char *name)
{
    return h == &pe_image ? NULL : dlsym(h, name);
}

int FreeLibrary(void *h)
{
    return h == &pe_image || dlclose(h) == 0;
}
