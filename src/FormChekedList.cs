/*
 * A dialog that lists texts with check boxes: the caller gives the title, the button's text, the
 * items, whether several may be checked, and the items checked at the start. ShowDialog answers true
 * when the button closed it; LST_CHECKED then holds the checked items in list order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Quavevia.Revit.UI.Forms
{
    public class FormChekedList : Form
    {
        readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public List<string> LST_CHECKED { get; private set; } = new List<string>();

        public FormChekedList(string title, string button, List<string> items, bool multiSelect, List<string> checkedItems)
        {
            Text = title;
            StartPosition = FormStartPosition.CenterScreen;
            foreach (var item in items) list.Items.Add(item, checkedItems.Contains(item));
            if (!multiSelect)
                list.ItemCheck += (s, e) =>
                {
                    if (e.NewValue == CheckState.Checked)
                        foreach (int i in list.CheckedIndices.Cast<int>().Where(i => i != e.Index).ToList()) list.SetItemChecked(i, false);
                };
            var ok = new Button { Text = button, Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            AcceptButton = ok;
            Controls.Add(list);
            Controls.Add(ok);
        }

        public new bool? ShowDialog()
        {
            var result = base.ShowDialog() == DialogResult.OK;
            LST_CHECKED = list.CheckedItems.Cast<string>().ToList();
            return result;
        }
    }
}
