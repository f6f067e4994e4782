/*
 * Stand-in for the Windows Installer queries in msi.dll that C_Export uses to find the companion
 * program. The installed products are listed in msi-products.txt beside this library, one a line:
 *   {UpgradeCode} {ProductCode} InstallLocation
 * where InstallLocation is the rest of the line and ends with a separator. Lines starting with #
 * are comments. No file, or no line, means nothing is installed.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define ERROR_SUCCESS 0
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608
#define INSTALLSTATE_UNKNOWN -1
#define INSTALLSTATE_DEFAULT 5

/* Finds the index-th line whose field (0 upgrade code, 1 product code) matches code; fills the
 * product code and install location. Returns 1 when found. */
static int lookup(int field, const char *code, int index, char *product, char *location)
{
    Dl_info info;
    char path[4096], line[4096], upgrade[128], *slash;
    int n;
    FILE *f;
    if (!dladdr((void *)lookup, &info) || !info.dli_fname) return 0;
    snprintf(path, sizeof(path) - 20, "%s", info.dli_fname);
    slash = strrchr(path, '/');
    strcpy(slash ? slash + 1 : path, "msi-products.txt");
    if (!(f = fopen(path, "r"))) return 0;
    while (fgets(line, sizeof(line), f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#' || sscanf(line, "%127s %127s %n", upgrade, product, &n) < 2) continue;
        if (strcasecmp(field == 0 ? upgrade : product, code) == 0 && index-- == 0) {
            strcpy(location, line + n);
            fclose(f);
            return 1;
        }
    }
    fclose(f);
    return 0;
}

unsigned int MsiEnumRelatedProducts(const char *upgradeCode, int reserved, int index, char *productCode)
{
    char product[128], location[4096];
    if (!upgradeCode || !lookup(0, upgradeCode, index, product, location)) return ERROR_NO_MORE_ITEMS;
    strcpy(productCode, product);
    return ERROR_SUCCESS;
}

int MsiQueryProductState(const char *product)
{
    char found[128], location[4096];
    return product && lookup(1, product, 0, found, location) ? INSTALLSTATE_DEFAULT : INSTALLSTATE_UNKNOWN;
}

/* Strings here are UTF-16, as the caller marshals them. */
static void narrow(const unsigned short *w, char *out, int size)
{
    int i = 0;
    while (w && w[i] && i < size - 1) { out[i] = (char)w[i]; i++; }
    out[i] = 0;
}

int MsiGetProductInfo(const unsigned short *product, const unsigned short *property, unsigned short *value, int *len)
{
    char code[128], name[128], found[128], location[4096];
    int n, i;
    narrow(product, code, sizeof(code));
    narrow(property, name, sizeof(name));
    if (!lookup(1, code, 0, found, location)) return ERROR_UNKNOWN_PRODUCT;
    if (strcmp(name, "InstallLocation") != 0) return ERROR_UNKNOWN_PROPERTY;
    n = strlen(location);
    if (n >= *len) { *len = n; return ERROR_MORE_DATA; }
    for (i = 0; i <= n; i++) value[i] = (unsigned char)location[i];
    *len = n;
    return ERROR_SUCCESS;
}
