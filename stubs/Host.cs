// Part of the Unity stand-in: the host's side of the engine, for the example and the tests. It keeps
// the scene's objects, registers scenes by the code that builds them, makes prefabs and runs frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static void addScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static GameObject prefab(string name)
        {
            GameObject asset = new GameObject(name);
            asset.asset = true;
            return asset;
        }

        internal static void load(string name)
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.inScene && g.transform.parent == null)
                {
                    Object.Destroy(g);
                }
            }
            scenes[name]();
        }

        // One frame: the keys are down in this frame only. Scripts that are enabled and not started
        // start first; scripts made or enabled during the frame wait for the next one.
        public static void frame(float deltaTime, params KeyCode[] keys)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.keys = keys;
            MonoBehaviour[] scripts = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour script in scripts)
            {
                if (script.running && !script.started)
                {
                    script.started = true;
                    script.call("Start");
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                if (script.running && script.started)
                {
                    script.call("Update");
                }
            }
            Input.keys = new KeyCode[0];
        }
    }
}
