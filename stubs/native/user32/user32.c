/* Plain stand-in of the two user32.dll calls that UsbNotification makes, which this platform lacks:
 * the build makes it libuser32.so, which Mono loads for "user32.dll". A registration is a handle to
 * release and nothing more: no device arrives here, so no WM_DEVICECHANGE message is ever sent. */
#include <stdint.h>
#include <stdlib.h>

enum { DBT_DEVTYP_DEVICEINTERFACE = 5 };

typedef struct { int32_t size, deviceType, reserved; } BroadcastHeader;
typedef struct Registration { struct Registration *next; } Registration;

static Registration *registrations;

/* A new handle for a device-interface filter whose size covers its header, else NULL. */
void *RegisterDeviceNotification(void *recipient, const BroadcastHeader *filter, int32_t flags)
{
    if (!filter || filter->size < (int32_t)sizeof *filter || filter->deviceType != DBT_DEVTYP_DEVICEINTERFACE)
        return NULL;
    Registration *r = malloc(sizeof *r);
    r->next = registrations;
    registrations = r;
    return r;
}

/* Releases a handle that RegisterDeviceNotification gave: true; any other handle: false. */
int32_t UnregisterDeviceNotification(void *handle)
{
    for (Registration **p = &registrations; *p; p = &(*p)->next)
        if (*p == handle) {
            *p = (*p)->next;
            free(handle);
            return 1;
        }
    return 0;
}
