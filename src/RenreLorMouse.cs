/*
 * Draws a software cursor at the system mouse position, scaled into the M3D UI canvas's reference
 * resolution, and sends pointer events to UI Buttons under it. Start hides the hardware cursor and
 * looks up the EventSystem and the canvas's raycaster. Each Update with the mouse enabled then
 * moves the image and raycasts at it. lastButton carries the hovered button across frames, and
 * clicked links a press to its release.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using RenreLor;

public class RenreLorMouse : MonoBehaviour
{
    [Tooltip("Enable or disable the M3D mouse")]
    public bool enableMouse = false;
    [Tooltip("Custom cursor")]
    [SerializeField] Sprite mouseSprite;
    /// <summary>
    /// Assigned only when enableMouse is set, which is the only case where Update reads it.
    /// </summary>
    Image mouseImage;

    /// <summary>
    /// Stays (0,0) when the canvas is not found, so MousePosition then returns (0,0).
    /// </summary>
    Vector2 uiCanvasResolution;


    GraphicRaycaster graphicRaycaster;

    PointerEventData pointerEventData;

    EventSystem eventSystem;

    /// <summary>
    /// Receives exit when the pointer moves to another button or off all buttons.
    /// </summary>
    Button lastButton;

    bool clicked = false;

    void Start()
    {
        // Subscribed before the enableMouse check, so the next scene load shows the system cursor
        // either way.
        SceneManager.sceneLoaded += OnSceneLoaded;

        if (enableMouse)
        {
            mouseImage = GetComponent<Image>();
            if (mouseSprite != null)
                mouseImage.sprite = mouseSprite;

            Cursor.visible = false;
            // GameObject.Find returns null when nothing matches, so GetComponent throws and the
            // catch logs; eventSystem stays null.
            try
            {
                eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
            }
            catch
            {
                Debug.Log("No EventSystem in the scene!");
            }
        }
        else
            GetComponent<Image>().enabled = false;

        try
        {
            GameObject c = GameObject.Find("M3D UI Canvas");
            uiCanvasResolution = c.GetComponent<CanvasScaler>().referenceResolution;
            graphicRaycaster = c.GetComponent<GraphicRaycaster>();
        }
        catch
        {
            Debug.Log("No M3D UI Canvas in the scene!");
        }
    }
    void Update()
    {
        if (enableMouse)
        {
            mouseImage.rectTransform.anchoredPosition = MousePosition();
            Cursor.visible = false;
            UpdateMouseEvents();
        }
    }

    void UpdateMouseEvents()
    {
        pointerEventData = new PointerEventData(eventSystem);
        // Canvas units, not screen pixels, because the image was placed with MousePosition.
        pointerEventData.position = mouseImage.GetComponent<RectTransform>().anchoredPosition;

        List<RaycastResult> results = new List<RaycastResult>();

        // Only a hit object with its own Button counts below; a child label of a button does not.
        graphicRaycaster.Raycast(pointerEventData, results);

        // On the press frame, each hit button becomes lastButton and gets pointer down, with exit
        // sent to the one before.
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            foreach (RaycastResult result in results)
            {
                GameObject r = result.gameObject;

                if (HasButton(r))
                {
                    if (lastButton != GetButton(r))
                    {
                        if (lastButton != null) MouseExit(lastButton, pointerEventData);
                        lastButton = GetButton(r);
                    }

                    MouseDown(lastButton, pointerEventData);

                    clicked = true;
                }
            }
        }

        else if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            // On release, each hit button gets pointer up; MouseUp clears clicked, so only the
            // first one also clicks.
            foreach (RaycastResult result in results)
            {
                GameObject r = result.gameObject;

                if (HasButton(r))
                {
                    if (lastButton != GetButton(r))
                    {
                        if (lastButton != null) MouseExit(lastButton, pointerEventData);
                        lastButton = GetButton(r);
                    }

                    MouseUp(lastButton, pointerEventData);
                }
            }
            // Every release ends the press, on a button or not, so a later release clicks only after its own press.
            clicked = false;
        }

        else
        if (!Input.GetKey(KeyCode.Mouse0))
        {
            // Hover runs only while the button is up; frames where it stays held change nothing.
            if (results.Count > 0)
            {
                bool hasFoundButton = false;

                foreach (RaycastResult result in results)
                {
                    GameObject r = result.gameObject;

                    if (HasButton(r))
                    {
                        hasFoundButton = true;

                        if (lastButton != GetButton(r))
                        {
                            if (lastButton != null) MouseExit(lastButton, pointerEventData);
                            lastButton = GetButton(r);
                        }

                        // Sent every frame the pointer is over the button, not just on entry.
                        MouseEnter(lastButton, pointerEventData);

                    }
                }
                // The pointer is over graphics but none carries a Button.
                if (!hasFoundButton && lastButton != null)
                {
                    MouseExit(lastButton, pointerEventData);
                    lastButton = null;
                }
            }
            else
            if (results.Count == 0)
            {
                if (lastButton != null)
                {
                    MouseExit(lastButton, pointerEventData);
                    lastButton = null;
                }
            }
        }

    }

    bool HasButton(GameObject result)
    {
        if (result.GetComponent<Button>() != null)
            return true;
        else
            return false;
    }

    Button GetButton(GameObject result)
    {
        return result.GetComponent<Button>();
    }

    void MouseDown(Button button, PointerEventData pointerEventData)
    {
        // Button inherits these handlers from Selectable, so direct calls drive its visual state
        // and onClick.
        button.OnPointerDown(pointerEventData);
    }

    void MouseUp(Button button, PointerEventData pointerEventData)
    {
        button.OnPointerUp(pointerEventData);
        if (clicked)
        {
            button.OnPointerClick(pointerEventData);
            clicked = false;
        }
    }

    void MouseEnter(Button button, PointerEventData pointerEventData)
    {
        button.OnPointerEnter(pointerEventData);
    }

    void MouseExit(Button button, PointerEventData pointerEventData)
    {
        button.OnPointerExit(pointerEventData);
    }

    Vector2 ScaledMousePos()
    {
        Display d = Display.displays[0];
        // Example: mouse at (960,540) on a 1920x1080 display gives (0.5,0.5).
        return (Vector2)Input.mousePosition / new Vector2(d.renderingWidth, d.renderingHeight);
    }

    Vector2 MousePosition()
    {
        // Continuing (0.5,0.5) with a 1080x1920 canvas gives (540,960).
        return ScaledMousePos() * uiCanvasResolution;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Unsubscribing makes this handler run on one scene load only.
        Cursor.visible = true;
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
