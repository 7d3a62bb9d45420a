/* Stand-in for Windows' user32.dll, the desktop host the Unity player runs on: the two window calls
   MinimizeController makes, and IsIconic for the tests, acting on the console player's one window.
   stubs/Engine's build compiles it with the system C compiler into the output as user32.dll. */
#include <stdio.h>

#define SW_MINIMIZE 6

static int window;    /* the player's one window; its address is the handle */
static int minimized;

void *GetActiveWindow(void)
{
    return &window;
}

int ShowWindowAsync(void *handle, int command)
{
    minimized = command == SW_MINIMIZE;
    printf("[window] %s\n", minimized ? "minimized" : "shown");
    fflush(stdout);
    return 1;
}

int IsIconic(void *handle)
{
    return handle == &window && minimized;
}
