using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The tests share one printer queue and read back what it writes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// What the host does: JavaScript objects arrive as ExpandoObject; the PDF queue writes its
    /// jobs under ~/PDF.
    /// </summary>
    public static class Host
    {
        public static readonly string PdfFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        public static ExpandoObject Input(params (string Name, object Value)[] members)
        {
            var input = new ExpandoObject();
            foreach (var (name, value) in members)
                ((IDictionary<string, object>)input).Add(name, value);
            return input;
        }

        /// <summary>
        /// Runs print, then waits for the queue to write that many new PDF files, oldest first.
        /// </summary>
        public static List<string> NewPdfs(Action print, int count = 1)
        {
            Directory.CreateDirectory(PdfFolder);
            var before = Directory.GetFiles(PdfFolder);
            print();
            for (var wait = 0; wait < 60; wait++)
            {
                Thread.Sleep(500);
                var found = Directory.GetFiles(PdfFolder).Except(before).OrderBy(File.GetLastWriteTime).ToList();
                // The queue has written a file whole once its job is no longer pending.
                if (found.Count >= count && Run("lpstat", "-o") == "")
                    return found;
            }
            throw new TimeoutException("the PDF queue wrote no file");
        }

        /// <summary>
        /// The output of a command: pdftotext, pdfinfo, lpstat.
        /// </summary>
        public static string Run(string tool, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(tool, arguments) { RedirectStandardOutput = true, UseShellExecute = false });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        public static string Text(string pdf) => Run("pdftotext", $"-layout \"{pdf}\" -");
    }
}
