/*
 * Stand-in for the Windows shell's SHFileOperation (shell32.dll), which this machine lacks.
 * Built as libshell32.so beside the assemblies that import it; Mono finds it there.
 * Only FO_COPY is done: each file of the double-null-terminated UTF-16 pFrom list is copied
 * into the folder pTo. Returns 0 when every copy succeeds, else a nonzero code.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FO_COPY 0x0002
#define ERR_UNSUPPORTED 0x78
#define ERR_COPY 0x402

typedef struct {
    void *hwnd;
    unsigned int wFunc;
    const uint16_t *pFrom;
    const uint16_t *pTo;
    unsigned short fFlags;
    int fAnyOperationsAborted;
    void *hNameMappings;
    const uint16_t *lpszProgressTitle;
} SHFILEOPSTRUCTW;

/* Converts one null-terminated UTF-16 string to a new UTF-8 string. */
static char *to_utf8(const uint16_t *s)
{
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

static int copy_file(const char *from, const char *folder)
{
    const char *base = strrchr(from, '/');
    base = base ? base + 1 : from;
    char *to = malloc(strlen(folder) + strlen(base) + 2);
    sprintf(to, "%s/%s", folder, base);

    int rc = 0;
    FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
    char buf[8192];
    size_t got;
    if (!in || !out)
        rc = ERR_COPY;
    while (rc == 0 && (got = fread(buf, 1, sizeof buf, in)) > 0)
        if (fwrite(buf, 1, got, out) != got)
            rc = ERR_COPY;
    if (in && ferror(in))
        rc = ERR_COPY;
    if (in) fclose(in);
    if (out && fclose(out) != 0)
        rc = ERR_COPY;
    free(to);
    return rc;
}

int SHFileOperation(SHFILEOPSTRUCTW *op)
{
    if (op->wFunc != FO_COPY || !op->pFrom || !op->pTo)
        return ERR_UNSUPPORTED;

    char *folder = to_utf8(op->pTo);
    int rc = 0;
    for (const uint16_t *from = op->pFrom; *from && rc == 0; ) {
        char *path = to_utf8(from);
        rc = copy_file(path, folder);
        free(path);
        while (*from) from++;
        from++;
    }
    if (rc != 0)
        op->fAnyOperationsAborted = 1;
    free(folder);
    return rc;
}
