/*
 * Stand-in for Windows' user32.dll, of which DiagnoserMessages calls only SetProcessDPIAware at start.
 * Built as libuser32.so beside the program, where Mono finds it for "user32.dll". An X11 program has no
 * per-process DPI mode to switch on, so the call only reports success (nonzero), as Windows does.
 */
int SetProcessDPIAware(void)
{
    return 1;
}
