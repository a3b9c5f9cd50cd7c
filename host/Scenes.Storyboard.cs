// Storyboard example: `storyboard <file.qsc>` loads a scene whose "Main Storyboard" object holds an EzStoryboardPlayer pointed at the file.
using System.Collections.Generic;
using System.IO;
using EzStoryboard.Player;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        static readonly Queue<string> storyboardFiles = new Queue<string>();

        static partial void RegisterStoryboard()
        {
            storyboardFiles.Clear();
            SceneManager.RegisterScene("storyboard", s =>
                new GameObject("Main Storyboard").AddComponent<EzStoryboardPlayer>().Path = storyboardFiles.Dequeue());
            AppHost.Commands["storyboard"] = (w, output) =>
            {
                storyboardFiles.Enqueue(Path.GetFullPath(string.Join(" ", w, 1, w.Length - 1)));
                SceneManager.LoadScene("storyboard", LoadSceneMode.Additive);
            };
        }
    }
}
