// Stand-in for UniWebView 2.x's helper types: UniWebViewEdgeInsets, UniWebViewOrientation, UniWebViewTransitionEdge, UniWebViewMessage.
using System;
using System.Collections.Generic;

/// <summary>The web view's margins from the screen edges, in pixels.</summary>
[Serializable]
public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;
}

/// <summary>The screen orientation a web view asks its insets for.</summary>
public enum UniWebViewOrientation
{
    Portrait,
    LandScape,
}

/// <summary>The edge a web view slides in from, or none.</summary>
public enum UniWebViewTransitionEdge
{
    None,
}

/// <summary>A message from the page: a link with the uniwebview:// scheme, parsed into path and arguments.</summary>
public struct UniWebViewMessage
{
    internal UniWebViewMessage(string rawMessage)
    {
        this.rawMessage = rawMessage;
        var rest = rawMessage;
        int schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
        if (schemeEnd >= 0) rest = rest.Substring(schemeEnd + 3);
        int hash = rest.IndexOf('#');
        if (hash >= 0) rest = rest.Substring(0, hash);
        int q = rest.IndexOf('?');
        path = Uri.UnescapeDataString(q >= 0 ? rest.Substring(0, q) : rest);
        args = new Dictionary<string, string>();
        if (q < 0) return;
        foreach (var pair in rest.Substring(q + 1).Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string key = Decode(eq >= 0 ? pair.Substring(0, eq) : pair);
            string value = eq >= 0 ? Decode(pair.Substring(eq + 1)) : "";
            args[key] = value;
        }
    }

    static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

    /// <summary>The whole link, as the page gave it.</summary>
    public string rawMessage { get; }
    /// <summary>The part after uniwebview:// and before the query.</summary>
    public string path { get; }
    /// <summary>The query's key=value pairs, decoded (a repeated key keeps its last value).</summary>
    public Dictionary<string, string> args { get; }
}
