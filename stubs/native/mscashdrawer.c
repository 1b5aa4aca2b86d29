/* Stand-in for the cash drawers' native driver (MSCashDrawer), which is a device this machine lacks.
 * The drawers that exist are the numbers listed in $MSCASHDRAWER_DIR/drawers (default
 * /tmp/mscashdrawer/drawers); each open is recorded as a line "opened N" in .../opened.
 * MSCashDrawer_GetStatus answers 0 for no drawer and 2 (closed) for a listed one;
 * MSCashDrawer_Open answers 1 when the drawer exists and 0 when it does not. */
#include <stdio.h>
#include <stdlib.h>

static void path_of(char *path, size_t size, const char *name)
{
    const char *dir = getenv("MSCASHDRAWER_DIR");
    snprintf(path, size, "%s/%s", dir ? dir : "/tmp/mscashdrawer", name);
}

static int exists(unsigned char id)
{
    char path[4096];
    int listed, found = 0;
    FILE *drawers;
    path_of(path, sizeof path, "drawers");
    drawers = fopen(path, "r");
    if (!drawers) return 0;
    while (!found && fscanf(drawers, "%d", &listed) == 1) found = listed == id;
    fclose(drawers);
    return found;
}

int MSCashDrawer_GetStatus(unsigned char id)
{
    return exists(id) ? 2 : 0;
}

int MSCashDrawer_Open(unsigned char id)
{
    char path[4096];
    FILE *opened;
    if (!exists(id)) return 0;
    path_of(path, sizeof path, "opened");
    opened = fopen(path, "a");
    if (!opened) return 0;
    fprintf(opened, "opened %d\n", id);
    fclose(opened);
    return 1;
}
