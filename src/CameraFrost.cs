/*
 * Drives the on-screen frost from the current hero's cameraFrostValue each frame. With an enabled
 * Frost component it sets that effect's coverage; otherwise it writes the inverse value into the
 * _Coverage property of the game panel's frost image material and plays a freezing sound while
 * that value keeps falling below the threshold. It also sets the anomaly warning image's alpha
 * from the hero.
 */
using BlackfireStudio;
using UnityEngine.UI;
using UnityEngine;

public class CameraFrost : MonoBehaviour
{
    private Frost frost;

    [SerializeField]
    private float coverageThreshold;

    private float currentTemperature;

    private AudioSource audio;
    
    // Use this for initialization
    void Awake()
    {
        frost = this.GetComponent<Frost>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!SceneObj<GamePanel>.SceneInstance.frostImage.isActiveAndEnabled)
        {
            return;
        }

        if (SceneObj<CharacterMoveController>.SceneInstanceSilent == null)
        {
            return;
        }
        
        var hero = SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter;

        if (hero == null)
        {
            return;
        }

        if (frost == null || !frost.enabled)
        {
            var frostMaterial = SceneObj<GamePanel>.SceneInstance.frostImage.material;

            // Example: with threshold 0.5 and cameraFrostValue rising from 0.6 to 0.7, coverage
            // goes from 0.4 to 0.3, so the sound starts; once the value stops changing, new and
            // old coverage are equal and the sound object is destroyed.
            var newCoverageValue = 1 - hero.cameraFrostValue;
            var oldCoverageValue = frostMaterial.GetFloat("_Coverage");

            frostMaterial.SetFloat("_Coverage", newCoverageValue);

            if (newCoverageValue < coverageThreshold && newCoverageValue < oldCoverageValue)
            {
                if (audio == null)
                {
                     audio = AudioSourceCreator.Create3DAudioSource();
                    SoundManager.Instance.PlaySound(audio, B.gameSettings.soundSettings.freezingSound, true);
                }
            }
            else
            {
                if (audio != null)
                {
                    Destroy(audio.gameObject);
                    audio = null;
                }
            }
        }
        else
        {
            frost.coverage = B.gameSettings.visual.Frozen.CameraFrozenMax * hero.cameraFrostValue;
        }

        if (SceneObj<GamePanel>.SceneInstance.AnomalyWarningImage.isActiveAndEnabled)
        {
            var temp = SceneObj<GamePanel>.SceneInstance.AnomalyWarningImage;
            temp.color = new Color(1,1,1, hero.visualAnomalyWarningValue);
        }
    }
}
