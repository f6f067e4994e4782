/*
 * Stand-in for Armadillo's michelle.dll, the licence library that micCall.exe fills. No licence
 * service runs here, so the demo code stays the waiting "#" code, there is no user key, no
 * fingerprint and no user string, and nothing written to it is kept: every check refuses.
 */
#include <string.h>

void GetCode(unsigned char *code)
{
    memset(code, '#', 20);
    code[20] = 0;
}

void SetCode(unsigned char *code)
{
}

void GetArmInfo(unsigned char *userKey, unsigned char *fingerprint)
{
    memset(userKey, 0, 256);
    memset(fingerprint, 0, 256);
}

void GetArmUserString(unsigned char *userString)
{
    memset(userString, 0, 256);
}

void SetArmUserString(unsigned char *userString)
{
}
