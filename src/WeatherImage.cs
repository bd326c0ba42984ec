using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Weather
{
    /// <summary>
    /// Shows the weather icon named by the weather code (such as "01d") on its RawImage; an unknown code
    /// leaves the image as it is.
    /// </summary>
    public class WeatherImage : MonoBehaviour
    {
        public List<Texture2D> icons;

        public IEnumerator updateIcon(string icon)
        {
            foreach (Texture2D texture in icons)
            {
                if (texture.name == icon)
                {
                    GetComponent<RawImage>().texture = texture;
                }
            }
            yield break;
        }
    }
}
