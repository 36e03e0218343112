/* Stand-in for kernel32.dll's SetThreadExecutionState, which MainScript.Start and
   OnApplicationQuit call. It answers with the state held before the call, as Windows does. */
static unsigned int state = 0x80000000u;

unsigned int SetThreadExecutionState(unsigned int flags)
{
    unsigned int previous = state;
    state = flags;
    return previous;
}
