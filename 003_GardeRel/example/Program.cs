using System;
using System.IO;
using GardeRel.Classes;

namespace GardeRel.Example
{
    /// <summary>
    /// Saves one of each registered type with DesignerSerializer into the folder named on the
    /// command line, loads each file back and prints the type read.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: SerializerExample.exe FOLDER");
                return 1;
            }

            Directory.CreateDirectory(args[0]);
            var serializer = new DesignerSerializer();
            foreach (var value in new object[] { new ControlInfo(), new PreviewInfo(), new ThemeItemDesignerInfo() })
            {
                var path = Path.Combine(args[0], value.GetType().Name + ".xml");
                using (var stream = File.Create(path))
                    serializer.Serialize(stream, value);
                using (var stream = File.OpenRead(path))
                    Console.WriteLine($"{path}: {serializer.Deserialize(stream).GetType()}");
            }
            return 0;
        }
    }
}
