/*
 * Represents one element from a clash report by its source file path and a numeric ID wrapped in a
 * Revit ElementId. A McElement can be attached later through CorrectID and stays null until then.
 */
using Autodesk.Revit.DB;
using Quavevia.Revit.DB;

namespace Quavevia.NawisWorks.DB
{
    /// <summary>
    /// Класс элемента из Навис
    /// </summary>
    public class NavisElement
    {
        /// <summary>
        /// ИД - номер
        /// </summary>
        private readonly ElementId elementId;
        /// <summary>
        /// Путь к файлу
        /// </summary>
        private readonly string FilePath;
        /// <summary>
        /// Идентификатор элемента
        /// </summary>
        public ElementId Id => elementId;
        /// <summary>
        /// Путь к файлу
        /// </summary>
        public string File => FilePath;
        /// <summary>
        /// Свойства
        /// </summary>
        public McElement McElement { get; private set; }
        /// <summary>
        /// Инициализирует новый объект
        /// </summary>
        /// <param name="file">Файл</param>
        /// <param name="id">Идентификатор</param>
        public NavisElement(string file, int id)
        {
            FilePath = file;
            // Null marks an element not yet matched, so code reading McElement must handle null
            // until CorrectID runs.
            McElement = null;
            elementId = new ElementId(id);
        }

        /// <summary>
        /// Обновляет свойства элемента
        /// </summary>
        /// <param name="mcel">Свойства</param>
        public void CorrectID(McElement mcel)
        {
            // Overwrites any earlier value, and passing null returns the element to its unmatched
            // state.
            McElement = mcel;
        }
    }
}
