// Stand-in for the Revit 2022 host API: TaskDialog and the dialog-showing event arguments. Written for this project;
// not the host's code. Plain stand-in: a task dialog prints its title, instruction and content to standard output
// and returns its default button (DefaultButton if set, else the first common button, else the first command link,
// else Close), unless a DialogBoxShowing handler overrides the result.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    public enum TaskDialogIcon { TaskDialogIconNone = 0, TaskDialogIconWarning = 1, TaskDialogIconError = 2, TaskDialogIconInformation = 3, TaskDialogIconShield = 4 }

    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    public partial class TaskDialog
    {
        internal static event EventHandler<DialogBoxShowingEventArgs> Showing;
        readonly List<(TaskDialogCommandLinkId Id, string Text)> links = new List<(TaskDialogCommandLinkId, string)>();

        public TaskDialog(string title) { Title = title; }
        public string Title { get; set; }
        public bool TitleAutoPrefix { get; set; } = true;
        public string MainInstruction { get; set; } = "";
        public string MainContent { get; set; } = "";
        public string ExpandedContent { get; set; } = "";
        public string FooterText { get; set; } = "";
        public TaskDialogIcon MainIcon { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) => AddCommandLink(id, mainContent, "");
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent, string supportingContent)
        {
            links.RemoveAll(l => l.Id == id);
            // supportingContent is dropped in this stub, whereas Revit shows it below the link's
            // main text.
            links.Add((id, mainContent));
        }

        public TaskDialogResult Show()
        {
            // The title is printed without the add-in name prefix that Revit adds when
            // TitleAutoPrefix is true. The expanded content, footer text and icon are not written
            // out at all, while Revit shows them in the dialog.
            Console.WriteLine("[TaskDialog] " + Title);
            foreach (var line in new[] { MainInstruction, MainContent }.Where(s => !string.IsNullOrEmpty(s))) Console.WriteLine(line);
            var args = new TaskDialogShowingEventArgs(MainInstruction);
            Showing?.Invoke(this, args);
            return args.Result is int r ? (TaskDialogResult)r : DefaultResult();
        }

        TaskDialogResult DefaultResult()
        {
            if (DefaultButton != TaskDialogResult.None) return DefaultButton;
            foreach (var (button, result) in new[] { (TaskDialogCommonButtons.Ok, TaskDialogResult.Ok), (TaskDialogCommonButtons.Yes, TaskDialogResult.Yes),
                         (TaskDialogCommonButtons.No, TaskDialogResult.No), (TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel),
                         (TaskDialogCommonButtons.Retry, TaskDialogResult.Retry), (TaskDialogCommonButtons.Close, TaskDialogResult.Close) })
                if (CommonButtons.HasFlag(button)) return result;
            return links.Count > 0 ? (TaskDialogResult)links.Min(l => (int)l.Id) : TaskDialogResult.Close;
        }

        public static TaskDialogResult Show(string title, string mainInstruction) => Show(title, mainInstruction, TaskDialogCommonButtons.Close);
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons) =>
            new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons }.Show();
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton) =>
            new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons, DefaultButton = defaultButton }.Show();
    }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class DialogBoxShowingEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        internal DialogBoxShowingEventArgs(string dialogId) { DialogId = dialogId; }
        internal int? Result { get; private set; }
        public string DialogId { get; }
        public bool OverrideResult(int resultCode) { Result = resultCode; return true; }
    }

    public partial class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        internal TaskDialogShowingEventArgs(string message) : base("TaskDialog") { Message = message; }
        public string Message { get; }
    }
}
