// Stand-in for the StandaloneFileBrowser plug-in (native file dialogs): the dialog is the host's console; it shows
// the title on stdout and takes the next line typed as the path (an empty line cancels).
using System;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        // Several paths are typed separated by ';' when multiselect is on.
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string line = Ask("Open file: " + title);
            if (line == "") return new string[0];
            return multiselect ? line.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) : new[] { line };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return Ask("Save file: " + title + " (" + defaultName + "." + extension + ")");
        }

        static string Ask(string prompt)
        {
            Console.WriteLine(prompt);
            return (Console.In.ReadLine() ?? "").Trim();
        }
    }
}
