// Stand-in for Easy Movie Texture's MediaPlayerFullScreenCtrl: fits the video to the screen; a blank video has nothing to fit.
using UnityEngine;

public class MediaPlayerFullScreenCtrl : MonoBehaviour
{
    public void Resize()
    {
    }
}
