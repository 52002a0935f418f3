/* Stand-in for the Toradex library TdxAllLibrariesDll.dll that SOLVIZA.Core's Platform classes
 * call: the I2C bus "I2C2" with its devices, the GPIO pins, the ADC channels, the PWM (backlight),
 * mapped registers and GPIO interrupts. The devices are not rebuilt: each is the memory its
 * driver reads and writes.
 *   I2C slave 0x0B (SMBus smart battery): one value per command, as written.
 *   Other I2C slaves: a 256-byte register file each; the EEPROM (0x50-0x57) starts blank (0xFF)
 *   and is always there, any other slave answers once something has set it.
 * The state a run starts with is read from TdxDevice.txt beside this library (or the file that
 * SOLVIZA_DEVICE names), lines of:  gpio <pin> <0|1> | i2c <slave> <reg> <byte>... | adc <1-4> <uV>
 * Tests set it with the Sim_ functions. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SMART_BATTERY 0x0B
#define BLOCK 34

typedef struct { char name[32]; uint32_t slave, reg; int open; } port_t;
typedef struct { int type; uint32_t number; } uio_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int loaded;
static uint8_t present[128];
static uint8_t flat[128][256];
static uint8_t command[256][BLOCK];
static int levels[256];
static uint32_t adc_uv[5];
static uint32_t registers[1024];
static uint32_t pwm_duty;
static void *pwm_port;

static void reset_state(void)
{
    memset(present, 0, sizeof present);
    memset(flat, 0, sizeof flat);
    memset(command, 0, sizeof command);
    memset(levels, 0, sizeof levels);
    memset(adc_uv, 0, sizeof adc_uv);
    for (int s = 0x50; s <= 0x57; s++) {
        present[s] = 1;
        memset(flat[s], 0xFF, 256);
    }
}

static void set_i2c(uint32_t slave, uint32_t reg, const uint8_t *data, uint32_t count)
{
    slave &= 0x7F;
    present[slave] = 1;
    for (uint32_t i = 0; i < count; i++) {
        if (slave == SMART_BATTERY) {
            if (i < BLOCK) command[reg & 0xFF][i] = data[i];
        } else {
            flat[slave][(reg + i) & 0xFF] = data[i];
        }
    }
}

static void load_state(void)
{
    if (loaded) return;
    loaded = 1;
    reset_state();
    char path[4096];
    const char *file = getenv("SOLVIZA_DEVICE");
    if (!file || !*file) {
        Dl_info info;
        if (!dladdr((void *)load_state, &info) || !info.dli_fname) return;
        snprintf(path, sizeof path, "%s", info.dli_fname);
        char *slash = strrchr(path, '/');
        snprintf(slash ? slash + 1 : path, sizeof path - (slash ? (size_t)(slash + 1 - path) : 0), "TdxDevice.txt");
        file = path;
    }
    FILE *f = fopen(file, "r");
    if (!f) return;
    char line[1024];
    while (fgets(line, sizeof line, f)) {
        char *tok = strtok(line, " \t\r\n");
        if (!tok || *tok == '#') continue;
        if (!strcmp(tok, "gpio")) {
            char *pin = strtok(NULL, " \t\r\n"), *level = strtok(NULL, " \t\r\n");
            if (pin && level) levels[strtoul(pin, NULL, 0) & 0xFF] = (int)strtoul(level, NULL, 0);
        } else if (!strcmp(tok, "adc")) {
            char *ch = strtok(NULL, " \t\r\n"), *uv = strtok(NULL, " \t\r\n");
            if (ch && uv && strtoul(ch, NULL, 0) <= 4) adc_uv[strtoul(ch, NULL, 0)] = (uint32_t)strtoul(uv, NULL, 0);
        } else if (!strcmp(tok, "i2c")) {
            char *slave = strtok(NULL, " \t\r\n"), *reg = strtok(NULL, " \t\r\n"), *b;
            uint8_t data[256];
            uint32_t n = 0;
            while ((b = strtok(NULL, " \t\r\n")) && n < sizeof data) data[n++] = (uint8_t)strtoul(b, NULL, 0);
            if (slave && reg) set_i2c((uint32_t)strtoul(slave, NULL, 0), (uint32_t)strtoul(reg, NULL, 0), data, n);
        }
    }
    fclose(f);
}

static void *new_port(const char *name)
{
    pthread_mutex_lock(&lock);
    load_state();
    pthread_mutex_unlock(&lock);
    port_t *p = calloc(1, sizeof(port_t));
    if (p && name) snprintf(p->name, sizeof p->name, "%s", name);
    return p;
}

static int free_port(void *h) { free(h); return 1; }
static int set_open(void *h, int open) { if (!h) return 0; ((port_t *)h)->open = open; return 1; }

/* ---- I2C ---- */
void *Imx7I2c_Init(const char *portName) { return new_port(portName); }
int Imx7I2c_Deinit(void *h) { return free_port(h); }
int Imx7I2c_Open(void *h) { return set_open(h, 1); }
int Imx7I2c_Close(void *h) { return set_open(h, 0); }

int Imx7I2c_SetConfigInt(void *h, const char *name, uint32_t value, int storage)
{
    port_t *p = h;
    if (!p || !name) return 0;
    if (!strcmp(name, "SlaveAddr")) p->slave = value & 0x7F;
    else if (!strcmp(name, "RegisterAddr")) p->reg = value;
    return 1;
}

int Imx7I2c_GetConfigInt(void *h, const char *name, uint32_t *value)
{
    port_t *p = h;
    if (!p || !name || !value) return 0;
    if (!strcmp(name, "SlaveAddr")) *value = p->slave;
    else if (!strcmp(name, "RegisterAddr")) *value = p->reg;
    else if (!strcmp(name, "ioScl")) *value = 1;
    else return 0;
    return 1;
}

uint32_t Imx7I2c_Read(void *h, uint8_t *buffer, uint32_t count)
{
    port_t *p = h;
    if (!p || !p->open || !buffer) return 0;
    pthread_mutex_lock(&lock);
    uint32_t n = present[p->slave] ? count : 0;
    for (uint32_t i = 0; i < n; i++)
        buffer[i] = p->slave == SMART_BATTERY ? (i < BLOCK ? command[p->reg & 0xFF][i] : 0) : flat[p->slave][(p->reg + i) & 0xFF];
    pthread_mutex_unlock(&lock);
    return n;
}

uint32_t Imx7I2c_Write(void *h, const uint8_t *buffer, uint32_t count)
{
    port_t *p = h;
    if (!p || !p->open || !buffer) return 0;
    pthread_mutex_lock(&lock);
    uint32_t n = present[p->slave] ? count : 0;
    if (n) set_i2c(p->slave, p->reg, buffer, n);
    pthread_mutex_unlock(&lock);
    return n;
}

/* ---- GPIO ---- */
void *Gpio_Init(const char *portName) { return new_port(portName); }
int Gpio_Deinit(void *h) { return free_port(h); }
int Gpio_Open(void *h) { return set_open(h, 1); }
int Gpio_Close(void *h) { return set_open(h, 0); }
int Gpio_ConfigureAsGpio(void *h, uio_t io) { return h != NULL; }
int Gpio_SetDir(void *h, uio_t io, int direction) { return h != NULL; }
int Gpio_SetConfigString(void *h, uio_t io, const char *name, const char *value, int storage) { return h != NULL; }
int Gpio_SetLevel(void *h, uio_t io, int level) { if (!h) return 0; levels[io.number & 0xFF] = level; return 1; }
int Gpio_GetLevel(void *h, uio_t io) { return h ? levels[io.number & 0xFF] : 0; }
int Gpio_GetConfigInt(void *h, uio_t io, const char *name, uint32_t *value)
{
    if (!h || !name || !value || strcmp(name, "irq")) return 0;
    *value = io.number;
    return 1;
}

/* ---- ADC: readings in microvolts ---- */
void *Adc_Init(const char *portName) { return new_port(portName); }
int Adc_Deinit(void *h) { return free_port(h); }
int Adc_Open(void *h) { return set_open(h, 1); }
int Adc_Close(void *h) { return set_open(h, 0); }
int Adc_SetConfigInt(void *h, const char *name, uint32_t value, int storage) { return h != NULL; }
uint32_t Adc_GetConfigInt(void *h, const char *name, uint32_t *value) { return 0; }
uint32_t Adc_Read(void *h, uint32_t *microVolts, uint32_t maxBytes)
{
    port_t *p = h;
    if (!p || !p->open || !microVolts || maxBytes < 4) return 0;
    unsigned ch = (unsigned)strtoul(p->name + (strlen(p->name) > 3 ? 3 : 0), NULL, 10);
    *microVolts = ch <= 4 ? adc_uv[ch] : 0;
    return 4;
}

/* ---- PWM ---- */
int Pwm_SetConfigInt(void *h, const char *name, uint32_t value, int storage) { return h != NULL; }
void *Imx7Pwm_Init(const char *portName) { return pwm_port = new_port(portName); }
int Imx7Pwm_Open(void *h) { return set_open(h, 1); }
int Imx7Pwm_SetPwm(void *h, uint32_t period, uint32_t duty) { if (!h) return 0; pwm_duty = duty; return 1; }
/* The driver call on the PWM channel: code 2 reads the duty last set (the backlight's level). */
int DeviceIoControl(void *h, uint32_t code, void *in, uint32_t inSize, void *out, uint32_t outSize, uint32_t *returned, void *overlapped)
{
    if (!h || h != pwm_port || code != 2 || !out || outSize < 4) return 0;
    memcpy(out, &pwm_duty, 4);
    if (returned) *returned = 4;
    return 1;
}

/* ---- mapped registers ---- */
void *Map_Init(void) { return new_port("MAP"); }
int Map_Deinit(void *h) { return free_port(h); }
void *Map_MapMemory(uint32_t physical, uint32_t size) { return &registers[(physical >> 2) & 1023]; }
int Map_UnMapMemory(void *address) { return address != NULL; }
uint32_t Map_MemoryRead(uint32_t *address, uint32_t width) { return width >= 32 ? *address : *address & ((1u << width) - 1); }
int Map_MemoryWrite(uint32_t *address, uint32_t value, uint32_t width) { *address = value; return 1; }

/* ---- GPIO interrupts: the system interrupt is the IRQ number; nothing fires here ---- */
void *Int_Init(void) { return new_port("INT"); }
int Int_Deinit(void *h) { return free_port(h); }
uint32_t Int_RequestSysInterrupt(void *h, uint32_t irq) { return irq; }
int Int_ReleaseSysIntr(void *h, uint32_t sysIntr) { return 1; }
int Int_InterruptInitialize(void *h, uint32_t sysIntr, void *event, void *data, uint32_t size) { return h != NULL; }
void Int_InterruptDone(void *h, uint32_t sysIntr) {}
void Int_InterruptDisable(void *h, uint32_t sysIntr) {}

/* ---- what a test sets and reads ---- */
void Sim_Reset(void) { pthread_mutex_lock(&lock); loaded = 1; reset_state(); pthread_mutex_unlock(&lock); }
void Sim_SetI2c(uint32_t slave, uint32_t reg, const uint8_t *data, uint32_t count)
{
    pthread_mutex_lock(&lock); load_state(); set_i2c(slave, reg, data, count); pthread_mutex_unlock(&lock);
}
void Sim_SetGpio(uint32_t pin, int level) { pthread_mutex_lock(&lock); load_state(); levels[pin & 0xFF] = level; pthread_mutex_unlock(&lock); }
int Sim_GetGpio(uint32_t pin) { return levels[pin & 0xFF]; }
void Sim_SetAdc(uint32_t channel, uint32_t microVolts) { if (channel <= 4) adc_uv[channel] = microVolts; }
