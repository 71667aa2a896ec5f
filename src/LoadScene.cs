/*
 * Loads a scene by name in the background. A coroutine reports the load progress once per frame
 * and fires complete when the operation finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class LoadScene : MonoBehaviour
{
	[Tooltip("Invoked periodically while level loads; receives progress in range 0-1.")]
	public FloatEvent progress;
    [Tooltip("Invoked when the loading of the level is complete.")]
    public UnityEvent complete;

	public void Load(string sceneName)
	{
		// The coroutine runs on this component, so deactivating or destroying its object stops the
		// reporting.
		StartCoroutine(LoadAsync(sceneName));
	}
	
	IEnumerator LoadAsync(string sceneName)
	{
		AsyncOperation async = Application.LoadLevelAsync(sceneName);
		// Each pass reports the current progress and then waits one frame.
		while (!async.isDone)
		{
			if (progress != null)
				progress.Invoke(async.progress);
			yield return null;
		}
        // Fire off our complete event now that the loading is complete
        if (complete != null)
            complete.Invoke();
	}
}
