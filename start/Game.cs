using System;
using System.Collections.Generic;
using System.IO;
using Parse;
using UnityEngine;

/// <summary>
/// Runs the scene in the engine stand-in: builds it, points the version check at the local update
/// server, runs frames and takes the player's input.
/// </summary>
public class Game : IDisposable
{
    public const float FrameTime = 1f / 60f;

    public readonly UpdateServer UpdateServer;

    /// <summary>
    /// Starts as a new run would: no room, no user signed in, no racer, block or item database left. The update
    /// server publishes the given version, or the settings' one. No frame is run yet.
    /// </summary>
    public Game(string publishedVersion = null)
    {
        Engine.Reset();
        PhotonServer.Reset();
        ParseAnalytics.Reset();
        UpdateServer = new UpdateServer(publishedVersion ?? Setting("published-version"));
        WWW.Proxy = UpdateServer.Address;
        Scene.Build();
    }

    public static string Setting(string name)
    {
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "settings.txt")))
        {
            if (line.StartsWith(name + "="))
                return line.Substring(name.Length + 1).Trim();
        }
        return null;
    }

    public void Frames(float seconds, float dt = FrameTime)
    {
        for (int i = (int)Math.Round(seconds / dt); i > 0; --i)
            Engine.Frame(dt);
    }

    public void Hold(KeyCode key)
    {
        Input.SetKey(key, true);
    }

    public void Release(KeyCode key)
    {
        Input.SetKey(key, false);
    }

    /// <summary>
    /// Holds the key for one frame; it is up from the next frame on.
    /// </summary>
    public void Press(KeyCode key)
    {
        Hold(key);
        Frames(FrameTime);
        Release(key);
    }

    public void Type(string text)
    {
        GUI.Typed = text;
    }

    public void Send(string objectName, string message, object arg = null)
    {
        GameObject o = GameObject.Find(objectName);
        if (o == null)
            throw new ArgumentException("no object named " + objectName);
        if (arg == null)
            o.SendMessage(message);
        else
            o.SendMessage(message, arg);
    }

    /// <summary>
    /// The texts on screen by object name; a name that repeats gets " 2", " 3"... after it.
    /// </summary>
    public Dictionary<string, string> Texts()
    {
        var texts = new Dictionary<string, string>();
        foreach (GameObject o in Engine.Objects)
        {
            if (!o.activeInHierarchy)
                continue;
            GUIText guiText = o.GetComponent<GUIText>();
            UILabel label = o.GetComponent<UILabel>();
            TextMesh mesh = o.GetComponent<TextMesh>();
            string text = null;
            if (guiText != null && guiText.enabled)
                text = guiText.text;
            else if (label != null && label.enabled && label.alpha > 0)
                text = label.text;
            else if (mesh != null)
                text = mesh.text;
            if (text == null)
                continue;
            string name = o.name;
            for (int n = 2; texts.ContainsKey(name); ++n)
                name = o.name + " " + n;
            texts[name] = text;
        }
        return texts;
    }

    public void Dispose()
    {
        UpdateServer.Dispose();
    }
}
