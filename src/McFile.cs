/*
 * Shows Windows Forms open and save dialogs limited to one McFileExt kind and returns the chosen
 * path, or an empty string when the user does not confirm. GetExt supplies the "
 * (pattern)|pattern" tail that both dialogs append to a localized caption.
 */
using System.Windows.Forms;

namespace Quavevia.Revit.DB
{
    public class McFile
    {
        private static string GetExt(McFileExt opt)
        {
            // Each tail puts the pattern in parentheses for the visible label and repeats it after
            // '|' as the pattern the dialog matches. Enum values with no branch get an empty tail.
            string ext = "";
            if (opt == McFileExt.Excel)
            {
                ext = " (*.xls;*.xlsx)|*.xls;*.xlsx";
            }
            else if (opt == McFileExt.Html)
            {
                ext = " (*.html)|*.html";
            }
            else if (opt == McFileExt.Revit)
            {
                ext = " (*.rvt)|*.rvt";
            }
            else if (opt == McFileExt.Text)
            {
                ext = " (*.txt)|*.txt";
            }
            else if (opt == McFileExt.Json)
            {
                ext = " (*.json)|*.json";
            }

            return ext;
        }

        public static string OpenFileDialog(McFileExt FileOptions)
        {
            string extension = GetExt(FileOptions);
            OpenFileDialog dlg = new OpenFileDialog();
            // The enum name, such as "Excel", is formatted into the localized caption. The tail
            // then completes the description|pattern pair, for example caption + "
            // (*.xls;*.xlsx)|*.xls;*.xlsx".
            dlg.Filter = string.Format(McLanguage.Get(ResLSelections.Выбор_файла), FileOptions.ToString()) + extension;
            var dialog_result = dlg.ShowDialog();
            string path = "";
            if (dialog_result == DialogResult.OK)
            {
                path = dlg.FileName;
            }
            // FileName is read before the dialog is disposed.
            dlg.Dispose();
            if (path == "")
            {
                return "";
            }
            return path;
        }

        public static string SaveFileDialog(McFileExt FileOptions)
        {
            string extension = GetExt(FileOptions);
            SaveFileDialog dlg = new SaveFileDialog();
            // Builds the same caption-plus-tail filter as the open dialog.
            dlg.Filter = string.Format(McLanguage.Get(ResLSelections.Выбор_файла), FileOptions.ToString()) + extension;
            var dialog_result = dlg.ShowDialog();
            string path = "";
            if (dialog_result == DialogResult.OK)
            {
                path = dlg.FileName;
            }
            dlg.Dispose();
            if (path == "")
            {
                return "";
            }
            return path;
        }
    }
}
