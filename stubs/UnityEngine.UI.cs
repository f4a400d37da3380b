// Plain stand-in for the engine's scene list, UI, pointer events and TextMeshPro, which no registry serves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static List<Action> scenes = new List<Action>();

        public static void LoadScene(int sceneBuildIndex)
        {
            // Destroys the old scene and builds the new one within this call; the engine completes
            // a LoadScene in the next frame.
            Engine.objects.Where(g => g.transform.parent == null && !g.m_bKeep).ToList().ForEach(g => g.DestroyNow());
            scenes[sceneBuildIndex]();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour { public Sprite sprite; }
    public class Slider : Behaviour { public float value, maxValue; }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public class PointerEventData { public int pointerId; public Vector2 position; }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour { public string text; }
    public class TMP_InputField : UnityEngine.Behaviour { public string text; }
}
