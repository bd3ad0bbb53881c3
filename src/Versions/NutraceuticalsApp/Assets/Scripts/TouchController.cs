/*
 * Reports each new first-finger touch to the native plugin as an "any_activity" event. init lets
 * outside code run the protected base Init.
 */
using UnityEngine;

namespace AlreDex.Utils
{
    public class TouchController : Singleton<TouchController>
    {
        public void init()
        {
            Init();
        }

        void Update()
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    TaldeDor.NativePlugin.I.track("any_activity", null);
                    Debug.Log("TouchController user touched");
                }
            }
        }
    }
}
