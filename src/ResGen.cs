/*
 * Converts text files of name=value lines into binary .resources files. Main first builds a map
 * from each input path to its output path. The map comes either from one input with an optional
 * output, or, after a /compile switch, from a list of input[,output] pairs. It then walks that map
 * in order, opening each input, skipping comment and blank lines, and adding each entry to a
 * ResourceWriter for the matching output. Failures on one pair are counted and reported without
 * stopping the rest, and the total error count is printed at the end.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Resources;

namespace BelbeDex {
    class ResGen {
        [STAThread]
        static void Main(string[] args) {
            // Create a resources file.
            if (args.Length == 0) {
                Console.WriteLine("Usage:");
                Console.WriteLine("\tResGen inputFile.txt [outputFile.resources]");
                Console.WriteLine("\tResGen /compile inputFile1.txt[,outputFile1.resources] [...]");
                return;
            }

            // Keys are input paths and values are output paths, so position i yields both through
            // AllKeys[i] and converter[i].
            NameValueCollection converter = new NameValueCollection();
            int numErrors = 0;
            string line = "";

            if (args.Length > 0) {
                // The switch is matched case-insensitively with either slash, and every later
                // argument is read as an input[,output] pair.
                if (args[0].ToLower() == "\\compile" || args[0].ToLower() == "/compile") {
                    if (args.Length > 1) {
                        for (int i=1; i<args.Length; i++) {
                            // Only the first comma splits, so "a.txt,out/b.resources" gives input
                            // "a.txt" and output "out/b.resources". Because Set replaces, a
                            // repeated input path keeps the output from its last pair.
                            string[] fragments=args[i].Split(new char[] {','},2);
                            if (fragments.Length == 2) {
                                converter.Set(fragments[0], fragments[1]);
                            }
                            else {
                                // With no output given, the output name is the input's path with
                                // its extension changed to ".resources".
                                converter.Set(fragments[0], Path.ChangeExtension(fragments[0], ".resources"));
                            }
                        }
                    }
                    else {
                        Console.WriteLine("No input files specified");
                        return;
                    }
                }
                else {
                    // In this form any arguments after the second are ignored.
                    if (args.Length > 1) {
                        converter.Add(args[0], args[1]);
                    }
                    else {
                        converter.Add(args[0], Path.ChangeExtension(args[0], ".resources"));
                    }
                }
            }

            StreamReader sr = null;
            for (int i=0; i<converter.Count; i++) {
                int numResources = 0;
                try {
                    // IOException also covers a missing file or directory, since those exceptions
                    // derive from it.
                    sr = File.OpenText(converter.AllKeys[i]);
                }
                catch (IOException) {
                    Console.WriteLine(String.Format("error: Couldn't find input file '{0}'", converter.AllKeys[i]));
                    numErrors++;
                    continue;
                }
                // Writing over the input while it is read would lose it, so that pair is an error.
                if (Path.GetFullPath(converter[i]) == Path.GetFullPath(converter.AllKeys[i])) {
                    Console.WriteLine(String.Format("error: Output file '{0}' is the input file", converter[i]));
                    numErrors++;
                    sr.Close();
                    continue;
                }
                ResourceWriter w = new ResourceWriter(converter[i]);
                while ((line = sr.ReadLine()) != null) {
                    // Lines whose trimmed text begins with ';' or '#' are comments, and blank
                    // lines are skipped too.
                    if (!line.Trim().StartsWith(";") && !line.Trim().StartsWith("#") && line.Trim() != "") {
                        // Only the first '=' separates, so "greeting=a=b" adds name "greeting"
                        // with value "a=b". The name keeps any spaces around it because the
                        // untrimmed line is split.
                        string[] sub = line.Split(new char[] {'='}, 2);
                        try {
                            if (sub.Length == 2) {
                                w.AddResource(sub[0], sub[1].Replace(@"\n", "\n").Replace(@"\t", "\t")); // can handle newlines and tabs only at present.
                            }
                            else {
                                w.AddResource(sub[0], ""); // empty string
                            }
                            numResources++;
                        }
                        catch (ArgumentException) {
                            // A name already added (in any case) keeps its first value.
                            Console.WriteLine(String.Format("error: Duplicate resource name '{0}' in '{1}'", sub[0], converter.AllKeys[i]));
                            numErrors++;
                        }
                    }
                }
                Console.WriteLine ("Read in {0} resources from '{1}'", numResources, converter.AllKeys[i]);
                Console.WriteLine("Writing resource file...  Done.");
                // Closing the writer is the step that writes the collected resources to the output
                // file.
                w.Close();
                sr.Close();
            }

            // The count sums missing inputs, input-equals-output pairs and duplicate names across
            // all files.
            if (numErrors > 0) {
                Console.WriteLine("{0} error(s)", numErrors);
            }
        }
    }
}
