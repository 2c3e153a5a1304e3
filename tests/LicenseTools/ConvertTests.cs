/*
 * Runs the converter executable from the test output folder with arguments that give it no job,
 * and checks that it exits with 0, prints nothing and writes no output file.
 */
using System;
using System.IO;
using Xunit;

namespace Brarerex.Tests.LicenseTools
{
    public class ConvertTests
    {
        [Theory]
        [InlineData("3 \"{0}\"")]                 // fewer than three arguments
        [InlineData("9 \"{0}\" \"{1}\"")]         // no such mode
        public void ArgumentsWithoutAJobDoNothing(string arguments)
        {
            string folder = Path.Combine(Path.GetTempPath(), "ConvertTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string input = Path.Combine(folder, "in.mdb");
                string output = Path.Combine(folder, "out.json");
                // An empty input file exists, so only the arguments decide whether anything is
                // done.
                File.WriteAllText(input, "");

                string stdout;
                // {0} and {1} in the InlineData become the input and output paths.
                int exitCode = WinFormsProgram.Run(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Belnedex.Brarerex.Convert.exe"),
                    string.Format(arguments, input, output), out stdout);

                Assert.Equal(0, exitCode);
                Assert.Equal("", stdout);
                // Only the input file is left, so no output file was written.
                Assert.Equal(new[] { input }, Directory.GetFiles(folder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
