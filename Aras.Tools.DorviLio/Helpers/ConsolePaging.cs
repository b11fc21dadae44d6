using System;
using Aras.Tools.DorviLio.Resources;

namespace Aras.Tools.DorviLio.Helpers
{
    /// <summary>
    /// Shows lines a page at a time and waits for a key between pages while more lines remain;
    /// with redirected input it never waits.
    /// </summary>
    internal class ConsolePaging
    {
        private int _shownLines;

        public int LineOnPage { get; set; }

        public int CountLines { get; set; }

        public void ShowLine(string line)
        {
            Console.WriteLine(line);
            _shownLines++;

            if (LineOnPage > 0 && _shownLines % LineOnPage == 0 && _shownLines < CountLines && !Console.IsInputRedirected)
            {
                Console.Write(CommonResources.PressAnyKeyForNextPage);
                Console.ReadKey(true);
                Console.WriteLine();
            }
        }
    }
}
