/* Stand-in for the phone's shell library aygshell.dll, not part of the program: the build makes it
   libaygshell.so beside the exe, where Mono finds it for aygshell.dll. SHOnPluginDataChange tells
   the phone's home screen that a plug-in's data changed; here it prints the GUID it was given. */
#include <stdio.h>

typedef struct {
    unsigned int Data1;
    unsigned short Data2, Data3;
    unsigned char Data4[8];
} GUID;

int SHOnPluginDataChange(const GUID *clsid) {
    const unsigned char *d = clsid->Data4;
    printf("SHOnPluginDataChange {%08X-%04X-%04X-%02X%02X-%02X%02X%02X%02X%02X%02X}\n", clsid->Data1,
           clsid->Data2, clsid->Data3, d[0], d[1], d[2], d[3], d[4], d[5], d[6], d[7]);
    fflush(stdout);
    return 0;
}
