/* Stand-in for kernel32's WTSGetActiveConsoleSessionId, which Windows gives and this machine lacks.
 * Mono looks kernel32 entries up in the process itself, so this library is given in LD_PRELOAD.
 * It answers session 0: Mono gives every process here session 0, the tray program's included. */
unsigned int WTSGetActiveConsoleSessionId(void)
{
    return 0;
}
