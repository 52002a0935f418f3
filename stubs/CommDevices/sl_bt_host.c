/*
 * Stand-in for the BLE module's host library Lib/SiliconLabsBleSDKCED.dll: the commands that the
 * program calls, framed as 4-byte-header packets (type 0x20 command/response or 0xA0 event, length,
 * class, method) and carried over the serial port through the callbacks that the program hands to
 * ble_initialize_nonblock / sl_bt_api_initialize_nonblock. The module behind the port is the
 * stand-in BleModule (BleModule.cs); events that come in while a command waits for its response
 * are kept for sl_bt_pop_event.
 */
#include <stdint.h>
#include <string.h>
#include <pthread.h>

typedef void (*write_fn)(uint32_t len, void *data);
typedef int (*read_fn)(uint32_t len, void *data);
typedef int (*peek_fn)(void);

#define OK 0x0000
#define FAIL 0x0001
#define TIMEOUT 0x0007
#define WOULD_BLOCK 0x0046
#define MAX_PAYLOAD 256
#define MAX_EVENTS 16

typedef struct { uint32_t header; uint8_t data[MAX_PAYLOAD]; } message;

static write_fn out_fn;
static read_fn in_fn;
static peek_fn peek;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static message events[MAX_EVENTS];
static int event_count;

/* Reads one packet; 0 when it came whole. */
static int read_packet(message *msg, uint32_t *len)
{
    uint8_t h[4];
    if (!in_fn || in_fn(4, h) < 4)
        return -1;
    *len = ((h[0] & 0x07) << 8) | h[1];
    msg->header = h[0] | (h[1] << 8) | (h[2] << 16) | ((uint32_t)h[3] << 24);
    if (*len > MAX_PAYLOAD)
        return -1;
    if (*len > 0 && in_fn(*len, msg->data) < (int)*len)
        return -1;
    return 0;
}

/* Sends a command and waits for its response; the response's payload goes to rsp. */
static int command(uint8_t cls, uint8_t method, const uint8_t *payload, uint32_t len, uint8_t *rsp, uint32_t rsp_size, int wait)
{
    uint8_t packet[4 + MAX_PAYLOAD];
    message msg;
    uint32_t rsp_len;
    if (!out_fn || len > MAX_PAYLOAD)
        return FAIL;
    pthread_mutex_lock(&lock);
    packet[0] = 0x20 | ((len >> 8) & 0x07);
    packet[1] = len & 0xFF;
    packet[2] = cls;
    packet[3] = method;
    memcpy(packet + 4, payload, len);
    out_fn(4 + len, packet);
    while (wait)
    {
        if (read_packet(&msg, &rsp_len) != 0)
        {
            pthread_mutex_unlock(&lock);
            return TIMEOUT;
        }
        if ((msg.header & 0xF8) == 0xA0)
        {
            if (event_count < MAX_EVENTS)
                events[event_count++] = msg;
        }
        else if (((msg.header >> 16) & 0xFF) == cls && (msg.header >> 24) == method)
        {
            memcpy(rsp, msg.data, rsp_len < rsp_size ? rsp_len : rsp_size);
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return OK;
}

/* A command whose response is the 16-bit result. */
static int result_command(uint8_t cls, uint8_t method, const uint8_t *payload, uint32_t len)
{
    uint8_t rsp[2] = { 0xFF, 0xFF };
    int ret = command(cls, method, payload, len, rsp, sizeof(rsp), 1);
    return ret != OK ? ret : rsp[0] | (rsp[1] << 8);
}

int sl_bt_api_initialize_nonblock(write_fn w, read_fn r, peek_fn p)
{
    out_fn = w;
    in_fn = r;
    peek = p;
    event_count = 0;
    return OK;
}

void ble_initialize_nonblock(write_fn w, read_fn r, peek_fn p)
{
    sl_bt_api_initialize_nonblock(w, r, p);
}

int sl_bt_pop_event(message *msg)
{
    uint32_t len;
    int ret = WOULD_BLOCK;
    pthread_mutex_lock(&lock);
    if (event_count > 0)
    {
        *msg = events[0];
        memmove(events, events + 1, --event_count * sizeof(message));
        ret = OK;
    }
    else if (peek && peek() >= 4 && read_packet(msg, &len) == 0 && (msg->header & 0xF8) == 0xA0)
        ret = OK;
    pthread_mutex_unlock(&lock);
    return ret;
}

/* The module reboots and announces it with the boot event. */
int sl_bt_system_reset(uint8_t dfu)
{
    return command(0x01, 0x01, &dfu, 1, 0, 0, 0);
}

void ble_cmd_system_reset(uint8_t dfu)
{
    sl_bt_system_reset(dfu);
}

int sl_bt_system_get_identity_address(uint8_t *address, uint8_t *type)
{
    uint8_t rsp[9] = { 0xFF, 0xFF };
    int ret = command(0x01, 0x15, 0, 0, rsp, sizeof(rsp), 1);
    if (ret != OK)
        return ret;
    memcpy(address, rsp + 2, 6);
    *type = rsp[8];
    return rsp[0] | (rsp[1] << 8);
}

int ble_getAddress(uint8_t *address)
{
    uint8_t type;
    return sl_bt_system_get_identity_address(address, &type) == OK;
}

/* The firmware version as text ("V02.01"); true when the module answered. */
int ble_getFirmwareVersion(char *version, int size)
{
    uint8_t rsp[3 + 32] = { 0xFF, 0xFF, 0 };
    if (command(0xFF, 0x01, 0, 0, rsp, sizeof(rsp), 1) != OK || (rsp[0] | (rsp[1] << 8)) != OK || size < 1)
        return 0;
    int len = rsp[2] < size - 1 ? rsp[2] : size - 1;
    memcpy(version, rsp + 3, len);
    version[len] = 0;
    return 1;
}

int sl_bt_advertiser_create_set(uint8_t *handle)
{
    uint8_t rsp[3] = { 0xFF, 0xFF, 0 };
    int ret = command(0x04, 0x01, 0, 0, rsp, sizeof(rsp), 1);
    if (ret != OK)
        return ret;
    *handle = rsp[2];
    return rsp[0] | (rsp[1] << 8);
}

int sl_bt_advertiser_set_data(uint8_t handle, uint8_t packet_type, uint32_t len, const uint8_t *data)
{
    uint8_t payload[3 + MAX_PAYLOAD - 3];
    if (len > MAX_PAYLOAD - 3)
        return FAIL;
    payload[0] = handle;
    payload[1] = packet_type;
    payload[2] = (uint8_t)len;
    memcpy(payload + 3, data, len);
    return result_command(0x04, 0x0F, payload, 3 + len);
}

int sl_bt_advertiser_start(uint8_t handle, uint8_t discover, uint8_t connect)
{
    uint8_t payload[3] = { handle, discover, connect };
    return result_command(0x04, 0x09, payload, 3);
}

int sl_bt_advertiser_stop(uint8_t handle)
{
    return result_command(0x04, 0x05, &handle, 1);
}

int sl_bt_connection_close(uint8_t connection)
{
    return result_command(0x06, 0x04, &connection, 1);
}

int sl_bt_gatt_server_send_notification(uint8_t connection, uint16_t characteristic, uint32_t len, const uint8_t *value)
{
    uint8_t payload[4 + MAX_PAYLOAD - 4];
    if (len > MAX_PAYLOAD - 4)
        return FAIL;
    payload[0] = connection;
    payload[1] = characteristic & 0xFF;
    payload[2] = characteristic >> 8;
    payload[3] = (uint8_t)len;
    memcpy(payload + 4, value, len);
    return result_command(0x0A, 0x0F, payload, 4 + len);
}

/* A user message to the module's own code; its reply goes to response. */
int sl_bt_user_message_to_target(uint32_t len, const uint8_t *data, uint32_t max_response, uint32_t *response_len, uint8_t *response)
{
    uint8_t payload[1 + MAX_PAYLOAD - 1], rsp[3 + MAX_PAYLOAD] = { 0xFF, 0xFF, 0 };
    if (len > MAX_PAYLOAD - 1)
        return FAIL;
    payload[0] = (uint8_t)len;
    memcpy(payload + 1, data, len);
    int ret = command(0xFF, 0x00, payload, 1 + len, rsp, sizeof(rsp), 1);
    if (ret != OK)
        return ret;
    *response_len = rsp[2] < max_response ? rsp[2] : max_response;
    memcpy(response, rsp + 3, *response_len);
    return rsp[0] | (rsp[1] << 8);
}
