using System;
using System.IO;
using System.Threading.Tasks;

namespace EvtaNix.bl.contracts
{
	/// <summary>
	/// What the user chose in the profile picture dialog.
	/// </summary>
	public enum EditImageChoise
	{
		Camera,
		Library,
		DeleteProfilePicture
	}

	public class EditImageDialogEventArgs : EventArgs
	{
		public EditImageChoise choise { get; set; }
	}

	/// <summary>
	/// Platform side of the profile picture editing driven by EditImageManager.
	/// </summary>
	public interface IEditImage
	{
		byte[] imgBytes { get; set; }
		string tempFilePath { get; set; }

		void Crop ();
		Task<bool> SaveImageToDevice ();
		void PluginError ();
		void SetImgProfileToView (Stream fs);
		byte[] GetBytesForServer ();
		void ByteResponseSuccess (byte[] byteArray);
	}
}
