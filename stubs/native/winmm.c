/*
 * Stand-in for the sound device behind Windows' winmm.dll mciSendString, for the waveaudio
 * commands ElvoFen sends: open (new, or a file), record, stop, save, play, status (mode, length)
 * and close, each on an alias. There is no sound device here: a recording is silence lasting as
 * long as the recording ran, saved as a real WAV file (11025 Hz, 8-bit, mono, MCI's default), and
 * playing reads a real WAV file and runs for its length without sound. Paths may use backslashes
 * and quotes.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>
#include <sys/time.h>

#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_FILE_NOT_FOUND 275
#define MCIERR_INVALID_FILE 296
#define RATE 11025
#define MAX_DEVICES 8

static struct device {
    char alias[64];
    int recording, playing;
    double started, length_ms; /* recorded or file length */
} devices[MAX_DEVICES];

static double now_ms(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return tv.tv_sec * 1000.0 + tv.tv_usec / 1000.0;
}

static struct device *find(const char *alias)
{
    int i;
    for (i = 0; i < MAX_DEVICES; i++)
        if (devices[i].alias[0] && strcasecmp(devices[i].alias, alias) == 0) return &devices[i];
    return NULL;
}

static struct device *create(const char *alias)
{
    struct device *dev = find(alias);
    int i;
    for (i = 0; !dev && i < MAX_DEVICES; i++)
        if (!devices[i].alias[0]) dev = &devices[i];
    if (!dev) return NULL;
    memset(dev, 0, sizeof(*dev));
    snprintf(dev->alias, sizeof(dev->alias), "%s", alias);
    return dev;
}

/* Takes the next word, or a quoted string, from *s. */
static char *word(char **s)
{
    char *start, *end;
    while (**s == ' ') (*s)++;
    if (!**s) return NULL;
    if (**s == '"') {
        start = ++*s;
        end = strchr(start, '"');
    } else {
        start = *s;
        end = strchr(start, ' ');
    }
    if (end) { *end = 0; *s = end + 1; } else *s = start + strlen(start);
    return start;
}

static void unix_path(char *p)
{
    for (; *p; p++)
        if (*p == '\\') *p = '/';
}

static void put32(unsigned char *b, uint32_t v) { b[0] = v; b[1] = v >> 8; b[2] = v >> 16; b[3] = v >> 24; }
static void put16(unsigned char *b, uint16_t v) { b[0] = v; b[1] = v >> 8; }
static uint32_t get32(const unsigned char *b) { return b[0] | b[1] << 8 | b[2] << 16 | (uint32_t)b[3] << 24; }

static int save_silence(const char *path, double ms)
{
    uint32_t samples = (uint32_t)(ms * RATE / 1000.0), i;
    unsigned char header[44];
    FILE *f = fopen(path, "wb");
    if (!f) return MCIERR_FILE_NOT_FOUND;
    memcpy(header, "RIFF", 4); put32(header + 4, 36 + samples); memcpy(header + 8, "WAVEfmt ", 8);
    put32(header + 16, 16); put16(header + 20, 1); put16(header + 22, 1); put32(header + 24, RATE);
    put32(header + 28, RATE); put16(header + 32, 1); put16(header + 34, 8);
    memcpy(header + 36, "data", 4); put32(header + 40, samples);
    fwrite(header, 1, 44, f);
    for (i = 0; i < samples; i++) fputc(0x80, f);
    fclose(f);
    return 0;
}

/* Reads a WAV file's chunks and gives its length in milliseconds. */
static int read_wav(const char *path, double *ms)
{
    unsigned char head[12], chunk[8], fmt[16];
    uint32_t rate_bytes = 0, size;
    int have_fmt = 0;
    FILE *f = fopen(path, "rb");
    if (!f) return MCIERR_FILE_NOT_FOUND;
    if (fread(head, 1, 12, f) != 12 || memcmp(head, "RIFF", 4) || memcmp(head + 8, "WAVE", 4)) {
        fclose(f);
        return MCIERR_INVALID_FILE;
    }
    while (fread(chunk, 1, 8, f) == 8) {
        size = get32(chunk + 4);
        if (!memcmp(chunk, "fmt ", 4) && size >= 16 && fread(fmt, 1, 16, f) == 16) {
            rate_bytes = get32(fmt + 8);
            have_fmt = 1;
            fseek(f, size - 16 + (size & 1), SEEK_CUR);
        } else if (!memcmp(chunk, "data", 4) && have_fmt && rate_bytes) {
            *ms = size * 1000.0 / rate_bytes;
            fclose(f);
            return 0;
        } else
            fseek(f, size + (size & 1), SEEK_CUR);
    }
    fclose(f);
    return MCIERR_INVALID_FILE;
}

static void stop(struct device *dev)
{
    if (dev->recording) dev->length_ms += now_ms() - dev->started;
    dev->recording = dev->playing = 0;
}

static int reply(char *ret, int size, const char *text)
{
    if (ret && size > 0) snprintf(ret, size, "%s", text);
    return 0;
}

int mciSendString(const char *command, char *ret, int retSize, void *callback)
{
    char *copy = strdup(command ? command : ""), *rest = copy, *verb, *target, *arg, *alias = NULL, *type = NULL;
    char number[32];
    struct device *dev;
    int result = 0;
    double ms = 0;

    reply(ret, retSize, "");
    verb = word(&rest);
    target = word(&rest);
    if (!verb || !target) { free(copy); return MCIERR_UNRECOGNIZED_COMMAND; }
    if (strcasecmp(verb, "open") == 0) {
        while ((arg = word(&rest))) {
            if (strcasecmp(arg, "alias") == 0) alias = word(&rest);
            else if (strcasecmp(arg, "type") == 0) type = word(&rest);
        }
        if (!alias || (type && strcasecmp(type, "waveaudio"))) result = MCIERR_UNRECOGNIZED_COMMAND;
        else if (strcasecmp(target, "new") != 0) {
            unix_path(target);
            if (!(result = read_wav(target, &ms)) && !(dev = create(alias))) result = MCIERR_INVALID_DEVICE_NAME;
            else if (!result) dev->length_ms = ms;
        } else if (!create(alias))
            result = MCIERR_INVALID_DEVICE_NAME;
        free(copy);
        return result;
    }
    if (!(dev = find(target))) { free(copy); return MCIERR_INVALID_DEVICE_NAME; }
    if (dev->playing && now_ms() - dev->started >= dev->length_ms) dev->playing = 0;
    if (strcasecmp(verb, "record") == 0) {
        stop(dev);
        dev->recording = 1;
        dev->started = now_ms();
    } else if (strcasecmp(verb, "play") == 0) {
        stop(dev);
        dev->playing = 1;
        dev->started = now_ms();
    } else if (strcasecmp(verb, "stop") == 0 || strcasecmp(verb, "pause") == 0) {
        stop(dev);
    } else if (strcasecmp(verb, "save") == 0) {
        stop(dev);
        arg = word(&rest);
        if (!arg) result = MCIERR_UNRECOGNIZED_COMMAND;
        else { unix_path(arg); result = save_silence(arg, dev->length_ms); }
    } else if (strcasecmp(verb, "close") == 0) {
        stop(dev);
        dev->alias[0] = 0;
    } else if (strcasecmp(verb, "status") == 0 && (arg = word(&rest))) {
        if (strcasecmp(arg, "mode") == 0)
            reply(ret, retSize, dev->recording ? "recording" : dev->playing ? "playing" : "stopped");
        else if (strcasecmp(arg, "length") == 0) {
            snprintf(number, sizeof(number), "%.0f", dev->length_ms + (dev->recording ? now_ms() - dev->started : 0));
            reply(ret, retSize, number);
        } else result = MCIERR_UNRECOGNIZED_COMMAND;
    } else
        result = MCIERR_UNRECOGNIZED_COMMAND;
    free(copy);
    return result;
}
