/*
 * Maps each known report field to the position of its column in an HTML table header, so that row
 * cells can later be read by index. The constructor does all the work once: it collects the header
 * cell texts in order, uppercases them and looks up each field's title. The read-only properties
 * then expose the results, and nothing is recomputed after construction.
 */
using HtmlAgilityPack;
using System;
using System.Linq;

namespace Quavevia.NawisWorks.DB
{
    /// <summary>
    /// Класс индексов таблицы
    /// </summary>
    public class NawisPropertyIndex
    {
        /// <summary>
        /// Индекс столбца изображения
        /// </summary>
        private readonly int NAImage;

        /// <summary>
        /// Индекс столбца имени
        /// </summary>
        private readonly int NAName;

        /// <summary>
        /// Индекс столбца группы
        /// </summary>
        private readonly int NAGroup;
        /// <summary>
        /// Индекс столбца статуса
        /// </summary>
        private readonly int NAStatus;

        /// <summary>
        /// Индекс столбца расстояния
        /// </summary>
        private readonly int NADistance;

        /// <summary>
        /// Индекс столбца даты создания
        /// </summary>
        private readonly int NADateCreate;

        /// <summary>
        /// Индекс столбца координат
        /// </summary>
        private readonly int NAXYZ;

        /// <summary>
        /// Индекс столбца первого элемента
        /// </summary>
        private readonly int NAElement1;

        /// <summary>
        /// Индекс столбца второго элемента
        /// </summary>
        private readonly int NAElement2;

        /// <summary>
        /// Индекс столбца комментариев
        /// </summary>
        private readonly int NAComments;

        /// <summary>
        /// Проверка
        /// </summary>
        private readonly bool isValid;
        /// <summary>
        /// Индекс столбца изображения
        /// </summary>
        public int Image => NAImage;

        /// <summary>
        /// Индекс столбца имени
        /// </summary>
        public int Name => NAName;

        /// <summary>
        /// Индекс столбца группы
        /// </summary>
        public int Group => NAGroup;

        /// <summary>
        /// Индекс столбца статуса
        /// </summary>
        public int Status => NAStatus;

        /// <summary>
        /// Индекс столбца расстояния
        /// </summary>
        public int Distance => NADistance;

        /// <summary>
        /// Индекс столбца даты создания
        /// </summary>
        public int DateCreate => NADateCreate;

        /// <summary>
        /// Индекс столбца координат
        /// </summary>
        public int XYZ => NAXYZ;

        /// <summary>
        /// Индекс столбца первого элемента
        /// </summary>
        public int Element1 => NAElement1;

        /// <summary>
        /// Индекс столбца второго элемента
        /// </summary>
        public int Element2 => NAElement2;

        /// <summary>
        /// Индекс столбца комментариев
        /// </summary>
        public int Comments => NAComments;
        /// <summary>
        /// Проверка корректности полей
        /// </summary>
        public bool IsValid => isValid;
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="node_base"></param>
        public NawisPropertyIndex(HtmlNode node_base)
        {
            // The XPath starts with //, so it searches the whole document that node_base belongs
            // to, not just its subtree. Every th of every thead row joins one ordered list. Text
            // is uppercased but not trimmed, so a title must match exactly, including surrounding
            // whitespace. SelectNodes yields null when nothing matches, and the ?. turns that into
            // a null list.
            var global_list = node_base.SelectNodes("//thead/tr/th")?.Select(a => a.InnerText.ToUpper()).ToList();
            // With no header cells, isValid stays false and every index keeps the default 0 rather
            // than -1, so an index is only meaningful when IsValid is true.
            if (global_list != null)
            {
                // IsValid only says that a header was found, and individual columns may still be
                // absent.
                isValid = true;
                // IndexOf gives the first exact match or -1. For example, headers Image, Name,
                // Status become IMAGE, NAME, STATUS. If ImageColumn.Title were IMAGE this would
                // yield 0, while a title absent from the list yields -1.
                NAImage = global_list.IndexOf(ImageColumn.Title);
                NAName = global_list.IndexOf(NameColumn.Title);
                NAGroup = global_list.IndexOf(GroupColumn.Title);
                NAStatus = global_list.IndexOf(StatusColumn.Title);
                NADistance = global_list.IndexOf(DistanceColumn.Title);
                NADateCreate = global_list.IndexOf(CreatedColumn.Title);
                NAXYZ = global_list.IndexOf(XyzColumn.Title);
                NAElement1 = global_list.IndexOf(Element1Column.Title);
                NAElement2 = global_list.IndexOf(Element2Column.Title);
                // If a header text appears twice, every field with that title gets the position of
                // its first occurrence.
                NAComments = global_list.IndexOf(CommentColumn.Title);
            }
        }
    }
}
