/*
 * Plain settable font description: face name, colour, size as a whole number, and bold, italic,
 * underline and strike-through flags, with no logic of its own.
 */
using System;

namespace Quavevia.Revit.DB;

/// <summary>
/// Font 
/// </summary>
/// <remarks>06.06.2024</remarks>
public class McFont
{
    #region Properties
    /// <summary>
    /// Наименование шрифта
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// A System.Drawing colour, unlike the System.Windows.Media colours used by disciplines and
    /// buttons.
    /// </summary>
    public System.Drawing.Color Color { get; set; }
    /// <summary>
    /// Полужирное начертание
    /// </summary>
    public Boolean Bold { get; set; }
    public Int32 Size { get; set; }
    /// <summary>
    /// Подчеркнутое написание текста
    /// </summary>
    public Boolean Underline { get; set; }
    /// <summary>
    /// Курсивное начертание текста
    /// </summary>
    public Boolean Italic { get; set; }
    /// <summary>
    /// Текст, перечеркнутый линией
    /// </summary>
    public Boolean StrikeThrough { get; set; }
    #endregion
}
