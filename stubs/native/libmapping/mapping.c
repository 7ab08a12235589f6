/* Stand-in for libmapping.dll, the memory-layout engine: the program's own logic re-made from its callers (Mapping/NativeMapping.cs). */
/*
 * An instance holds the address maps loaded into it (the JSON of Mapping/AddressMappingType.cs),
 * one of them active. A map lists named blocks: "startAddress" (hex text), "byteCount" and
 * "items"; an item spans block bytes "bytes":[first,last] (inclusive) and may name single bits
 * ("bits":[{"name","dataType":"bit","bit":n}], bit 0 = least significant bit of the item's value).
 * Multi-byte values follow the map's "byteOrder" ("little", else big-endian).
 * Item dataTypes: "uint", "int" (two's complement), "decimal" (unsigned, also given as decimal text
 * in arrayValue, e.g. a GTIN), "array" (bytes as "0xNN,0xNN,..." in arrayValue).
 */
#include <cjson/cJSON.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_MAPS 16
#define PROPS_CAP 1024   /* StringBuilder(1024) in GetNFCProductPropertiesJsonByNameByInstance */
#define VALUES_CAP 8192  /* StringBuilder(8192) in GetJsonValuesFromDataByNameByInstance */
#define BYTES_CAP 1024   /* byte[1024] in UpdateValuesFromOldDataByNameByInstance */

typedef struct Instance {
    struct Instance *next;
    cJSON *maps[MAX_MAPS];
    int count;
    int active;
} Instance;

/* Live instances, so that destroying an unknown or already destroyed handle does nothing. */
static Instance *live;
static pthread_mutex_t live_lock = PTHREAD_MUTEX_INITIALIZER;

const char *getVersion(void) { return "1.0.0"; }

void *newInstance(void)
{
    Instance *in = calloc(1, sizeof *in);
    in->active = -1;
    pthread_mutex_lock(&live_lock);
    in->next = live;
    live = in;
    pthread_mutex_unlock(&live_lock);
    return in;
}

void destroyByInstance(void *p)
{
    Instance *found = NULL;
    pthread_mutex_lock(&live_lock);
    for (Instance **pp = &live; *pp; pp = &(*pp)->next)
        if (*pp == p) { found = *pp; *pp = found->next; break; }
    pthread_mutex_unlock(&live_lock);
    if (!found) return;
    for (int i = 0; i < found->count; i++) cJSON_Delete(found->maps[i]);
    free(found);
}

/* Returns the map's index in this instance, or -1 when the text is no address map. */
int loadAddressMapFileByInstance(void *p, const char *content)
{
    Instance *in = p;
    if (!in || in->count == MAX_MAPS) return -1;
    cJSON *map = cJSON_Parse(content);
    if (!cJSON_IsArray(cJSON_GetObjectItemCaseSensitive(map, "mapping"))) { cJSON_Delete(map); return -1; }
    in->maps[in->count] = map;
    if (in->active < 0) in->active = in->count;  /* the first map loaded is active until another is chosen */
    return in->count++;
}

int activateByInstance(void *p, int index)
{
    Instance *in = p;
    if (!in || index < 0 || index >= in->count) return -1;
    in->active = index;
    return 0;
}

static cJSON *active_map(Instance *in)
{
    return in && in->active >= 0 ? in->maps[in->active] : NULL;
}

static cJSON *find_named(cJSON *array, const char *name)
{
    cJSON *e;
    cJSON_ArrayForEach(e, array) {
        cJSON *n = cJSON_GetObjectItemCaseSensitive(e, "name");
        if (cJSON_IsString(n) && strcmp(n->valuestring, name) == 0) return e;
    }
    return NULL;
}

static cJSON *find_block(Instance *in, const char *name)
{
    return find_named(cJSON_GetObjectItemCaseSensitive(active_map(in), "mapping"), name);
}

static const char *str_of(cJSON *o, const char *key)
{
    cJSON *s = cJSON_GetObjectItemCaseSensitive(o, key);
    return cJSON_IsString(s) ? s->valuestring : "";
}

static int int_of(cJSON *o, const char *key)
{
    cJSON *n = cJSON_GetObjectItemCaseSensitive(o, key);
    return n ? n->valueint : 0;
}

static int little_endian(Instance *in)
{
    return strcmp(str_of(active_map(in), "byteOrder"), "little") == 0;
}

/* An item's inclusive byte range inside its block; 0 when it has none. */
static int item_span(cJSON *item, int *first, int *last)
{
    cJSON *b = cJSON_GetObjectItemCaseSensitive(item, "bytes");
    if (cJSON_GetArraySize(b) != 2) return 0;
    *first = cJSON_GetArrayItem(b, 0)->valueint;
    *last = cJSON_GetArrayItem(b, 1)->valueint;
    return *first >= 0 && *first <= *last;
}

static unsigned long long get_uint(const unsigned char *d, int first, int last, int le)
{
    unsigned long long v = 0;
    if (last - first > 7) first = last - 7;
    for (int i = 0; i <= last - first; i++) v = (v << 8) | d[le ? last - i : first + i];
    return v;
}

static void put_uint(unsigned char *d, int first, int last, int le, unsigned long long v)
{
    for (int i = last - first; i >= 0; i--) { d[le ? last - i : first + i] = v & 0xFF; v >>= 8; }
}

void getNFCProductPropertiesJsonByNameByInstance(void *p, const char *name, char *out, int *outLen)
{
    Instance *in = p;
    cJSON *block = find_block(in, name);
    /* An unknown block reports a negative byte count and no blocks, so callers read nothing. */
    int count = block ? int_of(block, "byteCount") : -1;
    int start = block ? (int)strtol(str_of(block, "startAddress"), NULL, 16) : 0;
    int blocks = count > 0 ? (count + 3) / 4 : 0;
    snprintf(out, PROPS_CAP,
             "{\"byteCount\":%d,\"name\":\"%s\",\"normBlockCount\":%d,\"startBlockNum\":%d,\"startAddress\":%d,\"version\":\"%s\"}",
             count, name, blocks, start / 4, start, str_of(active_map(in), "version"));
    *outLen = (int)strlen(out);
}

typedef struct { char *p; int cap, len, over; } Out;

static void outf(Out *o, const char *fmt, ...)
{
    va_list ap;
    va_start(ap, fmt);
    int n = vsnprintf(o->p + o->len, o->cap - o->len, fmt, ap);
    va_end(ap);
    if (n < 0 || n >= o->cap - o->len) o->over = 1; else o->len += n;
}

/* Writes [{"dataType","name","value","arrayValue"}...]: one entry per item the data covers,
 * each followed by one entry per named bit of it. */
void getJsonValuesFromDataByNameByInstance(void *p, const char *name, const unsigned char *data, int dataLen, char *out, int *outLen)
{
    Instance *in = p;
    Out o = { out, VALUES_CAP, 0, 0 };
    int le = little_endian(in), first, last, sep = 0;
    cJSON *item, *bit;
    outf(&o, "[");
    cJSON_ArrayForEach(item, cJSON_GetObjectItemCaseSensitive(find_block(in, name), "items")) {
        if (!item_span(item, &first, &last) || last >= dataLen) continue;
        const char *type = str_of(item, "dataType");
        unsigned long long v = 0;
        outf(&o, "%s{\"dataType\":\"%s\",\"name\":\"%s\",", sep++ ? "," : "", type, str_of(item, "name"));
        if (strcmp(type, "array") == 0) {
            outf(&o, "\"value\":0,\"arrayValue\":\"");
            for (int i = first; i <= last; i++) outf(&o, "%s0x%02X", i > first ? "," : "", data[i]);
            outf(&o, "\"}");
        } else {
            v = get_uint(data, first, last, le);
            int width = (last - first + 1) * 8;
            if (strcmp(type, "int") == 0 && width < 64 && (v >> (width - 1)) & 1) v |= ~0ULL << width;
            if (strcmp(type, "decimal") == 0)
                outf(&o, "\"value\":%lld,\"arrayValue\":\"%llu\"}", (long long)v, v);
            else
                outf(&o, "\"value\":%lld,\"arrayValue\":null}", (long long)v);
        }
        cJSON_ArrayForEach(bit, cJSON_GetObjectItemCaseSensitive(item, "bits"))
            outf(&o, ",{\"dataType\":\"%s\",\"name\":\"%s\",\"value\":%llu,\"arrayValue\":null}",
                 str_of(bit, "dataType"), str_of(bit, "name"), (v >> int_of(bit, "bit")) & 1);
    }
    outf(&o, "]");
    if (o.over) snprintf(out, VALUES_CAP, "[]");
    *outLen = (int)strlen(out);
}

static void set_item(cJSON *item, cJSON *prop, unsigned char *buf, int le)
{
    int first, last;
    const char *type = str_of(item, "dataType");
    cJSON *arr = cJSON_GetObjectItemCaseSensitive(prop, "arrayValue");
    const char *text = cJSON_IsString(arr) && arr->valuestring[strspn(arr->valuestring, " ")] ? arr->valuestring : NULL;
    item_span(item, &first, &last);
    if (strcmp(type, "array") == 0) {
        if (!text) return;  /* no array given: the old bytes stay */
        char *copy = strdup(text), *save = NULL, *tok = strtok_r(copy, ",", &save);
        for (int i = first; i <= last; i++, tok = tok ? strtok_r(NULL, ",", &save) : NULL)
            buf[i] = tok ? (unsigned char)strtol(tok, NULL, 0) : 0;
        free(copy);
    } else if (strcmp(type, "decimal") == 0 && text) {
        put_uint(buf, first, last, le, strtoull(text, NULL, 10));
    } else {
        put_uint(buf, first, last, le, (unsigned long long)(long long)cJSON_GetNumberValue(cJSON_GetObjectItemCaseSensitive(prop, "value")));
    }
}

static void set_bit(cJSON *item, cJSON *bit, cJSON *prop, unsigned char *buf, int le)
{
    int first, last;
    item_span(item, &first, &last);
    cJSON *bv = cJSON_GetObjectItemCaseSensitive(prop, "bitValue");
    if (!cJSON_IsNumber(bv)) bv = cJSON_GetObjectItemCaseSensitive(prop, "value");
    unsigned long long v = get_uint(buf, first, last, le), mask = 1ULL << int_of(bit, "bit");
    put_uint(buf, first, last, le, cJSON_GetNumberValue(bv) != 0 ? v | mask : v & ~mask);
}

/* Finds the item and, for a bit, the bit that propName names: "item", "item.bit", a bare "bit", or
 * a bit by the last part of a dotted name ("block.bit", "item.item.bit"). */
static cJSON *resolve(cJSON *items, const char *propName, cJSON **bit)
{
    cJSON *item;
    *bit = NULL;
    if ((item = find_named(items, propName))) return item;
    const char *dot = strchr(propName, '.');
    if (dot) {
        char *head = strndup(propName, dot - propName);
        item = find_named(items, head);
        free(head);
        if (item && (*bit = find_named(cJSON_GetObjectItemCaseSensitive(item, "bits"), dot + 1))) return item;
    }
    cJSON_ArrayForEach(item, items)
        if ((*bit = find_named(cJSON_GetObjectItemCaseSensitive(item, "bits"), dot ? strrchr(propName, '.') + 1 : propName))) return item;
    return NULL;
}

/* Applies [{"propName","value","arrayValue","bitValue"}...] over the block's old bytes and returns
 * exactly its normBlockCount*4 bytes (a memory-bank map, type "dali_mb", is written location by
 * location: exactly byteCount bytes); nothing (outLen 0) for an unknown block or property.
 * fillPaddingBytes zeroes the bytes after byteCount, fillReserveBytes the bytes no item covers;
 * otherwise those keep their old values. */
void updateValuesFromOldDataByNameByInstance(void *p, const char *name, const char *propRawJson,
                                             const unsigned char *oldData, int oldDataLen,
                                             int fillPaddingBytes, int fillReserveBytes,
                                             unsigned char *outData, int *outDataLen)
{
    Instance *in = p;
    unsigned char buf[BYTES_CAP] = { 0 };
    int le = little_endian(in), first, last, ok = 1;
    cJSON *block = find_block(in, name), *items = cJSON_GetObjectItemCaseSensitive(block, "items"), *item, *bit, *prop;
    int count = block ? int_of(block, "byteCount") : 0, total = (count + 3) / 4 * 4;
    if (strcmp(str_of(active_map(in), "type"), "dali_mb") == 0) total = count;
    *outDataLen = 0;
    if (count <= 0 || total > BYTES_CAP) return;
    if (oldDataLen > 0) memcpy(buf, oldData, oldDataLen < total ? oldDataLen : total);
    if (fillPaddingBytes) memset(buf + count, 0, total - count);
    if (fillReserveBytes) {
        char covered[BYTES_CAP] = { 0 };
        cJSON_ArrayForEach(item, items)
            if (item_span(item, &first, &last) && last < count) memset(covered + first, 1, last - first + 1);
        for (int i = 0; i < count; i++) if (!covered[i]) buf[i] = 0;
    }
    cJSON *props = cJSON_Parse(propRawJson);
    cJSON_ArrayForEach(prop, props) {
        item = resolve(items, str_of(prop, "propName"), &bit);
        if (!item || !item_span(item, &first, &last) || last >= count) { ok = 0; break; }
        if (bit) set_bit(item, bit, prop, buf, le); else set_item(item, prop, buf, le);
    }
    cJSON_Delete(props);
    if (!ok) return;
    memcpy(outData, buf, total);
    *outDataLen = total;
}
