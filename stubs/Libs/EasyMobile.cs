// Stand-in for the EasyMobile plug-in (native gallery and alerts): the gallery is the folder named by the
// environment variable GALLERY_DIR (its first image in name order is the one picked); alerts print on stdout.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace EasyMobile
{
    public static class Media
    {
        public static class Gallery
        {
            public static void Pick(Action<string, MediaResult[]> callback)
            {
                string folder = Environment.GetEnvironmentVariable("GALLERY_DIR");
                string image = folder != null && Directory.Exists(folder)
                    ? Directory.GetFiles(folder).Where(f => new[] { ".png", ".jpg", ".jpeg" }.Contains(Path.GetExtension(f).ToLowerInvariant()))
                        .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault()
                    : null;
                EngineLoop.Post(() =>
                {
                    if (image == null) callback("No image in the gallery.", null);
                    else callback(null, new[] { new MediaResult(image) });
                });
            }
        }
    }

    public class MediaResult
    {
        readonly string contentPath;

        public MediaResult(string contentPath) { this.contentPath = contentPath; }

        public void LoadImage(Action<string, Texture2D> callback)
        {
            EngineLoop.Post(() =>
            {
                Texture2D texture = new Texture2D(2, 2);
                if (texture.LoadImage(File.ReadAllBytes(contentPath))) callback(null, texture);
                else callback("Cannot decode " + contentPath, null);
            });
        }

        public override string ToString() => contentPath;
    }

    public static class NativeUI
    {
        /// <summary>
        /// This only prints and returns nothing, whereas EasyMobile's NativeUI.Alert opens a native
        /// dialog and returns the AlertPopup it shows.
        /// </summary>
        public static void Alert(string title, string message)
        {
            Console.WriteLine("Alert: " + title + " - " + message);
        }
    }
}
