/* Stand-in for libimaster.dll, the USB DALI bus master: one master on a simulated bus with three control gear (IEC 62386-102, device types 6 and 8) that answer and keep what is written. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define DEVICE_PATH "sim/dali-master-0"
#define FRAME_LEN 10
#define QUEUE_LEN 64
#define GEAR_COUNT 3
#define MASK 0xFF
#define NO_ANSWER (-1)
#define YES 0xFF
#define BANK0_LAST 0x1B
#define BANK1_LAST 0x77
#define BANKS 16
#define TYPES 5
#define FACTORY_LAST 0x24            /* the largest manufacturer-specific bank (14) */

enum { STATUS_ERROR = -1, STATUS_OK = 0, DEVICE_ARRIVAL = 1 };

/* Action frame (DaliFrame.GetActionCommandFrame): [0] 0x12, [1] frame index, [2] repeat option
 * (bit 0x20: send twice), [3] data bits (0x03 16, 0x06 24, 0x0A 32), [4..7] data right-aligned.
 * Reply frames carry the same [0] and [8] = frame index, [1] the payload type, [2..5] data
 * right-aligned (the answer byte at [5]) and [6..7] a millisecond time stamp. */
enum {
    FRAME_ID = 0x12,
    BITS_16 = 0x03, BITS_24 = 0x06, BITS_32 = 0x0A,
    ECHO_OFFSET = 0x70,           /* echo of a forward frame: 0x73, 0x76, 0x7A */
    REPLY_NO_ANSWER = 0x71,
    REPLY_ANSWER = 0x72,
    REPLY_FRAME_ERROR = 0x77,     /* several gear answered at once */
    REPEAT_TWICE = 0x20,
};

typedef void (*data_callback)(void *device, int status, const uint8_t *data, int len);
typedef void (*device_change_callback)(const char *devicePath, int status);

struct bank {
    int number;                   /* -1: no bank */
    uint8_t data[BANK1_LAST + 1];
};

struct gear {
    uint8_t types[TYPES], ntypes;
    uint8_t short_addr;
    uint32_t random_addr, search_addr;
    int init_state;               /* 0 disabled, 1 enabled, 2 withdrawn */
    uint8_t dtr0, dtr1, dtr2;
    uint8_t actual, last_active, phm, min, max, power_on, sys_fail;
    uint8_t fade_time, fade_rate, ext_fade;
    uint8_t scene[16];
    uint16_t groups;
    int limit_error, power_cycle_seen, power_failure, write_enabled, next_type;
    struct bank banks[BANKS];     /* [0] bank 0, [1] bank 1, then manufacturer-specific banks */
    uint8_t curve, fast_fade, protector;                       /* DT6 */
    uint16_t tc, temp_tc, tc_coolest, tc_warmest, phys_coolest, phys_warmest;
    uint8_t temp_type, tc_out_of_range, gear_features;         /* DT8 */
};

static struct {
    int pending;                  /* first half of a send-twice command seen */
    uint16_t pending_frame;
    long pending_ms;
    uint8_t pending_dt, enabled_dt;
} bus;

static struct {
    int open, stop;
    data_callback callback;
    pthread_t thread;
    uint8_t queue[QUEUE_LEN][FRAME_LEN];
    int head, count;
    long opened_ms;
} master;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;
static device_change_callback change_callback;
static struct gear gears[GEAR_COUNT];
static int powered;
static uint32_t rng;

static long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000L + ts.tv_nsec / 1000000L;
}

static uint32_t random24(void)
{
    rng ^= rng << 13;
    rng ^= rng >> 17;
    rng ^= rng << 5;
    return rng & 0xFFFFFF;
}

static void reset_variables(struct gear *g)
{
    g->actual = g->power_on = g->sys_fail = g->max = 254;
    g->min = g->phm;
    g->fade_rate = 7;
    g->fade_time = g->ext_fade = 0;
    memset(g->scene, MASK, sizeof g->scene);
    g->groups = 0;
    g->random_addr = g->search_addr = 0xFFFFFF;
    g->curve = g->fast_fade = g->protector = 0;
    g->tc_coolest = g->phys_coolest = 153;     /* mirek, about 6500 K */
    g->tc_warmest = g->phys_warmest = 370;     /* mirek, about 2700 K */
    g->tc = 250;
    g->temp_tc = 0xFFFF;
    g->temp_type = g->tc_out_of_range = g->gear_features = 0;
}

static int at_reset_values(const struct gear *g)
{
    for (int i = 0; i < 16; i++)
        if (g->scene[i] != MASK)
            return 0;
    return g->power_on == 254 && g->sys_fail == 254 && g->max == 254 && g->min == g->phm
        && g->fade_rate == 7 && g->fade_time == 0 && g->ext_fade == 0
        && g->groups == 0 && g->random_addr == 0xFFFFFF && g->search_addr == 0xFFFFFF;
}

static int has_type(const struct gear *g, uint8_t type)
{
    for (int i = 0; i < g->ntypes; i++)
        if (g->types[i] == type)
            return 1;
    return 0;
}

/* Gear 0's manufacturer-specific memory banks (IEC 62386-102 format) with their factory content, by
 * location: 0 the last accessible location (the desktop program tells each feature by it), 1 the
 * indicator byte, 2 the lock byte (set locked at power-up), the content from 3. Banks 201-207 are
 * those of IEC 62386-250/252/253 (device types 49, 51, 52), which gear 0 also reports. */
static const struct { int number; uint8_t data[FACTORY_LAST + 1]; } factory_banks[] = {
    {14, {0x24, [3] = 0, 1, 0, 85, 5, 86, 10, 87, 15, 88, 20, 89, 25, 90, 30, 91, 35, 92,  /* CLO: off, version 1, */
          40, 93, 45, 94, 50, 95, 55, 96, 60, 97, 65, 98, 70, 99, 75, 100}},  /* 16 points: 0, 5 ... 75 kh at 85 ... 100 % */
    {18, {0x09, [3] = 0x01, 0x5E}},             /* AOC: 350 mA */
    {19, {0x0D, [3] = 1, 0, 90, 105, 10, 0x0F, 0x6E, 0x00, 0x00, 0x27, 0x10}},  /* temperature protection: off, derating 90 C, shutdown 105 C to 10 %, NTC B 3950, 10 kOhm */
    {21, {0x05, [3] = 1, 0, 50}},               /* end of life: off, 50 kh */
    {22, {0x13, [3] = 1, 0, 0, 120, 100, 0, 120, 70, 0, 240, 50, 0, 60, 70, 0, 60, 100}},  /* night saving: off, five segments (minutes, %) */
    {69, {0x14, [16] = 10, 0xFF, 0xFF}},        /* DC emergency: off, level 10 %, no colour temperature, nothing locked */
    {123, {0x1D, [4] = 1, 1, 1, 0,              /* internal firmware 1.1, hardware 1.0; corridor from 14: */
           [14] = 0, 0, 1, 100, 0, 60, 5, 50, 0, 60, 5, 20, 0x01, 0x2C, 5, 10}},  /* off, fade on 1, levels 100/50/20/10 %, run on 60/60/300 s, fade down 5 */
    {201, {0x06, [3] = 1, 50, 60, 1}},          /* bus power supply: 50 mA guaranteed, 60 mA maximum, on */
    {202, {0x0F, [3] = 1}}, {203, {0x0F, [3] = 1}}, {204, {0x0F, [3] = 1}},  /* energy reporting: nothing counted yet */
    {205, {0x1C, [3] = 1, [11] = 0x08, 0xFC, 50, 95, [27] = 85, 100}},  /* control gear: 230.0 V, 50 Hz, PF 0.95, no failures, 25 C, 100 % */
    {206, {0x20, [3] = 1, [18] = 0x01, 0x68, 0x01, 0x5E, [32] = 85}},  /* light source: 36.0 V, 350 mA, 25 C */
    {207, {0x07, [3] = 1, 50, 85, 0x01, 0xF4}},  /* luminaire: 50 kh rated life at 25 C, 50000 starts */
};

/* Gear 0: DT6 and DT8 (colour temperature, as the catalogued product it carries) at short address 0
 * (with the banks above); gear 1: DT8 (colour temperature) at 1;
 * gear 2: DT6 and DT8, not yet addressed. Memory bank 0 follows IEC 62386-102 (GTIN at 0x03,
 * firmware version at 0x09, identification number at 0x0B, hardware version at 0x13, part versions
 * at 0x15); its location 0x1B holds 0x04 on DT8 gear, which the desktop program reads as "DT8
 * product". Bank 1 (luminaire data) is blank (MASK) and locked until 0x55 is written to its lock byte. */
static void power_up(void)
{
    static const uint8_t types[GEAR_COUNT][TYPES] = {{6, 8, 49, 51, 52}, {8}, {6, 8}};
    static const uint8_t counts[GEAR_COUNT] = {5, 1, 2};
    static const uint8_t gtin[GEAR_COUNT][6] = {     /* GTIN-13 2000000000015 (the product in data-features) / 1234567890135 / ...142 */
        {0x01, 0xD1, 0xA9, 0x4A, 0x20, 0x0F}, {0x01, 0x1F, 0x71, 0xFB, 0x04, 0xD7}, {0x01, 0x1F, 0x71, 0xFB, 0x04, 0xDE}};
    static const uint8_t ident[8] = {'S', 'I', 'M', 0, 0, 0, 0, 0};
    rng = (uint32_t)time(NULL) ^ ((uint32_t)getpid() << 16) ^ 0x9E3779B9u;
    for (int i = 0; i < GEAR_COUNT; i++) {
        struct gear *g = &gears[i];
        uint8_t *bank0 = g->banks[0].data, *bank1 = g->banks[1].data;
        memset(g, 0, sizeof *g);
        memcpy(g->types, types[i], TYPES);
        g->ntypes = counts[i];
        g->short_addr = i < 2 ? (uint8_t)i : MASK;
        g->phm = 1;
        reset_variables(g);
        g->last_active = g->actual;
        g->power_cycle_seen = g->power_failure = 1;
        g->next_type = -1;
        for (int b = 2; b < BANKS; b++)
            g->banks[b].number = -1;
        g->banks[1].number = 1;
        bank0[0x00] = BANK0_LAST;
        bank0[0x02] = 1;                           /* last accessible memory bank */
        memcpy(bank0 + 0x03, gtin[i], 6);
        bank0[0x09] = 1;                           /* firmware version 1.0 */
        memcpy(bank0 + 0x0B, ident, 8);
        bank0[0x12] = (uint8_t)(i + 1);
        bank0[0x13] = 1;                           /* hardware version 1.0 */
        bank0[0x15] = 0x08;                        /* 101 version 2.0 */
        bank0[0x16] = 0x08;                        /* 102 version 2.0 */
        bank0[0x17] = MASK;                        /* no 103 part */
        bank0[0x19] = 1;                           /* one logical control gear unit, index 0 */
        bank0[0x1B] = has_type(g, 8) ? 0x04 : 0x00;
        memset(bank1, MASK, sizeof g->banks[1].data);
        bank1[0x00] = BANK1_LAST;
    }
    size_t factory_count = sizeof factory_banks / sizeof factory_banks[0];
    for (size_t b = 0; b < factory_count; b++) {
        struct bank *bank = &gears[0].banks[2 + b];
        bank->number = factory_banks[b].number;
        memcpy(bank->data, factory_banks[b].data, sizeof factory_banks[b].data);
        bank->data[2] = MASK;
    }
    gears[0].banks[0].data[0x02] = (uint8_t)factory_banks[factory_count - 1].number;  /* last accessible memory bank */
    powered = 1;
}

static int addressed(const struct gear *g, uint8_t a)
{
    if (a >= 0xFE)
        return 1;
    if (a >= 0xFC)
        return g->short_addr == MASK;
    if ((a & 0x80) == 0)
        return g->short_addr == ((a >> 1) & 0x3F);
    if ((a & 0xE0) == 0x80)
        return (g->groups >> ((a >> 1) & 0x0F)) & 1;
    return 0;
}

/* Arc power: 0 switches off, other levels are held within MIN..MAX (limit error when cut). */
static void set_level(struct gear *g, int level)
{
    g->power_failure = 0;
    g->limit_error = 0;
    if (level == 0) {
        g->actual = 0;
        return;
    }
    if (level < g->min || level > g->max) {
        g->limit_error = 1;
        level = level < g->min ? g->min : g->max;
    }
    g->actual = g->last_active = (uint8_t)level;
    if (has_type(g, 8) && (g->gear_features & 0x01) && g->temp_type == 2) {
        g->tc = g->temp_tc;
        g->temp_type = 0;
        g->temp_tc = 0xFFFF;
    }
}

/* Steps of UP/DOWN: what the fade rate (steps/s) gives in 200 ms. */
static int fade_steps(const struct gear *g)
{
    static const uint8_t steps[16] = {9, 72, 51, 36, 25, 18, 13, 9, 6, 4, 3, 2, 2, 1, 1, 1};
    return steps[g->fade_rate & 15];
}

static uint8_t *find_bank(struct gear *g, uint8_t number)
{
    for (int b = 0; b < BANKS; b++)
        if (g->banks[b].number == number)
            return g->banks[b].data;
    return NULL;
}

static int read_memory(struct gear *g)
{
    const uint8_t *bank = find_bank(g, g->dtr1);
    if (bank == NULL || g->dtr0 > bank[0])
        return NO_ANSWER;
    int loc = g->dtr0;
    if (g->dtr0 < MASK)
        g->dtr0++;
    if (g->dtr1 == 0 && loc == 0x01)           /* reserved, not implemented */
        return NO_ANSWER;
    return bank[loc];
}

/* Banks other than 0: the lock byte (location 2) is always writeable, the rest while it holds 0x55. */
static int write_memory(struct gear *g, uint8_t value)
{
    uint8_t *bank = g->dtr1 == 0 ? NULL : find_bank(g, g->dtr1);
    int loc = g->dtr0, written = 0;
    if (bank != NULL && loc >= 2 && loc <= bank[0] && (loc == 2 || bank[2] == 0x55)) {
        bank[loc] = value;
        written = 1;
    }
    if (g->dtr0 < MASK)
        g->dtr0++;
    return written;
}

static uint16_t colour_value(const struct gear *g, uint8_t selector)
{
    switch (selector) {
    case 2: case 226: return g->tc;
    case 128: return g->tc_coolest;
    case 129: return g->phys_coolest;
    case 130: return g->tc_warmest;
    case 131: return g->phys_warmest;
    case 194: return g->temp_tc;
    case 208: return g->temp_type;
    case 240: return 2;                        /* colour type Tc */
    default: return 0xFFFF;
    }
}

/* IEC 62386-207 (LED modules), numbered as in DaliCommandIDs. */
static int dt6_command(struct gear *g, uint8_t cmd)
{
    switch (cmd) {
    case 0xE1: g->protector = 1; break;
    case 0xE2: g->protector = 0; break;
    case 0xE3: if (g->dtr0 <= 1) g->curve = g->dtr0; break;
    case 0xE4: if (g->dtr0 <= 27) g->fast_fade = g->dtr0; break;
    case 0xED: return 0x05;                    /* power supply integrated, AC supply */
    case 0xEE: return g->curve;
    case 0xEF: return 0x04;                    /* output current controlled */
    case 0xF0: return 0x03;                    /* short and open circuit detection */
    case 0xF1: return 0x00;
    case 0xFB: return g->protector ? YES : NO_ANSWER;
    case 0xFC: return 0x04;
    case 0xFD: return g->fast_fade;
    case 0xFE: return 1;
    case 0xFF: return 1;
    }
    return NO_ANSWER;
}

/* IEC 62386-209, colour temperature (Tc) only. */
static int dt8_command(struct gear *g, uint8_t cmd)
{
    uint16_t value = (uint16_t)(g->dtr1 << 8 | g->dtr0);
    switch (cmd) {
    case 0xE2:                                 /* ACTIVATE */
        if (g->temp_type == 2 && g->temp_tc != 0xFFFF) {
            g->tc_out_of_range = g->temp_tc < g->tc_coolest || g->temp_tc > g->tc_warmest;
            g->tc = g->temp_tc < g->tc_coolest ? g->tc_coolest : g->temp_tc > g->tc_warmest ? g->tc_warmest : g->temp_tc;
        }
        g->temp_type = 0;
        g->temp_tc = 0xFFFF;
        break;
    case 0xE7: g->temp_tc = value; g->temp_type = 2; break;
    case 0xE8: if (g->tc > g->tc_coolest) g->tc--; break;
    case 0xE9: if (g->tc < g->tc_warmest) g->tc++; break;
    case 0xEE: g->temp_tc = g->tc; g->temp_type = 2; break;
    case 0xF2:                                 /* STORE COLOUR TEMPERATURE Tc LIMIT, DTR2 selects */
        if (g->dtr2 == 0)
            g->tc_coolest = value < g->phys_coolest ? g->phys_coolest : value > g->tc_warmest ? g->tc_warmest : value;
        else if (g->dtr2 == 1)
            g->tc_warmest = value > g->phys_warmest ? g->phys_warmest : value < g->tc_coolest ? g->tc_coolest : value;
        else if (g->dtr2 == 2 && value <= g->phys_warmest) {
            g->phys_coolest = value;
            if (g->tc_coolest < value) g->tc_coolest = value;
        } else if (g->dtr2 == 3 && value >= g->phys_coolest) {
            g->phys_warmest = value;
            if (g->tc_warmest > value) g->tc_warmest = value;
        }
        break;
    case 0xF3: g->gear_features = g->dtr0 & 0x01; break;
    case 0xF7: return g->gear_features;
    case 0xF8: return 0x20 | (g->tc_out_of_range ? 0x02 : 0);   /* Tc active */
    case 0xF9: return 0x02;                    /* Tc capable */
    case 0xFA:                                 /* MSB answered, LSB left in DTR0 */
        value = colour_value(g, g->dtr0);
        g->dtr0 = value & 0xFF;
        return value >> 8;
    case 0xFF: return 2;
    }
    return NO_ANSWER;
}

static int gear_command(struct gear *g, uint8_t cmd, uint8_t dt, int next_type)
{
    if (cmd != 0x81 && cmd != 0x98 && cmd != 0x9C && cmd != 0x9D && cmd != 0xC5)
        g->write_enabled = 0;
    if (cmd >= 0xE0)
        return dt == 6 && has_type(g, 6) ? dt6_command(g, cmd) : dt == 8 && has_type(g, 8) ? dt8_command(g, cmd) : NO_ANSWER;
    if (cmd >= 0x10 && cmd <= 0x1F) {
        if (g->scene[cmd & 15] != MASK)
            set_level(g, g->scene[cmd & 15]);
        return NO_ANSWER;
    }
    if (cmd >= 0x40 && cmd <= 0x7F) {
        uint8_t n = cmd & 15;
        if (cmd < 0x50) g->scene[n] = g->dtr0;
        else if (cmd < 0x60) g->scene[n] = MASK;
        else if (cmd < 0x70) g->groups |= (uint16_t)(1u << n);
        else g->groups &= (uint16_t)~(1u << n);
        return NO_ANSWER;
    }
    if (cmd >= 0xB0 && cmd <= 0xBF)
        return g->scene[cmd & 15];
    int up = g->actual + fade_steps(g), down = g->actual - fade_steps(g);
    switch (cmd) {
    case 0x00: g->actual = 0; g->power_failure = 0; break;
    case 0x01: case 0x0B: if (g->actual > 0) set_level(g, up > g->max ? g->max : up); break;
    case 0x02: case 0x0C: if (g->actual > 0) set_level(g, down < g->min ? g->min : down); break;
    case 0x03: if (g->actual > 0 && g->actual < g->max) set_level(g, g->actual + 1); break;
    case 0x04: if (g->actual > g->min) set_level(g, g->actual - 1); break;
    case 0x05: set_level(g, g->max); break;
    case 0x06: set_level(g, g->min); break;
    case 0x07: set_level(g, g->actual <= g->min ? 0 : g->actual - 1); break;
    case 0x08: if (g->actual == 0) set_level(g, g->min); else if (g->actual < g->max) set_level(g, g->actual + 1); break;
    case 0x0A: set_level(g, g->last_active); break;
    case 0x20: reset_variables(g); g->power_cycle_seen = 0; break;
    case 0x21: g->dtr0 = g->actual; break;
    case 0x24:                                 /* RESET MEMORY BANK: bank 1 when unlocked */
        if ((g->dtr0 == 0 || g->dtr0 == 1) && g->banks[1].data[2] == 0x55)
            memset(g->banks[1].data + 3, MASK, BANK1_LAST - 2);
        break;
    case 0x2A:
        g->max = g->dtr0 < g->min ? g->min : g->dtr0 > 254 ? 254 : g->dtr0;
        if (g->actual > g->max) g->actual = g->max;
        break;
    case 0x2B:
        g->min = g->dtr0 < g->phm ? g->phm : g->dtr0 > g->max ? g->max : g->dtr0;
        if (g->actual > 0 && g->actual < g->min) g->actual = g->min;
        break;
    case 0x2C: g->sys_fail = g->dtr0; break;
    case 0x2D: g->power_on = g->dtr0; break;
    case 0x2E: g->fade_time = g->dtr0 > 15 ? 15 : g->dtr0; break;
    case 0x2F: g->fade_rate = g->dtr0 > 15 ? 15 : g->dtr0 == 0 ? 1 : g->dtr0; break;
    case 0x30: g->ext_fade = g->dtr0 > 0x4F ? 0 : g->dtr0; break;
    case 0x80:
        if (g->dtr0 == MASK) g->short_addr = MASK;
        else if ((g->dtr0 & 0x81) == 0x01) g->short_addr = g->dtr0 >> 1;
        break;
    case 0x81: g->write_enabled = 1; break;
    case 0x90:
        return (g->actual > 0 ? 0x04 : 0) | (g->limit_error ? 0x08 : 0) | (at_reset_values(g) ? 0x20 : 0)
            | (g->short_addr == MASK ? 0x40 : 0) | (g->power_cycle_seen ? 0x80 : 0);
    case 0x91: return YES;
    case 0x93: return g->actual > 0 ? YES : NO_ANSWER;
    case 0x94: return g->limit_error ? YES : NO_ANSWER;
    case 0x95: return at_reset_values(g) ? YES : NO_ANSWER;
    case 0x96: return g->short_addr == MASK ? YES : NO_ANSWER;
    case 0x97: return 0x08;                    /* version 2.0 */
    case 0x98: return g->dtr0;
    case 0x99:
        if (g->ntypes == 1) return g->types[0];
        g->next_type = 0;
        return MASK;
    case 0x9A: return g->phm;
    case 0x9B: return g->power_failure ? YES : NO_ANSWER;
    case 0x9C: return g->dtr1;
    case 0x9D: return g->dtr2;
    case 0x9E: return 0;                       /* normal operating mode only */
    case 0x9F: return 6;                       /* LED light source */
    case 0xA0: return g->actual;
    case 0xA1: return g->max;
    case 0xA2: return g->min;
    case 0xA3: return g->power_on;
    case 0xA4: return g->sys_fail;
    case 0xA5: return g->fade_time << 4 | g->fade_rate;
    case 0xA7:                                 /* only right after QUERY (NEXT) DEVICE TYPE */
        if (next_type < 0) return NO_ANSWER;
        if (next_type >= g->ntypes) return 254;
        g->next_type = next_type + 1;
        return g->types[next_type];
    case 0xA8: return g->ext_fade;
    case 0xC0: return g->groups & 0xFF;
    case 0xC1: return g->groups >> 8;
    case 0xC2: return (g->random_addr >> 16) & 0xFF;
    case 0xC3: return (g->random_addr >> 8) & 0xFF;
    case 0xC4: return g->random_addr & 0xFF;
    case 0xC5: return read_memory(g);
    }
    return NO_ANSWER;
}

/* Special commands (address byte 0xA1..0xCB odd) reach every gear. */
static int gear_special(struct gear *g, uint8_t a, uint8_t data)
{
    int selected = g->init_state != 0 && g->random_addr == g->search_addr;
    if (a != 0xA3 && a != 0xC3 && a != 0xC5 && a != 0xC7 && a != 0xC9)
        g->write_enabled = 0;
    switch (a) {
    case 0xA1: g->init_state = 0; break;
    case 0xA3: g->dtr0 = data; break;
    case 0xA5:
        if (data == 0x00 || (data == MASK && g->short_addr == MASK)
            || ((data & 0x81) == 0x01 && g->short_addr == data >> 1))
            g->init_state = 1;
        break;
    case 0xA7: if (g->init_state) g->random_addr = random24(); break;
    case 0xA9: return g->init_state == 1 && g->random_addr <= g->search_addr ? YES : NO_ANSWER;
    case 0xAB: if (g->init_state == 1 && g->random_addr == g->search_addr) g->init_state = 2; break;
    case 0xB1: if (g->init_state) g->search_addr = (g->search_addr & 0x00FFFF) | (uint32_t)data << 16; break;
    case 0xB3: if (g->init_state) g->search_addr = (g->search_addr & 0xFF00FF) | (uint32_t)data << 8; break;
    case 0xB5: if (g->init_state) g->search_addr = (g->search_addr & 0xFFFF00) | data; break;
    case 0xB7:
        if (selected) {
            if (data == MASK) g->short_addr = MASK;
            else if ((data & 0x81) == 0x01) g->short_addr = data >> 1;
        }
        break;
    case 0xB9: return g->init_state && (data & 0x81) == 0x01 && g->short_addr == data >> 1 ? YES : NO_ANSWER;
    case 0xBB: return selected ? (g->short_addr == MASK ? MASK : (g->short_addr << 1 | 1)) : NO_ANSWER;
    case 0xC3: g->dtr1 = data; break;
    case 0xC5: g->dtr2 = data; break;
    case 0xC7: case 0xC9:
        if (g->write_enabled && write_memory(g, data) && a == 0xC7)
            return data;
        break;
    }
    return NO_ANSWER;
}

/* Configuration commands act only when the same frame arrives twice within 100 ms. */
static int send_twice(uint8_t a, uint8_t b, uint8_t dt)
{
    if ((a & 1) && a >= 0xA1 && a <= 0xCB)
        return a == 0xA5 || a == 0xA7;
    if (!(a & 1))
        return 0;
    return (b >= 0x20 && b <= 0x81) || (dt == 6 && b >= 0xE0 && b <= 0xE4) || (dt == 8 && b >= 0xF0 && b <= 0xF6);
}

/* One 16-bit forward frame on the bus; returns how many gear answered and the (last) answer. */
static int bus_forward16(uint8_t a, uint8_t b, int *answer)
{
    uint16_t frame = (uint16_t)(a << 8 | b);
    uint8_t dt = bus.enabled_dt;
    int special = (a & 1) && a >= 0xA1 && a <= 0xCB, answers = 0;
    long now = now_ms();
    int repeated = bus.pending && bus.pending_frame == frame && now - bus.pending_ms <= 100;
    if (send_twice(a, b, repeated ? bus.pending_dt : bus.enabled_dt)) {
        if (!repeated) {
            bus.pending = 1;
            bus.pending_frame = frame;
            bus.pending_ms = now;
            bus.pending_dt = bus.enabled_dt;
            bus.enabled_dt = 0;
            return 0;
        }
        dt = bus.pending_dt;
    }
    bus.pending = 0;
    bus.enabled_dt = special && a == 0xC1 ? b : 0;
    for (int i = 0; i < GEAR_COUNT; i++) {
        struct gear *g = &gears[i];
        int next_type = g->next_type, value = NO_ANSWER;
        g->next_type = -1;
        if (special)
            value = gear_special(g, a, b);
        else if (addressed(g, a)) {
            if (a & 1)
                value = gear_command(g, b, dt, next_type);
            else if (b != MASK) {
                g->write_enabled = 0;
                set_level(g, b);
            }
        }
        if (value != NO_ANSWER) {
            answers++;
            *answer = value;
        }
    }
    return answers;
}

static void make_reply(uint8_t *reply, uint8_t index, uint8_t type, const uint8_t *data)
{
    long t = now_ms() - master.opened_ms;
    memset(reply, 0, FRAME_LEN);
    reply[0] = FRAME_ID;
    reply[1] = type;
    if (data != NULL)
        memcpy(reply + 2, data, 4);
    reply[6] = (uint8_t)(t >> 8);
    reply[7] = (uint8_t)t;
    reply[8] = index;
}

/* Runs one action frame: an echo per transmission, then the answer, "no answer" or a frame error. */
static int run_frame(const uint8_t *frame, uint8_t replies[][FRAME_LEN])
{
    int times = frame[2] & REPEAT_TWICE ? 2 : 1, answers = 0, answer = 0, n = 0;
    for (int i = 0; i < times; i++) {
        make_reply(replies[n++], frame[1], (uint8_t)(ECHO_OFFSET + frame[3]), frame + 4);
        if (frame[3] == BITS_16)
            answers = bus_forward16(frame[6], frame[7], &answer);
        else {
            bus.pending = 0;                   /* 24/32-bit frames are not for control gear */
            answers = 0;
        }
    }
    uint8_t data[4] = {0, 0, 0, (uint8_t)answer};
    if (answers == 0)
        make_reply(replies[n++], frame[1], REPLY_NO_ANSWER, NULL);
    else if (answers == 1)
        make_reply(replies[n++], frame[1], REPLY_ANSWER, data);
    else
        make_reply(replies[n++], frame[1], REPLY_FRAME_ERROR, NULL);
    return n;
}

/* The USB side: frames are taken in order and the replies come from this thread. */
static void *master_thread(void *arg)
{
    (void)arg;
    uint8_t frame[FRAME_LEN], replies[3][FRAME_LEN];
    pthread_mutex_lock(&lock);
    for (;;) {
        while (!master.stop && master.count == 0)
            pthread_cond_wait(&wake, &lock);
        if (master.stop)
            break;
        memcpy(frame, master.queue[master.head], FRAME_LEN);
        master.head = (master.head + 1) % QUEUE_LEN;
        master.count--;
        int n = run_frame(frame, replies);
        data_callback callback = master.callback;
        pthread_mutex_unlock(&lock);
        for (int i = 0; i < n; i++)
            callback(&master, STATUS_OK, replies[i], FRAME_LEN);
        pthread_mutex_lock(&lock);
    }
    pthread_mutex_unlock(&lock);
    return NULL;
}

const char *get_version(void)
{
    return "libimaster stand-in 1.0";
}

int init(void)
{
    pthread_mutex_lock(&lock);
    if (!powered)
        power_up();
    pthread_mutex_unlock(&lock);
    return STATUS_OK;
}

/* The list as DALIHostDevice parses it: "data" is an array. */
int get_device_list(char *outData)
{
    sprintf(outData, "{\"count\":1,\"data\":[{\"manufacturerName\":\"stand-in\",\"productName\":\"USB DALI master (stand-in)\","
            "\"serialNumber\":1,\"devicePath\":\"%s\",\"identificationName\":\"DALI master stand-in\"}]}", DEVICE_PATH);
    return STATUS_OK;
}

void *open_device(const char *devicePath, data_callback cb)
{
    void *handle = NULL;
    pthread_mutex_lock(&lock);
    if (!powered)
        power_up();
    if (!master.open && cb != NULL && devicePath != NULL && strcmp(devicePath, DEVICE_PATH) == 0) {
        master.callback = cb;
        master.stop = 0;
        master.head = master.count = 0;
        master.opened_ms = now_ms();
        if (pthread_create(&master.thread, NULL, master_thread, NULL) == 0) {
            master.open = 1;
            handle = &master;
        }
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

int close_device(void *handle)
{
    pthread_mutex_lock(&lock);
    if (handle != &master || !master.open) {
        pthread_mutex_unlock(&lock);
        return STATUS_ERROR;
    }
    master.open = 0;
    master.stop = 1;
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
    if (pthread_equal(pthread_self(), master.thread))
        pthread_detach(master.thread);
    else
        pthread_join(master.thread, NULL);
    return STATUS_OK;
}

int send_data(void *handle, const uint8_t *data, int len)
{
    int result = STATUS_ERROR;
    pthread_mutex_lock(&lock);
    if (handle == &master && master.open && data != NULL && len >= FRAME_LEN && data[0] == FRAME_ID
        && (data[3] == BITS_16 || data[3] == BITS_24 || data[3] == BITS_32) && master.count < QUEUE_LEN) {
        memcpy(master.queue[(master.head + master.count) % QUEUE_LEN], data, FRAME_LEN);
        master.count++;
        pthread_cond_signal(&wake);
        result = STATUS_OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* The master is plugged in from the start: like a USB watcher's first poll (every 500 ms), the
 * arrival is reported from another thread after the callback is registered. */
static void *report_arrival(void *arg)
{
    (void)arg;
    usleep(500000);
    pthread_mutex_lock(&lock);
    device_change_callback cb = change_callback;
    pthread_mutex_unlock(&lock);
    if (cb != NULL)
        cb(DEVICE_PATH, DEVICE_ARRIVAL);
    return NULL;
}

void register_device_change(device_change_callback cb)
{
    pthread_t thread;
    pthread_mutex_lock(&lock);
    change_callback = cb;
    pthread_mutex_unlock(&lock);
    if (cb != NULL && pthread_create(&thread, NULL, report_arrival, NULL) == 0)
        pthread_detach(thread);
}

void unregister_device_change(void)
{
    pthread_mutex_lock(&lock);
    change_callback = NULL;
    pthread_mutex_unlock(&lock);
}

void destroy(void)
{
    close_device(&master);
}
