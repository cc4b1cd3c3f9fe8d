/* Stand-in for the DigitalCheck scanner driver library (libcheckscan.so), a device's driver that
 * can't be had here. It holds only the calls DCCAPI makes, written from the controller's use of them.
 *
 * The device is present when the DIGICHECK_FEEDER environment variable names an existing folder
 * (its feeder); unset, BUICInit fails and detection moves on. Each document in the feeder is the
 * set of files sharing a name stem (the name up to its first '.'), fed in name order and deleted
 * once scanned:
 *   <stem>.micr                        one line, the MICR line in the symbols : < ; = (the
 *                                      controller takes them as they are); without it the document
 *                                      is an envelope or an unreadable MICR line (empty, quality 0)
 *   <stem>.front.tif, <stem>.back.tif  the black-and-white images, passed on byte for byte
 *   <stem>.front.jpg, <stem>.back.jpg  the grayscale images, likewise; a missing image is empty
 *   <stem>.size                        one line "W x H", the document's width and height in inches
 *                                      (e.g. 6.0 x 2.75); without it the size is reported as 0
 * The image buffers of MemoryGet lie below 2 GiB, as the controller keeps their addresses in int. */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <unistd.h>

#define BUFFER_SIZE (16 << 20) /* one image; MemoryGet is given no size */
#define BUFFER_COUNT 256
#define LOW_LIMIT 0x80000000UL
#define ERROR_NO_DOCUMENT -1
#define ERROR_BAD_DESTINATION -2
#define ERROR_IMAGE_TOO_LARGE -3
#define MODEL_TS240 240

typedef struct
{
    int MICRQualityStatus;
    int DocSizeInTenths; /* width in tenths of an inch * 256 + height in tenths */
} typDocStatus;

static struct buffer
{
    int handle;
    char *base;
    int size;
} buffers[BUFFER_COUNT];

static int last_handle;
static int params[256];
static char last_micr[255];

static const char *feeder(void)
{
    const char *folder = getenv("DIGICHECK_FEEDER");
    struct stat st;
    return folder != NULL && *folder != '\0' && stat(folder, &st) == 0 && S_ISDIR(st.st_mode) ? folder : NULL;
}

/* Length of a file name's stem; 0 for hidden names, which are no document. */
static size_t stem_length(const char *name)
{
    const char *dot = strchr(name, '.');
    return name[0] == '.' ? 0 : dot != NULL ? (size_t)(dot - name) : strlen(name);
}

/* Puts the stem of the next document (the least in name order) into stem; 0 when none is left. */
static int next_document(char *stem, size_t capacity)
{
    const char *folder = feeder();
    DIR *dir = folder != NULL ? opendir(folder) : NULL;
    struct dirent *entry;
    char candidate[256];
    int found = 0;

    if (dir == NULL)
        return 0;
    while ((entry = readdir(dir)) != NULL)
    {
        size_t length = stem_length(entry->d_name);
        if (length == 0 || length >= capacity || length >= sizeof candidate)
            continue;
        memcpy(candidate, entry->d_name, length);
        candidate[length] = '\0';
        if (!found || strcmp(candidate, stem) < 0)
            strcpy(stem, candidate);
        found = 1;
    }
    closedir(dir);
    return found;
}

static void part_path(char *path, size_t capacity, const char *folder, const char *stem, const char *suffix)
{
    snprintf(path, capacity, "%s/%s%s", folder, stem, suffix);
}

static void remove_document(const char *folder, const char *stem)
{
    DIR *dir = opendir(folder);
    struct dirent *entry;
    char path[4096];

    if (dir == NULL)
        return;
    while ((entry = readdir(dir)) != NULL)
    {
        if (stem_length(entry->d_name) == strlen(stem) && strncmp(entry->d_name, stem, strlen(stem)) == 0)
        {
            part_path(path, sizeof path, folder, entry->d_name, "");
            unlink(path);
        }
    }
    closedir(dir);
}

/* Reads <stem><suffix> into data; a missing file gives 0 bytes. -1 when it doesn't fit. */
static int read_part(const char *folder, const char *stem, const char *suffix, char *data, int capacity, int *size)
{
    char path[4096];
    FILE *file;
    size_t length;
    int too_large;

    part_path(path, sizeof path, folder, stem, suffix);
    *size = 0;
    if ((file = fopen(path, "rb")) == NULL)
        return 0;
    length = fread(data, 1, (size_t)capacity, file);
    too_large = length == (size_t)capacity && fgetc(file) != EOF;
    fclose(file);
    *size = too_large ? 0 : (int)length;
    return too_large ? -1 : 0;
}

/* Reads the first line of <stem><suffix>, without its line end; 0 when there is no such file. */
static int read_line(const char *folder, const char *stem, const char *suffix, char *line, int capacity)
{
    char path[4096];
    FILE *file;

    part_path(path, sizeof path, folder, stem, suffix);
    if ((file = fopen(path, "r")) == NULL)
        return 0;
    if (fgets(line, capacity, file) == NULL)
        line[0] = '\0';
    fclose(file);
    line[strcspn(line, "\r\n")] = '\0';
    return 1;
}

/* Maps size bytes wholly below 2 GiB: MAP_32BIT where there is one, else low address hints. */
static char *map_low(size_t size)
{
    int flags = MAP_PRIVATE | MAP_ANONYMOUS;
    uintptr_t hint;
#ifdef MAP_32BIT
    flags |= MAP_32BIT;
#endif
    for (hint = 0x10000000; hint + size <= LOW_LIMIT; hint += size)
    {
        char *base = mmap((void *)hint, size, PROT_READ | PROT_WRITE, flags, -1, 0);
        if (base == MAP_FAILED)
            return NULL;
        if ((uintptr_t)base + size <= LOW_LIMIT)
            return base;
        munmap(base, size);
    }
    return NULL;
}

static struct buffer *find_buffer(int pointer)
{
    int i;
    for (i = 0; i < BUFFER_COUNT; i++)
        if (buffers[i].base != NULL && (int)(intptr_t)buffers[i].base == pointer)
            return &buffers[i];
    return NULL;
}

int BUICSetParamString(int param, const char *value)
{
    (void)param;
    (void)value;
    return 0;
}

int BUICSetParam(int param, int value)
{
    if (param < 0 || param >= 256)
        return -1;
    params[param] = value;
    return 0;
}

int BUICInit(void)
{
    return feeder() != NULL ? 0 : -1;
}

/* Non-zero while the feeder holds a document. */
int BUICStatus(void)
{
    char stem[256];
    return next_document(stem, sizeof stem);
}

int BUICClearDocument(void)
{
    return 0;
}

int BUICEjectDocument(void)
{
    return 0;
}

int BUICExit(void)
{
    return 0;
}

/* The model number of the scanner found (the TS240), or 0 when there is none. */
int IsDCCUSBScannerAvailable(int vendor_id, int product_id)
{
    (void)vendor_id;
    (void)product_id;
    return feeder() != NULL ? MODEL_TS240 : 0;
}

int MemoryGet(int *handle, int *pointer)
{
    int i;
    for (i = 0; i < BUFFER_COUNT; i++)
    {
        if (buffers[i].base == NULL)
        {
            if ((buffers[i].base = map_low(BUFFER_SIZE)) == NULL)
                return -1;
            buffers[i].size = 0;
            buffers[i].handle = ++last_handle;
            *handle = buffers[i].handle;
            *pointer = (int)(intptr_t)buffers[i].base;
            return 0;
        }
    }
    return -1;
}

int MemoryRelease(int handle)
{
    int i;
    for (i = 0; i < BUFFER_COUNT; i++)
    {
        if (buffers[i].base != NULL && buffers[i].handle == handle)
        {
            munmap(buffers[i].base, BUFFER_SIZE);
            buffers[i].base = NULL;
            return 0;
        }
    }
    return -1;
}

/* Byte count of the image last scanned into the buffer at pointer. */
int DCCGetSinglePageSize(int pointer)
{
    struct buffer *buffer = find_buffer(pointer);
    return buffer != NULL ? buffer->size : -1;
}

/* Feeds the next document: each destination is "MD:" and a MemoryGet address. */
int DCCScan(const char *tif_front, const char *tif_back, const char *jpg_front, const char *jpg_back,
    char *micr, int *any_errors, int *next_doc_count_down, typDocStatus *status)
{
    static const char *const suffixes[4] = { ".front.tif", ".back.tif", ".front.jpg", ".back.jpg" };
    const char *destinations[4] = { tif_front, tif_back, jpg_front, jpg_back };
    struct buffer *targets[4];
    const char *folder = feeder();
    char stem[256], size[64];
    double width = 0, height = 0;
    int i, pointer;

    (void)next_doc_count_down;
    if (!next_document(stem, sizeof stem))
        return ERROR_NO_DOCUMENT;
    for (i = 0; i < 4; i++)
    {
        if (destinations[i] == NULL || sscanf(destinations[i], "MD:%d", &pointer) != 1
            || (targets[i] = find_buffer(pointer)) == NULL)
            return ERROR_BAD_DESTINATION;
    }
    for (i = 0; i < 4; i++)
    {
        if (read_part(folder, stem, suffixes[i], targets[i]->base, BUFFER_SIZE, &targets[i]->size) < 0)
            return ERROR_IMAGE_TOO_LARGE;
    }
    if (!read_line(folder, stem, ".micr", last_micr, sizeof last_micr))
        last_micr[0] = '\0';
    if (read_line(folder, stem, ".size", size, sizeof size) && sscanf(size, "%lf x %lf", &width, &height) != 2)
        width = height = 0;
    strcpy(micr, last_micr);
    status->MICRQualityStatus = last_micr[0] != '\0' ? 100 : 0;
    status->DocSizeInTenths = (int)(width * 10 + 0.5) * 256 + (int)(height * 10 + 0.5);
    *any_errors = 0;
    remove_document(folder, stem);
    return 0;
}

/* The on-board reading of the last MICR line; no confidence figures are kept. */
int DCCScanGetOCRMicr(char *ocr_micr_line, char *confidence)
{
    strcpy(ocr_micr_line, last_micr);
    confidence[0] = '\0';
    return 0;
}

int DCCScanVirtualEndorsement(const char *text, int enable, int location, int reserved, int text_size,
    int text_height, int offset_left, int offset_top, int bold, int italic, int rotation, int rotation_start,
    int red, int green_or_grey, int blue, const char *font)
{
    return text != NULL && font != NULL ? 0 : -1;
}

int DCCBatchPrintBMP(const char *text, int scale, int reserved1, int reserved2, int reserved3, int text_height,
    int offset_left, int offset_top, int bold, int italic, const char *font)
{
    return text != NULL && font != NULL ? 0 : -1;
}
