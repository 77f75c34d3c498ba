using System.Linq;
using UnityEngine;

namespace Play
{
    public static partial class Levels
    {
        public const string FloatyPrefab = "Prefabs/Bosses/Boss3";

        /// <summary>
        /// The final room: Floaty idle in the middle, the portal above him; GAMEEND starts once the
        /// players are in, FLOATY_DEATH when the fight beats him.
        /// </summary>
        private static void FinalBossRoom()
        {
            Camera();
            Walls(Vector2.zero, new Vector2(30, 16));
            var spawn = Players(new Vector3(0, -4), new Vector3(2, -4), new Vector3(-2, -4), new Vector3(4, -4));
            var floaty = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(FloatyPrefab), new Vector3(0, 2), Quaternion.identity)
                .GetComponent<PlayerController>();
            floaty.name = "Floaty";

            var refs = new GameObject("FinalCutsceneReferences").AddComponent<FinalCutsceneReferences>();
            refs.Floaty = floaty;
            var portal = Object("Portal", new Vector3(0, 6));
            refs.Portal = portal.AddComponent<ParticleSystem>();
            var portalAudio = portal.AddComponent<AudioSource>();
            portalAudio.loop = true;
            portalAudio.clip = AudioClip.Create("PortalLoop", 4);
            portal.AddComponent<CameraTrackTarget>().enabled = false;
            refs.PortalBoom = Object("PortalBoom", new Vector3(0, 6)).AddComponent<ParticleSystem>();
            refs.HubMusic = Music("HubMusic");
            refs.BossMusic = Music("BossMusic");
            refs.HubMusic.Play();

            PlayerController Starter() => PlayerManager.GetAllPlayers().First();
            spawn.PostSpawnPlayers += () => DialogueManager.StartDialogue("GAMEEND", Starter());
            floaty.Health.Death.OnDeath += () => DialogueManager.StartDialogue("FLOATY_DEATH", Starter());
        }

        private static AudioSource Music(string name)
        {
            var music = new GameObject(name).AddComponent<AudioSource>();
            music.loop = true;
            music.clip = AudioClip.Create(name, 120);
            return music;
        }
    }
}
