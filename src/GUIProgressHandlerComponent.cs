/*
 * Base for components notified at three progress stages.
 */
using UnityEngine;

public abstract class GUIProgressHandlerComponent : MonoBehaviour
{
	public abstract void OnPreProgress();
	public abstract void OnInProgress();
	public abstract void OnPostProgress();
}
