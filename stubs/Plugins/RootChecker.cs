// Stand-in for the root-detection plug-in: this machine is no rooted phone.
public static class RootChecker
{
    public static bool IsRootedDevice() { return false; }
}
