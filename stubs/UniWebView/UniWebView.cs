// Stand-in for UniWebView (v2): a web view that draws no page; keeps the url and options, loads on the next frame, shows and hides, and hands the page's links to the game.
using System;
using System.IO;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None,
    Top,
    Left,
    Bottom,
    Right
}

public class UniWebView : MonoBehaviour
{
    private const string MessageScheme = "uniwebview://";

    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    public event ReceivedMessageDelegate OnReceivedMessage;

    public string url;
    public bool openLinksInExternalBrowser;
    public bool autoShowWhenLoadComplete;
    public bool toolBarShow;

    public bool IsShown { get; private set; }

    private bool _loading;

    public void Load()
    {
        _loading = true;
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        IsShown = true;
        finishAction?.Invoke();
    }

    public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        IsShown = false;
        finishAction?.Invoke();
    }

    // Stands in for the player following a link on the page: a link of the message scheme reaches
    // the game as a message; any other opens in the browser or loads here, as the options say.
    public void FollowLink(string link)
    {
        if (link.StartsWith(MessageScheme))
        {
            OnReceivedMessage?.Invoke(this, new UniWebViewMessage(link));
        }
        else if (openLinksInExternalBrowser)
        {
            Application.OpenURL(link);
        }
        else
        {
            url = link;
            Load();
        }
    }

    private void Update()
    {
        if (!_loading)
        {
            return;
        }
        _loading = false;
        if (!CanLoad(url))
        {
            Debug.LogError("[UniWebView] Could not load " + url);
            return;
        }
        if (autoShowWhenLoadComplete)
        {
            Show(false, UniWebViewTransitionEdge.None, 0f, null);
        }
    }

    private static bool CanLoad(string address)
    {
        if (string.IsNullOrEmpty(address))
        {
            return false;
        }
        if (address.StartsWith("http://") || address.StartsWith("https://"))
        {
            return true;
        }
        return address.StartsWith("file://") && File.Exists(address.Substring("file://".Length));
    }
}
