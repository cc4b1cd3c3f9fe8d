/* Stand-in for the DigitalCheck scanner driver library (libcheckscan.so), which can't be had here.
 * The device is present when the DIGICHECK_FEEDER environment variable names an existing folder
 * (its feeder); unset, BUICInit fails and detection moves on. Scanning is not yet written. */
#include <stdlib.h>
#include <sys/stat.h>

static int feeder_present(void)
{
    const char *folder = getenv("DIGICHECK_FEEDER");
    struct stat st;
    return folder != NULL && *folder != '\0' && stat(folder, &st) == 0 && S_ISDIR(st.st_mode);
}

int BUICSetParamString(int param, const char *value)
{
    (void)param;
    (void)value;
    return 0;
}

static int params[256];

int BUICSetParam(int param, int value)
{
    if (param < 0 || param >= 256)
        return -1;
    params[param] = value;
    return 0;
}

int BUICInit(void)
{
    return feeder_present() ? 0 : -1;
}
