/*
 * Console page whose body is empty, so it draws nothing.
 */
namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public static class DeveloperConsoleSpace
    {
        [DeveloperConsolePage]
        private static void Space(DeveloperConsole console)
        {
        }
    }
}
