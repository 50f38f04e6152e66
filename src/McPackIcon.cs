/*
 * Holds one icon entry: a tag, an English name and a second name split from one comma-separated
 * string, a description and a bitmap. The fields are readonly and exposed only through getters, so
 * an entry cannot change after construction. The two constructors differ only in where the image
 * comes from: a ready Bitmap, or an McBitmapItem whose GetSmallSquareMcBitmap().Bitmap is stored.
 */
using System;
using System.Drawing;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Комментарий - Иконка приложения
    /// </summary>
    public partial class McPackIcon
    {
        #region Переменные
        private readonly string nameEng;
        private readonly string name;
        private readonly string description;
        private readonly Bitmap image;
        private readonly CommentTagType tag;
        #endregion

        #region Проперти
        /// <summary>
        /// Название на английском языке
        /// </summary>
        public string NameEng { get { return this.nameEng; } }

        /// <summary>
        /// Название
        /// </summary>
        public string Name { get { return this.name; } }

        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get { return this.description; } }

        /// <summary>
        /// Битмапка
        /// </summary>
        public Bitmap Image { get { return this.image; } }

        /// <summary>
        /// Тэг комментария
        /// </summary>
        public CommentTagType Tag { get { return this.tag; } }
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="names"></param>
        /// <param name="image"></param>
        /// <param name="description"></param>
        public McPackIcon(CommentTagType tag, string names, Bitmap image, string description)
        {
            this.tag = tag;
            // The names string must contain at least one comma. "Pipe, Труба" gives NameEng "Pipe"
            // and Name "Труба". A string with no comma throws IndexOutOfRangeException on the next
            // line, and anything after a second comma is ignored.
            this.nameEng = names.Split(new char[] { ',' })[0].Trim();
            this.name = names.Split(new char[] { ',' })[1].Trim();
            this.image = image;
            this.description = description;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="names"></param>
        /// <param name="image"></param>
        /// <param name="description"></param>
        public McPackIcon(CommentTagType tag, string names, McBitmapItem image, string description)
        {
            this.tag = tag;
            // Same comma rule as the Bitmap constructor: the part before the first comma becomes
            // NameEng, and the part after it becomes Name.
            this.nameEng = names.Split(new char[] { ',' })[0].Trim();
            this.name = names.Split(new char[] { ',' })[1].Trim();
            this.image = image.GetSmallSquareMcBitmap().Bitmap;
            this.description = description;
        }
        #endregion
    }
}
