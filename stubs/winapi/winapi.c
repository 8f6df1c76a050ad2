/*
 * Stand-in for the few Windows DLL functions that quadaDex calls, built as libwinapi.so and
 * reached under Mono through the dllmap in quadaDex.dll.config:
 *  - kernel32: the profile API (GetPrivateProfileString, WritePrivateProfileString), doing the
 *    real work on the INI file that the call names (backslashes in its path are separators),
 *    and GetShortPathName;
 *  - winmm.dll: a sound device, not rebuilt. mciSendString and PlaySound only succeed; when the
 *    environment variable WINMM_LOG names a file, each call is appended to it as one line;
 *  - msi.dll: MsiQueryProductState stands in for the Windows Installer product list, read from
 *    the file that the environment variable MSI_PRODUCTS names (lines "product-code state").
 * Strings arrive from Mono as UTF-8.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char **v; int n, cap; } lines_t;

/* Opens a file named the Windows way: backslashes are taken as separators. */
static FILE *open_file(const char *path, const char *mode)
{
    char *p = strdup(path), *c;
    FILE *f;
    for (c = p; *c; c++)
        if (*c == '\\') *c = '/';
    f = fopen(p, mode);
    free(p);
    return f;
}

static void read_lines(const char *path, lines_t *l)
{
    FILE *f = open_file(path, "rb");
    char *line = NULL;
    size_t cap = 0;
    ssize_t len;
    if (!f) return;
    while ((len = getline(&line, &cap, f)) >= 0) {
        while (len > 0 && (line[len - 1] == '\n' || line[len - 1] == '\r')) line[--len] = 0;
        if (l->n == l->cap) {
            l->cap = l->cap ? l->cap * 2 : 16;
            l->v = realloc(l->v, l->cap * sizeof(char *));
        }
        l->v[l->n++] = strdup(line);
    }
    free(line);
    fclose(f);
}

static void free_lines(lines_t *l)
{
    for (int i = 0; i < l->n; i++) free(l->v[i]);
    free(l->v);
}

static void trim_span(const char **b, const char **e)
{
    while (*b < *e && isspace((unsigned char)**b)) (*b)++;
    while (*e > *b && isspace((unsigned char)(*e)[-1])) (*e)--;
}

static int span_eq(const char *b, const char *e, const char *s)
{
    size_t n = (size_t)(e - b);
    return strlen(s) == n && strncasecmp(b, s, n) == 0;
}

/* 1 when the line is a section header "[name]"; b and e then hold the name. */
static int header(const char *line, const char **b, const char **e)
{
    const char *lb = line, *le = line + strlen(line);
    trim_span(&lb, &le);
    if (le - lb < 2 || *lb != '[' || le[-1] != ']') return 0;
    *b = lb + 1;
    *e = le - 1;
    trim_span(b, e);
    return 1;
}

/* 1 when the line is "key=value" for this key (without case); vb and ve then hold the value. */
static int is_key(const char *line, const char *key, const char **vb, const char **ve)
{
    const char *eq = strchr(line, '='), *kb = line, *ke = eq;
    if (!eq) return 0;
    trim_span(&kb, &ke);
    if (!span_eq(kb, ke, key)) return 0;
    *vb = eq + 1;
    *ve = line + strlen(line);
    trim_span(vb, ve);
    return 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    lines_t l = {0};
    const char *b, *e, *vb = NULL, *ve = NULL;
    int in = 0, n;
    read_lines(file, &l);
    for (int i = 0; i < l.n && !vb; i++) {
        if (header(l.v[i], &b, &e)) in = section && span_eq(b, e, section);
        else if (in && key) is_key(l.v[i], key, &vb, &ve);
    }
    if (!vb) {
        vb = def ? def : "";
        ve = vb + strlen(vb);
    }
    n = (int)(ve - vb);
    if (size <= 0) n = 0;
    else {
        if (n > size - 1) n = size - 1;
        memcpy(ret, vb, (size_t)n);
        ret[n] = 0;
    }
    free_lines(&l);
    return n;
}

/* A null value deletes the key, a null key deletes the section; returns nonzero on success. */
int64_t WritePrivateProfileString(const char *section, const char *key, const char *value,
                                  const char *file)
{
    lines_t l = {0};
    const char *b, *e, *vb, *ve;
    int start = -1, end = -1, keyline = -1, last = -1;
    FILE *f;
    if (!section || !file) return 0;
    read_lines(file, &l);
    for (int i = 0; i < l.n; i++) {
        if (header(l.v[i], &b, &e)) {
            if (start >= 0 && end < 0) end = i;
            if (start < 0 && span_eq(b, e, section)) start = last = i;
        } else if (start >= 0 && end < 0) {
            if (key && keyline < 0 && is_key(l.v[i], key, &vb, &ve)) keyline = i;
            b = l.v[i];
            e = b + strlen(b);
            trim_span(&b, &e);
            if (b < e) last = i;
        }
    }
    if (start >= 0 && end < 0) end = l.n;
    f = open_file(file, "wb");
    if (!f) {
        free_lines(&l);
        return 0;
    }
    for (int i = 0; i < l.n; i++) {
        if (!key && i >= start && i < end) continue;
        if (i == keyline) {
            if (value) fprintf(f, "%s=%s\r\n", key, value);
            continue;
        }
        fprintf(f, "%s\r\n", l.v[i]);
        if (i == last && keyline < 0 && key && value) fprintf(f, "%s=%s\r\n", key, value);
    }
    if (start < 0 && key && value) fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
    free_lines(&l);
    return fclose(f) == 0;
}

/* This file system has no short names: the path is copied as it is. */
int GetShortPathName(const char *path, char *shortPath, int shortPathLength)
{
    int n = (int)strlen(path);
    if (n + 1 > shortPathLength) return n + 1;
    memcpy(shortPath, path, (size_t)n + 1);
    return n;
}

static void winmm_log(const char *text, unsigned int flags, int with_flags)
{
    const char *path = getenv("WINMM_LOG");
    FILE *f;
    if (!path || !*path || !(f = fopen(path, "ab"))) return;
    if (with_flags) fprintf(f, "PlaySound %s 0x%x\n", text ? text : "", flags);
    else fprintf(f, "%s\n", text ? text : "");
    fclose(f);
}

int mciSendString(const char *command, char *buffer, int bufferSize, void *hwndCallback)
{
    winmm_log(command, 0, 0);
    if (buffer && bufferSize > 0) buffer[0] = 0;
    return 0;
}

int PlaySound(const char *pszSound, void *hmod, unsigned int fdwSound)
{
    winmm_log(pszSound, fdwSound, 1);
    return 1;
}

/* INSTALLSTATE_UNKNOWN (-1) for a code that is not listed, or when there is no list. */
int MsiQueryProductState(const char *product)
{
    const char *path = getenv("MSI_PRODUCTS");
    char code[256];
    int state, result = -1;
    FILE *f;
    if (!product || !path || !(f = fopen(path, "rb"))) return -1;
    while (fscanf(f, "%255s %d", code, &state) == 2) {
        if (strcasecmp(code, product) == 0) {
            result = state;
            break;
        }
    }
    fclose(f);
    return result;
}
