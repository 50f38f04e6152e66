/*
 * An immutable discipline record: two identifiers, Russian and English names, a WPF colour and a
 * tab identifier, all set once by the constructor and exposed as read-only properties.
 */
using Autodesk.Revit.DB;
using System;
using System.Drawing;

namespace Quavevia.Revit.DB
{
    public class McDisciplineItem
    {
        public String ID { get; }
        public String GostId { get; }
        public String Name_RUS { get; }
        public string Name_ENU{ get; }
        public String TabId { get; }
        public System.Windows.Media.Color Color { get; }

        public McDisciplineItem(String Id, String gostId, String name_ru, string name_en, System.Windows.Media.Color color, String tabId)
        {
            this.ID = Id;
            this.GostId = gostId;
            this.Name_RUS = name_ru;
            this.Name_ENU = name_en;
            this.Color = color;
            this.TabId = tabId;
        }
    }
}
