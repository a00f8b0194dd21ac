// Stand-in for Unity's modules and packages that the scripts use: UI, TextMeshPro, 2D sprite atlases,
// scene management and events. Not Unity: setting a text prints "<object name>: <text>" on the
// console, which is this stand-in's screen; scenes are built by the builders registered in Engine.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        string _text;

        public string text
        {
            get { return _text; }
            set
            {
                _text = value;
                Console.WriteLine(name + ": " + value);
            }
        }
    }

    public class Slider : Behaviour
    {
        float _value;

        public float value
        {
            get { return _value; }
            set { _value = Math.Clamp(value, 0f, 1f); }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Text
    {
        public Material fontSharedMaterial = new Material();
    }

    public static class ShaderUtilities
    {
        public static int ID_GlowColor = 1;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            return new Sprite { name = name };
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.nextScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.iOS
{
    /// <summary>Nothing of this namespace is called; this type only makes it exist.</summary>
    class Empty
    {
    }
}
