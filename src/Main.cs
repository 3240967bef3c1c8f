/*
 * Entry point that creates a persistent bootstrap object carrying SanitizeHook. SanitizeHook later
 * attaches Hook and destroys this object.
 */
using System;
using UnityEngine;

namespace MiteVo
{
    public class Main
    {
        public static GameObject loadObject;

        public static void Start()
        {
            loadObject = new GameObject();
            loadObject.AddComponent<SanitizeHook>();
            UnityEngine.Object.DontDestroyOnLoad(loadObject);
        }
    }
}
