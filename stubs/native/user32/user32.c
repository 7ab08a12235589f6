/* Stand-in for the Windows user32 host API (RegisterWindowMessage, PostMessage, MessageBox) so Core/Win32NativeAPI.cs loads on Linux. */
#include <ctype.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Strings arrive as UTF-8: the imports use the default CharSet (Ansi) and CharSet.Auto, which .NET
 * marshals as UTF-8 on Linux and binds to the exact names below before trying any A/W suffix. */

#define MAX_MESSAGES 64

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char *names[MAX_MESSAGES];
static int ids[MAX_MESSAGES];
static int count;

/* Registered message ids lie in 0xC000..0xFFFF, as on Windows. The id comes from a hash of the
 * name (letter case ignored, as for Windows atoms), so it is the same in every process; a clash
 * with another name already registered here moves on to the next free id. */
int RegisterWindowMessage(const char *name)
{
    if (name == NULL || *name == '\0')
        return 0;
    unsigned hash = 2166136261u;
    for (const char *p = name; *p; p++)
        hash = (hash ^ (unsigned char)tolower((unsigned char)*p)) * 16777619u;
    int id = 0xC000 + (int)(hash % 0x4000);

    pthread_mutex_lock(&lock);
    for (int i = 0; i < count; i++) {
        if (strcasecmp(names[i], name) == 0) {
            id = ids[i];
            pthread_mutex_unlock(&lock);
            return id;
        }
    }
    for (int i = 0; i < count; i++) {
        if (ids[i] == id) {
            id = id == 0xFFFF ? 0xC000 : id + 1;
            i = -1;
        }
    }
    if (count < MAX_MESSAGES && (names[count] = strdup(name)) != NULL)
        ids[count++] = id;
    pthread_mutex_unlock(&lock);
    return id;
}

/* No window system here: the message is dropped and the post reports success (TRUE). */
int PostMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 1;
}

/* Prints the caption and text and answers as if the user pressed OK (IDOK = 1). */
int MessageBox(void *hwnd, const char *text, const char *caption, unsigned type)
{
    (void)hwnd; (void)type;
    printf("[%s] %s\n", caption ? caption : "", text ? text : "");
    fflush(stdout);
    return 1;
}
