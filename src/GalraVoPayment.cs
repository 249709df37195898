/*
 * Opens a payment page in a full-screen web view created from a prefab. The loading screen stays
 * up until RequestsManager's first callback hides it and refreshes the frame. Success and failure
 * are forwarded to the caller, and the last callback drops the web view reference.
 */
using UnityEngine;





public class GalraVoPayment : MonoBehaviour
	{
	private UniWebView webView;
	public UniWebView webViewPrefab;

	public void ServePaymentWebpage(string _url, System.Action successCallback, System.Action<string, string> failureCallback)
		{
		InterfaceManager.Instance.ShowLoadingScreen(true);

		webView = UniWebView.Instantiate(webViewPrefab);

		webView.Frame = new Rect(0, 0, Screen.width, Screen.height);
		webView.ReferenceRectTransform = this.transform as RectTransform;


		// Undoes JSON slash escaping, so "a\/b" becomes "a/b".
		string actualUrl = _url.Replace("\\/", "/");
		Debug.Log(actualUrl);
		webView.urlOnStart = actualUrl;
		
		RequestsManager.WebpageRequest(actualUrl, webView, delegate
			{
			InterfaceManager.Instance.ShowLoadingScreen(false);

			webView.UpdateFrame();

			}, 
			delegate 
				{
				successCallback?.Invoke();
				}, 
			delegate (string errReason, string errCode) 
				{
				failureCallback?.Invoke(errReason, errCode);
				}
			, delegate { webView = null; });
		}
	}
