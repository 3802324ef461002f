/*
 * Collects three positional arguments and an optional /RAS switch, passes them to
 * CrystalFilter.DoImport, and reports failures through the exit code.
 */
using System;

namespace CrystalReportImporter
{
	class Program
	{
		static void Main(string[] args)
		{
			Console.WriteLine("WELSANO, Version 2.0.20222.566");
			Console.WriteLine("Crystal Report Importer for VS2008");
			bool bUseRas = false;
			string[] sArgs = new string[3];
			int j = 0;

			// parse the arg list
			for (int i = 0; i < args.Length; i++)
				{
				if (args[i] == "/RAS")
					bUseRas = true;
				else
					{
					// Extra arguments are counted but not stored, so any count other than three
					// exits with code 1.
					if (j < sArgs.Length)
						sArgs[j] = args[i];
					j++;
					}
				}
			if (j != 3)
				{
				Environment.ExitCode = 1;
				return;
				}

			try 
				{
				ReportDesignerApp.Util.CrystalFilter.DoImport(sArgs[0], sArgs[1], sArgs[2], bUseRas);					
				}
			catch (System.TypeInitializationException)
				{
				// A type initialization failure gives 4, and any other exception gives 2.
				Environment.ExitCode = 4;
				}
			catch
				{
				Environment.ExitCode = 2;
				}
			}
		}
	}
