namespace GameGlobals
{
    /// <summary>The cheat flags that HandleCmdArgs sets from the command line.</summary>
    public static class Cheats
    {
        public static bool valkiriaTimeoutMode;
        public static bool godMode;
        public static bool levelUnlocking;
        public static bool recording;
    }
}
