/*
 * Stand-in for Outlook, a host program this machine lacks: a native process that stays running
 * until it is closed, so that a program looking for Outlook's process finds it. Mono names a
 * native process after its file, so a try builds it as a file named OUTLOOK (and OUTLOOK.EXE for
 * the restart); closing it (SIGTERM) ends it.
 */
#include <stdio.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    printf("Outlook stand-in running as %s, pid %d\n", argv[0], (int)getpid());
    fflush(stdout);
    for (;;)
        pause();
}
