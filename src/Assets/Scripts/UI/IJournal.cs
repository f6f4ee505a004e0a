/*
 * Single-method contract that shows or hides an implementer through one boolean argument.
 */
using UnityEngine;

public interface IJournal{
	void SetVisible(bool visible);
}
