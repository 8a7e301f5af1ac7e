/*
 * Lets a UI button close the editor's simulated ad. It calls the provider's OnClose while this
 * component is enabled.
 */
using Zalletra;
using Zalletra.Tools.UIElements;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zalletra.Systems.Ads.Providers
{
	public class AdProvider_EditorCloseButton : ButtonElement
	{
		[BoxGroup("Ad System", true, false, 0), SerializeField, AssetsOnly]
		private AdProvider_Editor _editorAdProvider;

		/// <summary>
		/// Enable and disable pass the same method of the same asset, so subscription and
		/// unsubscription name one handler.
		/// </summary>
		private void OnEnable()
		{
			base.SubscribeToClick(this._editorAdProvider.OnClose);
		}

		private void OnDisable()
		{
			base.UnsubscribeToClick(this._editorAdProvider.OnClose);
		}
	}
}
