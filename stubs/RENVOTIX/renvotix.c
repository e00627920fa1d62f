/*
 * Stand-in for the device firmware libraries TV4_RENVOTIX_<device>_<x86|x64>_<version>.dll of the
 * 55xx heating controllers (a device: the firmware itself can't be had). It is a plain stand-in,
 * not the firmware: it holds the controller image handed in (the memory image at the start of the
 * Reglerabbild structure, RENVOTIX_IMAGE_SIZE bytes, followed by the interlock structure) and
 * lets the device modules' conversions between the image and the module tree run; it keeps the
 * last image handed in as the device's memory image.
 * - ReglerKaltstart: the image after a cold start, the erased memory (every byte 0xFF).
 * - Versionskonvertierung, AnlageAendern, FBAendern, FBParameterAendern: the image handed in is
 *   already the one the module generated from its tree, so it is kept as it is.
 * - GetVerriegelungen: reports no interlock (the interlock structure is left as handed in).
 * - RangeVorrangRegelkreisBestimmen, RangeFerienKreisBestimmen: the range is left as handed in.
 * The 5575S libraries export the same functions with the suffix 5575 and one more argument.
 * The resolver of the device modules (IXRIRIO.Trovis55xx.CRenvotixLibraryResolver) maps the Windows
 * library names to this library, built once per image size (4096 and 8192 bytes).
 */
#include <string.h>

#ifndef RENVOTIX_IMAGE_SIZE
#define RENVOTIX_IMAGE_SIZE 4096
#endif

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#define CALL __cdecl
#else
#define EXPORT __attribute__((visibility("default")))
#define CALL
#endif

static unsigned char s_image[RENVOTIX_IMAGE_SIZE];

EXPORT void CALL ReglerKaltstart(unsigned char *regler)
{
    memset(s_image, 0xFF, sizeof(s_image));
    memcpy(regler, s_image, sizeof(s_image));
}

EXPORT void CALL Versionskonvertierung(unsigned char *regler)
{
    memcpy(s_image, regler, sizeof(s_image));
}

EXPORT void CALL AnlageAendern(unsigned char *regler)
{
    memcpy(s_image, regler, sizeof(s_image));
}

EXPORT void CALL FBAendern(unsigned char *regler, int nCOEbene, int nFBNummer)
{
    (void)nCOEbene;
    (void)nFBNummer;
    memcpy(s_image, regler, sizeof(s_image));
}

EXPORT void CALL FBParameterAendern(unsigned char *regler, int nCOEbene, int nFBNummer, int nFBParameterNummer)
{
    (void)nCOEbene;
    (void)nFBNummer;
    (void)nFBParameterNummer;
    memcpy(s_image, regler, sizeof(s_image));
}

EXPORT void CALL GetVerriegelungen(unsigned char *regler)
{
    memcpy(s_image, regler, sizeof(s_image));
}

EXPORT void CALL RangeVorrangRegelkreisBestimmen(unsigned char *regler, int *nRegelkreis)
{
    (void)regler;
    (void)nRegelkreis;
}

EXPORT void CALL RangeFerienKreisBestimmen(unsigned char *regler, int *nFerienkreis)
{
    (void)regler;
    (void)nFerienkreis;
}

EXPORT void CALL ReglerKaltstart5575(unsigned char *regler, int nIst5575_8)
{
    (void)nIst5575_8;
    ReglerKaltstart(regler);
}

EXPORT void CALL Versionskonvertierung5575(unsigned char *regler, int nIst5575_8)
{
    (void)nIst5575_8;
    Versionskonvertierung(regler);
}

EXPORT void CALL AnlageAendern5575(unsigned char *regler, int nIst5575_8)
{
    (void)nIst5575_8;
    AnlageAendern(regler);
}

EXPORT void CALL FBAendern5575(unsigned char *regler, int nCOEbene, int nFBNummer, int nIst5575_8)
{
    (void)nIst5575_8;
    FBAendern(regler, nCOEbene, nFBNummer);
}

EXPORT void CALL FBParameterAendern5575(unsigned char *regler, int nCOEbene, int nFBNummer, int nFBParameterNummer, int nIst5575_8)
{
    (void)nIst5575_8;
    FBParameterAendern(regler, nCOEbene, nFBNummer, nFBParameterNummer);
}

EXPORT void CALL GetVerriegelungen5575(unsigned char *regler, int nIst5575_8)
{
    (void)nIst5575_8;
    GetVerriegelungen(regler);
}

EXPORT void CALL RangeVorrangRegelkreisBestimmen5575(unsigned char *regler, int *nRegelkreis, int nIst5575_8)
{
    (void)nIst5575_8;
    RangeVorrangRegelkreisBestimmen(regler, nRegelkreis);
}

EXPORT void CALL RangeFerienKreisBestimmen5575(unsigned char *regler, int *nFerienkreis, int nIst5575_8)
{
    (void)nIst5575_8;
    RangeFerienKreisBestimmen(regler, nFerienkreis);
}
