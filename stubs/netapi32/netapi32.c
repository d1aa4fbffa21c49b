/* Stand-in for Windows' Netapi32.dll: its NetServerEnum, NetShareEnum and NetApiBufferFree, serving
 * the network in the UTF-8 file named by NETAPI32_NETWORK, read at every call; a line each, tab-separated:
 *   PC  or  PC<TAB>admin (the caller is an administrator on it)  or  PC<TAB>more (total only)
 *   PC<TAB>SHARE<TAB>TYPE<TAB>REMARK<TAB>PATH, a share of PC, TYPE in decimal
 * A result is one malloc'd block: the structs, then their UTF-16 strings. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
typedef struct { uint32_t platform_id; WCHAR *name; } SERVER_INFO_100;
typedef struct { WCHAR *netname; uint32_t type; WCHAR *remark; } SHARE_INFO_1;
typedef struct { WCHAR *netname; uint32_t type; WCHAR *remark; uint32_t permissions, max_uses, current_uses; WCHAR *path, *passwd; } SHARE_INFO_2;

typedef struct
{
    char text[65536];
    size_t length;
    int lines;
    char *field[1024][5]; /* PC, SHARE, TYPE, REMARK, PATH; NULL past the line's end */
} network;

static void readnetwork(network *net)
{
    const char *name = getenv("NETAPI32_NETWORK");
    FILE *file = name ? fopen(name, "r") : NULL;
    char *save, *line;
    net->length = file ? fread(net->text, 1, sizeof net->text - 1, file) : 0;
    if (file)
        fclose(file);
    net->text[net->length] = 0;
    net->lines = 0;
    for (line = strtok_r(net->text, "\r\n", &save); line && net->lines < 1024; line = strtok_r(NULL, "\r\n", &save))
    {
        char **field = net->field[net->lines++];
        for (int i = 0; i < 5; i++)
        {
            field[i] = line;
            if (line && (line = strchr(line, '\t')))
                *line++ = 0;
        }
    }
}

/* Copies text, UTF-8, to *cursor as UTF-16 ending in 0 and moves the cursor past it. */
static WCHAR *put(const char *text, WCHAR **cursor)
{
    const unsigned char *p = (const unsigned char *)text;
    WCHAR *at = *cursor, *out = at;
    if (!p)
        return NULL;
    while (*p)
    {
        uint32_t c = *p++, more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0;
        for (c &= 0x7F >> (more ? more + 1 : 0); more-- && *p; p++)
            c = c << 6 | (*p & 0x3F);
        if (c >= 0x10000)
        {
            *out++ = 0xD800 | (c - 0x10000) >> 10;
            c = 0xDC00 | (c & 0x3FF);
        }
        *out++ = c;
    }
    *out++ = 0;
    *cursor = out;
    return at;
}

static WCHAR upper(WCHAR c)
{
    return c >= 'a' && c <= 'z' ? c - 32 : c;
}

static int samename(const char *name, const WCHAR *wide)
{
    WCHAR copy[strlen(name) + 1], *cursor = copy, *p = put(name, &cursor);
    while (*p && upper(*p) == upper(*wide))
        p++, wide++;
    return !*p && !*wide;
}

uint32_t NetServerEnum(const WCHAR *servername, uint32_t level, uint8_t **bufptr, uint32_t prefmaxlen, uint32_t *entriesread,
    uint32_t *totalentries, uint32_t servertype, const WCHAR *domain, uint32_t *resume_handle)
{
    network net;
    readnetwork(&net);
    SERVER_INFO_100 *info = malloc(net.lines * sizeof *info + (net.length + 1) * sizeof(WCHAR));
    WCHAR *cursor = (WCHAR *)(info + net.lines);
    uint32_t k = 0, more = 0;
    for (int i = 0; i < net.lines; i++)
        if (net.field[i][1] && !net.field[i][2] && !strcmp(net.field[i][1], "more"))
            more++;
        else if (!net.field[i][2])
            info[k++] = (SERVER_INFO_100){ 500, put(net.field[i][0], &cursor) };
    *bufptr = (uint8_t *)info;
    *entriesread = k;
    *totalentries = k + more;
    return more ? 234 : 0;
}

uint32_t NetShareEnum(const WCHAR *servername, uint32_t level, uint8_t **bufptr, uint32_t prefmaxlen, uint32_t *entriesread,
    uint32_t *totalentries, uint32_t *resume_handle)
{
    network net;
    readnetwork(&net);
    size_t size = level == 2 ? sizeof(SHARE_INFO_2) : sizeof(SHARE_INFO_1);
    uint8_t *block = malloc(net.lines * size + (net.length + 1) * sizeof(WCHAR));
    WCHAR *cursor = (WCHAR *)(block + net.lines * size);
    uint32_t k = 0, known = 0, admin = 0, status;
    servername += servername[0] == '\\' && servername[1] == '\\' ? 2 : 0;
    for (int i = 0; i < net.lines; i++)
    {
        char **f = net.field[i];
        if (!samename(f[0], servername))
            continue;
        if (!f[2])
            known = 1, admin |= f[1] && !strcmp(f[1], "admin");
        else if (level == 2)
            ((SHARE_INFO_2 *)block)[k++] = (SHARE_INFO_2){ put(f[1], &cursor), strtoul(f[2], NULL, 10), put(f[3], &cursor),
                0, -1, 0, put(f[4], &cursor), NULL };
        else
            ((SHARE_INFO_1 *)block)[k++] = (SHARE_INFO_1){ put(f[1], &cursor), strtoul(f[2], NULL, 10), put(f[3], &cursor) };
    }
    status = !known ? 53 : level == 2 && !admin ? 5 : 0;
    if (status)
    {
        free(block);
        block = NULL;
        k = 0;
    }
    *bufptr = block;
    *entriesread = *totalentries = k;
    return status;
}

uint32_t NetApiBufferFree(void *buffer)
{
    free(buffer);
    return 0;
}
