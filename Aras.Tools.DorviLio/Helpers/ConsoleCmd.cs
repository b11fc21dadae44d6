using System;

namespace Aras.Tools.DorviLio.Helpers
{
    /// <summary>
    /// Writes messages to the console in the colour of their kind; errors go to the error stream.
    /// </summary>
    internal static class ConsoleCmd
    {
        public static void ShowError(string message)
        {
            Show(message, ConsoleColor.Red, Console.Error);
        }

        public static void ShowWarning(string message)
        {
            Show(message, ConsoleColor.Yellow, Console.Out);
        }

        public static void ShowInfo(string message)
        {
            Show(message, ConsoleColor.Green, Console.Out);
        }

        private static void Show(string message, ConsoleColor color, System.IO.TextWriter writer)
        {
            var oldColor = Console.ForegroundColor;
            Console.ForegroundColor = color;
            writer.WriteLine(message);
            Console.ForegroundColor = oldColor;
        }
    }
}
