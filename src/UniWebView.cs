using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityDI;
using UnityEngine;
using Debug = UnityEngine.Debug;

//UniWebView HELPER
public class UniWebViewHelper
{
    public static int screenHeight
    {
        get
        {
            return Screen.height;
        }
    }

    public static int screenWidth
    {
        get
        {
            return Screen.width;
        }
    }

    public static int screenScale
    {
        get
        {
            return 1;
        }
    }

    public static string streamingAssetURLForPath(string path)
    {
        return "file:///android_asset/" + path;
    }
}

//UniWebView EDGEINSETS
[Serializable]
public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }

    public override int GetHashCode()
    {
        // The hash sums the four sides, so equal insets always hash alike; unequal insets with the
        // same sum also share a hash, and Equals tells them apart.
        return (top + left + bottom + right).GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        UniWebViewEdgeInsets insets = (UniWebViewEdgeInsets)obj;

        return (top == insets.top && left == insets.left && bottom == insets.bottom && right == insets.right);
    }

    public static bool operator ==(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
    {
        return inset1.Equals(inset2);
    }

    public static bool operator !=(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
    {
        return !inset1.Equals(inset2);
    }
}

//UniWebViewMessage
public struct UniWebViewMessage
{
    public string rawMessage { get; private set; }
    public string scheme { get; private set; }
    public string path { get; private set; }
    public Dictionary<string, string> args { get; private set; }

    public UniWebViewMessage(string rawMessage) : this()
    {
        this.rawMessage = rawMessage;
        string[] components = rawMessage.Split(new string[] { "://" }, StringSplitOptions.None);

        if (components.Length >= 2)
        {
            scheme = components[0];

            string schemeSpecificPart = string.Empty;
            // Extra "://" pieces are joined back without the separator, so only the first
            // separator survives in meaning.
            for (int i = 1; i < components.Length; i++)
            {
                schemeSpecificPart += components[i];
            }

            string[] pathComponents = schemeSpecificPart.Split("?"[0]);
            path = pathComponents[0].TrimEnd('/');

            args = new Dictionary<string, string>();

            if (pathComponents.Length > 1)
            {
                string[] argStrings = pathComponents[1].Split("&"[0]);
                foreach (string argString in argStrings)
                {
                    // Pairs without "=" are skipped, a value keeps only the text up to any second
                    // "=", and a repeated key keeps its last value.
                    string[] argComponent = argString.Split("="[0]);
                    if (argComponent.Length > 1)
                    {
                        args[argComponent[0]] = WWW.UnEscapeURL(argComponent[1]);
                    }
                }
            }
        }
        else
        {
            // On this branch only rawMessage is set; scheme, path and args stay null.
            UnityEngine.Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
        }
    }
}
