/*
 * Loads the "Main" scene in the background while this object's Text and the scene's first Slider
 * show its progress. Activation is held back, and Unity reports progress only up to 0.9 in that
 * state, so 0.9 is treated as done: the bar jumps to full, a "tap to continue" prompt appears, and
 * any key or click lets the scene switch in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadAsyncScene : MonoBehaviour
{
    private Text progress;
    private float progressValue;
    private Slider slider;

    AsyncOperation async;
    // Start is called before the first frame update
    void Start()
    {
        progress = GetComponent<Text>();
        slider = FindObjectOfType <Slider>();

        StartCoroutine("LoadScene");
    }

    IEnumerator LoadScene()
    {
        async = SceneManager.LoadSceneAsync("Main");
        async.allowSceneActivation = false;

        while (!async.isDone)
        {
            if (async.progress < 0.9f)
            {
                progressValue = async.progress;
            }

            else
            {
                progressValue = 1.0f;
                
            }

            slider.value = progressValue;
            // Shows whole percent, for example 0.45 shows "45 %"; at 0.9 or above the prompt below
            // replaces it on the same frame.
            progress.text = ((int)(slider.value * 100)).ToString() + " %";

            if (progressValue >= 0.9f)
            {
                progress.text = "点击任意位置继续";

                if (Input.anyKeyDown)
                {
                    
                    async.allowSceneActivation = true;
                }
            }

            // Yielding each frame lets Input.anyKeyDown be checked once per frame until the scene
            // finishes activating.
            yield return null;
        }
    }
}
