/*
 * Every frame, starts any AudioSource on this object or its children that is not playing.
 */
using UnityEngine;

public class StartChildrenSounds : MonoBehaviour
{
	void Update()
	{
		this.GetComponentsInChildren<AudioSource>().ForEach(delegate (AudioSource s)
		{
			if (!s.isPlaying)
			{
				s.Play();
			}
		});
	}
}
