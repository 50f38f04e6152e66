/*
 * Carries one comment's data as plain get/set properties over private fields, and the setters
 * store whatever they are given, null included. The constructor fills only the user name, group,
 * pack icon and comment text, and stamps the current time. Every other text field starts as null.
 * Status is the only property with a default applied on read, and DataStorage keeps a reference to
 * a Revit extensible-storage element alongside the text fields.
 */
using System;
using System.Windows;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;

namespace Quavevia.Revit.DB
{
    /// <summary>
    /// Комментарий - Класс ака DTO
    /// </summary>
    public class McComment
    {
        #region Переменные
        private string uniqueId;//Уникальный ID элемента в Revit
        private string comment;//Текст комментария
        private string commentType; //Тип коментария
        private string task; //Задача оповещения
        private string itemText; //Текст поля
        private string view; //Вид элемента в Revit
        private DateTime date;//Дата комментария
        private string document;//Имя файла Revit
        private string parameter;//Имя параметра
        private string dependentElement;//Зависимый элемент
        private string userOrYou;//Вы или пользователь
        private string userName; //Имя пользователя
        private string chartItem;//Отображаемый параметр
        private string chartItemTab;//Параметр на вкладке
        private string imagePackIcon;//Значек пакета
        private string status; //Состояние комментария
        private string action; //Действие, выбрать из перечислений McActionsEnum
        private string actionParameter; //Параметр действия, выбрать из перечислений  McActionParameterEnum
        private string prop1;//Доп поле 1
        private string prop2;//Доп поле 2
        private string prop3;//Доп поле 3

        private string group; //Группа комментариев
        private string parent; //Iконка-родитель

        private DataStorage dataStorage; // Храним ссылку на объект
        #endregion

        #region Проперти
        /// <summary>
        /// Уникальный ID элемента в Revit
        /// </summary>
        public string UniqueId
        {
            get { return this.uniqueId; }
            set { this.uniqueId = value; }
        }

        /// <summary>
        /// Тескт комментария
        /// </summary>
        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }

        /// <summary>
        /// Тип коментария
        /// </summary>
        public string CommentType
        {
            get { return this.commentType; }
            set { this.commentType = value; }
        }

        /// <summary>
        /// Задача оповещения
        /// </summary>
        public string Task
        {
            get { return this.task; }
            set { this.task = value; }
        }

        /// <summary>
        /// Текст поля
        /// </summary>
        public string ItemText
        {
            get { return this.itemText; }
            set { this.itemText = value; }
        }

        /// <summary>
        /// Вид элемента в Revit
        /// </summary>
        public string View
        {
            get { return this.view; }
            set { this.view = value; }
        }

        /// <summary>
        /// Дата коментария
        /// </summary>
        public DateTime Date
        {
            // Because Date is a DateTime, it is never null, unlike the text properties; the
            // constructor always sets it.
            get { return this.date; }
            set { this.date = value; }
        }

        /// <summary>
        /// Имя файла Revit
        /// </summary>
        public string Document
        {
            get { return this.document; }
            set { this.document = value; }
        }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public string Parameter
        {
            get { return this.parameter; }
            set { this.parameter = value; }
        }

        /// <summary>
        /// Зависимый элемент
        /// </summary>
        public string DependentElement
        {
            get { return this.dependentElement; }
            set { this.dependentElement = value; }
        }

        /// <summary>
        /// Вы или пользователь
        /// </summary>
        public string UserOrYou
        {
            get { return this.userOrYou; }
            set { this.userOrYou = value; }
        }

        /// <summary>
        /// Имя пользователя
        /// </summary>
        public string UserName
        {
            get { return this.userName; }
            set { this.userName = value; }
        }

        /// <summary>
        /// Отображаемый параметр
        /// </summary>
        public string ChartItem
        {
            get { return this.chartItem; }
            set { this.chartItem = value; }
        }

        /// <summary>
        /// Параметр на вкладке
        /// </summary>
        public string ChartItemTab
        {
            get { return this.chartItemTab; }
            set { this.chartItemTab = value; }
        }

        /// <summary>
        /// Значек пакета
        /// </summary>
        public string ImagePackIcon
        {
            // Plain text only; nothing in this class resolves it to an McPackIcon instance.
            get { return this.imagePackIcon; }
            set { this.imagePackIcon = value; }
        }

        /// <summary>
        /// Состояние комментария
        /// </summary>
        public string Status
        {
            // A null status reads as McStatusEnum.Actived.ToString(), so a new comment reports
            // that state before Status is ever set, and assigning null later brings the default
            // back. Non-null text is returned as stored, with no check that it names an enum
            // member.
            get { return this.status ?? McStatusEnum.Actived.ToString(); }
            set { this.status = value; }
        }

        /// <summary>
        /// Действие, выбрать из перечислений McActionsEnum
        /// </summary>
        public string Action
        {
            // Held as a plain string; nothing in this class converts it to or from McActionsEnum.
            get { return this.action; }
            set { this.action = value; }
        }

        /// <summary>
        /// Параметр действия, выбрать из перечислений  McActionParameterEnum
        /// </summary>
        public string ActionParameter
        {
            get { return this.actionParameter; }
            set { this.actionParameter = value; }
        }

        /// <summary>
        /// Доп поле 1
        /// </summary>
        public string Prop1
        {
            get { return this.prop1; }
            set { this.prop1 = value; }
        }

        /// <summary>
        /// Доп поле 2
        /// </summary>
        public string Prop2
        {
            get { return this.prop2; }
            set { this.prop2 = value; }
        }

        /// <summary>
        /// Доп поле 3
        /// </summary>
        public string Prop3
        {
            get { return this.prop3; }
            set { this.prop3 = value; }
        }

        /// <summary>
        /// Группа комментариев
        /// </summary>
        public string Group
        {
            // Group and Parent are plain text; nothing here links comments to each other or checks
            // that a parent exists.
            get { return this.group; }
            set { this.group = value; }
        }

        /// <summary>
        /// Iконка-родитель
        /// </summary>
        public string Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        /// <summary>
        /// Хранилище
        /// </summary>
        public DataStorage DataStorage
        {
            // Holds the reference only; setting it neither reads from nor writes to the Revit
            // document.
            get { return this.dataStorage; }
            set { this.dataStorage = value; }
        }
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор для создания нового комментария 
        /// </summary>
        /// <param name="_UserName"></param>
        /// <param name="_Date"></param>
        /// <param name="_Group"></param>
        /// <param name="_ImagePackIcon"></param>
        /// <param name="_Comment"></param>
        public McComment
        (
          string _UserName,
          string _Date,
          string _Group,
          string _ImagePackIcon,
          string _Comment
        )
        {
            // Fields not assigned here, such as commentType, task, view, document and the action
            // fields, stay null until their setters are called.
            this.userName = _UserName;
            // Date is taken from DateTime.Now, the local time when the object is built; later
            // changes go through the Date setter.
            this.date = DateTime.Now;
            this.group = _Group;
            this.imagePackIcon = _ImagePackIcon;
            this.comment = _Comment;
        }
        #endregion
    }

    /// <summary>
    /// States of a comment; a new comment is active.
    /// </summary>
    public enum McStatusEnum
    {
        Actived,
    }
}
