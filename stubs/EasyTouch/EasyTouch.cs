// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): the host raises the gestures a player makes.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    /// <summary>
    /// Just two positions; EasyTouch's own Gesture carries many more fields.
    /// </summary>
    public class Gesture
    {
        public Vector2 position;
        public Vector2 startPosition;
    }

    public class EasyTouch
    {
        public delegate void SwipeHandler(Gesture gesture);
        public delegate void DoubleTapHandler(Gesture gesture);

        public static event SwipeHandler On_Swipe;
        public static event DoubleTapHandler On_DoubleTap;

        public static void RaiseSwipe(Gesture gesture)
        {
            On_Swipe?.Invoke(gesture);
        }

        public static void RaiseDoubleTap(Gesture gesture)
        {
            On_DoubleTap?.Invoke(gesture);
        }

        internal static void Forget()
        {
            On_Swipe = null;
            On_DoubleTap = null;
        }
    }
}
