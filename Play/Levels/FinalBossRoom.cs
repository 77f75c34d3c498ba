using System.Linq;
using UnityEngine;

namespace Play
{
    public static partial class Levels
    {
        public const string FloatyPrefab = "Prefabs/Bosses/Boss3";

        /// <summary>
        /// The final room: Floaty idle in the middle, the portal above him; GAMEEND starts once the
        /// players are in, FLOATY_DEATH when the fight beats him, after which the open portal leads
        /// to the credits. Everyone's death is a defeat (FLOATY_DEFEAT), back to the hub.
        /// </summary>
        private static void FinalBossRoom()
        {
            Camera();
            Walls(Vector2.zero, new Vector2(30, 16));
            var spawn = Players(SpawnRow);
            var floaty = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(FloatyPrefab), new Vector3(0, 2), Quaternion.identity)
                .GetComponent<PlayerController>();
            floaty.name = "Floaty";
            StatusUI();

            var refs = new GameObject("FinalCutsceneReferences").AddComponent<FinalCutsceneReferences>();
            refs.Floaty = floaty;
            var portal = Object("Portal", new Vector3(0, 6));
            refs.Portal = portal.AddComponent<ParticleSystem>();
            portal.AddComponent<SpriteRenderer>();
            portal.transform.localScale = new Vector3(3, 3, 1);
            var portalAudio = portal.AddComponent<AudioSource>();
            portalAudio.loop = true;
            portalAudio.clip = Resources.Load<AudioClip>("Sounds/Portal/Portal_Loop");
            portal.AddComponent<CameraTrackTarget>().enabled = false;
            refs.PortalBoom = Object("PortalBoom", new Vector3(0, 6)).AddComponent<ParticleSystem>();
            refs.HubMusic = Music("HubMusic");
            refs.BossMusic = Music("Boss3Music");
            refs.HubMusic.Play();

            PlayerController Starter() => PlayerManager.GetAllPlayers().First();
            spawn.PostSpawnPlayers += () => DialogueManager.StartDialogue("GAMEEND", Starter());
            floaty.Health.Death.OnDeath += () => DialogueManager.StartDialogue("FLOATY_DEATH", Starter());
            Door(portal, GameLevels.EndgameScreen, "FLOATY_VICTORY");
            LevelEndUI(null, "FLOATY_");
        }

        /// <summary>
        /// A looping music source on its own object.
        /// </summary>
        private static AudioSource Music(string clip)
        {
            var music = new GameObject(clip).AddComponent<AudioSource>();
            music.loop = true;
            music.clip = Resources.Load<AudioClip>("Sounds/Music/" + clip);
            return music;
        }
    }
}
