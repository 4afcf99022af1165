/* Native sample library for tests/run.sh. */
#include <stdlib.h>

int answer(void) { return 42; }

/* Called with string arguments: ECMain passes them as an array of C strings. */
int add(char **args) { return atoi(args[0]) + atoi(args[1]); }
