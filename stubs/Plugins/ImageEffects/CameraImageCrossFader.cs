// Stand-in for the camera image-effect CameraImageCrossFader (UnityStandardAssets.ImageEffects;
// not rebuilt here): the effect that cross-fades the camera picture between an out and an in
// texture. Nothing is drawn; it keeps the textures set on it.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class CameraImageCrossFader : MonoBehaviour
    {
        public Texture texIn;
        public Texture texOut;
    }
}
