// Stand-in for the Revit 2022 host API: failures (definitions, posted messages, the accessor a failures
// preprocessor sees) and their handling when a transaction commits. Written for this project; not the host's code.
// Plain stand-in: there is no failure dialog. Warnings left over are dropped; an error that is not resolved (or a
// preprocessor asking for it) rolls the transaction back. An error's default resolution just clears it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum FailureSeverity { None = 0, Warning = 1, Error = 2, DocumentCorruption = 3 }

public partial class FailureDefinitionId
{
    public FailureDefinitionId(Guid guid) { Guid = guid; }
    public Guid Guid { get; }
    public override bool Equals(object obj) => obj is FailureDefinitionId f && f.Guid == Guid;
    public override int GetHashCode() => Guid.GetHashCode();
}

public partial class FailureDefinition
{
    internal static readonly Dictionary<FailureDefinitionId, FailureDefinition> registry = new Dictionary<FailureDefinitionId, FailureDefinition>();
    FailureDefinition(FailureDefinitionId id, FailureSeverity severity, string text) { Id = id; Severity = severity; Text = text; }
    FailureDefinitionId Id { get; }
    FailureSeverity Severity { get; }
    string Text { get; }
    public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
    {
        // Registration is accepted at any time in this stub, whereas Revit takes new failure
        // definitions only while an application is starting up.
        if (registry.ContainsKey(id)) throw new ArgumentException("A failure definition with this id is already registered.");
        return registry[id] = new FailureDefinition(id, severity, messageString);
    }
    public FailureDefinitionId GetId() => Id;
    public FailureSeverity GetSeverity() => Severity;
    public string GetDescriptionText() => Text;
}

public partial class FailureMessage
{
    public FailureMessage(FailureDefinitionId id)
    {
        Definition = FailureDefinition.registry.TryGetValue(id, out var d) ? d : throw new ArgumentException("The failure definition id is not registered.");
    }
    internal FailureDefinition Definition { get; }
    internal Transaction Transaction { get; set; }
    public FailureDefinitionId GetFailureDefinitionId() => Definition.GetId();
    public FailureSeverity GetSeverity() => Definition.GetSeverity();
    public string GetDescriptionText() => Definition.GetDescriptionText();
}

public partial class FailureMessageKey
{
    internal FailureMessageKey(int key) { Key = key; }
    internal int Key { get; }
}

public partial class FailureMessageAccessor
{
    internal FailureMessageAccessor(FailureMessage message) { Message = message; }
    internal FailureMessage Message { get; }
    public FailureSeverity GetSeverity() => Message.GetSeverity();
    public string GetDescriptionText() => Message.GetDescriptionText();
    public FailureDefinitionId GetFailureDefinitionId() => Message.GetFailureDefinitionId();
    /// <summary>
    /// Every error reports resolutions in this stub, whatever its definition declares, whereas in
    /// Revit a message has resolutions only when resolution types were added to its definition.
    /// </summary>
    public bool HasResolutions() => GetSeverity() == FailureSeverity.Error;
}

public partial class FailuresAccessor
{
    readonly Document doc;
    readonly string transactionName;
    internal readonly List<FailureMessageAccessor> remaining;
    internal FailuresAccessor(Document document, string name, IEnumerable<FailureMessage> messages)
    {
        doc = document;
        transactionName = name;
        remaining = messages.Select(m => new FailureMessageAccessor(m)).ToList();
    }
    public Document GetDocument() => doc;
    public string GetTransactionName() => transactionName;
    public IList<FailureMessageAccessor> GetFailureMessages() => remaining.ToList();
    public IList<FailureMessageAccessor> GetFailureMessages(FailureSeverity severity) => remaining.Where(f => f.GetSeverity() == severity).ToList();
    public FailureSeverity GetSeverity() => remaining.Count == 0 ? FailureSeverity.None : remaining.Max(f => f.GetSeverity());
    public void DeleteWarning(FailureMessageAccessor failure)
    {
        if (failure.GetSeverity() != FailureSeverity.Warning) throw new ArgumentException("The failure is not a warning.");
        remaining.Remove(failure);
    }
    public void DeleteAllWarnings() => remaining.RemoveAll(f => f.GetSeverity() == FailureSeverity.Warning);
    public void ResolveFailure(FailureMessageAccessor failure)
    {
        if (!failure.HasResolutions()) throw new ArgumentException("The failure has no resolution.");
        remaining.Remove(failure);
    }
}

public partial class Document
{
    internal readonly List<FailureMessage> failures = new List<FailureMessage>();
    public FailureMessageKey PostFailure(FailureMessage failure)
    {
        if (openTransaction == null) throw new InvalidOperationException("The document is not modifiable: no transaction is open.");
        failure.Transaction = openTransaction;
        failures.Add(failure);
        return new FailureMessageKey(failures.Count);
    }
}

public partial class Transaction
{
    partial void ProcessFailures(FailureHandlingOptions options)
    {
        var posted = doc.failures.Where(f => f.Transaction == this).ToList();
        doc.failures.Clear();
        if (posted.Count == 0) return;
        var accessor = new FailuresAccessor(doc, Name, posted);
        var result = options.Preprocessor?.PreprocessFailures(accessor) ?? FailureProcessingResult.Continue;
        // Every preprocessor result other than ProceedWithRollBack is handled like Continue here,
        // whereas in Revit ProceedWithCommit makes failure processing run again.
        if (result == FailureProcessingResult.ProceedWithRollBack || accessor.GetSeverity() >= FailureSeverity.Error) RollBack();
    }
}
