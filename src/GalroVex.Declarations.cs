/*
 * Holds the application's shared state: one static class whose fields are read and written by
 * windows, data sources and search code alike, plus small value structs for hyperlinks,
 * connections, fonts, clipboard settings and cross-reference records. Fields without an
 * initializer start as null, zero or false and stay that way until other code assigns them. The
 * initialized collections and paths are created once, when the class is first touched. Because
 * every field is static and mutable, a change is seen by all callers at once, and the order in
 * which windows load and write these fields decides what the others read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using CoreGraphics;
using AppKit;



namespace GalroVex
{
    /// <summary>
    /// Common Global Declarations
    /// </summary>
    internal static class ModDeclare
    {
        #region Declarations

        //Hyperlink - an xref or ProRem link

        public struct Hyper
        {
            /// <summary>
            /// Hyper is a struct, so reading an element of arrRemedy into a local copies it, and
            /// changes to that copy do not reach the array unless it is written back by index.
            /// </summary>
            public CGRect Rect;
            public string hypertext;
            public int AuthorCode;
            public int nMkr;
            public Remedy dRem;
            public bool bPol;
            public int nPol;
            /// <summary>
            /// Applies the same strict bounds test as XRefList.IsIn, on integer coordinates, so
            /// points on the rectangle's edge do not hit.
            /// </summary>
            public Boolean IsHit(int X, int Y)
            {
                return X > this.Rect.Left && X < this.Rect.Right && Y > this.Rect.Top && Y < this.Rect.Bottom;
            }
        }
        public struct Connection
        {
           
            internal int nIndex;
            /// <summary>
            /// X = max 100 Symptom for linkage to mouse over
            /// </summary>
            internal string strRubric;
            /// <summary>
            /// X = max 40 there may be up to 11 of these
            /// </summary>
            internal string[] sConnection;

            /// <summary>
            /// Must run before sConnection or strRubric is used, because a default Connection has a
            /// null array and a null rubric. It allocates eleven slots, indexes 0 to 10, each
            /// prefilled with 40 spaces, and a rubric of 100 spaces.
            /// </summary>
            internal void Initialize()
            {
                int ctr;
                sConnection = new string[11];
                // The loop bound is inclusive, so ctr runs from 0 to 10 and fills all eleven
                // elements. Calling Initialize again replaces the array and discards whatever it
                // held.
                for (ctr = 0; ctr <= 10; ctr++)
                {
                    sConnection[ctr] = new string(' ', 40);
                }
                strRubric = new string(' ', 100);
            }
        }
        public struct ClassArray
        {
            internal string text;
            internal string key;
        }
       internal struct ClipBoardSettings
        {
           
            internal string Username;
           
            internal bool bShowClipNoRem;
           
            internal bool bShowAuthorsClip;

            internal CoreGraphics.CGPoint location;

            internal CoreGraphics.CGSize clientsize;
        }
        /// <summary>
        /// Used to scroll to the selected Remedy Analysis item
        /// </summary>
        public struct ScrollMarker
        {
            /// <summary>
            /// A default ScrollMarker has both Listindex and ScrollPosn at 0, which is how every
            /// entry of VscrValue starts.
            /// </summary>
            internal int Listindex;
            internal int ScrollPosn;
        }

        public struct XRefData
        {
            /// <summary>
            /// XRefData is a struct held in the tXRefData list, so a field of a list element cannot
            /// be assigned in place; a changed copy has to be stored back with tXRefData[i] =
            /// value.
            /// </summary>
            internal int nChapter;
            internal long nSymRef;
            internal int nRefNo;
            internal int nRecNo;
            internal int nEntries;
        }
        public struct RepNotes
        {
            public long nRubNumber;
            public string sNotes;
        }
        internal struct MyNoteBooks
        {
            internal string sFile;

            internal string sFolder;
        }
        public struct MyFont
        {
            internal string Name;
            internal float Size;
            internal bool Bold;
            internal bool Italic;
            internal bool Underline;
            internal AppKit.NSColor Colour;
        }
        
        internal struct NewRepData
        {
            public string sTextDe;
            public string sTextUk;
            public string sSy;
            public string sUDe;
            public string sUUk;
            public string sBI;
            public string sP;

        }

        public struct MMLink
        {
            public CoreGraphics.CGRect r;
            public long n;
            public string filename;
            public int nFileType;
        }
       internal struct MatMedFont
        {
            internal string Name;
            // must be this type for report generation
            internal nfloat Size;
        }
        public struct OldHLink
        {
            public BookChap bcPos;
            public string sText;
            public int topMarker;
            public Rubric rub;
        }
       public struct RemedyList
        {
            /// <summary>
            /// RemedyList pairs a numeric ID with a remedy string; being a struct, a default
            /// instance has ID 0 and a null sRem.
            /// </summary>
            public int  ID;
            public string sRem;
        }
        public struct PerData
        {

            /// <summary>
            /// Past this so that if Pari is passed it is the Popup Reference that is passed through
            /// </summary>
            internal int X;

            internal int Y;

            internal string Str;

            public int nFamilyCode;
        }

        #endregion

        /// <summary>
        /// Null until assigned, like every reference-type field in this class that has no
        /// initializer.
        /// </summary>
        internal static MainWindowController mainWindowController;

        internal static bool bShowHier;
        // Use to display either root Hierarchy (from the RootHier table) or from the Iseach BookName table BookHier
        //column RefNo - highest value > 5000 == Global Hierarchy

        internal static List<HierData> aHD;

        //--------------------------------------------
        //TVs - Repertory,Materia DRAVIRIO, Treatment remedies, classical Rx & any Therapeutic editor
        internal static BookChapOutlineDataSource dsRep, dsMM, dsRx;

        //TV Dictionary
        internal static BookChapOutlineDataSource dsDict;
        //TV  Symptom Search
        internal static BookChapOutlineDataSource dsSrch;

        //TV  Symptom 3  File Selection
        internal static BookChapOutlineDataSource dsSrch6;

        internal static XRefTableViewDataSource dsXRL;
        internal static RemDataSource dsRCRem;
        internal static Rubric[] aSymptom;
        internal static List<Rubric> lUserRubrics;

        /// <summary>
        /// A single connection, command and adapter shared by all callers. Command text and
        /// parameters set by one caller stay in place for the next caller until they are changed.
        /// </summary>
        internal static Mono.Data.Sqlite.SqliteConnection SQLiteConnection1;
        internal static Mono.Data.Sqlite.SqliteCommand SQLiteCommand1;
        internal static Mono.Data.Sqlite.SqliteDataAdapter SQLiteDataAdapter1;

        internal static NSFont fFont;
        internal static NSFont RepRemFont;
        internal static NSFont RXCompRubFont;
        internal static NSFont RXCompRemFont;
       internal static nfloat nRepRemSize;
        internal static nfloat nRCRemSize;


        //
        // Font Lists - Each standard has it's own list
        internal static List<Foundation.NSAttributedString> StdFontList;

        internal static NSColor cBackColorLeft;
        internal static NSColor cBackColorRight;
        internal static NSColor cForeColorLeft;
        internal static NSColor cForeColorRight;
      
        //Font and Colours per window

        internal static bool bVersion2;
        /// <summary>
        /// A const is fixed at compile time, unlike sTempFile further down, which is an ordinary
        /// static field and can be reassigned at run time.
        /// </summary>
        internal const string sTempMyNotesFile = "DRAVIRIOMyNotes.tmp";
        internal static bool bRubNum;
               
        // position of the first LookUp
        internal static List<RxHyperLink> lngPos;
        // position of the first LookUp in MM
        internal static int lngPosMM;
        // position of the first LookUp in MM Search
        internal static int lngPosMMSrch;
        // position of the first LookUp in MM
        internal static int nPosMM;
       
            internal static int CompLevel;

        //version
        internal static string MyFile;
        //

        
        internal static ArrayList RemedyTable;
        
          
        internal static string sResPath;
        internal static string sDocPath;
        internal static string sIniFile;
        internal static string sColPath;
        internal static string sLibPath;

        /// <summary>
        /// Keyed by string: Add with a key already present throws, while assigning through the
        /// indexer overwrites the existing value.
        /// </summary>
        public static Dictionary<String, String> aRem;

        internal static bool bPosnSearch;

        //Colours
        internal static NSColor cRepBackCol;
        internal static NSColor cMMBackCol;
        internal static NSColor cRemBackCol;
        internal static NSColor cDictBackCol;
        internal static NSColor cTreeBackCol;
        internal static NSColor cRepForeCol;
        internal static NSColor cMMForeCol;
        internal static NSColor cTreeForeCol;
        internal static NSColor cCBBackCol;
        //InBuilt XRef
        internal static bool g_bWeighting;
        //RepChart
        internal static int intFirst;
        /// <summary>
        /// Null until an array is assigned, so indexing intPage before then throws.
        /// </summary>
        internal static int[] intPage;
        //
        internal static bool bRepStem;
        internal static bool bStemMM;
        internal static Hyper[] arrRemedy;
        internal static bool dirty1;
        internal static bool dirty2;
        //
        //Loaded Code - for CBFrm
        internal static int nLoadedChapter;//Used to hold where to search for an Auto
        //RepertFrm etc.

        internal static bool bRpMMFilter;

        //KeyNtSearch
        internal static int nSearch;

        //
        internal static bool bRepOrder;
        internal static bool bMMOrder;
        internal static bool bMMSrchOrder;
        internal static bool bShowGrades;
        internal static bool bShowBkCb;
        internal static bool bShowBkRep;
        internal static bool bShowChapCb;
        internal static bool bShowChapRep;
        internal static bool bShowChapRxComp;
        internal static bool bShowBkRxComp;
        internal static bool bShowRemCount;
        internal static bool bShowRemCountClip;
        internal static bool bShowRemCountRep;
        
        internal static bool nodeloading;
        internal static bool bCVLink;

        internal static int nCntGenerals;
        internal static int nCntFamilies;
        internal static List<XRefData> tXRefData;
        internal static int nLoadedBook;
        internal static bool gbPrinter;//Fudge for word wrap
        internal static bool bShowRubricGridLines;

        internal static int nDeBugCtr;
        internal static System.IO.StreamWriter swLogFile = null;

        internal static bool bEqualisation;

        // size of one remedy line
        internal static nfloat nRemHt;

        //Report Factors
        internal static nfloat g_sngExpWt;
        /// <summary>
        /// All report exponents and factors start at 0, so any product formed with one of them is 0
        /// until a value is stored.
        /// </summary>
        internal static nfloat g_sngExpSRP;
        internal static nfloat g_sngExpSmall;
        internal static nfloat g_sngExpSig;
        internal static nfloat g_sngExpCaus;
        internal static nfloat g_sngExpElim;

        internal static nfloat g_sngFactorWt;
        internal static nfloat g_sngFactorSRP;
        internal static nfloat g_sngFactorSRP2;
        internal static nfloat g_sngFactorSmall;
        internal static nfloat g_sngFactorSig;
        internal static nfloat g_sngFactorCaus;
        internal static nfloat g_sngFactorElim;

        internal static nfloat g_sngSizeFrequent;
        internal static nfloat g_sngSizeInfrequent;
        internal static nfloat g_sngSizePolychrest;
        internal static nfloat g_sngSizeSmall;
        internal static nfloat g_sngSizeTiny;



        //2012 - Statics for Export Data
        internal static string sDescription; //Variable Material Set Description
        internal static string sFamilyText; //General variable Text
        internal static string sFamilyName; //General Family Name

        internal static string sSensation;  //Variable Sensation for DEFS
        internal static string sGeneralsText; //Generals variable
        internal static string sPeriodDesc; //Period description
        internal static string sSubClass1Name, sSubClass2Name;
        internal static int nLangNum;

       

        /// <summary>
        /// Null until assigned; unlike the lists further down, this one is not created by an
        /// initializer.
        /// </summary>
        internal static List<string> achap;           // current string message array

        internal static bool bFWC;

        internal static bool bSynMM;

        internal static Rubric[] SrchSympStore;
        internal static Rubric[] SrchSymp;

        //Connections save

        internal static Connection[] acConnections;
        internal static bool bConnections;
        internal static bool bThemes;
        internal static string gsKeywords;
        internal static bool bLoadMMIndex;

     
        #region Search Global Indexes and Arrays
        
        /// <summary>
        /// These search arrays are null until allocated. g_aRSRem is rectangular, so both of its
        /// dimensions are fixed when it is created.
        /// </summary>
        internal static CBRubric[] g_aRSSymp;
        internal static RemData[] g_aRSRemList;
        //RxChart - Combine
        internal static Remedy[,] g_aRSRem;
        internal static Remedy[] rsRemedy;
        internal static int[,] asRemSort;
        internal static string[,] RepRemSort;
        internal static int nRemSCount;
        #endregion
        internal static string sStateTypeText;
        internal static string sMiasmTypeText;
        internal static string sSizeTypeText;

        internal static string[] asLang;
        internal static string[] asFList;

        internal static bool bShowNoRem;
                internal static bool bMMShow;
        internal static bool bShowMMRemedy;
        internal static bool bShowUnclassed;

        internal static int nRepColumns;
        internal static int nDrawColumn;
        internal static float nColumnOffset;
                
        internal static bool bShowXRefonMouseOver;
        internal static bool bRTBEdit;
        internal static bool bSuppressForward;
        internal static bool bSuppressRubNoRem;
        internal static bool bCumulative;
        internal static bool bShowGradeTotals;
        internal static bool bShowKingCol;
        internal static long nXRRub; //for XRef
        internal static bool bReformatRTF;
        internal static System.Data.DataView dvChapter;
        internal static System.Data.DataView dvBook;
        internal static bool bRepSearchByAll;
        internal static System.Text.Encoding fEnc;
        internal static System.Text.Encoding fEncA;
        internal static System.Text.Encoding fEncU;
        internal static DataSet dsRem;
        internal static bool bStrSrchNoRem;
        internal static int nCaraBlock;
        internal static System.Drawing.SizeF  szRxCaraBlock;
        internal static System.Data.DataView dvAuth;
        internal static System.Data.DataView dvPub;
        internal static bool bShowRxPopUp;
        internal static int[] aAuth;
        internal static bool bTranslate;
        internal static MyFont fRepAnFont;
        internal static MyFont fRepMAFont;
        internal static int nRTFView;
        internal static Polarities[] aPol;
        internal static int nKeyNotes;
        /// <summary>
        /// ArrayList stores object, so every element must be cast back when read, and a wrong cast
        /// fails only at run time. The same applies to the other ArrayList and Hashtable fields
        /// here.
        /// </summary>
        internal static ArrayList aNRDList;
        internal static bool bChangedClipboards;
        internal static List<MMList> lmMMList;
        internal static List<string> aStems; // new string string in use during Repertorisation

        internal static List<Rubric> dragRubric;//For Drag and drop of Rubric and Rx Symptoms from search/repertory tableview to ClipBdForm
        internal static List<CBRubric> dragCBRubric;

        internal static bool bReset;
       internal static int NewPatientID;
        internal static int nMMKFR;
        internal static int nMMBooks;
        internal static int nMMSrchWithin;
        internal static int nMMByBook;
        internal static string sMMKFR;

        internal static nfloat nRpSF; //Scaling x for all Report TableDelegate delegates
        internal static nfloat nRCSF; //Scaling x for all ClipBd Report TableDelegate delegates
        internal static nfloat nRpRxF; //Scaling x for all Report TableDelegate delegates
        internal static nfloat nRCRxF; //Scaling x for all ClipBd Report TableDelegate delegates


        internal static nfloat nScaler;

        internal static RemedyHotSpot RemHotSpot;

        internal static QRep[] qItem;
        internal static bool bSaveCheck;
        internal static string sDefaultBoldFont = "Helvetica-Bold";
      internal static string sDefaultFont = "Helvetica";


        internal static bool bGradesoff;
        internal static bool bShowEmptyBoxes;
        internal static TurboActivate ta;

        internal static bool bExpired;

        internal static bool bSearchLoaded;

        internal static List < CBRubric > lChtMMSrchSymp;
        internal static List<Remedy> lChtMMSrchRem;

        internal static string[] args;

        internal static frmRxSearchController rxsc;
        
        //ColourThemes

        internal static ColourTheme CTChosenColourTheme;
        internal static List<ColourTheme> MyColourThemes;
       

        internal static bool bShowSearchWords;

        internal static List<CBRubric> LCopyRubrics;
        internal static bool bRemOrder;
        internal static DataTable BookDataTable;
        /// <summary>
        /// Stores the same numbers as nMMSrchPart, whose meanings EMatMethod spells out.
        /// </summary>
        internal static int nMMSearchMethod; //Search part, set from nMMSrchPart
        // Same numbers as nMMSrchPart (0 section, 1 paragraph, 2 sentence, 3 expert).
        internal enum EMatMethod { emBySection = 0, emByParagraph = 1, emBySentence = 2, emFalk = 3 }
        // srchIndex: 1 repertory, 2 materia medica, 3 remedy, 4 dictionary.
        internal enum ESearch { byMateriaMedica = 2 }
        // Analysis presets of the repertorisation chart; also the index of the preset's menu item.
        internal const int REPERTORIALCOMBOALL = 0, REPERTORIALCOMBO210 = 1, REPERTORIALCOMBO311 = 2, REPERTORIALCOMBO422 = 3, REPERTORIALCOMBO533 = 4;
        internal static int NSrchWordDifference;

        internal static List<string> lFiles;
        

        /// <summary>
        /// Created empty at static initialization. Its MMLink elements are structs, so an element
        /// read from the list is a copy.
        /// </summary>
        internal static List<MMLink> listMMLinks = new List<MMLink>();
        internal static string sMultiMediaPath;
        internal static int nExpressionCount;
        internal static Rubric qsRubric;
        internal static long nLastRubric; //Keeps track so that SetTableDelegate of TV works doesn't keep executing...

        internal static bool bApplyChartSettings; //Achieves what Bold is doing, but without changing selection, back/foreground colour to suit background

        internal static string sLastRep = "";
        internal static string sLastMM = "";
        internal static Dictionary<string, frmRepAnalyseController> cRepAnForm = new Dictionary<string, frmRepAnalyseController>();
        /// <summary>
        /// Ten clipboard setting slots, indexes 0 to 9. Array elements of a struct type can be
        /// changed in place, as in gaCBSet[i].Username = value, but a copy taken into a local does
        /// not write back.
        /// </summary>
        internal static ClipBoardSettings[] gaCBSet = new ClipBoardSettings[10];
        internal static int nWeight = 1;
        internal static string sTempFile = "DRAVIRIOSave.tmp";
        /// <summary>
        /// Fifteen colour slots, all null at first, because creating the array does not create any
        /// NSColor objects.
        /// </summary>
        internal static NSColor[] fntCol = new NSColor[15];
        internal static string sHarry = "LICENSE_KEY_PLACEHOLDER";
        internal static string SaveFileName = "";
        internal static string SaveDir = "";
        internal static string TempSaveDir = "";
        internal static int nTabCtlIndex = 1;
        /// <summary>
        /// Starts at 1, which by the ESearch numbering selects the repertory.
        /// </summary>
        internal static int srchIndex = 1;
        internal static List<int> asAuthEx = new List<int>();
        internal static List<Tuple<string, string>> tIniData = new List<Tuple<string, string>>();
        internal static List<CBRubric> aCombinedSymp = new List<CBRubric>();
        internal static List<MyNoteBooks> g_asBook = new List<MyNoteBooks>();
        internal static ArrayList arrHyp = new ArrayList();
        internal static string sRemedy = "";
        internal static bool bShowAuthors = true;
        internal static List<string> asRepBook = new List<string>();
        internal static ArrayList asMMBook = new ArrayList();
        internal static ArrayList asMMSrchBook = new ArrayList();
        internal static List<string> asRepExcl = new List<string>();
        internal static ArrayList asMMExcl = new ArrayList();
        internal static ArrayList asMMSrchExcl = new ArrayList();
        internal static List<string> sOpenFileList = new List<string>();
        internal static List<int> gnMMClassType = new List<int>();
        internal static List<int> gnMMModernType = new List<int>();
        internal static List<string> gsMMExtra = new List<string>();
        internal static List<string> gsRepType = new List<string>();
        internal static List<string> gsMMType = new List<string>();
        internal static List<int> aXRefPtr = new List<int>();
        /// <summary>
        /// Four OldHLink structs, each starting with default fields: null text and rubric, and a
        /// zero marker.
        /// </summary>
        internal static OldHLink[] oldHyperC = new OldHLink[4];
        internal static List<string> asRxCompare = new List<string>();
        internal static string sMMFilter = "";
        internal static bool bFull = true;
        internal static int nIndentFactor = 1;
        internal static List<string> RefSort = new List<string>();
        internal static nfloat nLineHt = 10;
        internal static string sClassText = "Class Text";
        internal static string sChapterName = "Chapter Name";
        internal static List<string> aAthIndex = new List<string>();
        internal static List<string> lsMMIndex = new List<string>();
        internal static List<string> aCross = new List<string>();
        internal static bool bSyn = true;
        internal static ArrayList srchLookup = new ArrayList();
        internal static List<string> anThemeChap = new List<string>();
        internal static List<string> aConnWords = new List<string>();
        internal static bool bAutoRepert = false;
        /// <summary>
        /// Seven ScrollMarker entries, each starting with Listindex and ScrollPosn at 0.
        /// </summary>
        internal static ScrollMarker[] VscrValue = new ScrollMarker[7];
        internal static List<XRefList> arrRep = new List<XRefList>();
        internal static ArrayList asLocValue = new ArrayList();
        /// <summary>
        /// Six rows by five columns, every cell null until filled.
        /// </summary>
        internal static string[,] aData = new string[6, 5];
        internal static Hashtable lColFList = new Hashtable();
        internal static int nPicClipHt = 58;
        internal static Hashtable colChartColour = new Hashtable();
        internal static int nRecordLength = 286;
        internal static List<CBNums> anRubrictoClip = new List<CBNums>();
        internal static int nRepSrchColumns = 1;
        internal static ArrayList aBookCovers = new ArrayList();
        internal static List<Searchlist> lRepSearchString = new List<Searchlist>();
        internal static List<string> sMMSearchString = new List<string>();
        internal static List<Searchlist> sMMSearchArray = new List<Searchlist>();
        internal static int nSrchRemCount = 2;
        internal static int nRxCompCount = 2;
        internal static ArrayList alRem = new ArrayList();
        internal static MatMedFont MMFont = default(MatMedFont);
        internal static int RemedyFileSize = 8;
        internal static ArrayList ValidChars = new ArrayList();
        /// <summary>
        /// DPI scale factors start at 1, so multiplying by them leaves sizes unchanged until real
        /// values are stored.
        /// </summary>
        internal static float nDPIx = 1f;
        internal static float nDPIy = 1f;
        internal static string sSee = "";
        internal static string sCompare = "";
        internal static string sRelExt = "rel";
        internal static string sKeyExt = "key";
        internal static string sKingExt = "htm";
        internal static bool bColourPrinter = true;
        internal static ArrayList aTempList = new ArrayList();
        internal static ArrayList aRNList = new ArrayList();
        internal static string sAllLetters = "abcdefghijklmnopqrsturvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        internal static string sHaspStatus = "";
        internal static List<RepList> alRepList = new List<RepList>();
        /// <summary>
        /// Read once, when the class's static fields are initialized, and not refreshed afterwards.
        /// </summary>
        internal static string base_directory = System.AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Both form dictionaries are keyed by int: Add with a key already present throws
        /// ArgumentException, while the indexer replaces the existing entry.
        /// </summary>
        internal static Dictionary<int, FrmClipController> cClipform = new Dictionary<int, FrmClipController>();
        internal static Dictionary<int, frmRepChartController> cRepertForm = new Dictionary<int, frmRepChartController>();
        /// <summary>
        /// Three sizes in descending order: index 0 is the largest at 16 and index 2 the smallest
        /// at 12.
        /// </summary>
        internal static float[] nFontSize = new float[] { 16f, 14f, 12f };
        internal static string sSearchWords = "";
        internal static string sSearchExcWords = "";
        internal static string sSelectedRx = "";
        internal static string sSelectedSearch = "";
        /// <summary>
        /// Starts at 1, which the EMatMethod numbering maps to emByParagraph.
        /// </summary>
        internal static int nMMSrchPart = 1;
        internal static bool bLoading = true;
        internal static bool bNewfeatures = true;
        internal static List<int> aCPHL = new List<int>();
        internal static List<string> LPlainMMWords = new List<string>();
        internal static int NRxTVDisplayMode = 0;
        internal static string sListFile = "FileListmac.txt";
        internal static string sURL = "https://downloads.vendor.example/data/Mac/";
        /// <summary>
        /// Taken from the system temp path once, at static initialization, like base_directory.
        /// </summary>
        internal static string sTmpDir = System.IO.Path.GetTempPath();
        internal static List<int> nDefaultCB = new List<int>();
        internal static Nevron.Nov.Text.ENAlign nMMAlignment = Nevron.Nov.Text.ENAlign.Left;
    }
}
