/*
 * Stores one combo tree node as an asset: its name, side, jab, hook and uppercut definitions,
 * links to the next left and right moves, and the trigger move that leads into it.
 * CalculateComboStep follows trigger links backward to number the move's place in its combo.
 */
using UnityEngine;

namespace ComboSystem
{
	[System.Serializable]
	public class AttackMove : ScriptableObject
	{
		/// <summary>
		/// Position and size of this move's node window in the tree editor; it is hidden from the
		/// inspector but still serialized because the field is public.
		/// </summary>
		[HideInInspector]
		public Rect windowRect;
		Rect realRect;

		Rect windowRectCollapsed;
		Rect windowRectProperties;
		Rect showPropertiesButtonRect;

		[Header("Main data")]
		[SerializeField]
		string attackName = string.Empty;
		string attackNameAux;

		bool leftAttackToogle;
		bool rightAttackToogle;

		[HideInInspector]
		public Rect leftAttackInputRect;
		[HideInInspector]
		public Rect rightAttackInputRect;

		bool showProperties;

		[SerializeField]
		AttackMove leftAttack;
		[SerializeField]
		AttackMove rightAttack;

		/// <summary>
		/// Neither attackType nor currentAttackType is serialized, so their values are not saved
		/// with the asset.
		/// </summary>
		AttackType attackType;

		[HideInInspector]
		public ComboTree mytree;

		[SerializeField]
		AttackSide attackSide;
		[SerializeField]
		AttackMove attackTrigger;
		/// <summary>
		/// Depth of this move in its combo, written only by CalculateComboStep and exposed
		/// read-only.
		/// </summary>
		[SerializeField]
		int comboStep;

		AttackTypeInfo currentAttackType = new AttackTypeInfo();

		[Header("Attack Definitions")]
		[SerializeField]
		AttackTypeInfo jabInfo = new AttackTypeInfo();

		[SerializeField]
		AttackTypeInfo hookInfo = new AttackTypeInfo();

		[SerializeField]
		AttackTypeInfo uppercutInfo = new AttackTypeInfo();

		public string AttackName
		{
			get { return attackName; }
			set { attackName = value; }
		}

		public int ComboStep
		{
			get { return comboStep; }
		}

		public AttackSide AttackSide
		{
			get { return attackSide; }
			set { attackSide = value; }
		}

		public AttackMove AttackTrigger
		{
			get { return attackTrigger; }
			set { attackTrigger = value; }
		}

		public AttackType AttackType
		{
			get { return attackType; }
			set { attackType = value; }
		}

		public AttackTypeInfo JabInfo
		{
			get { return jabInfo; }
		}

		public AttackTypeInfo HookInfo
		{
			get { return hookInfo; }
		}

		public AttackTypeInfo UppercutInfo
		{
			get { return uppercutInfo; }
		}

		public AttackTypeInfo CurrentAttackType
		{
			get { return currentAttackType; }
			set { currentAttackType = value; }
		}

		public AttackMove NextLeftAttack
		{
			get { return leftAttack; }
			set { leftAttack = value; }
		}

		public AttackMove NextRightAttack
		{
			get { return rightAttack; }
			set { rightAttack = value; }
		}

		/// <summary>
		/// Replaces only the three attack definitions with default ones; name, side, links and the
		/// current attack type are left as they are.
		/// </summary>
		public void ResetMe()
		{
			jabInfo = new AttackTypeInfo();
			hookInfo = new AttackTypeInfo();
			uppercutInfo = new AttackTypeInfo();
		}

		/// <summary>
		/// Counts the moves in the trigger chain, including this one. With no trigger the result is
		/// 1. With a trigger A whose own trigger is null, the loop runs twice (once for A, then
		/// null ends it), giving 2.
		/// </summary>
		public void CalculateComboStep()
		{
			comboStep = 0;
			bool chainEnded = false;
			AttackMove trigger = attackTrigger;
			if (trigger != null)
			{
				while(chainEnded != true)
				{
					if (trigger != null)
					{
						trigger = trigger.attackTrigger;
					}
					else
					{
						chainEnded = true;
					}
					comboStep++;
				}
			}
			else
			{
				comboStep = 1;
			}
		}

		/// <summary>
		/// Copies the window position, name and side, and rebuilds each definition field by field
		/// with the AttackTypeInfo constructor; links, trigger and combo step are not copied.
		/// </summary>
		public void CloneSetUp(Rect WindowRect, string AttackName, AttackSide AttackSide, AttackTypeInfo JabInfo, AttackTypeInfo HookInfo, AttackTypeInfo UppercutInfo)
		{
			windowRect = WindowRect;
			attackName = AttackName;
			attackSide = AttackSide;
			jabInfo = new AttackTypeInfo(JabInfo.clip, JabInfo.delay, JabInfo.duration, JabInfo.comboTime, JabInfo.staminaCost, JabInfo.damage);
			hookInfo = new AttackTypeInfo(HookInfo.clip, HookInfo.delay, HookInfo.duration, HookInfo.comboTime, HookInfo.staminaCost, HookInfo.damage);
			uppercutInfo = new AttackTypeInfo(UppercutInfo.clip, UppercutInfo.delay, UppercutInfo.duration, UppercutInfo.comboTime, UppercutInfo.staminaCost, UppercutInfo.damage);
		}


		/// <summary>
		/// Sets each toggle to whether the matching next-move link is assigned.
		/// </summary>
		void CheckToogles()
		{
			// Left Attack Output
			if (leftAttack == null)
			{
				leftAttackToogle = false;
			}
			else
			{
				leftAttackToogle = true;
			}

			// Right Attack Output
			if (rightAttack == null)
			{
				rightAttackToogle = false;
			}
			else
			{
				rightAttackToogle = true;
			}
		}
	}
}
