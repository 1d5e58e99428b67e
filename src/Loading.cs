using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loading screen that survives the scene change. The new page removes it once its Init has run
/// (Loading.Remove), which then starts the page's OnLoadingRemoved.
/// </summary>
public class Loading : MonoBehaviour
{
    static Loading _current;

    public static Loading Create(string sceneName, float delay = 0)
    {
        var go = new GameObject("Loading");
        DontDestroyOnLoad(go);
        _current = go.AddComponent<Loading>();
        _current.StartCoroutine(_current.LoadScene(sceneName, delay));
        return _current;
    }

    IEnumerator LoadScene(string sceneName, float delay)
    {
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(sceneName);
    }

    // Removes the loading screen, if any, then runs onRemoved.
    public static void Remove(Action onRemoved)
    {
        if (_current)
        {
            Destroy(_current.gameObject);
            _current = null;
        }
        onRemoved();
    }
}
