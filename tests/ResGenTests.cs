/*
 * Tests that run the ResGen assembly's entry point in-process with given arguments, capture what
 * it prints, and read back the .resources files it writes with ResourceReader. The constructor
 * points the working directory at a fresh temporary folder, so the relative file names each test
 * writes and checks resolve there. Run swaps Console.Out only for the call and restores it
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using Xunit;

namespace BelbeDex.Tests {
    // One class, so the tests that change the working folder and the console run one at a time.
    public class ResGenTests {
        public ResGenTests() {
            // xUnit builds a new instance for every test, so each test starts in its own empty
            // folder.
            Environment.CurrentDirectory = Directory.CreateTempSubdirectory("resgen").FullName;
        }

        static string Run(params string[] args) {
            TextWriter old = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try {
                // The argument array is wrapped in an object array because the entry point takes
                // one string[] parameter; the target is null because it is static.
                Assembly.Load("ResGen").EntryPoint.Invoke(null, new object[] { args });
            }
            finally {
                // Restoring in finally keeps later tests from writing into this StringWriter if
                // the entry point throws.
                Console.SetOut(old);
            }
            return output.ToString();
        }

        static Dictionary<string, string> Read(string path) {
            Dictionary<string, string> found = new Dictionary<string, string>();
            using (ResourceReader reader = new ResourceReader(path)) {
                foreach (DictionaryEntry entry in reader) {
                    // Add throws on a repeated key, and the casts expect every resource value to
                    // be a string.
                    found.Add((string)entry.Key, (string)entry.Value);
                }
            }
            return found;
        }

        [Fact]
        public void NoArgumentsPrintsUsage() {
            Assert.Contains("ResGen /compile inputFile1.txt[,outputFile1.resources] [...]", Run());
        }

        [Fact]
        public void ConvertsOneFile() {
            // Comment and blank lines are skipped; "sum=a=b" splits at the first '=', "alone" gets
            // an empty value and \n, \t are unescaped, giving 3 resources.
            File.WriteAllText("in.txt", "; comment\n  # comment\n\n\nsum=a=b\nalone\nesc=x\\ny\\tz\n");
            Assert.Contains("Read in 3 resources from 'in.txt'", Run("in.txt"));
            Dictionary<string, string> expected = new Dictionary<string, string> {
                { "sum", "a=b" }, { "alone", "" }, { "esc", "x\ny\tz" }
            };
            Assert.Equal(expected, Read("in.resources"));
            Run("in.txt", "out.resources");
            Assert.Equal(expected, Read("out.resources"));
        }

        [Fact]
        public void CompilesSeveralFiles() {
            File.WriteAllText("a.txt", "a=1\n");
            File.WriteAllText("b.txt", "b=2\n");
            // "a.txt,x.resources" names its own output, while b.txt falls back to b.resources.
            Run("/compile", "a.txt,x.resources", "b.txt");
            Assert.Equal("1", Read("x.resources")["a"]);
            Assert.Equal("2", Read("b.resources")["b"]);
            Assert.Contains("No input files specified", Run("/compile"));
        }

        [Fact]
        public void MissingInputIsReportedAndOthersConverted() {
            File.WriteAllText("a.txt", "a=1\n");
            File.WriteAllText("d.txt", "d=1\nD=2\n");
            string output = Run("/compile", "gone.txt", "d.txt", "a.txt");
            Assert.Contains("error: Couldn't find input file 'gone.txt'", output);
            // Two errors are expected: the missing file and one more, with d.txt holding keys
            // differing only in case, yet d.resources is still written.
            Assert.Contains("2 error(s)", output);
            Assert.Equal("1", Read("d.resources")["d"]);
            Assert.Equal("1", Read("a.resources")["a"]);
        }

        [Fact]
        public void DefaultAndRepeatedOutputNames() {
            File.WriteAllText("strings.ini", "s=1\n");
            Directory.CreateDirectory("res.txt");
            File.WriteAllText("res.txt/a.txt", "a=1\n");
            File.WriteAllText("x.resources", "x=1\n");
            Run("strings.ini");
            Run("x.resources");
            Assert.Equal("x=1\n", File.ReadAllText("x.resources"));
            // The folder named res.txt checks that only the file's own extension is replaced.
            Run("/compile", "res.txt/a.txt", "res.txt/a.txt");
            Assert.Equal("s=1\n", File.ReadAllText("strings.ini"));
            Assert.Equal("1", Read("strings.resources")["s"]);
            Assert.Equal("1", Read("res.txt/a.resources")["a"]);
            // No file named with a comma may appear.
            Assert.Empty(Directory.GetFiles(".", "*,*", SearchOption.AllDirectories));
        }
    }
}
