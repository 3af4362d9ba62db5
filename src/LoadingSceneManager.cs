/*
 * Carries a target scene through an intermediate loading scene. The static LoadScene stores the
 * name and opens that scene. Its Start then loads the target asynchronously and eases an on-screen
 * percentage toward real progress. The target is activated only when the shown value reaches 100.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingSceneManager : MonoBehaviour
{
    public static string nextScene;
    private float progressPercent;
    private Text percent;

    void Start()
    {
        progressPercent = 0f;
        percent = GameObject.Find("Percent").GetComponent<Text>();
        StartCoroutine(LoadScene());
    }

    public static void LoadScene(string sceneName)
    {
        nextScene = sceneName;
        SceneManager.LoadScene("LoadingScene");
    }

    private IEnumerator LoadScene()
    {
        yield return null;

        AsyncOperation op = SceneManager.LoadSceneAsync(nextScene);
        // With activation held back, Unity stops progress at 0.9. Below that the value eases
        // toward the real progress, and at or above it the value eases toward 1; timer grows each
        // frame, so the easing speeds up until it catches up.
        op.allowSceneActivation = false;

        float timer = 0f;
        while (!op.isDone)
        {
            yield return null;

            timer += Time.deltaTime;

            if(op.progress < 0.9f)
            {
                progressPercent = Mathf.Lerp(progressPercent, op.progress, timer);
                if (progressPercent >= op.progress)
                    timer = 0f;
            }
            else
            {
                progressPercent = Mathf.Lerp(progressPercent, 1f, timer);
                if(progressPercent == 1f)
                {
                    op.allowSceneActivation = true;
                    yield break;
                }
            }

            percent.text = "공사 완료까지 " + (int)(progressPercent * 100f) + "%";
        }
    }
}
