/* Stand-in for the device's boot.dll (FlashDisk\SOLVIZA\boot.dll): the two boot slots of the
 * system, boot_a and boot_b, one of them active. The active slot is kept in the boot data file that
 * LoadBootData names ("current=0" or "current=1"); a missing file means slot 0. Only the calls
 * 007 App.Updater makes are here. */
#include <stdio.h>
#include <string.h>

static char data_file[1024];
static unsigned int current_slot;

int LoadBootData(const char *boot_file)
{
    FILE *f;
    unsigned int slot = 0;
    strncpy(data_file, boot_file, sizeof(data_file) - 1);
    current_slot = 0;
    f = fopen(boot_file, "r");
    if (!f)
        return -1;
    if (fscanf(f, "current=%u", &slot) == 1 && slot < 2)
        current_slot = slot;
    fclose(f);
    return 0;
}

unsigned int GetCurrentSlot(void) { return current_slot; }

unsigned int GetBackupSlot(void) { return 1 - current_slot; }

int GetSlotName(unsigned int slot, char *name, int size)
{
    if (slot > 1 || size < 7)
        return -1;
    strcpy(name, slot == 0 ? "boot_a" : "boot_b");
    return 0;
}

int SetActiveBootSlot(unsigned int slot)
{
    FILE *f;
    if (slot > 1 || !(f = fopen(data_file, "w")))
        return -1;
    fprintf(f, "current=%u\n", slot);
    fclose(f);
    current_slot = slot;
    return 0;
}
