/*
 * Serializable pair of an integer id and a Unity GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public class ExtraMotionAvatarList
{
	public int id;

	public GameObject obj;
}
