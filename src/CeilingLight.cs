using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// A room's ceiling lamp: turns its Light on and off.
    /// </summary>
    public class CeilingLight : MonoBehaviour
    {
        public bool IsOn { get; private set; }

        public void TurnOn()
        {
            setLight(true);
        }

        public void TurnOff()
        {
            setLight(false);
        }

        private void setLight(bool on)
        {
            IsOn = on;
            GetComponentInChildren<Light>().enabled = on;
        }
    }
}
