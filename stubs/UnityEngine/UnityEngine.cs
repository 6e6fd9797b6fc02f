// Stand-in for the Unity engine, which is not rebuilt here: only the members that src/ and the
// start call, written from how they call them. There is no window and nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // A copy of the object with copies of its components and children, not yet parented.
        public static GameObject Instantiate(GameObject original)
        {
            return original.copy();
        }

        // Takes the object out of the scene and off its parent at once; the engine would at the
        // end of the frame.
        public static void Destroy(Object obj)
        {
            GameObject destroyed = (GameObject)obj;
            destroyed.SetActive(false);
            destroyed.transform.parent?.children.Remove(destroyed.transform);
            GameObject.scene.Remove(destroyed);
        }
    }

    public class GameObject : Object
    {
        // The objects of the scene now loaded, which Find searches.
        internal static List<GameObject> scene = new List<GameObject>();

        List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        public GameObject()
        {
            scene.Add(this);
            AddComponent(typeof(RectTransform));
        }

        // Every object here is a UI object, so its transform is a RectTransform.
        public Transform transform { get { return (Transform)components[0]; } }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        // The first active object of the current scene with this name, or null.
        public static GameObject Find(string name)
        {
            return scene.Find(go => go.name == name && go.activeSelf);
        }

        internal GameObject copy()
        {
            GameObject clone = new GameObject();
            clone.name = name;
            clone.activeSelf = activeSelf;
            clone.components.Clear();
            foreach (Component component in components)
            {
                clone.components.Add(component.copy_to(clone));
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.copy().transform.SetParent(clone.transform);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component copy_to(GameObject owner)
        {
            Component clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            return clone;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;

        public Transform parent { get; private set; }

        public int childCount { get { return children.Count; } }

        public void SetParent(Transform new_parent)
        {
            parent?.children.Remove(this);
            parent = new_parent;
            parent.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        internal override Component copy_to(GameObject owner)
        {
            Transform clone = (Transform)base.copy_to(owner);
            clone.parent = null;
            clone.children = new List<Transform>();
            return clone;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Rect rect { get { return new Rect { width = sizeDelta.x, height = sizeDelta.y }; } }
    }

    public struct Rect
    {
        public float width, height;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public enum TextAnchor
    {
        MiddleCenter
    }

    // A blank placeholder: no font is loaded.
    public class Font : Object
    {
    }

    public static class Resources
    {
        public static Object GetBuiltinResource(Type type, string path)
        {
            return new Font();
        }
    }

    public static class Screen
    {
        // There is no window to size.
        public static void SetResolution(int width, int height, bool fullscreen)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loading a scene replaces the objects of the last one; the start then builds the new
        // scene's objects itself, as there are no scene files.
        public static void LoadScene(string sceneName)
        {
            GameObject.scene.Clear();
        }
    }
}
