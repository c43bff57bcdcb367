/*
 * Console page whose body only hides the console by clearing its Visible flag.
 */
namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public static class DeveloperConsoleExit
    {
        [DeveloperConsolePage]
        private static void Exit(DeveloperConsole console)
        {
            console.Visible = false;
        }
    }
}
