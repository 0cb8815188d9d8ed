// Stand-in for Unity's immediate-mode GUI (GUILayout), not the engine's own: each horizontal row is
// written as one line on the console, and a text field returns what the user typed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in for a layout option; it holds nothing, as no layout is done.
    /// </summary>
    public class GUILayoutOption
    {
    }

    /// <summary>
    /// Stand-in for Unity's GUILayout: draws rows as console lines.
    /// </summary>
    public static class GUILayout
    {
        /// <summary>
        /// Text typed by the user, one entry for each TextField drawn, in order. The engine's part fills it.
        /// </summary>
        public static Queue<string> typed = new Queue<string>();
        static string row = string.Empty;

        public static void BeginHorizontal()
        {
            row = string.Empty;
        }

        public static void Label(string text)
        {
            row += text;
        }

        /// <summary>
        /// Shows the text, and returns the next typed text, or the same text when nothing was typed.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            row += " [" + text + "]";
            if (typed.Count > 0)
            {
                return typed.Dequeue();
            }
            return text;
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption();
        }

        public static void EndHorizontal()
        {
            Console.WriteLine(row);
        }
    }
}
