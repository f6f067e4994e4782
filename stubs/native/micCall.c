/*
 * Stand-in for Armadillo's micCall.exe helper, which fills michelle.dll's licence data. There is
 * no licence service here, so it ends at once and leaves the data empty.
 */
int main(void)
{
    return 0;
}
