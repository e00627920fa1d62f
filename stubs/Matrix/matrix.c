/*
 * Stand-in for the native USB dongle driver (matrix32.dll / matrix64.dll).
 * It reports that no dongle is present: the API opens and closes, no dongle is counted on any
 * port, and every read fails without touching the caller's buffer.
 */

#ifdef _WIN32
#define MATRIX_API __declspec(dllexport) short __stdcall
#else
#define MATRIX_API short
#endif

/* Status of a read that found no dongle; a successful read returns the index of the last value read. */
#define MATRIX_NO_DONGLE (-1)

MATRIX_API Init_MatrixAPI(void)
{
    return 0;
}

MATRIX_API Release_MatrixAPI(void)
{
    return 0;
}

MATRIX_API Dongle_Count(short a_nPort)
{
    (void)a_nPort;
    return 0;
}

MATRIX_API Dongle_ReadData(int a_nUserCode, int *a_nData, short a_nCount, short a_nDongleNr, short a_nPortNr)
{
    (void)a_nUserCode;
    (void)a_nData;
    (void)a_nCount;
    (void)a_nDongleNr;
    (void)a_nPortNr;
    return MATRIX_NO_DONGLE;
}
