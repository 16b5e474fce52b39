/*
 * Marks an object as a weapon, with IsInHand as its only state.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
	public bool IsInHand;
}
