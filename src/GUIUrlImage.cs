/*
 * Shows an image fetched by URL on the sibling Image as its override sprite. LoadImage cancels any
 * running load and starts a coroutine. The coroutine shows an optional indicator, frees the
 * previous sprite, awaits the cached-or-downloaded texture, and records the URL only on success,
 * so a failed URL can be retried.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Nornevia.Backbone.Core;

[RequireComponent(typeof(Image))]
public class GUIUrlImage : MonoBehaviour 
{
	private Image image;
	private string loadedImageUrl;
	[SerializeField]
	private GameObject loadingIndicator;

	private void Awake()
	{
		this.image = GetComponent<Image>();
	}

	private IEnumerator LoadImageRoutine(string url)
	{			
		// Asking again for the URL already shown does nothing.
		if(!string.IsNullOrEmpty(url) && image != null && url != loadedImageUrl)
		{
			if(loadingIndicator != null)	
			{
				loadingIndicator.SetActive(true);
			}

			if(loadedImageUrl != null)	
			{
				Sprite oldImageSprite = image.overrideSprite;
				image.overrideSprite = null;
				Destroy(oldImageSprite);
				loadedImageUrl = null;
			}

			AsyncOperation<Texture2D> loadTextureOperation = ResourceCache.LoadResourceTextureFromCacheOrUrl(url, 0, true);
			yield return loadTextureOperation;

			if(loadingIndicator != null)	
			{
				loadingIndicator.SetActive(false);
			}

			if(loadTextureOperation.ReturnValue != null)
			{
				Texture2D texture = loadTextureOperation.ReturnValue;
				image.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));			
				loadedImageUrl = url;
			}
		}
	}

	public void LoadImage(string url)
	{
		// Coroutines cannot start on an inactive object, so calls made while disabled are dropped.
		if(this.isActiveAndEnabled)
		{
			// A newer address replaces a load still in progress.
			StopAllCoroutines();
			StartCoroutine(LoadImageRoutine(url));
		}
	}
}
