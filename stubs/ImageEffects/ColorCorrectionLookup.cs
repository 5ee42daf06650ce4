// Stand-in for the Standard Assets ColorCorrectionLookup effect: records which 2D lookup table is applied.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionLookup : MonoBehaviour
    {
        public string basedOnTempTex = "";

        public void SetIdentityLut()
        {
            basedOnTempTex = "";
        }

        public bool ValidDimensions(Texture2D tex2d)
        {
            return tex2d != null && tex2d.height > 0 && tex2d.width == tex2d.height * tex2d.height;
        }

        /// <summary>
        /// Only the path is recorded; the Standard Assets version also builds the 3D lookup texture
        /// the effect samples.
        /// </summary>
        public void Convert(Texture2D temp2DTex, string path)
        {
            if (ValidDimensions(temp2DTex))
            {
                basedOnTempTex = path;
                return;
            }
            Debug.LogWarning("The given 2D texture " + (temp2DTex != null ? temp2DTex.name : "") + " cannot be used as a 3D LUT.");
            basedOnTempTex = "";
        }
    }
}
