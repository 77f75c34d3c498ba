using UnityEngine;

namespace Dialogue
{
    /// <summary>
    /// The hub's tutorial pieces: Floaty, the Shadow Guardian prefab and the tutorial camera.
    /// </summary>
    public class TutorialAssetComponent : SingletonBehavior<TutorialAssetComponent>
    {
        public PlayerController Floaty;
        public GameObject TutorialBoss;
        public GameObject TutorialCamera;

        public void SetTutorialCamera(bool on)
        {
            if (TutorialCamera)
                TutorialCamera.SetActive(on);
        }
    }
}
