// Stand-in for the sign-in/analytics service's SDK (plain: Init marks it ready and calls back; what it is told is logged)
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            Debug.Log("FB.Init");
            onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            string text = "FB.LogAppEvent: " + logEvent + " " + valueToSum;
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                text += " " + parameter.Key + "=" + parameter.Value;
            }
            Debug.Log(text);
        }
    }
}
