/*
 * Holds the program's run settings as properties, each tagged with a CommandLineSwitch attribute
 * carrying the switch name and an empty second argument. The getters and setters only store and
 * return the backing fields. They do no parsing or range checking, so whatever value arrives is
 * kept as is. Numeric values such as resolution, threshold, contrast, brightness, width and height
 * are held as strings, so converting and checking them is left to whoever reads them. Logger reads
 * this type's assembly version for its system-info block.
 */
using System.Runtime.CompilerServices;
using Vintasoft.Twain;

namespace PelviRix
{
    public class Parameters
    {
        /// <summary>
        /// A sentinel value available to callers. Nothing in this class assigns it, so the int
        /// properties start at the language default 0 rather than at -2.
        /// </summary>
        public const int INT_NOT_SET = -2;

        /// <summary>
        /// Each backing field starts at its type's default (0, false or null) until its property is
        /// set. There is no constructor to change that.
        /// </summary>
        private int waitForExit;
        private string setScanner;
        private string readyFile;
        private bool useScan2;
        private int setRotation;
        private bool ignoreBlankPages;
        private bool getResolutions;
        private string setResolution;
        private bool getScanners;
        private string blankPageThreshold;
        private bool showUI;
        private string setPageSize;
        private bool getPageSizes;
        private bool help;
        private string setFileName;
        private string logToFile;
        private string debugToFile;
        private string readFromIni;
        private int setJpegQuality;
        private bool setDeskew;
        private bool setCrop;
        private string setColorType;
        private bool getColorTypes;
        private string setThreshold;
        private bool getThreshold;
        private bool setADF;
        private bool setMultiFile;
        private string setDuplex;
        private string setContrast;
        private bool getContrast;
        private string setBrightness;
        private bool getBrightness;
        private string setWidth;
        private string setHeight;
        private int setNumberOfImages;
        private string setTransferType;
        private string setSource;
        private bool setConfig;
        private bool setInvert;
        private bool getSources;
        private bool license;

        /// <summary>
        /// WaitForExit is an int switch. It reads 0 until assigned, and any value, including
        /// negative numbers, is stored unchanged.
        /// </summary>
        [CommandLineSwitch("WaitForExit", "")]
        public int WaitForExit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return waitForExit;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                waitForExit = value;
            }
        }

        /// <summary>
        /// SetScanner keeps the scanner text as given. It is null when the switch is absent, so
        /// readers must handle null.
        /// </summary>
        [CommandLineSwitch("SetScanner", "")]
        public string SetScanner
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setScanner;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setScanner = value;
            }
        }

        /// <summary>
        /// ReadyFile holds the path passed to Logger.WriteToReadyFile. A null or empty value makes
        /// that call do nothing, and a name without ".INI" gets that extension added.
        /// </summary>
        [CommandLineSwitch("ReadyFile", "")]
        public string ReadyFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return readyFile;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                readyFile = value;
            }
        }

        /// <summary>
        /// UseScan2 is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("UseScan2", "")]
        public bool UseScan2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return useScan2;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                useScan2 = value;
            }
        }

        /// <summary>
        /// SetRotation is an int with no range check, so values such as 90, 45 or -1 are all
        /// stored. It defaults to 0.
        /// </summary>
        [CommandLineSwitch("SetRotation", "")]
        public int SetRotation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setRotation;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setRotation = value;
            }
        }

        /// <summary>
        /// IgnoreBlankPages is a flag that defaults to false. Its companion threshold,
        /// BlankPageThreshold, is stored separately as text.
        /// </summary>
        [CommandLineSwitch("IgnoreBlankPages", "")]
        public bool IgnoreBlankPages
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ignoreBlankPages;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                ignoreBlankPages = value;
            }
        }

        /// <summary>
        /// GetResolutions is a query flag that defaults to false. It holds only the request;
        /// producing the list is left to the code that reads it.
        /// </summary>
        [CommandLineSwitch("GetResolutions", "")]
        public bool GetResolutions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return getResolutions;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                getResolutions = value;
            }
        }

        /// <summary>
        /// SetResolution is kept as text, so a value like "300" stays a string here and any parse
        /// failure happens in the reader.
        /// </summary>
        [CommandLineSwitch("SetResolution", "")]
        public string SetResolution
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setResolution;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setResolution = value;
            }
        }

        /// <summary>
        /// GetScanners is a query flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("GetScanners", "")]
        public bool GetScanners
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return getScanners;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                getScanners = value;
            }
        }

        /// <summary>
        /// BlankPageThreshold is stored as raw text with no numeric check, and it is null when not
        /// supplied.
        /// </summary>
        [CommandLineSwitch("BlankPageThreshold", "")]
        public string BlankPageThreshold
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return blankPageThreshold;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                blankPageThreshold = value;
            }
        }

        /// <summary>
        /// ShowUI is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("ShowUI", "")]
        public bool ShowUI
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return showUI;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                showUI = value;
            }
        }

        /// <summary>
        /// SetPageSize is stored as free text. It is null when not given, and an unknown page name
        /// is not rejected at this point.
        /// </summary>
        [CommandLineSwitch("SetPageSize", "")]
        public string SetPageSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setPageSize;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setPageSize = value;
            }
        }

        /// <summary>
        /// GetPageSizes is a query flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("GetPageSizes", "")]
        public bool GetPageSizes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return getPageSizes;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                getPageSizes = value;
            }
        }

        /// <summary>
        /// Help is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("Help", "")]
        public bool Help
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return help;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                help = value;
            }
        }

        /// <summary>
        /// SetFileName is stored verbatim. No extension or directory handling happens here, unlike
        /// the log and ready-file paths that go through Logger.CheckFileName.
        /// </summary>
        [CommandLineSwitch("SetFileName", "")]
        public string SetFileName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setFileName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setFileName = value;
            }
        }

        /// <summary>
        /// LogToFile holds a path that a Logger could be built from. Logger adds ".LOG" when the
        /// path lacks it and falls back to TorteRia.LOG if the path cannot be used.
        /// </summary>
        [CommandLineSwitch("LogToFile", "")]
        public string LogToFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return logToFile;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                logToFile = value;
            }
        }

        /// <summary>
        /// DebugToFile is a second path switch stored as text in the same way as LogToFile. It is
        /// null when absent.
        /// </summary>
        [CommandLineSwitch("DebugToFile", "")]
        public string DebugToFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return debugToFile;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                debugToFile = value;
            }
        }

        /// <summary>
        /// ReadFromIni is stored as given. This class does not open the file or add an extension.
        /// </summary>
        [CommandLineSwitch("ReadFromIni", "")]
        public string ReadFromIni
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return readFromIni;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                readFromIni = value;
            }
        }

        /// <summary>
        /// SetJpegQuality is an int with no bounds applied. It reads 0 until assigned.
        /// </summary>
        [CommandLineSwitch("SetJpegQuality", "")]
        public int SetJpegQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setJpegQuality;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setJpegQuality = value;
            }
        }

        /// <summary>
        /// SetDeskew is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("SetDeskew", "")]
        public bool SetDeskew
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setDeskew;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setDeskew = value;
            }
        }

        /// <summary>
        /// SetCrop is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("SetCrop", "")]
        public bool SetCrop
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setCrop;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setCrop = value;
            }
        }

        /// <summary>
        /// SetColorType is free text and is null when absent. Matching it against supported types
        /// happens outside this class.
        /// </summary>
        [CommandLineSwitch("SetColorType", "")]
        public string SetColorType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setColorType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setColorType = value;
            }
        }

        /// <summary>
        /// GetColorTypes is a query flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("GetColorTypes", "")]
        public bool GetColorTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return getColorTypes;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                getColorTypes = value;
            }
        }

        /// <summary>
        /// SetThreshold is kept as a string, so any numeric conversion and range check belongs to
        /// the reader.
        /// </summary>
        [CommandLineSwitch("SetThreshold", "")]
        public string SetThreshold
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setThreshold;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setThreshold = value;
            }
        }

        /// <summary>
        /// GetThreshold is a query flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("GetThreshold", "")]
        public bool GetThreshold
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return getThreshold;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                getThreshold = value;
            }
        }

        /// <summary>
        /// SetADF is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("SetADF", "")]
        public bool SetADF
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setADF;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setADF = value;
            }
        }

        /// <summary>
        /// SetMultiFile is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("SetMultiFile", "")]
        public bool SetMultiFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setMultiFile;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setMultiFile = value;
            }
        }

        /// <summary>
        /// SetDuplex is stored as text rather than bool, so values other than true and false can be
        /// carried. It is null when absent.
        /// </summary>
        [CommandLineSwitch("SetDuplex", "")]
        public string SetDuplex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setDuplex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setDuplex = value;
            }
        }

        /// <summary>
        /// SetContrast is kept as a string, and a signed or decimal value passes through untouched.
        /// </summary>
        [CommandLineSwitch("SetContrast", "")]
        public string SetContrast
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setContrast;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setContrast = value;
            }
        }

        /// <summary>
        /// GetContrast is a query flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("GetContrast", "")]
        public bool GetContrast
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return getContrast;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                getContrast = value;
            }
        }

        /// <summary>
        /// SetBrightness is kept as a string, like SetContrast, with no conversion here.
        /// </summary>
        [CommandLineSwitch("SetBrightness", "")]
        public string SetBrightness
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setBrightness;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setBrightness = value;
            }
        }

        /// <summary>
        /// GetBrightness is a query flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("GetBrightness", "")]
        public bool GetBrightness
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return getBrightness;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                getBrightness = value;
            }
        }

        /// <summary>
        /// SetWidth is stored as text. Its unit and numeric form are not checked here.
        /// </summary>
        [CommandLineSwitch("SetWidth", "")]
        public string SetWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setWidth;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setWidth = value;
            }
        }

        /// <summary>
        /// SetHeight is stored as text, just like SetWidth.
        /// </summary>
        [CommandLineSwitch("SetHeight", "")]
        public string SetHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setHeight;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setHeight = value;
            }
        }

        /// <summary>
        /// SetNumberOfImages is an int that defaults to 0, not INT_NOT_SET. A caller that needs to
        /// tell "not given" apart from 0 must assign the sentinel itself.
        /// </summary>
        [CommandLineSwitch("SetNumberOfImages", "")]
        public int SetNumberOfImages
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setNumberOfImages;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setNumberOfImages = value;
            }
        }

        /// <summary>
        /// SetTransferType is free text and is null when absent.
        /// </summary>
        [CommandLineSwitch("SetTransferType", "")]
        public string SetTransferType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setTransferType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setTransferType = value;
            }
        }

        /// <summary>
        /// SetSource is free text and is stored separately from SetScanner, though both hold a
        /// string as given.
        /// </summary>
        [CommandLineSwitch("SetSource", "")]
        public string SetSource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setSource;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setSource = value;
            }
        }

        /// <summary>
        /// SetConfig is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("SetConfig", "")]
        public bool SetConfig
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setConfig;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setConfig = value;
            }
        }

        /// <summary>
        /// SetInvert is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("SetInvert", "")]
        public bool SetInvert
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return setInvert;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                setInvert = value;
            }
        }

        /// <summary>
        /// GetSources is a query flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("GetSources", "")]
        public bool GetSources
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return getSources;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                getSources = value;
            }
        }

        /// <summary>
        /// License is a flag that defaults to false.
        /// </summary>
        [CommandLineSwitch("License", "")]
        public bool License
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return license;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                license = value;
            }
        }
    }
}
