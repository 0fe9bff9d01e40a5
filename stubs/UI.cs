// Stand-in for Unity's UI, events and scene loading, not Unity itself: only what the scripts, the
// example and the tests call.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();

        // A copy of a button gets an onClick of its own.
        internal override Component copyTo(GameObject copy)
        {
            Button button = (Button)base.copyTo(copy);
            button.onClick = new UnityEvent();
            return button;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Host.load(sceneName);
        }
    }
}
