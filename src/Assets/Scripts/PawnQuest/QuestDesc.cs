/*
 * Value struct grouping a quest's id, title, sprite and description fields.
 */
using UnityEngine;

public struct QuestDesc{
	public string id;
	public string title;
	public Sprite sprite;
	public string description;
}
