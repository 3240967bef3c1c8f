/* Stand-in for the injector's native console (mono_hook.dll): each text goes to standard output. */
#include <stdio.h>

void consolePrint(const char *text)
{
    fputs(text, stdout);
    fflush(stdout);
}
