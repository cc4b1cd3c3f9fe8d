/* Plain stand-in of a device's driver: the MagTek ImageSafe scanner's library (libmtxmlmcr.so, called as
 * mtxmlmcr.dll), which can't be had here. Only the calls the controller makes are written.
 *
 * The device is present while the MAGTEK_FEEDER environment variable names an existing folder, its feeder.
 * Each document there is a set of files sharing a name stem, fed in name order and deleted once fed:
 * <stem>.micr (one line, the MICR line in the symbols : < ; =), <stem>.front.<ext> and <stem>.back.<ext>
 * (image bytes handed on as they are). A document without a .micr file is an envelope.
 *
 * Options and result sets are text, one "Section.Key=Value" or "Section.Key.Index=Value" line per value.
 * Each length argument holds the buffer's size on the way in; a value that does not fit gives Overflow with
 * the size needed. The Get calls and ProcessCheck set it to the length they wrote. */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

enum { SUCCESS = 0, OVERFLOW = 5, DEVICE_NOT_FOUND = 6, IMAGE_NOT_FOUND = 14, NO_CHECKS_PRESENT = 15,
       KEY_NOT_FOUND = 17, DEVICE_NOT_OPEN = 26 };

static const char DEVICE_NAME[] = "ImageSafe";

struct image { char name[256]; unsigned char *data; long size; };

static int device_open;
static struct image images[2]; /* the last fed document's front and back */

static const char *feeder(void)
{
    const char *folder = getenv("MAGTEK_FEEDER");
    struct stat st;
    if (folder == NULL || *folder == '\0' || stat(folder, &st) != 0 || !S_ISDIR(st.st_mode))
        return NULL;
    return folder;
}

/* The stem of a feeder file's name, or 0 when the name is no document file. */
static int stem_of(const char *name, char *stem, size_t size)
{
    const char *end = strstr(name, ".front.");
    size_t n = strlen(name);
    if (end == NULL)
        end = strstr(name, ".back.");
    if (end == NULL && n > 5 && strcmp(name + n - 5, ".micr") == 0)
        end = name + n - 5;
    if (end == NULL || end == name || (size_t)(end - name) >= size)
        return 0;
    memcpy(stem, name, end - name);
    stem[end - name] = '\0';
    return 1;
}

static unsigned char *read_file(const char *path, long *size)
{
    FILE *f = fopen(path, "rb");
    unsigned char *data = NULL;
    if (f == NULL)
        return NULL;
    if (fseek(f, 0, SEEK_END) == 0 && (*size = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0) {
        data = malloc(*size > 0 ? *size : 1);
        if (data != NULL && fread(data, 1, *size, f) != (size_t)*size) {
            free(data);
            data = NULL;
        }
    }
    fclose(f);
    return data;
}

/* Takes the first document out of the feeder: its MICR line in the device's symbols (empty for an
 * envelope) and its images. Returns 0 when the feeder is empty. */
static int feed_document(const char *folder, char *micr, size_t micr_size)
{
    char stem[256] = "", candidate[256], path[4096];
    struct dirent *entry;
    DIR *dir = opendir(folder);
    if (dir == NULL)
        return 0;
    while ((entry = readdir(dir)) != NULL)
        if (stem_of(entry->d_name, candidate, sizeof candidate) && (*stem == '\0' || strcmp(candidate, stem) < 0))
            strcpy(stem, candidate);
    if (*stem == '\0') {
        closedir(dir);
        return 0;
    }

    for (int i = 0; i < 2; i++) {
        free(images[i].data);
        memset(&images[i], 0, sizeof images[i]);
    }
    *micr = '\0';
    rewinddir(dir);
    while ((entry = readdir(dir)) != NULL) {
        const char *name = entry->d_name, *rest = name + strlen(stem);
        if (!stem_of(name, candidate, sizeof candidate) || strcmp(candidate, stem) != 0)
            continue;
        snprintf(path, sizeof path, "%s/%s", folder, name);
        if (strcmp(rest, ".micr") == 0) {
            FILE *f = fopen(path, "r");
            if (f != NULL && fgets(micr, (int)micr_size, f) != NULL) {
                micr[strcspn(micr, "\r\n")] = '\0';
                for (char *c = micr; *c; c++)
                    *c = *c == ':' ? 'T' : *c == '<' ? 'U' : *c == ';' ? '$' : *c == '=' ? '-' : *c;
            }
            if (f != NULL)
                fclose(f);
        } else {
            struct image *image = &images[strncmp(rest, ".front.", 7) == 0 ? 0 : 1];
            snprintf(image->name, sizeof image->name, "%s", name);
            image->data = read_file(path, &image->size);
        }
        unlink(path);
    }
    closedir(dir);
    return 1;
}

/* Finds "section.key=" (index < 0) or "section.key.index=" at the start of a line of text. */
static const char *find_value(const char *text, const char *section, const char *key, int index, size_t *length)
{
    char prefix[512];
    size_t n = index < 0 ? (size_t)snprintf(prefix, sizeof prefix, "%s.%s=", section, key)
                         : (size_t)snprintf(prefix, sizeof prefix, "%s.%s.%d=", section, key, index);
    for (const char *line = text; line != NULL && *line; line = strchr(line, '\n'), line = line ? line + 1 : NULL)
        if (strncmp(line, prefix, n) == 0) {
            *length = strcspn(line + n, "\n");
            return line + n;
        }
    return NULL;
}

static int copy_out(const char *value, size_t length, char *buffer, int *buffer_length)
{
    if ((int)length + 1 > *buffer_length) {
        *buffer_length = (int)length + 1;
        return OVERFLOW;
    }
    memcpy(buffer, value, length);
    buffer[length] = '\0';
    *buffer_length = (int)length;
    return SUCCESS;
}

static int get_value(const char *text, const char *section, const char *key, int index, char *buffer, int *length)
{
    size_t n;
    const char *value = find_value(text, section, key, index, &n);
    return value == NULL ? KEY_NOT_FOUND : copy_out(value, n, buffer, length);
}

/* Replaces or appends one option line; the options buffer holds *length bytes. */
static int set_value(char *options, const char *section, const char *key, int index, const char *value, int *length)
{
    char line[1024];
    size_t n, used;
    const char *old = find_value(options, section, key, index, &n);
    if (old != NULL) {
        const char *start = old, *end = old + n + (old[n] == '\n');
        while (start > options && start[-1] != '\n')
            start--;
        memmove((char *)start, end, strlen(end) + 1);
    }
    n = index < 0 ? (size_t)snprintf(line, sizeof line, "%s.%s=%s\n", section, key, value)
                  : (size_t)snprintf(line, sizeof line, "%s.%s.%d=%s\n", section, key, index, value);
    used = strlen(options);
    if ((int)(used + n + 1) > *length) {
        *length = (int)(used + n + 1);
        return OVERFLOW;
    }
    strcpy(options + used, line);
    return SUCCESS;
}

int MTMICRGetDevice(int context, char *name)
{
    if (feeder() == NULL || context != 1)
        return DEVICE_NOT_FOUND;
    strcpy(name, DEVICE_NAME);
    return SUCCESS;
}

int MTMICROpenDevice(const char *name)
{
    if (feeder() == NULL || name == NULL || strcmp(name, DEVICE_NAME) != 0)
        return DEVICE_NOT_FOUND;
    device_open = 1;
    return SUCCESS;
}

int MTMICRCloseDevice(const char *name)
{
    if (name == NULL || strcmp(name, DEVICE_NAME) != 0)
        return DEVICE_NOT_FOUND;
    device_open = 0;
    return SUCCESS;
}

int MTMICRSetValue(char *options, const char *section, const char *key, const char *value, int *length)
{
    return set_value(options, section, key, -1, value, length);
}

int MTMICRSetIndexValue(char *options, const char *section, const char *key, int index, const char *value, int *length)
{
    return set_value(options, section, key, index, value, length);
}

/* Feeds one document and writes its result set: the MICR line (checks only) and, for each image the
 * options ask for (ImageOptions.Number, ImageOptions.ImageSide.N = FRONT or BACK), its size and name. */
int MTMICRProcessCheck(const char *name, const char *options, char *response, int *length)
{
    char micr[1024], value[16], result[8192];
    const char *folder = feeder();
    int used, number, value_length = sizeof value;
    if (folder == NULL || name == NULL || strcmp(name, DEVICE_NAME) != 0)
        return DEVICE_NOT_FOUND;
    if (!device_open)
        return DEVICE_NOT_OPEN;
    if (!feed_document(folder, micr, sizeof micr))
        return NO_CHECKS_PRESENT;

    used = snprintf(result, sizeof result, "CommandStatus.ReturnCode=0\n");
    if (*micr)
        used += snprintf(result + used, sizeof result - used, "DocInfo.MICRRaw=%s\n", micr);
    number = get_value(options, "ImageOptions", "Number", -1, value, &value_length) == SUCCESS ? atoi(value) : 0;
    for (int index = 1; index <= number; index++) {
        struct image *image;
        value_length = sizeof value;
        if (get_value(options, "ImageOptions", "ImageSide", index, value, &value_length) != SUCCESS)
            continue;
        image = &images[strcmp(value, "FRONT") == 0 ? 0 : 1];
        if (image->data != NULL)
            used += snprintf(result + used, sizeof result - used, "ImageInfo.ImageSize.%d=%ld\nImageInfo.ImageURL.%d=%s\n",
                             index, image->size, index, image->name);
    }
    return copy_out(result, used, response, length);
}

int MTMICRGetValue(const char *result, const char *section, const char *key, char *response, int *length)
{
    return get_value(result, section, key, -1, response, length);
}

int MTMICRGetIndexValue(const char *result, const char *section, const char *key, int index, char *response, int *length)
{
    return get_value(result, section, key, index, response, length);
}

int MTMICRGetImage(const char *name, const char *id, unsigned char *buffer, int *length)
{
    if (name == NULL || strcmp(name, DEVICE_NAME) != 0)
        return DEVICE_NOT_FOUND;
    for (int i = 0; i < 2; i++)
        if (images[i].data != NULL && id != NULL && strcmp(images[i].name, id) == 0) {
            if (images[i].size > *length) {
                *length = (int)images[i].size;
                return OVERFLOW;
            }
            memcpy(buffer, images[i].data, images[i].size);
            *length = (int)images[i].size;
            return SUCCESS;
        }
    return IMAGE_NOT_FOUND;
}
