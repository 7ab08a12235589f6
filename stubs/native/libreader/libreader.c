/* Stand-in for libreader.dll, the USB ISO15693 NFC reader driver: one simulated reader with one ST-type tag whose memory and passwords are kept in a state file. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>

/* 512 blocks of 4 bytes: the largest dump the code asks for is 0x800 bytes from address 0, and
 * NativeReader hands read_multiple_blocks a 2048-byte buffer. */
#define TAG_MEM_SIZE 2048
#define BLOCK_SIZE 4
#define MAX_READERS 16
#define READER_ID 1
#define STATE_MAGIC "TAG1"

enum { STATUS_OK = 0, STATUS_ERROR = 1 };
enum { CONNECTED = 0, DISCONNECTED = 2 };
enum { USB_PORT = 0 };

typedef void (*device_change_cb)(const char *devicePath, int eventCode);

struct reader {
    int used;
    int connected;
};

/* The tag as an ST chip (UID E0 02 ..., the manufacturer byte NativeReader.cs tests for 0x02):
 * area 1 covers the whole user memory; its security status byte RFA1SS holds the password number
 * in bits 0-1 and the protection in bits 2-3 (0 open, 1 write needs the password, 2 read and write
 * need it, 3 write never). Password 0 guards the configuration, password 1 the area. */
struct tag {
    int loaded;
    uint8_t uid[8];
    uint8_t rfa1ss;
    uint8_t pwd[2][8];
    uint8_t mem[TAG_MEM_SIZE];
    int session[2];
    int quiet;
};

/* The passwords NativeReader.cs sends to ST tags: the factory password (eight zero bytes), presented
 * before changing the configuration or the password, and the area password it sets and presents
 * before writes. */
static const uint8_t FACTORY_PWD[8] = {0, 0, 0, 0, 0, 0, 0, 0};
static const uint8_t AREA_PWD[8] = {0xAA, 0x11, 0xBB, 0x22, 0xCC, 0x33, 0xDD, 0x44};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct reader readers[MAX_READERS];
static struct tag tag;
static device_change_cb device_callback;
static unsigned beeps;

static struct reader *reader_of(void *r)
{
    for (int i = 0; i < MAX_READERS; i++)
        if (r == &readers[i] && readers[i].used)
            return &readers[i];
    return NULL;
}

static int valid(void *r, void *t)
{
    return reader_of(r) != NULL && t == &tag && tag.loaded;
}

/* LIBREADER_SIM_STATE names the state file; otherwise it lies in the user's temp folder. */
static void state_path(char *path, size_t size)
{
    const char *env = getenv("LIBREADER_SIM_STATE");
    if (env != NULL && *env != '\0') {
        snprintf(path, size, "%s", env);
        return;
    }
    const char *tmp = getenv("TMPDIR");
    snprintf(path, size, "%s/libreader-sim-tag-%u.bin", tmp && *tmp ? tmp : "/tmp", (unsigned)getuid());
}

/* State file: the tag memory image (so its first TAG_MEM_SIZE bytes read like a dump), then
 * "TAG1", UID (MSB first), RFA1SS, password 0, password 1. */
static void save_tag(void)
{
    char path[4096], tmp[4200];
    state_path(path, sizeof path);
    snprintf(tmp, sizeof tmp, "%s.%d.tmp", path, (int)getpid());
    FILE *f = fopen(tmp, "wb");
    int ok = f != NULL
        && fwrite(tag.mem, 1, TAG_MEM_SIZE, f) == TAG_MEM_SIZE
        && fwrite(STATE_MAGIC, 1, 4, f) == 4
        && fwrite(tag.uid, 1, 8, f) == 8
        && fwrite(&tag.rfa1ss, 1, 1, f) == 1
        && fwrite(tag.pwd, 1, 16, f) == 16;
    if (f != NULL && fclose(f) != 0)
        ok = 0;
    if (!ok || rename(tmp, path) != 0) {
        fprintf(stderr, "libreader stand-in: cannot save the tag state to %s\n", path);
        remove(tmp);
    }
}

/* A fresh tag: a new serial number, factory passwords, no protection, and the memory from the
 * image LIBREADER_SIM_SEED names (blank when there is none). */
static void new_tag(void)
{
    memset(&tag, 0, sizeof tag);
    tag.uid[0] = 0xE0;
    tag.uid[1] = 0x02;
    tag.uid[2] = 0x26;
    FILE *rnd = fopen("/dev/urandom", "rb");
    if (rnd == NULL || fread(tag.uid + 3, 1, 5, rnd) != 5) {
        unsigned seed = (unsigned)time(NULL) ^ ((unsigned)getpid() << 8);
        for (int i = 3; i < 8; i++)
            tag.uid[i] = (uint8_t)rand_r(&seed);
    }
    if (rnd != NULL)
        fclose(rnd);
    const char *seed_path = getenv("LIBREADER_SIM_SEED");
    if (seed_path != NULL && *seed_path != '\0') {
        FILE *f = fopen(seed_path, "rb");
        if (f != NULL) {
            size_t n = fread(tag.mem, 1, TAG_MEM_SIZE, f);
            (void)n;
            fclose(f);
        } else {
            fprintf(stderr, "libreader stand-in: cannot read the seed image %s\n", seed_path);
        }
    }
    tag.loaded = 1;
    save_tag();
}

/* Brings the tag into the field from its state file (or as a fresh tag when there is none). A
 * different tag (another UID) starts with no password sessions. */
static void load_tag(void)
{
    char path[4096];
    uint8_t buf[TAG_MEM_SIZE + 29];
    uint8_t old_uid[8];
    int had = tag.loaded;
    memcpy(old_uid, tag.uid, 8);
    state_path(path, sizeof path);
    FILE *f = fopen(path, "rb");
    int exists = f != NULL;
    size_t n = exists ? fread(buf, 1, sizeof buf, f) : 0;
    if (exists)
        fclose(f);
    if (n == sizeof buf && memcmp(buf + TAG_MEM_SIZE, STATE_MAGIC, 4) == 0) {
        memcpy(tag.mem, buf, TAG_MEM_SIZE);
        memcpy(tag.uid, buf + TAG_MEM_SIZE + 4, 8);
        tag.rfa1ss = buf[TAG_MEM_SIZE + 12];
        memcpy(tag.pwd, buf + TAG_MEM_SIZE + 13, 16);
        tag.loaded = 1;
    } else {
        if (exists)
            fprintf(stderr, "libreader stand-in: %s is not a tag state file, starting a fresh tag\n", path);
        new_tag();
    }
    if (!had || memcmp(old_uid, tag.uid, 8) != 0) {
        tag.session[0] = tag.session[1] = 0;
        tag.quiet = 0;
    }
}

/* Presenting a password opens its session when it matches; a wrong one closes every session. */
static int present_password(int number, const uint8_t *password)
{
    if (memcmp(tag.pwd[number], password, 8) == 0)
        return tag.session[number] = 1;
    tag.session[0] = tag.session[1] = 0;
    return 0;
}

static int area_access(int write)
{
    int protection = (tag.rfa1ss >> 2) & 3;
    int number = tag.rfa1ss & 3;
    if (protection == 0 || (!write && protection == 1))
        return 1;
    if (write && protection == 3)
        return 0;
    return number == 1 && tag.session[1];
}

const char *get_version(void)
{
    return "libreader stand-in 1.0";
}

void *init(int type)
{
    void *handle = NULL;
    if (type != USB_PORT)
        return NULL;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_READERS && handle == NULL; i++) {
        if (!readers[i].used) {
            readers[i].used = 1;
            readers[i].connected = 0;
            handle = &readers[i];
        }
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

void destroy(void *r)
{
    pthread_mutex_lock(&lock);
    struct reader *rd = reader_of(r);
    if (rd != NULL)
        rd->used = rd->connected = 0;
    pthread_mutex_unlock(&lock);
}

/* One reader on the bus, DeviceID 1 (0 picks the first reader). Connecting switches the field on,
 * so the tag starts without password sessions and answers inventories again. */
int connect(void *r, unsigned deviceId)
{
    int result = DISCONNECTED;
    pthread_mutex_lock(&lock);
    struct reader *rd = reader_of(r);
    if (rd != NULL && (deviceId == 0 || deviceId == READER_ID)) {
        rd->connected = 1;
        tag.session[0] = tag.session[1] = 0;
        tag.quiet = 0;
        result = CONNECTED;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int is_connected(void *r)
{
    pthread_mutex_lock(&lock);
    struct reader *rd = reader_of(r);
    int result = rd != NULL && rd->connected ? CONNECTED : DISCONNECTED;
    pthread_mutex_unlock(&lock);
    return result;
}

void disconnect(void *r)
{
    pthread_mutex_lock(&lock);
    struct reader *rd = reader_of(r);
    if (rd != NULL) {
        rd->connected = 0;
        tag.session[0] = tag.session[1] = 0;
    }
    pthread_mutex_unlock(&lock);
}

/* The list as NFCDeviceInfoHandler parses it: "data" is a string holding the JSON array. */
int get_device_list(char *listInfo)
{
    sprintf(listInfo, "{\"data\":\"[{\\\"DeviceID\\\":%d,\\\"DeviceName\\\":\\\"USB NFC reader (stand-in)\\\","
            "\\\"FamilyName\\\":\\\"ISO15693\\\",\\\"IsPresent\\\":1}]\",\"error\":0,\"count\":1}", READER_ID);
    return STATUS_OK;
}

void register_device_events(device_change_cb cb)
{
    pthread_mutex_lock(&lock);
    device_callback = cb;
    pthread_mutex_unlock(&lock);
}

void unregister_device_events(void)
{
    pthread_mutex_lock(&lock);
    device_callback = NULL;
    pthread_mutex_unlock(&lock);
}

/* Inventory: the UID of the tag in the field as 16 hex digits, MSB first ("E002..."). */
int scan_tags(void *r, int *count, char *tags)
{
    int result = STATUS_ERROR;
    *count = 0;
    tags[0] = '\0';
    pthread_mutex_lock(&lock);
    struct reader *rd = reader_of(r);
    if (rd != NULL && rd->connected) {
        load_tag();
        if (!tag.quiet) {
            for (int i = 0; i < 8; i++)
                sprintf(tags + 2 * i, "%02X", tag.uid[i]);
            *count = 1;
        }
        result = STATUS_OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

void *get_tag(void *r, const char *tagId)
{
    void *handle = NULL;
    char uid[17];
    pthread_mutex_lock(&lock);
    struct reader *rd = reader_of(r);
    if (rd != NULL && rd->connected && tagId != NULL) {
        if (!tag.loaded)
            load_tag();
        for (int i = 0; i < 8; i++)
            sprintf(uid + 2 * i, "%02X", tag.uid[i]);
        if (strcasecmp(uid, tagId) == 0)
            handle = &tag;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

/* The tag stops answering inventories until the field is switched on again (connect). */
int stay_quiet(void *r, void *t)
{
    pthread_mutex_lock(&lock);
    int ok = valid(r, t);
    if (ok)
        tag.quiet = 1;
    pthread_mutex_unlock(&lock);
    return ok ? STATUS_OK : STATUS_ERROR;
}

static int range_ok(int startAddr, int blockCount)
{
    return startAddr >= 0 && startAddr % BLOCK_SIZE == 0 && blockCount > 0
        && blockCount <= TAG_MEM_SIZE / BLOCK_SIZE
        && startAddr + blockCount * BLOCK_SIZE <= TAG_MEM_SIZE;
}

/* startAddr is a byte address (a multiple of 4); blockCount 4-byte blocks are copied out. */
int read_multiple_blocks(void *r, void *t, int startAddr, int blockCount, uint8_t *outData, int *outDataLen)
{
    int result = STATUS_ERROR;
    *outDataLen = 0;
    pthread_mutex_lock(&lock);
    if (valid(r, t) && range_ok(startAddr, blockCount) && area_access(0)) {
        memcpy(outData, tag.mem + startAddr, (size_t)blockCount * BLOCK_SIZE);
        *outDataLen = blockCount * BLOCK_SIZE;
        result = STATUS_OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int write_multiple_blocks(void *r, void *t, int startAddr, int blockCount, const uint8_t *writeData, int writeDataLen)
{
    int result = STATUS_ERROR;
    pthread_mutex_lock(&lock);
    if (valid(r, t) && range_ok(startAddr, blockCount) && writeDataLen == blockCount * BLOCK_SIZE
        && area_access(1)) {
        memcpy(tag.mem + startAddr, writeData, (size_t)writeDataLen);
        save_tag();
        result = STATUS_OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Presents the area password (password 1). */
int password_auth(void *r, void *t)
{
    int ok = 0;
    pthread_mutex_lock(&lock);
    if (valid(r, t))
        ok = present_password(1, AREA_PWD);
    pthread_mutex_unlock(&lock);
    return ok ? STATUS_OK : STATUS_ERROR;
}

/* Presents the configuration password (factory value) and protects area 1: writes need password 1
 * (RFA1SS = 0x05). */
int set_auth0(void *r, void *t)
{
    int ok = 0;
    pthread_mutex_lock(&lock);
    if (valid(r, t) && present_password(0, FACTORY_PWD)) {
        tag.rfa1ss = 0x05;
        save_tag();
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok ? STATUS_OK : STATUS_ERROR;
}

/* Presents password 1 with its factory value and, when that opens the session, sets it to the area
 * password. A tag whose password was already changed keeps it, and the call still succeeds. */
int set_password(void *r, void *t)
{
    int result = STATUS_ERROR;
    pthread_mutex_lock(&lock);
    if (valid(r, t)) {
        if (present_password(1, FACTORY_PWD)) {
            memcpy(tag.pwd[1], AREA_PWD, 8);
            save_tag();
        }
        result = STATUS_OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

void bee(void *r)
{
    pthread_mutex_lock(&lock);
    if (reader_of(r) != NULL)
        beeps++;
    pthread_mutex_unlock(&lock);
}
