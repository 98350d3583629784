// Stand-in for the EZTwain toolkit, whose Windows DLLs can neither be had nor loaded here: its call
// surface as a managed static class over the virtual sources of stubs/VirtualTwain, with only the
// calls that EZScanner and ScanUtilities make. A refused call leaves a TWAIN condition code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using VirtualTwain;

public static class EZTwain
{
    private static VirtualSource source;
    private static Action<string> logger;
    private static int conditionCode;

    public static bool IsAvailable()
    {
        return true;
    }

    public static void SetLogger(Action<string> write)
    {
        logger = write;
    }

    /// <summary>
    /// Opens the named source, or the default one for null; condition code 3 (no source) when
    /// there is no such source.
    /// </summary>
    public static bool OpenSource(string name)
    {
        source = VirtualSource.Create<VirtualSource>().FirstOrDefault(candidate => name == null || candidate.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        conditionCode = (source == null) ? 3 : 0;
        Log("OpenSource " + name + ": " + source?.Name);
        return source != null;
    }

    public static string SourceName()
    {
        return source?.Name;
    }

    public static void CloseSource()
    {
        Log("CloseSource " + source?.Name);
        source = null;
    }

    /// <summary>
    /// The index-th item of the named list of the open source ("Scanners": every source), or of
    /// its named setting at index 0; null past the end.
    /// </summary>
    public static string GetValue(string name, int index)
    {
        object value = (name == "Scanners") ? VirtualSource.Create<VirtualSource>().Select(candidate => candidate.Name).ToArray() : typeof(VirtualSource).GetField(name)?.GetValue(source);
        IList values = value as IList ?? new[] { value };
        return (index < values.Count) ? Convert.ToString(values[index], CultureInfo.InvariantCulture) : null;
    }

    public static int[] GetRange(string name)
    {
        return source.Ranges[name];
    }

    /// <summary>
    /// Sets a setting of the open source; a value outside its list or range is refused with
    /// condition code 10 (bad value).
    /// </summary>
    public static bool SetValue(string name, string value)
    {
        FieldInfo field = typeof(VirtualSource).GetField(name);
        IList list = typeof(VirtualSource).GetField(name + "s")?.GetValue(source) as IList;
        object setting = null;
        int[] range;
        try
        {
            setting = (list == null) ? Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture)
                : list.Cast<object>().FirstOrDefault(item => string.Equals(Convert.ToString(item, CultureInfo.InvariantCulture), value, StringComparison.OrdinalIgnoreCase));
        }
        catch (FormatException)
        {
        }
        bool supported = setting != null && (!source.Ranges.TryGetValue(name, out range) || ((int)setting >= range[0] && (int)setting <= range[1]))
            && (name != "Duplex" || source.CanDuplex || !(bool)setting);
        conditionCode = supported ? 0 : 10;
        Log("SetValue " + name + " = " + value + (supported ? "" : ": refused"));
        if (supported && name == "PageSize")
        {
            source.SetPageSize((int)setting);
        }
        else if (supported)
        {
            field.SetValue(source, setting);
        }
        return supported;
    }

    public static Bitmap Acquire()
    {
        Log("Acquire");
        return source.NextPage();
    }

    public static bool IsBlankPage(Bitmap page, int percent)
    {
        return VirtualSource.IsBlank(page, percent);
    }

    public static void WritePages(List<Bitmap> pages, string file)
    {
        Log("WritePages " + pages.Count + " to " + file);
        source.Save(pages, file);
    }

    public static int GetConditionCode()
    {
        return conditionCode;
    }

    private static void Log(string line)
    {
        logger?.Invoke("EZTwain: " + line);
    }
}
