/*
 * Maps each comment tag to one of ten coloured 16-pixel icons read from disk, and reports the tag of
 * an element's newest comment. The comments themselves are read and written by CaltatraComments.Storage.cs
 * (one comment a line in the shared parameter McCm_Comments); GetLastCommentStatus uses its GetComments.
 * GetBitmap and GetImage both call GetImagesPackIcon and pick an icon by its Id string, so the
 * labels given when loading must match the lookups exactly.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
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
    public static partial class CaltatraComments
    {
        /// <summary>
        /// Reads all ten icon files again on every call, from .resources in the folder of this library's
        /// assembly (McData.__ASSEMBLYDIRECTORY).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<McPackIcon> GetImagesPackIcon(bool UseTheme)
        {
// Each label passed here appears verbatim as an Id in the lookups in GetBitmap and GetImage,
// including iconGrenn16 and iconPurpoole16, so a label changed here must also change there.
var orange = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIcon16.png").ToMcPackAsBytes("iconOrange16");
var orangeBright = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIconBright16.png").ToMcPackAsBytes("iconOrangeBright16");
var orangeLight = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIconLight16.png").ToMcPackAsBytes("iconOrangeLight16");
var green = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIcon4037.png").ToMcPackAsBytes("iconGrenn16");
var blue = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIcon4038.png").ToMcPackAsBytes("iconBlue16");
var pink = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIcon4039.png").ToMcPackAsBytes("iconPink16");
var purple = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIcon4040.png").ToMcPackAsBytes("iconPurpoole16");
var red = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIcon4041.png").ToMcPackAsBytes("iconRed16");
var yellow = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIcon4042.png").ToMcPackAsBytes("iconYellow16");
var cian = McData.__ASSEMBLYDIRECTORY.FullName.ToSingleStringPathname(@".resources\commentsIcon4043.png").ToMcPackAsBytes("iconCian16");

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

        // The tag each icon stands for (the pairs of GetBitmap): a comment's ImagePackIcon names its status.
        internal static readonly Dictionary<string, CommentTagType> IconTags = new Dictionary<string, CommentTagType> {
            ["iconRed16"] = CommentTagType.Building, ["iconOrangeLight16"] = CommentTagType.Coordination, ["iconOrange16"] = CommentTagType.Design,
            ["iconYellow16"] = CommentTagType.Field, ["iconPink16"] = CommentTagType.Information, ["iconCian16"] = CommentTagType.Missing,
            ["iconPurpoole16"] = CommentTagType.Note, ["iconBlue16"] = CommentTagType.Question, ["iconGrenn16"] = CommentTagType.Request,
            ["iconOrangeBright16"] = CommentTagType.Resolved };

        // A relative path written with '\\' joined to a folder, in the separators of the running system.
        static string ToSingleStringPathname(this string dir, string relative) => Path.Combine(dir, relative.Replace('\\', Path.DirectorySeparatorChar));
        static McPackIcon ToMcPackAsBytes(this string path, string id) => new McPackIcon(id, File.ReadAllBytes(path));
        static System.Drawing.Bitmap ToBitmap(this byte[] data) => new System.Drawing.Bitmap(new MemoryStream(data));
        // The comment icons are coloured tags drawn to read on both the light and the dark theme: kept as they are.
        static System.Windows.Media.ImageSource AdjustBitmapSourceWithTheme(this System.Windows.Media.ImageSource source) => source;
    }

    // An icon read from a PNG file: its id, the file's bytes and the WPF image made from them when first asked for.
    public partial class McPackIcon
    {
        object source;
        public string Id { get; }
        public byte[] Data { get; }
        public System.Windows.Media.ImageSource Source { get => (System.Windows.Media.ImageSource)(source ??= McImage.NewBitmapImage(new System.Drawing.Bitmap(new MemoryStream(Data)), 16)); set => source = value; }
        public McPackIcon(string id, byte[] data) { Id = id; Data = data; }
    }
}
