/*
 * Shows a Qt open or save file dialog and blocks until the FilenamePicked event delivers a name,
 * which is returned to the caller. The singleton's constructor subscribes to that event once, and
 * every call waits on the name the handler stores.
 */
namespace TELVAREN.IntelliSpace.Qt
{
	public class CyFileDialog
	{
		private static CyFileDialog _Instance;
		
		private string PickedFilename;
	
		public static CyFileDialog Instance
		{
			get
			{
				if(_Instance == null)
				{
					_Instance = new CyFileDialog();
				}
				return _Instance;
			}
		}
		
		private CyFileDialog ()
		{
			QtInterface.Instance.FilenamePicked += delegate(object source, string text) 
			{
				PickedFilename = text;
			};
		}
		
		public string ShowOpenFileDialog(string filter)
		{
			return ShowFileDialog(false, filter);
		}
		
		public string ShowSaveFileDialog(string filter)
		{
			return ShowFileDialog(true, filter);
		}
		
		private string ShowFileDialog(bool isSaveFile, string filter)
		{
			// Clearing the name first means the wait below can end only on a name delivered after
			// this call starts.
			PickedFilename = null;
			
			if(isSaveFile)
			{
				QtInterface.QShowSaveFileDialog(filter);				
			}
			else
			{
				QtInterface.QShowOpenFileDialog(filter);
			}
			// Needed as we are not picking up the event on Linux
			while (PickedFilename == null) {
				QtInterface.QProcessEvents ();
			}
			
			return PickedFilename;
		}
	}
}
