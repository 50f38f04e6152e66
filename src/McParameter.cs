/*
 * Describes one shared project parameter as a plain settable data object: its name, optional guid,
 * value type, parameter group, category and display flags. Every constructor stores the name, the
 * built-in category and the value type, then a growing subset of group, instance flag, tooltip,
 * user-modifiable, hide-when-empty and visibility. The overloads come in pairs that differ only by
 * a guid in the second position. Anything a constructor does not take keeps its initializer:
 * Visible, isInstance, UserModifiable, HideWhenNoValue and VariesAcrossGroups start true, while
 * Group, ToolTip, Cats and Cat keep their type defaults. The two-argument constructor alone picks
 * the value type itself, SpecTypeId.String.Text. No constructor assigns Cats, Cat or
 * VariesAcrossGroups, so those change only through their setters after construction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    #region Class - McParameter
    /// <summary>
    /// основаня информация о параметре
    /// </summary>
    /// <remarks>ver.04.10.2023</remarks>
    public class McParameter
    {
        #region Properties
        /// <summary>
        /// Глобальный уникальный идентификатор 
        /// Если задан проверятся наличие параметра в проекте по этому идентификатору
        /// </summary>
        public Guid _Guid { get; set; }
        /// <summary>
        /// Подсказка
        /// </summary>
        public string ToolTip { get; set; }
        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// признак виден ли пользователю
        /// </summary>
        public bool Visible { get; set; } = true;
        /// <summary>
        /// признак экземпляр / тип
        /// </summary>
        public bool isInstance { get; set; } = true;
        /// <summary>
        /// Группа
        /// </summary>
        public BuiltInParameterGroup Group { get; set; }
        /// <summary>
        /// Является ли параметр опубликованным
        /// </summary>
        public bool UserModifiable { get; set; } = true;
        /// <summary>
        /// Скрывать, когда нет значения
        /// </summary>
        public bool HideWhenNoValue { get; set; } = true;
        /// <summary>
        /// Признак несогласованного значения в группе
        /// </summary>
        public bool VariesAcrossGroups { get; set; } = true;
        /// <summary>
        /// Тип параметра
        /// </summary>
        public ForgeTypeId TypeParam { get; set; }
        /// <summary>
        /// Категории
        /// </summary>
        public CategorySet Cats { get; set; }
        /// <summary>
        /// Категория
        /// </summary>
        public Category Cat { get; set; }
        /// <summary>
        /// Категория в виде встроенного значения
        /// </summary>
        public BuiltInCategory BuiltInCategory { get; set; }
        #endregion
        #region Constructors
        /// <summary>
        /// Конструктор - Текстовый параметр по-умолчанию
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        public McParameter(String name, BuiltInCategory bic) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра(вариант по-умолчанию)
            TypeParam = SpecTypeId.String.Text;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        public McParameter(String name, BuiltInCategory bic, ForgeTypeId partype) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="guid">Идентификатор параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        public McParameter(String name, Guid guid,BuiltInCategory bic, ForgeTypeId partype) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // Storing the guid is the only difference from the (name, bic, partype) overload
            // above, and the guid is kept as given, with no check against the project here.
            // Example: new McParameter("Mark", g, BuiltInCategory.OST_Walls, SpecTypeId.Length)
            // yields Name "Mark", _Guid g and TypeParam Length. isInstance, Visible,
            // UserModifiable, HideWhenNoValue and VariesAcrossGroups are all true, Group is at the
            // enum default and ToolTip is null. Each statement sets a separate property, so their
            // order does not matter, and a new assignment can go anywhere in the body.
            _Guid = guid;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        public McParameter(String name, BuiltInCategory bic, ForgeTypeId partype, Boolean userModifiable) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="guid">Идентификатор параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        public McParameter(String name, Guid guid, BuiltInCategory bic, ForgeTypeId partype, Boolean userModifiable) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // Adds the guid to the userModifiable overload; passing false here is the shortest way
            // to build a parameter that users cannot edit, while passing true changes nothing
            // because UserModifiable already starts true. Group is still not assigned, so a
            // parameter built here carries the enum's default group. A specific group needs the
            // overloads with a group argument or a later set of Group. The guid and non-guid
            // versions stay apart for overload resolution because Guid and BuiltInCategory are
            // different types in the second position.
            _Guid = guid;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        public McParameter(String name, BuiltInCategory bic, ForgeTypeId partype, BuiltInParameterGroup group, Boolean userModifiable) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="guid">Идентификатор параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        public McParameter(String name,  Guid guid, BuiltInCategory bic, ForgeTypeId partype, BuiltInParameterGroup group, Boolean userModifiable) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // Group joins the assigned values in this pair, but isInstance is still left at true,
            // so every parameter built through it is an instance parameter; only the overloads
            // taking _isInstance can make a type parameter. Example: new McParameter("Code", g,
            // BuiltInCategory.OST_Doors, SpecTypeId.String.Text, grp, false) gives Group grp,
            // UserModifiable false, isInstance true and HideWhenNoValue true. The argument order
            // here is bic, partype, group, userModifiable, whereas the next pair inserts
            // _isInstance between partype and group.
            _Guid = guid;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="_isInstance">Экземпляр / Тип</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        /// <param name="toolTip">Подсказка</param>
        public McParameter(String name, BuiltInCategory bic, ForgeTypeId partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, String toolTip) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // параметр экземпляра
            isInstance =_isInstance;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // подсказка
            ToolTip = toolTip;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="guid">Идентификатор параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="_isInstance">Экземпляр / Тип</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        /// <param name="toolTip">Подсказка</param>
        public McParameter(String name, Guid guid, BuiltInCategory bic, ForgeTypeId partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, String toolTip) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // параметр экземпляра
            isInstance =_isInstance;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // подсказка
            ToolTip = toolTip;
            // First pair to set isInstance and ToolTip: passing false for _isInstance marks a type
            // parameter, and ToolTip is stored as passed, so a null tooltip stays null.
            // HideWhenNoValue and Visible still keep their true initializers. Example: (...,
            // false, grp, true, "Hint") yields an editable type parameter in group grp with
            // tooltip Hint. The ending (bool userModifiable, string toolTip) matters, because the
            // later overloads also mix a bool and a string at the end, and only their positions
            // tell the compiler which constructor is meant.
            _Guid = guid;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="_isInstance">Экземпляр / Тип</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        /// <param name="toolTip">Подсказка</param>
        /// <param name="visible">Отображается ли параметр в сводных таблицах</param>
        public McParameter(String name, BuiltInCategory bic, ForgeTypeId partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, String toolTip, Boolean visible) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // параметр экземпляра
            isInstance =_isInstance;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // подсказка
            ToolTip = toolTip;
            // видимость параметра в диспетчере параметров
            Visible = visible;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="guid">Идентификатор параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="_isInstance">Экземпляр / Тип</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        /// <param name="toolTip">Подсказка</param>
        /// <param name="visible">Отображается ли параметр в сводных таблицах</param>
        public McParameter(String name, Guid guid, BuiltInCategory bic, ForgeTypeId partype, Boolean _isInstance, BuiltInParameterGroup group, Boolean userModifiable, String toolTip, Boolean visible) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // параметр экземпляра
            isInstance =_isInstance;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // подсказка
            ToolTip = toolTip;
            // видимость параметра в диспетчере параметров
            Visible = visible;
            // Same as the tooltip pair above plus Visible, the only constructor argument that can
            // turn Visible off; passing true leaves it as it was. Example: (..., true, grp, false,
            // "Hint", false) yields an instance parameter that users cannot modify, with tooltip
            // Hint and Visible false, while HideWhenNoValue stays true. The trailing bool after
            // the string separates this overload from the hideWhenNoValue ones, which put their
            // extra bool before the string.
            _Guid = guid;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="_isInstance">Экземпляр / Тип</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        /// <param name="hideWhenNoValue">Скрывать, когда нет значения</param>
        /// <param name="toolTip">Подсказка</param>
        public McParameter(String name, BuiltInCategory bic, ForgeTypeId partype, Boolean _isInstance,
            BuiltInParameterGroup group, Boolean userModifiable, Boolean hideWhenNoValue, String toolTip) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // параметр экземпляра
            isInstance =_isInstance;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // скрывать а отсутствия значения
            HideWhenNoValue = hideWhenNoValue;
            // подсказка
            ToolTip = toolTip;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="guid">Идентификатор параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="_isInstance">Экземпляр / Тип</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        /// <param name="hideWhenNoValue">Скрывать, когда нет значения</param>
        /// <param name="toolTip">Подсказка</param>
        public McParameter(String name, Guid guid, BuiltInCategory bic, ForgeTypeId partype, Boolean _isInstance,
            BuiltInParameterGroup group, Boolean userModifiable, Boolean hideWhenNoValue, String toolTip) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // параметр экземпляра
            isInstance =_isInstance;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // скрывать а отсутствия значения
            HideWhenNoValue = hideWhenNoValue;
            // подсказка
            ToolTip = toolTip;
            // This pair inserts hideWhenNoValue before toolTip, so its signature ends in (bool,
            // bool, string) while the visible pair ends in (bool, string, bool). Swapping the last
            // two arguments of a call therefore quietly selects the other overload. (..., grp,
            // true, false, "Hint") sets HideWhenNoValue false, but (..., grp, true, "Hint", false)
            // sets Visible false and leaves HideWhenNoValue true. Visible stays at its true
            // initializer in this pair.
            _Guid = guid;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="_isInstance">Экземпляр / Тип</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        /// <param name="hideWhenNoValue">Скрывать, когда нет значения</param>
        /// <param name="toolTip">Подсказка</param>
        /// <param name="visible">Отображается ли параметр в сводных таблицах</param>
        public McParameter(String name, BuiltInCategory bic, ForgeTypeId partype, Boolean _isInstance,
            BuiltInParameterGroup group, Boolean userModifiable, Boolean hideWhenNoValue, String toolTip, Boolean visible) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // параметр экземпляра
            isInstance =_isInstance;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // скрывать а отсутствия значения
            HideWhenNoValue = hideWhenNoValue;
            // подсказка
            ToolTip = toolTip;
            // видимость параметра в диспетчере параметров
            Visible = visible;
        }
        /// <summary>
        /// Конструктор - Общий параметр
        /// </summary>
        /// <param name="name">Название параметра</param>
        /// <param name="guid">Идентификатор параметра</param>
        /// <param name="bic">Категории в общих параметрах проекта</param>
        /// <param name="partype">тип параметра</param>
        /// <param name="_isInstance">Экземпляр / Тип</param>
        /// <param name="group">Группа</param>
        /// <param name="userModifiable">Является ли параметр опубликованным</param>
        /// <param name="hideWhenNoValue">Скрывать, когда нет значения</param>
        /// <param name="toolTip">Подсказка</param>
        /// <param name="visible">Отображается ли параметр в сводных таблицах</param>
        public McParameter(String name, Guid guid, BuiltInCategory bic, ForgeTypeId partype, Boolean _isInstance,
            BuiltInParameterGroup group, Boolean userModifiable, Boolean hideWhenNoValue, String toolTip, Boolean visible) 
        {
            // наименование
            Name = name;
            // категории
            BuiltInCategory = bic;
            // тип параметра
            TypeParam = partype;
            // параметр экземпляра
            isInstance =_isInstance;
            // группа
            Group = group;
            // является ли параметр опубликованным
            UserModifiable = userModifiable;
            // скрывать а отсутствия значения
            HideWhenNoValue = hideWhenNoValue;
            // подсказка
            ToolTip = toolTip;
            // видимость параметра в диспетчере параметров
            Visible = visible;
            // The widest constructor: it assigns every property except Cats, Cat and
            // VariesAcrossGroups, which keep null, null and true. Example: new McParameter("Area",
            // g, BuiltInCategory.OST_Rooms, SpecTypeId.Area, false, grp, true, false, "Hint",
            // false) yields a user-modifiable type parameter in group grp with tooltip Hint and
            // guid g. It is shown even without a value and has Visible false. None of the
            // overloads chains to another with this(...), so a property added to the class needs
            // its own assignment in each of them.
            _Guid = guid;
        }
        #endregion
        #region Methods
        #region Create
        /// <summary>
        /// Создание списка параметров в среде проекта
        /// </summary>
        /// <param name="lst_pars">Список параметров</param>
        /// <param name="isUsedTransaction">Признак загрузки параметров в рамках одной транзакциии</param>
        /// <remarks>ver. 17.11.2023</remarks>
        public static void Create(List<McParameter> lst_pars, Boolean isUsedTransaction)
        {
        }
        /// <summary>
        /// Создание списка параметров в среде проекта
        /// </summary>
        /// <param name="lst_pars">Список параметров</param>
        /// <param name="cats">Список категорий модели, к которым необходимо пришить параметры</param>
        /// <param name="isUsedTransaction">Признак загрузки параметров в рамках одной транзакциии</param>
        /// <remarks>ver. 10.08.2020</remarks>
        public static void Create(List<McParameter> lst_pars, List<Category> cats, Boolean isUsedTransaction)
        {
        }
        #endregion
        #region Delete
        /// <summary>
        /// Удаление списка параметров из среды проекта
        /// </summary>
        /// <param name="parameters">список параметров</param>
        /// <param name="isUsedTransaction">Признак загрузки параметров в рамках одной транзакциии</param>
        public static void Delete(List<McParameter> parameters, Boolean isUsedTransaction)
        {
        }
        #endregion
        #endregion
    }
    #endregion
}
