// Stand-in for Firebase.Analytics (Firebase Unity SDK): every event and user property is printed.
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly object Value;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }

    public sealed class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        public const string EventLogin = "login";
        public const string EventSignUp = "sign_up";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string EventUnlockAchievement = "unlock_achievement";
        public const string ParameterAchievementId = "achievement_id";

        public static void LogEvent(string name)
        {
            Debug.Log("Firebase event: " + name);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            StringBuilder line = new StringBuilder("Firebase event: ").Append(name).Append(" (");
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i > 0)
                {
                    line.Append(", ");
                }
                line.Append(parameters[i].Name).Append('=').Append(System.Convert.ToString(parameters[i].Value, CultureInfo.InvariantCulture));
            }
            Debug.Log(line.Append(')').ToString());
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("Firebase user property: " + name + "=" + property);
        }
    }
}
