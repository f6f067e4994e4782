/*
 * Stand-in for the companion program Talsatec Ideas: it reports the hand-off folder it was given
 * (backslashes read as slashes) and the files in it, on standard output and in TalsatecIdeas.log
 * beside itself.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <unistd.h>

static int by_name(const struct dirent **a, const struct dirent **b)
{
    return strcmp((*a)->d_name, (*b)->d_name);
}

int main(int argc, char **argv)
{
    char self[4096], *c, *folder;
    struct dirent **files;
    int n, i, len;
    FILE *log;

    if (argc < 2) return 1;
    folder = strdup(argv[1]);
    for (c = folder; *c; c++)
        if (*c == '\\') *c = '/';
    len = readlink("/proc/self/exe", self, sizeof(self) - 20);
    self[len > 0 ? len : 0] = 0;
    c = strrchr(self, '/');
    strcpy(c ? c + 1 : self, "TalsatecIdeas.log");
    log = fopen(self, "a");

    n = scandir(folder, &files, NULL, by_name);
    printf("Talsatec Ideas opened %s\n", folder);
    if (log) fprintf(log, "Talsatec Ideas opened %s\n", folder);
    for (i = 0; i < n; i++) {
        if (files[i]->d_name[0] != '.') {
            printf("  %s\n", files[i]->d_name);
            if (log) fprintf(log, "  %s\n", files[i]->d_name);
        }
        free(files[i]);
    }
    if (log) fclose(log);
    return n < 0;
}
