/*
 * Describes one ribbon button: its category as text and as the matching BuiltInCategory, display
 * name, command type string, discipline and a background brush built from the discipline's colour.
 * Buttons come either from code or from stored definition lines in
 * Storage.QuaveviaApiModel.Data_buttons. Two of the code constructors also register the button on
 * a ribbon tab and panel at once. GetButtons parses the stored lines one per button without
 * registering anything. Every construction path resolves the category by name and derives the
 * brush last, once the discipline is known.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
using System;

namespace Quavevia.Revit.DB;

public class McRevitButton
{
    #region Fields
    /// <summary>
    /// The category text exactly as supplied; builtInCategory holds the enum resolved from it, and
    /// the two disagree when the text names no enum value.
    /// </summary>
    private string bic;
    private Autodesk.Revit.DB.BuiltInCategory builtInCategory;
    private Brush backColor;
    private ImageSource largeImage;
    private ImageSource image;
    private string name;
    private McDiscipline discipline;
    private string type;
    #endregion
    #region Properties
    /// <summary>
    /// Категория
    /// </summary>
    /// <remarks>11. 09.2019 // 26.09.2019</remarks>
    public string BuiltInCategoryString
    {
        get { return bic; }
        set { bic = value; }
    }
    public Autodesk.Revit.DB.BuiltInCategory BuiltInCategory
    {
        get { return builtInCategory; }
        set { builtInCategory = value; }
    }
    /// <summary>
    /// Цвет фона кнопки
    /// </summary>
    /// <remarks>11. 09.2019</remarks>
    public Brush BackColor
    {
        get { return backColor; }
        set { backColor = value; }
    }
    /// <summary>
    /// Большая иконка
    /// </summary>
    /// <remarks>11. 09.2019</remarks>
    public ImageSource LargeImage
    {
        get { return largeImage; }
        set { largeImage = value; }
    }
    /// <summary>
    /// Малая иконка
    /// </summary>
    /// <remarks>11. 09.2019</remarks>
    public ImageSource Image
    {
        get { return image; }
        set { image = value; }
    }
    /// <summary>
    /// Название кнопки
    /// </summary>
    /// <remarks>11. 09.2019</remarks>
    public string Name
    {
        get { return name; }
        set { name = value; }
    }
    /// <summary>
    /// Дисциплина
    /// </summary>
    /// <remarks>11. 09.2019</remarks>
    public McDiscipline Discipline
    {
        get { return discipline; }
        set { discipline = value; }
    }
    /// <summary>
    /// Тип куда входит кнопка
    /// </summary>
    /// <remarks>11. 09.2019</remarks>
    public string Type
    {
        get { return type; }
        set { type = value; }
    }
    #endregion
    #region Ctor
    /// <summary>
    /// CTOR из кода
    /// </summary>
    /// <param name="_Bic">bic кнопки в виде строки</param>
    /// <param name="_Tab">Имя вкладки</param>
    /// <param name="_Panel">Имя панели</param>
    /// <param name="_Num">номер кнопки на панели</param>
    /// <param name="_Sub_Num">подномер кнопки на панели</param>
    /// <param name="_Type">Тип выполнения задачи</param>
    /// <param name="_Discipline">Дисциплина кнопки</param>
    /// <remarks>5. 09.2019</remarks>
    public McRevitButton(string _Bic, string _Tab, string _Panel,
        int _Num, int _Sub_Num, Type _Type, McDiscipline _Discipline)
    {
        bic = _Bic;

        var bic_c = (Autodesk.Revit.DB.BuiltInCategory[])System.Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInCategory));

        // если упарвляющая штука
        var module_names = _Discipline?.Dll_path;
        if (module_names == "")
            bic = "OST_Generic_Annotation";

        // Linear scan over all enum values, comparing each value's name with _Bic
        // case-sensitively. "OST_Walls" resolves to BuiltInCategory.OST_Walls, while a misspelt or
        // differently cased name matches nothing and FirstOrDefault leaves the enum's default
        // value, with no error.
        BuiltInCategory =
                bic_c.Where(bic => bic.ToString().Equals(_Bic)).FirstOrDefault();

        String cln = _Type.ToString();
        // The name is the short class name plus the string hash of the full type name. For a type
        // whose ToString is "Ns.Cmd", the part after the last '.' is "Cmd" and the hash is
        // appended as a decimal int, which can be negative, e.g. "Cmd-1234". Without any '.',
        // LastIndexOf returns -1 and the whole string is kept.
        name = cln.Substring(cln.LastIndexOf('.') + 1) + cln.GetHashCode();
        type = cln;
        discipline = _Discipline;

        // GetBackColor reads a.Color, so _Discipline must not be null; the brush copies the
        // discipline colour's alpha, red, green and blue into a new SolidColorBrush.
        backColor = GetBackColor(discipline);

        // Registration comes last so the ribbon helper receives a fully populated button, wrapped
        // in a one-element array, with _Num and _Sub_Num giving its place on the panel.
        Ribbon_api._API_utils.AddButtons(new McRevitButton[] { this }, _Tab, _Panel, _Num, _Sub_Num);

    }
    /// <summary>
    /// CTOR из кода
    /// </summary>
    /// <param name="_Bic">bic кнопки в виде строки</param>
    /// <param name="_Name">имя кнопки</param>
    /// <param name="_Tab">Имя вкладки</param>
    /// <param name="_Panel">Имя панели</param>
    /// <param name="_Num">номер кнопки на панели</param>
    /// <param name="_Sub_Num">подномер кнопки на панели</param>
    /// <param name="_Type">Тип выполнения задачи</param>
    /// <param name="_Discipline">Дисциплина кнопки</param>
    /// <remarks>11. 09.2019</remarks>
    public McRevitButton(string _Bic, string _Name, string _Tab, string _Panel,
        int _Num, int _Sub_Num, Type _Type, McDiscipline _Discipline)
    {
        bic = _Bic;

        var bic_c = (Autodesk.Revit.DB.BuiltInCategory[])System.Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInCategory));

        // если упарвляющая штука
        var module_names = _Discipline?.Dll_path;
        if (module_names == "")
            bic = "OST_Generic_Annotation";

        BuiltInCategory =
                bic_c.Where(bic => bic.ToString().Equals(_Bic)).FirstOrDefault();

        // The caller supplies the name here, so no hash suffix is added; registration still
        // follows at the end of this body.
        name = _Name;
        type = _Type.ToString();
        discipline = _Discipline;

        backColor = GetBackColor(discipline);

        Ribbon_api._API_utils.AddButtons(new McRevitButton[] { this }, _Tab, _Panel, _Num, _Sub_Num);

    }
    /// <summary>
    /// CTOR из кода
    /// </summary>
    /// <param name="_Bic">bic кнопки в виде строки</param>
    /// <param name="_Name">имя кнопки</param>
    /// <param name="_icon">Иконка кнопки</param>
    /// <param name="_Type">Тип выполнения задачи</param>
    /// <param name="_Discipline">Дисциплина кнопки</param>
    /// <remarks>26.09.2019</remarks>
    public McRevitButton(string _Bic, string _Name, System.Drawing.Icon _icon, Type _Type, McDiscipline _Discipline)
    {
        bic = _Bic;

        var bic_c = (Autodesk.Revit.DB.BuiltInCategory[])System.Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInCategory));

        // если упарвляющая штука
        var module_names = _Discipline?.Dll_path;
        if (module_names == "")
            bic = "OST_Generic_Annotation";

        BuiltInCategory =
                bic_c.Where(bic => bic.ToString().Equals(_Bic)).FirstOrDefault();

        name = _Name;
        type = _Type.ToString();
        discipline = _Discipline;

        // This constructor stops after the brush and does not register the button on the ribbon.
        backColor = GetBackColor(discipline);


    }
    /// <summary>
    /// ctor из строки
    /// </summary>
    /// <param name="line">строка описания кнопки</param>
    /// <remarks>11. 09.2019</remarks>
    public McRevitButton(string line)
    {
        // ToCharArray makes each character of Storage.Sraznik a separator on its own, and empty
        // fields are kept. Four fields are read: category name, button name, command type and
        // discipline id. A line with fewer throws IndexOutOfRangeException, and extra fields are
        // ignored. Example: fields OST_Doors, Doors, Ns.DoorCmd and D2 give a door-category button
        // named Doors whose discipline has Id D2.
        var ss = line.Split(Storage.Sraznik.ToCharArray());
        bic = ss[0];

        var bic_c = (Autodesk.Revit.DB.BuiltInCategory[])System.Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInCategory));

        // если упарвляющая штука
        var module_names = Storage.QuaveviaApiModel._discipline_for_buttons.Where(s => s.Id == ss[3]).FirstOrDefault()?.Dll_path;
        if (module_names == "")
            bic = "OST_Generic_Annotation";

        BuiltInCategory =
                bic_c.Where(bic => bic.ToString().Equals(ss[0])).FirstOrDefault();

        name = ss[1];
        // The command type is taken from the line verbatim, not rebuilt from a Type as in the code
        // constructors.
        type = ss[2];
        // The discipline is the first entry in _discipline_for_buttons whose Id equals the fourth
        // field. With no match it is null and the GetBackColor call below throws, so every stored
        // line must reference a known discipline id.
        discipline = Storage.QuaveviaApiModel._discipline_for_buttons.Where(s => s.Id == ss[3]).FirstOrDefault();

        backColor = GetBackColor(discipline);
    }
    /// <summary>
    /// пустой ctor
    /// </summary>
    public McRevitButton()
    {
    }
    #endregion
    #region Methods
    /// <summary>
    /// создадим кнопки. используя "сохраненки"
    /// </summary>
    /// <returns> возвращает кнопки</returns>
    /// <remarks>11. 09.2019</remarks>
    public static IEnumerable<McRevitButton> GetButtons()
    {
        // Capacity is sized to all stored lines, comments included, as an upper bound. Lines
        // starting with '#' are skipped as comments, and the rest pass through IsNotNullOrEmpty.
        // Each kept line becomes a new button through the line constructor, so every call builds
        // fresh objects and nothing is added to the ribbon.
        var buttons = new List<McRevitButton>(Storage.QuaveviaApiModel.Data_buttons.Length);
        foreach (var line in Storage.QuaveviaApiModel.Data_buttons)
        {
            if (!line.StartsWith("#"))
            {
                if (line.IsNotNullOrEmpty())
                {
                    buttons.Add(new McRevitButton(line));
                }
            }
        }

        return buttons;
    }
    /// <summary>
    /// создадим кнопки. используя "сохраненки"
    /// </summary>
    /// <returns> возвращает кнопки</returns>
    /// <remarks>11. 09.2019</remarks>
    public static List<McRevitButton> GetButtons(List<BuiltInCategory> bics)
    {
        var buttons = new List<McRevitButton>(Storage.QuaveviaApiModel.Data_buttons.Length);
        foreach (var line in Storage.QuaveviaApiModel.Data_buttons)
        {
            if (!line.StartsWith("#"))
            {
                if (line.IsNotNullOrEmpty())
                {
                    buttons.Add(new McRevitButton(line));
                }
            }
        }
        List<McRevitButton> buttons_b = new List<McRevitButton>();
        foreach (var bic in bics)
        {
            // Results follow the order of bics, one per entry. Each takes the first parsed button
            // with that category, so a repeated category yields the same button twice, and a
            // category with no button makes First throw InvalidOperationException.
            buttons_b.Add(buttons.Where(b => b.BuiltInCategory == bic).First());
        }
        return buttons_b;
    }

    private bool IsNotServiceButton(McRevitButton a)
    {
        return a.discipline != Storage.QuaveviaApiModel._discipline_service;
    }

    /// <summary>
    /// Получим цвет фона кнопки
    /// </summary>
    /// <param name="a"> Дисциплина для кнопки</param>
    /// <returns> Цвет фона кнопки</returns> 
    /// <remarks>11. 09.2019</remarks>
    private Brush GetBackColor(McDiscipline a)
    { return new SolidColorBrush(System.Windows.Media.Color.FromArgb(a.Color.A, a.Color.R, a.Color.G, a.Color.B)); }
    #endregion
}
