/*
 * Handles a page's profile picture: a photo comes from the gallery or camera, an IEditImage crops
 * it, then it is sent to the server, saved locally or deleted. PickImage and TakePhoto pass the
 * chosen file to CropFile, which stores its path on the editor and calls Crop. ChangeImageRequest
 * later sends the editor's imgBytes through ApplicationManagerBase with this object as callback.
 * ResponseSuccess records the returned image name and, while imgBytes is still set, saves the
 * picture to the device before passing the reply on. Every other IWSDelegate callback is forwarded
 * to the owner's delegate.
 */
using Android.App;
using Android.Graphics;
using Android.Provider;
using System;
using System.IO;
using System.Threading.Tasks;
using EvtaNix.bl.contracts;
using Xamarin;
using EvtaNix.bl;
using Android.Content;
using Resource = EvtaNix.Zensarel.Concorso.Droid.Resource;

namespace EvtaNix.Libs.Shared {
    public class EditImageManager : IWSDelegate {

        /// <summary>
        /// Editor view that holds tempFilePath and imgBytes and does the cropping, saving and
        /// display.
        /// </summary>
        IEditImage editImage;
        IPageController owner;
        IWSDelegate ownerWSDelegate;


        public EditImageManager(IPageController owner, IEditImage editImageInterface, IWSDelegate ownerWSDelegate) {
            editImage = editImageInterface;
            this.owner = owner;
            this.ownerWSDelegate = ownerWSDelegate;
        }

        /// <summary>
        /// Deletes the local profile picture, refreshes the view and asks the server to clear the
        /// image. It must be called on a thread with a SynchronizationContext (the UI thread),
        /// because FromCurrentSynchronizationContext throws otherwise; the continuation then runs
        /// there, where HideLoader and the view update touch the UI.
        /// </summary>
        public async Task DeleteImg() {
            {
                owner.ShowLoader(null, false);
                var deleted = false;
                // The file delete runs on a pool thread, and any exception only sets deleted to false,
                // so failures reach the user through PluginError rather than as a thrown error.
                await Task.Factory.StartNew(() => {
                    try {
                        string avatarPicFilename = ApplicationManagerBase.GetImgProfileFullPath();
                        if (File.Exists(avatarPicFilename)) {
                            File.Delete(avatarPicFilename);
                        }
                        deleted = true;
                    } catch {
                        deleted = false;
                    }
                }).ContinueWith(t => {
                    owner.HideLoader();
                    if (deleted) {
                        SetImgProfileToView();
                        DeleteImage();
                    } else {
                        editImage.PluginError();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Picks a photo from the gallery and crops it; nothing happens when the user cancels.
        /// </summary>
        public async Task PickImage() {
            try {
                CropFile(await Plugin.Media.CrossMedia.Current.PickPhotoAsync());
            } catch (Exception err) {
                Insights.Report(err);
                editImage.PluginError();
            }
        }

        /// <summary>
        /// Takes a photo with the camera and crops it; nothing happens when the user cancels.
        /// </summary>
        public async Task TakePhoto() {
            try {
                CropFile(await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions { Directory = "Concorso", Name = "imgProfile_camera.jpg" }));
            } catch (Exception err) {
                Insights.Report(err);
                editImage.PluginError();
            }
        }

        /// <summary>
        /// The plugin's file (a copy in the app's storage) becomes tempFilePath, deleted once the
        /// cropped picture is saved.
        /// </summary>
        private void CropFile(Plugin.Media.Abstractions.MediaFile file) {
            if (file == null)
                return;
            editImage.tempFilePath = file.Path;
            file.Dispose();
            editImage.Crop();
        }

        /// <summary>
        /// Nulls imgBytes before sending, so the WSEditImage reply takes the plain forwarding
        /// branch in ResponseSuccess instead of saving a picture.
        /// </summary>
        private void DeleteImage() {
            editImage.imgBytes = null;
            owner.SendData<WSEditImage>();
        }

        /// <summary>
        /// Saves without checking the result or clearing the editor's state; SetProfileImage does
        /// both.
        /// </summary>
        public async Task SaveImageToDevice() {
            owner.ShowLoader(null, false);
            await editImage.SaveImageToDevice();
            owner.HideLoader();
        }

        /// <summary>
        /// async void: ResponseSuccess returns at the first await, and the owner gets its success
        /// callback only after the save, whether or not it saved.
        /// </summary>
        private async void SaveImageToDeviceAsync(IWSInfoEntity response, bool hideLoader = true) {
            await SetProfileImage();
            ownerWSDelegate.ResponseSuccess(response, hideLoader);
        }

        /// <summary>
        /// Clearing imgBytes on success makes later replies skip the save branch in
        /// ResponseSuccess; on failure both fields stay set and the editor reports an error.
        /// </summary>
        public async Task<bool> SetProfileImage() {
            owner.ShowLoader(null, false);
            var saved = await editImage.SaveImageToDevice();
            owner.HideLoader();
            if (saved) {
                editImage.tempFilePath = string.Empty;
                editImage.imgBytes = null;
            } else {
                editImage.PluginError();
            }
            return saved;
        }

        public void SetImgProfileToView() {
            if (ApplicationManagerBase.IsLogged) {
                // The stream is disposed as soon as the editor call returns, so the editor must
                // read it synchronously.
                using (FileStream imgStream = ApplicationManagerBase.GetImgProfile()) {
                    editImage.SetImgProfileToView(imgStream);
                }
            } else {
                editImage.SetImgProfileToView(null);
            }
        }

        /// <summary>
        /// Drops the three references; methods that use them afterwards meet null, and only the
        /// alert path in ResponseSuccess checks owner.
        /// </summary>
        public void DisposeEx() {
            editImage = null;
            owner = null;
            ownerWSDelegate = null;
        }

        public void ChangeImageRequest() {
            ApplicationManagerBase.ChangeImageRequest(editImage.imgBytes, this);
        }
        public void LoadImageFromUrl(string url) {
            ApplicationManagerBase.LoadImageFromUrl(url, this);
        }

        public byte[] GetBytesForServer() {
            return editImage.GetBytesForServer();
        }

        /// <summary>
        /// Stores the server's image name first. Any exception, including one from a response that
        /// isn't a WSEditImage, is reported and shown as an alert, and ownerWSDelegate then hears
        /// nothing.
        /// </summary>
        public void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true) {
            try {
                ApplicationManagerBase.ImgProfileServerName = (response as WSEditImage).img;
                // With imgBytes still set the picture is saved locally first; after DeleteImage or
                // a completed save it is null and the reply is forwarded at once.
                if (editImage.imgBytes != null) {
                    SaveImageToDeviceAsync(response, hideLoader);
                } else {
                    ownerWSDelegate.ResponseSuccess(response, hideLoader);
                }
            } catch (Exception err) {
                Insights.Report(err);
                if (owner != null) {
                    owner.ShowAlert(Application.Context.GetString(Resource.String.picture_profile_description), string.Empty);
                }
            }
        }

        public void StringResponseSuccess<T>(string response) where T : IWSInfoEntity {
            ownerWSDelegate.StringResponseSuccess<T>(response);
        }

        public void ResponseInfoError(IWSInfoEntity response) {
            ownerWSDelegate.ResponseInfoError(response);
        }

        public void TokenUpdateSuccess<T>() where T : IWSInfoEntity {
            ownerWSDelegate.TokenUpdateSuccess<T>();
        }
        public void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "") where T : IWSInfoEntity {
            ownerWSDelegate.ResponseError<T>(error, showError, tag);
        }

        public void AuthorizationError() {
            ownerWSDelegate.AuthorizationError();
        }
        public void NoConnection() {
            ownerWSDelegate.NoConnection();
        }

        public void ByteResponseSuccess(IWSInfoEntity info, byte[] byteArray) {
            editImage.ByteResponseSuccess(byteArray);
            ownerWSDelegate.ByteResponseSuccess(info, byteArray);             
        }

        public void ReportError(Exception e, System.Collections.Generic.Dictionary<string, string> dictionary = null) {
            ownerWSDelegate.ReportError(e, dictionary);
        }
    }
}
