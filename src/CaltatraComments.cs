/*
 * Stores review comments on an element in one shared text parameter and maps each comment tag to
 * one of ten coloured 16-pixel icons read from disk. The stored value is a JSON array of strings,
 * and each string is itself a serialized McComment. GetComments reads that format and
 * ReWriteComments writes it, and GetLastCommentStatus uses GetComments to report the newest tag.
 * GetBitmap and GetImage both call GetImagesPackIcon and pick an icon by its Id string, so the
 * labels given when loading must match the lookups exactly. The nested Accelerator holds static
 * lists that every caller in the process shares.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using QuaveviaIfc;
using QuaveviaProc;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Quavevia.Revit.DB
{
    public static class CaltatraComments
    {
        /// <summary>
        /// The four static members are shared process-wide. GetSchema swaps each list for a new
        /// empty one, sets CommentSchema to null and returns null, so any reference taken earlier
        /// still points at the old lists.
        /// </summary>
        public static class Accelerator
        {
            internal static List<McComment> PendingComments = new List<McComment>();
            internal static List<DataStorage> DataStorages = new List<DataStorage>();
            internal static List<Document> Documents = new List<Document>();
            internal static Schema CommentSchema = null;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static Schema GetSchema()
            {
            CommentSchema = null;
            Documents = new List<Document>();
            PendingComments = new List<McComment>();
            DataStorages = new List<DataStorage>(); return default;
            }
        }
        /// <summary>
        /// Reads all ten icon files again on every call, with paths built from
        /// Directory.GetCurrentDirectory(), so the result depends on the process working directory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<McPackIcon> GetImagesPackIcon(bool UseTheme)
        {
// Each label passed here appears verbatim as an Id in the lookups in GetBitmap and GetImage,
// including iconGrenn16 and iconPurpoole16, so a label changed here must also change there.
var orange = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIcon16.png").ToMcPackAsBytes("iconOrange16");
var orangeBright = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIconBright16.png").ToMcPackAsBytes("iconOrangeBright16");
var orangeLight = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIconLight16.png").ToMcPackAsBytes("iconOrangeLight16");
var green = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIcon4037.png").ToMcPackAsBytes("iconGrenn16");
var blue = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIcon4038.png").ToMcPackAsBytes("iconBlue16");
var pink = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIcon4039.png").ToMcPackAsBytes("iconPink16");
var purple = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIcon4040.png").ToMcPackAsBytes("iconPurpoole16");
var red = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIcon4041.png").ToMcPackAsBytes("iconRed16");
var yellow = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIcon4042.png").ToMcPackAsBytes("iconYellow16");
var cian = Directory.GetCurrentDirectory().ToSingleStringPathname(@".resources\commentsIcon4043.png").ToMcPackAsBytes("iconCian16");

// Order does not matter to the lookups, which search by Id and not by position.
var listIcons = new[] { cian, yellow, red, purple, pink, blue, green, orangeLight, orangeBright, orange }.ToList();

// The Select assigns a new Source on each existing icon object and returns those same objects; no
// copies are made.
if (UseTheme)
    return listIcons.Select(a =>    
        { a.Source = a.Source.AdjustBitmapSourceWithTheme(); return a; }).ToList();

return listIcons;
        }

        /// <summary>
        /// Shorthand that always requests themed icons.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Bitmap GetBitmap(this CommentTagType tag)
        {
return tag.GetBitmap(true);
        }

        /// <summary>
        /// UseTheme is passed on to GetImagesPackIcon. If an Id is not in the loaded list,
        /// FirstOrDefault returns null and the .Data access throws NullReferenceException; tags
        /// outside the ten cases return null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Bitmap GetBitmap(this CommentTagType tag, bool UseTheme)
        {
var icons = GetImagesPackIcon(UseTheme);

switch (tag)
{
    case CommentTagType.Building:
        return icons.FirstOrDefault(a => a.Id == "iconRed16").Data.ToBitmap();
    case CommentTagType.Coordination:
        return icons.FirstOrDefault(a => a.Id == "iconOrangeLight16").Data.ToBitmap();
    case CommentTagType.Design:
        return icons.FirstOrDefault(a => a.Id == "iconOrange16").Data.ToBitmap();
    case CommentTagType.Field:
        return icons.FirstOrDefault(a => a.Id == "iconYellow16").Data.ToBitmap();
    case CommentTagType.Information:
        return icons.FirstOrDefault(a => a.Id == "iconPink16").Data.ToBitmap();
    case CommentTagType.Missing:
        return icons.FirstOrDefault(a => a.Id == "iconCian16").Data.ToBitmap();
    case CommentTagType.Note:
        return icons.FirstOrDefault(a => a.Id == "iconPurpoole16").Data.ToBitmap();
    case CommentTagType.Question:
        return icons.FirstOrDefault(a => a.Id == "iconBlue16").Data.ToBitmap();
    case CommentTagType.Request:
        return icons.FirstOrDefault(a => a.Id == "iconGrenn16").Data.ToBitmap();
    case CommentTagType.Resolved:
        return icons.FirstOrDefault(a => a.Id == "iconOrangeBright16").Data.ToBitmap();
    default:
        return null;
}
        
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Windows.Media.ImageSource GetImage(this CommentTagType tag)
        {
return tag.GetImage(true);
        }
        
        
        /// <summary>
        /// Uses the same tag-to-Id mapping as GetBitmap but returns the WPF Source, which is the
        /// member the UseTheme branch replaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Windows.Media.ImageSource GetImage(this CommentTagType tag, bool UseTheme)
        {
var icons = GetImagesPackIcon(UseTheme);
switch (tag)
{
    case CommentTagType.Building:
        return icons.FirstOrDefault(a => a.Id == "iconRed16").Source;
    case CommentTagType.Coordination:
        return icons.FirstOrDefault(a => a.Id == "iconOrangeLight16").Source;
    case CommentTagType.Design:
        return icons.FirstOrDefault(a => a.Id == "iconOrange16").Source;
    case CommentTagType.Field:
        return icons.FirstOrDefault(a => a.Id == "iconYellow16").Source;
    case CommentTagType.Information:
        return icons.FirstOrDefault(a => a.Id == "iconPink16").Source;
    case CommentTagType.Missing:
        return icons.FirstOrDefault(a => a.Id == "iconCian16").Source;
    case CommentTagType.Note:
        return icons.FirstOrDefault(a => a.Id == "iconPurpoole16").Source;
    case CommentTagType.Question:
        return icons.FirstOrDefault(a => a.Id == "iconBlue16").Source;
    case CommentTagType.Request:
        return icons.FirstOrDefault(a => a.Id == "iconGrenn16").Source;
    case CommentTagType.Resolved:
        return icons.FirstOrDefault(a => a.Id == "iconOrangeBright16").Source;
    default:
        return null;
}

        }
        
        /// <summary>
        /// Returns Missing when the element has no readable comments; otherwise returns the status
        /// of the comment with the latest Created_Modified, so an earlier Question and a later
        /// Resolved yield Resolved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CommentTagType GetLastCommentStatus(this Element elem)
        {
var lst_comm = GetComments(elem);
if (!lst_comm.Any())
    return CommentTagType.Missing;

return lst_comm.OrderByDescending(comm => comm.Created_Modified).FirstOrDefault().CommentStatus;
        }

        /// <summary>
        /// The parameter is decoded twice, first as a list of strings and then each string as a
        /// McComment. Empty or invalid JSON yields an empty list, and results come back newest
        /// first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<McComment> GetComments(this Element el)
        {
var ParQuaveviaComments = el.GetParameterValue(ParameterServices.NameSpaceCommentString);
if (!ParQuaveviaComments.IsNotNullOrEmpty() || !ParQuaveviaComments.IsValidJson())
    return new List<McComment>();

return JsonConvert.DeserializeObject<List<string>>(ParQuaveviaComments).Select(a => JsonConvert.DeserializeObject<McComment>(a)).OrderByDescending(comm => comm.Created_Modified).ToList();
        }
        
        /// <summary>
        /// Writes the same two-level format that GetComments reads and replaces the whole stored
        /// list, so callers must pass every comment they want to keep.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReWriteComments(this Element el, List<McComment> lst_comments)
        {
try
{
    var ParQuaveviaComments = el.LookupParameter(ParameterServices.NameSpaceCommentString);
    // Returns without writing when the parameter is missing, not shared or read-only.
    if (ParQuaveviaComments == null || !ParQuaveviaComments.IsShared || ParQuaveviaComments.IsReadOnly)
        return;

    // Parameter.Set changes the document and so needs an open transaction. Any exception,
    // including one raised when no transaction is open, is caught below and nothing is reported.
    ParQuaveviaComments.Set(lst_comments.Select(comm => comm.ToJson()).ToList().ToJson());
}
catch (Exception ex)
{ }
        }
    }
}
