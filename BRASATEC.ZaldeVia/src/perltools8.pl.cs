/*
 * Exposes a Perl package object, held in one shared Perl interpreter, as .NET methods that each
 * return a string. `__perl` builds the interpreter once, and the `Perltools` static constructor
 * prepares the package's constructor sub and `DESTROY` hook. Each instance creates a Perl-side
 * object and keeps it in `__SeLF`, held by a `GCHandle`. Every public method checks `__SeLF`,
 * locks the interpreter and pushes a mark, the method name, `__SeLF`, the wrapper and its
 * arguments in order, then calls `PerlNET::callm` and converts the result to a string. `Dispose`
 * runs the Perl `DESTROY`, then releases the handle and sets `__SeLF` to null, so later calls
 * throw `ObjectDisposedException`.
 */
using System;
using System.Runtime.InteropServices;
using PerlRuntime;

class __perl
{
    /// <summary>
    /// Shared by every `Perltools` instance; all calls below lock on it, so only one push-and-call
    /// sequence uses the interpreter at a time.
    /// </summary>
    public static Interpreter Interp;
    static __perl() {
        // `Interp` is passed by `ref` so the `Interpreter` constructor can assign it before any
        // caller reads it.
        new Interpreter(ref Interp, null, false);
    }
}

namespace BRASATEC.ZaldeVia {

/// <summary>Represents a Perl package, with an equivalent
///  API in .Net.
/// </summary>
public class Perltools: IDisposable
{
    /// <summary>
    /// The Perl object for this instance; null once disposed, and every public method checks it
    /// first.
    /// </summary>
    internal SV __SeLF;
    internal GCHandle __sElf;
    /// <summary>
    /// Created with `trackResurrection` true and handed to `newobj` in the constructor.
    /// </summary>
    private WeakReference __WeAK;
    /// <summary>Specifies that the package overrides Dispose()
    ///  to manage the life of the corresponding Perl object.
    ///  </summary>
    static Perltools () {
        // Defines an empty constructor sub only when none exists, so the constructor's `callvoid`
        // always has a target.
        __perl.Interp.eval ("*BRASATEC::ZaldeVia::Perltools::Perltools = sub {}"
            + " unless defined &BRASATEC::ZaldeVia::Perltools::Perltools");
        // Routes the `DESTROY` called from `Dispose(bool)` to `PerlNET::_DISPOSE`.
        __perl.Interp.eval ("*BRASATEC::ZaldeVia::Perltools::DESTROY" 
            + " = \\&PerlNET::_DISPOSE");
    }

    public void Dispose ()
    {
        Dispose (true);
        // Cleanup has already run, so the finalizer is skipped.
        GC.SuppressFinalize (this);
    }

    ~Perltools ()
    {
        // Passes false, which reaches Perl `DESTROY` as its flag argument.
        Dispose (false);
    }

    /// <summary>
    /// Repeated calls do nothing, because the first successful pass sets `__SeLF` to null.
    /// </summary>
    public virtual void Dispose (bool disposing)
    {Exception __t = null;
        lock (__perl.Interp) {
            try {
                // A dead interpreter or an already released object skips all cleanup.
                if (__perl.Interp.IsAlive && (object)__SeLF != null) {
                    __perl.Interp.pushmark ();
                    __perl.Interp.pushobj (__SeLF);
                    __perl.Interp.pushobj (disposing);
                    // The mark, object and flag pushed above become `DESTROY`'s arguments; a Perl
                    // error comes back in `__t`, not as a thrown exception.
                    __perl.Interp.callvoid (true, "DESTROY", out __t);
                    // The call comes first because it needs `__SeLF`, and only then are the value
                    // and its handle released.
                    __SeLF.Dispose ();
                    __sElf.Free ();
                    __SeLF = null;
                }
            } catch {
            }
        }
        // The Perl error is rethrown only after the lock is released; exceptions from the runtime
        // calls themselves are swallowed by the empty catch.
        if (__t != null) {throw __t;}
    }

    /// <summary>Constructor for the Perl package.
    ///  </summary>
    public Perltools ()
    {Exception __t;
        lock (__perl.Interp) {
            __perl.Interp.pushmark ();
            // Created before `newobj` because it is one of its arguments.
            __WeAK = new WeakReference (this, true);
            __SeLF = __perl.Interp.newobj ("BRASATEC::ZaldeVia::Perltools", __WeAK, false);
            __sElf = GCHandle.Alloc (__SeLF);
            __perl.Interp.pushobj (this);
            // Runs the Perl constructor with the wrapper as its argument; on error the exception
            // leaves the constructor and the lock is released.
            __perl.Interp.callvoid (false, "BRASATEC::ZaldeVia::Perltools::Perltools", out __t);
            if (__t != null) {throw __t;}
        }
    }

    /// <summary>
    /// Preview, seven values follow the mark: name, `__SeLF`, wrapper and four arguments in
    /// parameter order.
    /// </summary>
    public string Preview (string strStudyName, string strQSTPath, int intPreview, int intPageNum)
    {Exception __t;SV __RetObj;
        // A zero `Address` counts as disposed, like a null `__SeLF`.
        if ((object)__SeLF == null || __SeLF.Address == 0) { throw new ObjectDisposedException ("Preview"); }
        lock (__perl.Interp) {
            __perl.Interp.pushmark ();
            __perl.Interp.pushstr ("Preview");
            __perl.Interp.pushobj (__SeLF);
            __perl.Interp.pushobj (this);
            __perl.Interp.pushobj (strStudyName);
            __perl.Interp.pushobj (strQSTPath);
            __perl.Interp.pushobj (intPreview);
            __perl.Interp.pushobj (intPageNum);
            // `callm` gets the method name as its first argument and returns the result as an
            // `SV`.
            __RetObj = __perl.Interp.callobj (false, "PerlNET::callm", out __t);
            try {
                if (__t != null) {throw __t;}
                return (string)SV.ToString (__RetObj);
            } finally {
                // Runs whether the error was thrown or a string returned, so the result `SV` is
                // always disposed.
                if (__RetObj != null) { __RetObj.Dispose (); }
            }
        }
    }

    /// <summary>
    /// Same call sequence as `Preview`; four values follow the mark.
    /// </summary>
    public string Convert (string strQSTPath)
    {Exception __t;SV __RetObj;
        if ((object)__SeLF == null || __SeLF.Address == 0) { throw new ObjectDisposedException ("Convert"); }
        lock (__perl.Interp) {
            __perl.Interp.pushmark ();
            __perl.Interp.pushstr ("Convert");
            __perl.Interp.pushobj (__SeLF);
            __perl.Interp.pushobj (this);
            __perl.Interp.pushobj (strQSTPath);
            __RetObj = __perl.Interp.callobj (false, "PerlNET::callm", out __t);
            try {
                if (__t != null) {throw __t;}
                return (string)SV.ToString (__RetObj);
            } finally {
                if (__RetObj != null) { __RetObj.Dispose (); }
            }
        }
    }

    /// <summary>
    /// Same call sequence; the converted Perl result is returned as is, with no parsing into a
    /// bool.
    /// </summary>
    public string CanConvert (string strQSTPath)
    {Exception __t;SV __RetObj;
        if ((object)__SeLF == null || __SeLF.Address == 0) { throw new ObjectDisposedException ("CanConvert"); }
        lock (__perl.Interp) {
            __perl.Interp.pushmark ();
            __perl.Interp.pushstr ("CanConvert");
            __perl.Interp.pushobj (__SeLF);
            __perl.Interp.pushobj (this);
            __perl.Interp.pushobj (strQSTPath);
            __RetObj = __perl.Interp.callobj (false, "PerlNET::callm", out __t);
            try {
                if (__t != null) {throw __t;}
                return (string)SV.ToString (__RetObj);
            } finally {
                if (__RetObj != null) { __RetObj.Dispose (); }
            }
        }
    }

    /// <summary>
    /// Same sequence with one argument after the name, object and wrapper.
    /// </summary>
    public string StripHtml (string strText)
    {Exception __t;SV __RetObj;
        if ((object)__SeLF == null || __SeLF.Address == 0) { throw new ObjectDisposedException ("StripHtml"); }
        lock (__perl.Interp) {
            __perl.Interp.pushmark ();
            __perl.Interp.pushstr ("StripHtml");
            __perl.Interp.pushobj (__SeLF);
            __perl.Interp.pushobj (this);
            __perl.Interp.pushobj (strText);
            __RetObj = __perl.Interp.callobj (false, "PerlNET::callm", out __t);
            try {
                if (__t != null) {throw __t;}
                return (string)SV.ToString (__RetObj);
            } finally {
                if (__RetObj != null) { __RetObj.Dispose (); }
            }
        }
    }

    /// <summary>
    /// Nine values follow the mark; the three bools are pushed between the two path strings and the
    /// graphics folder name.
    /// </summary>
    public string StudyToHTML (string strStudyName, string strQstPath, bool blnShowQuestionNames, bool blnShowVariableNames, bool blnForHTML, string strGraphicsFolderName)
    {Exception __t;SV __RetObj;
        if ((object)__SeLF == null || __SeLF.Address == 0) { throw new ObjectDisposedException ("StudyToHTML"); }
        lock (__perl.Interp) {
            __perl.Interp.pushmark ();
            __perl.Interp.pushstr ("StudyToHTML");
            __perl.Interp.pushobj (__SeLF);
            __perl.Interp.pushobj (this);
            __perl.Interp.pushobj (strStudyName);
            __perl.Interp.pushobj (strQstPath);
            __perl.Interp.pushobj (blnShowQuestionNames);
            __perl.Interp.pushobj (blnShowVariableNames);
            __perl.Interp.pushobj (blnForHTML);
            __perl.Interp.pushobj (strGraphicsFolderName);
            __RetObj = __perl.Interp.callobj (false, "PerlNET::callm", out __t);
            try {
                if (__t != null) {throw __t;}
                return (string)SV.ToString (__RetObj);
            } finally {
                if (__RetObj != null) { __RetObj.Dispose (); }
            }
        }
    }

    /// <summary>
    /// Ten values follow the mark; the `Random` and dictionary are pushed with the same `pushobj`
    /// call as the strings, in parameter order.
    /// </summary>
    public string GetDataGeneratorLogicValue (string xml, Random random, string fieldname, int respnumber, int pagenumber, System.Collections.IDictionary submittedAnswers, string logic)
    {Exception __t;SV __RetObj;
        if ((object)__SeLF == null || __SeLF.Address == 0) { throw new ObjectDisposedException ("GetDataGeneratorLogicValue"); }
        lock (__perl.Interp) {
            __perl.Interp.pushmark ();
            __perl.Interp.pushstr ("GetDataGeneratorLogicValue");
            __perl.Interp.pushobj (__SeLF);
            __perl.Interp.pushobj (this);
            __perl.Interp.pushobj (xml);
            __perl.Interp.pushobj (random);
            __perl.Interp.pushobj (fieldname);
            __perl.Interp.pushobj (respnumber);
            __perl.Interp.pushobj (pagenumber);
            __perl.Interp.pushobj (submittedAnswers);
            __perl.Interp.pushobj (logic);
            __RetObj = __perl.Interp.callobj (false, "PerlNET::callm", out __t);
            try {
                if (__t != null) {throw __t;}
                return (string)SV.ToString (__RetObj);
            } finally {
                if (__RetObj != null) { __RetObj.Dispose (); }
            }
        }
    }
}
}
