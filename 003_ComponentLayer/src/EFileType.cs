/*
 * Lists the file categories; the members after OpenSupported are aliases that share an earlier
 * member's value, so, for example, Pdf and Document compare equal.
 */
namespace ComponentLayer
{
    public enum EFileType
    {
        Image,
        Folder,
        TELVARENImage,
        Video,
        Document,
        All,
        SaveSupported,
        OpenSupported,
        /// <summary>
        /// The project file, saved as .cnp.
        /// </summary>
        ePROJECT = Folder,
        CNP = Folder,
        eIMAGE = Image,
        eMOVIE = Video,
        ePALETTE = TELVARENImage,
        Any = All,
        Pdf = Document
    }
}
