/*
 * Groups hand orientation enums; the horizontal values are even and the vertical values odd, so
 * all four are distinct and cover zero to three.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Tutorial
{
    public static class TutorialHandOrientation
    {
        public enum Horizontal
        {
            LeftToRight = 0,
            RightToLeft = 2
        }

        public enum Vertical
        {
            BottomToTop = 1,
            TopToBottom = 3
        }
    }
}
