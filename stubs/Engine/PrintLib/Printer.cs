// Stand-in for the PrintLib printer device: one printer (setting GAME_PRINTER); each document is written as a text file into GAME_PRINT_DIR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

namespace PrintLib
{
    public enum TextHorizAlignment { Left, Center, Right }
    public enum TextVertAlignment { Top, Center, Bottom }
    public enum TextFontStyle { Regular, Bold, Italic, Underline, Strikeout }

    public class Printer
    {
        static int documents;
        readonly List<string> lines = new List<string>();
        float x, y, fontSize = 10;
        string fontFamily = "Arial";
        TextFontStyle style = TextFontStyle.Regular;
        Color color = Color.black;
        bool open;

        public static string PrinterName => Environment.GetEnvironmentVariable("GAME_PRINTER") is string p && p != "" ? p : "Ticket Printer";
        /// <summary>The folder tickets are written to (setting GAME_PRINT_DIR).</summary>
        public static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_PRINT_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data", "prints");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public int GetPrinterCount() => 1;
        public string GetPrinterName(int index) => PrinterName;
        public string GetDefaultPrinterName() => PrinterName;
        public void StartDocument() { lines.Clear(); open = true; }
        public void SetPrintPosition(float x, float y) { this.x = x; this.y = y; }
        public void SetTextFontFamily(string family) => fontFamily = family;
        public void SetTextFontSize(float size) => fontSize = size;
        public void SetTextColor(Color c) => color = c;
        public void SetTextFontStyle(TextFontStyle s) => style = s;
        public void PrintText(string text, float dx, float dy, TextHorizAlignment h, TextVertAlignment v) =>
            lines.Add($"({x + dx},{y + dy}) {fontFamily} {fontSize} {style}: {text}");
        public void PrintTexture(Texture2D texture, float dx, float dy) =>
            lines.Add($"({x + dx},{y + dy}) image {texture?.name} {texture?.width}x{texture?.height}");
        public void EndDocument()
        {
            if (!open) return;
            open = false;
            string path = Path.Combine(Folder, $"ticket-{DateTime.Now:yyyyMMdd-HHmmss}-{Interlocked.Increment(ref documents)}.txt");
            File.WriteAllLines(path, lines);
            Debug.Log("[printer] printed " + path);
        }
    }
}
