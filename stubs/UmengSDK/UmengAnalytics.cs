// Stand-in for the Umeng analytics SDK: each call prints one line to the phone host's output.
using System;

namespace UmengSDK
{
    public static class UmengAnalytics
    {
        public static void onEvent(string eventId)
        {
            Console.WriteLine("[umeng] onEvent " + eventId);
        }

        public static void reportError(Exception e)
        {
            Console.WriteLine("[umeng] reportError " + e.GetType().Name + ": " + e.Message);
        }
    }
}
