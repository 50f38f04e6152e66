// Stand-in for the Revit 2022 host API: Transaction, SubTransaction and TransactionGroup over the document's
// undo log. A commit runs the failure preprocessor and the updaters (hooks filled in by their areas).
// Written for this project; not the host's code.
using System;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3, Pending = 4, Error = 5, Proceed = 6 }

public partial class Transaction : IDisposable
{
    readonly Document doc;
    int mark;
    TransactionStatus status = TransactionStatus.Uninitialized;
    FailureHandlingOptions options = new FailureHandlingOptions();

    public Transaction(Document document) : this(document, "Transaction") { }
    public Transaction(Document document, string name) { doc = document; Name = name; }
    string Name { get; set; }
    public string GetName() => Name;
    public void SetName(string name) => Name = name;
    public bool IsValidObject => true;

    public TransactionStatus Start()
    {
        if (doc.openTransaction != null) throw new InvalidOperationException("Another transaction is open.");
        doc.openTransaction = this;
        mark = doc.undoLog.Count;
        if (doc.openGroup == null) { doc.added.Clear(); doc.modified.Clear(); doc.removed.Clear(); }
        return status = TransactionStatus.Started;
    }
    public TransactionStatus Start(string name) { Name = name; return Start(); }

    public TransactionStatus Commit()
    {
        if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
        ProcessFailures(options);
        if (status == TransactionStatus.RolledBack) return status;
        RunUpdaters(doc);
        doc.openTransaction = null;
        if (doc.openGroup == null) doc.undoLog.Clear();
        return status = TransactionStatus.Committed;
    }

    public TransactionStatus RollBack()
    {
        if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
        doc.UndoTo(mark);
        doc.openTransaction = null;
        return status = TransactionStatus.RolledBack;
    }

    public TransactionStatus GetStatus() => status;
    public bool HasStarted() => status != TransactionStatus.Uninitialized;
    public bool HasEnded() => status is TransactionStatus.Committed or TransactionStatus.RolledBack;
    public FailureHandlingOptions GetFailureHandlingOptions() => options;
    public void SetFailureHandlingOptions(FailureHandlingOptions o) => options = o;
    public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }

    partial void ProcessFailures(FailureHandlingOptions options);
    partial void RunUpdaters(Document document);
}

public partial class FailureHandlingOptions
{
    internal IFailuresPreprocessor Preprocessor { get; private set; }
    public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
    public IFailuresPreprocessor GetFailuresPreprocessor() => Preprocessor;
    public FailureHandlingOptions SetClearAfterRollback(bool clear) { ClearAfterRollback = clear; return this; }
    public bool ClearAfterRollback { get; private set; }
    /// <summary>
    /// Both of these setters ignore their argument and only return the options unchanged. In Revit
    /// they change how failures and warnings are shown to the user.
    /// </summary>
    public FailureHandlingOptions SetForcedModalHandling(bool modal) => this;
    public FailureHandlingOptions SetDelayedMiniWarnings(bool delayed) => this;
}

public partial interface IFailuresPreprocessor
{
    FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
}

public enum FailureProcessingResult { Continue = 0, ProceedWithCommit = 1, WaitForUserInput = 2, ProceedWithRollBack = 3 }

public partial class SubTransaction : IDisposable
{
    readonly Document doc;
    int mark;
    TransactionStatus status = TransactionStatus.Uninitialized;
    public SubTransaction(Document document) { doc = document; }
    public TransactionStatus Start()
    {
        if (doc.openTransaction == null) throw new InvalidOperationException("A sub-transaction needs an open transaction.");
        mark = doc.undoLog.Count;
        return status = TransactionStatus.Started;
    }
    public TransactionStatus Commit() => status = TransactionStatus.Committed;
    public TransactionStatus RollBack() { doc.UndoTo(mark); return status = TransactionStatus.RolledBack; }
    public TransactionStatus GetStatus() => status;
    public bool HasStarted() => status != TransactionStatus.Uninitialized;
    public bool HasEnded() => status is TransactionStatus.Committed or TransactionStatus.RolledBack;
    public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
}

public partial class TransactionGroup : IDisposable
{
    readonly Document doc;
    TransactionStatus status = TransactionStatus.Uninitialized;
    public TransactionGroup(Document document) : this(document, "Group") { }
    /// <summary>
    /// The name is discarded here, and both Start overloads behave the same. Revit keeps the
    /// group's name.
    /// </summary>
    public TransactionGroup(Document document, string name) { doc = document; }
    public TransactionStatus Start()
    {
        doc.openGroup = this;
        doc.added.Clear(); doc.modified.Clear(); doc.removed.Clear();
        return status = TransactionStatus.Started;
    }
    public TransactionStatus Start(string name) => Start();
    public TransactionStatus Commit() { doc.openGroup = null; doc.undoLog.Clear(); return status = TransactionStatus.Committed; }
    public TransactionStatus Assimilate() => Commit();
    public TransactionStatus RollBack() { doc.UndoTo(0); doc.openGroup = null; return status = TransactionStatus.RolledBack; }
    public TransactionStatus GetStatus() => status;
    public bool HasStarted() => status != TransactionStatus.Uninitialized;
    public bool HasEnded() => status is TransactionStatus.Committed or TransactionStatus.RolledBack;
    public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
}

public partial class Document
{
    internal TransactionGroup openGroup;
    internal void UndoTo(int mark)
    {
        for (int i = undoLog.Count - 1; i >= mark; i--) undoLog[i]();
        undoLog.RemoveRange(mark, undoLog.Count - mark);
    }
}
