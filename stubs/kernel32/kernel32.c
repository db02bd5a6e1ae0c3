/*
 * Stand-in for the Windows kernel32 calls of the script engine library (002), for Linux under
 * Mono: the library's .dll.config maps "kernel32.dll" here.
 *
 * GetPrivateProfileString and WritePrivateProfileString do the real work on INI files, with the
 * Windows behaviour that IniFile relies on: names compare without case; a missing key copies the
 * default; a null section lists the section names and a null key a section's key names, each
 * ended by a NUL, the list by a second NUL; a write adds or replaces a key, a null value deletes
 * the key and a null key the whole section. Values lose surrounding blanks and one pair of
 * matching quotes. Strings arrive as UTF-8.
 *
 * GetVersionEx, GetSystemInfo, GetNativeSystemInfo and IsWow64Process are a plain stand-in filled
 * from uname: the kernel's version numbers and the processor architecture.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/utsname.h>
#include <unistd.h>

typedef struct { char *text; } line_t;
typedef struct { line_t *lines; size_t count; int crlf; } ini_t;

static char *trim(char *s)
{
    char *e;
    while (*s && isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

static void ini_load(ini_t *ini, const char *file)
{
    FILE *f = fopen(file, "rb");
    char *data = NULL, *p;
    long n = 0;
    memset(ini, 0, sizeof(*ini));
    if (f) {
        fseek(f, 0, SEEK_END);
        n = ftell(f);
        fseek(f, 0, SEEK_SET);
        data = malloc(n + 1);
        n = (long)fread(data, 1, n, f);
        fclose(f);
    }
    if (!data) return;
    data[n] = 0;
    ini->crlf = strchr(data, '\r') != NULL;
    for (p = data; *p; ) {
        char *end = strchr(p, '\n');
        size_t len = end ? (size_t)(end - p) : strlen(p);
        char *text = malloc(len + 1);
        memcpy(text, p, len);
        text[len] = 0;
        if (len && text[len - 1] == '\r') text[len - 1] = 0;
        ini->lines = realloc(ini->lines, (ini->count + 1) * sizeof(line_t));
        ini->lines[ini->count++].text = text;
        p += len + (end ? 1 : 0);
    }
    free(data);
}

static int ini_save(ini_t *ini, const char *file)
{
    FILE *f = fopen(file, "wb");
    size_t i;
    if (!f) return 0;
    for (i = 0; i < ini->count; i++)
        if (ini->lines[i].text) fprintf(f, "%s%s", ini->lines[i].text, ini->crlf ? "\r\n" : "\n");
    return fclose(f) == 0;
}

static void ini_free(ini_t *ini)
{
    size_t i;
    for (i = 0; i < ini->count; i++) free(ini->lines[i].text);
    free(ini->lines);
}

/* The section name of a "[name]" line, in buf; NULL for any other line. */
static const char *section_of(const char *text, char *buf, size_t size)
{
    const char *s = text, *e;
    while (isspace((unsigned char)*s)) s++;
    if (*s != '[' || !(e = strchr(s, ']'))) return NULL;
    snprintf(buf, size, "%.*s", (int)(e - s - 1), s + 1);
    return trim(buf);
}

/* The key of a "key=value" line in buf, and its value; NULL for a blank, comment or bare line. */
static const char *key_of(const char *text, char *buf, size_t size, const char **value)
{
    const char *eq = strchr(text, '=');
    char *k;
    if (!eq) return NULL;
    snprintf(buf, size, "%.*s", (int)(eq - text), text);
    k = trim(buf);
    if (!*k || *k == ';') return NULL;
    if (value) *value = eq + 1;
    return k;
}

/* Index of the section's header line, or -1. */
static long find_section(ini_t *ini, const char *section)
{
    char buf[1024];
    size_t i;
    for (i = 0; i < ini->count; i++) {
        const char *s = ini->lines[i].text ? section_of(ini->lines[i].text, buf, sizeof buf) : NULL;
        if (s && strcasecmp(s, section) == 0) return (long)i;
    }
    return -1;
}

/* Index just past the section's last line. */
static size_t section_end(ini_t *ini, long header)
{
    char buf[1024];
    size_t i = (size_t)header + 1;
    while (i < ini->count && !(ini->lines[i].text && section_of(ini->lines[i].text, buf, sizeof buf))) i++;
    return i;
}

/* Appends text and a NUL to a double-NUL list; returns 0, keeping the list so far, when it is full. */
static int list_add(char *out, uint32_t size, uint32_t *used, const char *text)
{
    size_t len = strlen(text);
    if (*used + len + 2 > size) return 0;
    memcpy(out + *used, text, len + 1);
    *used += (uint32_t)len + 1;
    out[*used] = 0;
    return 1;
}

static int is_blank(const char *text)
{
    while (*text && isspace((unsigned char)*text)) text++;
    return !*text;
}

static uint32_t copy_value(char *out, uint32_t size, const char *value)
{
    char *copy = strdup(value ? value : ""), *v = trim(copy);
    size_t len = strlen(v);
    if (len >= 2 && (v[0] == '"' || v[0] == '\'') && v[len - 1] == v[0]) { v[len - 1] = 0; v++; len -= 2; }
    if (len > size - 1) len = size - 1;
    memcpy(out, v, len);
    out[len] = 0;
    free(copy);
    return (uint32_t)len;
}

uint32_t GetPrivateProfileString(const char *section, const char *key, const char *def,
                                 char *out, uint32_t size, const char *file)
{
    ini_t ini;
    char buf[1024];
    uint32_t used = 0, result;
    long header;
    size_t i, end;

    if (size == 0) return 0;
    out[0] = 0;
    if (size > 1) out[1] = 0;
    ini_load(&ini, file);

    if (!section) {
        for (i = 0; i < ini.count; i++) {
            const char *s = ini.lines[i].text ? section_of(ini.lines[i].text, buf, sizeof buf) : NULL;
            if (s && !list_add(out, size, &used, s)) break;
        }
        ini_free(&ini);
        return used;
    }

    header = find_section(&ini, section);
    if (!key) {
        if (header >= 0)
            for (i = header + 1, end = section_end(&ini, header); i < end; i++) {
                const char *k = ini.lines[i].text ? key_of(ini.lines[i].text, buf, sizeof buf, NULL) : NULL;
                if (k && !list_add(out, size, &used, k)) break;
            }
        ini_free(&ini);
        return used;
    }

    if (header >= 0)
        for (i = header + 1, end = section_end(&ini, header); i < end; i++) {
            const char *value;
            const char *k = ini.lines[i].text ? key_of(ini.lines[i].text, buf, sizeof buf, &value) : NULL;
            if (k && strcasecmp(k, key) == 0) {
                result = copy_value(out, size, value);
                ini_free(&ini);
                return result;
            }
        }
    ini_free(&ini);
    return copy_value(out, size, def);
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    ini_t ini;
    char buf[1024];
    long header;
    size_t i, end;
    int ok;

    if (!section) return 0;
    ini_load(&ini, file);
    header = find_section(&ini, section);
    end = header >= 0 ? section_end(&ini, header) : 0;

    if (!key) {
        if (header >= 0)
            for (i = header; i < end; i++) { free(ini.lines[i].text); ini.lines[i].text = NULL; }
    } else {
        char *line = NULL;
        if (value) {
            line = malloc(strlen(key) + strlen(value) + 2);
            sprintf(line, "%s=%s", key, value);
        }
        for (i = header + 1; header >= 0 && i < end; i++) {
            const char *k = ini.lines[i].text ? key_of(ini.lines[i].text, buf, sizeof buf, NULL) : NULL;
            if (k && strcasecmp(k, key) == 0) {
                free(ini.lines[i].text);
                ini.lines[i].text = line;
                line = NULL;
                break;
            }
        }
        if (line) {
            if (header < 0) {
                char *h = malloc(strlen(section) + 3);
                sprintf(h, "[%s]", section);
                ini.lines = realloc(ini.lines, (ini.count + 1) * sizeof(line_t));
                ini.lines[ini.count++].text = h;
                end = ini.count;
            }
            while (end > (size_t)(header < 0 ? 0 : header + 1) && ini.lines[end - 1].text && is_blank(ini.lines[end - 1].text)) end--;
            ini.lines = realloc(ini.lines, (ini.count + 1) * sizeof(line_t));
            memmove(ini.lines + end + 1, ini.lines + end, (ini.count - end) * sizeof(line_t));
            ini.lines[end].text = line;
            ini.count++;
        }
    }
    ok = ini_save(&ini, file);
    ini_free(&ini);
    return ok;
}

typedef struct {
    uint32_t dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
    char szCSDVersion[128];
    uint16_t wServicePackMajor, wServicePackMinor, wSuiteMask;
    uint8_t wProductType, wReserved;
} OSVERSIONINFOEX;

typedef struct {
    uint16_t wProcessorArchitecture, wReserved;
    uint32_t dwPageSize;
    void *lpMinimumApplicationAddress, *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity;
    uint16_t wProcessorLevel, wProcessorRevision;
} SYSTEM_INFO;

int GetVersionEx(OSVERSIONINFOEX *info)
{
    struct utsname u;
    unsigned major = 0, minor = 0, build = 0;
    uname(&u);
    sscanf(u.release, "%u.%u.%u", &major, &minor, &build);
    info->dwMajorVersion = major;
    info->dwMinorVersion = minor;
    info->dwBuildNumber = build;
    info->dwPlatformId = 2; /* VER_PLATFORM_WIN32_NT */
    info->szCSDVersion[0] = 0;
    info->wServicePackMajor = info->wServicePackMinor = info->wSuiteMask = 0;
    info->wProductType = 1; /* workstation */
    info->wReserved = 0;
    return 1;
}

void GetSystemInfo(SYSTEM_INFO *info)
{
    struct utsname u;
    uname(&u);
    memset(info, 0, sizeof(*info));
    if (strcmp(u.machine, "x86_64") == 0) info->wProcessorArchitecture = 9;       /* x64 */
    else if (strcmp(u.machine, "aarch64") == 0) info->wProcessorArchitecture = 12; /* ARM64 */
    else if (strcmp(u.machine, "ia64") == 0) info->wProcessorArchitecture = 6;
    else info->wProcessorArchitecture = 0;                                           /* x86 */
    info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->dwAllocationGranularity = 65536;
    info->dwNumberOfProcessors = (uint32_t)sysconf(_SC_NPROCESSORS_ONLN);
}

void GetNativeSystemInfo(SYSTEM_INFO *info)
{
    GetSystemInfo(info);
}

void IsWow64Process(void *process, int *wow64)
{
    *wow64 = 0;
}
