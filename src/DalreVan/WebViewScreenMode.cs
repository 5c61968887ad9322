/*
 * Two web view screen modes: FullScreen and View.
 */
using UnityEngine;




namespace DalreVan {
	public enum WebViewScreenMode {
		FullScreen, View
	}
}
