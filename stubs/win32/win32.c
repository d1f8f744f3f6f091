/*
 * Stand-in for the Windows functions (kernel32, user32, advapi32, mpr, gdi32) that MinoLix.EM_API
 * and SCANNER_ZENROTIA.Scanner_ZENROTIA_EXPLICIT call, for Mono on Linux. Mono reaches it through
 * the dllmap entries in ValnoTro.dll.config. Not Windows: each function does the same job on this
 * machine, and the shutdown and network-share calls only keep the request and never act.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <mono/jit/jit.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>
#include <mono/metadata/threads.h>

#define EXPORT __attribute__((visibility("default")))

/* ---- kernel32: libraries, found by their Windows name in the program's folder ---- */

EXPORT void *LoadLibrary(const char *name)
{
    Dl_info self;
    char path[4096];
    void *module = NULL;
    if (strchr(name, '/') == NULL && dladdr((void *)LoadLibrary, &self) && self.dli_fname) {
        snprintf(path, sizeof path, "%s", self.dli_fname);
        char *slash = strrchr(path, '/');
        if (slash) {
            snprintf(slash + 1, sizeof path - (size_t)(slash + 1 - path), "%s", name);
            module = dlopen(path, RTLD_NOW);
        }
    }
    return module ? module : dlopen(name, RTLD_NOW);
}

EXPORT void *GetProcAddress(void *module, const char *name) { return dlsym(module, name); }

EXPORT int FreeLibrary(void *module) { return dlclose(module) == 0; }

/* ---- kernel32: INI files, a backslash in a path being a separator as on Windows ---- */

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
    return s;
}

static void unix_path(char *dst, size_t size, const char *src)
{
    snprintf(dst, size, "%s", src);
    for (char *p = dst; *p; p++) if (*p == '\\') *p = '/';
}

/* Reads the file into an array of lines (the caller frees both); returns the line count or -1. */
static int read_lines(const char *file, char ***lines)
{
    char path[4096], buf[4096];
    unix_path(path, sizeof path, file);
    FILE *f = fopen(path, "r");
    *lines = NULL;
    if (!f) return -1;
    int count = 0;
    while (fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        *lines = realloc(*lines, sizeof(char *) * (count + 1));
        (*lines)[count++] = strdup(buf);
    }
    fclose(f);
    return count;
}

static void free_lines(char **lines, int count)
{
    for (int i = 0; i < count; i++) free(lines[i]);
    free(lines);
}

/* Index of the line holding [section], or -1. */
static int find_section(char **lines, int count, const char *section)
{
    for (int i = 0; i < count; i++) {
        char tmp[4096];
        snprintf(tmp, sizeof tmp, "%s", lines[i]);
        char *t = trim(tmp);
        size_t n = strlen(t);
        if (n >= 2 && t[0] == '[' && t[n - 1] == ']') {
            t[n - 1] = 0;
            if (strcasecmp(trim(t + 1), section) == 0) return i;
        }
    }
    return -1;
}

/* Index of the key's line inside the section that starts at line start, or -1; *end gets the
 * index after the section's last line. */
static int find_key(char **lines, int count, int start, const char *key, int *end)
{
    int found = -1, i;
    for (i = start + 1; i < count; i++) {
        char tmp[4096];
        snprintf(tmp, sizeof tmp, "%s", lines[i]);
        char *t = trim(tmp);
        if (t[0] == '[') break;
        char *eq = strchr(t, '=');
        if (eq && found < 0) {
            *eq = 0;
            if (strcasecmp(trim(t), key) == 0) found = i;
        }
    }
    *end = i;
    return found;
}

EXPORT unsigned int GetPrivateProfileString(const char *section, const char *key, const char *def,
                                            char *out, unsigned int size, const char *file)
{
    char **lines;
    char value[4096];
    int count = read_lines(file, &lines), end;
    snprintf(value, sizeof value, "%s", def ? def : "");
    int s = count > 0 ? find_section(lines, count, section) : -1;
    int k = s >= 0 ? find_key(lines, count, s, key, &end) : -1;
    if (k >= 0) {
        char *v = trim(strchr(lines[k], '=') + 1);
        size_t n = strlen(v);
        if (n >= 2 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0]) { v[n - 1] = 0; v++; }
        snprintf(value, sizeof value, "%s", v);
    }
    if (count > 0) free_lines(lines, count);
    if (size == 0) return 0;
    snprintf(out, size, "%s", k >= 0 ? value : trim(value));
    return (unsigned int)strlen(out);
}

EXPORT int WritePrivateProfileString(const char *section, const char *key, const char *value,
                                     const char *file)
{
    char **lines, path[4096];
    int count = read_lines(file, &lines), end;
    if (count < 0) count = 0;
    int s = find_section(lines, count, section);
    unix_path(path, sizeof path, file);
    FILE *f = fopen(path, "w");
    if (!f) { free_lines(lines, count); return 0; }
    int k = s >= 0 ? find_key(lines, count, s, key, &end) : -1;
    for (int i = 0; i < count; i++) {
        if (i == k) {
            if (value) fprintf(f, "%s=%s\n", key, value);
            continue;
        }
        if (s >= 0 && k < 0 && i == end && value) fprintf(f, "%s=%s\n", key, value);
        fprintf(f, "%s\n", lines[i]);
    }
    if (s >= 0 && k < 0 && end == count && value) fprintf(f, "%s=%s\n", key, value);
    if (s < 0 && value) fprintf(f, "[%s]\n%s=%s\n", section, key, value);
    fclose(f);
    free_lines(lines, count);
    return 1;
}

/* ---- user32: messages, handed to Mono's own Windows Forms queue ---- */

/* Found in the caller's application domain, where its Windows Forms lives. */
static MonoMethod *winforms_method(const char *klass, const char *name, int argc)
{
    if (!mono_domain_get()) mono_thread_attach(mono_get_root_domain());
    MonoImage *image = mono_image_loaded("System.Windows.Forms");
    MonoClass *cls = image ? mono_class_from_name(image, "System.Windows.Forms", klass) : NULL;
    return cls ? mono_class_get_method_from_name(cls, name, argc) : NULL;
}

EXPORT int PostMessage(void *hwnd, int msg, int wparam, int lparam)
{
    static MonoMethod *post;
    if (!post && !(post = winforms_method("XplatUI", "PostMessage", 4))) return 0;
    intptr_t w = wparam, l = lparam;
    void *args[] = { &hwnd, &msg, &w, &l };
    MonoObject *error = NULL, *result = mono_runtime_invoke(post, NULL, args, &error);
    return !error && result && *(MonoBoolean *)mono_object_unbox(result);
}

/* Processes every queued Windows Forms message of the calling thread, leaving none to return. */
EXPORT int PeekMessage(void *msg, void *hwnd, unsigned int min, unsigned int max, unsigned int remove)
{
    static MonoMethod *doevents;
    if (!doevents && !(doevents = winforms_method("Application", "DoEvents", 0))) return 0;
    MonoObject *error = NULL;
    mono_runtime_invoke(doevents, NULL, NULL, &error);
    return 0;
}

EXPORT int TranslateMessage(void *msg) { return 0; }

EXPORT intptr_t DispatchMessage(void *msg) { return PeekMessage(msg, NULL, 0, 0, 1); }

/* ---- gdi32: device capabilities, from the X display ---- */

EXPORT int GetDeviceCaps(void *hdc, int index)
{
    enum { VERTRES = 10, DESKTOPVERTRES = 117 };
    if (index != VERTRES && index != DESKTOPVERTRES) return 0;
    Display *display = XOpenDisplay(NULL);
    if (!display) return 0;
    int height = DisplayHeight(display, DefaultScreen(display));
    XCloseDisplay(display);
    return height;
}

/* ---- advapi32 and mpr: kept requests that never act on this machine or the network ---- */

EXPORT int InitiateSystemShutdown(const char *machine, const char *message, int timeout, int force,
                                  int reboot)
{
    fprintf(stderr, "win32 stand-in: %s of %s in %d s (force %d) kept, not carried out: %s\n",
            reboot ? "restart" : "shutdown", machine ? machine : "this machine", timeout, force,
            message ? message : "");
    return 1;
}

typedef struct {
    int dwScope, dwType, dwDisplayType, dwUsage;
    char *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
} NETRESOURCE;

static char *connections[64];

EXPORT int WNetUseConnection(void *owner, NETRESOURCE *resource, const char *password,
                             const char *user, unsigned int flags, char *access, int *size,
                             unsigned int *result)
{
    enum { ERROR_MORE_DATA = 234, ERROR_TOO_MANY_NAMES = 68 };
    const char *name = resource->lpRemoteName;
    if (access && size) {
        if (*size <= (int)strlen(name)) { *size = (int)strlen(name) + 1; return ERROR_MORE_DATA; }
        strcpy(access, name);
    }
    int i = 0;
    while (i < 64 && connections[i] && strcasecmp(connections[i], name) != 0) i++;
    if (i == 64) return ERROR_TOO_MANY_NAMES;
    if (!connections[i]) connections[i] = strdup(name);
    if (result) *result = 0;
    return 0;
}

EXPORT int WNetCancelConnection2A(const char *name, int flags, int force)
{
    enum { ERROR_NOT_CONNECTED = 2250 };
    for (int i = 0; i < 64; i++) {
        if (connections[i] && strcasecmp(connections[i], name) == 0) {
            free(connections[i]);
            connections[i] = NULL;
            return 0;
        }
    }
    return ERROR_NOT_CONNECTED;
}
