/*
 * Builds wildcard filters, separated by semicolons, from file types and passes them to the shared
 * file dialog, either to pick a file to open or to choose a path to save to.
 */
using System;
using ComponentLayer;
using System.Collections.Generic;

namespace TELVAREN.IntelliSpace.Qt
{
	public static class FileHelper
	{
		public static string PickFile() 
		{
			return PickFile(EFileType.Any);
		}
		
		/// <summary>
		/// Example: a type that parses to "png" and "jpg" gives "*.png;*.jpg". A type whose parser
		/// returns null gives an empty filter.
		/// </summary>
		private static string CreateFilter(EFileType fileType)
		{
			string filter = "";
			if (fileType == EFileType.All)
			{
				// For All, the extensions of every enum name, All itself included, are joined into
				// one filter.
				foreach (string str in System.Enum.GetNames(typeof(EFileType)))
				{
					List<string> extensions = EFileTypeParser.Parse((EFileType)System.Enum.Parse (typeof(EFileType),str));
					if (extensions != null)
										{
						foreach (string ext in extensions)
												{
												filter += ((filter.Length > 0) ? ";" : "") + "*."+ext;
												}
					}
					 
				}
			} else
			{
				List<string> extensions = ComponentLayer.EFileTypeParser.Parse(fileType);
				if(extensions != null)
				{
					foreach (string ext in extensions)
					{
						filter += ((filter.Length > 0) ? ";" : "") + "*."+ext;
					}
				}
			}
			
			return filter;
		}
		
		public static string PickFile(EFileType fileType) 
		{
			return CyFileDialog.Instance.ShowOpenFileDialog(CreateFilter(fileType));
		}
		
		public static string SaveFileDialog()
		{
	        // Without a type, saving uses the Pdf filter.
	        return SaveFileDialog(EFileType.Pdf);
		}
        
        public static string SaveFileDialog(EFileType type)
		{
	        return SaveFileDialog(CreateFilter(type));
		}
        
        /// <summary>
        /// A raw filter string, such as "*.mp4", is passed through unchanged.
        /// </summary>
        public static string SaveFileDialog(String filter)
        {
            return CyFileDialog.Instance.ShowSaveFileDialog(filter);
        }
	}
}
