/* Stand-in for Windows SetupAPI (setupapi.dll), which this machine lacks: the six functions that
 * HH_Lib calls, acting as the device manager of a pretend machine. The present devices are read
 * from setupapi.devices in the current directory, one a line: class|device description|friendly
 * name (no file: no devices). Restarting a device prints "restarted <friendly name>" on stderr.
 * setupapi.targets builds it as setupapi.dll.so, the file .NET loads for "setupapi.dll" here. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
typedef struct { uint32_t cbSize; GUID ClassGuid; uint32_t DevInst; uintptr_t Reserved; } SP_DEVINFO_DATA;
typedef struct { uint32_t cbSize; uint32_t InstallFunction; } SP_CLASSINSTALL_HEADER;
typedef struct { SP_CLASSINSTALL_HEADER ClassInstallHeader; uint32_t StateChange, Scope, HwProfile; } SP_PROPCHANGE_PARAMS;

#define DIF_PROPERTYCHANGE 0x12
#define DICS_PROPCHANGE 3
#define SPDRP_DEVICEDESC 0
#define SPDRP_CLASS 7
#define SPDRP_FRIENDLYNAME 0xC

typedef struct { char cls[256], desc[256], name[256]; } Device;
/* A device list; DevInst is a device's index + 1, and restart is the DevInst the
 * DIF_PROPERTYCHANGE params were set for (0: none). */
typedef struct { Device *devices; uint32_t count, restart; } DeviceList;

static Device *device(DeviceList *list, const SP_DEVINFO_DATA *data)
{
    if (data->cbSize != sizeof(SP_DEVINFO_DATA) || data->DevInst < 1 || data->DevInst > list->count)
        return NULL;
    return &list->devices[data->DevInst - 1];
}

void *SetupDiGetClassDevs(const GUID *ClassGuid, const char *Enumerator, void *hwndParent, uint32_t Flags)
{
    DeviceList *list = calloc(1, sizeof *list);
    FILE *file = fopen("setupapi.devices", "r");
    char line[800];
    Device d;
    while (file && fgets(line, sizeof line, file)) {
        if (sscanf(line, "%255[^|]|%255[^|]|%255[^\r\n]", d.cls, d.desc, d.name) != 3)
            continue;
        list->devices = realloc(list->devices, (list->count + 1) * sizeof d);
        list->devices[list->count++] = d;
    }
    if (file)
        fclose(file);
    return list;
}

BOOL SetupDiEnumDeviceInfo(DeviceList *list, uint32_t MemberIndex, SP_DEVINFO_DATA *data)
{
    if (data->cbSize != sizeof(SP_DEVINFO_DATA) || MemberIndex >= list->count)
        return 0;
    data->DevInst = MemberIndex + 1;
    return 1;
}

/* The caller passes SP_DEVINFO_DATA by value. */
BOOL SetupDiGetDeviceRegistryProperty(DeviceList *list, SP_DEVINFO_DATA data, uint32_t Property,
    uint32_t *PropertyRegDataType, char *PropertyBuffer, uint32_t PropertyBufferSize, uint32_t *RequiredSize)
{
    Device *d = device(list, &data);
    const char *value = !d ? NULL : Property == SPDRP_CLASS ? d->cls
        : Property == SPDRP_DEVICEDESC ? d->desc : Property == SPDRP_FRIENDLYNAME ? d->name : NULL;
    if (!value || strlen(value) >= PropertyBufferSize)
        return 0;
    strcpy(PropertyBuffer, value);
    if (RequiredSize)
        *RequiredSize = strlen(value) + 1;
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(DeviceList *list)
{
    free(list->devices);
    free(list);
    return 1;
}

BOOL SetupDiSetClassInstallParams(DeviceList *list, SP_DEVINFO_DATA *data, SP_CLASSINSTALL_HEADER *params, uint32_t size)
{
    if (!device(list, data) || params->cbSize != sizeof(SP_CLASSINSTALL_HEADER)
        || params->InstallFunction != DIF_PROPERTYCHANGE || size != sizeof(SP_PROPCHANGE_PARAMS)
        || ((SP_PROPCHANGE_PARAMS *)params)->StateChange != DICS_PROPCHANGE)
        return 0;
    list->restart = data->DevInst;
    return 1;
}

BOOL SetupDiCallClassInstaller(uint32_t InstallFunction, DeviceList *list, SP_DEVINFO_DATA *data)
{
    Device *d = device(list, data);
    if (InstallFunction != DIF_PROPERTYCHANGE || !d || list->restart != data->DevInst)
        return 0;
    list->restart = 0;
    fprintf(stderr, "restarted %s\n", d->name);
    return 1;
}
