/*
 * Handles title-screen buttons and cursor art: it sets software cursors from four textures, fades
 * the screen out before loading the main scene, loads the tutorial scene, or quits the
 * application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonManager : MonoBehaviour
{
    Vector2 hotSpot;
    public Texture2D cursorBasic;
    public Texture2D cursorEnter;
    public Texture2D cursorDown;
    public Texture2D cursorPress;
    public GameObject hover;
    public GameObject click;

    [HideInInspector]
    public AudioSource Hover;
    [HideInInspector]
    public AudioSource Click;

    private void Start()
    {
        // The hotspot is the pixel in each cursor texture that counts as the click point; all four
        // cursor methods share it.
        hotSpot = new Vector2(7, 42);
        Cursor.SetCursor(cursorBasic, hotSpot, CursorMode.ForceSoftware);
        Click = click.GetComponent<AudioSource>();
        Hover = hover.GetComponent<AudioSource>();
    }

    public void GameStart()
    {
        // The coroutine is started by its name string, so renaming RunFadeOut breaks this call
        // without a compile error.
        StartCoroutine("RunFadeOut");
    }

    public void GameProlouge()
    {
        LoadingSceneManager.LoadScene("TutorialScene");
    }

    IEnumerator RunFadeOut()
    {

        Color color = GameObject.Find("Fading Image").GetComponent<Image>().color;
        // Alpha rises by 0.01 every 0.02 seconds, so a fade from 0 takes about 100 steps, roughly
        // two seconds, before MainScene loads.
        while (color.a < 1)
        {
            color.a += 0.01f;
            GameObject.Find("Fading Image").GetComponent<Image>().color = color;
            yield return new WaitForSeconds(0.02f);
        }

        LoadingSceneManager.LoadScene("MainScene");
    }

    public void CursorBasic()
    {
        Cursor.SetCursor(cursorBasic, hotSpot, CursorMode.ForceSoftware);
    }

    public void CursorEnter()
    {
        Cursor.SetCursor(cursorEnter, hotSpot, CursorMode.ForceSoftware);
    }

    public void CursorDown()
    {
        Cursor.SetCursor(cursorDown, hotSpot, CursorMode.ForceSoftware);
    }

    public void CursorPress()
    {
        Cursor.SetCursor(cursorPress, hotSpot, CursorMode.ForceSoftware);
    }

    public void GameExit()
    {
        Application.Quit();
    }
}
