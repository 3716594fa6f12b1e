namespace AppBootstrap
{
    // The obfuscator's start-up hook: static constructors call it before a class is first used. The game needs
    // nothing from it beyond being callable.
    public static class Bootstrapper
    {
        public static void Initialize() { }
    }
}
