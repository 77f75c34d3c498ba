/*
 * Turns the running scene into text for the screen command. The report starts with a header giving
 * the scene, frame and time since load. It then has one line per PlayerController, with each
 * optional part added only when that component is present. After those come the first camera
 * found, playing looping audio, enabled non-empty texts and enabled images with their hierarchy
 * paths, the selected UI object, the sound pool and the OnGUI labels.
 */
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// What a screen would show: the characters, the camera, the active UI texts and image fills,
    /// and the labels drawn by OnGUI.
    /// </summary>
    public static class ScreenReport
    {
        public static string Describe()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"== {SceneManager.GetActiveScene().name}, frame {Time.frameCount}, {Time.timeSinceLevelLoad:F2} s");
            foreach (var pc in Object.FindObjectsOfType<PlayerController>())
            {
                var p = pc.transform.position;
                sb.Append($"  {pc.name} [{pc.Team}] at ({p.x:F2}, {p.y:F2})");
                // Unity's bool conversion is false for a missing or destroyed component, so the
                // part is left out rather than throwing.
                if (pc.Health)
                    sb.Append($" health {pc.Health.CurrentHealth:0.##}/{pc.Health.BaseHealth:0.##}");
                if (pc.EnduranceComponent)
                    sb.Append($" endurance {pc.EnduranceComponent.CurrentEndurance:0.##}/{pc.EnduranceComponent.BaseEndurance:0.##}");
                if (pc.PlayerAssignment)
                    sb.Append($" element {pc.PlayerAssignment.SelectedMagicType} ammo {pc.PlayerAssignment.AmmoCount}/{pc.PlayerAssignment.MaxAmmo}");
                // Count is passed in as the "no override" value, so any other result is reported
                // as the damage type the attack is enchanted with.
                if (pc.Attacker && pc.Attacker.PeekOverridenDamageType(DamageType.Count) != DamageType.Count)
                    sb.Append($" enchanted {pc.Attacker.PeekOverridenDamageType(DamageType.Count)}");
                if (pc.Attacker && pc.Attacker.CurrentAttack)
                    sb.Append($" attack {pc.Attacker.CurrentAttack.AttackName}");
                // This part appears only for characters driven by a BossInputController that has a
                // current state; the state's class name is printed.
                if (pc.Input is BossInputController boss && boss.Machine.Current)
                    sb.Append($" state {boss.Machine.Current.GetType().Name}");
                if (!pc.Alive)
                    sb.Append(" (dead)");
                sb.AppendLine();
            }
            var cam = Object.FindObjectOfType<Camera>();
            if (cam)
                sb.AppendLine($"  camera at ({cam.transform.position.x:F2}, {cam.transform.position.y:F2}) size {cam.orthographicSize:F2}");
            // Every looping source that is playing is listed as music, including looping effects
            // such as a portal's sound.
            foreach (var music in Object.FindObjectsOfType<AudioSource>().Where(a => a.loop && a.isPlaying))
                sb.AppendLine($"  music {music.clip.name}");
            foreach (var text in Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
                sb.AppendLine($"  text {PathOf(text.transform)}: {text.text}");
            foreach (var image in Object.FindObjectsOfType<Image>().Where(i => i.enabled))
                sb.AppendLine($"  image {PathOf(image.transform)}: fill {image.fillAmount:F2} alpha {image.color.a:F2}");
            var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            if (selected)
                sb.AppendLine($"  selected {PathOf(selected.transform)}");
            var pool = GameObject.Find("[SoundPool] Root");
            if (pool)
            {
                // Passing true includes inactive children, so the count covers idle pooled sources
                // as well as playing ones.
                var sources = pool.GetComponentsInChildren<AudioSource>(true);
                sb.AppendLine($"  sound pool: {sources.Length} sources, playing: {string.Join(", ", sources.Where(s => s.isPlaying).Select(s => s.clip.name))}");
            }
            foreach (var label in GUI.Labels)
                sb.AppendLine($"  gui: {label}");
            return sb.ToString();
        }

        /// <summary>
        /// Walks up through the parents recursively, giving for example "Credits/TitleCard" for a
        /// child of the Credits canvas.
        /// </summary>
        private static string PathOf(Transform t)
        {
            return t.parent ? PathOf(t.parent) + "/" + t.name : t.name;
        }
    }
}
