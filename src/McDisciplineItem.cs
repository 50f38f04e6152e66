/*
 * Immutable record of one design discipline: database id, standard id, Russian and English names,
 * a WPF colour and the id of its tab group, all fixed by the constructor and exposed through
 * read-only properties.
 */
using System.Windows.Media;

namespace Quavevia.Revit.DB;

#region McDisciplineItem
/// <summary>
/// Дисциплина
/// </summary>
/// <remarks>5. 09.2019</remarks>
public class McDisciplineItem
{
    #region Fields
    private readonly string id;
    private readonly string name_RU;
    private readonly string name_EN;
    private readonly string tabId;
    private readonly string gostId;
    #endregion
    #region Properties
    /// <summary>
    /// id в БД
    /// </summary>
    public string ID => id;
    /// <summary>
    /// id из Гост-стандарта
    /// </summary>
    public string GostId => gostId;
    /// <summary>
    /// имя на русском
    /// </summary>
    public string Name_RUS => name_RU;
    /// <summary>
    /// имя на англисйком
    /// </summary>
    public string Name_ENU => name_EN;
    /// <summary>
    /// id группы вкладок
    /// </summary>
    public string TabId => tabId;
    private readonly Color color;
    public Color Color => color;
    #endregion
    #region Ctor
    /// <summary>
    /// конструктор дисциплины
    /// </summary>
    /// <param name="Id">id дисциплины</param>
    /// <param name="gostId">Id из Гост-стандарта</param>
    /// <param name="name_ru">Имя дисциплины на русском</param>
    /// <param name="name_en">Имя дисциплины на английском</param>
    /// <param name="color">Цвет дисциплины</param>
    /// <param name="tabId">id группы вкладок</param>
    public McDisciplineItem(string Id, string gostId, string name_ru, string name_en, Color color, string tabId)
    {
        // The parameter gostId shadows the field, so it is trimmed in place first and the field is
        // then written through this.gostId; for example " X1 " is stored as "X1". The other
        // strings are stored untrimmed and may be null.
        gostId = gostId?.Trim();
        this.id = Id;
        // A null standard id is stored as an empty string, so GostId never returns null.
        this.gostId = gostId ?? "";
        this.name_RU = name_ru;
        this.name_EN = name_en;
        this.color = color;
        this.tabId = tabId;
    }
    #endregion
}
#endregion
