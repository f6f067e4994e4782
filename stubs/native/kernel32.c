/*
 * Stand-in for the parts of Windows' kernel32.dll that ElvoFen calls: the private profile (INI
 * file) functions, reading and writing real files, and GetVolumeInformation, which gives the
 * serial number of the file system holding a path. Paths may use backslashes.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <sys/statvfs.h>

static char *unix_path(const char *path)
{
    char *p = strdup(path ? path : ""), *c;
    for (c = p; *c; c++)
        if (*c == '\\') *c = '/';
    return p;
}

/* Reads the whole file; *len gets its size. A missing file reads as empty. */
static char *read_all(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    char *buf;
    long size = 0;
    if (f) { fseek(f, 0, SEEK_END); size = ftell(f); fseek(f, 0, SEEK_SET); }
    buf = malloc(size + 1);
    *len = f ? fread(buf, 1, size, f) : 0;
    buf[*len] = 0;
    if (f) fclose(f);
    return buf;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Splits a line into "[section]" or "key=value"; returns 1 for a section, 2 for a key, 0 else. */
static int parse_line(char *line, char **name, char **value)
{
    char *t = trim(line), *eq;
    if (*t == '[') {
        char *close = strchr(t, ']');
        if (!close) return 0;
        *close = 0;
        *name = trim(t + 1);
        return 1;
    }
    if (*t == ';' || *t == '#' || !(eq = strchr(t, '='))) return 0;
    *eq = 0;
    *name = trim(t);
    *value = trim(eq + 1);
    return 2;
}

unsigned int GetPrivateProfileString(const char *section, const char *key, const char *def,
                                     char *ret, unsigned int size, const char *file)
{
    char *path = unix_path(file), *text, *line, *save = NULL, *name, *value;
    const char *found = def ? def : "";
    size_t len;
    int in_section = 0, kind;
    unsigned int n;

    text = read_all(path, &len);
    for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save)) {
        kind = parse_line(line, &name, &value);
        if (kind == 1)
            in_section = section && strcasecmp(name, section) == 0;
        else if (kind == 2 && in_section && key && strcasecmp(name, key) == 0) {
            found = value;
            break;
        }
    }
    n = 0;
    if (size > 0) {
        n = strlen(found);
        if (n > size - 1) n = size - 1;
        memcpy(ret, found, n);
        ret[n] = 0;
    }
    free(text);
    free(path);
    return n;
}

/* Writes key=value into section, creating the file, the section or the key as needed. A null
 * value removes the key and a null key removes the whole section. */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    char *path = unix_path(file), *text, *end, *line, *next, *copy, *name, *val;
    size_t len;
    int in_section = 0, section_seen = 0, written = 0, kind;
    FILE *out;

    if (!section) { free(path); return 0; }
    text = read_all(path, &len);
    end = text + len;
    out = fopen(path, "wb");
    if (!out) { free(text); free(path); return 0; }

    for (line = text; line < end; line = next) {
        next = line + strcspn(line, "\n");
        if (*next) *next++ = 0;
        if (*line && line[strlen(line) - 1] == '\r') line[strlen(line) - 1] = 0;
        copy = strdup(line);
        kind = parse_line(copy, &name, &val);
        if (kind == 1) {
            if (in_section && !written && key && value) { fprintf(out, "%s=%s\r\n", key, value); written = 1; }
            in_section = strcasecmp(name, section) == 0;
            section_seen |= in_section;
        }
        if (in_section && (!key || (kind == 2 && strcasecmp(name, key) == 0))) {
            if (key && value && !written) { fprintf(out, "%s=%s\r\n", key, value); written = 1; }
            free(copy);
            continue;
        }
        fprintf(out, "%s\r\n", line);
        free(copy);
    }
    if (key && value && !written) {
        if (!section_seen) fprintf(out, "[%s]\r\n", section);
        fprintf(out, "%s=%s\r\n", key, value);
    }
    fclose(out);
    free(text);
    free(path);
    return 1;
}

int GetVolumeInformation(const char *root, char *volumeName, int volumeNameSize, unsigned int *serial,
                         unsigned int *maxComponent, unsigned int *flags, char *fsName, int fsNameSize)
{
    char *path = unix_path(root);
    struct statvfs st;
    int ok = statvfs(*path ? path : "/", &st) == 0;
    free(path);
    if (!ok) return 0;
    if (volumeNameSize > 0) volumeName[0] = 0;
    if (fsNameSize > 0) fsName[0] = 0;
    *serial = (unsigned int)st.f_fsid;
    *maxComponent = st.f_namemax;
    *flags = 1 | 2; /* case-sensitive search, case-preserved names */
    return 1;
}
