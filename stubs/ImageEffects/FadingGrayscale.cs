// Stand-in for the renderer's fading grayscale image effect (plain: a component holding its value)
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class FadingGrayscale : MonoBehaviour
    {
        public float effectAmount;
    }
}
