/*
 * Stand-in for the native licence-code library BRADATOGenCodeInfo.dll (not available here). It answers the
 * facts of this machine from the system (MAC address present, IPv4 address, host name, processor, network
 * device) and refuses every licence: no session key, no GUID from a licence entry, zero licensed cameras,
 * gateways and keys, and no encryption or decryption (the licence's cipher is not here).
 *
 * Each function that fills a buffer (a StringBuilder on the managed side, which must hold at least
 * BUFFER_SIZE characters) answers the number of characters written, 0 when it has nothing to give.
 */
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <arpa/inet.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define BUFFER_SIZE 256
#define VERSION "0.0.0.0"

static int put(char *out, const char *value)
{
    if (out == NULL)
        return 0;
    strncpy(out, value, BUFFER_SIZE - 1);
    out[BUFFER_SIZE - 1] = '\0';
    return (int)strlen(out);
}

/* The first network interface that is up and not the loopback, with an IPv4 address (name or address). */
static int first_interface(char *out, int wantAddress)
{
    struct ifaddrs *list, *item;
    int written = 0;
    if (getifaddrs(&list) != 0)
        return put(out, "");
    for (item = list; item != NULL; item = item->ifa_next)
    {
        if (item->ifa_addr == NULL || item->ifa_addr->sa_family != AF_INET)
            continue;
        if ((item->ifa_flags & IFF_UP) == 0 || (item->ifa_flags & IFF_LOOPBACK) != 0)
            continue;
        if (wantAddress)
        {
            char address[INET_ADDRSTRLEN];
            inet_ntop(AF_INET, &((struct sockaddr_in *)item->ifa_addr)->sin_addr, address, sizeof address);
            written = put(out, address);
        }
        else
        {
            written = put(out, item->ifa_name);
        }
        break;
    }
    freeifaddrs(list);
    if (written == 0)
        put(out, "");
    return written;
}

/* True when a network device other than the loopback has a hardware (MAC) address. */
int GetMACaddress(void)
{
    char device[BUFFER_SIZE], path[BUFFER_SIZE + 32], mac[64];
    FILE *file;
    int found = 0;
    if (first_interface(device, 0) == 0)
        return 0;
    snprintf(path, sizeof path, "/sys/class/net/%s/address", device);
    file = fopen(path, "r");
    if (file == NULL)
        return 0;
    if (fgets(mac, sizeof mac, file) != NULL && strncmp(mac, "00:00:00:00:00:00", 17) != 0 && strlen(mac) >= 17)
        found = 1;
    fclose(file);
    return found;
}

int GetIPAddressVal(char *oIP)
{
    return first_interface(oIP, 1);
}

int GetName(char *oName)
{
    char name[BUFFER_SIZE];
    if (gethostname(name, sizeof name) != 0)
        return put(oName, "");
    name[BUFFER_SIZE - 1] = '\0';
    return put(oName, name);
}

int GetCPUType(char *oCPU)
{
    char line[BUFFER_SIZE * 2];
    FILE *file = fopen("/proc/cpuinfo", "r");
    int written = 0;
    if (file == NULL)
        return put(oCPU, "");
    while (fgets(line, sizeof line, file) != NULL)
    {
        char *value = strchr(line, ':');
        if (strncmp(line, "model name", 10) == 0 && value != NULL)
        {
            value++;
            while (*value == ' ' || *value == '\t')
                value++;
            value[strcspn(value, "\n")] = '\0';
            written = put(oCPU, value);
            break;
        }
    }
    fclose(file);
    if (written == 0)
        put(oCPU, "");
    return written;
}

int GetDeviceNetwork(char *oDevice)
{
    return first_interface(oDevice, 0);
}

int GetVlaueKey(char *oKey)
{
    return put(oKey, "");
}

int GetVersionDll(char *oLicense)
{
    return put(oLicense, VERSION);
}

int GetGUID(const char *License, char *license)
{
    return put(license, "");
}

int GetNumberCamera(const char *OPC_GUID)
{
    return 0;
}

int GetNumberGateway(const char *OPC_GUID)
{
    return 0;
}

int GetNumberKey1(const char *OPC_GUID)
{
    return 0;
}

int GetNumberKey2(const char *OPC_GUID)
{
    return 0;
}

int Decrypt(const char *buffer, char *oResult, int LenCrypt)
{
    return put(oResult, "");
}

int Encrypt(const char *buffer, char *oResult, int LenCrypt)
{
    return put(oResult, "");
}
