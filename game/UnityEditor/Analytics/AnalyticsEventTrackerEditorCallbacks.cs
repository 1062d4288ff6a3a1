/*
 * Because of InitializeOnLoad, Unity runs the static constructor on editor load, passing false to
 * AnalyticsEventTrackerEditor.SetServiceMenuDelegate.
 */
using UnityEngine;

namespace UnityEditor.Analytics
{
    [UnityEditor.InitializeOnLoad]
    internal class AnalyticsEventTrackerEditorCallbacks
    {
        static AnalyticsEventTrackerEditorCallbacks()
        {
            AnalyticsEventTrackerEditor.SetServiceMenuDelegate(false);
        }
    }
}
