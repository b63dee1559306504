/*
 * Serializable data for a playlist asset: a list of tracks, each with a clip, artist and track
 * names and a volume, plus shuffle, identifier and track-change-time settings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MusicTrack
{
	public string artistName;
	public AudioClip clipToPlay;
	public string trackName;
	public float trackVolume;
}

[CreateAssetMenu(fileName = "MusicPlaylist", menuName = "General Resources/Playlist", order = 1)]
public class MusicPlaylistData : ScriptableObject
{
	public List<MusicTrack> playList;
	public bool shuffle;
	public string identifier;
	public float trackChangeTime;
}
