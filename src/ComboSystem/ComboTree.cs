/*
 * Asset holding a tree's attack moves and its two opening moves; zoom is static and therefore
 * shared by every tree.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComboSystem
{
	[CreateAssetMenu(menuName = "ComboTree", fileName = "newComboTree")]
	[System.Serializable]
	public class ComboTree : ScriptableObject
	{
		public static float zoom = 1f;
		public AttackMove mainLeftAttack;
		public AttackMove mainRightAttack;

		public List<AttackMove> attacks = new List<AttackMove>();

		public void OnValidate()
		{
			// Iterates backward so that RemoveAt does not shift entries that have not been checked
			// yet.
			for (int i = attacks.Count - 1; i >= 0; i--)
			{
				if (attacks[i] == null)
				{
					attacks.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Detaches the given move from every left and right link in the list.
		/// </summary>
		public void ClearNodeCurves(AttackMove deletedMove)
		{
			foreach (AttackMove move in attacks)
			{
				if (move.NextLeftAttack == deletedMove)
				{
					move.NextLeftAttack = null;
				}
				if (move.NextRightAttack == deletedMove)
				{
					move.NextRightAttack = null;
				}
			}
		}
	}
}
