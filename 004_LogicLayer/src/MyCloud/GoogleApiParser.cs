/*
 * Pulls image search results out of JSON text with regular expressions instead of a JSON parser. A
 * first pass creates one CloudImageInfo per unescapedUrl match, in document order. Each later pass
 * walks its own key's matches and gives the i-th value to the i-th entry, so fields are paired
 * only by position. Values beyond the number of entries are ignored. The thumbnail URL pass must
 * run before the title and thumbnail size passes, because only it creates Thumbnail objects, and
 * all sizes stay strings.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace LogicLayer.MyCloud
{
    public static class GoogleApiParser
    {
        public static List<CloudImageInfo> ParseImages(string jsonImages)
        {
            // Every "$" and "+" is dropped before matching, so these characters are gone from every
            // URL, title and size that follows.
            jsonImages = jsonImages.Replace("$", "").Replace("+", "");
            List<CloudImageInfo> output = new List<CloudImageInfo>();
            Regex UnescapedUrlRegex = new Regex("\"+unescapedUrl+\":\"+http://([/a-zA-Z0-9\\-]*\\.)+([/a-zA-Z0-9\\?\\\\_:%\\-\\.])*", RegexOptions.IgnoreCase);
            Regex WidthRegex = new Regex("\"+width+\":\"[0-9]+");
            Regex HeightRegex = new Regex("\"+height+\":\"[0-9]+");
            // Unlike width and height, these allow zero digits, so an empty size string can be
            // stored.
            Regex TbWidthRegex = new Regex("\"+tbWidth+\":\"[0-9]*");
            Regex TbHeightRegex = new Regex("\"+tbHeight+\":\"[0-9]*");
            Regex TitleRegex = new Regex("\"+titleNoFormatting+\":\"[/a-zA-Z0-9!:\\|\\+\\-\\s]*([/a-zA-Z0-9(\\)\\+\\s\\|:,\\.\\\\_\\;\\!%\\-]*)*\"", RegexOptions.IgnoreCase);
            Regex TbUrlRegex = new Regex("\"+tbUrl+\":\"+http://[/a-zA-Z0-9\\-]*\\.([/a-zA-Z0-9\\?\\\\_:%\\-\\.])*\"", RegexOptions.IgnoreCase);

            MatchCollection mc = UnescapedUrlRegex.Matches(jsonImages);
            foreach (Match matchData in mc)
            {
                // Captures of a Match holds just the whole match, so this inner loop runs once per
                // match.
                foreach (Capture cap in matchData.Captures)
                {
                    //detect JsonElement which includes Url
                    string[] Urls = Regex.Split(cap.Value, ":+\\\"");
                    CloudImageInfo info = new CloudImageInfo();
                    info.Url = HttpUtility.HtmlDecode(Urls[1]).Replace("\"", "").Replace("\\u003d", "=");
                    output.Add(info);
                }
            }

            int i = 0;
            // The counter restarts at 0 for every key, so each pass aligns with the first image
            // again.
            mc = TbUrlRegex.Matches(jsonImages);
            foreach (Match matchData in mc)
            {
                foreach (Capture cap in matchData.Captures)
                {
                    //detect JsonElement which includes Thumbnail Url 
                    string[] tbUrls = Regex.Split(cap.Value, ":+\\\"");
                    // Thumbnail URLs beyond the number of images are dropped, and a Thumbnail
                    // object is only created here.
                    if (i < output.Count && output[i] != null)
                    {
                        CloudImageInfo thumbInfo = new CloudImageInfo();
                        thumbInfo.Url = tbUrls[1].Replace("\"", "").Replace("\\u003d", "=");
                        output[i].Thumbnail = thumbInfo;
                    }
                    i++;
                }
            }

            i = 0;
            mc = WidthRegex.Matches(jsonImages);
            foreach (Match matchData in mc)
            {
                foreach (Capture cap in matchData.Captures)
                {
                    //detect JsonElement which includes Width
                    string[] Widths = Regex.Split(cap.Value, ":+\\\"");
                    if (i < output.Count && output[i] != null)
                    {
                        // For "width":"640 the split gives "width" and 640, so Width becomes
                        // "640".
                        output[i].Width = Widths[1];
                    }
                    i++;
                }
            }

            i = 0;
            mc = HeightRegex.Matches(jsonImages);
            foreach (Match matchData in mc)
            {
                foreach (Capture cap in matchData.Captures)
                {
                    //detect JsonElement which includes Height
                    string[] Heights = Regex.Split(cap.Value, ":+\\\"");
                    if (i < output.Count && output[i] != null)
                    {
                        output[i].Height = Heights[1];
                    }
                    i++;
                }
            }

            i = 0;
            mc = TitleRegex.Matches(jsonImages);
            foreach (Match matchData in mc)
            {
                foreach (Capture cap in matchData.Captures)
                {
                    //detect JsonElement which includes Title
                    string[] Titles = Regex.Split(cap.Value, ":+\\\"");
                    if (i < output.Count && output[i] != null)
                    {
                        // Quotes are removed for the image title, but Thumbnail.Title gets the
                        // split text as it stands, closing quote included.
                        output[i].Title = Titles[1].Replace("\"", "");
                        if (output[i].Thumbnail != null)
                        {
                            output[i].Thumbnail.Title = Titles[1];
                        }
                    }
                    i++;
                }
            }

            i = 0;
            mc = TbWidthRegex.Matches(jsonImages);
            foreach (Match matchData in mc)
            {
                foreach (Capture cap in matchData.Captures)
                {
                    //detect JsonElement which includes Thumbnail Width
                    string[] tbWidths = Regex.Split(cap.Value, ":+\\\"");
                    // Entries whose Thumbnail was never created by the tbUrl pass get no thumbnail
                    // width.
                    if (i < output.Count && output[i] != null && output[i].Thumbnail != null)
                    {
                        output[i].Thumbnail.Width = tbWidths[1];
                    }
                    i++;
                }
            }

            i = 0;
            mc = TbHeightRegex.Matches(jsonImages);
            foreach (Match matchData in mc)
            {
                foreach (Capture cap in matchData.Captures)
                {
                    //detect JsonElement which includes Thumbnail Height
                    string[] tbHeights = Regex.Split(cap.Value, ":+\\\"");
                    if (i < output.Count && output[i] != null && output[i].Thumbnail != null)
                    {
                        output[i].Thumbnail.Height = tbHeights[1];
                    }
                    i++;
                }
            }

            return output;
        }
    }

    /// <summary>
    /// Plain holder for one image or thumbnail. Thumbnail nests a second instance for the small
    /// version, and the parser never sets DownloadPath.
    /// </summary>
    public class CloudImageInfo
    {
        public virtual string Url
        { get; set; }

        public virtual string Width
        { get; set; }

        public virtual string Height
        { get; set; }

        public virtual string Title
        { get; set; }

        public virtual string DownloadPath
        { get; set; }

        public virtual CloudImageInfo Thumbnail
        { get; set; }

        public CloudImageInfo()
        {
        }

        public override string ToString()
        {
            // A null Thumbnail prints as empty text; a set one prints through its own ToString.
            return string.Format("[CloudImage: Url={0}, Width={1}, Height={2}, Title={3}, Thumbnail={4}]", Url, Width, Height, Title, Thumbnail);
        }
    }

}
