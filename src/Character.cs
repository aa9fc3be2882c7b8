/*
 * Serializable pairing of a character's unlock flag with its head sprite.
 */
using UnityEngine;

[System.Serializable]
public class Character
{
	public bool unlocked;
	public tk2dSprite Head;
}
