/*
 * Converts legacy settings into one settings file through a single SettingsConverter. Arguments
 * after the output path come in kind/file pairs, and each pair feeds the import call for its kind.
 * With the output path alone, the legacy settings installed for the compressor product are
 * imported first, but only when they exist. The export then writes everything imported, and the
 * entry count printed is taken from the written file.
 */
using System;
using System.IO;
using System.Linq;
using Evviria.Compatibility;

// Converts legacy settings into a settings file:
//   mono ConvertLegacySettings.exe OUT.dat [batch FILE | watched FILE | gui FILE]...
// With no input it converts the legacy settings found under ALLUSERSPROFILE.
public static class ConvertLegacySettings
{
    public static int Main(string[] args)
    {
        // The count must be odd, the output path plus whole pairs: 3 arguments is one pair, while
        // 2 would leave a kind without its file.
        if (args.Length == 0 || args.Length % 2 == 0)
        {
            Console.Error.WriteLine("Usage: ConvertLegacySettings.exe OUT.dat [batch FILE | watched FILE | gui FILE]...");
            return 1;
        }
        var converter = new SettingsConverter();
        // The log goes next to the output, so OUT.dat logs to OUT.log.
        converter.SetLogPath(Path.ChangeExtension(args[0], ".log"));
        var product = SettingsConverter.SolneLinProductID.CVPROD_PDFCOMPRESSOR;
        if (args.Length == 1 && SettingsConverter.IsSolneLinSettingsExisting(product))
        {
            if (File.Exists(SettingsConverter.GetWFConfigFilePath(product)))
                converter.ImportCVWatchedSettings(SettingsConverter.GetWFConfigFilePath(product));
            converter.ImportCvGuiSettings(SettingsConverter.EnumCvSettingsFiles(product));
        }
        for (int i = 1; i < args.Length; i += 2)
        {
            // A kind other than batch, watched or gui is skipped without any message.
            if (args[i] == "batch")
                converter.ImportCvBatchFiles(new[] { args[i + 1] });
            else if (args[i] == "watched")
                converter.ImportCVWatchedSettings(args[i + 1]);
            else if (args[i] == "gui")
                converter.ImportCvGuiSettings(new[] { args[i + 1] });
        }

        if (!converter.ExportEvviriaSettings(args[0], true))
            return 1;
        // Each entry in the written file starts with this marker line, so counting those lines
        // gives the number of entries exported.
        var entries = File.Exists(args[0]) ? File.ReadLines(args[0]).Count(l => l.StartsWith("EVVIRIA_PDF_COMPRESSOR_ENTRY_START_UTF8 ")) : 0;
        Console.WriteLine("Wrote " + entries + " entries to " + args[0]);
        return 0;
    }
}
