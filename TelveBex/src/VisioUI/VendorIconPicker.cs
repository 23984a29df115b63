/*
 * Lets the user choose an icon image and keeps it ready to store in the vendor icons directory.
 * PickImage opens a file dialog, loads the chosen GIF or JPEG, shrinks it when enabled so its
 * longer side is 50 pixels, and remembers the full path. The SelectedImageName setter instead
 * loads an image by file name from the icons directory, falling back to UnknownImage.
 * StoreSelectedImage then saves a picked image into the icons directory under an unused name and
 * keeps only that file name. Each public method traces or processes an error and rethrows it as a
 * VelteviaException.
 */
using System;
using TelveBex.Engine.Context;
using TelveBex.Utility;
using System.Drawing;
using System.IO;
using TelveBex.Utility.Language;

namespace TelveBex.VisioUI
{
	public class VendorIconPicker
	{
		/// <summary>
		/// File name reported when nothing is selected; the setter maps this name back to null.
		/// </summary>
		public static string UnknownImage = "Unknown.gif";

		VendorContext _VendorContext = new VendorContext();

		/// <summary>
		/// Null means no selection; after PickImage it holds a full path, after StoreSelectedImage
		/// a bare file name.
		/// </summary>
		private string SelectedIconFile = null;
		private System.Drawing.Image _SelectedImage = null;
		private bool _ShrinkImage = true;

		public VendorIconPicker()
		{
		}

		public Image SelectedImage
		{
			get
			{
				return _SelectedImage;
			}
		}

		public bool ShrinkImage
		{
			get
			{
				return this._ShrinkImage;
			}
			set
			{
				this._ShrinkImage = value;
			}
		}

		public string SelectedImageName
		{
			get
			{
				if (SelectedIconFile == null)
					return UnknownImage;
				else
					return SelectedIconFile;
			}
			set
			{
				try
				{
					if (value == UnknownImage)
					{
						SelectedIconFile = null;
					}
					else
					{
						SelectedIconFile = value;
					}
					// The check uses the passed value rather than SelectedIconFile; a name not
					// found in the icons directory becomes UnknownImage, so that image is loaded
					// instead.
					if (Utilities.CheckForFile(_VendorContext.GetIconsDirectory + value, false) == false)
					{
						SelectedIconFile = UnknownImage;
					}
					_SelectedImage = Image.FromFile(Path.GetFullPath(_VendorContext.GetIconsDirectory + this.SelectedIconFile));
				}
				catch (VelteviaException ex)
				{
					ex.TraceError();
					throw ex;
				}
				catch (Exception ex)
				{
					// Any other exception is wrapped, so callers only ever see VelteviaException.
					VelteviaException exception = new VelteviaException(ex);
					exception.ProcessError();
					throw exception;
				}
			}
		}

		public void StoreSelectedImage()
		{
			try
			{
				// Nothing is stored when nothing is selected or the selection is UnknownImage.
				if (SelectedIconFile != null)
				{
					FileInfo selIcon = new FileInfo(SelectedIconFile);

					string iconName = selIcon.Name;

					if ((iconName.Equals(UnknownImage) == false))
					{
						// The full paths are compared, ignoring case and a trailing separator. An
						// image already in the icons directory is only reduced to its file name; any
						// other image is saved into the directory.
						if (String.Compare(selIcon.DirectoryName, Path.GetFullPath(_VendorContext.GetIconsDirectory).TrimEnd(new char[] { Path.DirectorySeparatorChar }), true) != 0)
						{
							string uniqueIconName = iconName;

							bool bGoing = false;
							int intI = 0;

							// Each try rebuilds the name from the original, so if icon.gif and
							// icon1.gif both exist the loop tries icon1.gif, then icon2.gif, and
							// stops there.
							do
							{
								if (Utilities.CheckForFile(_VendorContext.GetIconsDirectory + uniqueIconName, false) == false)
								{
									bGoing = false;
								}
								else
								{
									intI++;
									uniqueIconName = iconName.Substring(0, iconName.Length - selIcon.Extension.Length) + intI.ToString() + selIcon.Extension;
									bGoing = true;
								}
							}
							while (bGoing);

							// _SelectedImage must already be loaded, as PickImage or the setter
							// does.
							_SelectedImage.Save(Path.GetFullPath(_VendorContext.GetIconsDirectory + uniqueIconName));
							SelectedIconFile = uniqueIconName;
						}
						else
						{
							SelectedIconFile = iconName;
						}
					}
				}
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException exception = new VelteviaException(ex);
				exception.ProcessError();
				throw exception;
			}
		}

		public void PickImage()
		{
			try
			{
				String imagePath = Utilities.GetOpenFileName("GIF(*.GIF)|*.gif|JPEG(*.jpg;*.jpeg)|*.jpg;*.jpeg", ".gif", "Select icon", _VendorContext.GetIconsDirectory);
				// An empty path leaves the current image and name unchanged.
				if (imagePath.Length > 0)
				{
					Image pickedImage = Image.FromFile(Path.GetFullPath(imagePath));
					bool bShrinkImage = false;
					if (_ShrinkImage)
					{
						int width = pickedImage.Width;
						int height = pickedImage.Height;

						// Only images wider or taller than 50 pixels are shrunk, the longer side to
						// 50. The 50d forces floating-point division, so 200 by 100 gives 50 by 25.
						if ((width > 50) || (height > 50))
						{
							bShrinkImage = true;

							// Subtracting 50 from both sides keeps their order, so this just picks
							// the longer side, with ties going to width: 80 by 80 becomes 50 by
							// 50.
							int iWidth = width - 50;
							int iHeight = height - 50;
							if (iWidth >= iHeight)
							{
								height = Convert.ToInt32(50d * height / width);
								width = 50;
							}
							else
							{
								width = Convert.ToInt32(50d * width / height);
								height = 50;
							}
						}
						if (bShrinkImage)
						{
							Image.GetThumbnailImageAbort myCallback =
							   new Image.GetThumbnailImageAbort(ThumbnailCallback);
							pickedImage = pickedImage.GetThumbnailImage(width, height, myCallback, IntPtr.Zero);
						}
					}
					this._SelectedImage = pickedImage;
					// The full path is kept so StoreSelectedImage can compare its directory with
					// the icons directory.
					SelectedIconFile = imagePath;

				}
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException exception = new VelteviaException(ex);
				exception.ProcessError();
				throw exception;
			}
		}

		/// <summary>
		/// Passed to GetThumbnailImage as its abort callback; it returns false in every case.
		/// </summary>
		public bool ThumbnailCallback()
		{
			return false;
		}
	}
}
