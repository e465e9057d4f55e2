/* Stands in for the Windows ini-file API of kernel32 (GetPrivateProfileString, GetPrivateProfileInt,
 * WritePrivateProfileString), which Mono on Linux does not have; each calling assembly's .dll.config maps
 * these kernel32 entry points here. The callers declare them without a CharSet, so strings come as ANSI
 * (UTF-8 under Mono). Section and key names match without regard to case, values lose surrounding blanks
 * and quotes, and a backslash in the file name is a directory separator. The file is read whole on each
 * call and written back whole by each write. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *path_of(const char *file)
{
    char *path = strdup(file), *p;
    for (p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    return path;
}

/* the whole file as one string; a missing file reads as empty */
static char *load(const char *file)
{
    char *path = path_of(file), *text;
    FILE *f = fopen(path, "rb");
    long len = 0;
    free(path);
    if (f && fseek(f, 0, SEEK_END) == 0 && (len = ftell(f)) > 0)
        rewind(f);
    else
        len = 0;
    text = calloc(len + 1, 1);
    if (f) {
        len = fread(text, 1, len, f);
        text[len] = 0;
        fclose(f);
    }
    return text;
}

static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s))
        (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1]))
        (*e)--;
}

static int same(const char *s, const char *e, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(e - s) == n && strncasecmp(s, name, n) == 0;
}

/* Where section app and its key lie in text: sect starts the section's header line (NULL when there is none),
 * sect_end the next section's header, after follows the section's last non-blank line; line and next bound
 * the key's line (line NULL when there is none), val and val_end its value. */
struct spot { const char *sect, *sect_end, *after, *line, *next, *val, *val_end; };

static void find(const char *text, const char *app, const char *key, struct spot *at)
{
    const char *p = text;
    memset(at, 0, sizeof *at);
    at->sect_end = text + strlen(text);
    while (*p) {
        const char *e = strchr(p, '\n'), *s = p, *t, *q;
        const char *n = e ? e + 1 : p + strlen(p);
        t = e ? e : n;
        trim(&s, &t);
        if (s < t && *s == '[') {
            const char *ns = s + 1, *ne = (q = memchr(s, ']', t - s)) ? q : t;
            if (at->sect) {
                at->sect_end = p;
                return;
            }
            trim(&ns, &ne);
            if (same(ns, ne, app)) {
                at->sect = p;
                at->after = n;
            }
        } else if (at->sect && s < t) {
            at->after = n;
            if (key && !at->line && *s != ';') {
                const char *ks = s, *ke = (q = memchr(s, '=', t - s)) ? q : t;
                trim(&ks, &ke);
                if (same(ks, ke, key)) {
                    at->line = p;
                    at->next = n;
                    at->val = q ? q + 1 : t;
                    at->val_end = t;
                    trim(&at->val, &at->val_end);
                }
            }
        }
        p = n;
    }
}

/* Copies the key's value, or the default less its trailing blanks, into buf (size characters with the
 * terminating NUL) and returns the number of characters copied, not counting the NUL. */
int GetPrivateProfileString(const char *app, const char *key, const char *def, char *buf, int size, const char *file)
{
    char *text;
    const char *v, *ve;
    struct spot at;
    size_t n;
    if (size <= 0)
        return 0;
    text = load(file);
    find(text, app, key, &at);
    if (at.line) {
        v = at.val;
        ve = at.val_end;
        if (ve - v >= 2 && (*v == '"' || *v == '\'') && ve[-1] == *v) {
            v++;
            ve--;
        }
    } else {
        v = def ? def : "";
        ve = v + strlen(v);
        while (ve > v && ve[-1] == ' ')
            ve--;
    }
    n = ve - v;
    if (n > (size_t)size - 1)
        n = size - 1;
    memcpy(buf, v, n);
    buf[n] = 0;
    free(text);
    return (int)n;
}

/* The key's value read as a decimal number; the default when the key is missing or empty. */
int GetPrivateProfileInt(const char *app, const char *key, int def, const char *file)
{
    char value[64];
    if (GetPrivateProfileString(app, key, "", value, sizeof value, file) == 0)
        return def;
    return (int)strtol(value, NULL, 10);
}

/* Sets key=value in section app, adding the section at the end of the file and the key after the section's
 * last line when they are missing; a NULL value removes the key, a NULL key the whole section. Lines are
 * written with CRLF. Returns nonzero on success, 0 when the file cannot be written. */
int WritePrivateProfileString(const char *app, const char *key, const char *value, const char *file)
{
    char *text = load(file), *path;
    const char *cut, *resume, *end = text + strlen(text);
    int newline, ok;
    struct spot at;
    FILE *f;
    find(text, app, key, &at);
    if (!key) {
        cut = at.sect ? at.sect : end;
        resume = at.sect ? at.sect_end : end;
    } else if (at.line) {
        cut = at.line;
        resume = at.next;
    } else {
        cut = resume = at.sect ? at.after : end;
    }
    newline = cut > text && cut[-1] != '\n';
    path = path_of(file);
    f = fopen(path, "wb");
    free(path);
    if (!f) {
        free(text);
        return 0;
    }
    fwrite(text, 1, cut - text, f);
    if (key && value) {
        if (newline)
            fputs("\r\n", f);
        if (!at.sect)
            fprintf(f, "[%s]\r\n", app);
        fprintf(f, "%s=%s\r\n", key, value);
    }
    fwrite(resume, 1, end - resume, f);
    ok = fclose(f) == 0;
    free(text);
    return ok;
}
