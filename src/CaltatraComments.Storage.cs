using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Quavevia.Proc;

namespace Quavevia.Revit.DB
{
	public static partial class CaltatraComments 
	{
		public static class Accelerator
		{
			/// <summary>
			/// The schema is cached only after Schema.Lookup finds it; while the lookup returns
			/// null, each call tries again.
			/// </summary>
			public static Schema GetSchema() {
				if (schema != null) return schema;
				schema = Schema.Lookup(McString.GetGuid("Quavevia_Comments"));
				return schema;
			}
			internal static List<McComment> lst_McCommentX = new List<McComment>();
			internal static List<DataStorage> lst_DataStorage = new List<DataStorage>();
			internal static List<Document> lst_McCommentDocs = new List<Document>();
			
			internal static Schema schema = null;
		}
		
        /// <summary>
        /// Splits the parameter text on Environment.NewLine, then drops empty lines and lines that
        /// fail to parse. The result is lazy, so parsing runs again each time it is enumerated. An
        /// element without the parameter gives an empty list.
        /// </summary>
        public static IEnumerable<McComment> GetComments(this Element el)
        {
	        var guid = McString.GetGuid("McCm_Comments", ParameterType.Text);
	        var param = el.get_Parameter(guid);
	        if (param != null)
	        {
		        var txt_comments = CaltatraParameter.GetAsValueString(param, "").Split(new[]{ Environment.NewLine }, StringSplitOptions.None);
		        return txt_comments.ToList().Where(x => x!="").Select(x => ToMcCommentParameter(x)).Where(x => x != null);
	        }
	        return new List<McComment>();
        }
        private static McComment ToMcCommentParameter(string comment_str)
        {
	        var lst = comment_str.Split('\u1160').ToList();
	        if(lst.Count==1){
		        lst=comment_str.Split('¦').ToList();
	        }
	        // The fields are read in the order user, date, group, icon, comment. With fewer than
	        // five, lst[4] throws. Any exception, including one from the McComment constructor,
	        // makes the line return null. Fields after the fifth are ignored.
	        try{
	            string _prop1 = lst[4];
	            return new McComment(lst[0],lst[1],lst[2],lst[3],_prop1);
	        }
	        catch
	        {
	            
	        }
	        return null;
        }
        public static void ReWriteComments(this Element el, List<McComment> lst_comments)
        {
	        var guid = McString.GetGuid("McCm_Comments", ParameterType.Text);
	        var param = el.get_Parameter(guid);

	        if (param != null)
	        {
		        // An empty list is written only over a parameter that already has a value. This
		        // lets a list be cleared without setting an empty string on a parameter that was
		        // never set.
		        if (lst_comments.Count > 0 || param.HasValue)
		        {
			        param.Set(ToMcCommentsParameter(lst_comments));
		        }
	        }
	        else
	        {
		        // When the element has no such parameter, one is created if the active document
		        // has no shared parameter with this GUID. It is hidden when empty, keeps one value
		        // across groups and is bound to the categories from
		        // AllowsBoundParametersCategories. The element is then asked for the parameter
		        // again.
		        if (CaltatraParameter.GetParametersShared(McDocument.ActiveDocument)
		            .FirstOrDefault(x => x.GuidValue == guid) == null)
		        {
			        var mcParameter = new McParameter("McCm_Comments", BuiltInCategory.INVALID, ParameterType.Text, true, BuiltInParameterGroup.INVALID, false, "") {
				        HideWhenNoValue = true,
				        VariesAcrossGroups = false
			        };
			        
			        McParameter.Create(new List<McParameter> { mcParameter },
				        CaltatraBuiltInCategory.AllowsBoundParametersCategories(), false);
		        }
		        
		        param = el.get_Parameter(guid);
		        
		        if (param != null)
		        {
			        param.Set(ToMcCommentsParameter(lst_comments));
		        }
		        else
		        {
					// If there is still no parameter, nothing is written and an error dialog is
					// shown. In a Russian session it shows one resource text; in other languages
					// it also names the parameter and the element's category.
					if (McDocument.ActiveDocument.Application.Language == LanguageType.Russian)   
						CaltatraWindow.ErrorMsg(McLanguage.Get(ResLApp.Не_удалось_записать),"");
					else
						CaltatraWindow.ErrorMsg(McLanguage.Get(ResLApp.Параметр) + ":McCm_Comments" + Environment.NewLine 
	                                     + McLanguage.Get(ResLApp.Проблема) + ": " 
			                                    + McLanguage.Get(ResLApp.Категория) + ": " + el.Category.Name 
				                                         + " - " + McLanguage.Get(ResLApp.Статус_Не_нейдено) + Environment.NewLine 
		                                                                                                      + McLanguage.Get(ResLApp.Решение) 
	                                        + ": " 
			                                   + McLanguage.Get(ResLApp.Категория) + ": " + McLanguage.Get(ResLApp.Добавить), "");
		        }
	        }
        }
        
        private static string ToMcCommentsParameter(List<McComment> lst_comments)
        {
	        // Gives one line per comment joined by Environment.NewLine, the separator GetComments
	        // splits on. An empty list gives an empty string.
	        var txt_comments =  lst_comments.Select(x => x.ToTextParameter()).ToList();
	        return string.Join(Environment.NewLine,txt_comments);
        }
        
        private static string GetValue(string item)
        {
	        if (item == null) return "";
	        return item;
        }

        /// <summary>
        /// Writes the fields in the order ToMcCommentParameter reads them, with null fields written
        /// as empty text. DateTime.ToString here and DateTime.Parse on reading both use the current
        /// culture.
        /// </summary>
        private static string ToTextParameter(this McComment comment)
        {
	        var txt = new List<string>();
	        txt.Add(GetValue(comment.UserName));
	        txt.Add(GetValue(comment.Date.ToString()));
	        txt.Add(GetValue(comment.Group));
	        txt.Add(GetValue(comment.ImagePackIcon));
	        txt.Add(GetValue(comment.Comment));
	        return string.Join("\u1160", txt);
        }
        public class McComment
        {
	        public string UniqueId { get; set; }
	        public string Comment { get; set; }
	        public string CommentType { get; set; }
	        public string Task { get; set; }
	        public string ItemText { get; set; }
	        public string View { get; set; }
	        public DateTime Date { get; set; }
	        public string Document { get; set; }
	        public string Parameter { get; set; }
	        public string DependentElement { get; set; }
	        public string UserOrYou { get; set; }
	        public string UserName { get; set; }
			public string ChartItem { get; set; }
			public string ChartItemTab { get; set; }
			public string ImagePackIcon { get; set; }
			public string Status { get; set; }
			public string Action { get; set; }
			public string ActionParameter { get; set; }
	        public string Prop1 { get; set; }
	        public string Prop2 { get; set; }
	        public string Prop3 { get; set; }
	        public string Group { get; set; }
	        public string Parent { get; set; }
	        public DataStorage DataStorage { get; set; }
	        public DateTime Created_Modified => Date;
	        /// <summary>
	        /// Found by looking up the icon name in IconTags. A missing or unknown icon gives
	        /// CommentTagType.Null.
	        /// </summary>
	        public CommentTagType CommentStatus => ImagePackIcon != null && IconTags.TryGetValue(ImagePackIcon, out var tag) ? tag : CommentTagType.Null;

	        public McComment(string _UserName, string _Date, string _Group, string _ImagePackIcon, string _Comment)
	        {
		        Group = _Group;
		        Task = "";
		        UserName = _UserName;
				Document = "";
				ItemText = "";
				ImagePackIcon = _ImagePackIcon;
		        // Each '¦' becomes '|', so the fallback separator can't appear in the text.
		        // Environment.NewLine becomes "\n", so on Windows a CR LF pair inside a comment no
		        // longer splits the stored lines.
		        Comment = _Comment.Replace("¦", "|").Replace(Environment.NewLine,"\n");
		        
		        // An empty or unparsable date is replaced by the current time, so such a comment
		        // gets a new date on every read.
		        if (_Date != "")
		        {
			        try
			        {
				        Date = DateTime.Parse(_Date);
			        }
			        catch
			        {
				        Date = DateTime.Now;	        
			        }
		        }
		        else
		        {
			        Date = DateTime.Now;
		        }
		        
		        // Built from the user, the parsed date as text, the group and the comment as
		        // passed in, before the replacements above.
		        UniqueId = McString.GetGuid(UserName + Date + _Group + _Comment).ToString();
		        Status = "";
		        CommentType = "";
		        Parent = "";
		        View = "";
		        Parameter = "";
		        DependentElement = "";
		        Action = "";
		        ActionParameter = "";
		        Prop1 = "";
		        Prop2 = "";
		        Prop3 = "";

		        // The current user is shown the localized "You" resource in place of their name.
		        if (_UserName == McDocument.CurrentUserName())
		        {
			        UserOrYou = McLanguage.Get(ResLApp.You);
		        }
		        else
		        {
			        UserOrYou = _UserName;
		        }


	        }
        }
	}
}
