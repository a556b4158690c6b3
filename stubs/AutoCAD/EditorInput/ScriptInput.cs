// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput): written for the SkaiTopas plug-in.
// Not an AutoCAD type: the answers the user would type, one line per prompt, and where prompts are printed.
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.AutoCAD.EditorInput
{
    public static partial class ScriptInput
    {
        static readonly LinkedList<string> lines = new LinkedList<string>();
        static TextWriter output;
        static bool atLineStart = true;

        public static TextWriter Output { get => output ?? Console.Out; set => output = value; }

        public static void Enqueue(params string[] answers)
        {
            foreach (string a in answers) lines.AddLast(a ?? "");
        }

        // Puts answers before the remaining lines (text sent with SendStringToExecute runs next).
        public static void EnqueueFirst(IEnumerable<string> answers)
        {
            LinkedListNode<string> at = null;
            foreach (string a in answers)
                at = at == null ? lines.AddFirst(a) : lines.AddAfter(at, a);
        }

        public static void Clear() => lines.Clear();

        // The next line, or null when the script has run out.
        public static string Next()
        {
            if (lines.Count == 0) return null;
            string s = lines.First.Value;
            lines.RemoveFirst();
            return s;
        }

        // Writes text as AutoCAD's command line shows it: a leading "\n" starts a new line only when needed.
        internal static void Write(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            text = text.Replace("\r\n", "\n");
            if (atLineStart && text[0] == '\n') text = text.Substring(1);
            if (text.Length == 0) return;
            Output.Write(text.Replace("\n", Environment.NewLine));
            atLineStart = text[text.Length - 1] == '\n';
        }

        internal static void WriteLine(string text) => Write(text + "\n");
    }
}
