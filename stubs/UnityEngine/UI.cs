// A plain stand-in for the engine's UI, event system, events and scene management, not the
// engine: only the members that src/, the example and the tests call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        event Action listeners;

        public void AddListener(Action call)
        {
            listeners += call;
        }

        public void Invoke()
        {
            listeners?.Invoke();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    public class Canvas : Behaviour
    {
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; }
    }

    public class Image : MonoBehaviour
    {
        public Material material { get; set; }
        public Sprite sprite { get; set; }
        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class GraphicRaycaster : MonoBehaviour
    {
        // Appends each enabled raycast target Image of this canvas whose rectangle, in canvas
        // units, holds the position.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            foreach (GameObject o in GameObject.scene)
            {
                Image image = o.GetComponent<Image>();
                if (image == null || !image.enabled || !image.raycastTarget || image.GetComponentInParent<Canvas>() != canvas) continue;
                Vector2 centre = image.rectTransform.anchoredPosition;
                Vector2 half = image.rectTransform.sizeDelta / new Vector2(2, 2);
                Vector2 p = eventData.position;
                if (Math.Abs(p.x - centre.x) <= half.x && Math.Abs(p.y - centre.y) <= half.y)
                    resultAppendList.Add(new RaycastResult { gameObject = o });
            }
        }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
        public bool isPointerInside { get; private set; }
        public bool isPointerDown { get; private set; }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            isPointerDown = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isPointerDown = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Invokes on any click; Unity's Button invokes only for the left button and only while
            // it is active and interactable.
            onClick.Invoke();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // There are no scene files: a single load empties the scene, for the host to fill again.
        public static void LoadScene(string sceneName)
        {
            // Unity finishes a LoadScene in the next frame; here the scene is emptied and
            // sceneLoaded raised before the call returns.
            GameObject.scene.Clear();
            sceneLoaded?.Invoke(new Scene(), LoadSceneMode.Single);
        }
    }
}
