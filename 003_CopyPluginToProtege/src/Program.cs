/*
 * Copies plugin JAR files from a local folder into a Protege installation's plugins folder. Main
 * reads three things from the command line: whether to overwrite OWLAPI, a version flag, and the
 * Protege path. It checks that the path holds run.bat and a plugins folder, then builds a list of
 * local file names. It drops the OWLAPI files unless overwriting was chosen, and drops the Fluent
 * Editor variant that does not match the version flag. It then copies each remaining file that is
 * not already in the target. OverwritingOWLAPI sets the static flag before the copy loop reads it,
 * and any exception ends in a printed message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CopyPluginToProtege
{
	public class Program
	{
		/**
         * The OWLAPI plugin
         */
		private const string OWLAPI_PLUGIN = "owlapi-distribution.jar";

		/**
		 * These files will need to be skipped when overwriting OWLAPI is not required
		 */
		static string[] FILES_TO_SKIP = new[] { OWLAPI_PLUGIN, "google-collections-1.0.jar" };

		/**
		 * The Fluent Editor pre-Beta24 plugin search pattern 
		 */
		private const string FE_PLUGIN_COMMONNAME = "org.protege.fluenteditor2014-V*.jar";

		/**
		 * The Fluent Editor pre-Beta24 plugin name 
		 */
		private const string FE_PLUGIN_NAME = "org.protege.fluenteditor2014-V";

		/**
        * The Fluent Editor post-Beta24 plugin search pattern 
        */
		private const string FE_PLUGIN_COMMONNAME_AFTERBETA24 = "org.protege.fluenteditor2014-ProtegeBeta24Up-V*.jar";

		/**
		 * The Fluent Editor post-Beta24 plugin name 
		 */
		private const string FE_PLUGIN_NAME_AFTERBETA24 = "org.protege.fluenteditor2014-ProtegeBeta24Up-V";

		/**
		 * The local path of the Fluent Editor JAR Files
		 */
		private static readonly string LOCAL_FE_JAR_PATH = "ProtegePluginJars" + Path.DirectorySeparatorChar;

		/**
		 * Flag to overwrite OWLAPI plugin
		 */
		private static bool overwriteOWLAPI = false;

		/**
		 * @method Sets whether the OWLAPI plugin is to be overwritten (YES or NO)
		 */
		private static void OverwritingOWLAPI(string answer)
		{
			// The match is exact and case-sensitive, so "yes" or " YES" reaches the exception.
			if (answer.Equals("YES"))
			{
				overwriteOWLAPI = true;
			}
			else if (answer.Equals("NO"))
			{
				overwriteOWLAPI = false;
			}
			else
			{
				throw new Exception("OverwritingOWLAPI: Invalid argument for the option of overwriting OWLAPI.");
			}
		}

		public static void Main(string[] args)
		{
			try
			{
				string msg_questPm = "\nPlease check if the given path is the valid Protege path.";
				string protegePath = "";
				bool isAfterBeta21 = false;

				if (args == null || args.Count() < 3 || string.IsNullOrEmpty(args[0]))
					throw new Exception("Expecting 3 arguments (OWLAPI overwrite,isAfterBeta21,ProtegePath) but got " + ((args == null) ? "null" : args.Count().ToString()));
				// Quotes are stripped before parsing; any text other than true or false (in any
				// case) throws a FormatException, which the catch below reports.
				isAfterBeta21 = bool.Parse(args[1].Replace("\"", String.Empty));
                OverwritingOWLAPI(args[0].ToString());
                
                // A path containing spaces may arrive split across several arguments, so every
                // argument after the first two is joined back with single spaces; for example
                // "C:\Program" and "Files\Protege" become "C:\Program Files\Protege".
                if (args.Count() > 3)
                {
                    int ct = 0;
                    bool firstPass = true;
                    foreach (string slice in args)
                    {
                        if (ct == 0 || ct == 1)
                        {
                            ct++;
                            continue;
                        }

                        if (firstPass)
                        {
                            protegePath = slice;
                            firstPass = false;
                        }
                        else
                            protegePath += " " + slice;
                    }
                }
                else if (args.Count() == 3)
                    protegePath = args[2].Replace("\"", String.Empty);

				Console.WriteLine("Starting the Protege application....\n");
				Console.WriteLine("Searching for Protege batch file in " + protegePath + "\\run.bat\n");

				if ((Directory.Exists(protegePath)) && (File.Exists(Path.Combine(protegePath, "run.bat"))))
				{
					// The trailing separator lets later code build target paths by plain
					// concatenation with a bare file name.
					string targetPluginDirectory = Path.Combine(protegePath, "plugins") + Path.DirectorySeparatorChar;

					Console.WriteLine("Searching for the Protege plugin folder....\n");
					if (Directory.Exists(targetPluginDirectory))
					{
						Console.WriteLine("Copying the plug-in files....\n");

						// This relative folder is resolved against the current working directory.
						var files = Directory.GetFiles(LOCAL_FE_JAR_PATH);

						for (int x = 0; x < files.Length; x++)
						{
							// Removing the folder prefix leaves bare file names, which the skip
							// list, the prefix tests and the target paths all rely on.
							files[x] = files[x].Replace(LOCAL_FE_JAR_PATH, String.Empty);
						}

						List<string> filesNeedingCopy = files.ToList();


						if (overwriteOWLAPI == false) //IF YOU ARE NOT WILLING TO OVERWRITE THE ORIGINAL OWL API SKIP IT
						{
							foreach (var fileToSkip in FILES_TO_SKIP)
								if (filesNeedingCopy.Contains(fileToSkip))
									filesNeedingCopy.Remove(fileToSkip);
						}

						// The flag chooses the plugin variant: true keeps only the post-Beta24 JAR
						// and false keeps only the pre-Beta24 one. In each case only the first
						// matching name is removed.
						if (isAfterBeta21 == true)
						{
							if (filesNeedingCopy.Any(x => x.StartsWith(FE_PLUGIN_NAME)))
							{
								int existingFE = filesNeedingCopy.FindIndex(x => x.StartsWith(FE_PLUGIN_NAME));
								filesNeedingCopy.RemoveAt(existingFE);
							}
						}
						else
						{
							if (filesNeedingCopy.Any(x => x.StartsWith(FE_PLUGIN_NAME_AFTERBETA24)))
							{
								int existingFE = filesNeedingCopy.FindIndex(x => x.StartsWith(FE_PLUGIN_NAME_AFTERBETA24));
								filesNeedingCopy.RemoveAt(existingFE);
							}
						}

						foreach (var file in filesNeedingCopy)
						{
							// With overwriting on, the existing OWLAPI JAR is deleted so that the
							// existence check below lets the copy proceed.
							if (file.Equals(OWLAPI_PLUGIN) && File.Exists(targetPluginDirectory + file))
							{
								if (!overwriteOWLAPI)
								{
									continue; //If the original owlapi is not willing to be overwritten skip it
								}
								File.Delete(targetPluginDirectory + OWLAPI_PLUGIN);
							}

							// A file already present under the same name is left untouched and not
							// recopied.
							if (!File.Exists(targetPluginDirectory + file))
							{
								// Before a Fluent Editor JAR is copied, every JAR in plugins
								// matching either variant's pattern is deleted, so the copied one
								// is the only Fluent Editor plugin left.
								if (file.StartsWith(FE_PLUGIN_NAME_AFTERBETA24) || file.StartsWith(FE_PLUGIN_NAME))
								{
									var deletedFE = Directory.GetFiles(targetPluginDirectory, FE_PLUGIN_COMMONNAME_AFTERBETA24).ToList();
									deletedFE.AddRange(Directory.GetFiles(targetPluginDirectory, FE_PLUGIN_COMMONNAME).ToList());

									foreach (var file_ in deletedFE)
									{
										File.Delete(file_);
									}
								}

								Console.WriteLine("Copying " + LOCAL_FE_JAR_PATH + file + "  To the path: " + targetPluginDirectory + file + "\n");																
								File.Copy(LOCAL_FE_JAR_PATH + file, targetPluginDirectory + file, true);
							}
						}
					}
					else
						throw new Exception("Invalid Protege path. Cannot find the folder 'plugins'." + msg_questPm);
				}
				else
					throw new Exception("Invalid Protege path. Cannot find the file 'run.bat'." + msg_questPm);

			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				// Waits for Enter so the message stays visible before the console closes.
				Console.ReadLine();
			}
		}
	}
}
