// Stand-in for the EasyTouch plugin (HedgehogTeam.EasyTouch): touch events raised by the host.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public GameObject pickedObject;
    }

    public static class EasyTouch
    {
        public delegate void TouchStartHandler(Gesture gesture);
        public delegate void TouchUpHandler(Gesture gesture);
        public delegate void DragHandler(Gesture gesture);

        public static event TouchStartHandler On_TouchStart;
        public static event TouchUpHandler On_TouchUp;
        public static event DragHandler On_Drag;

        static EasyTouch()
        {
            Engine.OnBoot += () => { On_TouchStart = null; On_TouchUp = null; On_Drag = null; };
        }

        // Host-facing: a finger goes down on / drags over / is lifted from the picked object.
        public static void RaiseTouchStart(GameObject picked) { On_TouchStart?.Invoke(new Gesture { pickedObject = picked }); }
        public static void RaiseDrag(GameObject picked) { On_Drag?.Invoke(new Gesture { pickedObject = picked }); }
        public static void RaiseTouchUp(GameObject picked) { On_TouchUp?.Invoke(new Gesture { pickedObject = picked }); }
    }
}
