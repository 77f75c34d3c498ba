/*
 * Nested static classes mirror a mixer group tree, and each Mixer getter joins its class names
 * with slashes into a path; for example, Enemies gives "Master/Diagetic/Enemies". The getter asks
 * SoundManager.GetMixerGroup for that path on every access.
 */
using UnityEngine;
using UnityEngine.Audio;

public static class MixerGroups
{
	public static class Master
	{
		public static AudioMixerGroup Mixer { get { return SoundManager.GetMixerGroup(nameof(Master)); } }
		public static class Diagetic
		{
			public static AudioMixerGroup Mixer { get { return SoundManager.GetMixerGroup(nameof(Master) + "/" + nameof(Diagetic)); } }
			public static class Enemies
			{
				public static AudioMixerGroup Mixer { get { return SoundManager.GetMixerGroup(nameof(Master) + "/" + nameof(Diagetic) + "/" + nameof(Enemies)); } }
			}
			public static class Players
			{
				public static AudioMixerGroup Mixer { get { return SoundManager.GetMixerGroup(nameof(Master) + "/" + nameof(Diagetic) + "/" + nameof(Players)); } }
			}
		}
		/// <summary>
		/// Music sits directly under Master, so its path is "Master/Music".
		/// </summary>
		public static class Music
		{
			public static AudioMixerGroup Mixer { get { return SoundManager.GetMixerGroup(nameof(Master) + "/" + nameof(Music)); } }
		}
	}
}
