using System.Collections.Generic;
using System.IO;

namespace ComponentLayer
{
    /// <summary>
    /// Maps file types to their extensions (without the dot) and a file's extension back to its
    /// type. The first extension of a type is the one files of that type are written with.
    /// </summary>
    public static class EFileTypeParser
    {
        /// <summary>
        /// Types in the order a path's extension is looked up; a project is found before an image.
        /// </summary>
        private static readonly EFileType[] LookupOrder =
            { EFileType.Folder, EFileType.TELVARENImage, EFileType.Image, EFileType.Video, EFileType.Document };

        /// <summary>
        /// Null for a type that has no extensions of its own (All, SaveSupported, OpenSupported).
        /// </summary>
        public static List<string> Parse(EFileType type)
        {
            switch (type)
            {
                case EFileType.Folder:
                    return new List<string> { "cnp", "isproj" };
                case EFileType.TELVARENImage:
                    return new List<string> { "cnpi" };
                case EFileType.Image:
                    return new List<string> { "png", "jpg", "jpeg", "gif", "bmp" };
                case EFileType.Video:
                    return new List<string> { "mp4", "avi", "mov", "mkv", "webm", "ogv" };
                case EFileType.Document:
                    return new List<string> { "isproj", "docx", "pptx", "xlsx", "png", "jpg" };
                default:
                    return null;
            }
        }

        /// <summary>
        /// The type of a file by its extension; All when the extension is not known.
        /// </summary>
        public static EFileType Parse(string path)
        {
            string ext = Path.GetExtension(path ?? "").TrimStart('.').ToLowerInvariant();
            foreach (EFileType type in LookupOrder)
            {
                if (Parse(type).Contains(ext)) return type;
            }
            return EFileType.All;
        }
    }
}
