/* Stand-in for Windows' kernel32.dll: the two calls LorraRia.DllHelper makes to find the folder of
 * l_sdk.dll. A loaded library is found by name (its soname) and its path read from the link map. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <link.h>
#include <string.h>

void *GetModuleHandle(const char *name)
{
    return dlopen(name, RTLD_LAZY | RTLD_NOLOAD);
}

int GetModuleFileName(void *module, char *filename, int size)
{
    struct link_map *map;
    if (!module || size <= 0 || dlinfo(module, RTLD_DI_LINKMAP, &map) != 0) return 0;
    int len = (int)strlen(map->l_name);
    if (len >= size) len = size - 1;
    memcpy(filename, map->l_name, len);
    filename[len] = 0;
    return len;
}
