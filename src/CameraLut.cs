/*
 * Swaps the camera's colour lookup texture when the world's current zone changes, using the
 * zoneLUT entry at that zone's index.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraLUT : MonoBehaviour
{
  private ColorCorrectionLookup lut;
  public Texture2D[] zoneLUT;
  private int currentZone = -2;

  // Use this for initialization
  void Awake ()
  {
    lut = GetComponent<ColorCorrectionLookup>();
    currentZone = 0;
  }

  void Update()
  {
      var zn = R.game.world.ZoneEntities.IndexOf(R.game.world.CurrentZone);

      if (currentZone != zn)
      {
          // Indices without an entry, including -1 for a zone not in the list, get the identity
          // lookup.
          var lt = zoneLUT.ElementAtOrDefault(zn);
          if (lt == null)
          {
              lut.SetIdentityLut();
          }
          else
          {
              lut.Convert(lt, lt.name);
          }
          currentZone = zn;
      }
  }
}
