/*
 * Defines what a page controller must offer: screen size and ratio, setup and layout, animation
 * and event wiring, teardown, web-service sends, and loader and alert display.
 */
namespace EvtaNix.bl.contracts
{
	public interface IPageController
	{
		bool Disposed { get; }
		bool ViewReleased { get; }

		int DisplayWidth { get; }

		int DisplayHeight { get; }

		float ScreenRatio { get; }

		int WSRequestsTries { get; }

		void Initialize ();
		void UpdateLayout ();

		void StartAnimations ();
		void StopAnimations ();

		void SetEvents ();
		void UnsetEvents ();

		void DisposeEx (bool dismissController);
		void Free ();

		/// <summary>
		/// T must implement IWSInfoEntity, so each result carries a status code and a message.
		/// </summary>
		void SendData<T>() where T : IWSInfoEntity;

		void ShowLoader (string message = null, bool showProgress = false);
		void HideLoader ();

		void ShowAlert (string message, string tag = "");
		void OnAlertDismiss (string tag);
	}
}
