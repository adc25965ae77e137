/*
 * Holds one remedy entry read from the database and takes its display name from the remainder of
 * ICodeRem divided by 10000, looked up as a string key in ModDeclare.aRem. For example, ICodeRem
 * 30123 looks up "123", and in RCRemedy it gives a grade of 3. RemAlphaSorter orders remedies by
 * that name, and RCRemedy adds a count and grade tallies for a remedy.
 */
namespace GalroVex;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// each remedy is stored from the database just containing the number, which is a mixture of different stuff
/// </summary>
public class Remedy
{
    private int _iCodeRem;
    private int _iCodeSrc;
    private int _iAuNum;
    private int _iAuCt;
    private int _iLibNum;
    private int _iLibCt;
    private string _sRem;
    private bool _bHighlight;

    public int ICodeRem
    {
        get { return _iCodeRem; }
        set { _iCodeRem = value; }
    }
    public int ICodeSrc
    {
        get { return _iCodeSrc; }
        set { _iCodeSrc = value; }
    }
    public int IAuNum
    {
        get { return _iAuNum; }
        set { _iAuNum = value; }
        }
    public int IAuCt
    {
        get { return _iAuCt; }
        set { _iAuCt = value; }
        }
    public int ILibNum
    {
        get { return _iLibNum; }
        set { _iLibNum = value; }
        }
    public int ILibCt
    {
        get { return _iLibCt; }
        set { _iLibCt = value; }
        }
    public string SRem
    {
        get { return _sRem; }
        set { _sRem = value; }
        }
    public bool BHighLight
    {
        get { return _bHighlight; }
        set { _bHighlight = value; }
    }

    public Remedy()
    {
    }
     /// <summary>
     /// Copies the codes but looks the name up again in aRem instead of taking r.SRem, and always
     /// leaves the highlight off.
     /// </summary>
     public Remedy(Remedy r)
    {

            _iCodeRem = r.ICodeRem;
            _iCodeSrc = r.ICodeSrc;
            _iAuNum= r.IAuNum;
            _iAuCt= r.IAuCt;
            _iLibNum = r.ILibNum;
            _iLibCt= r.ILibCt;
            if (ModDeclare.aRem.ContainsKey((r.ICodeRem % 10000).ToString()))
                _sRem = ModDeclare.aRem[(r.ICodeRem % 10000).ToString()];
            else
                _sRem = "";
        _bHighlight = false;
    }

    public Remedy(int iCodeRem, int iCodeSrc)
    {
        _iCodeRem = iCodeRem;
        _iCodeSrc = iCodeSrc;
        if (ModDeclare.aRem.ContainsKey((iCodeRem % 10000).ToString()))
            _sRem = ModDeclare.aRem[(iCodeRem % 10000).ToString()];
        else
            _sRem = "";
        _bHighlight = false;

    }
    /// <summary>
    /// Takes the name as given, with no lookup.
    /// </summary>
    public Remedy(int iCodeRem, int iCodeSrc, string sRem)
    {
        _iCodeRem = iCodeRem;
        _iCodeSrc = iCodeSrc;
        _sRem = sRem;
        _bHighlight = false;
    }

    /// <summary>
    /// Uses the same aRem lookup. When it misses, the name falls back to the user remedy whose
    /// nRemNo equals the reduced code; ModUser.aURem is read first if it is null. The name stays
    /// empty if no user remedy matches.
    /// </summary>
    public Remedy(int iCodeRem, int iCodeSrc, int iAuNum, int iAuCt, int iLibNum, int iLibCt)
    {
        _iCodeRem = iCodeRem;
        _iCodeSrc = iCodeSrc;
        _iAuNum = iAuNum;
        _iAuCt = iAuCt;
        _iLibNum = iLibNum;
        _iLibCt = iLibCt;
        if (ModDeclare.aRem.ContainsKey((iCodeRem % 10000).ToString()))
            _sRem = ModDeclare.aRem[(iCodeRem % 10000).ToString()];
        else
        {
            _sRem = "";
            if (ModUser.aURem == null)
                ModUser.ReadUserRemedies();
            if (ModUser.aURem != null)
            {
                foreach (var rem in ModUser.aURem)
                {
                    if (rem.nRemNo == iCodeRem % 10000)
                    {
                        _sRem = rem.sAbb;
                        SRem = rem.sAbb;
                        break;
                    }
                }
            }
        }
           
        _bHighlight = false;
    }
}

/// <summary>
/// This is the class for sorting remedies alphabetically
/// </summary>
class RemAlphaSorter : IComparer<Remedy>
{
    /// <summary>
    /// Culture-aware, case-insensitive order on SRem; string.Compare ranks a null name before any
    /// other.
    /// </summary>
    public int Compare(Remedy x, Remedy y)
    {
        string xs = x.SRem;
        string ys = y.SRem;
        return (string.Compare(xs, ys, StringComparison.CurrentCultureIgnoreCase));
    }
}

public class RCRemedy : Remedy
{

    private int _Count;
    private int _sumGrade;
    private nfloat _maxgrade;
    private int _pol;
    private bool _bContra;

    public int Count
    {
        get { return _Count; }
        set { _Count = value; }
    }

    public int SumGrade
    {
        get { return _sumGrade; }
        set { _sumGrade = value; }
    }

    public nfloat Maxgrade
    {
        get { return _maxgrade; }
        set { _maxgrade = value; }
    }

    public int Pol
    {
        get { return _pol; }
        set { _pol = value; }
    }

    public bool BContra
    {
        get { return _bContra; }
        set { _bContra = value; }
    }
    public RCRemedy()
    {
    }
    /// <summary>
    /// Copies every field, including SRem as stored. SumGrade and Maxgrade are set to ICodeRem /
    /// 10000 by integer division (30123 gives 3), and Count goes from 0 to 1.
    /// </summary>
    public RCRemedy(Remedy rx)
    {
        ICodeRem = rx.ICodeRem;
        ICodeSrc = rx.ICodeSrc;
        IAuNum = rx.IAuNum;
        IAuCt = rx.IAuCt;
        ILibNum = rx.ILibNum;
        ILibCt= rx.ILibCt;
        SRem = rx.SRem;

        SumGrade = ICodeRem / 10000;
        Maxgrade = ICodeRem / 10000;
        Count++;
        BContra = false;
    }
}
