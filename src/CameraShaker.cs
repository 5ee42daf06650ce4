/*
 * Shakes the object by adding a per-axis sum of two cosine waves to its position each frame. Last
 * frame's offset is removed before the new one is added, so the base position does not drift, and
 * the shake fades in over the first second.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour
{
  public Vector3 freq0;
  public Vector3 freq1;
  public Vector3 amp0;
  public Vector3 amp1;
  private float enable;
  private Vector3 shift;
  private float phase;

  /// <summary>
  /// Each axis mixes two waves, for example x = cos(freq0.x·t)·amp0.x + cos(freq1.x·t)·amp1.x.
  /// </summary>
  private Vector3 CalcShift(float phase)
  {
    Vector3 zero = Vector3.zero;
    zero.x = Mathf.Cos(this.freq0.x * phase) * this.amp0.x + Mathf.Cos(this.freq1.x * phase) * this.amp1.x;
    zero.y = Mathf.Cos(this.freq0.y * phase) * this.amp0.y + Mathf.Cos(this.freq1.y * phase) * this.amp1.y;
    zero.z = Mathf.Cos(this.freq0.z * phase) * this.amp0.z + Mathf.Cos(this.freq1.z * phase) * this.amp1.z;
    return zero;
  }

  private void Update()
  {
    this.gameObject.transform.position -= this.shift;
    // enable starts at 0 and grows by deltaTime, so the offset reaches full amplitude after one
    // second and stays capped at 1.
    this.shift = this.CalcShift(this.phase) * this.enable;
    this.gameObject.transform.position += this.shift;
    float deltaTime = Time.deltaTime;
    this.enable += deltaTime;
    this.phase += deltaTime;
    if (this.enable <= 1.0)
      return;
    this.enable = 1f;
  }
}
