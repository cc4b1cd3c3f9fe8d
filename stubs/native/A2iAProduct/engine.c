/* Plain stand-in of the recognition engine's native library, which can't be had here: the build
 * makes it libA2iAProduct.so, which Mono loads for BrivoMex.CoreAI/ManagedWrapper.cs.
 * It holds the exports that BrivoMex.CoreAI's Engine and OOAPI classes reach, but for SetEngineLibraryLocation
 * and the marshalling self-tests (CNA_DummyForTest*), and follows the wrapper's protocol: strings
 * come in as UTF-16 and go out as malloc'd UTF-8 with a must-free flag, ids are uint64, every CNA_
 * call returns NULL or an error object.
 * It recognises nothing. A request's results are computed from what it holds when it is opened:
 * its document's values, echoed under "Output.", and for each page the image's format, pixel size,
 * byte size and Adler-32 checksum. Requests are done when opened, so GetResult never waits.
 * Identify refuses every password. A document table file holds one document name a line, the first
 * being the default; blank lines and lines starting with '#' are skipped. An image file holds one
 * image (PNG, BMP, JPEG, TIFF, or the "Byte" layout); a relative image file name is looked up under
 * the relative image search folder when one is set. A value read as a string is its plain text, or
 * in the display forms its text as DumpAPI shows it. */
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>

enum { E_INIT = 1, E_ID, E_PATH, E_TYPE, E_FILE, E_NAME, E_IMAGE, E_ARG, E_LICENCE, E_NOPAGE, E_LAST };
static const char *messages[E_LAST] = { "", "engine not initialised", "unknown object id",
    "no value at this path", "value of another type", "file cannot be read or written",
    "document name not in the table", "image not supported", "bad argument",
    "identification refused", "document page without image" };

enum { K_PARAM, K_CHANNEL, K_TABLE, K_DOC, K_PAGES, K_REQUEST };
static const char *kinds[] = { "channel parameters", "channel", "document table", "document", "page set", "request" };
#define VALUED (1 << K_PARAM | 1 << K_DOC | 1 << K_REQUEST)
#define PAGED (1 << K_DOC | 1 << K_PAGES)

enum { V_NUM, V_FLOAT, V_STRING, V_BUFFER, V_CHAR, V_COUNT };

typedef struct Value { char *path; int type; int64_t num; float f; uint8_t *data; uint32_t len; struct Value *next; } Value;
typedef struct { char format[8]; int64_t width, height, size, checksum; } Page;
typedef struct Obj {
    uint64_t id;
    int kind;
    Value *values;
    Page *pages;
    uint32_t npages;
    char *text;                                         /* table: the file's text; document: its name */
    int64_t mode, maxProcess, maxResponse, threads, persistent;                          /* channel */
    uint64_t channel;                                                                    /* request */
    int64_t state, times[4];
    struct Obj *next;
} Obj;
typedef struct { int ready, log; uint64_t next; Obj *objs; char *imageDir; } Engine;
typedef struct { int code; char text[512]; } Error;

#define TRY(call) do { void *e_ = (call); if (e_) return e_; } while (0)

/* ---- errors and output ---- */

static void *fail(int code, const char *fmt, ...)
{
    Error *e = malloc(sizeof *e);
    va_list a;
    e->code = code;
    int n = snprintf(e->text, sizeof e->text, "%s: ", messages[code]);
    va_start(a, fmt);
    vsnprintf(e->text + n, sizeof e->text - n, fmt, a);
    va_end(a);
    return e;
}

int getErrorCode(void *e) { return ((Error *)e)->code; }
const char *getErrorDescription(void *e) { return ((Error *)e)->text; }
void releaseError(void *e) { free(e); }
void CNA__FreeOutputStringOrBuffer(void *inst, void *p) { free(p); }

static void *text(const char *s, char **out, int32_t *mustFree)
{
    *out = strdup(s);
    *mustFree = 1;
    return NULL;
}

static char *utf8(const uint16_t *s)
{
    size_t n = 0;
    while (s && s[n]) n++;
    char *r = malloc(3 * n + 1), *d = r;      /* a surrogate pair takes 4 bytes for 2 units */
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *d++ = c;
        else if (c < 0x800) { *d++ = 0xC0 | c >> 6; *d++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *d++ = 0xE0 | c >> 12; *d++ = 0x80 | (c >> 6 & 63); *d++ = 0x80 | (c & 63); }
        else { *d++ = 0xF0 | c >> 18; *d++ = 0x80 | (c >> 12 & 63); *d++ = 0x80 | (c >> 6 & 63); *d++ = 0x80 | (c & 63); }
    }
    *d = 0;
    return r;
}

static int64_t now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_REALTIME, &t);
    return (int64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

/* ---- objects ---- */

static void *ready(Engine *g)
{
    return g && g->ready ? NULL : fail(E_INIT, "call Init first");
}

static void *get(Engine *g, uint64_t id, int wanted, Obj **out)
{
    TRY(ready(g));
    for (Obj *o = g->objs; o; o = o->next)
        if (o->id == id && (wanted >> o->kind & 1)) { *out = o; return NULL; }
    return fail(E_ID, "%llu", (unsigned long long)id);
}

static Obj *add(Engine *g, int kind, uint64_t *id)
{
    Obj *o = calloc(1, sizeof *o);
    o->id = *id = g->next++;
    o->kind = kind;
    o->next = g->objs;
    g->objs = o;
    if (g->log) fprintf(stderr, "engine: opened %s %llu\n", kinds[kind], (unsigned long long)o->id);
    return o;
}

static void drop(Engine *g, Obj *o)
{
    Obj **p = &g->objs;
    while (*p != o) p = &(*p)->next;
    *p = o->next;
    if (g->log) fprintf(stderr, "engine: closed %s %llu\n", kinds[o->kind], (unsigned long long)o->id);
    for (Value *v = o->values, *n; v; v = n) { n = v->next; free(v->path); free(v->data); free(v); }
    free(o->pages);
    free(o->text);
    free(o);
}

static void *close_obj(void *inst, uint64_t id, int kind)
{
    Obj *o;
    TRY(get(inst, id, 1 << kind, &o));
    drop(inst, o);
    return NULL;
}

void *new_A2iAProductObject(void)
{
    Engine *g = calloc(1, sizeof *g);
    g->next = (1ULL << 32) + 1;                 /* ids use the full 64-bit width */
    return g;
}

void *CNA_Close(void *inst)
{
    Engine *g = inst;
    if (g) {
        while (g->objs) drop(g, g->objs);
        g->ready = 0;
    }
    return g ? NULL : fail(E_ARG, "no engine object");
}

void delete_A2iAProductObject(void *inst)
{
    if (inst) {
        CNA_Close(inst);
        free(((Engine *)inst)->imageDir);
    }
    free(inst);
}

void *CNA_Init(void *inst, const uint16_t *paramDir, const uint16_t *engineLibPath, const uint16_t *enginePath)
{
    Engine *g = inst;
    struct stat st;
    char *dir = utf8(paramDir);
    g->ready = stat(dir, &st) == 0 && S_ISDIR(st.st_mode);
    void *e = g->ready ? NULL : fail(E_FILE, "parameter folder '%s'", dir);
    free(dir);
    return e;
}

void *CNA_GetEngineVersionString(void *inst, char **s, int32_t *mustFree) { TRY(ready(inst)); return text("native stand-in 1.0", s, mustFree); }
void *CNA_GetAPIVersionString(void *inst, char **s, int32_t *mustFree) { return text("0.0.5.0", s, mustFree); }

void *CNA_Identify(void *inst, const uint16_t *password)
{
    TRY(ready(inst));
    return fail(E_LICENCE, "this stand-in holds no licence");
}

void *CNA_GetErrorMessage(void *inst, int64_t code, char **s, int32_t *mustFree)
{
    char unknown[48];
    snprintf(unknown, sizeof unknown, "unknown error code %lld", (long long)code);
    return text(code > 0 && code < E_LAST ? messages[code] : unknown, s, mustFree);
}

void *CNA_EventLog(void *inst, const uint16_t *yesOrNo)
{
    static const char *words[] = { "N", "0", "F", "No", "False", "Y", "1", "T", "Yes", "True" };
    Engine *g = inst;
    TRY(ready(g));
    char *w = utf8(yesOrNo);
    int i = 0;
    while (i < 10 && strcasecmp(w, words[i])) i++;
    void *e = i < 10 ? NULL : fail(E_ARG, "'%s' is neither yes nor no", w);
    if (!e) g->log = i >= 5;
    free(w);
    return e;
}

/* ---- values by path ---- */

static Value *find(Obj *o, const char *path)
{
    Value *v = o->values;
    while (v && strcmp(v->path, path)) v = v->next;
    return v;
}

static void put(Obj *o, const char *path, int type, int64_t num, float f, const void *data, uint32_t len)
{
    Value **p = &o->values;
    while (*p && strcmp((*p)->path, path)) p = &(*p)->next;
    if (!*p) { *p = calloc(1, sizeof **p); (*p)->path = strdup(path); }
    Value *v = *p;
    free(v->data);
    v->type = type;
    v->num = num;
    v->f = f;
    v->data = malloc(len + 1);
    memcpy(v->data, data, len);
    v->data[len] = 0;
    v->len = len;
}

static void *set(void *inst, uint64_t id, const uint16_t *path, int type, int64_t num, float f, const void *data, uint32_t len)
{
    Obj *o;
    TRY(get(inst, id, VALUED, &o));
    char *p = utf8(path);
    put(o, p, type, num, f, data, len);
    free(p);
    return NULL;
}

/* The value at path, of the given type (-1: any). */
static void *value(void *inst, uint64_t id, const uint16_t *path, int type, Value **out)
{
    Obj *o;
    TRY(get(inst, id, VALUED, &o));
    char *p = utf8(path);
    Value *v = *out = find(o, p);
    void *e = !v ? fail(E_PATH, "'%s'", p) : type >= 0 && v->type != type ? fail(E_TYPE, "'%s'", p) : NULL;
    free(p);
    return e;
}

void *CNA_SetNumValue(void *inst, uint64_t id, const uint16_t *path, int64_t v) { return set(inst, id, path, V_NUM, v, 0, "", 0); }
void *CNA_SetFloatValue(void *inst, uint64_t id, const uint16_t *path, float v) { return set(inst, id, path, V_FLOAT, 0, v, "", 0); }
void *CNA_SetCharValue(void *inst, uint64_t id, const uint16_t *path, uint16_t v) { return set(inst, id, path, V_CHAR, v, 0, "", 0); }
void *CNA_SetItemCount(void *inst, uint64_t id, const uint16_t *path, uint32_t v) { return set(inst, id, path, V_COUNT, v, 0, "", 0); }
void *CNA_SetBufferValue(void *inst, uint64_t id, const uint16_t *path, const uint8_t *v, uint32_t size) { return set(inst, id, path, V_BUFFER, 0, 0, v, size); }

void *CNA_SetStringValue(void *inst, uint64_t id, const uint16_t *path, const uint16_t *v)
{
    char *s = utf8(v);
    void *e = set(inst, id, path, V_STRING, 0, 0, s, strlen(s));
    free(s);
    return e;
}

void *CNA_GetNumValue(void *inst, uint64_t id, const uint16_t *path, int64_t *out) { Value *v; TRY(value(inst, id, path, V_NUM, &v)); *out = v->num; return NULL; }
void *CNA_GetFloatValue(void *inst, uint64_t id, const uint16_t *path, float *out) { Value *v; TRY(value(inst, id, path, V_FLOAT, &v)); *out = v->f; return NULL; }
void *CNA_GetCharValue(void *inst, uint64_t id, const uint16_t *path, uint16_t *out) { Value *v; TRY(value(inst, id, path, V_CHAR, &v)); *out = v->num; return NULL; }
void *CNA_GetItemCount(void *inst, uint64_t id, const uint16_t *path, uint32_t *out) { Value *v; TRY(value(inst, id, path, V_COUNT, &v)); *out = v->num; return NULL; }
void *CNA_GetStringValue(void *inst, uint64_t id, const uint16_t *path, char **out, int32_t *mustFree) { Value *v; TRY(value(inst, id, path, V_STRING, &v)); return text((char *)v->data, out, mustFree); }

void *CNA_GetBufferValue(void *inst, uint64_t id, const uint16_t *path, uint8_t **out, uint32_t *size, int32_t *mustFree)
{
    Value *v;
    TRY(value(inst, id, path, V_BUFFER, &v));
    *out = malloc(v->len + 1);                  /* never NULL, even when empty */
    memcpy(*out, v->data, v->len);
    *size = v->len;
    *mustFree = 1;
    return NULL;
}

/* Writes a buffer value's bytes to the file. */
void *CNA_WriteBufferToFile(void *inst, uint64_t id, const uint16_t *path, const uint16_t *outputFileName)
{
    Value *v;
    TRY(value(inst, id, path, V_BUFFER, &v));
    char *file = utf8(outputFileName);
    FILE *f = fopen(file, "wb");
    int ok = f && fwrite(v->data, 1, v->len, f) == v->len;
    if (f && fclose(f)) ok = 0;
    void *e = ok ? NULL : fail(E_FILE, "'%s'", file);
    free(file);
    return e;
}

/* ---- values as text ---- */

/* A value as plain text (a string's or buffer's bytes, the character, the number; a float in the
   fewest digits that read back to it) or as DumpAPI shows it (display). */
static void show(FILE *f, const Value *v, int display)
{
    uint16_t c[2] = { v->num, 0 };
    char *s = utf8(c), g[32];
    int d = display ? 6 : 1;
    do snprintf(g, sizeof g, "%.*g", d, v->f); while (!display && strtof(g, NULL) != v->f && d++ < 9);
    switch (v->type) {
    case V_NUM: fprintf(f, "%lld", (long long)v->num); break;
    case V_FLOAT: fputs(g, f); break;
    case V_STRING: fprintf(f, display ? "\"%s\"" : "%s", (char *)v->data); break;
    case V_BUFFER: if (display) fprintf(f, "<%u bytes>", v->len); else fwrite(v->data, 1, v->len, f); break;
    case V_CHAR: if (display) fprintf(f, "U+%04X", (unsigned)v->num); else fputs(s, f); break;
    case V_COUNT: fprintf(f, display ? "[%lld items]" : "%lld", (long long)v->num); break;
    }
    free(s);
}

/* CP1252 bytes 0x80-0x9F in Unicode; the five it leaves undefined stand for themselves. */
static const uint16_t cp1252[32] = { 0x20AC, 0x81, 0x201A, 0x192, 0x201E, 0x2026, 0x2020, 0x2021, 0x2C6, 0x2030,
    0x160, 0x2039, 0x152, 0x8D, 0x17D, 0x8F, 0x90, 0x2018, 0x2019, 0x201C, 0x201D, 0x2022, 0x2013, 0x2014, 0x2DC,
    0x2122, 0x161, 0x203A, 0x153, 0x9D, 0x17E, 0x178 };
static const char *outputs[] = { "BufferRaw", "EscapeC", "EscapeXML", "BufferCP1252ToUTF8", "BufferUTF8ToCP1252",
    "BufferCheckNotBinary", "BufferCheckUTF8", "BufferCheckCP1252" };     /* outputs[i] sets flag 1 << i */
enum { O_C = 2, O_XML = 4, O_FROM1252 = 8, O_TO1252 = 16, O_TEXT = 32, O_UTF8 = 64, O_1252 = 128 };
static const char xmlChars[] = "&<>\"'", *xmlNames[] = { "&amp;", "&lt;", "&gt;", "&quot;", "&apos;" };
static const char cChars[] = "\a\b\f\n\r\t\v\\\"", cNames[] = "abfnrtv\\\"";

/* The code point of the UTF-8 sequence at s (n bytes at most) and its length; -1 if it is none. */
static int32_t decode(const uint8_t *s, size_t n, size_t *len)
{
    size_t k = *s < 0x80 ? 1 : *s < 0xC2 ? 0 : *s < 0xE0 ? 2 : *s < 0xF0 ? 3 : *s < 0xF5 ? 4 : 0;
    int32_t c = k > 1 ? *s & 0x7F >> k : *s;
    for (size_t i = 1; i < k; i++) {
        if (i >= n || (s[i] & 0xC0) != 0x80) return -1;
        c = c << 6 | (s[i] & 63);
    }
    *len = k;
    return !k || (k == 3 && c < 0x800) || (k == 4 && c < 0x10000) || c > 0x10FFFF || (c >= 0xD800 && c < 0xE000) ? -1 : c;
}

/* The value's text under the output options named in option (StringOutput names, separated by
   spaces, commas or '|'; the Buffer ones act on a buffer's bytes only), cut to max characters
   unless max is 0. */
static void *as_text(void *inst, uint64_t id, const uint16_t *path, int type, int display, const uint16_t *option, uint32_t max, char **out, int32_t *mustFree)
{
    Value *v;
    TRY(value(inst, id, path, type, &v));
    char *opt = utf8(option), *rest, *t, *r;
    size_t n, m, len = 1;
    int flags = 0;
    void *e = NULL;
    for (char *w = strtok_r(opt, " ,|", &rest); w && !e; w = strtok_r(NULL, " ,|", &rest)) {
        int i = 0;
        while (i < 8 && strcasecmp(w, outputs[i])) i++;
        if (i < 8) flags |= 1 << i; else e = fail(E_ARG, "output option '%s'", w);
    }
    free(opt);
    if (e) return e;
    if (v->type != V_BUFFER || display) flags &= O_C | O_XML;
    FILE *f = open_memstream(&t, &n);
    show(f, v, display);
    fclose(f);
    f = open_memstream(&r, &m);
    for (size_t i = 0; i < n && !e; i += len) {
        const uint8_t *s = (uint8_t *)t + i;
        int32_t c = flags & (O_UTF8 | O_TO1252) ? decode(s, n - i, &len) : (len = 1, *s), k = 0;
        const char *pc = c > 0 && c < 0x80 ? strchr(cChars, c) : NULL, *px = c > 0 && c < 0x80 ? strchr(xmlChars, c) : NULL;
        if (c < 0) e = fail(E_ARG, "byte %zu starts no UTF-8 character", i);
        else if (!c && flags & (O_TEXT | O_UTF8 | O_1252)) e = fail(E_ARG, "byte %zu is 0", i);
        else if (flags & O_1252 && c >= 0x80 && c < 0xA0 && cp1252[c - 0x80] == c) e = fail(E_ARG, "byte %zu is no CP1252", i);
        else if (flags & O_FROM1252 && c >= 0x80) {
            uint16_t u[2] = { c < 0xA0 ? cp1252[c - 0x80] : c, 0 };
            char *x = utf8(u);
            fputs(x, f);
            free(x);
        } else if (flags & O_TO1252 && c >= 0x80 && (c < 0xA0 || c > 0xFF)) {
            while (k < 32 && cp1252[k] != c) k++;
            if (k < 32) fputc(0x80 + k, f); else e = fail(E_ARG, "U+%04X is not in CP1252", (unsigned)c);
        } else if (flags & O_TO1252 && c >= 0x80) fputc(c, f);
        else if (flags & O_C && (pc || c < 0x20 || c == 0x7F)) pc ? fprintf(f, "\\%c", cNames[pc - cChars]) : fprintf(f, "\\%03o", (unsigned)c);
        else if (flags & O_XML && (px || c < 0x20 || c == 0x7F)) px ? fputs(xmlNames[px - xmlChars], f) : fprintf(f, "&#x%X;", (unsigned)c);
        else fwrite(s, 1, len, f);
    }
    fclose(f);
    for (size_t i = 0, k = 0; max && i < m; i++)
        if ((flags & O_TO1252 || (r[i] & 0xC0) != 0x80) && k++ == max) { r[i] = 0; break; }
    free(t);
    if (e) { free(r); return e; }
    *out = r;
    *mustFree = 1;
    return NULL;
}

void *CNA_GetValueAsString(void *inst, uint64_t id, const uint16_t *path, char **s, int32_t *mustFree) { return as_text(inst, id, path, -1, 0, NULL, 0, s, mustFree); }
void *CNA_GetValueAsDisplayString(void *inst, uint64_t id, const uint16_t *path, char **s, int32_t *mustFree) { return as_text(inst, id, path, -1, 1, NULL, 0, s, mustFree); }
void *CNA_GetStringValueFormatted(void *inst, uint64_t id, const uint16_t *path, const uint16_t *option, char **s, int32_t *mustFree) { return as_text(inst, id, path, V_STRING, 0, option, 0, s, mustFree); }
void *CNA_GetValueAsStringFormatted(void *inst, uint64_t id, const uint16_t *path, const uint16_t *option, char **s, int32_t *mustFree) { return as_text(inst, id, path, -1, 0, option, 0, s, mustFree); }

void *CNA_GetValueAsDisplayStringFormatted(void *inst, uint64_t id, const uint16_t *path, const uint16_t *option, uint32_t maxLength, char **s, int32_t *mustFree)
{
    return as_text(inst, id, path, -1, 1, option, maxLength, s, mustFree);
}

/* The object's values whose path starts with apiPath, one "path = value" a line, written to
   outputFileName when one is given. */
void *CNA_DumpAPI(void *inst, uint64_t id, const uint16_t *outputFileName, const uint16_t *apiPath, char **s, int32_t *mustFree)
{
    Obj *o;
    TRY(get(inst, id, VALUED, &o));
    char *prefix = utf8(apiPath), *file = utf8(outputFileName), *dump;
    size_t size;
    FILE *f = open_memstream(&dump, &size);
    for (Value *v = o->values; v; v = v->next) {
        if (strncmp(v->path, prefix, strlen(prefix))) continue;
        fprintf(f, "%s = ", v->path);
        show(f, v, 1);
        fputc('\n', f);
    }
    fclose(f);
    FILE *out = *file ? fopen(file, "w") : NULL;
    void *e = *file && !out ? fail(E_FILE, "'%s'", file) : NULL;
    if (out) { fputs(dump, out); fclose(out); }
    if (!e) { *s = dump; *mustFree = 1; } else free(dump);
    free(prefix);
    free(file);
    return e;
}

/* ---- channels ---- */

void *CNA_CreateChannelParam(void *inst, uint64_t *id) { TRY(ready(inst)); add(inst, K_PARAM, id); return NULL; }
void *CNA_CloseChannelParam(void *inst, uint64_t id) { return close_obj(inst, id, K_PARAM); }
void *CNA_CloseChannel(void *inst, uint64_t id) { return close_obj(inst, id, K_CHANNEL); }

void *CNA_OpenChannelMode(void *inst, uint64_t paramId, int64_t timeOut, int64_t resultMode, int64_t maxProcessTime, int64_t maxResponseTime, uint64_t *id)
{
    Obj *p;
    TRY(ready(inst));
    if (paramId) TRY(get(inst, paramId, 1 << K_PARAM, &p));
    Obj *c = add(inst, K_CHANNEL, id);
    c->mode = resultMode;
    c->maxProcess = maxProcessTime;
    c->maxResponse = maxResponseTime;
    return NULL;
}

/* The plain opens: OpenChannel in FIFO order (legacy mode), OpenChannelWithParam in the mode form's
   default mode; both with the time-outs picked by the API (0). */
void *CNA_OpenChannel(void *inst, uint64_t *id) { return CNA_OpenChannelMode(inst, 0, 0, 0, 0, 0, id); }
void *CNA_OpenChannelWithParam(void *inst, uint64_t paramId, int64_t timeOut, uint64_t *id) { return CNA_OpenChannelMode(inst, paramId, timeOut, 2, 0, 0, id); }

/* Reads (out != NULL) or writes one setting of a channel, found at its offset in Obj. */
static void *setting(void *inst, uint64_t id, size_t at, int64_t *out, int64_t v)
{
    Obj *c;
    TRY(get(inst, id, 1 << K_CHANNEL, &c));
    int64_t *field = (int64_t *)((char *)c + at);
    if (out) *out = *field; else *field = v;
    return NULL;
}

void *CNA_SetResultMode(void *inst, uint64_t id, int64_t v) { return setting(inst, id, offsetof(Obj, mode), NULL, v); }
void *CNA_GetResultMode(void *inst, uint64_t id, int64_t *v) { return setting(inst, id, offsetof(Obj, mode), v, 0); }
void *CNA_SetMaxProcessTime(void *inst, uint64_t id, int64_t v) { return setting(inst, id, offsetof(Obj, maxProcess), NULL, v); }
void *CNA_GetMaxProcessTime(void *inst, uint64_t id, int64_t *v) { return setting(inst, id, offsetof(Obj, maxProcess), v, 0); }
void *CNA_SetMaxResponseTime(void *inst, uint64_t id, int64_t v) { return setting(inst, id, offsetof(Obj, maxResponse), NULL, v); }
void *CNA_GetMaxResponseTime(void *inst, uint64_t id, int64_t *v) { return setting(inst, id, offsetof(Obj, maxResponse), v, 0); }
void *CNA_SetBackgroundThreadConfig(void *inst, uint64_t id, int64_t v) { return setting(inst, id, offsetof(Obj, threads), NULL, v); }
void *CNA_GetBackgroundThreadConfig(void *inst, uint64_t id, int64_t *v) { return setting(inst, id, offsetof(Obj, threads), v, 0); }

/* Persistent data: the channel counts the tables uploaded to it; requests report that count. */
void *CNA_UploadDocumentTablePersistentData(void *inst, uint64_t tableId, uint64_t channelId)
{
    Obj *t, *c;
    TRY(get(inst, tableId, 1 << K_TABLE, &t));
    TRY(get(inst, channelId, 1 << K_CHANNEL, &c));
    c->persistent++;
    return NULL;
}

void *CNA_FreeAllPersistents(void *inst, uint64_t id) { return setting(inst, id, offsetof(Obj, persistent), NULL, 0); }

/* ---- document tables and documents ---- */

static uint8_t *load(const char *file, uint32_t *size)
{
    FILE *f = fopen(file, "rb");
    long n = -1;
    if (f && !fseek(f, 0, SEEK_END)) n = ftell(f);
    if (n < 0) { if (f) fclose(f); return NULL; }
    uint8_t *b = malloc(n + 1);
    fseek(f, 0, SEEK_SET);
    *size = fread(b, 1, n, f);
    b[*size] = 0;
    fclose(f);
    return b;
}

/* The first document name of a table's text (name NULL), or the one equal to name; NULL if none. */
static char *document_name(const char *table, const char *name)
{
    for (const char *line = table; *line; ) {
        size_t n = strcspn(line, "\r\n"), skip = strspn(line, " \t");
        const char *s = line + skip;
        while (n > skip && strchr(" \t", line[n - 1])) n--;
        size_t len = n > skip ? n - skip : 0;
        if (len && *s != '#' && (!name || (strlen(name) == len && !strncmp(s, name, len)))) return strndup(s, len);
        line += strcspn(line, "\n");
        if (*line) line++;
    }
    return NULL;
}

void *CNA_OpenDocumentTable(void *inst, const uint16_t *fileName, uint64_t *id)
{
    uint32_t size;
    TRY(ready(inst));
    char *file = utf8(fileName), *table = (char *)load(file, &size), *first = table ? document_name(table, NULL) : NULL;
    void *e = !first ? fail(E_FILE, "'%s' is no document table", file) : NULL;
    if (!e) add(inst, K_TABLE, id)->text = table; else free(table);
    free(first);
    free(file);
    return e;
}

void *CNA_CloseDocumentTable(void *inst, uint64_t id) { return close_obj(inst, id, K_TABLE); }
void *CNA_CloseDocument(void *inst, uint64_t id) { return close_obj(inst, id, K_DOC); }

static void *open_document(void *inst, uint64_t tableId, const char *name, uint64_t *id)
{
    Obj *t;
    TRY(get(inst, tableId, 1 << K_TABLE, &t));
    char *found = document_name(t->text, name);
    if (!found) return fail(E_NAME, "'%s'", name);
    add(inst, K_DOC, id)->text = found;
    return NULL;
}

void *CNA_GetDefaultDocument(void *inst, uint64_t tableId, uint64_t *id) { return open_document(inst, tableId, NULL, id); }

void *CNA_GetDocumentByName(void *inst, uint64_t tableId, const uint16_t *documentName, uint64_t *id)
{
    char *name = utf8(documentName);
    void *e = open_document(inst, tableId, name, id);
    free(name);
    return e;
}

/* ---- pages ---- */

static uint32_t be16(const uint8_t *p) { return p[0] << 8 | p[1]; }
static uint32_t be32(const uint8_t *p) { return (uint32_t)p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3]; }
static uint32_t le32(const uint8_t *p) { return (uint32_t)p[3] << 24 | p[2] << 16 | p[1] << 8 | p[0]; }
static uint32_t tiff16(const uint8_t *p, int big) { return big ? be16(p) : (uint32_t)(p[1] << 8 | p[0]); }
static uint32_t tiff32(const uint8_t *p, int big) { return big ? be32(p) : le32(p); }

/* Fills the page from the image bytes. type names the format ("Png", "image/png", ...), or is
   "" / "content" to take it from the content, or "extension" to take it from the file name. */
static void *image(Page *pg, const uint8_t *b, uint32_t n, const char *type, const char *file)
{
    static const char *extensions[] = { "png", "Png", "bmp", "Bmp", "jpg", "Jpeg", "jpeg", "Jpeg", "tif", "Tiff", "tiff", "Tiff" };
    const char *dot = file ? strrchr(file, '.') : NULL, *f = NULL;
    int64_t w = 0, h = 0;
    if (!strncasecmp(type, "image/", 6)) type += 6;
    if (!strcasecmp(type, "content")) type = "";
    if (!strcasecmp(type, "extension")) {
        type = "";
        for (int i = 0; dot && i < 12; i += 2) if (!strcasecmp(dot + 1, extensions[i])) type = extensions[i + 1];
    }
    if (!strcasecmp(type, "Byte") && n >= 8) { f = "Byte"; w = le32(b); h = le32(b + 4); }
    else if (n >= 24 && !memcmp(b, "\x89PNG\r\n\x1a\n", 8)) { f = "Png"; w = be32(b + 16); h = be32(b + 20); }
    else if (n >= 26 && !memcmp(b, "BM", 2)) { f = "Bmp"; w = (int32_t)le32(b + 18); h = llabs((int32_t)le32(b + 22)); }
    else if (n >= 4 && b[0] == 0xFF && b[1] == 0xD8) {
        f = "Jpeg";
        for (uint32_t i = 2; i + 9 < n && b[i] == 0xFF; i += 2 + be16(b + i + 2)) {
            uint8_t m = b[i + 1];
            if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = be16(b + i + 5); w = be16(b + i + 7); break; }
        }
    } else if (n >= 8 && (!memcmp(b, "II*\0", 4) || !memcmp(b, "MM\0*", 4))) {
        int big = b[0] == 'M';
        uint64_t ifd = tiff32(b + 4, big);
        f = "Tiff";
        for (uint32_t i = 0; ifd + 2 <= n && i < tiff16(b + ifd, big) && ifd + 14 + 12 * i <= n; i++) {
            const uint8_t *e = b + ifd + 2 + 12 * i;
            uint32_t v = tiff16(e + 2, big) == 3 ? tiff16(e + 8, big) : tiff32(e + 8, big);
            if (tiff16(e, big) == 256) w = v;
            if (tiff16(e, big) == 257) h = v;
        }
    }
    if (!f) return fail(E_IMAGE, "%u bytes of no known image format", n);
    if (*type && strcasecmp(type, f)) return fail(E_IMAGE, "the image is %s, not %s", f, type);
    uint32_t a = 1, s = 0;
    for (uint32_t i = 0; i < n; i++) { a = (a + b[i]) % 65521; s = (s + a) % 65521; }
    snprintf(pg->format, sizeof pg->format, "%s", f);
    pg->width = w;
    pg->height = h;
    pg->size = n;
    pg->checksum = (int64_t)s << 16 | a;
    return NULL;
}

/* Page index at: 0.. replaces that page, -1 (last) the last one, at or past the end appends. */
static void place(Obj *o, const Page *pg, int64_t at)
{
    if (at < 0) at = o->npages ? o->npages - 1 : 0;
    if (at >= o->npages) {
        o->pages = realloc(o->pages, ++o->npages * sizeof *pg);
        at = o->npages - 1;
    }
    o->pages[at] = *pg;
}

static void *image_file(Engine *g, const uint16_t *fileName, const uint16_t *imageType, int64_t imageIndex, Page *pg)
{
    uint32_t n;
    char *name = utf8(fileName), *type = utf8(imageType), *dir = g->imageDir && *name != '/' ? g->imageDir : "";
    char *file = malloc(strlen(dir) + strlen(name) + 2);
    sprintf(file, "%s%s%s", dir, *dir ? "/" : "", name);
    free(name);
    uint8_t *b = load(file, &n);
    void *e = imageIndex != 0 && imageIndex != -1 ? fail(E_ARG, "image index %lld, a file holds one image", (long long)imageIndex)
            : !b ? fail(E_FILE, "'%s'", file) : image(pg, b, n, type, file);
    free(b);
    free(file);
    free(type);
    return e;
}

static void *image_buffer(const uint8_t *buffer, uint32_t size, const uint16_t *imageType, Page *pg)
{
    char *type = utf8(imageType);
    void *e = image(pg, buffer, size, type, NULL);
    free(type);
    return e;
}

void *CNA_SetPageIFromFile(void *inst, uint64_t id, const uint16_t *fileName, const uint16_t *imageType, int64_t targetPageIndex, int64_t imageIndex)
{
    Obj *o;
    Page pg;
    TRY(get(inst, id, PAGED, &o));
    TRY(image_file(inst, fileName, imageType, imageIndex, &pg));
    place(o, &pg, targetPageIndex);
    return NULL;
}

void *CNA_SetPagesFromFile(void *inst, uint64_t id, const uint16_t *fileName, const uint16_t *imageType, int64_t imageStartIndex, int64_t imageEndIndex)
{
    Obj *o;
    Page pg;
    TRY(get(inst, id, PAGED, &o));
    TRY(image_file(inst, fileName, imageType, imageStartIndex, &pg));
    o->npages = 0;
    place(o, &pg, 0);
    return NULL;
}

void *CNA_SetPageIFromBuffer(void *inst, uint64_t id, const uint8_t *buffer, uint32_t size, const uint16_t *imageType, int64_t targetPageIndex)
{
    Obj *o;
    Page pg;
    TRY(get(inst, id, PAGED, &o));
    TRY(image_buffer(buffer, size, imageType, &pg));
    place(o, &pg, targetPageIndex);
    return NULL;
}

void *CNA_PageFromFile(void *inst, const uint16_t *fileName, const uint16_t *imageType, int64_t imageIndex, uint64_t *id)
{
    Page pg;
    TRY(ready(inst));
    TRY(image_file(inst, fileName, imageType, imageIndex, &pg));
    place(add(inst, K_PAGES, id), &pg, 0);
    return NULL;
}

/* A file holds one image, so the range holds at most the one at imageStartIndex. */
void *CNA_PagesFromFile(void *inst, const uint16_t *fileName, const uint16_t *imageType, int64_t imageStartIndex, int64_t imageEndIndex, uint64_t *id)
{
    return CNA_PageFromFile(inst, fileName, imageType, imageStartIndex, id);
}

void *CNA_PageFromBuffer(void *inst, const uint8_t *buffer, uint32_t size, const uint16_t *imageType, uint64_t *id)
{
    Page pg;
    TRY(ready(inst));
    TRY(image_buffer(buffer, size, imageType, &pg));
    place(add(inst, K_PAGES, id), &pg, 0);
    return NULL;
}

void *CNA_ClosePages(void *inst, uint64_t id) { return close_obj(inst, id, K_PAGES); }

void *CNA_SetRelativeImageSearchDir(void *inst, const uint16_t *dir)
{
    Engine *g = inst;
    TRY(ready(g));
    free(g->imageDir);
    g->imageDir = utf8(dir);
    return NULL;
}

void *CNA_GetRelativeImageSearchDir(void *inst, char **s, int32_t *mustFree)
{
    Engine *g = inst;
    TRY(ready(g));
    return text(g->imageDir ? g->imageDir : "", s, mustFree);
}

void *CNA_GetPageCount(void *inst, uint64_t id, uint32_t *count)
{
    Obj *o;
    TRY(get(inst, id, PAGED, &o));
    *count = o->npages;
    return NULL;
}

/* Existing pages are kept; added ones hold no image. */
void *CNA_SetPageCount(void *inst, uint64_t id, uint32_t count)
{
    Obj *o;
    TRY(get(inst, id, PAGED, &o));
    o->pages = realloc(o->pages, (count + 1) * sizeof *o->pages);
    if (count > o->npages) memset(o->pages + o->npages, 0, (count - o->npages) * sizeof *o->pages);
    o->npages = count;
    return NULL;
}

/* Copies the source's first page (all pages when all is set) to index at of the target, after
   emptying the target when replace is set. */
static void *copy_pages(void *inst, uint64_t target, uint64_t source, int64_t at, int all, int replace)
{
    Obj *t, *s;
    TRY(get(inst, target, PAGED, &t));
    TRY(get(inst, source, PAGED, &s));
    if (!all && !s->npages) return fail(E_ARG, "%s %llu has no page", kinds[s->kind], (unsigned long long)source);
    uint32_t n = all ? s->npages : 1;
    Page *pages = malloc((n + 1) * sizeof *pages);
    memcpy(pages, s->pages, n * sizeof *pages);
    if (replace) t->npages = 0;
    for (uint32_t i = 0; i < n; i++) place(t, &pages[i], all ? INT64_MAX : at);
    free(pages);
    return NULL;
}

void *CNA_SetPagesFrom(void *inst, uint64_t target, uint64_t source) { return copy_pages(inst, target, source, 0, 1, 1); }
void *CNA_SetPageIFrom(void *inst, uint64_t target, uint64_t source, int64_t targetPageIndex) { return copy_pages(inst, target, source, targetPageIndex, 0, 0); }
void *CNA_AddPageFrom(void *inst, uint64_t target, uint64_t source) { return copy_pages(inst, target, source, INT64_MAX, 0, 0); }
void *CNA_AddPagesFrom(void *inst, uint64_t target, uint64_t source) { return copy_pages(inst, target, source, INT64_MAX, 1, 0); }

/* ---- requests ---- */

static void put_num(Obj *o, const char *path, int64_t v) { put(o, path, V_NUM, v, 0, "", 0); }
static void put_string(Obj *o, const char *path, const char *v) { put(o, path, V_STRING, 0, 0, v, strlen(v)); }

/* The request's results, from the document and the channel as they are now. */
static void recognise(Engine *g, Obj *r, Obj *c, Obj *d)
{
    char path[80], context[80] = "";
    int64_t status = d->npages ? 0 : E_NOPAGE;
    if (status) snprintf(context, sizeof context, "the document has no page");
    for (Value *v = d->values; v; v = v->next) {
        char *echo = malloc(strlen(v->path) + 8);
        sprintf(echo, "Output.%s", v->path);
        put(r, echo, v->type, v->num, v->f, v->data, v->len);
        free(echo);
    }
    put_string(r, "Output.document", d->text);
    put_num(r, "Output.persistentTables", c->persistent);
    put(r, "Output.pages", V_COUNT, d->npages, 0, "", 0);
    for (uint32_t i = 0; i < d->npages; i++) {
        Page *p = &d->pages[i];
        if (!*p->format && !status) { status = E_NOPAGE; snprintf(context, sizeof context, "page %u holds no image", i); }
        snprintf(path, sizeof path, "Output.pages[%u].format", i); put_string(r, path, p->format);
        snprintf(path, sizeof path, "Output.pages[%u].width", i); put_num(r, path, p->width);
        snprintf(path, sizeof path, "Output.pages[%u].height", i); put_num(r, path, p->height);
        snprintf(path, sizeof path, "Output.pages[%u].size", i); put_num(r, path, p->size);
        snprintf(path, sizeof path, "Output.pages[%u].checksum", i); put_num(r, path, p->checksum);
    }
    put_num(r, "Output.status", status);
    put_string(r, "Output.statusContext", context);
    r->state = status ? 25 : 24;                /* ProcessedWithError or Processed */
    if (g->log) fprintf(stderr, "engine: request %llu processed, state %lld\n", (unsigned long long)r->id, (long long)r->state);
}

void *CNA_OpenRequest(void *inst, uint64_t channelId, uint64_t documentId, int64_t maxProcessTime, int64_t maxResponseTime, uint64_t *id)
{
    Obj *c, *d;
    TRY(get(inst, channelId, 1 << K_CHANNEL, &c));
    TRY(get(inst, documentId, 1 << K_DOC, &d));
    Obj *r = add(inst, K_REQUEST, id);
    r->channel = channelId;
    r->times[0] = r->times[1] = now();
    recognise(inst, r, c, d);
    r->times[2] = now();
    return NULL;
}

void *CNA_CloseRequest(void *inst, uint64_t id) { return close_obj(inst, id, K_REQUEST); }

static void *request(void *inst, uint64_t channelId, uint64_t id, Obj **r)
{
    Obj *c;
    TRY(get(inst, channelId, 1 << K_CHANNEL, &c));
    TRY(get(inst, id, 1 << K_REQUEST, r));
    return (*r)->channel == channelId ? NULL : fail(E_ID, "request %llu is not on channel %llu", (unsigned long long)id, (unsigned long long)channelId);
}

/* The wanted request, or else the oldest one of the channel not yet returned; none gives id 0
   and state 0 (no request). The state is given without the Returned bit (128), which it then gets. */
void *CNA_GetResult(void *inst, uint64_t channelId, int64_t *status, int64_t maxWaitTime, uint64_t wantedResultId, uint64_t *resultId)
{
    Engine *g = inst;
    Obj *c, *r = NULL;
    if (wantedResultId) TRY(request(inst, channelId, wantedResultId, &r));
    else {
        TRY(get(g, channelId, 1 << K_CHANNEL, &c));
        for (Obj *o = g->objs; o; o = o->next)
            if (o->kind == K_REQUEST && o->channel == channelId && !(o->state & 128) && (!r || o->id < r->id)) r = o;
    }
    *status = r ? r->state & ~128 : 0;
    *resultId = r ? r->id : 0;
    if (r) { r->state |= 128; r->times[3] = now(); }
    return NULL;
}

void *CNA_GetRequestState(void *inst, uint64_t channelId, uint64_t id, int64_t *createdAt, int64_t *startedAt, int64_t *stoppedAt, int64_t *returnedAt, int64_t *status)
{
    Obj *r;
    TRY(request(inst, channelId, id, &r));
    *createdAt = r->times[0];
    *startedAt = r->times[1];
    *stoppedAt = r->times[2];
    *returnedAt = r->times[3];
    *status = r->state;
    return NULL;
}

/* The oldest request of the channel at least minRequestAgeMS old whose state holds every bit of
   searchedStates (0: any state); 0 when there is none. */
void *CNA_SearchOldRequest(void *inst, uint64_t channelId, int64_t minRequestAgeMS, int64_t searchedStates, uint64_t *id)
{
    Engine *g = inst;
    Obj *c, *r = NULL;
    TRY(get(g, channelId, 1 << K_CHANNEL, &c));
    int64_t t = now();
    for (Obj *o = g->objs; o; o = o->next)
        if (o->kind == K_REQUEST && o->channel == channelId && t - o->times[0] >= minRequestAgeMS
            && (o->state & searchedStates) == searchedStates && (!r || o->id < r->id)) r = o;
    *id = r ? r->id : 0;
    return NULL;
}
